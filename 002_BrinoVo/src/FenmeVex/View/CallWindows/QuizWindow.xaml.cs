/*
 * Hosts a quiz web page in a WebBrowserOverlay placed over bdQuizH5 and turns the page's
 * navigations to the obnerex-close scheme into answer-submitted signals and window closes.
 * SetContentUrl stores the URL and end time and shows the window; each completed page load hides
 * the body's scrollbars and raises WebContentLoaded. The close button only hides the window and
 * reports HidePartakePage, while a close that bypasses the overridden Close reports
 * ClosePartakePage. TellH5TimeIsEnd calls the page's timeIsEnd script.
 */
using VellaLix.Utils;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using mshtml;
using System.Windows.Navigation;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// Interaction logic for QuizWindow.xaml
    /// </summary>
    public partial class QuizWindow : UICommons.Base.OWindow
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger("QuizWindow");

        /// <summary>
        /// Set to true once the page signals a submitted answer; nothing here resets it.
        /// </summary>
        public bool IsSubmitAnswer { get; set; } = false;

        public System.Action<ConfMgmtInteractResult> InteractEvent;

        public System.Action<bool> SubmitAnswerSuccessAction;

        public System.Action WebContentLoaded;

        public QuizWindow()
        {
            InitializeComponent();
            mWebBrowserOverlay = new WebBrowserOverlay(this.bdQuizH5);
            mWebBrowserOverlay.DelegateNavigating += new WebBrowserOverlay.delegateBtnClicked(WebBrowser_Navigating);
            mWebBrowserOverlay.DelegateWbLoadCompleted += WebBrower_LoadCompleted;
        }

        private string url = null;

        private long endUtcTime;

        private WebBrowserOverlay mWebBrowserOverlay = null;

        /// <summary>
        /// Set by Close, so QuizWindow_OnClosed can tell an explicit Close from any other kind of
        /// close.
        /// </summary>
        private bool isNormalClose = false;

        public void SetContentUrl(string url ,long endUtcTime = 0)
        {
            this.url = url;
            this.endUtcTime = endUtcTime;
            this.OpenWebBrowser(url);
        }

        /// <summary>
        /// Disposes the overlay's browser and closes the overlay; nothing here recreates either of
        /// them.
        /// </summary>
        public void CleanWebCache()
        {
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();
        }
        public void OpenWebBrowser(string url)
        {
            log.Info("Quiz url:" + LogUtil.Base64Log(url));
            // An empty URL skips the browser, but the window is still restored and shown.
            if (url.Length != 0)
            {
                mWebBrowserOverlay.Url = url;
                mWebBrowserOverlay.Show();

                mWebBrowserOverlay.DelegateWbLoadCompleted += (NavigationEventArgs args) =>
                {
                    WebContentLoaded?.Invoke();
                };
            }

            WindowState = WindowState.Normal;
            Show();
        }

        /// <summary>
        /// 处理web的url跳转
        /// </summary>
        /// <param name="e"></param>
        private void WebBrowser_Navigating(NavigatingCancelEventArgs e)
        {
            if (e.Uri == null)
            {
                log.Info("WebBrowser_Navigating e uri is null!");
                return;
            }

            log.Info("Quiz WebBrowser_Navigating url:" + LogUtil.Base64Log(string.Format("{0}", e.Uri)));
            // Only this custom scheme is intercepted; any other URL navigates normally.
            if (e.Uri.Scheme == "obnerex-close")
            {
                // This is true when the host is empty, equals closepublishanswe, or equals
                // noSubmitAnswer (case-insensitive); in that case the submit flag is raised and
                // reported, the window is closed and the navigation is cancelled.
                if (!(!string.IsNullOrEmpty(e.Uri.Host) && !"closepublishanswe".Equals(e.Uri.Host, StringComparison.OrdinalIgnoreCase))
                    || "noSubmitAnswer".Equals(e.Uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    IsSubmitAnswer = true;
                    SubmitAnswerSuccessAction.Invoke(IsSubmitAnswer);
                    Close();
                    e.Cancel = true;
                }

                // submitAnswer reports the submission but keeps the window open, and cancels the
                // navigation so the current page stays.
                if ("submitAnswer".Equals(e.Uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    IsSubmitAnswer = true;
                    SubmitAnswerSuccessAction.Invoke(IsSubmitAnswer);
                    e.Cancel = true;
                }

            }
        }

        private void WebBrower_LoadCompleted(NavigationEventArgs e)
        {
            IHTMLDocument2 doc = (IHTMLDocument2)mWebBrowserOverlay._wb.Document;
            // Hides the page body's scrollbars after each completed load.
            doc.body.style.overflow = "hidden";
        }


        #region 标题栏事件

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the window and its page remain available for a later
            // Show.
            this.Hide();
            InteractEvent?.Invoke(ConfMgmtInteractResult.HidePartakePage);
        }
        #endregion

        public void TellH5TimeIsEnd(long time)
        {
            try
            {
                // Errors from the script call, such as the page lacking a timeIsEnd function, are
                // logged and swallowed.
                mWebBrowserOverlay.WebBrowser.InvokeScript("timeIsEnd",time );
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        public override void Close()
        {
            this.isNormalClose = true;
            base.Close();
        }

        private void QuizWindow_OnClosed(object sender, EventArgs e)
        {
            if (!isNormalClose)
            {
                InteractEvent?.Invoke(ConfMgmtInteractResult.ClosePartakePage);
            }
        }
    }
}
