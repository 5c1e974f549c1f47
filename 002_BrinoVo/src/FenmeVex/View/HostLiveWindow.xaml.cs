/*
 * Hosts the live-broadcast host page in an embedded browser overlay inside a custom-chrome window,
 * and turns the page's custom-scheme navigations into app actions. The constructor places the
 * overlay in a border and hooks its navigation callback. OpenHostLiveWebBrowser builds the page
 * URL from LiveService and CallService data and shows it. WebBrowser_Navigating either opens a
 * MeetingManagerWindow for live control or starts a live call, and it records in mEnterMeeting
 * whether a call was started. Closing runs Window_Closed, which uses that flag to decide whether
 * to reopen the main window, releases the keep-awake request set at construction and closes any
 * meeting manager window.
 */
using log4net;
using Microsoft.Win32;
using FenmeVex.Service;
using FenmeVex.View.Common;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Main.Account;
using FenmeVex.ViewModel.Data;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using static UICommons.Base.Win32;

namespace FenmeVex.View
{
    /// <summary>
    /// HostLive窗口
    /// </summary>
    public partial class HostLiveWindow : Window, IScriptInterOp
    {
        /// <summary>
        /// Logger keyed by the short class name; it records every intercepted navigation URI and
        /// the page's log messages.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(HostLiveWindow).Name);

        /// <summary>
        /// Handles border resizing and dragging for the borderless window; the mouse handlers below
        /// delegate to it.
        /// </summary>
        private UICommons.Base.WindowResizer mResizer;
        
        //WebBrowser
        private WebBrowserOverlay mWebBrowserOverlay = null;
        //会议号
        private string mMeetingRoomNumber = string.Empty;

        /// <summary>
        /// Written only by SwitchWindowState, and only on switches from Normal or on entering full
        /// screen from Maximized; once set, the next Maximized switch returns to Normal instead of
        /// re-entering full screen.
        /// </summary>
        private bool bFullScreen = false;
        /// <summary>
        /// Set once the page starts a live call; it tells Window_Closed not to reopen the main
        /// control window.
        /// </summary>
        private bool mEnterMeeting = false;
        /// <summary>
        /// Kept so that repeated live-control requests reuse one window until it is closed.
        /// </summary>
        private MeetingManagerWindow mMeetingManagerWindow;

        public HostLiveWindow()
        {
            // Must run before the resizer and overlay are built, because the overlay is attached
            // to bdMeetinMgrInRecv, which exists only after the XAML is loaded.
            InitializeComponent();

            // The overlay created next routes every navigation through WebBrowser_Navigating. The
            // constructor then asks Windows to keep the display and system awake until
            // Window_Closed clears that request.
            mResizer = new UICommons.Base.WindowResizer(this);

            // 初始化WebBrower到窗口
            mWebBrowserOverlay = new WebBrowserOverlay(this.bdMeetinMgrInRecv as Border);
            // 窗体内部文件加载导航
            mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(WebBrowser_Navigating);

            //保持点亮且设置为系统连续
            SetThreadExecutionState(ExecutionFlag.Display | ExecutionFlag.System | ExecutionFlag.Continus);
        }
        /// <summary>
        /// Show live meeting management window
        /// </summary>
        public void OpenHostLiveWebBrowser()
        {
            // GetHostLiveUrl returns an empty string when either the host query or the URL
            // template is missing; in that case nothing is shown, but the window is still restored
            // to Normal.
            var showUrl = GetHostLiveUrl();
            if (showUrl.Length != 0)
            {
                mWebBrowserOverlay.Url = showUrl;
                mWebBrowserOverlay.Show();
            }

            this.WindowState = WindowState.Normal;
        }

        public void CloseHostLiveWeb()
        {
            // The inner browser control is disposed before the overlay itself is closed.
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }
        private string GetHostLiveUrl()
        {
            // Both LiveService.HostLiveQuery and the liveHostUrl template must be non-empty;
            // otherwise the caller gets an empty string.
            if (LiveService.GetService().HostLiveQuery.Length != 0
                && CallService.GetService().Html5Urls.liveHostUrl.Length != 0)
            {
                Random ran = new Random();
                // Random.Next excludes its upper bound, so the key is a four-digit value from 1000
                // to 9998, appended as the random parameter.
                int RandKey = ran.Next(1000, 9999);
                var nonceInfo = $"&random={RandKey}&locale={AppUtils.sH5Locale}" +
                    $"&userInEnterprise={AccountService.GetService().UserInEnterprise}";

                // The template's {0} placeholder receives the host query, and the extra parameters
                // are appended after it. For example, a template ending "?{0}" with query "id=7"
                // and key 4821 gives "...?id=7&random=4821&locale=...&userInEnterprise=...".
                return string.Format(CallService.GetService().Html5Urls.liveHostUrl
                , LiveService.GetService().HostLiveQuery) + nonceInfo;
            }
            else
                return string.Empty;
        }

