/*
 * A fixed-size window that hosts a WebBrowser. A close by the user is intercepted: the window
 * hides and raises CloseEvent, so the same instance can be shown again. Only this class's Close
 * method really closes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 投票/问卷的 H5 页面窗口；关闭只是隐藏，并通过 CloseEvent 通知
    /// </summary>
    public class VoteWindow : OWindow
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger("VoteWindow");

        public event Action CloseEvent;

        private readonly WebBrowser mWebBrowser = new WebBrowser();
        private bool mIsNormalClose = false;

        public VoteWindow()
        {
            Width = 480;
            Height = 640;
            ShowInTaskbar = false;
            Content = mWebBrowser;
            Closing += (s, e) =>
            {
                if (!mIsNormalClose)
                {
                    e.Cancel = true;
                    Hide();
                    CloseEvent?.Invoke();
                }
            };
        }

        public void SetContentUrl(string url)
        {
            log.Info("SetContentUrl");
            try
            {
                // A null, relative or malformed url makes the Uri constructor throw; the error is
                // logged and the page stays unchanged.
                mWebBrowser.Navigate(new Uri(url));
            }
            catch (Exception e)
            {
                log.Error("SetContentUrl failed: " + e.Message);
            }
        }

        /// <summary>
        /// 0 投票 1 问卷 2 签到
        /// </summary>
        public void SetTag(int tag)
        {
            Tag = tag;
        }

        public override void Close()
        {
            // Setting the flag first lets the Closing handler allow the close.
            mIsNormalClose = true;
            base.Close();
        }
    }
}
