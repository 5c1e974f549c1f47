/*
 * Shows a notice, owned by a parent window, with the number of people in the waiting room, placed
 * next to a button found in the parent. The count setter controls visibility: a higher count
 * restarts the 20-second countdown and clears isRequestHide, and a count of zero hides the window
 * and drops the timer. UpdateWaitCount applies a new count, repositions the window and runs a
 * one-second DispatcherTimer that hides the notice when the countdown ends. SetPosition stores
 * offsets, size and alignment, and UpdatePosition turns them into Left and Top from the parent's
 * bounds. The parent's move, resize and full-screen changes call UpdatePosition again.
 */
using log4net;
using FenmeVex.View.Utils;
using VellaLix.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// WaitRoomNotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WaitRoomNotifyWindow : Window
    {
        /// <summary>
        /// Backing field for PeopleCount, changed only through the setter so the text, countdown
        /// and hide flag stay in step.
        /// </summary>
        private int count;

        /// <summary>
        /// PeopleCount
        /// </summary>
        public int PeopleCount
        {
            get { return this.count; }
            set
            {
                // Only an increase restarts the countdown and allows the window to show again.
                // Going from 2 to 3 resets CountdownTime, while going from 3 to 2 keeps the
                // earlier start time.
                if (value > count)
                {
                    CountdownTime = DateTime.Now;
                    isRequestHide = false;
                }

                this.count = value;

                if (this.count != 0)
                {
                    this.notifyTextBlock.Text = string.Format(Res.GetString("WaitRoomCountNofity"), this.count);
                }
                else
                {
                    // A count of zero hides the window through HideWindow, so later UpdatePosition
                    // calls keep it hidden, and drops the timer so UpdateWaitCount creates a new
                    // one.
                    HideWindow();
                    this.timer?.Stop();
                    this.timer = null;
                }
            }
        }

        private ILog log = LogManager.GetLogger("WaitRoomNotifyWindow");
        private int mOffsetX = 0;
        private int mOffsetY = 0;
        private int mW = 100;
        private int mH = 100;
        private VerticalAlignment mVerticalAlignment = VerticalAlignment.Top;
        private HorizontalAlignment mHorizontalAlignment = HorizontalAlignment.Left;
        private UIElement mPlacementTarget = null;
        /// <summary>
        /// Set when the parent closes, so the parent's move and size handlers and
        /// SetParentFullScreenState stop repositioning.
        /// </summary>
        private bool mIsParentClosed = false;
        private Window mParent = null;
        private bool mIsParentFullScreen = false;
        /// <summary>
        /// Set by the Closed handler and cleared again by UpdateWaitCount. While it is true,
        /// UpdatePosition only applies the size and returns.
        /// </summary>
        private bool mIsClosed = false;
        private System.Windows.Media.Animation.ThicknessAnimation mAction = null;
        /// <summary>
        /// While true, UpdatePosition hides the window instead of showing it. Only a rise in
        /// PeopleCount clears it.
        /// </summary>
        public bool isRequestHide = false;
        /// <summary>
        /// Chooses a vertical offset of -34 instead of -90 when a placement target exists.
        /// </summary>
        bool ToolBarIsHide = false;

        /// <summary>
        /// Start of the current countdown, compared against DateTime.Now on each timer tick.
        /// </summary>
        DateTime CountdownTime = DateTime.Now;

        /// <summary>
        /// 通知窗口构造函数
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="cnt"></param>
        /// <param name="viewmodel">序列化数据源</param>
        public WaitRoomNotifyWindow(Window parent, int cnt,
            INotifyPropertyChanged viewmodel)
        {
            // Must run before PeopleCount is set, because the setter writes to notifyTextBlock.
            InitializeComponent();
            this.DataContext = viewmodel;
            this.Loaded += this.WaitRoomNotifyWindow_Loaded;
            this.Closed += this.WaitRoomNotifyWindow_Closed;
            this.ShowInTaskbar = false;
            this.mParent = parent;
            // Going from the initial 0 to cnt counts as a rise and starts the countdown. A cnt of
            // 0 calls HideWindow right away, which sets isRequestHide.
            this.PeopleCount = cnt;
        }

        private void WaitRoomNotifyWindow_Closed(object sender, EventArgs e)
        {
            this.timer?.Stop();
            this.timer = null;
            this.mIsClosed = true;
        }

        private void WaitRoomNotifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Owner and the parent subscriptions are set on Loaded, so the window follows the
            // parent's moves and resizes from then on.
            this.Owner = this.mParent;
            this.mParent.Closed += OnParentWinClose;
            this.mParent.LocationChanged += ParentWindow_LocationChanged;
            this.mParent.SizeChanged += ParentWindow_SizeChanged;
        }

        private void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            if (!this.mIsParentClosed)
            {
                this.UpdatePosition();
            }
        }

        private void ParentWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!this.mIsParentClosed)
            {
                this.UpdatePosition();
            }
        }

        private void OnParentWinClose(object sender, EventArgs e)
        {
            // The flag is set before Close so that parent events raised during shutdown no longer
            // reposition this window.
            this.mIsParentClosed = true;
            this.Close();
        }

        /// <summary>
        /// 设置父窗口全屏状态
        /// </summary>
        /// <param name="isFullScreen"></param>
        public void SetParentFullScreenState(bool isFullScreen)
        {
            // When the parent is maximized, this decides whether UpdatePosition uses the screen's
            // full Bounds or its WorkingArea.
            this.mIsParentFullScreen = isFullScreen;
            if (!this.mIsParentClosed)
                this.UpdatePosition();
        }

        /// <summary>
        /// 设置通知窗口位置
        /// </summary>
        /// <param name="x_offset"></param>
        /// <param name="y_offset"></param>
        /// <param name="w"></param>
        /// <param name="h"></param>
        /// <param name="ha"></param>
        /// <param name="va"></param>
        public void SetPosition(int x_offset, int y_offset, int w, int h,
            HorizontalAlignment ha, VerticalAlignment va)
        {
            // Looks for the named button in the parent; if it is missing, tries the second name
            // and logs a warning. If neither is found, the target stays null and UpdatePosition
            // places the window at the parent's bottom-left corner.
            var uielement = AppUtils.FindChild<UICommons.CustomControl.CommonButton>(mParent, "MeetingMgrBtn").FirstOrDefault();

            if (uielement == null)
            {
                uielement = AppUtils.FindChild<UICommons.CustomControl.CommonButton>(mParent, "MeetingMgrForbiddenBtn").FirstOrDefault();
                this.log.Warn("placementTarget is Null");
            }

            // The stored horizontal offset is 13 less than the value passed in; UpdateLocation
            // passes 0, so mOffsetX becomes -13.
            this.mOffsetX = x_offset - 13;
            this.mOffsetY = y_offset;
            this.mW = w;
            this.mH = h;
            this.mVerticalAlignment = va;
            this.mHorizontalAlignment = ha;
            this.mPlacementTarget = uielement;
            this.UpdatePosition();
        }

        /// <summary>
        /// 根据当前状态更新通知窗口位置
        /// </summary>
        public void UpdatePosition()
        {
            // Width follows mW only while mAction is null, but Height always follows mH. Both are
            // applied before the early returns.
            if (this.mAction == null)
                this.Width = this.mW;
            this.Height = this.mH;

            if (this.mIsClosed)
                return;

            if (this.isRequestHide)
            {
                this.Hide();
                return;

            }

            // A zero width or height from SetPosition leaves the window unmoved and neither shown
            // nor hidden.
            if (this.mW == 0 || this.mH == 0)
            {
                return;
            }

            // A minimized parent hides the notice. Otherwise the notice is shown again here, but
            // only when no hide was requested.
            if (this.mParent.WindowState == WindowState.Minimized)
            {
                this.Hide();
                return;
            }
            else if (!IsVisible)
            {
                this.Show();
            }

            System.Drawing.Rectangle rc_main;

            // Starts from the parent's own Left, Top, Width and Height, which WPF gives in
            // device-independent units.
            rc_main = new System.Drawing.Rectangle((int)this.mParent.Left, (int)this.mParent.Top, (int)this.mParent.Width, (int)this.mParent.Height);
            // For a maximized parent, the screen rectangle is used instead. WinForms Screen
            // reports it in device pixels, so TransformFromDevice converts it back; at 150%
            // scaling a 2880-pixel-wide screen becomes 1920 units wide.
            if (mParent.WindowState == WindowState.Maximized)
            {
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(this.mParent);
                var currentScreen = System.Windows.Forms.Screen.FromHandle(wih.Handle);
                if (!this.mIsParentFullScreen)
                {
                    rc_main = currentScreen.WorkingArea;
                }
                else
                {
                    rc_main = currentScreen.Bounds;
                }

                var source = PresentationSource.FromVisual(this.mParent);
                if (source != null)
                {
                    var m = source.CompositionTarget.TransformFromDevice;
                    var corner = new System.Windows.Point(rc_main.Left, rc_main.Top);
                    var min = new System.Windows.Point(rc_main.Right, rc_main.Bottom);

                    corner = m.Transform(corner);
                    min = m.Transform(min);
                    rc_main.X = (int)corner.X;
                    rc_main.Y = (int)corner.Y;
                    rc_main.Width = (int)(min.X - corner.X);
                    rc_main.Height = (int)(min.Y - corner.Y);
                }
            }

            // With no placement target, Top ends up at the parent's top plus its height, which is
            // the parent's bottom edge.
            this.mOffsetY = rc_main.Height;
            double x_offset = rc_main.Left;
            double y_offset = rc_main.Top;
            double w_offset = 0;
            double h_offset = 0;

            if (this.mPlacementTarget != null)
            {
                // Position of the button's top-left corner relative to the parent window, added
                // below to the parent's Left and Top.
                var translatePoint = mPlacementTarget.TranslatePoint(new System.Windows.Point(0, 0), this.mParent);
                double mtop = 0;
                double mright = 0;

                this.mOffsetY = -90;
                if (this.ToolBarIsHide)
                {
                    this.mOffsetY = -34;
                }

                x_offset = x_offset + translatePoint.X + mright / 2;
                y_offset = y_offset + translatePoint.Y + mtop;

                // Sets where the notice sits horizontally against the button. For a 40-wide button
                // and mW 180, Center gives (40-180)/2 = -70 and Right gives -140.
                switch (this.mHorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        break;

                    case HorizontalAlignment.Center:
                    case HorizontalAlignment.Stretch:
                        w_offset = (this.mPlacementTarget.RenderSize.Width - this.mW) / 2;
                        break;

                    case HorizontalAlignment.Right:
                        w_offset = this.mPlacementTarget.RenderSize.Width - this.mW;
                        break;
                }

                // Sets the vertical offset the same way, using the button's height and mH.
                switch (this.mVerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        break;

                    case VerticalAlignment.Center:
                    case VerticalAlignment.Stretch:
                        h_offset = (this.mPlacementTarget.RenderSize.Height - this.mH) / 2;
                        break;

                    case VerticalAlignment.Bottom:
                        h_offset = this.mPlacementTarget.RenderSize.Height - this.mH;
                        break;
                }
            }

            // Example with Left alignment, parent Left 100, button X 300 and mOffsetX -13: Left =
            // 100 + 300 + 0 - 13 = 387.
            this.Left = (this.mAction == null) ? x_offset + w_offset + this.mOffsetX : x_offset + this.mOffsetX;
            this.Top = y_offset + h_offset + mOffsetY;

            // With an animation set, the width is stretched to the parent's ActualWidth and the
            // margin animation restarts from that width.
            if (this.mAction != null && this.Width != mParent.ActualWidth && this.mW <= mParent.ActualWidth)
            {
                this.Width = mParent.ActualWidth;
                this.rootBorder.BeginAnimation(Border.MarginProperty, null);
                this.mAction.From = new Thickness(Width, 0, 0, 0);
                this.rootBorder.BeginAnimation(Border.MarginProperty, this.mAction);
            }
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Created by UpdateWaitCount and set to null whenever it is stopped, so a null value means
        /// no countdown is running.
        /// </summary>
        private DispatcherTimer timer;

        /// <summary>
        /// 等候室有人进入更新UI
        /// </summary>
        /// <param name="count"></param>
        public void UpdateWaitCount(int count)
        {
            // An unchanged count does nothing: no repositioning and no timer start.
            if (count == this.PeopleCount)
                return;
            else
                PeopleCount = count;

            // Clears the closed flag so UpdatePosition can place and show the window again.
            this.mIsClosed = false;
            this.UpdatePosition();
            // A new timer also resets CountdownTime, so the 20 seconds start from the first update
            // after a hide.
            if (timer == null)
            {
                this.timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
                this.timer.Tick += WaitRoomTimerTick;
                CountdownTime = DateTime.Now;
            }
            if (!this.timer.IsEnabled)
                this.timer.Start();
        }

        /// <summary>
        /// 计数器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WaitRoomTimerTick(object sender, EventArgs e)
        {
            var prevTime = CountdownTime;
            var currentTime = DateTime.Now;

            // Compares the seconds part of the elapsed TimeSpan with 20. Starting at 10:00:00, the
            // tick at 10:00:20 hides the window and sets isRequestHide so later moves of the
            // parent do not show it again.
            if ((currentTime - prevTime).Seconds >= 20)
            {
                this.isRequestHide = true;
                this.timer.Stop();
                this.timer = null;
                Hide();
            }

        }

        /// <summary>
        ///  工具栏是否隐藏状态影响坐标
        /// </summary>
        /// <param name="isToolbarHide"></param>
        public void UpdateLocation(bool isToolbarHide)
        {
            // The toolbar state only affects the vertical offset. SetPosition then applies a fixed
            // 180 by 84 size with top-left alignment and zero offsets.
            this.ToolBarIsHide = isToolbarHide;
            this.SetPosition(0, 0, 180,
                84, HorizontalAlignment.Left, VerticalAlignment.Top);
        }

        private void BtnWaitRoomClose_OnClick(object sender, RoutedEventArgs e)
        {
            HideWindow();
        }

        /// <summary>
        /// 关闭通知窗口
        /// </summary>
        public void HideWindow()
        {
            // The flag keeps the window hidden through later UpdatePosition calls until the
            // waiting count rises.
            isRequestHide = true;
            this.Hide();
        }
    }
}
