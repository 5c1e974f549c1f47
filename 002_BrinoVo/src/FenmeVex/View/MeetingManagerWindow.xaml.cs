/*
 * Hosts an embedded browser that shows a meeting control web page for the active call, inside a
 * draggable, resizable window. The constructor wires the overlay's navigation and key events.
 * OpenMeetingMgrWebBrowser then builds the page URL from CallService and LiveService state through
 * GetMeetingMgrUrl, loads it, and logs it with any host password cut off. The page drives the
 * window by navigating to custom schemes; those navigations are cancelled and turned into
 * window-state changes, while the title-bar buttons go through SwitchWindowState. Closing the
 * window notifies AppUIState and disposes the browser, and ScrpitAccess is a COM-visible bridge
 * that forwards script calls to an IScriptInterOp and invokes a page function.
 */
using FenmeVex.Service;
using FenmeVex.View.Utils;
using UICommons.Base;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Collections.Generic;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;

namespace FenmeVex.View
{
    internal static class Utilss
    {
        /// <summary>
        /// Starts at obj itself and climbs the visual tree one parent at a time, returning the
        /// first element that is a T, or null when obj is null or the root is passed without a
        /// match.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject obj) where T : class
        {
            while (obj != null)
            {
                if (obj is T)
                    return obj as T;
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
    }

    /// <summary>
    /// MeetingManagerWindow.xaml 的交互逻辑
    /// </summary>
    ///
    public partial class MeetingManagerWindow : OWindow, IBaseWindowView
    {
        private log4net.ILog log = log4net.LogManager.GetLogger("MeetingManagerWindow");

        /// <summary>
        /// Performs border resizing, cursor changes and window dragging; the mouse handlers further
        /// down only forward to it.
        /// </summary>
        private WindowResizer mResizer;
        /// <summary>
        /// Hosts the browser over the bdMeetinMgrInRecv element; created in the constructor and
        /// closed in Window_Closed.
        /// </summary>
        WebBrowserOverlay mWebBrowserOverlay = null;
        private string mMeetingRoomNumber = string.Empty;
        /// <summary>
        /// Set by OpenMeetingMgrWebBrowser before GetMeetingMgrUrl reads it to choose the
        /// own-meeting-room branch.
        /// </summary>
        private bool mIsHostMyMeeting;

        /// <summary>
        /// Records whether the current maximized state came from a full-screen request, so
        /// SwitchWindowState can tell a repeated full-screen request from a first one.
        /// </summary>
        private bool bFullScreen = false;

        public MeetingManagerWindow()
        {
            InitializeComponent();
            // With env fixed at "prd" the comparison holds, so the dev URL box and its button are
            // always collapsed.
            string env = "prd";
            if (env.Equals("prd"))
            {
                dev_tb.Visibility = Visibility.Collapsed;
                dev_btn.Visibility = Visibility.Collapsed;
            }
            mResizer = new WindowResizer(this);


            mWebBrowserOverlay = new WebBrowserOverlay(bdMeetinMgrInRecv);

            // Every navigation of the page passes through this handler before it happens;
            // cancelling it keeps the current page loaded.
            mWebBrowserOverlay.DelegateNavigating += (NavigatingCancelEventArgs e) =>
            {
                // A navigation that follows a Backspace is cancelled, so Backspace cannot take the
                // page back; the flag is cleared so only that one navigation is stopped.
                if (backCalled)
                {
                    e.Cancel = true;
                    backCalled = false;
                }
                if (e.Uri != null && e.Uri.Scheme != null)
                {
                    string navUri = e.Uri.OriginalString;
                    // The target is logged only up to the hostPwd parameter (matched ignoring
                    // case), so a host password in the URL is not written to the log; everything
                    // after it is dropped too.
                    int navPwdIndex = navUri.IndexOf("hostPwd=", StringComparison.OrdinalIgnoreCase);
                    log.Info(string.Format("WebBrowser_Navigating MeetingManagerWindow Uri:{0}", navPwdIndex >= 0 ? navUri.Substring(0, navPwdIndex) : navUri));
                    // These custom schemes are how the page asks for a window-state change; the
                    // navigation is cancelled and mapped straight to the state method, bypassing
                    // SwitchWindowState, so bFullScreen is left unchanged.
                    if (e.Uri.Scheme.Equals("switch2normalscreen"))
                    {
                        e.Cancel = true;
                        switch2NormalState();
                    }
                    else if (e.Uri.Scheme.Equals("switch2fullscreen"))
                    {
                        e.Cancel = true;
                        switch2FullScreenState();
                    }
                    else if (e.Uri.Scheme.Equals("torrera"))
                    {
                        if (e.Uri.Host.Equals("log"))
                        {
                            e.Cancel = true;
                            if (e.Uri.Query != null)
                            {
                                log.Info(e.Uri.Query);
                            }
                        }
                    }
                }
            };

            // Any other key clears the flag, so only a Backspace that is the last key before a
            // navigation cancels it.
            mWebBrowserOverlay.PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Back)
                {
                    backCalled = true;
                }
                else
                {
                    backCalled = false;
                }
            };
        }

