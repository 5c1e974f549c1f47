using FenmeVex.View.Utils;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using log4net;
using FenmeVex.ViewModel.Data;
using mshtml;
using FenmeVex.View.Common;
using FenmeVex.Model;
using FenmeVex.ViewModel;
using FenmeVex.Service.Data;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBrowserAppointmentPage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserAppointmentPage : Page, IScriptInterOp
    {
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserAppointmentPage).Name);

        public WebBrowserAppointmentPage()
        {
            this.InitializeComponent();

            // 添加WebBrowser加载完事件
            this.myWebBrowser.LoadCompleted += (sender, e) =>
                {
                };
            // InterOp is set before mScrpitAccess is exposed as ObjectForScripting, so the object
            // already points at this page when script can reach it.
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
        }

        /// <summary>
        /// Disposes the page's own WebBrowser, not any overlay passed to OpenWebBrowser; that
        /// browser cannot be used afterwards.
        /// </summary>
        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }

        /// <summary>
        /// 在Web浏览器中打开会议管理
        /// </summary>
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Removing the handler before adding it keeps exactly one subscription when this
            // method is called repeatedly with the same overlay.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            string meetingMgrUrl = GetConferenceSchedulerUrl();
            // An empty URL means no pcScheduledMeetingUrl is configured. It is only logged, and
            // the overlay is left as it was.
            if (meetingMgrUrl == string.Empty)
            {
                log.Error("get GetConferenceScheduler url error !");
            }
            else
            {
                // The URL is logged only in its Base64Log form, both here and on failure.
                log.Info("nemo Navigating url: " + VellaLix.Utils.LogUtil.Base64Log(meetingMgrUrl));
                try
                {
                    mWebBrowserOverlay.Url = meetingMgrUrl;
                    mWebBrowserOverlay.Show();
                }
                catch(Exception ex)
                {
                    log.Error("web brower navigate error, url: " + VellaLix.Utils.LogUtil.Base64Log(meetingMgrUrl), ex);
                }
            }
        }

        /// <summary>
        /// Adapts the overlay's single-argument delegate to the sender/args handler; the sender is
        /// passed as null and is not used.
        /// </summary>
        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            WebBrowser_Navigating(null, e);
        }

        // 网页跳转
        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null)
            {
                log.Info("WebBrowser_Navigating:" + VellaLix.Utils.LogUtil.Base64Log(String.Format("{0}", e.Uri)));
            }
            if (e.Uri != null && null != e.Uri.Scheme && e.Uri.Scheme.Equals("torrera"))
            {
                
                // hostmeeting and call both need a non-empty number and scheduledMeetingId;
                // otherwise the link is still cancelled but nothing is dialed. Both show the
                // PrepareMakecall toast for 3000 ms and start a CallOnly, non-anonymous
                // scheduled-meeting call. hostmeeting dials as UIDialType.MeetingMgr, while call
                // dials as AudioVideo and also carries the meeting password.
                if (e.Uri.Host.Equals("hostmeeting"))
                {
                    e.Cancel = true;
                    string roomNum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string scheduleId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");

                    if (!String.IsNullOrEmpty(roomNum)
                        && !String.IsNullOrEmpty(scheduleId))
                    {
                        App.ShowToast(FenmeVex.View.Utils.Res.GetString("PrepareMakecall"), 3000);
                        UIPrepareMakeCallInfo info = new UIPrepareMakeCallInfo
                        {
                            DialNumber = roomNum,
                            DialType = UIDialType.MeetingMgr,
                            CallSource = ParticipateMeetingEnum.ScheduleMeeting,
                            CallSessionMode = UICallSessionMode.CallOnly,
                            AnonymousCall = false,
                            IsUserIdCall = false,
                            IsScheduledMeetingControl = true,
                            ScheduledMeetingId = scheduleId,
                            ScheduledMeetingTitle = title,
                            HostPwd = hostPwd
                        };
                        CallService.GetService().StartPrepareToMakeCall(info);
                    }
                }
                else if (e.Uri.Host.Equals("call"))
                {
                    e.Cancel = true;
                    string roomNum = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string scheduleId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string password = StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");

                    if (!String.IsNullOrEmpty(roomNum)
                        && !String.IsNullOrEmpty(scheduleId))
                    {
                        App.ShowToast(FenmeVex.View.Utils.Res.GetString("PrepareMakecall"), 3000);
                        UIPrepareMakeCallInfo info = new UIPrepareMakeCallInfo
                        {
                            DialNumber = roomNum,
                            DialType = UIDialType.AudioVideo,
                            CallSource = ParticipateMeetingEnum.ScheduleMeeting,
                            CallSessionMode = UICallSessionMode.CallOnly,
                            AnonymousCall = false,
                            IsUserIdCall = false,
                            IsScheduledMeetingControl = true,
                            ScheduledMeetingId = scheduleId,
                            ScheduledMeetingTitle = title,
                            ScheduledPassword = password,
                            HostPwd = hostPwd
                        };
                        CallService.GetService().StartPrepareToMakeCall(info);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    e.Cancel = true;
                    if (null != e.Uri.Query)
                        log.Info(e.Uri.Query);
                }else if (e.Uri.Host.Equals("tomeetingdetail"))
                {
                    // Unlike the other commands, the url value is taken from the whole AbsoluteUri
                    // with AnalysisSubString rather than from the query, and the navigation is not
                    // cancelled.
                    string url = StringHandle.AnalysisSubString(e.Uri.AbsoluteUri, "url=");
                    if (!FenmeVex.Util.StringHelper.IsEmpty(url))
                    {
                        // The extracted URL goes to the main control window's conferencePage,
                        // which is reached through AppUIState.
                        AppUIState.getIntance().MainControlWindow.conferencePage.ToMeetingDetail(url);
                    }
                    else
                    {
                        log.Error("WebBrowser_Navigating: url is Empty!");
                    }
                }
            }
        }

        // 会议管理的访问URL
        private string GetConferenceSchedulerUrl()
        {
            // Html5Urls.pcScheduledMeetingUrl is a format string whose {0} receives the
            // parameters. With random 4821 and UserInEnterprise true, {0} becomes
            // "&random=4821&userInEnterprise=true&locale=" plus sH5Locale plus "#/schedule", so
            // the hash route comes last. Next(1000, 9999) yields values from 1000 to 9998, and any
            // UserInEnterprise value other than true gives "false".
            if (CallService.GetService().Html5Urls.pcScheduledMeetingUrl.Length != 0)
            {
                Random rd = new Random();
                int random = rd.Next(1000, 9999);
                string uri = "&random=" + random.ToString() + "&userInEnterprise=" + (AccountService.GetService().UserInEnterprise == true ? "true" : "false")
                    + "&locale=" + AppUtils.sH5Locale + "#/schedule";
                return string.Format(CallService.GetService().Html5Urls.pcScheduledMeetingUrl, uri);
            }
            return string.Empty;
        }

        /// <summary>
        /// Called from script with an object. A null value passes the cast and is skipped, while a
        /// non-string value makes the cast throw.
        /// </summary>
        public void PrintLog(object logStr)
        {
            string str = (string)logStr;
            if (null != str)
            {
                log.Info(str);
            }
        }

        public void ScheduleMeetingResult(string dataStr)
        {

        }
       /// <summary>
       /// 接受H5消息
       /// </summary>
       /// <param name="msg"></param>
        public void messageFromH5(string msg)
        {
           
        }
    }
}
