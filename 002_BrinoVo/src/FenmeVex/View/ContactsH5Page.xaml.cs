/*
 * Shows an HTML5 contacts page in a browser overlay and turns its custom-scheme links into calls
 * or log lines. OpenContactsH5WebBrowser clears the WinINet cache, builds the page URL and shows
 * the overlay. It also stores that URL in urlInContact, which F5 later uses to reload. Navigations
 * from the overlay and from the page's own browser both go through WebBrowser_Navigating. That
 * handler cancels the torrera links it recognizes and passes call requests to PrepareMakeCall.
 * WebBrowserHelper.ClearCache empties the cache first by cache group and then by single entry.
 */
namespace FenmeVex.View
{
    using GalaSoft.MvvmLight.Messaging;
    using log4net;
    using log4net.Core;
    using mshtml;
    using FenmeVex.Model;
    using FenmeVex.Service.Data;
    using FenmeVex.View.Common;
    using FenmeVex.Util;
    using FenmeVex.View.Utils;
    using FenmeVex.ViewModel;
    using FenmeVex.ViewModel.Data;
    using VellaLix.Service;
    using VellaLix.Utils;
    using VellaLix.Utils.http;
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using UICommons.Base;

    /// <summary>
    /// ContactsH5Page.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsH5Page : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ContactsH5Page).Name);

        /// <summary>
        /// When true, the next navigation is cancelled and the flag is cleared, so it blocks
        /// exactly one navigation; the check does not return, so custom-scheme handling still runs
        /// for that same event.
        /// </summary>
        private bool backCalled = false;
        /// <summary>
        /// Last URL built by OpenContactsH5WebBrowser and read by the F5 handler to reload; it
        /// holds an empty string after a failed URL lookup, which turns the reload off.
        /// </summary>
        private string urlInContact = String.Empty;

        //constructor
        public ContactsH5Page()
        {
            this.InitializeComponent();
        }

