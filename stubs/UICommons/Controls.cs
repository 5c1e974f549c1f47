// Stands in for the custom controls of the maker's WPF control library UICommons (not served by any registry):
// CommonButton, CommonToggle, ImageButton, SelectableTextBlock, LoadingUC (UICommons.CustomControl) and the
// caption text OutlinedText (UICommons.Base), with what the program's XAML and code use of them.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace UICommons.CustomControl
{
    public class CommonButton : Button
    {
        // 麦克风按钮上的音量剪裁区域，模板可用它裁剪音量图
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(Geometry), typeof(CommonButton), new PropertyMetadata(null));

        public Geometry Value
        {
            get { return (Geometry)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    public class CommonToggle : ToggleButton
    {
    }

    public class ImageButton : Button
    {
    }

    /// <summary>
    /// 可用鼠标选中并复制文字的 TextBlock：给它挂上 WPF 内部的只读 TextEditor
    /// </summary>
    public class SelectableTextBlock : TextBlock
    {
        private static readonly Type TextEditorType = Type.GetType("System.Windows.Documents.TextEditor, PresentationFramework");
        private static readonly Type TextContainerType = Type.GetType("System.Windows.Documents.ITextContainer, PresentationFramework");
        private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.NonPublic;

        static SelectableTextBlock()
        {
            FocusableProperty.OverrideMetadata(typeof(SelectableTextBlock), new FrameworkPropertyMetadata(true));
            TextEditorType.GetMethod("RegisterCommandHandlers", BindingFlags.Static | BindingFlags.NonPublic, null,
                    new[] { typeof(Type), typeof(bool), typeof(bool), typeof(bool) }, null)
                .Invoke(null, new object[] { typeof(SelectableTextBlock), true, true, true });
        }

        public SelectableTextBlock()
        {
            object textContainer = typeof(TextBlock).GetProperty("TextContainer", Internal).GetValue(this);
            object editor = Activator.CreateInstance(TextEditorType, Internal, null, new[] { textContainer, this, false }, null);
            TextEditorType.GetProperty("IsReadOnly", Internal).SetValue(editor, true);
            TextEditorType.GetProperty("TextView", Internal).SetValue(editor, TextContainerType.GetProperty("TextView").GetValue(textContainer));
        }
    }

    /// <summary>
    /// 半透明遮罩上的转圈与提示文字：Loading 转圈，Success 停止转圈只留文字
    /// </summary>
    public class LoadingUC : UserControl
    {
        private readonly Ellipse mSpinner = new Ellipse
        {
            Width = 36,
            Height = 36,
            StrokeThickness = 4,
            Stroke = Brushes.White,
            StrokeDashArray = new DoubleCollection { 6, 3 },
            RenderTransformOrigin = new Point(0.5, 0.5),
            RenderTransform = new RotateTransform(),
        };
        private readonly TextBlock mText = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(0, 12, 0, 0), HorizontalAlignment = HorizontalAlignment.Center };

        public LoadingUC()
        {
            var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(mSpinner);
            panel.Children.Add(mText);
            Background = new SolidColorBrush(Color.FromArgb(0x99, 0, 0, 0));
            Content = panel;
        }

        public void Loading(string text)
        {
            mText.Text = text;
            mSpinner.Visibility = Visibility.Visible;
            var spin = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever };
            mSpinner.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, spin);
        }

        public void Success(string text)
        {
            mText.Text = text;
            mSpinner.RenderTransform.BeginAnimation(RotateTransform.AngleProperty, null);
            mSpinner.Visibility = Visibility.Collapsed;
        }
    }
}

namespace UICommons.Base
{
    /// <summary>
    /// 描边文字（字幕）：用 Fill 填充、Stroke 描边绘制 Text。滚动字幕单行显示，MinWidth 为文字宽度，供滚动动画使用。
    /// </summary>
    public class OutlinedText : FrameworkElement
    {
        private string mText = string.Empty;
        private FontFamily mFont = new FontFamily("Microsoft YaHei");
        private double mFontSize = 22;
        private bool mBold;
        private Brush mFill = Brushes.White;
        private Brush mStroke = Brushes.Black;
        private ushort mStrokeThickness = 1;
        private double mMaxTextWidth;
        private double mMaxTextHeight;
        private Geometry mTextGeometry;

        // 字幕参数：push / 位置 top、middle、bottom / 滚动
        public string action;
        public string location;
        public int scroll;

        public string Text { get { return mText; } set { mText = value ?? string.Empty; Changed(); } }
        public FontFamily Font { get { return mFont; } set { mFont = value; Changed(); } }
        public double FontSize { get { return mFontSize; } set { mFontSize = value; Changed(); } }
        public bool Bold { get { return mBold; } set { mBold = value; Changed(); } }
        public Brush Fill { get { return mFill; } set { mFill = value; InvalidateVisual(); } }
        public Brush Stroke { get { return mStroke; } set { mStroke = value; InvalidateVisual(); } }
        public ushort StrokeThickness { get { return mStrokeThickness; } set { mStrokeThickness = value; InvalidateVisual(); } }
        public double MaxTextWidth { get { return mMaxTextWidth; } set { mMaxTextWidth = value; Changed(); } }
        public double MaxTextHeight { get { return mMaxTextHeight; } set { mMaxTextHeight = value; Changed(); } }

        public void SetOutlinedText(string action, string text, string location, int scroll)
        {
            this.action = action;
            this.location = location;
            this.scroll = scroll;
            Text = text;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return mTextGeometry == null ? new Size() : new Size(mTextGeometry.Bounds.Right + mStrokeThickness, mTextGeometry.Bounds.Bottom + mStrokeThickness);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (mTextGeometry != null)
            {
                drawingContext.DrawGeometry(mFill, mStrokeThickness > 0 ? new Pen(mStroke, mStrokeThickness) : null, mTextGeometry);
            }
        }

        private void Changed()
        {
            var formatted = new FormattedText(mText, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(mFont, FontStyles.Normal, mBold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal),
                mFontSize, Brushes.Black, 1.0);
            formatted.TextAlignment = TextAlignment.Center;
            if (scroll <= 0 && mMaxTextWidth > 0)
            {
                formatted.MaxTextWidth = mMaxTextWidth;
            }
            if (mMaxTextHeight > 0)
            {
                formatted.MaxTextHeight = mMaxTextHeight;
            }
            mTextGeometry = formatted.BuildGeometry(new Point(0, 0));
            if (scroll > 0)
            {
                MinWidth = formatted.WidthIncludingTrailingWhitespace;
            }
            InvalidateMeasure();
            InvalidateVisual();
        }
    }
}
