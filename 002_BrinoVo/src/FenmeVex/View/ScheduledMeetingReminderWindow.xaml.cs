/*
 * Shows a reminder for the scheduled meeting held in AppUIState, with its time range, title and
 * owner, and lets the user join it or open a web detail page. Reset must run first: it builds the
 * browser overlay, fills the reminder fields and, if asked, places the window near the
 * bottom-right of the work area. The detail button swaps the reminder grid for the browser and
 * loads the detail URL. Links under the torrera scheme are intercepted to start a call or write a
 * log line. Closing disposes the browser and clears AppUIState's reference to this window.
 */
using GalaSoft.MvvmLight;
using log4net;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View.Common;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace FenmeVex.View
{
    /// <summary>
    /// ScheduledMeetingReminderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduledMeetingReminderWindow : Window
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("ScheduledMeetingReminderWindow");

        private WebBrowserOverlay mWebBrowserOverlay;
        /// <summary>
        /// Reset stores this flag so that Detail_Button_Click can re-anchor the larger detail view
        /// to the same corner.
        /// </summary>
        private bool mIsOnScreenBottomRight = false;
        
        /// <summary>
        /// Reset replaces this with AppUIState's current event. GetWebBrowerUrl reads its id, while
        /// Incall_Button_Click reads AppUIState directly.
        /// </summary>
        private VellaLix.Module.RestAPI.ScheduledEvent mScheduleEvent = new VellaLix.Module.RestAPI.ScheduledEvent();
        
        public ScheduledMeetingReminderWindow()
        {
            InitializeComponent();
        }

        public void Reset(bool isOnScreenBottomRight)
        {
            mIsOnScreenBottomRight = isOnScreenBottomRight;
            // Every Reset creates a new overlay attached to bdWebBrower. Detail_Button_Click and
            // Window_Closed use it, so Reset has to run before either of them.
            mWebBrowserOverlay = new WebBrowserOverlay(bdWebBrower);
            mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(WebBrowser_Navigating);

            bdWebBrower.Visibility = Visibility.Collapsed;
            gridReminder.Visibility = Visibility.Visible;

            mScheduleEvent = AppUIState.getIntance().ScheduledEvent;
            // Start and end times are millisecond Unix timestamps, converted to local time.
            DateTime startTime = ConvertIntDateTime(mScheduleEvent.startTime);
            DateTime endTime = ConvertIntDateTime(mScheduleEvent.endTime);
            // Format 't' is the current culture's short time pattern, so the text reads like
            // "09:00 - 10:30" or "9:00 AM - 10:30 AM".
            string times = startTime.GetDateTimeFormats('t')[0].ToString() + " - " + endTime.GetDateTimeFormats('t')[0].ToString();
            // Only the day of month is compared. The dates line appears when start and end fall on
            // different day numbers, such as the 3rd to the 4th.
            tbConferenceDates.Visibility = startTime.Day == endTime.Day ? Visibility.Collapsed : Visibility.Visible;
            tbConferenceTime.Text = times;
            tbConferenceTitle.Text = mScheduleEvent.title;
            tbConferenceOwner.Text = mScheduleEvent.ownerName;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The window's top-left corner goes 400 from the work area's right edge and 220 from
            // its bottom. On a 1920×1040 work area that gives Left 1520 and Top 820.
            if (isOnScreenBottomRight)
            {
                double screenWidth = SystemParameters.WorkArea.Width;
                double screeHeight = SystemParameters.WorkArea.Height;
                Left = screenWidth - 400;
                Top = screeHeight - 220;
            }
        }

        /// <summary>
        /// Opens the detail view without a click. The handler ignores its sender and arguments, so
        /// passing nulls works.
        /// </summary>
        public void NotifyToClickDetailButton()
        {
            Detail_Button_Click(null, null);
        }


        /// <summary>
        /// 把时间戳转换成标准时间格式
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        private System.DateTime ConvertIntDateTime(double d)
        {
            System.DateTime time = System.DateTime.MinValue;
            // Treats d as milliseconds since 1970-01-01 UTC and converts the result to the local
            // zone. For example, 3,600,000 is 01:00 UTC, which shows as 09:00 in a UTC+8 zone.
            time = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)
                .AddMilliseconds(d));
            return time;
        }

        /// <summary>
        /// Web浏览器的导航栏的回调函数
        /// </summary>
        /// <param name="e"></param>
        private void WebBrowser_Navigating(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            // Only torrera links are handled. Each of the three recognised hosts cancels the
            // navigation, so the browser never tries to load it.
            if (e.Uri != null)
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    //日志不用关闭浏览器
                    if (e.Uri.Host.Equals("hostmeeting"))
                    {
                        // hostmeeting starts a meeting-management call that carries the host
                        // password. All values come from the link's query string.
                        e.Cancel = true;
                        string telnum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                        string scheduledMeetingId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                        string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                        string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");
                        // A call is prepared only when both the number and the meeting id are
                        // present; otherwise the link is swallowed and the window stays open.
                        if (!string.IsNullOrEmpty(telnum) && !string.IsNullOrEmpty(scheduledMeetingId))
                        {
                            App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
                            UIPrepareMakeCallInfo uiPrepareMakeCall = new UIPrepareMakeCallInfo();
                            uiPrepareMakeCall.DialNumber = telnum;
                            uiPrepareMakeCall.DialType = UIDialType.MeetingMgr;
                            uiPrepareMakeCall.CallSource = ParticipateMeetingEnum.ScheduleMeeting;
                            uiPrepareMakeCall.CallSessionMode = UICallSessionMode.CallOnly;
                            uiPrepareMakeCall.IsScheduledMeetingControl = true;
                            uiPrepareMakeCall.ScheduledMeetingId = scheduledMeetingId;
                            uiPrepareMakeCall.ScheduledMeetingTitle = title;
                            uiPrepareMakeCall.HostPwd = hostPwd;
                            CallService.GetService().StartPrepareToMakeCall(uiPrepareMakeCall);
                            Close();
                        }
                    }
                    else if (e.Uri.Host.Equals("call"))
                    {
                        // call joins as an ordinary audio/video call and, unlike hostmeeting, also
                        // passes the meeting password.
                        e.Cancel = true;
                        string telnum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                        string scheduledMeetingId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                        string password = StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                        string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                        string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");
                        if (!string.IsNullOrEmpty(telnum) && !string.IsNullOrEmpty(scheduledMeetingId))
                        {
                            App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
                            UIPrepareMakeCallInfo uiPrepareMakeCall = new UIPrepareMakeCallInfo();
                            uiPrepareMakeCall.DialNumber = telnum;
                            uiPrepareMakeCall.DialType = UIDialType.AudioVideo;
                            uiPrepareMakeCall.CallSource = ParticipateMeetingEnum.ScheduleMeeting;
                            uiPrepareMakeCall.CallSessionMode = UICallSessionMode.CallOnly;
                            uiPrepareMakeCall.IsScheduledMeetingControl = true;
                            uiPrepareMakeCall.ScheduledMeetingId = scheduledMeetingId;
                            uiPrepareMakeCall.ScheduledMeetingTitle = title;
                            uiPrepareMakeCall.ScheduledPassword = password;
                            uiPrepareMakeCall.HostPwd = hostPwd;
                            CallService.GetService().StartPrepareToMakeCall(uiPrepareMakeCall);
                            Close();
                        }
                    }
                    else if (e.Uri.Host.Equals("log"))
                    {
                        // Log links are cancelled but, unlike the call links, leave the window
                        // open.
                        e.Cancel = true;
                        Log.Info(e.Uri.Query);
                    }

                }
            }
        }


        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The main window's shadow is restored only when the client is neither in content-only
            // mode nor in a video call.
            if (AppService.GetService().ClientWindowStatus != ClientWindowState.InContentOnly
                && AppService.GetService().ClientWindowStatus != ClientWindowState.InVideoCall)
            {
                AppUIState.getIntance().SetMainWindowShadow(1);
            }
            
            CloseWebBrower();
            // Drops AppUIState's reference to this window once it has closed.
            AppUIState.getIntance().mScheduledMeetingReminderWindow = null;
        }
        
        private void Detail_Button_Click(object sender, RoutedEventArgs e)
        {
            bdWebBrower.Visibility = Visibility.Visible;
            gridReminder.Visibility = Visibility.Collapsed;

            // The detail window is 480×400, so anchoring it 500 and 420 from the work area edges
            // leaves a 20-unit margin on the right and at the bottom.
            if (mIsOnScreenBottomRight)
            {
                double screenWidth = SystemParameters.WorkArea.Width;
                double screeHeight = SystemParameters.WorkArea.Height;
                Left = screenWidth - 500;
                Top = screeHeight - 420;
            }

            Height = 400;
            Width = 480;

            OpenWebBrower();
        }

        private void Incall_Button_Click(object sender, RoutedEventArgs e)
        {
            // Joins with the number and id of AppUIState's current event, without a title or
            // password. If either value is missing, no call is prepared, but the window still
            // closes.
            string telnum = AppUIState.getIntance().ScheduledEvent.conferenceNumber;
            string scheduledMeetingId = AppUIState.getIntance().ScheduledEvent.id;
            if (!string.IsNullOrEmpty(telnum) && !string.IsNullOrEmpty(scheduledMeetingId))
            {
                App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
                UIPrepareMakeCallInfo uiPrepareMakeCall = new UIPrepareMakeCallInfo();
                uiPrepareMakeCall.DialNumber = telnum;
                uiPrepareMakeCall.DialType = UIDialType.AudioVideo;
                uiPrepareMakeCall.CallSource = ParticipateMeetingEnum.ScheduleMeeting;
                uiPrepareMakeCall.CallSessionMode = UICallSessionMode.CallOnly;
                uiPrepareMakeCall.IsScheduledMeetingControl = true;
                uiPrepareMakeCall.ScheduledMeetingId = scheduledMeetingId;
                CallService.GetService().StartPrepareToMakeCall(uiPrepareMakeCall);
            }
            Close();
        }


        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Loads and shows the detail page only when a detail URL template is configured.
        /// </summary>
        public void OpenWebBrower()
        {
            string url = GetWebBrowerUrl();
            if (url.Length > 0)
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }
        }

        public void CloseWebBrower()
        {
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }

        private string GetWebBrowerUrl()
        {
            //1、判断url是否为空
            if (CallService.GetService().Html5Urls.pcMeetingDetailUrl.Length > 0)
            {
                //2、添加后台参数
                Random ne = new Random();
                int code = ne.Next(1000, 9999);
                // Fills the pcMeetingDetailUrl template with the random code (1000–9998), the
                // locale and the event id. For example, code 5173 and id abc give
                // ?random=5173&locale=...&id=abc.
                string param = "?random=" + code + "&locale=" + AppUtils.sH5Locale
                    + "&id=" + mScheduleEvent.id;
                //3、格式化url
                return string.Format(CallService.GetService().Html5Urls.pcMeetingDetailUrl, param);
            }
            return string.Empty;
        }
    }
}
