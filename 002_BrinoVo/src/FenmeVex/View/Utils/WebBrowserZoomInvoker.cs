/*
 * Attaches a static LoadCompleted handler that sets the browser's optical zoom to the window's DPI
 * scale as a percentage after each page load. Removing the handler before adding it keeps repeated
 * AddZoomInvoker calls from adding duplicate handlers.
 */
using log4net;
using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// 让 WebBrowser 里的 H5 页面按系统缩放比例显示：页面加载完后用 IE 的光学缩放（OLECMDID_OPTICAL_ZOOM）
    /// </summary>
    public static class WebBrowserZoomInvoker
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBrowserZoomInvoker).Name);
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int OLECMDEXECOPT_DONTPROMPTUSER = 2;

        public static void AddZoomInvoker(WebBrowser webBrowser)
        {
            if (webBrowser == null)
            {
                return;
            }
            webBrowser.LoadCompleted -= WebBrowser_LoadCompleted;
            webBrowser.LoadCompleted += WebBrowser_LoadCompleted;
        }

        private static void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            WebBrowser webBrowser = sender as WebBrowser;
            try
            {
                var source = System.Windows.PresentationSource.FromVisual(webBrowser);
                // M11 is the horizontal device scale; 1.0 is used when the browser has no
                // presentation source. Example: a scale of 1.25 gives a zoom of 125.
                double scale = source?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;
                int zoom = (int)Math.Round(scale * 100);
                // The ActiveX object is read from a non-public property through reflection, and
                // ExecWB is invoked late-bound. If the property is missing, nothing happens, and
                // any exception is logged instead of thrown.
                object activeX = typeof(WebBrowser).GetProperty("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(webBrowser, null);
                activeX?.GetType().InvokeMember("ExecWB", BindingFlags.InvokeMethod, null, activeX,
                    new object[] { OLECMDID_OPTICAL_ZOOM, OLECMDEXECOPT_DONTPROMPTUSER, zoom, IntPtr.Zero });
            }
            catch (Exception ex)
            {
                log.Error("set web browser zoom error", ex);
            }
        }
    }
}