        /// <summary>
        /// Raising Topmost around base.Show brings the window in front of others once, and
        /// resetting it afterwards lets other windows cover it again.
        /// </summary>
        public new void Show()
        {
            Topmost = true;
            Focus();
            base.Show();
            Topmost = false;
        }

        /// <summary>
        /// Set by the PreviewKeyDown handler when Backspace is pressed and consumed by the next
        /// navigation, which it cancels.
        /// </summary>
        private bool backCalled = false;
        public void OpenMeetingMgrWebBrowser(bool isLiveControl, bool isHostMyMeeting)
        {
            // Must be stored before GetMeetingMgrUrl runs, since that method reads it to pick its
            // branch.
            mIsHostMyMeeting = isHostMyMeeting;
            string url = GetMeetingMgrUrl(isLiveControl);
            // commonStr is parsed as a JSON string map; when it has an "mpvc" key its value is
            // appended, e.g. {"mpvc":"7"} adds "&mpvc=7".
            if (!string.IsNullOrEmpty(CallService.GetService().ActiveCallSession?.mCallInfoManaged?.commonStr))
            {
                Dictionary<string, string> dic = JsonUtil.toObject<Dictionary<string, string>>(CallService.GetService().ActiveCallSession.mCallInfoManaged.commonStr);
                if (null != dic && dic.ContainsKey("mpvc"))
                {
                    url = string.Format(url + "&mpvc={0}", dic["mpvc"]);
                }
            }

            // The host password is added only for calls whose source is a scheduled meeting and
            // that have a non-empty password.
            if (CallService.GetService().CallSource == ParticipateMeetingEnum.ScheduleMeeting && !string.IsNullOrEmpty(CallService.GetService().HostPwd))
            {
                url = url + "&hostPwd=" + CallService.GetService().HostPwd;
            }

            // The log line stops at "&hostPwd=", keeping the password and anything after it out of
            // the log, while the browser still receives the full URL.
            int pwdIndex = url.IndexOf("&hostPwd=", StringComparison.Ordinal);
            log.Info("MeetingMGR URL:\r\n " + (pwdIndex >= 0 ? url.Substring(0, pwdIndex) : url));
            // The overlay is navigated and shown only when the composed string is non-empty.
            if (url.Length > 0)
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }
            // Puts a minimized or maximized window back to Normal after each open.
            WindowState = WindowState.Normal;
        }

        private void CloseMeettingMgrWeb()
        {
            // The browser is disposed before the overlay that hosts it is closed.
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }

