/*
 * Change-password window code-behind. Each PasswordBox copies its text into the view model's
 * DataModel on every change, because PasswordBox.Password cannot be data-bound, and each box runs
 * its own check command when it loses focus. On close it sets the main window shadow back to 1.0.
 */
using FenmeVex.ViewModel;
using System;
using System.Windows;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 修改密码：当前密码、新密码、确认新密码，交给 ChangePasswordViewModel 校验并改密
    /// </summary>
    public partial class ChangePasswordWindow : OWindow, IBaseWindowView
    {
        private readonly ChangePasswordViewModel mViewModel;

        public ChangePasswordWindow()
        {
            InitializeComponent();
            // The view model receives this window as IBaseWindowView, so it can call back into the
            // view.
            mViewModel = new ChangePasswordViewModel(this);
            DataContext = mViewModel;
            Closed += (sender, e) => AppUIState.getIntance().SetMainWindowShadow(1.0);
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CurrentPwdPb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Keeps DataModel in step with each keystroke, so the check commands see the current
            // text.
            mViewModel.DataModel.CurrentPassword = CurrentPwdPb.Password;
        }

        private void NewPwdPb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            mViewModel.DataModel.NewPassword = NewPwdPb.Password;
        }

        private void NewPwdEnsurePb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            mViewModel.DataModel.NewPasswordEnsure = NewPwdEnsurePb.Password;
        }

        private void CurrentPwdPb_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.CheckCurrentPwdCmd.Execute(null);
        }

        private void NewPwdPb_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.CheckNewPwdCmd.Execute(null);
        }

        private void NewPwdEnsurePb_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.CheckEnsurePwdCmd.Execute(null);
        }
    }
}
