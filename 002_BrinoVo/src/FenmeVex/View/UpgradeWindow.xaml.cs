/*
 * Shows the upgrade view backed by the shared UpgradeViewModel. Whenever the user dismisses it, it
 * decides whether the whole application should exit or the window should just hide and stop the
 * view model. OnClosing intercepts every close, hides the window, and shuts the application down
 * when needShutdownApp holds.
 */
using GalaSoft.MvvmLight;
using log4net;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using WinXYSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// UpgradeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UpgradeWindow : Window
    {
        // true --- 静默升级 or 强制升级
        // false --- 升级没有完成
        public Boolean CloseAndShutdown = true;
        public UpgradeWindow()
        {
            InitializeComponent();
            DataContext = UpgradeViewModel.GetInstance();
        }

        public void Init()
        {
            UpgradeViewModel upgradeViewModel = (UpgradeViewModel)this.DataContext;
            upgradeViewModel.init(false);
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Close() does not destroy this window; OnClosing turns it into a hide followed by a
            // shutdown.
            if (needShutdownApp()) {
                Close();
            }else {
                hideWindow();
            }
        }

        /// <summary>
        /// Exit is required for a mandatory upgrade while CloseAndShutdown is set. Otherwise it is
        /// required only outside a connected call, and only when the app was not started online, is
        /// set to quit after calls, and was not logged in automatically from a scheme call.
        /// </summary>
        private Boolean needShutdownApp() {
            Boolean doCloseAndShutdown = false;
            if (CloseAndShutdown && UpgradeService.GetService().MandatoryUpgrade)
            {
                doCloseAndShutdown = true;
            }
            else if (CallService.GetService().CurrentCallState != CallStateManaged.Connected)
            {
                if (AccountService.GetService().IsOnlineStartup == false
                    && CallService.GetService().QuitWhenCallFinish == true
                    && AccountService.GetService().IsSchemeCallAutoLogin == false)
                {
                    doCloseAndShutdown = true;
                }
            }
            return doCloseAndShutdown;
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            if (needShutdownApp())
            {
                Close();
            }
            else
            {
                hideWindow();
            }
        }

        private void upgrade_Click(object sender, RoutedEventArgs e)
        {
            String savePath = Path.GetTempPath();
            // The install flag is set before the download starts, and files go to the user's temp
            // folder.
            UpgradeService.GetService().InstallRightNow = true;
            ((UpgradeViewModel)this.DataContext).startDownload(savePath);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (needShutdownApp())
                Application.Current.Shutdown();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window object alive; it is only hidden.
            e.Cancel = true;
            this.Hide();

            if (needShutdownApp())
                Application.Current.Shutdown();
        }

        private void hideWindow()
        {
            ((UpgradeViewModel)this.DataContext).stop();
            this.Hide();
        }
    }
}