        /// <summary>
        /// Fills a template from Html5Urls, with {0} taking a request body and {1} the active
        /// call's meeting id. All four branches build the body the same way and differ only in the
        /// template: participantControlUrl for someone in a meeting who is neither owner nor host,
        /// meetingControlUrl otherwise. An empty room number or template yields an empty string,
        /// and every non-empty result also sets MeetingTitle.Text.
        /// </summary>
        private string GetMeetingMgrUrl(bool isLiveControl)
        {
            // For the user's own meeting room the meeting control template is used whether or not
            // a meeting is running.
            if (mIsHostMyMeeting)//我的会议室
            {
                if (CallService.GetService().MeetingRoomNumber.Length == 0 || CallService.GetService().Html5Urls.meetingControlUrl.Length == 0)
                {
                    return string.Empty;
                }
                else
                {
                    // Random.Next excludes its upper bound, so num is a four-digit value from 1000
                    // to 9998, placed second in the body.
                    Random random = new Random();
                    int num = random.Next(1000, 9999);
                    // Non-ASCII characters of the room number are percent-encoded as GB2312 bytes;
                    // for example, number "123", num 4521 and locale "en" give
                    // "123&4521&locale=en".
                    string MeetingNum = HttpUtility.UrlEncode(CallService.GetService().MeetingRoomNumber, Encoding.GetEncoding("GB2312"));
                    string requestBody = MeetingNum + "&" + num.ToString() + "&locale=" + AppUtils.sH5Locale;
                    // The scheduled meeting id is appended only when it is non-empty and
                    // scheduled-meeting control is on; the title then shows the URL-decoded
                    // scheduled title instead of "DisplayName(Number)", e.g. "Room A(123)".
                    if (CallService.GetService().ScheduledMeetingId != string.Empty && CallService.GetService().IsScheduledMeetingControl)
                    {
                        requestBody += "&scheduledMeetingId=";
                        requestBody += CallService.GetService().ScheduledMeetingId;

                        MeetingTitle.Text = HttpUtility.UrlDecode(CallService.GetService().ScheduledMeetingTitle);
                    }
                    else
                    {
                        MeetingTitle.Text = CallService.GetService().MeetingRoomDisplayName + "(" + CallService.GetService().MeetingRoomNumber + ")";
                    }
                    // The live id is added only for live control with a non-empty live id, e.g.
                    // "123&4521&locale=en&liveId=L1".
                    if (isLiveControl && LiveService.GetService().NemoLiveId != string.Empty)
                    {
                        requestBody = requestBody + "&liveId=" + LiveService.GetService().NemoLiveId;
                    }

                    // When there is no active call info the meeting id is null, and string.Format
                    // writes it as an empty string.
                    return string.Format(CallService.GetService().Html5Urls.meetingControlUrl, requestBody, CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
                }
            }
            else
            {
                log.Info("MeettingMGR isMeeting :" + CallService.GetService().IsMeeting);
                // Inside a meeting the caller's role decides the template; outside one the meeting
                // control template is used.
                if (CallService.GetService().IsMeeting)
                {
                    log.Info("MeetingMGR isOwner :" + CallService.GetService().IsMeetingOwnerOrHost);
                    if (CallService.GetService().IsMeetingOwnerOrHost)
                    {
                        if (CallService.GetService().MeetingRoomNumber.Length == 0 || CallService.GetService().Html5Urls.meetingControlUrl.Length == 0)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            Random random = new Random();
                            int num = random.Next(1000, 9999);
                            string MeetingNum = HttpUtility.UrlEncode(CallService.GetService().MeetingRoomNumber, Encoding.GetEncoding("GB2312"));
                            string requestBody = MeetingNum + "&" + num.ToString() + "&locale=" + AppUtils.sH5Locale;
                            if (CallService.GetService().ScheduledMeetingId != string.Empty && CallService.GetService().IsScheduledMeetingControl)
                            {
                                requestBody += "&scheduledMeetingId=";
                                requestBody += CallService.GetService().ScheduledMeetingId;
                                MeetingTitle.Text = HttpUtility.UrlDecode(CallService.GetService().ScheduledMeetingTitle);
                            }
                            else
                            {
                                MeetingTitle.Text = CallService.GetService().MeetingRoomDisplayName + "(" + CallService.GetService().MeetingRoomNumber + ")";
                            }
                            if (isLiveControl && LiveService.GetService().NemoLiveId != string.Empty)
                            {
                                requestBody = requestBody + "&liveId=" + LiveService.GetService().NemoLiveId;
                            }

                            return string.Format(CallService.GetService().Html5Urls.meetingControlUrl, requestBody, CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
                        }
                    }
                    else
                    {
                        // Participants who are neither owner nor host get the participant control
                        // template; the body is built exactly as for hosts.
                        if (CallService.GetService().MeetingRoomNumber.Length == 0 || CallService.GetService().Html5Urls.participantControlUrl.Length == 0)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            Random random = new Random();
                            int num = random.Next(1000, 9999);
                            string MeetingNum = HttpUtility.UrlEncode(CallService.GetService().MeetingRoomNumber, Encoding.GetEncoding("GB2312"));
                            string requestBody = MeetingNum + "&" + num.ToString() + "&locale=" + AppUtils.sH5Locale;
                            if (CallService.GetService().ScheduledMeetingId != string.Empty && CallService.GetService().IsScheduledMeetingControl)
                            {
                                requestBody += "&scheduledMeetingId=";
                                requestBody += CallService.GetService().ScheduledMeetingId;
                                MeetingTitle.Text = HttpUtility.UrlDecode(CallService.GetService().ScheduledMeetingTitle);
                            }
                            else
                            {
                                MeetingTitle.Text = CallService.GetService().MeetingRoomDisplayName + "(" + CallService.GetService().MeetingRoomNumber + ")";
                            }
                            if (isLiveControl && LiveService.GetService().NemoLiveId != string.Empty)
                            {
                                requestBody = requestBody + "&liveId=" + LiveService.GetService().NemoLiveId;
                            }

                            return string.Format(CallService.GetService().Html5Urls.participantControlUrl, requestBody, CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
                        }
                    }
                }
                else
                {
                    // Not in a meeting: the body is built as above and the meeting control
                    // template is used.
                    if (CallService.GetService().MeetingRoomNumber.Length == 0 || CallService.GetService().Html5Urls.meetingControlUrl.Length == 0)
                    {
                        return string.Empty;
                    }
                    else
                    {
                        Random random = new Random();
                        int num = random.Next(1000, 9999);
                        string MeetingNum = HttpUtility.UrlEncode(CallService.GetService().MeetingRoomNumber, Encoding.GetEncoding("GB2312"));
                        string requestBody = MeetingNum + "&" + num.ToString() + "&locale=" + AppUtils.sH5Locale;
                        if (CallService.GetService().ScheduledMeetingId != string.Empty && CallService.GetService().IsScheduledMeetingControl)
                        {
                            requestBody += "&scheduledMeetingId=";
                            requestBody += CallService.GetService().ScheduledMeetingId;
                            MeetingTitle.Text = HttpUtility.UrlDecode(CallService.GetService().ScheduledMeetingTitle);
                        }
                        else
                        {
                            MeetingTitle.Text = CallService.GetService().MeetingRoomDisplayName + "(" + CallService.GetService().MeetingRoomNumber + ")";
                        }
                        if (isLiveControl && LiveService.GetService().NemoLiveId != string.Empty)
                        {
                            requestBody = requestBody + "&liveId=" + LiveService.GetService().NemoLiveId;
                        }

                        return string.Format(CallService.GetService().Html5Urls.meetingControlUrl, requestBody, CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
                    }
                }
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Holding the left button on the title bar drags the window; DragMove returns only
            // when the button is released.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
                return;
            }
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            // The maximize button passes false, so it toggles between Normal and maximized.
            SwitchWindowState(false);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // AppUIState is told first, then the browser is disposed and its overlay closed.
            AppUIState.getIntance().CloseMeetingManagerWindow();
            CloseMeettingMgrWeb();
        }
        /// <summary>
        /// Acts only from Normal or Maximized; a minimized window is left as is. From Normal, false
        /// maximizes with restore icons and true maximizes as full screen, recording the choice in
        /// bFullScreen. From Maximized, false restores, while true goes full screen only if the
        /// current maximize was not already one, and otherwise restores.
        /// </summary>
        private void SwitchWindowState(Boolean fullScreen)
        {
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    {
                        this.bFullScreen = fullScreen;
                        if (fullScreen)
                        {
                            switch2FullScreenState();
                        }
                        else
                        {
                            switch2MaxState();
                        }

                        break;
                    }
                case WindowState.Maximized:
                    {
                        if (fullScreen)
                        {
                            if (!bFullScreen)
                            {
                                this.bFullScreen = fullScreen;
                                switch2FullScreenState();
                            }
                            else
                            {
                                switch2NormalState();
                            }
                        }
                        else
                        {
                            switch2NormalState();
                        }
                        break;
                    }
            }
        }

        private void switch2MaxState()
        {
            // Passing through Normal first makes Maximized a real state change even when the
            // window is already maximized.
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;

            // Swaps the maximize button's three template images (normal, hover, pressed) to the
            // restore icons; switch2NormalState swaps them back.
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        private void switch2FullScreenState()
        {
            // Same state sequence as switch2MaxState but leaves the button images untouched.
            this.WindowState = WindowState.Normal;
            this.WindowState = WindowState.Maximized;
        }

        private void switch2NormalState()
        {
            this.WindowState = WindowState.Normal;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            // Looks up a named Image in the button's template and skips it when absent; a missing
            // application resource makes FindResource throw.
            Image image = button.Template.FindName(imageName, button) as Image;
            if (null != image)
            {
                image.Source = (BitmapImage)Application.Current.FindResource(sourceName);
            }
        }

        // Mouse event handler for border resizing.
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            // These handlers only forward border and drag mouse events to mResizer, which does the
            // work.
            mResizer.resizeWindow(sender);
        }
        //切换成指针样式
        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            mResizer.displayResizeCursor(sender);
        }
        //重置成输入点样式
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            mResizer.resetCursor();
        }

        //窗口拖动
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            mResizer.dragWindow();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // On work areas shorter than 750 units the window is moved to the top edge of the
            // screen.
            if (SystemParameters.WorkArea.Height < 750) {
                this.Top = 0;
            }
        }

        //MeetingMgr web dev page
        private void dev_btn_Click(object sender, RoutedEventArgs e)
        {
            try {
                // Loads the typed address in the embedded browser with no target frame, no post
                // data and the headers from HttpRequest.GetAdditionalHeaders; a bad address or
                // failed navigation is logged instead of thrown.
                mWebBrowserOverlay._wb.Navigate(this.dev_tb.Text.Trim(), "", null, VellaLix.Utils.http.HttpRequest.GetAdditionalHeaders());
            } catch (Exception ex) {
                log.Error(ex);
            }
        }
    }

    /// <summary>
    /// 提供WebKit js 与 Win32 交互的接口
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class ScrpitAccess
    {
        log4net.ILog log = log4net.LogManager.GetLogger("ScrpitAccess");

        /// <summary>
        /// ComVisible(false) keeps the handler out of script reach while the page can still call
        /// the forwarding methods; when InterOp is unset, those calls are dropped.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(false)]
        public IScriptInterOp InterOp { get; set; }

        /// <summary>
        ///  提供接口来打印js log
        /// </summary>
        /// <param name="logStr"></param>
        [System.Runtime.InteropServices.ComVisible(true)]
        public void PrintLog(string logStr)
        {
            InterOp?.PrintLog(logStr);
        }

        /// <summary>
        ///  提供接口来获取预约会议的响应报文
        /// </summary>
        /// <param name="dataStr"></param>
        [System.Runtime.InteropServices.ComVisible(true)]
        public void ScheduleMeetingResult(string dataStr)
        {
            InterOp?.ScheduleMeetingResult(dataStr);
        }

        /// <summary>
        /// Carries no ComVisible attribute of its own but is public in a COM-visible class, so the
        /// page can call it like the others.
        /// </summary>
        public void messageFromH5(string msg)
        {
            InterOp?.messageFromH5(msg);
        }
        /// <summary>
        /// 向脚本发送消息
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="cmd"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool SendData2Script(WebBrowser wb, string cmd, object param)
        {
            try
            {
                // Calls the page's NAPIControl function with cmd and param. A bool result is
                // returned, while a null result, a script error or a non-bool result (whose cast
                // throws and is caught) all give false.
                var result = wb.InvokeScript("NAPIControl", new object[] { cmd, param });
                if (result != null)
                {
                    return (bool)result;
                }
            }
            catch (Exception ex)
            {
                log.Error("SendControl2Browser, cmd: " + cmd + ", param: " + param?.ToString() + ", ex: " + ex?.ToString());
            }

            return false;
        }

    }
}