        //开发人员自测快捷键
        private void WebBrowser_KeyDown(object sender, RoutedEventArgs e)
        {
            try
            {
                //按下F5清除缓存
                KeyEventArgs k = (KeyEventArgs)e;
                if (k.Key == Key.F5)
                {
                    WebBrowserHelper.ClearCache();

                    if (!String.IsNullOrEmpty(urlInContact))
                    {
                        // The reload goes to this page's own myWebBrowser, not the overlay, right
                        // after the cache is emptied, so the page is fetched again.
                        WebBrowserZoomInvoker.AddZoomInvoker(myWebBrowser);
                        this.myWebBrowser.Navigate(urlInContact, "", null, HttpRequest.GetAdditionalHeaders());
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error in refreash, url: " + LogUtil.Base64Log(urlInContact), ex);
            }
        }

        //修改联系人信息
        public void OpenContactsH5WebBrowser(WebBrowserOverlay mWebBrowserOverlay)
        {
            // The overlay's handlers are cleared before this page subscribes, so opening the
            // contacts page again does not add one more navigation handler each time.
            EventHelper.RemoveAllEventHandlers(mWebBrowserOverlay);
            mWebBrowserOverlay.DelegateNavigating += MWebBrowserOverlay_DelegateNavigating;
 
            WebBrowserHelper.ClearCache();
            string url = GetContactsCenterUrl();            
            // Stored before the empty check, so a failed lookup also clears the F5 reload target.
            urlInContact = url;
            if (url == String.Empty)
            {
                log.Error("get contacts  url error !");
                return;
            }

            log.Info("nemo contacts url: " + LogUtil.Base64Log(url));
            
            try
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();
            }
            catch (Exception ex)
            {
                log.Error("web brower navigate error, url: " + LogUtil.Base64Log(url), ex);
            }

        }

        //on contact edit navigation
        private void MWebBrowserOverlay_DelegateNavigating(NavigatingCancelEventArgs e)
        {
            // Overlay navigations go into the same handler as the page's browser; the sender is
            // not read there, so null is passed.
            WebBrowser_Navigating(null, e);
        }

        //on contact edit navigation
        private void WebBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (backCalled)
            {
                e.Cancel = true;
                backCalled = false;
            }

            // Only the torrera scheme is handled: ordinary pages and unrecognized torrera hosts
            // load unchanged, and each recognized host sets Cancel so the browser does not try to
            // open the link itself.
            if (e.Uri != null && e.Uri.Scheme != null)
            {
                if (e.Uri.Scheme.Equals("torrera"))
                {
                    log.Info("contacts operation scheme :" + LogUtil.Base64Log(e.Uri.Scheme));
                    log.Info("contacts operation URL :" + LogUtil.Base64Log(e.Uri.ToString()));
					if (e.Uri.Host.Equals("call"))
                    {
                        e.Cancel = true;
                        // If the query yields number 5551234 and cCode 44, the dialed string is
                        // 445551234; cCode is prepended as given, without URL-decoding, and is
                        // skipped when blank.
                        String number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                        string cCode = StringHandle.AnalysisCommon(e.Uri.Query, "cCode=");

                        if (!String.IsNullOrEmpty(number))
                        {
                            string dialNumber = number;
                            dialNumber = AppUtils.UrlDecode2String(dialNumber);
                            if (!string.IsNullOrWhiteSpace(cCode))
                                dialNumber = cCode + dialNumber;
                            PrepareMakeCall(dialNumber, false, false);
                        }
                    }
                    else if (e.Uri.Host.Equals("calluserroom"))
                    {
                        e.Cancel = true;
                        String uid = StringHandle.AnalysisCommon(e.Uri.Query, "uid="); ;

                        if (!String.IsNullOrEmpty(uid))
                        {
                            // The decoded uid is dialed as the number, with isUserIdCall true and
                            // video not muted.
                            string dialNumber = AppUtils.UrlDecode2String(uid);
                            PrepareMakeCall(dialNumber, false, true);
                        }
                    }
                    else if (e.Uri.Host.Equals("audiocall"))
                    {
                        e.Cancel = true;
                        String number = StringHandle.AnalysisCommon(e.Uri.Query, "number=");
                        if (!String.IsNullOrEmpty(number))
                        {
                            string dialNumber = number;
                            dialNumber = AppUtils.UrlDecode2String(dialNumber);
                            // Same decode as the call host but with no country code, and with
                            // isMuteVideo true.
                            PrepareMakeCall(dialNumber, true);
                        }
                    }
                    else if (e.Uri.Host.Equals("log"))
                    {
                        e.Cancel = true;
                        // The query text is written base64-encoded to the log and nothing else is
                        // done.
                        if (e.Uri.Query != null)
                        {
                            log.Info("WebBrowser_Navigating:" + LogUtil.Base64Log(e.Uri.Query));
                        }
                    }
                } 
            }
        }

        //拨打电话
        private void PrepareMakeCall(string number, bool isMuteVideo = false, bool isUserIdCall = false)
        {
            // Shows a 3000 ms toast, then hands a call descriptor to the call service; only the
            // number, MuteVideo and IsUserIdCall differ between hosts (call: false/false,
            // calluserroom: false/true, audiocall: true/false), and every other field is fixed.
            App.ShowToast(Res.GetString("PrepareMakecall"), 3000);
            UIPrepareMakeCallInfo callinfo = new UIPrepareMakeCallInfo();
            callinfo.DialNumber = number;      
            callinfo.MuteVideo = isMuteVideo;
            callinfo.DialType = UIDialType.AudioVideo;
            callinfo.CallSource = ParticipateMeetingEnum.Contact;
            callinfo.CallSessionMode = UICallSessionMode.CallOnly;
            callinfo.AnonymousCall = false;
            callinfo.IsUserIdCall = isUserIdCall;
            callinfo.IsScheduledMeetingControl = false;
            CallService.GetService().StartPrepareToMakeCall(callinfo);
        }

