/*
 * Collects a new password twice and passes it to a ResetPasswordViewModel that this window creates
 * and uses as its DataContext. The constructor passes the mode, login type, account, token and
 * expiry flag to the view model. The handlers copy the typed passwords into it, switch between
 * masked and visible entry, and move focus with Enter. Clicking OK hands the caller's ResetAction
 * to the view model's ResetPwd. The window never invokes ResetAction itself, so the caller must
 * assign it before the user can click OK.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// ResetPasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ResetPasswordWindow : OWindow
    {
        private readonly ResetPasswordViewModel mRestPasswordVm;

        /// <summary>
        /// ActionCloseWindow and ActionResetPwd are public int codes that sit beside the
        /// Action&lt;int&gt; callback.
        /// </summary>
        public const int ActionCloseWindow = 0;
        public const int ActionResetPwd = 1;
        public Action<int> ResetAction { get; set; }

        public ResetPasswordWindow(ResetPasswordMode mode, LoginType loginType, string loginAccount, string loginToken, bool isPwdExpired)
        {
            InitializeComponent();
            mRestPasswordVm = new ResetPasswordViewModel();
            // The DataContext is set before the properties are filled, so bindings see each value
            // as it is assigned.
            DataContext = mRestPasswordVm;
            mRestPasswordVm.ResetMode = mode;
            mRestPasswordVm.LoginType = loginType;
            mRestPasswordVm.LoginAccount = loginAccount;
            mRestPasswordVm.LoginToken = loginToken;
            mRestPasswordVm.IsPwdExpired = isPwdExpired;
        }

        /// <summary>
        /// Both the close and cancel buttons go through this method, so the window closes without
        /// calling ResetPwd.
        /// </summary>
        private void CancelResetPwd()
        {
            Close();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            CancelResetPwd();
        }

        private void OkBtn_OnClick(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.ResetPwd(ResetAction);
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            CancelResetPwd();
        }

        private void ShowSecondPwdBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // The visibility flags only flip on the view model, which decides whether the masked
            // or the plain box is shown.
            mRestPasswordVm.IsShowSecondPwd = !mRestPasswordVm.IsShowSecondPwd;
        }

        private void ShowFirstPwdBtn_OnClick(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.IsShowFirstPwd = !mRestPasswordVm.IsShowFirstPwd;
        }

        private void FirstPwdPb_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter only moves focus along the form, first box, then second box, then OK; it never
            // submits.
            if (e.Key == Key.Enter)
            {
                SecondPwdPb.Focus();
            }
        }

        private void SecondPwdPb_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OkBtn.Focus();
            }
        }

        private void FirstPwdPb_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password cannot be bound in WPF, so each change is copied to the view
            // model by hand.
            mRestPasswordVm.FirstPwd = FirstPwdPb.Password;
        }

        private void SecondPwdPb_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.SecondPwd = SecondPwdPb.Password;
        }

        private void SecondPwdPb_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Whether the second entry takes focus in its masked box or its visible text box, the
            // format error hint is hidden.
            mRestPasswordVm.CheckFormatErrorHintVisible(false);
        }

        private void SecondPwdTb_OnGotFocus(object sender, RoutedEventArgs e)
        {
            mRestPasswordVm.CheckFormatErrorHintVisible(false);
        }
    }
}
