/*
 * Keeps a borderless WebBrowser window aligned with a placement element by copying the element's
 * screen position and size in device-independent units. The window shows or hides as the element
 * and the owner change visibility or state. Browser navigation and load events are forwarded, and
 * a navigation exception is reported as a failed load before it is rethrown. Show and Hide record
 * what the caller wants, so an automatic visibility change does not bring back an overlay hidden
 * on purpose.
 */
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace FenmeVex.View
{
    /// <summary>
    /// 盖在某个界面元素（placementTarget）上方的无边框窗口，里面放一个 WebBrowser 显示 H5 页面：
    /// WebBrowser 是 Win32 控件，放进 WPF 界面会盖住其它 WPF 元素，所以放进跟随目标位置/大小/可见性的独立窗口
    /// </summary>
    public class WebBrowserOverlay : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(WebBrowserOverlay).Name);

        public delegate void delegateBtnClicked(NavigatingCancelEventArgs e);
        public delegate void delegateLoadCompleted(NavigationEventArgs e);
        public delegate void delegateLoadResult(bool result, NavigationEventArgs e);

        public event delegateBtnClicked DelegateNavigating;
        public event delegateLoadCompleted DelegateWbLoadCompleted;
        public event delegateLoadResult WebPageLoadResult;

        public WebBrowser _wb = new WebBrowser();

        private FrameworkElement mPlacementTarget;
        private Window mOwner;
        private bool mIsClosed = false;
        private string mUrl = null;
        // 页面自己隐藏了浮层后，所属窗口再显示/还原时不再显示
        private bool mShowWithOwner = true;

        public WebBrowserOverlay(FrameworkElement placementTarget)
            : this(placementTarget, null, null)
        {
        }

        public WebBrowserOverlay(FrameworkElement placementTarget, Window owner, string browserName)
        {
            mPlacementTarget = placementTarget;
            // Without an explicit owner, the window containing the target is used. This is null if
            // the target is not yet in a window, and then no owner events are tracked.
            mOwner = owner ?? Window.GetWindow(placementTarget);

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Background = Brushes.White;
            if (!string.IsNullOrEmpty(browserName))
            {
                _wb.Name = browserName;
            }
            Content = _wb;

            _wb.Navigating += (sender, e) => DelegateNavigating?.Invoke(e);
            // Every completed load is reported as a success; a failure is reported only from the
            // Url setter.
            _wb.LoadCompleted += (sender, e) =>
            {
                DelegateWbLoadCompleted?.Invoke(e);
                WebPageLoadResult?.Invoke(true, e);
            };
            _wb.Navigated += (sender, e) =>
            {
                log.Info("WebBrowserOverlay navigated: " + VellaLix.Utils.LogUtil.Base64Log(e.Uri?.ToString() ?? ""));
            };

            if (mOwner != null)
            {
                mOwner.LocationChanged += (sender, e) => OnSizeLocationChanged();
                mOwner.SizeChanged += (sender, e) => OnSizeLocationChanged();
                mOwner.StateChanged += (sender, e) => VisibleChanged();
                // The overlay closes with its owner, and the flag avoids closing a window that is
                // already closed.
                mOwner.Closed += (sender, e) =>
                {
                    if (!mIsClosed)
                    {
                        Close();
                    }
                };
            }
            mPlacementTarget.SizeChanged += (sender, e) => OnSizeLocationChanged();
            // LayoutUpdated fires on any layout pass, so the position is also refreshed when the
            // target moves without resizing.
            mPlacementTarget.LayoutUpdated += (sender, e) => OnSizeLocationChanged();
            mPlacementTarget.IsVisibleChanged += (sender, e) => VisibleChanged();
        }

        protected override void OnClosed(EventArgs e)
        {
            mIsClosed = true;
            base.OnClosed(e);
        }

        public WebBrowser WebBrowser
        {
            get { return _wb; }
        }

        /// <summary>
        /// 本窗口的句柄，由使用者在需要时从 HwndSource 取得后写入
        /// </summary>
        public IntPtr Handle { get; set; } = IntPtr.Zero;

        public string Url
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                // The url is stored before navigating, so VisibleChanged can tell that a url was
                // set even before the browser has a Source.
                mUrl = value;
                try
                {
                    _wb.Navigate(value, "", null, VellaLix.Utils.http.HttpRequest.GetAdditionalHeaders());
                }
                catch (Exception ex)
                {
                    log.Error("WebBrowserOverlay navigate error", ex);
                    WebPageLoadResult?.Invoke(false, null);
                    // After logging, the failure is reported with null event args and the
                    // exception is rethrown to the caller.
                    throw;
                }
            }
        }

        /// <summary>
        /// This hides Window.Show, so a call through a Window reference skips this logic.
        /// </summary>
        public new void Show()
        {
            mShowWithOwner = true;
            // 所属窗口显示过之后才能做 Owner（主窗口在构造时就建了浮层）
            if (Owner == null && mOwner != null && mOwner.IsVisible)
            {
                Owner = mOwner;
            }
            OnSizeLocationChanged();
            // The window is shown only while the target is visible and the owner is not minimized;
            // otherwise the request stays recorded and VisibleChanged shows the window later.
            if (mPlacementTarget.IsVisible && (mOwner == null || mOwner.WindowState != WindowState.Minimized))
            {
                base.Show();
            }
        }

        /// <summary>
        /// 目标元素或所属窗口的可见性变了：跟着显示/隐藏
        /// </summary>
        public void VisibleChanged()
        {
            if (mIsClosed)
            {
                return;
            }
            bool visible = mPlacementTarget.IsVisible && (mOwner == null || (mOwner.IsVisible && mOwner.WindowState != WindowState.Minimized));
            // 地址可能在所属窗口显示之前设置（如 HostLiveWindow），那时浏览器还没有 Source
            if (visible && mShowWithOwner && (mUrl != null || _wb.Source != null))
            {
                Show();
            }
            else if (!visible)
            {
                // base.Hide is used so that an automatic hide does not clear mShowWithOwner.
                base.Hide();
            }
        }

        public new void Hide()
        {
            // Clearing the flag keeps VisibleChanged from showing the overlay again until Show is
            // called.
            mShowWithOwner = false;
            base.Hide();
        }

        /// <summary>
        /// 按目标元素在屏幕上的位置和大小摆放本窗口
        /// </summary>
        public void OnSizeLocationChanged()
        {
            // Nothing happens until the target has a presentation source, because PointToScreen
            // would throw otherwise.
            if (PresentationSource.FromVisual(mPlacementTarget) == null)
            {
                return;
            }
            Point topLeft = mPlacementTarget.PointToScreen(new Point(0, 0));
            Point bottomRight = mPlacementTarget.PointToScreen(new Point(mPlacementTarget.ActualWidth, mPlacementTarget.ActualHeight));
            // TransformFromDevice converts device pixels to device-independent units. Width and
            // height are clamped at 0 so they are never negative.
            Matrix toDevice = PresentationSource.FromVisual(mPlacementTarget).CompositionTarget.TransformFromDevice;
            topLeft = toDevice.Transform(topLeft);
            bottomRight = toDevice.Transform(bottomRight);
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = Math.Max(0, bottomRight.X - topLeft.X);
            Height = Math.Max(0, bottomRight.Y - topLeft.Y);
        }
    }
}
