// Stands in for the video layout cells of the maker's WPF control library UICommons (not served by any registry):
// OLayoutCell and CommonLayoutCell, one cell of the call window's video grid: it hosts a video element (or a head
// image when there is no video) and shows the name, state, microphone/volume and watermark tips, either in the
// VideoTipWin above the native video or, without one, in the cell itself.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace UICommons.Base
{
    public class OLayoutCell : Border, IDisposable
    {
        public virtual void Dispose()
        {
            Child = null;
        }
    }

    public abstract class CommonLayoutCell : OLayoutCell
    {
        public static BitmapImage MicMuteImage { get; set; }
        public static BitmapImage MicVolumeImage { get; set; }
        public static BitmapImage MicBaseImage { get; set; }
        public static SolidColorBrush MicVolumeBrush { get; set; }
        public static BitmapImage LayoutCellBgImage { get; set; }
        public static BitmapImage DefaultRoundHeadImage { get; set; }
        // 当前布局中的画面数
        public static int LayoutNum { get; set; }
        // 是否给当前发言人的单元格画边框
        public static bool DrawActiveSpeakerBorder { get; set; } = true;

        private const double MicSize = 16;

        private readonly VideoTipWin mTipWin;
        private readonly Border mVideoHost = new Border();
        private readonly Image mHeadImage = new Image { Stretch = Stretch.Uniform };
        private readonly Grid mRoot = new Grid();
        private readonly Grid mTip = new Grid();
        private readonly StackPanel mNamePanel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(6) };
        private readonly TextBlock mNameTb = new TextBlock { Foreground = Brushes.White, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
        private readonly TextBlock mStateTb = new TextBlock { Foreground = Brushes.White, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 30), TextWrapping = TextWrapping.Wrap };
        private readonly TextBlock mWatermarkTb = new TextBlock { Foreground = Brushes.White, Opacity = 0.3, FontSize = 24, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, IsHitTestVisible = false };
        private readonly Grid mMic = new Grid { Width = MicSize, Height = MicSize, Margin = new Thickness(0, 0, 4, 0) };
        private readonly Image mMicImage = new Image();
        private readonly Rectangle mVolumeBar = new Rectangle();

        protected CommonLayoutCell(VideoTipWin tipWin)
        {
            mTipWin = tipWin;
            mMic.Children.Add(mMicImage);
            mMic.Children.Add(mVolumeBar);
            mNamePanel.Children.Add(mMic);
            mNamePanel.Children.Add(mNameTb);
            mTip.Children.Add(mWatermarkTb);
            mTip.Children.Add(mStateTb);
            mTip.Children.Add(mNamePanel);
            mTip.IsHitTestVisible = false;
            // 头像居中，占单元格的三分之一
            for (int i = 0; i < 3; i++)
            {
                mRoot.RowDefinitions.Add(new RowDefinition());
                mRoot.ColumnDefinitions.Add(new ColumnDefinition());
            }
            Grid.SetRow(mHeadImage, 1);
            Grid.SetColumn(mHeadImage, 1);
            mRoot.Children.Add(mHeadImage);
            mRoot.Children.Add(mVideoHost);
            Grid.SetRowSpan(mVideoHost, 3);
            Grid.SetColumnSpan(mVideoHost, 3);
            Child = mRoot;
            BorderThickness = new Thickness(2);
            if (mTipWin != null && !mTipWin.IsClosed)
            {
                mTipWin.AddTip(mTip);
            }
            else
            {
                mRoot.Children.Add(mTip);
                Grid.SetRowSpan(mTip, 3);
                Grid.SetColumnSpan(mTip, 3);
            }
            // 图片资源由子类构造时设置，加载后再用
            Loaded += (s, e) => Background = LayoutCellBgImage != null ? new ImageBrush(LayoutCellBgImage) : (Brush)Brushes.Black;
        }

        public abstract void UpdateLocalPreview(FrameworkElement tartget, string displayname, bool isAudioMute, bool isVideoMute,
            bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false);

        public abstract void UpdateLayoutCell(object layoutInfo, bool hidePopWin = false, bool delayPopWin = false, bool isPIP = false,
            bool displayNameLeftTop = false);

        /// <summary>
        /// 无视频画面：显示头像与状态文字
        /// </summary>
        public void UpdateNotify(string name, string state, bool isAudioMute, bool isActiveSpeaker, ImageSource headImage,
            bool isLocal = false, bool delayPopWin = false, bool hidePopWin = false, bool isPIP = false, string watermarkText = null)
        {
            mVideoHost.Child = null;
            mHeadImage.Source = headImage ?? DefaultRoundHeadImage;
            mHeadImage.Visibility = Visibility.Visible;
            mStateTb.Text = state;
            mStateTb.Visibility = string.IsNullOrEmpty(state) ? Visibility.Collapsed : Visibility.Visible;
            UpdateTips(name, isAudioMute, isActiveSpeaker, delayPopWin, hidePopWin, isPIP, false, watermarkText);
        }

        /// <summary>
        /// 有视频画面：把视频元素放进单元格
        /// </summary>
        public void UpdateFrameworkElement(FrameworkElement element, string name, string nullElementMsg, bool isAudioMute, bool isActiveSpeaker,
            bool isLocal, bool delayPopWin, bool hidePopWin, bool isPIP, bool displayNameLeftTop = false, string watermarkText = null)
        {
            if (element == null)
            {
                Trace.WriteLine(nullElementMsg);
            }
            else if (mVideoHost.Child != element)
            {
                Detach(element);
                mVideoHost.Child = element;
            }
            mHeadImage.Visibility = Visibility.Collapsed;
            mStateTb.Visibility = Visibility.Collapsed;
            UpdateTips(name, isAudioMute, isActiveSpeaker, delayPopWin, hidePopWin, isPIP, displayNameLeftTop, watermarkText);
        }

        /// <summary>
        /// 音量（0 - 100）：音量条从下往上按比例显示
        /// </summary>
        public void UpdateVolume(double volume)
        {
            double height = MicSize * Math.Max(0, Math.Min(100, volume)) / 100;
            mVolumeBar.Clip = new RectangleGeometry(new Rect(0, MicSize - height, MicSize, height));
        }

        public void UpdateCellPosition(int row, int column, int rowSpan, int columnSpan)
        {
            // 提示在顶层窗口的同一格子里
            foreach (UIElement e in mTip.Parent == mRoot ? new UIElement[] { this } : new UIElement[] { this, mTip })
            {
                Grid.SetRow(e, row);
                Grid.SetColumn(e, column);
                Grid.SetRowSpan(e, Math.Max(1, rowSpan));
                Grid.SetColumnSpan(e, Math.Max(1, columnSpan));
            }
        }

        /// <summary>
        /// 小窗口时隐藏提示；给出名字时一并更新名字、静音、水印
        /// </summary>
        public void UpdateTipState(bool isInSmall, string name = null, bool isAudioMute = false, string watermarkText = null, bool isContent = false)
        {
            mTip.Visibility = isInSmall ? Visibility.Collapsed : Visibility.Visible;
            if (name != null)
            {
                mNameTb.Text = name;
                SetAudioMute(isAudioMute);
                mMic.Visibility = isContent ? Visibility.Collapsed : Visibility.Visible;
                UpdateWatermarkState(watermarkText);
            }
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            mTip.Visibility = Visibility.Collapsed;
        }

        public Size GetUserAreaSize()
        {
            return new Size(ActualWidth, ActualHeight);
        }

        public void UpdateWatermarkState(string watermarkText)
        {
            mWatermarkTb.Text = watermarkText;
            mWatermarkTb.Visibility = string.IsNullOrEmpty(watermarkText) ? Visibility.Collapsed : Visibility.Visible;
        }

        public override void Dispose()
        {
            mTipWin?.RemoveTip(mTip);
            mVideoHost.Child = null;
            base.Dispose();
        }

        private void UpdateTips(string name, bool isAudioMute, bool isActiveSpeaker, bool delayPopWin, bool hidePopWin, bool isPIP,
            bool displayNameLeftTop, string watermarkText)
        {
            mNameTb.Text = name;
            mNameTb.FontSize = isPIP ? 10 : 14;
            mNamePanel.HorizontalAlignment = HorizontalAlignment.Left;
            mNamePanel.VerticalAlignment = displayNameLeftTop ? VerticalAlignment.Top : VerticalAlignment.Bottom;
            mMic.Visibility = Visibility.Visible;
            SetAudioMute(isAudioMute);
            UpdateWatermarkState(watermarkText);
            BorderBrush = DrawActiveSpeakerBorder && isActiveSpeaker ? (MicVolumeBrush ?? Brushes.LimeGreen) : null;
            mTip.Visibility = Visibility.Collapsed;
            if (!hidePopWin)
            {
                // 延迟显示：等视频元素布局完成后再显示提示，避免闪烁
                if (delayPopWin)
                {
                    Dispatcher.BeginInvoke(new Action(() => mTip.Visibility = Visibility.Visible), DispatcherPriority.Background);
                }
                else
                {
                    mTip.Visibility = Visibility.Visible;
                }
            }
        }

        private void SetAudioMute(bool isAudioMute)
        {
            mMicImage.Source = isAudioMute ? MicMuteImage : MicBaseImage;
            mVolumeBar.Visibility = isAudioMute ? Visibility.Collapsed : Visibility.Visible;
            mVolumeBar.Fill = MicVolumeBrush;
            mVolumeBar.OpacityMask = MicVolumeImage != null ? new ImageBrush(MicVolumeImage) : null;
            UpdateVolume(0);
        }

        // 视频元素在别的单元格里时先取下来
        private static void Detach(FrameworkElement element)
        {
            switch (element.Parent)
            {
                case Decorator decorator:
                    decorator.Child = null;
                    break;
                case Panel panel:
                    panel.Children.Remove(element);
                    break;
                case ContentControl control:
                    control.Content = null;
                    break;
            }
        }
    }
}
