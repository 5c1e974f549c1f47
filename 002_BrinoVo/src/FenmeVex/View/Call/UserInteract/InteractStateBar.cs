/*
 * Builds a one-row horizontal strip for in-meeting interaction state: an optional icon, a hint
 * text, a trailing text and an optional action button, placed left to right in that order inside a
 * padded StackPanel. Callers drive it through write-only properties that forward straight to the
 * child controls, and they listen to the button through OperateClick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenmeVex.View.Call.UserInteract
{
    /// <summary>
    /// 会中互动(签到/答题/投票/评价)状态条：图标 + 提示文字 + 操作按钮
    /// </summary>
    public class InteractStateBar : UserControl
    {
        /// <summary>
        /// Starts collapsed, so the icon takes no space until StateImageVisibility is set; its
        /// right margin of 6 keeps it apart from the hint text.
        /// </summary>
        private readonly Image mStateImage = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 6, 0), Visibility = Visibility.Collapsed };
        private readonly TextBlock mHintTb = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock mNotOmitTb = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
        /// <summary>
        /// Also collapsed at first; OperateBtnVisibility must be set before the button appears.
        /// </summary>
        private readonly Button mOperateBtn = new Button { Margin = new Thickness(8, 0, 0, 0), Visibility = Visibility.Collapsed };

        /// <summary>
        /// Handlers are attached directly to the inner button's Click, so the sender they receive
        /// is that button, not this control.
        /// </summary>
        public event RoutedEventHandler OperateClick
        {
            add { mOperateBtn.Click += value; }
            remove { mOperateBtn.Click -= value; }
        }

        public InteractStateBar()
        {
            StackPanel panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(8, 4, 8, 4) };
            panel.Children.Add(mStateImage);
            panel.Children.Add(mHintTb);
            panel.Children.Add(mNotOmitTb);
            panel.Children.Add(mOperateBtn);
            Content = panel;
        }

        public string HintText { set { mHintTb.Text = value; } }
        /// <summary>
        /// 截断时也总显示的尾部文字(如倒计时)
        /// </summary>
        public string NotOmitHintText { set { mNotOmitTb.Text = value; } }
        public Visibility OperateBtnVisibility { set { mOperateBtn.Visibility = value; } }
        public object OperateButtonContent { set { mOperateBtn.Content = value; } }
        public Visibility StateImageVisibility { set { mStateImage.Visibility = value; } }
        public ImageSource StateImageSource { set { mStateImage.Source = value; } }
        public TextWrapping TextWrap { set { mHintTb.TextWrapping = value; } }
        /// <summary>
        /// Ellipsis trimming is set only on the hint TextBlock; mNotOmitTb never gets a
        /// TextTrimming value here.
        /// </summary>
        public bool IsTextTrimming { set { mHintTb.TextTrimming = value ? TextTrimming.CharacterEllipsis : TextTrimming.None; } }
    }
}
