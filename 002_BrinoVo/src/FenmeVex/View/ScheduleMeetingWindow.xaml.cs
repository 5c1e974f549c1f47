/*
 * Runs a hidden browser page that creates a scheduled meeting, cancels one, or fetches share info
 * for a request message, then sends the page's answer back over TCP. Init keeps the
 * NamedPipeProtocol message and loads the scheduler page into a window of zero size and opacity.
 * The window is exposed to page script through mScrpitAccess. A "H5LoadCompleted" result triggers
 * the script call that the message subtype selects. Any other result is written into the message's
 * data and sent with TcpSocket, and AppUIState is then asked to close the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using FenmeVex.OutlookPlugin;
using FenmeVex.OutlookPlugin.Beans;
using FenmeVex.Service;
using FenmeVex.ViewModel.Data;
using VellaLix.Utils.Common;
using FenmeVex.ViewModel;
using FenmeVex.View.Utils;

namespace FenmeVex.View
{
    public partial class ScheduleMeetingWindow : Window, IScriptInterOp
    {
        static log4net.ILog log = log4net.LogManager.GetLogger(typeof(ScheduleMeetingWindow).Name);
        WebBrowserOverlay mWebBrowserOverlay = null;
        ScrpitAccess mScrpitAccess = new ScrpitAccess();
        /// <summary>
        /// The request being served. Init sets it, and every script call and result handler reads
        /// it, so Init must run before the page reports that loading is complete.
        /// </summary>
        private NamedPipeProtocol param = null;
        public ScheduleMeetingWindow()
        {
            InitializeComponent();
            mWebBrowserOverlay = new WebBrowserOverlay(bdMeetinMgrInRecv);
            mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(WebBrowser_Navigating);
            mScrpitAccess.InterOp = this;
            mWebBrowserOverlay._wb.ObjectForScripting = mScrpitAccess;
        }

        public void Init(NamedPipeProtocol msg)
        {
            param = msg;
            log.Info("ScheduleMeetingWindow : " + JsonUtil.toJson(param));
            OpenEditScheduleMeetingWebBrowser();
        }

        /// <summary>
        /// 打开webBrowser 进入视讯会议管理界面 创建conference
        /// </summary>
        private void OpenEditScheduleMeetingWebBrowser()
        {
            string url = GetConferenceSchedulerUrl();
            // An empty template gives an empty URL, so no page is loaded, but the window is still
            // made invisible below.
            if (url.Length > 0)
            {
                mWebBrowserOverlay.Url = url;
            }
            // Zero size and zero opacity keep the window invisible while the page runs; the user
            // sees nothing of the browser itself.
            bdMeetinMgrInRecv.Height = bdMeetinMgrInRecv.Width = this.Height = this.Width = 0;
            bdMeetinMgrInRecv.Opacity = 0;
            this.Opacity = 0;
            WindowState = WindowState.Normal;
        }

        public void CloseEditScheduleMeettingWeb()
        {
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }

        /// <summary>
        /// Builds the scheduler URL by putting a query string into the pcScheduledMeetingUrl
        /// template at its format placeholder, or returns an empty string when no template is
        /// configured.
        /// </summary>
        private string GetConferenceSchedulerUrl()
        {
            //1、判断url是否为空
            if (CallService.GetService().Html5Urls.pcScheduledMeetingUrl.Length > 0)
            {
                //2、添加后台参数
                Random ne = new Random();
                // Next(1000, 9999) excludes its upper bound, so the code is in 1000–9998. For
                // example, 4821 for a user outside the enterprise gives
                // ?random=4821&locale=...&userInEnterprise=false&isOutlookAddin=true.
                int code = ne.Next(1000, 9999);
                string param = "?random=" + code + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AccountService.GetService().UserInEnterprise ? "true" : "false") + "&isOutlookAddin=true";
                if (AppUIManager.IsCustomApp())
                {
                    // Custom apps get their share parameters appended after isOutlookAddin, inside
                    // the same placeholder substitution.
                    param += AppUIManager.GetManager().ScheduleShareParam;
                }
                return string.Format(CallService.GetService().Html5Urls.pcScheduledMeetingUrl, param);
                
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Passes the request's data to the page's createMeeting function. It returns true whether
        /// or not the script call throws; an exception is only logged with its stack trace.
        /// </summary>
        public bool CreateMeeting()
        {
            bool returns = true;
            try
            {
                if (null != mWebBrowserOverlay)
                {
                    log.Info("ScheduleMeetingWindow - InvokeScript(createMeeting),param = " + param.data);
                    mWebBrowserOverlay.WebBrowser.InvokeScript("createMeeting", param.data);
                }
            }
            catch (Exception ex)
            {
                log.Error("CreateMeeting : " + ex.StackTrace);
            }
            return returns;
        }

        public bool GetShareInfo()
        {
            bool returns = true;
            try
            {
                if (null != mWebBrowserOverlay)
                {
                    log.Info("ScheduleMeetingWindow - InvokeScript(getShareInfo)");
                    mWebBrowserOverlay.WebBrowser.InvokeScript("getShareInfo");
                }
            }
            catch (Exception ex)
            {
                log.Error("getShareInfo : " + ex.StackTrace);
            }
            return returns;
        }

        /// <summary>
        /// Web浏览器的导航栏的回调函数
        /// </summary>
        /// <param name="e"></param>
        private void WebBrowser_Navigating(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    if (e.Uri.Host.Equals("log"))
                    {
                        e.Cancel = true;

                        if (e.Uri.Query != null)
                        {
                            log.Info(e.Uri.Query);
                        }
                        return;
                    }
                }

                if (e.Uri.Query.IndexOf("closeDialog=true") != -1)
                {
                    Close();
                }
            }
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CloseEditScheduleMeettingWeb();
            AppUIState.getIntance().CloseScheduleMeetingWindow();
        }

        public void PrintLog(Object logStr)
        {
            // A null argument passes the cast and is not logged.
            string str = (string)logStr;
            if (null != str)
            {
                log.Info(str);
            }             
        }

        public void ScheduleMeetingResult(string dataStr)
        {
            if (null != dataStr && !String.IsNullOrEmpty(dataStr))
            {
                // Load completion is the signal to send the request. The subtype picks
                // getShareInfo, createMeeting or delMeeting; any other subtype does nothing.
                if (dataStr.Equals("H5LoadCompleted"))
                {
                    if (param.subtype.Equals(MessageType.GetShareInfo))
                    {
                        GetShareInfo();
                    }
                    else if (param.subtype.Equals(MessageType.CreateMeeting))
                    {
                        CreateMeeting();
                    }
                    else if (param.subtype.Equals(MessageType.CancelMeeting))
                    {
                        CancelMeeting();
                    }
                }
                else
                {
                    
                    log.Info("ScheduleMeetingResult - " + dataStr);
                    // Any other string is treated as the page's JSON answer. It is parsed into
                    // ScheduleMeetingResult and serialized again, so param.data holds the
                    // re-serialized object rather than the raw string.
                    ScheduleMeetingResult  result = (ScheduleMeetingResult)(JsonUtil.toObject(dataStr, typeof(ScheduleMeetingResult)));

                    if (param.subtype.Equals(MessageType.GetShareInfo))
                    {
                        param.subtype = MessageType.GetShareInfo;
                    }
                    else if (param.subtype.Equals(MessageType.CreateMeeting))
                    {
                        param.subtype = MessageType.CreateMeeting;
                    }
                    else if (param.subtype.Equals(MessageType.CancelMeeting))
                    {
                        param.subtype = MessageType.CancelMeeting;
                    }

                    param.data = JsonUtil.toJson(result);
                    // The whole request message, carrying its subtype and the new data, goes back
                    // over the TCP socket, and the window is then closed through AppUIState.
                    TcpSocket.GetInstance().SendData(JsonUtil.toJson(param));
                    AppUIState.getIntance().CloseScheduleMeetingWindow();
                }             
            }
            else
            {
                log.Error("ScheduleMeetingResult - return null or empty");
            }
        }

        /// <summary>
        /// Calls the page's delMeeting with the request data. Like CreateMeeting, it returns true
        /// even after a logged exception.
        /// </summary>
        public bool CancelMeeting()
        {
            bool returns = true;
            try
            {
                if (null != mWebBrowserOverlay)
                {
                    log.Info("ScheduleMeetingWindow - InvokeScript(delMeeting),param = " + param.data);
                    mWebBrowserOverlay.WebBrowser.InvokeScript("delMeeting", param.data);
                }
            }
            catch (Exception ex)
            {
                log.Error("CreateMeeting : " + ex.StackTrace);
            }
            return returns;
        }

        public void messageFromH5(string msg)
        {

        }
    }
}
