/*
 * Validates the two new-password entries and sends the password change. ResetPwd runs the format
 * check, then compares the two entries. Only when both pass does it notify resetAction and call
 * ChangePassword through AccountService. On success, the new password replaces the saved login
 * password, and the result code goes to the login window. ResetMode selects strong or normal
 * rules, and LoginType decides whether LoginToken is sent as the old password or as the
 * verification code.
 */
using log4net;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.ViewModel.Data;
using VellaLix.Service.RestAPI.Rx;
using System;
using System.Windows;
using UICommons.Base;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 重置密码窗口（登录时密码过期 / 不符合密码策略）：输入两次新密码，校验后用原密码（或验证码）改密，
    /// 结果交给 LoginWindow.onRestChangedPasswordResult（成功则用新密码重新登录）
    /// </summary>
    public class ResetPasswordViewModel : XyBaseViewModel
    {
        private static ILog log = LogManager.GetLogger(typeof(ResetPasswordViewModel).Name);

        private string mFirstPwd = string.Empty;
        private string mSecondPwd = string.Empty;
        private bool mIsShowFirstPwd = false;
        private bool mIsShowSecondPwd = false;
        private Visibility mFormatErrorHintVisibility = Visibility.Collapsed;
        private Visibility mNotEqualHintVisibility = Visibility.Collapsed;

        public ResetPasswordMode ResetMode { get; set; }
        public LoginType LoginType { get; set; }
        public string LoginAccount { get; set; }
        /// <summary>
        /// 登录时用的原密码；验证码登录时是验证码
        /// </summary>
        public string LoginToken { get; set; }
        public bool IsPwdExpired { get; set; }

        public string FirstPwd
        {
            get { return mFirstPwd; }
            set
            {
                // Null becomes empty, so the rule check and the equality test in ResetPwd never
                // see null.
                mFirstPwd = value ?? string.Empty;
                RaisePropertyChanged("FirstPwd");
            }
        }

        public string SecondPwd
        {
            get { return mSecondPwd; }
            set
            {
                mSecondPwd = value ?? string.Empty;
                // Any edit to the confirmation hides the mismatch hint; the hint reappears only on
                // the next ResetPwd.
                NotEqualHintVisibility = Visibility.Collapsed;
                RaisePropertyChanged("SecondPwd");
            }
        }

        public bool IsShowFirstPwd
        {
            get { return mIsShowFirstPwd; }
            set
            {
                mIsShowFirstPwd = value;
                RaisePropertyChanged("IsShowFirstPwd");
            }
        }

        public bool IsShowSecondPwd
        {
            get { return mIsShowSecondPwd; }
            set
            {
                mIsShowSecondPwd = value;
                RaisePropertyChanged("IsShowSecondPwd");
            }
        }

        public Visibility FormatErrorHintVisibility
        {
            get { return mFormatErrorHintVisibility; }
            set
            {
                mFormatErrorHintVisibility = value;
                RaisePropertyChanged("FormatErrorHintVisibility");
            }
        }

        public Visibility NotEqualHintVisibility
        {
            get { return mNotEqualHintVisibility; }
            set
            {
                mNotEqualHintVisibility = value;
                RaisePropertyChanged("NotEqualHintVisibility");
            }
        }

        /// <summary>
        /// Any mode other than Strong is checked against the normal password rules.
        /// </summary>
        private bool IsStrongMode
        {
            get { return ResetMode == ResetPasswordMode.Strong; }
        }

        /// <summary>
        /// 检查第一次输入的新密码格式，不合规则显示格式提示；hide 为 true 时只收起提示
        /// </summary>
        public void CheckFormatErrorHintVisible(bool hide)
        {
            if (hide || Utils.CheckPasswordRules(FirstPwd, IsStrongMode))
            {
                FormatErrorHintVisibility = Visibility.Collapsed;
            }
            else
            {
                FormatErrorHintVisibility = Visibility.Visible;
            }
        }

        public void ResetPwd(Action<int> resetAction)
        {
            CheckFormatErrorHintVisible(false);
            // The format check runs first, so a badly formed password shows only the format hint,
            // even if the two entries also differ.
            if (FormatErrorHintVisibility == Visibility.Visible)
            {
                return;
            }
            // Ordinal string comparison: "abc" and "ABC" count as different.
            if (FirstPwd != SecondPwd)
            {
                NotEqualHintVisibility = Visibility.Visible;
                return;
            }

            // The callback is told about the reset before the request is sent, not after its
            // result arrives.
            resetAction?.Invoke(ResetPasswordWindow.ActionResetPwd);

            // Example: with AccountVerifyCodeLogin and LoginToken "123456", oldPwd is empty and
            // verifyCode is "123456"; any other login type sends LoginToken as oldPwd with an
            // empty code.
            bool byVerifyCode = LoginType == LoginType.AccountVerifyCodeLogin;
            string oldPwd = byVerifyCode ? string.Empty : LoginToken;
            string verifyCode = byVerifyCode ? LoginToken : string.Empty;
            // Captured in a local so the callback stores the password that was actually sent, even
            // if FirstPwd is edited in the meantime.
            string newPwd = FirstPwd;
            // Only the login type and expiry flag are logged, not the passwords.
            log.Info($"ResetPwd, loginType:{LoginType}, expired:{IsPwdExpired}");
            // LoginAccount is passed as the phone parameter of ChangePassword.
            AccountService.GetService().ChangePassword(oldPwd, newPwd, LoginAccount, verifyCode)
                .XySubscribe(r =>
                {
                    if (r.IsNoError())
                    {
                        AccountService.GetService().LoginPassword = newPwd;
                        AccountService.GetService().LoginUserInfo.Password = newPwd;
                    }
                    // Runs whether or not the change succeeded, so the login window receives the
                    // code in both cases.
                    AppUIState.getIntance().LoginWindow.onRestChangedPasswordResult(r.Code);
                });
        }
    }
}
