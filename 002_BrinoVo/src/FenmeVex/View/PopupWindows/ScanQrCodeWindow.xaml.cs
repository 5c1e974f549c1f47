/*
 * A popup bound to MainViewModel and placed relative to a given screen point. While loaded, a
 * shared 30-second timer checks whether the stored share code is near expiry and asks the service
 * to refresh it. VisibleChanged follows the owner window: it hides the popup through a Win32 call
 * when the owner is hidden or minimized, or when the address is outside the default partition, and
 * otherwise calls ShowTop. SetOpacity shows or hides a mask overlay.
 */
using log4net;
using FenmeVex;
using FenmeVex.Model.Call;
using FenmeVex.Model;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Label = FenmeVex.ViewModel.MainWindowRoute;
using log4net;
using System.Windows.Threading;
using System.Windows.Interop;
using UICommons.Base;
using static FenmeVex.Service.BFCPService;
using UICommons.KeyMap;
using UICommons.Base.System;
using FenmeVex.View.Common;
using System.Windows.Controls.Primitives;
using FenmeVex.Util;
using System.Web;
using static FenmeVex.View.MainWindow;
using UICommons.Base.misc;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// ScanQrCodeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScanQrCodeWindow : Window
    {
        public IntPtr Handle = IntPtr.Zero;
        /// <summary>
        /// Static, so all instances share one timer: each Load replaces it, and Closed stops
        /// whichever timer the field holds at that moment.
        /// </summary>
        private static DispatcherTimer timer;
 
        private SolidColorBrush mainWindowBG = null;
        private SolidColorBrush TwoLevelMenuBG = null;

        public ScanQrCodeWindow(Point p)
        {
            this.InitializeComponent();
            this.DataContext = MainViewModel.GetInstance();
            // FindResource throws if the key is missing; the cast with "as" gives null if the
            // resource is not a SolidColorBrush.
            TwoLevelMenuBG = this.FindResource("TwoLevelMenuBG") as SolidColorBrush;
            mainWindowBG = this.FindResource("mainWindowBG") as SolidColorBrush;
            SetWindowLocation(p);
        }


        /// <summary>
        /// The point is divided by the system scale, then fixed offsets are added: +114 to Left and
        /// −77 to Top. Example: p = (200, 300) at scale 1.25 gives Left = 160 + 114 = 274 and Top =
        /// 240 − 77 = 163.
        /// </summary>
        public void SetWindowLocation(Point p)
        {
            this.Left = p.X / AppUtils.GetSystemScale() + 72 + 89 - 10 - 7 - 30;

            this.Top = p.Y / AppUtils.GetSystemScale() + 5 - 104 + 10 + 12;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            


            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(30000);
            timer.Start();
            timer.Tick += (s, arg) =>
            {
                DateTime Now = DateTime.Now;

                // Null when there is no ShareCode; lifted comparisons with null are false, so no
                // refresh is requested.
                double? diffSeconds = (Now - MainViewModel.GetInstance().ShareCode?.storedTime)?.TotalSeconds;

                // Takes 60 seconds off the stored duration when that duration is over 60;
                // otherwise the full duration is used. Example: 600 gives 540, so a refresh
                // happens once the code is older than 540 s; 45 and 60 stay unchanged.
                long? real_duration = MainViewModel.GetInstance()?.ShareCode?.storeDuration - 60 > 0 ? MainViewModel.GetInstance()?.ShareCode?.storeDuration - 60 : MainViewModel.GetInstance()?.ShareCode?.storeDuration;
                if (diffSeconds - real_duration > 0)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(MainViewModel.GetInstance().UserNumber);
                }
            };

            IsVisibleChanged += QrcodeWindow_IsVisibleChanged;
            // WindowInteropHelper.Handle is zero until the native window exists, so it is read
            // here in Loaded rather than in the constructor.
            Handle = new WindowInteropHelper(this).Handle;

        }


        private void QrcodeWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

       

        private void Window_Closed(object sender, EventArgs e)
        {
            if (timer != null)
                timer.Stop();

        }

        public void ShowTop()
        {
            switch (AppUIState.getIntance().MainWindowLabel)
            {
                case Label.ConferencesPage:
                case Label.SettingsPage:
                    {

                    }
                    break;

                case Label.FoldersPage:
                case Label.ContactsPage:
                    {

                    }
                    if (!AccountService.GetService().UserInEnterprise)
                    {
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// onlyPart skips hiding entirely; a window that is not loaded has no HwndSource, so it
        /// returns early. Otherwise the native window is hidden with a direct Win32 call.
        /// </summary>
        public void HideWindow(bool onlyPart = false)
        {
            if (onlyPart)
            {
                return;
            }
            if (!IsLoaded)
            {
                return;
            }
            Win32.ShowWindow(((HwndSource)PresentationSource.FromVisual(this)).Handle, (int)WindowShowStyle.SW_HIDE);
        }
        /// <summary>
        /// Does nothing when there is no Owner.
        /// </summary>
        public void VisibleChanged()
        {
            if (Owner != null)
            {
                if (Owner.IsVisible && Owner.WindowState != WindowState.Minimized)
                {
                    if (!DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                    {
                        this.HideWindow();
                    }
                    else
                        ShowTop();
                }
                else
                {
                    this.HideWindow();
                }
            }
        }

        /// <summary>
        /// Any value other than exactly 1 shows the mask at that opacity; 1 collapses it.
        /// </summary>
        public void SetOpacity(double value)
        {
            if (value != 1f)
            {
                this.Maskeffect.Visibility = Visibility.Visible;
                this.Maskeffect.Opacity = value;
            }
            else
            {
                this.Maskeffect.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This method hides Window.Hide without overriding it, so a call through a Window-typed
        /// reference runs WPF's Hide instead.
        /// </summary>
        public void Hide()
        {
            this.HideWindow();
        }
    }

}