        private void WebBrowser_Navigating(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Navigations with no URI or scheme are left alone, and ordinary web navigations
            // proceed, because only the custom schemes below are acted on.
            if ((e.Uri != null) && (e.Uri.Scheme != null))
            {
                log.Info($"WebBrowser_Navigating hostlive Uri:{e.Uri}");

                if (e.Uri.Scheme.Equals("obnerex-controllive"))
                {
                    // Cancelling keeps the browser from trying to load the custom-scheme URI; its
                    // query is handled in the app instead.
                    e.Cancel = true;

                    var confNo = FenmeVex.View.Common.StringHandle.AnalysisCommon(
                        e.Uri.Query, "confNo=");
                    var liveId = FenmeVex.View.Common.StringHandle.AnalysisCommon(
                        e.Uri.Query, "liveId=");
                    // Both confNo and liveId must be present. If either is missing, the navigation
                    // stays cancelled and nothing else happens.
                    if ((!string.IsNullOrEmpty(confNo))
                        && (!string.IsNullOrEmpty(liveId)))
                    {
                        // Prepares CallService for a meeting-control session: the room name comes
                        // from the user's own cloud meeting room, and any scheduled meeting id is
                        // cleared.
                        CallService.GetService().MeetingRoomDisplayName = AccountService.GetService()?.MyCloudMeetingRoom.displayName;
                        CallService.GetService().SetMeetingRoomNumber(confNo);
                        CallService.GetService().ScheduledMeetingId = string.Empty;

                        LiveService.GetService().NemoLiveId = liveId;

                        CallService.GetService().IsMeeting = true;
                        // The user counts as meeting owner only when confNo equals their own cloud
                        // meeting number exactly (ordinal, case-sensitive).
                        CallService.GetService().IsMeetingOwner = confNo.Equals(
                            AccountService.GetService().MyCloudMeetingNumber);
                        // Passes true as isLiveControl when opening the meeting manager window.
                        OpenMeetingMgrWindow(true);
                    }
                }
                else if (e.Uri.Scheme.Equals("obnerex-call"))
                {
                    e.Cancel = true;

                    var liveNumber = FenmeVex.View.Common.StringHandle.AnalysisCommon(
                        e.Uri.Query, "livingNo=");
                    var liveId = FenmeVex.View.Common.StringHandle.AnalysisCommon(
                        e.Uri.Query, "liveId=");
                    var liveAction = FenmeVex.View.Common.StringHandle.AnalysisCommon(
                        e.Uri.Query, "action=");
                    // All three of livingNo, liveId and action are required; if one is missing,
                    // the navigation stays cancelled and no call is started.
                    if ((!string.IsNullOrEmpty(liveNumber))
                        && (!string.IsNullOrEmpty(liveId))
                        && (!string.IsNullOrEmpty(liveAction)))
                    {
                        // For a join action, the live id is cleared before being stored, so
                        // NemoLiveId ends up empty; any other action keeps the id from the query.
                        if (liveAction.Equals("join"))
                        {
                            liveId = string.Empty;
                        }

                        // The whole raw query is kept alongside the parsed fields.
                        LiveService.GetService().LiveInfoQuery = e.Uri.Query;

                        LiveService.GetService().LiveNumber = liveNumber;
                        LiveService.GetService().NemoLiveId = liveId;

                        LiveService.GetService().LiveAction = liveAction;

                        // Shows a preparing-call toast for 3000 ms before the call request is
                        // issued.
                        App.ShowToast(Res.GetString("PrepareMakecall"), 3000);

                        var uIPrepareMakeCallInfo = new Service.Data.UIPrepareMakeCallInfo()
                        {
                            DialNumber = liveNumber,
                            DialType = ViewModel.UIDialType.AudioVideo,
                            CallSource = ViewModel.ParticipateMeetingEnum.Live,
                            CallSessionMode = ViewModel.UICallSessionMode.NemoLive,
                            AnonymousCall = false,
                            IsUserIdCall = false,
                            IsScheduledMeetingControl = false
                        };
                        // Starts preparing an audio-video call to the live number in the live
                        // session mode, as a non-anonymous number dial.
                        CallService.GetService().StartPrepareToMakeCall(uIPrepareMakeCallInfo);

                        // Marks that a call was started, so closing this window will not reopen
                        // the main control window.
                        mEnterMeeting = true;
                    }
                }
                else if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("log"))
                    {
                        e.Cancel = true;

                        if (e.Uri.Query != null)
                        {
                            // The page's message arrives as the query string and is written to the
                            // log as-is, including its leading '?'.
                            log.Info(e.Uri.Query);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 自定义窗口拖动
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // The window moves only while the left button is held; DragMove returns when the
            // button is released.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //DragMove
                this.DragMove();
            }
        }

        /// <summary>
        /// 自定义最小化按钮事件
        /// </summary>
        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            //切换窗口显示状态  
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 自定义最大化按钮事件
        /// </summary>
        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            // Passes false, so this button toggles only between Normal and Maximized.
            SwitchWindowState(false);
        }

        /// <summary>
        /// 自定义关闭按钮事件
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Runs the same cleanup as the Closed event, including the request to AppUIState to
            // close this window.
            Window_Closed(sender, e);
        }

