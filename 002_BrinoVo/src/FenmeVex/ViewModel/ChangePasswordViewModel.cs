/*
 * Backs a change-password window: separate commands check the current, new and confirmation fields
 * as the user edits them and store pass/fail flags on DataModel, and the confirm command submits
 * only when all of them pass. The constructor picks the hint texts from the customization key and
 * the strong-password mode. On a successful reply the cached login password is updated and the
 * main control window, if it exists, receives the result code. The window closes as soon as the
 * request is sent, without waiting for the reply.
 */
using GalaSoft.MvvmLight.Command;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils.Common;
using System;
using System.Windows.Input;
using UICommons.Base;

namespace FenmeVex.ViewModel
{
    public class ChangePasswordViewModel : XyBaseViewModel
    {
        private IBaseWindowView win;

        public Model.ChangePasswordModel DataModel { get;private set; } = new Model.ChangePasswordModel();

        /// <summary>
        /// With this constructor win stays null and no hints are set; ConfirmChangePwd then submits
        /// but closes nothing.
        /// </summary>
        public ChangePasswordViewModel()
        {
        }
        public ChangePasswordViewModel(IBaseWindowView view)
        {
            if (view != null)
            {
                this.win = view;
                this.win.Closed += Win_Closed;
            }
			// With this key the enhancement hints are used whether or not strong-password mode is
			// on.
			if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
			{
				this.DataModel.PasswordInputBoxHint = FenmeVex.View.Utils.Res.GetString("newPasswordEnhancementBitHint");
				this.DataModel.PasswordFormatErrorHint = FenmeVex.View.Utils.Res.GetString("newPasswordEnhancementHint");
			}
            else
			{
				this.DataModel.PasswordInputBoxHint = AccountService.GetService().IsStrongPasswordMode ? Res.GetString("StrongPwdRuleHintForChangePwd") : Res.GetString("inputPasswordEnhancementHint2");
				this.DataModel.PasswordFormatErrorHint = AccountService.GetService().IsStrongPasswordMode ? Res.GetString("StrongPwdRuleHint") : Res.GetString("inputPasswordEnhancementHint2");
			}
		}
        
        public override void Cleanup()
        {
            base.Cleanup();
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            Cleanup();
        }

        private RelayCommand mConfirmChangePwdCmd;
        public RelayCommand ConfirmChangePwdCmd
        {
            get 
            {
                if (this.mConfirmChangePwdCmd == null)
                {
                    this.mConfirmChangePwdCmd = new RelayCommand(ConfirmChangePwd);
                }
                return this.mConfirmChangePwdCmd; 
            }
        }
        private void ConfirmChangePwd()
        {
            // Relies on flags set earlier by the check commands; if one never ran, its flag keeps
            // whatever value DataModel started with.
            if (!this.DataModel.CurrentPasswordCorrect || !this.DataModel.NewPasswordCorrect || this.DataModel.NewPwdEqualCurPwd)
            {
                return;
            }
            if (StringHelper.IsEmpty(this.DataModel.CurrentPassword) || StringHelper.IsEmpty(this.DataModel.NewPassword) || StringHelper.IsEmpty(this.DataModel.NewPasswordEnsure))
            {
                return;
            }
            // Recomputed here rather than trusted from CheckEnsurePwdCmd, since the new password
            // may have been edited after the confirmation was last checked.
            this.DataModel.NewPasswordEnsureCorrect = this.DataModel.NewPassword == this.DataModel.NewPasswordEnsure;
            if (!this.DataModel.NewPasswordEnsureCorrect)
            {
                return;
            }
            if (this.DataModel.CurrentPasswordCorrect && this.DataModel.NewPasswordCorrect && this.DataModel.NewPasswordEnsureCorrect)
            {
                // XySubscribe runs the callback when the reply arrives; a reply with an error
                // changes nothing here.
                AccountService.GetService().ChangePassword(this.DataModel.CurrentPassword, this.DataModel.NewPassword, AccountService.GetService().LoginResponse.indentity, "").XySubscribe(delegate (RxHttpResult r)
                {
                    bool isNoError = r.IsNoError();
                    if (isNoError)
                    {
                        // Updating the cached password makes later CheckCurrentPwdCmd comparisons
                        // use the new value.
                        AccountService.GetService().LoginPassword = this.DataModel.NewPassword;
                        AccountService.GetService().LoginUserInfo.Password = this.DataModel.NewPassword;
                        if(AppUIState.getIntance().CheckMainControlWindowExist())
                        {
                            AppUIState.getIntance().MainControlWindow.onRestChangedPasswordResult(r.Code);
                        }
                    }
                });
                // Runs right after the request is issued, so the window is usually closed before
                // the callback fires.
                win?.Close();
            }
        }


        private ICommand mCheckCurrentPwdCmd;
        public ICommand CheckCurrentPwdCmd
        {
            get
            {
                if (mCheckCurrentPwdCmd == null)
                {
                    mCheckCurrentPwdCmd = new RelayCommand(() =>
                    {
                        // An exact comparison with no trimming, unlike the trimmed comparison in
                        // CheckNewPassword.
                        DataModel.CurrentPasswordCorrect = AccountService.GetService().LoginPassword == DataModel.CurrentPassword;
                    });
                }
                return mCheckCurrentPwdCmd;
            }
        }

        private ICommand mCheckNewPwdCmd;
        public ICommand CheckNewPwdCmd
        {
            get
            {
                if (mCheckNewPwdCmd == null)
                {
                    mCheckNewPwdCmd = new RelayCommand(CheckNewPassword);
                }
                return mCheckNewPwdCmd;
            }
        }
		private void CheckNewPassword()
		{
			int length = DataModel.NewPassword.Length;
			// Enhancement mode forces the strong rules whatever the account's own strong-password
			// mode is.
			if (VersionUtil.PasswordEnhancementMode)
			{
				DataModel.NewPasswordCorrect = Utils.CheckPasswordRules(DataModel.NewPassword,true);
			}
            else
			{
				DataModel.NewPasswordCorrect = Utils.CheckPasswordRules(DataModel.NewPassword, AccountService.GetService().IsStrongPasswordMode);
			}

			// Updated only when the rules pass, so a failing password leaves the old value, which
			// Confirm ignores because NewPasswordCorrect is false. Both sides are trimmed, so "abc
			// " counts as equal to "abc".
			if (DataModel.NewPasswordCorrect)
			{
				DataModel.NewPwdEqualCurPwd = (DataModel.NewPassword.Trim() == AccountService.GetService().LoginPassword.Trim());
			}
		}

        private ICommand mCheckEnsurePwdCmd;
        public ICommand CheckEnsurePwdCmd
        {
            get
            {
                if (mCheckEnsurePwdCmd == null)
                {
                    mCheckEnsurePwdCmd = new RelayCommand(() => 
                    {
                        // An exact comparison; ConfirmChangePwd repeats it before submitting.
                        DataModel.NewPasswordEnsureCorrect = DataModel.NewPassword == DataModel.NewPasswordEnsure;
                    });
                }
                return mCheckEnsurePwdCmd;
            }
        }
    }
}
