/*
 * Hosts the share center web page and handles the custom URI schemes that page uses to talk to the
 * app. OpenShareCenterWebBrowser builds the page URL from a template in CallService and loads it
 * in an overlay; navigations from both the overlay and the embedded WebBrowser go through
 * WebBrowser_Navigating. That handler cancels custom-scheme navigations and turns them into app
 * actions: opening a play window, opening an external http(s) link, or writing a log line. F5
 * clears the browser cache and reloads the last built URL.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using mshtml;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using VellaLix.Utils;
using VellaLix.Utils.http;

namespace FenmeVex.View
{
    /// <summary>
    /// ShareCenterPage.xaml 的交互逻辑
    /// </summary>
    public partial class ShareCenterPage : Page
    {
        private static log4net.ILog log { get; } = log4net.LogManager.GetLogger(typeof(ShareCenterPage).Name);
        /// <summary>
        /// Last URL built by OpenShareCenterWebBrowser, reused for the F5 reload; it stays empty if
        /// building the URL failed.
        /// </summary>
        private string urlInShareCenter = string.Empty;
        public ShareCenterPage()
        {
            InitializeComponent();            
            Init();
        }

        public void Init()
        {
            myWebBrowser.LoadCompleted += new LoadCompletedEventHandler(WebBrowser_LoadCompleted);
            myWebBrowser.Navigating += new NavigatingCancelEventHandler(WebBrowser_Navigating);
            // Registering with handledEventsToo set to true lets the page see F5 even when the
            // browser control has already handled the key.
            myWebBrowser.AddHandler(WebBrowser.KeyDownEvent,new RoutedEventHandler(WebBrowser_KeyDown), true);
        }
        // 当退出SharePage的时候 要清空web缓存
        public void CleanWebCache()
        {
            WebBrowserHelper.ClearCache();
        }
        public void OpenShareCenterWebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // Removing every handler first keeps repeated opens from stacking duplicate Navigating
            // delegates on the same overlay.
            EventHelper.RemoveAllEventHandlers(mWebBrowserOverlay);
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;
            string url = GetShareCenterUrl();
            urlInShareCenter = url;
            if (url == string.Empty)
            {
                log.Error($"get share center url error !");
                return;
            }

            log.Info($"nemo share center url: {LogUtil.Base64Log(url)}");
            try
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }
            catch (Exception ex)
            {
                log.Error($"web brower navigate error, url: {LogUtil.Base64Log(url)}", ex);
            }
        }

        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            // Forwards overlay navigations, with a null sender, into the same handler so both
            // browsers share the custom-scheme rules.
            WebBrowser_Navigating(null, e);
        }

        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            log.Info("shareCenter WebBrowser_LoadCompleted");
            // load completed  disable horizontal scroll
            HTMLDocument doc = (HTMLDocument)myWebBrowser.Document;
            // Hiding overflow on the root element and setting the body's scroll attribute to "no"
            // together remove the page's scrollbars.
            doc.documentElement.style.overflow = @"hidden";
            doc.body.setAttribute("scroll", "no", 1);
        }
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if(e.Uri != null && e.Uri.Scheme != null)
            {
                log.Info($"folder operation :" + LogUtil.Base64Log($"scheme :{e.Uri.Scheme},Uri:{e.Uri}"));
                if (e.Uri.Scheme.Equals("obnerex-open"))
                {
                    e.Cancel = true;
                    // The "url=" query value is Base64 text; once decoded, it becomes the share
                    // center URL and also feeds the width search.
                    string sUrlEncode = Common.StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                    string surl = Common.StringHandle.DecodeBase64(Encoding.UTF8, sUrlEncode);


                    CallService.GetService().ShareCenterUrl = surl;

                    int customWidth = 0;
                    if(!string.IsNullOrEmpty(surl))
                    {
                        // Looks for a width of 2 to 6 digits. Example: "...?customWidth=800&x=1"
                        // gives "800", which parses to 800; with no match, or a failed parse, the
                        // window opens with width 0.
                        Regex reg = new Regex(@"customWidth=[0-9]{2,6}\b");
                        MatchCollection mc = reg.Matches(surl);

                        bool findCustomWidth = false;
                        if (mc != null && mc.Count > 0)
                        {
                            string CustomW = mc[0]?.Value;
                            CustomW = Regex.Replace(CustomW, "customWidth=", "");
                            if (!string.IsNullOrEmpty(CustomW) && (Int32.TryParse(CustomW, out customWidth)))
                            {
                                findCustomWidth = true;
                            }
                        }
                        else
                        {
                            findCustomWidth = false;
                        }
                        if (findCustomWidth)
                            AppUIState.getIntance().OpenShareCenterPlayWindow(customWidth);
                        else
                        {
                            AppUIState.getIntance().OpenShareCenterPlayWindow(0);
                        }
                    }
                }
            }
            if (e.Uri != null && e.Uri.Scheme != null && e.Uri.Scheme.Equals("torrera"))
            {
                if(e.Uri.Host.Equals("openbrowser"))
                {
                    e.Cancel = true;
                    string sUrlEncode = Common.StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                    string surl = Common.StringHandle.DecodeBase64(Encoding.UTF8, sUrlEncode);
                    Uri openUri;
                    // Only an absolute http or https URL is handed to the system to open; anything
                    // else is dropped silently.
                    if (Uri.TryCreate(surl, UriKind.Absolute, out openUri) &&
                        (openUri.Scheme == Uri.UriSchemeHttp || openUri.Scheme == Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(surl);
                    }
                }
                else if(e.Uri.Host.Equals("log"))
                {
                    // Log requests are cancelled and only their query text is recorded.
                    e.Cancel = true;
                    if (e.Uri.Query != null)
                    {
                        log.Info($"WebBrowser_Navigating:" + LogUtil.Base64Log(e.Uri.Query));
                    }
                }
            }
        }

        private string GetShareCenterUrl()
        {

            if (CallService.GetService().Html5Urls.shareCenterUrl.Length != 0)
            {
                Random rd = new Random();
                // Next's upper bound is exclusive, so the value is 1000 to 9998.
                int randomNum = rd.Next(1000, 9999);
                string randomStr = "random=" + randomNum.ToString() +
                "&locale=" + AppUtils.sH5Locale +
                "&userInEnterprise=" + (AccountService.GetService().UserInEnterprise ? "true" : "false");

                if (AppUIManager.IsCustomApp())
                {
                    randomStr = randomStr + AppUIManager.GetManager().VideoPublicShareParam;
                }
                // The template's {0} placeholder receives the whole query string, e.g.
                // "random=4821&locale=...&userInEnterprise=false", plus the extra parameter for
                // custom apps.
                return string.Format(CallService.GetService().Html5Urls.shareCenterUrl, randomStr);
            }
            else
            {
                // An empty template gives an empty string, which OpenShareCenterWebBrowser treats
                // as failure.
                return string.Empty;
            }
        }

        private void WebBrowser_KeyDown(object sender, RoutedEventArgs e)
        {
            try
            {
                KeyEventArgs keyEventArgs = (KeyEventArgs)e;
                if (keyEventArgs.Key == Key.F5)
                {
                    WebBrowserHelper.ClearCache();
                    if (!string.IsNullOrEmpty(urlInShareCenter))
                    {
                        // Reloads in the embedded browser, not the overlay, adding the zoom
                        // invoker and the additional request headers before navigating.
                        WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                        myWebBrowser.Navigate(urlInShareCenter, "", null, HttpRequest.GetAdditionalHeaders());
                    }
                    
                }
            }
            catch (Exception ex)
            {
                log.Error($"web brower navigate error in refreash, url: {LogUtil.Base64Log(urlInShareCenter)}", ex);
            }
        }
    }
}
