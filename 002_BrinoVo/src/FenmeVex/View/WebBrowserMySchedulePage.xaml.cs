/*
 * Hosts a web page for the user's meeting schedule and turns its custom-scheme links into native
 * actions. OpenWebBrowser hooks the overlay's navigation callback and loads either a calendar
 * address built from a server-supplied template or a given address. Each navigation reported by
 * the overlay then passes through WebBrowser_Navigating. For torrera links it cancels the load and
 * starts a scheduled-meeting call through CallService or writes the page's log text to the logger.
 * For obnerex-open links it decodes a base64 share address and opens the share-center window. The
 * page is also the InterOp target of the embedded browser's scripting object.
 */
using log4net;
using mshtml;
using FenmeVex.View.Common;
using FenmeVex.Service.Data;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using FenmeVex.View.Utils;
using VellaLix;
using VellaLix.Service;
using VellaLix.Utils;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBrowserMySchedulePage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserMySchedulePage : Page, IScriptInterOp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserMySchedulePage).Name);
        /// <summary>
        /// Set as the browser's ObjectForScripting in the constructor with this page as its
        /// InterOp, which ties script in the page to the IScriptInterOp members below.
        /// </summary>
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        public WebBrowserMySchedulePage()
        {
            InitializeComponent();
            myWebBrowser.LoadCompleted += delegate { return; };
            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
        }
        /// <summary>
        /// Disposes the embedded browser control itself, so it cannot be used after this call.
        /// </summary>
        public void CleanWebCache()
        {
            this.myWebBrowser.Dispose();
        }

        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Removing before adding keeps a single subscription of this handler on the overlay
            // even when OpenWebBrowser is called repeatedly with the same overlay.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            string calendarUrl = GetCalendarUrl();
            // GetCalendarUrl returns an empty string when no calendar template is configured;
            // nothing is shown then.
            if (string.Empty == calendarUrl)
            {
                log.Error("get GetCalendar url error !");
                return;
            }

            log.Info("nemo Calendar url: " + calendarUrl);
            try
            {
                // Setting Url or showing the overlay may throw; the error is logged and swallowed
                // so the caller continues.
                mWebBrowserOverlay.Url = calendarUrl;
                mWebBrowserOverlay.Show();
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + calendarUrl, e);
            }
        }
        /// <summary>
        /// Same flow as the overload above, but for a caller-supplied address instead of the built
        /// calendar address.
        /// </summary>
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay, string url)
        {
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            if (string.Empty == url)
            {
                log.Error("get GetCalendar url error !");
                return;
            }

            log.Info("nemo Calendar url: " + url);
            try
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }
            catch (Exception e)
            {
                log.Error("web brower navigate error, url: " + url, e);
            }
        }

        /// <summary>
        /// Overlay callback; forwards to the shared navigation handler with no sender.
        /// </summary>
        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            WebBrowser_Navigating(null, e);

        }

        /// <summary>
        /// Links whose scheme is torrera or obnerex-open are cancelled so the browser never loads
        /// them, and are handled natively; any other address is left to load normally.
        /// </summary>
        void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.Uri != null)
            {
                // The address is logged only in the form produced by LogUtil.Base64Log.
                log.Info("WebBrowser_Navigating:" + LogUtil.Base64Log(string.Format("{0}", e.Uri)));
            }
            //处理点击会议号事件
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                // hostmeeting joins as a managed meeting (DialType MeetingMgr) and passes the host
                // password. Both number and scheduledMeetingId must be present, otherwise the link
                // is just cancelled and nothing else happens.
                if (e.Uri.Host.Equals("hostmeeting"))
                {
                    //参会操作
                    e.Cancel = true;
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string scheduleId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");


                    if (!string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(scheduleId))
                    {
                        // A 3000 ms toast tells the user a call is being prepared before
                        // CallService takes over.
                        App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
                        UIPrepareMakeCallInfo callInfo = new UIPrepareMakeCallInfo
                        {
                            DialNumber = number,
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
                        CallService.GetService().StartPrepareToMakeCall(callInfo);
                    }
                }
                else if (e.Uri.Host.Equals("call"))
                {
                    //参会操作
                    e.Cancel = true;
                    // call joins as an ordinary audio/video call and additionally forwards the
                    // meeting password; the same number and id requirement applies.
                    string number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                    string scheduleId = StringHandle.AnalysisCommon(e.Uri.Query, "scheduledMeetingId=");
                    string scheduleMeetingPassword = StringHandle.AnalysisCommon(e.Uri.Query, "password=");
                    string title = StringHandle.AnalysisCommon(e.Uri.Query, "title=");
                    string hostPwd = StringHandle.AnalysisCommon(e.Uri.Query, "hostPwd=");

                    if (!string.IsNullOrEmpty(number) && !string.IsNullOrEmpty(scheduleId))
                    {
                        App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
                        UIPrepareMakeCallInfo callInfo = new UIPrepareMakeCallInfo
                        {
                            DialNumber = number,
                            DialType = UIDialType.AudioVideo,
                            CallSource = ParticipateMeetingEnum.ScheduleMeeting,
                            CallSessionMode = UICallSessionMode.CallOnly,
                            AnonymousCall = false,
                            IsUserIdCall = false,
                            IsScheduledMeetingControl = true,
                            ScheduledMeetingId = scheduleId,
                            ScheduledMeetingTitle = title,
                            ScheduledPassword = scheduleMeetingPassword,
                            HostPwd = hostPwd
                        };
                        CallService.GetService().StartPrepareToMakeCall(callInfo);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    e.Cancel = true;
                    //就是记录nemo-web的log
                    if (e.Uri.Query != null)
                    {
                        log.Info(e.Uri.Query);
                    }
                }
            }

            // The log host is handled here as well; the obnerex-open branch returns right after
            // opening the window.
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("log"))
                    {
                        e.Cancel = true;
                        //就是记录nemo-web的log
                        if (e.Uri.Query != null)
                        {
                            log.Info(e.Uri.Query);
                        }
                    }
                }
                else if (e.Uri.Scheme.Equals("obnerex-open"))
                {
                    e.Cancel = true;
                    //AIC-660新增的Q&A
                    string base64Str = StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                    CallService.GetService().ShareCenterUrl = StringHandle.DecodeBase64(Encoding.UTF8, base64Str);

                    AppUIState.getIntance().OpenShareCenterPlayWindow(0);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the calendar address by inserting query parameters into the server-provided
        /// pcCalendarUrl template at its {0} placeholder. The random value comes from Next(1000,
        /// 9999), so it lies between 1000 and 9998; e.g. 4821 for an enterprise user gives
        /// &amp;random=4821&amp;userInEnterprise=true&amp;locale= followed by AppUtils.sH5Locale
        /// and #/.
        /// </summary>
        private string GetCalendarUrl()
        {
            if (CallService.GetService().Html5Urls.pcCalendarUrl.Length == 0)
            {
                return string.Empty;
            }

            Random rd = new Random();
            int randomString = rd.Next(1000, 9999);
            string mParams = "&random=" + randomString.ToString() + "&userInEnterprise=" + ((AccountService.GetService().UserInEnterprise) ? "true" : "false") + "&locale=" + AppUtils.sH5Locale + "#/";
            return string.Format(CallService.GetService().Html5Urls.pcCalendarUrl, mParams);
        }

        #region IScriptInterOp
        /// <summary>
        /// Script may pass any object; only strings are logged and anything else is ignored.
        /// </summary>
        public void PrintLog(object logStr)
        {
            string str = logStr as string;
            if (null != str)
            {
                log.Info(str);
            }
        }
        /// <summary>
        /// IScriptInterOp members that accept the call and do nothing.
        /// </summary>
        public void messageFromH5(string msg)
        {
        }
        /// <summary>
        /// H5回调接口定义
        /// </summary>
        /// <param name="dataStr"></param>
        public void ScheduleMeetingResult(string dataStr)
        {
        }

        #endregion
    }

}
