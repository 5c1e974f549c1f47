/*
 * Upgrade prompt whose DataContext is the shared UpgradeViewModel instance. The prompt initialises
 * that instance again each time it is built. "Update now" installs at once if UpgradeService
 * already holds an installer path. Otherwise it starts a download into the system temp folder, and
 * retry uses that same download path.
 */
using System.Windows;
using System.Windows.Controls;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using System.IO;
using log4net;
using FenmeVex.Util;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    public partial class UpgradeTip : Window
    {

        public MainWindow.UpdateUpgradeTip updateTip;

        private static ILog log = LogManager.GetLogger(typeof(UpgradeTip).Name);

        public UpgradeTip(bool autoNotify = false)
        {
            InitializeComponent();
            // GetInstance returns a shared view model, so every UpgradeTip reuses and
            // re-initialises the same state.
            DataContext = UpgradeViewModel.GetInstance();
            (DataContext as UpgradeViewModel).init(autoNotify);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void updatenow_Click(object sender, RoutedEventArgs e)
        {
             // A non-empty InstallAPPPath means an installer is already there, so the download is
             // skipped.
             if (!string.IsNullOrEmpty(UpgradeService.GetService().InstallAPPPath))
                ((UpgradeViewModel)DataContext).InstallNewVersion(UpgradeService.GetService().InstallAPPPath);
             else
            {
                StartDownload();
            }
        }

        private void Promptlater_Click(object sender, RoutedEventArgs e)
        {
            // updateTip must be assigned before the user clicks here; if it is null, this line
            // throws and the window stays open.
            this.updateTip(false);
            Close();
        }

        private void NormalRetry_Click(object sender, RoutedEventArgs e)
        {
            StartDownload();
        }

        private void StartDownload()
        {
            string DownloadPath = Path.GetTempPath();
            // InstallRightNow is set on the service before the download starts.
            UpgradeService.GetService().InstallRightNow = true;
            ((UpgradeViewModel)DataContext).startDownload(DownloadPath);
        }

        private void iknown_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
