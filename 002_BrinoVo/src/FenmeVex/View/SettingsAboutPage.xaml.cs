/*
 * Runs the About section. It hides the app download link unless AppUtils.s_IsPub is set, and asks
 * UpgradeService for the latest version when the debug config allows upgrades. It also opens the
 * download, service agreement and privacy policy addresses from AppUIManager through the shell.
 */
using log4net;
using FenmeVex.Service;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using FenmeVex.View.Utils;
  
namespace FenmeVex.View
{
    public partial class SettingsAboutPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsAboutPage).Name);


        public SettingsAboutPage()
        {
            InitializeComponent();



            if (!AppUtils.s_IsPub)
                spAppDownload.Visibility = Visibility.Hidden;
        }

        private void CheckUpgradeBtn_Click(object sender, RoutedEventArgs e)
        {
            // When upgradeEnable is false, the button does nothing and gives no feedback.
            if (ConfigService.GetService().DebugConfig.upgradeEnable)
            {
                // The flag is set before the request so it is already in place while the version
                // lookup runs.
                UpgradeService.GetService().IsUserRequestUpgrade = true;
                UpgradeService.GetService().RestGetLatestVersion("desktop_pc");
            }
        }

        private void appDownload_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Process.Start hands the address to the shell. Any failure is caught and logged as a
            // warning, so a bad address or a missing handler leaves the page running.
            try
            {
                Process.Start(AppUIManager.GetManager().DownloadUrl);

            }
            catch (System.Exception ex)
            {
                log.Warn("fail to open forgetPassword url " + ex.Message);
            }
        }

        private void rService_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(AppUIManager.GetManager().ServiceProtocolUrl);

            }
            catch (System.Exception ex)
            {
                log.Warn("fail to open service agreement url " + ex.Message);
            }
        }

        private void rPolicy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start(AppUIManager.GetManager().PrivacyPolicyUrl);

            }
            catch (System.Exception ex)
            {
                log.Warn("fail to open privacy agreement url " + ex.Message);
            }
        }
    }
}
