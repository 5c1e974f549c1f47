using FenmeVex.View.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using log4net;
using FenmeVex.ViewModel.Data;
using mshtml;
using FenmeVex.View.Common;
using FenmeVex.Service;
using FenmeVex.Model;

namespace FenmeVex.View
{
    /// <summary>
    /// WebBrowserCreateLivePage.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowserCreateLivePage : Page, IScriptInterOp
    {
        private ScrpitAccess mScrpitAccess = new ScrpitAccess();
        private static readonly ILog log = LogManager.GetLogger(typeof(WebBrowserCreateLivePage).Name);

        public WebBrowserCreateLivePage()
        {
            this.InitializeComponent();

            mScrpitAccess.InterOp = this;
            myWebBrowser.ObjectForScripting = mScrpitAccess;
        }

        public void CleanWebCache()
        {
            myWebBrowser.Dispose();
        }

        /// <summary>
        /// 在Web浏览器中nemo live界面
        /// </summary>
        public void OpenWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Removing the handler before adding it keeps a single subscription across repeated
            // calls.
            mWebBrowserOverlay.DelegateNavigating -= MWebBrowserOverlay_DelegateNavigating;
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;

            string createLiveUrl = GetNemoLiveUrl();
            // If no liveListUrl is configured, only an error is logged and nothing is shown.
            if (createLiveUrl == string.Empty)
            {
                log.Error("get GetNemoLiveUrl  url error !");
            }
            else
            {
                log.Info("nemo live url: " + VellaLix.Utils.LogUtil.Base64Log(createLiveUrl));
                try
                {
                    mWebBrowserOverlay.Url = createLiveUrl;
                    mWebBrowserOverlay.Show();
                }
                catch(Exception ex)
                {
                    log.Error("web brower navigate error, url: " + VellaLix.Utils.LogUtil.Base64Log(createLiveUrl), ex);
                }
            }
        }

        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            WebBrowser_Navigating(null, e);
        }

        // 网页跳转
        private void WebBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null)
                log.Info("WebBrowser_Navigating:" + VellaLix.Utils.LogUtil.Base64Log(e.Uri.ToString()));
            if (e.Uri != null && null != e.Uri.Scheme)
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    // Only the log host is handled here, and it returns early; any other torrera
                    // link continues to the path and scheme checks below.
                    if (e.Uri.Host.Equals("log"))
                    {
                        e.Cancel = true;
                        if (null != e.Uri.Query)
                            log.Info("WebBrowser_Navigating:" + VellaLix.Utils.LogUtil.Base64Log(e.Uri.Query));
                        return;
                    }
                }

                // Matches on the path alone, whatever the scheme or host. A non-empty query is
                // stored in LiveService.HostLiveQuery before OpenHostLiveWindow is called. An
                // empty query still cancels the navigation but opens nothing.
                if(e.Uri.LocalPath.Equals("/live/liveVideo/pcclient/manage"))
                {
                    e.Cancel = true;
                    string query = e.Uri.Query;
                    if (query != null && query != string.Empty)
                    {
                        LiveService.GetService().HostLiveQuery = query; 
                        AppUIState.getIntance().OpenHostLiveWindow();
                    }
                }

                if(e.Uri.Scheme.Equals("obnerex-playback"))
                {
                    e.Cancel = true;
                    string query = e.Uri.Query;
                    string serverAddr;
                    string httpheader;
                    string httpport;
                    // s_IsPub selects plain http with mHttpPort; otherwise https with mHttpsPort
                    // is used. Both use the same mServerAddress.
                    if (AppUtils.s_IsPub)
                    {
                        httpheader = "http://";
                        serverAddr = Service.DatabaseService.GetService().AddressInfo.mServerAddress;
                        httpport = Service.DatabaseService.GetService().AddressInfo.mHttpPort.ToString();
                    }
                    else
                    {
                        httpheader = "https://";
                        serverAddr = Service.DatabaseService.GetService().AddressInfo.mServerAddress;
                        httpport = Service.DatabaseService.GetService().AddressInfo.mHttpsPort.ToString();
                    }
                    // The URL is built from the header, the server address, ':' and the port, the
                    // playback path, and the link's query including its leading '?'. It is stored
                    // before the window is requested, and ShareCenterPlayWindow reads
                    // ShareCenterUrl when it is constructed.
                    CallService.GetService().ShareCenterUrl = httpheader + serverAddr + ":" + httpport + "/live/liveVideo/pcclient/playback" + query;
                    AppUIState.getIntance().OpenShareCenterPlayWindow(0);
                }
            }
        }

        private string GetNemoLiveUrl()
        {
            // Unlike the appointment page, the parameters are appended to liveListUrl directly
            // rather than formatted into it. UserInEnterprise is written in its default string
            // form instead of a lowercase literal, and the random value ranges from 1000 to 9998.
            if (CallService.GetService().Html5Urls.liveListUrl.Length != 0)
            {
                Random rd = new Random();
                int random = rd.Next(1000, 9999);
                string paramStr = String.Format("&random={0}&locale={1}&userInEnterprise={2}",
                                                random, AppUtils.sH5Locale, AccountService.GetService().UserInEnterprise);
                return CallService.GetService().Html5Urls.liveListUrl + paramStr;
            }
            return string.Empty;
        }

        public void PrintLog(object logStr)
        {
            // A null logStr is skipped; a non-string object makes the cast throw.
            string str = (string)logStr;
            if (null != str)
            {
                log.Info(str);
            }
        }

        public void messageFromH5(string msg)
        {
        }

        public void ScheduleMeetingResult(string dataStr)
        {

        }
    }
}
