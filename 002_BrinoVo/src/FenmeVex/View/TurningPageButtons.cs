/*
 * Small borderless, transparent page-turn windows owned by a parent window and kept vertically
 * centred on its left or right edge, 8 pixels in. The base class recomputes the position on the
 * parent's move, resize and state events and on its own size changes, and it closes when the
 * parent closes. Subclasses only choose the side, build their buttons and report clicks through
 * events. The windows start collapsed, so the caller must make them visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 会中视频翻页按钮的公共部分：无边框小窗，跟随父窗口，贴在父窗口左/右边的中间
    /// </summary>
    public abstract class TurningPageButtonWindow : OWindow
    {
        protected readonly Window mParent;
        private bool mIsParentFullScreen = false;

        protected TurningPageButtonWindow(Window parent)
        {
            mParent = parent;
            Owner = parent;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            // With ShowActivated false, showing a button window leaves focus with the parent.
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            Visibility = Visibility.Collapsed;
            parent.LocationChanged += (s, e) => UpdatePosition();
            parent.SizeChanged += (s, e) => UpdatePosition();
            parent.StateChanged += (s, e) => UpdatePosition();
            parent.Closed += (s, e) => Close();
            // The window's own size changes matter because the right-side position and the
            // vertical centre depend on ActualWidth and ActualHeight, which are known only after
            // the content is measured.
            SizeChanged += (s, e) => UpdatePosition();
        }

        /// <summary>
        /// The full-screen flag matters only while the parent is maximized; it chooses the whole
        /// primary screen instead of the work area.
        /// </summary>
        public void SetParentFullScreenState(bool isFullScreen)
        {
            mIsParentFullScreen = isFullScreen;
            UpdatePosition();
        }

        protected abstract bool IsRightSide { get; }

        public void UpdatePosition()
        {
            if (IsClosed)
            {
                return;
            }
            Rect parentRect = new Rect(mParent.Left, mParent.Top, mParent.ActualWidth, mParent.ActualHeight);
            // A maximized window's Left and Top do not give its visible bounds, so the screen or
            // the work area is used instead.
            if (mParent.WindowState == WindowState.Maximized)
            {
                parentRect = mIsParentFullScreen
                    ? new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight)
                    : SystemParameters.WorkArea;
            }
            // Example: with the parent at Left 100 and width 800, a 32-wide right button goes to
            // 100 + 800 - 32 - 8 = 860, and a left button goes to 108. With the parent at top 50
            // and height 600, a 48-high window gets Top 50 + 276 = 326.
            Left = IsRightSide ? parentRect.Right - ActualWidth - 8 : parentRect.Left + 8;
            Top = parentRect.Top + (parentRect.Height - ActualHeight) / 2;
        }
    }

    /// <summary>
    /// 下一页按钮，带“还有几路”的提示数字
    /// </summary>
    public class TurningPageNextBtn : TurningPageButtonWindow
    {
        public event EventHandler NextBtnClicked;

        /// <summary>
        /// The tip has empty text until SetTipNumber is called.
        /// </summary>
        private readonly TextBlock mTipTb = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Foreground = Brushes.White };
        private readonly FrameworkElement mToolBar;

        public TurningPageNextBtn(Window parent, FrameworkElement toolBar) : base(parent)
        {
            mToolBar = toolBar;
            Button next = new Button { Content = "\u203A", Width = 32, Height = 48 };
            next.Click += (s, e) => NextBtnClicked?.Invoke(this, EventArgs.Empty);
            StackPanel panel = new StackPanel();
            panel.Children.Add(next);
            panel.Children.Add(mTipTb);
            Content = panel;
        }

        protected override bool IsRightSide
        {
            get { return true; }
        }

        public void SetTipNumber(string text)
        {
            mTipTb.Text = text;
            // Null or empty text collapses the tip so that it takes no space under the button.
            mTipTb.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    /// <summary>
    /// 上一页按钮，和“回到第一页”
    /// </summary>
    public class TurningPageBackBtn : TurningPageButtonWindow
    {
        public event EventHandler BackBtnClicked;
        public event EventHandler HomeBtnClicked;

        /// <summary>
        /// The home button starts collapsed and appears only through SetBackFirstPageVisible.
        /// </summary>
        private readonly Button mHomeBtn = new Button { Content = "\u00AB", Width = 32, Height = 32, Visibility = Visibility.Collapsed };

        public TurningPageBackBtn(Window parent) : base(parent)
        {
            Button back = new Button { Content = "\u2039", Width = 32, Height = 48 };
            back.Click += (s, e) => BackBtnClicked?.Invoke(this, EventArgs.Empty);
            mHomeBtn.Click += (s, e) => HomeBtnClicked?.Invoke(this, EventArgs.Empty);
            StackPanel panel = new StackPanel();
            panel.Children.Add(back);
            panel.Children.Add(mHomeBtn);
            Content = panel;
        }

        protected override bool IsRightSide
        {
            get { return false; }
        }

        public void SetBackFirstPageVisible(bool visible)
        {
            mHomeBtn.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
