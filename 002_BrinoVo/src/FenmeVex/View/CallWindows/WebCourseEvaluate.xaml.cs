/*
 * Shows a course-evaluation web page in a browser overlay attached to bdQuizH5 and reports its
 * progress through InteractEvent and UpdateInteractState. SetContentUrl loads the page and reports
 * COURSE_EVALUATE_BEGIN. A navigation to the obnerex-close scheme is cancelled and marks the
 * evaluation as submitted. After that, the close button closes the window instead of hiding it.
 * The Closed handler disposes the browser and raises ClosePartakePage unless the window was closed
 * through the Close override.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;
using log4net;
using VellaLix.Utils;
using FenmeVex.Model;
using FenmeVex.View.Utils;
using System.Reflection;
using UICommons.Base;
using System.Windows.Input;
using System.Windows.Navigation;
using VellaLix.Module.RestAPI;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// WebCourseEvaluate.xaml 的交互逻辑
    /// </summary>
    public partial class WebCourseEvaluate : OWindow
    {
        public event Action<ConfMgmtInteractResult> InteractEvent;
        public Action<VoteQuizStatus> UpdateInteractState;

        private string url = null;
        /// <summary>
        /// Set by the close-scheme navigation; btn_Close_Click uses it to choose between closing
        /// and hiding.
        /// </summary>
        private bool IsSubmitEvaluate { get; set; } = false;
        /// <summary>
        /// Set only by the Close override. Without it, the Closed handler raises ClosePartakePage
        /// itself, so a submitted close from btn_Close_Click does not raise the event twice.
        /// </summary>
        private bool isNormalClosed = false;
        private WebBrowserOverlay mWebBrowserOverlay = null;

        public WebCourseEvaluate()
        {
            InitializeComponent();
            // Created after InitializeComponent because the overlay needs the bdQuizH5 element.
            this.mWebBrowserOverlay = new WebBrowserOverlay(bdQuizH5);
            this.mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(this.WebBrowser_Navigating);
            this.mWebBrowserOverlay.DelegateWbLoadCompleted += WebBrower_LoadCompleted;
            this.Closed += this.WebCourseEvaluate_Closed;
        }

        private void WebCourseEvaluate_Closed(object sender, EventArgs e)
        {
            CleanWebCache();
            if (!isNormalClosed)
            {
                InteractEvent?.Invoke(ConfMgmtInteractResult.ClosePartakePage);
            }
        }

        public override void Close()
        {
            isNormalClosed = true;
            base.Close();
        }

        public void CleanWebCache()
        {
            // Disposes the browser control and closes the overlay, so the same instance cannot
            // load a page again afterwards.
            this.mWebBrowserOverlay._wb.Dispose();
            this.mWebBrowserOverlay.Close();
        }


        /// <summary>
        /// obnerex-close协议
        /// obnerex-close://submitEvaluation提交评估
        /// </summary>
        /// <param name="e"></param>
        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            if (e.Uri != null)
            {
                log.Info("evaluateCourse WebBrowser_Navigating url:" + LogUtil.Base64Log(string.Format("{0}", e.Uri)));
                if (e.Uri.Scheme == "obnerex-close")
                {
                    if (string.IsNullOrEmpty(e.Uri.Host) || "submitEvaluation".Equals(e.Uri.Host, StringComparison.OrdinalIgnoreCase))
                    {
                        UpdateInteractState?.Invoke(VoteQuizStatus.COURSE_EVALUATE_H5_CLOSED);
                        IsSubmitEvaluate = true;
                        e.Cancel = true;
                    }
                }
                // Script errors are silenced again on every navigation.
                if (this.mWebBrowserOverlay.WebBrowser != null) SuppressScriptErrors(this.mWebBrowserOverlay.WebBrowser, true);
                // Local files load only when the URI ends in "html", so page.html loads but
                // page.htm is cancelled.
                if (e.Uri != null && e.Uri.IsFile)
                {
                    if (!e.Uri.ToString().EndsWith("html"))
                        e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// IE的component版本跟本地Js有冲突,会报错,webBrowser.Silent = true屏蔽报错
        /// </summary>
        /// <param name="webBrowser"></param>
        /// <param name="Hide"></param>
        private void SuppressScriptErrors(System.Windows.Controls.WebBrowser webBrowser, bool Hide)
        {
            // Uses reflection to read the private ActiveX browser behind the WPF WebBrowser and
            // set its Silent property. It returns quietly if the field is absent or not yet
            // created.
            FieldInfo fieldInfo = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fieldInfo == null)
                return;
            object objComWebBrowser = fieldInfo.GetValue(webBrowser);
            if (objComWebBrowser == null)
                return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide }); //设置该属性
        }

        private void WebBrower_LoadCompleted(NavigationEventArgs e)
        {
            // After each load, sets the page body's overflow to hidden so no scrollbars show.
            mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)this.mWebBrowserOverlay._wb.Document;
            doc.body.style.overflow = "hidden";
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // After a submit, the caller is told to close the page. Before a submit, the window is
            // only hidden so the same loaded page can be shown again.
            if (IsSubmitEvaluate)
            {
                InteractEvent?.Invoke(ConfMgmtInteractResult.ClosePartakePage);
                Close();
            }
            else
            {
                InteractEvent?.Invoke(ConfMgmtInteractResult.HidePartakePage);
                Hide();
            }
        }

        public void SetContentUrl(string url)
        {
            this.url = url;
            this.OpenWebBrowser(url);
            UpdateInteractState?.Invoke(VoteQuizStatus.COURSE_EVALUATE_BEGIN);
        }

        public void OpenWebBrowser(string url)
        {
            log.Info("evaluateCourse url:" + LogUtil.Base64Log(url));
            // An empty URL skips navigation, but the window state is still reset to Normal.
            if (url.Length > 0)
            {
                WebBrowserZoomInvoker.AddZoomInvoker(this.mWebBrowserOverlay._wb);
                this.mWebBrowserOverlay.Url = url;
                // Navigates with the extra headers from HttpRequest.GetAdditionalHeaders and shows
                // the overlay.
                this.mWebBrowserOverlay._wb.Navigate(url, "", null, VellaLix.Utils.http.HttpRequest.GetAdditionalHeaders());

                this.mWebBrowserOverlay.Show();
            }

            this.WindowState = WindowState.Normal;
        }

        private static readonly ILog log = LogManager.GetLogger("WebCourseEvaluate");
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