        //获取联系人URL
        private string GetContactsCenterUrl()
        {
            // pcContactUrl is used as a composite format string whose {0} receives the query; it
            // must be non-null, and if it has no placeholder the query is dropped.
            if (CallService.GetService().Html5Urls.pcContactUrl.Length!=0)
            {
                Random ran = new Random();
                // Next(1000, 9999) yields 1000 to 9998, so 4821 gives
                // "random=4821&locale=<sH5Locale>&userInEnterprise=true"; the random value usually
                // makes the URL differ between opens.
                int RandKey = ran.Next(1000, 9999);
                string param = "random=" + RandKey.ToString() + "&locale=" + AppUtils.sH5Locale + "&userInEnterprise=" + (AccountService.GetService().UserInEnterprise ? "true" : "false");
                return string.Format(CallService.GetService().Html5Urls.pcContactUrl, param);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    //HTTPCacheClear
    public class WebBrowserHelper
    {
        /// <summary>
        /// Both callers in this page run this before loading or reloading the contacts page, so it
        /// is not served from the local cache.
        /// </summary>
        public static void ClearCache()
        {
            // Delete all URL cache groups.
            long pEntryInfo = 0;

            // pEntryInfo receives the ID of each group found; the do-while deletes the current
            // group before asking for the next, and stops when FindNextUrlCacheGroup returns
            // false.
            IntPtr intPtr = Win32.FindFirstUrlCacheGroup(0, 0, IntPtr.Zero, 0, ref pEntryInfo, IntPtr.Zero);

            if (intPtr != IntPtr.Zero)
            {
                bool b;

                do
                {
                    Win32.DeleteUrlCacheGroup(pEntryInfo, 2, IntPtr.Zero);

                    b = Win32.FindNextUrlCacheGroup(intPtr, ref pEntryInfo, IntPtr.Zero);
                }
                while (b);
            }

            // Delete all file system URL cache entries
            int bufferSize = 0;

            // This first call passes no buffer and size 0 and only asks for the size the first
            // entry needs; if it fails with any error other than 122, for example on an empty
            // cache, no entry is deleted.
            Win32.FindFirstUrlCacheEntry(null, IntPtr.Zero, ref bufferSize);
            if (Marshal.GetLastWin32Error() == 122) // ERROR_INSUFFIENT_BUFFER
            {
                int lpBuffSize = bufferSize;
                IntPtr lpBuffer = Marshal.AllocHGlobal(lpBuffSize);

                intPtr = Win32.FindFirstUrlCacheEntry(null, lpBuffer, ref bufferSize);

                if (intPtr != IntPtr.Zero)
                {
                    bool b;

                    do
                    {
                        Win32.INTERNET_CACHE_ENTRY_INFOA cacheEntryInfo = (Win32.INTERNET_CACHE_ENTRY_INFOA)Marshal.PtrToStructure(lpBuffer, typeof(Win32.INTERNET_CACHE_ENTRY_INFOA));

                        // The Find calls overwrite bufferSize, so it is reset to the real
                        // allocation before each next call.
                        bufferSize = lpBuffSize;

                        Win32.DeleteUrlCacheEntry(cacheEntryInfo.lpszSourceUrlName);

                        b = Win32.FindNextUrlCacheEntry(intPtr, lpBuffer, ref bufferSize);
                        // When the next entry is larger than the buffer, the buffer grows to the
                        // reported size and the same call is retried once; any other failure ends
                        // the loop.
                        if ((b == false) && (Marshal.GetLastWin32Error() == 122))
                        {
                            lpBuffSize = bufferSize;

                            lpBuffer = Marshal.ReAllocHGlobal(lpBuffer, (IntPtr)lpBuffSize);

                            b = Win32.FindNextUrlCacheEntry(intPtr, lpBuffer, ref bufferSize);
                        }
                    }
                    while (b);
                }

                // Frees the buffer after the loop, including one that was reallocated.
                Marshal.FreeHGlobal(lpBuffer);
            }
        }
    }
}
