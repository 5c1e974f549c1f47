/*
 * Hosts a share-center playback page in a borderless window. The constructor attaches a
 * WebBrowserOverlay to bdMeetinMgrInRecv, subscribes to its navigations and loads CallService's
 * ShareCenterUrl, so the window shows itself while it is being constructed. Navigations using the
 * torrera scheme are treated as commands rather than loaded. The title-bar buttons switch between
 * normal, maximized and full-screen states, and the maximize button's images follow the state.
 * Closing the window disposes the overlay's browser and reports to AppUIState, and setting
 * TheOwnerWindow ties this window's close and minimize to its owner.
 */
using log4net;
using mshtml;
using FenmeVex.Model;
using FenmeVex.View;
using FenmeVex.View.Common;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// ShareCenterPlayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareCenterPlayWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ShareCenterPlayWindow).Name);
        private WindowResizer mResizer; 
        private WebBrowserOverlay mWebBrowserOverlay = null;
        private string mMeetingRoomNumber = string.Empty;
        /// <summary>
        /// True when the current maximized state was entered as full screen. SwitchWindowState
        /// reads it to decide whether a full-screen request made while Maximized switches modes or
        /// restores the window.
        /// </summary>
        private bool bFullScreen = false;
        private Window theOwnerWindow = null;

        public ShareCenterPlayWindow()
        {
            this.InitializeComponent();
            mResizer = new WindowResizer(this);
            mWebBrowserOverlay = new WebBrowserOverlay(bdMeetinMgrInRecv);
            // The handler is attached before the page is opened, so commands from the first loaded
            // page are already intercepted.
            mWebBrowserOverlay.DelegateNavigating += WebBrowser_Navigating;
            OpenShareCenterPlayWebBrowser();
            //设置最大音量
            VellaLix.Service.NemoServiceFactory.getNemoService()?.SetSpeakerVolume(100);
        }

        private void WebBrowser_Navigating(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.Uri != null && null != e.Uri.Scheme && e.Uri.Scheme.Equals("torrera"))
            {
                if (e.Uri.Host.Equals("openbrowser"))
                {
                    e.Cancel = true;
                    string URLParam = StringHandle.AnalysisCommon(e.Uri.Query, "url=");
                    string url = StringHandle.DecodeBase64(System.Text.Encoding.UTF8, URLParam);
                    Uri target;
                    if (Uri.TryCreate(url, UriKind.Absolute, out target)
                        && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps))
                    {
                        System.Diagnostics.Process.Start(url);
                    }
                }
                else if (e.Uri.Host.Equals("log"))
                {
                    e.Cancel = true;
                    if (null != e.Uri.Query)
                        log.Info(e.Uri.Query);
                }
            }
        }

        /// <summary>
        /// This method is public and is also called from the constructor. An empty ShareCenterUrl
        /// still shows the window, just without the overlay page. Any exception is logged and
        /// closes the window instead of propagating.
        /// </summary>
        public void OpenShareCenterPlayWebBrowser()
        {
            try
            {
                string url = CallService.GetService().ShareCenterUrl;
                log.Info("OpenShareCenterPlayWebBrowser url:" + url);

                if (url.Length != 0)
                {
                    mWebBrowserOverlay.Url = url;
                    mWebBrowserOverlay.Show();
                }
                this.WindowState = WindowState.Normal;
                Show();
            }
            catch (Exception e)
            {
                log.Info("OpenShareCenterPlayWebBrowser exception: " + e.ToString());
                Close();
            }
        }

        /// <summary>
        /// Setting an owner subscribes to its Closed and StateChanged events. When the owner
        /// closes, this window closes. When the owner is minimized, this window is minimized, and
        /// any other owner state, including Maximized, restores this window to Normal. A null value
        /// only clears the field.
        /// </summary>
        public Window TheOwnerWindow
        {
            get { return theOwnerWindow; }
            set 
            {
                theOwnerWindow = value;
                if (null != theOwnerWindow)
                {
                    theOwnerWindow.Closed += delegate(object s, EventArgs e)
                    {
                        this.Close();
                    };
                    theOwnerWindow.StateChanged += delegate(object s, EventArgs e)
                    {
                        if (theOwnerWindow.WindowState == WindowState.Minimized)
                            this.WindowState = WindowState.Minimized;
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                    };
                }
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            SwitchWindowState(false);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The overlay's browser is disposed before the overlay itself is closed, and AppUIState is
        /// notified last.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            mWebBrowserOverlay._wb.Dispose();
            mWebBrowserOverlay.Close();

            AppUIState.getIntance().CloseShareCenterPlayWindow();
        }

        /// <summary>
        /// Only Normal and Maximized are handled, so a call while Minimized does nothing. Example:
        /// from Normal, SwitchWindowState(false) clears bFullScreen and maximizes with the restore
        /// icons. The next call finds Maximized and, because fullScreen is false, restores Normal
        /// with the maximize icons.
        /// </summary>
        private void SwitchWindowState(bool fullScreen)
        {
            switch (WindowState)
            {
                case WindowState.Normal:
                    bFullScreen = fullScreen;
                    if (fullScreen)
                    {
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2MaxState();
                    }
                    break;
                case WindowState.Maximized:
                    if (fullScreen && !bFullScreen)
                    {
                        bFullScreen = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                    {
                        switch2NormalState();
                    }
                    break;
            }
        }

        /// <summary>
        /// Unlike switch2FullScreenState, this swaps the maximize button's normal, hover and
        /// pressed images to the restore images; switch2NormalState swaps them back.
        /// </summary>
        private void switch2MaxState()
        {
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        private void switch2FullScreenState()
        {
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;
        }

        private void switch2NormalState()
        {
            WindowState = WindowState.Normal;
            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }

        /// <summary>
        /// The image is looked up by name inside the button's applied template, so nothing changes
        /// if the template has no such element. The resource must exist and be a BitmapImage,
        /// because FindResource throws for a missing key.
        /// </summary>
        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            Image image = button.Template.FindName(imageName, button) as Image;
            if (null != image)
                image.Source = (BitmapImage)Application.Current.FindResource(sourceName);
        }

        /// <summary>
        /// These mouse handlers forward to mResizer, which the constructor created for this window.
        /// </summary>
        private void Resize(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mResizer.resizeWindow(sender);
        }

        private void DisplayResizeCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            mResizer.displayResizeCursor(sender);
        }

        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            mResizer.resetCursor();
        }

        private void Drag(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mResizer.dragWindow();
        }
    }
}