        /// <summary>
        /// 关闭自定义窗口
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The main control window is reopened only when no live call was started from this
            // window.
            if (!mEnterMeeting)
            {
                AppUIState.getIntance().OpenMainControlWindow();
            }

            //关闭自定义窗口
            AppUIState.getIntance().CloseHostLiveWindow();

            // Passing the continuous flag alone clears the display and system keep-awake
            // requirements set in the constructor.
            SetThreadExecutionState(ExecutionFlag.Continus);

            // Any meeting manager window opened from this page is closed along with it.
            ClosedMeetingMgrWin();
        }

        /// <summary>
        /// 切换窗口状态
        /// </summary>
        private void SwitchWindowState(bool fullScreen = false)
        {
            //切换窗口状态
            switch (this.WindowState)
            {
                // Example: from Normal with fullScreen false, the window maximizes and the max
                // button shows restore images; a second click hits the Maximized case and returns
                // to Normal. A Minimized window matches neither case and is left unchanged.
                case WindowState.Normal:
                    bFullScreen = fullScreen;
                    if (fullScreen)
                    {
                        switch2FullScreenState();
                    }
                    else
                    {
                        // 将Windows最大化
                        switch2MaxState();
                    }
                    break;

                case WindowState.Maximized:
                    // From Maximized, full screen is entered only when it is requested and not
                    // already active; every other call restores Normal.
                    if ((fullScreen == true)
                        && (bFullScreen == false))
                    {
                        bFullScreen = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
            }
        }
        private void switch2MaxState()
        {
            // Passing through Normal first guarantees that the Maximized assignment is a state
            // change. The three template images are then swapped to restore icons.
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal",
                "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver",
                "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick",
                "imgRestoreClick");
        }
        private void switch2FullScreenState()
        {
            // Uses the same Normal-then-Maximized sequence as switch2MaxState, but leaves the max
            // button images unchanged.
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;
        }
        private void switch2NormalState()
        {
            // 将窗体切换为常规状态
            this.WindowState = WindowState.Normal;

            // Puts the max button's normal, hover and pressed images back to the maximize icons.
            changeButtonImageSource(BtnMainMax, "imageMaxNormal",
                "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver",
                "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick",
                "imgMaxClick");
        }

        /// <summary>
        /// 切换按钮的图片
        /// </summary>
        private void changeButtonImageSource(Button button,
            string imageName, string sourceName)
        {
            // Template.FindName returns null if the template is not applied or has no element with
            // that name; the button is then left unchanged.
            var image = button.Template.FindName(
                imageName, button) as Image;
            if (image != null)
            {
                // Application.FindResource throws if the key is absent; a resource of another type
                // becomes null through the as cast.
                image.Source = Application.Current.FindResource(sourceName)
                    as BitmapImage;
            }
        }

        /// <summary>
        /// 调整窗口大小
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            // Resizing, cursor and drag behaviour are all delegated to mResizer, which was bound
            // to this window in the constructor.
            mResizer.resizeWindow(sender);
        }

        /// <summary>
        /// 显示窗口调整图标
        /// </summary>
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            mResizer.displayResizeCursor(sender);
        }

        /// <summary>
        /// 重置鼠标
        /// </summary>
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            mResizer.resetCursor();
        }

        /// <summary>
        /// 拖动窗口
        /// </summary>
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            mResizer.dragWindow();
        }

        /// <summary>
        /// 窗体加载完毕触发
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        // 日志
        public void PrintLog(object logStr)
        {
            (mWebBrowserOverlay as IScriptInterOp).PrintLog(logStr);
        }

        /// <summary>
        /// 接收H5端发来的会议创建结果
        /// </summary>
        /// <param name="dataStr"></param>
        public void ScheduleMeetingResult(string dataStr)
        {
            (mWebBrowserOverlay as IScriptInterOp).ScheduleMeetingResult(dataStr);
        }

        /// <summary>
        /// H5向AppWindow传消息(可用于H5内点击事件函数的回调)
        /// </summary>
        /// <param name="msg">传入的字符串</param>
        public void messageFromH5(string msg)
        {
            (mWebBrowserOverlay as IScriptInterOp).messageFromH5(msg);
        }
        #region MeetingManagerWindow
        private void OpenMeetingMgrWindow(bool isLiveControl)
        {
            // A new MeetingManagerWindow is created only when none exists or the previous one is
            // closed; otherwise the existing one is shown again.
            if ((mMeetingManagerWindow == null) || (mMeetingManagerWindow.IsClosed))
            {
                mMeetingManagerWindow = new MeetingManagerWindow();
            }
            mMeetingManagerWindow.Show();
            mMeetingManagerWindow.OpenMeetingMgrWebBrowser(isLiveControl, false);
        }

        public void ClosedMeetingMgrWin()
        {
            // Clearing the reference after closing makes the next OpenMeetingMgrWindow call build
            // a new window.
            mMeetingManagerWindow?.Close();
            mMeetingManagerWindow = null;
        }
        #endregion

    }
}
