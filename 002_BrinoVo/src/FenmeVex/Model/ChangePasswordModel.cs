/*
 * Holds state for a change-password form: the current, new and confirmation strings, three
 * correctness flags, a flag for the new password matching the current one, and two localized hint
 * texts. Each setter stores its value and raises PropertyChanged every time, with no checks and no
 * comparison against the old value. The flags are only stored here; any validation that sets them
 * is done by the caller.
 */
using GalaSoft.MvvmLight;
using FenmeVex.View.Utils;
using System.Text;

namespace FenmeVex.Model
{
    public class ChangePasswordModel : ObservableObject
    {
        /// <summary>
        /// The hint is chosen once, when the model is created: key "newPasswordBitHint" if
        /// AppUtils.s_IsPub is true, otherwise "CurrentPwdInputHint". A later change to s_IsPub
        /// does not update it unless this setter is called.
        /// </summary>
        private string mPasswordInputBoxHint = AppUtils.s_IsPub ? Res.GetString( "newPasswordBitHint" ) : Res.GetString( "CurrentPwdInputHint" );
        public string PasswordInputBoxHint
        {
            get
            {
                return this.mPasswordInputBoxHint;
            }
            set
            {
                this.mPasswordInputBoxHint = value;
                this.RaisePropertyChanged( "PasswordInputBoxHint" );
            }
        }

        private string mPasswordFormatErrorHint = Res.GetString( "newPasswordHint" );
        public string PasswordFormatErrorHint
        {
            get
            {
                return this.mPasswordFormatErrorHint;
            }
            set
            {
                this.mPasswordFormatErrorHint = value;
                this.RaisePropertyChanged( "PasswordFormatErrorHint" );
            }
        }

        /// <summary>
        /// The password strings start empty rather than null, so bound text boxes and string
        /// comparisons have a value before any input.
        /// </summary>
        private string mCurrentPassword = string.Empty;
        public string CurrentPassword
        {
            get
            {
                return this.mCurrentPassword;
            }
            set
            {
                this.mCurrentPassword = value;
                RaisePropertyChanged( "CurrentPassword" );
            }
        }

        private string mNewPassword = string.Empty;
        public string NewPassword
        {
            get
            {
                return this.mNewPassword;
            }
            set
            {
                this.mNewPassword = value;
                this.RaisePropertyChanged( "NewPassword" );
            }
        }

        private string mNewPasswordEnsure = string.Empty;
        public string NewPasswordEnsure
        {
            get
            {
                return this.mNewPasswordEnsure;
            }
            set
            {
                this.mNewPasswordEnsure = value;
                this.RaisePropertyChanged( "NewPasswordEnsure" );
            }
        }

        /// <summary>
        /// The correctness flags start true, so no error state shows until a check sets one of them
        /// to false.
        /// </summary>
        private bool mCurrentPasswordCorrect = true;
        public bool CurrentPasswordCorrect
        {
            get
            {
                return mCurrentPasswordCorrect;
            }
            set
            {
                mCurrentPasswordCorrect = value;
                RaisePropertyChanged( "CurrentPasswordCorrect" );
            }
        }

        private bool mNewPasswordCorrect = true;
        public bool NewPasswordCorrect
        {
            get
            {
                return mNewPasswordCorrect;
            }
            set
            {
                mNewPasswordCorrect = value;
                RaisePropertyChanged( "NewPasswordCorrect" );
            }
        }

        private bool mNewPasswordEnsureCorrect = true;
        public bool NewPasswordEnsureCorrect
        {
            get
            {
                return mNewPasswordEnsureCorrect;
            }
            set
            {
                mNewPasswordEnsureCorrect = value;
                RaisePropertyChanged( "NewPasswordEnsureCorrect" );
            }
        }

        /// <summary>
        /// Starts false and is set from outside. The setter notifies even when the value has not
        /// changed.
        /// </summary>
        private bool mNewPwdEqualCurPwd = false;

        public bool NewPwdEqualCurPwd
        {
            get
            {
                return mNewPwdEqualCurPwd;
            }
            set
            {
                mNewPwdEqualCurPwd = value;
                RaisePropertyChanged( "NewPwdEqualCurPwd" );
            }
        }
    }
}
