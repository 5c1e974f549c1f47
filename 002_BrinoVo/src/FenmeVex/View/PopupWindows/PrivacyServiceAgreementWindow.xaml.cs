/*
 * Shows the privacy and service agreement prompt. Agreeing saves a flag that the policy has been
 * shown, passes the constructor's parameter to AppUIState's pending auto-login callback, and
 * closes the window. Closing by any path clears AppUIState.isPrivacing. The two link handlers open
 * the agreement URLs through the shell, and any failure is only logged as a warning.
 */
using Log = log4net.LogManager;
using log4net;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.Controls;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Diagnostics;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// PrivacyServiceAgreementWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrivacyServiceAgreementWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(PrivacyServiceAgreementWindow).Name);

        /// <summary>
        /// Passed unchanged to the auto-login callback when the user agrees.
        /// </summary>
        public string actionPara = null;
        public PrivacyServiceAgreementWindow(string para)
        {
            InitializeComponent();
            actionPara = para;

            Closed += PrivacyServiceAgreementWindow_Closed;
        }


        private void PrivacyServiceAgreementWindow_Closed(object sender, EventArgs e)
        {
            AppUIState.isPrivacing = false;
        }

        private void Agree_Click(object sender, RoutedEventArgs e)
        {
            // The flag is saved before the callback runs, so anything the callback reads already
            // sees the stored config.
            DatabaseService.GetService().CustomConfig.haveShowedPrivacyPolicy = true;
            DatabaseService.GetService().UpdateCustomerConfig(DatabaseService.GetService().CustomConfig);
            // If Cancel has already cleared the callback, agreeing only saves the flag and closes.
            AppUIState.getIntance().mActionAutoLogin?.Invoke(actionPara);

            Close();
        }

        /// <summary>
        /// Clears the pending auto-login, so a later Agree no longer triggers it.
        /// </summary>
        public void Cancel()
        {
            AppUIState.getIntance().mActionAutoLogin = null;
        }

        private void NotNow_Click(object sender, RoutedEventArgs e)
        {
         
            // This button neither saves the flag nor closes this window itself; it calls
            // NotifyIconClose with no sender or arguments.
            AppUIState.getIntance().NotifyIconClose(null, null);
        }



        private void rService_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        
        {
            try
            {
                // Process.Start with a URL hands it to the shell; failures are caught and only
                // logged, so the window stays open.
                System.Diagnostics.Process.Start(AppUIManager.GetManager().ServiceProtocolUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open service agreement url " + ex.Message);
            }
        }

        private void rPolicy_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(AppUIManager.GetManager().PrivacyPolicyUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open privacy agreement url " + ex.Message);
            }
        }
    }
}
