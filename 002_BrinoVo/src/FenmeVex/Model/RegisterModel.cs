/*
 * Holds form state for registration and password recovery: phone, account, name, password, email,
 * verification code, resend countdown text, resend button state, and the country code list and
 * selection. The string setters ignore null and unchanged input, so notifications fire only on
 * real changes. Setting RegisterAccount also rebuilds the verification-code hint from two
 * application resources wrapped around the account. IsForgotStat is a plain field that raises no
 * notification.
 */
using GalaSoft.MvvmLight;
using log4net;
using FenmeVex.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;

namespace FenmeVex.Model
{
    public class RegisterModel : ObservableObject
    {
        private ILog log = LogManager.GetLogger("RegisterModel");

        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();

        /// <summary>
        /// The countdown text starts as "(60s)". No code here counts down; the caller updates the
        /// text through ResendVerificationCodeTime.
        /// </summary>
        private string mResendVerificationCodeTime = "(60s)";
        private string mRegisterCellphone = string.Empty;
        private string mForgotPassword = string.Empty;

        private string mRegisterName = string.Empty;
        private string mRegisterPassword = string.Empty;
        private string mRegisterAccount = string.Empty;
        private string mRegisterEmail = string.Empty;

        private string mRegisterVerificationCode = string.Empty;
        private string mRegisterVerificationCodeHint = string.Empty;

        /// <summary>
        /// A public field rather than a property. Changing it raises no PropertyChanged, so it
        /// suits code checks, not bindings that must update.
        /// </summary>
        public bool IsForgotStat = false;

        public string RegisterCellphone
        {
            get
            {
                return mRegisterCellphone;
            }
            set
            {
                // The same guard is used by every string setter in this class: null is ignored,
                // and a value equal to the stored one causes no store and no notification.
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;

                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        public string ForgotPassword
        {
            get
            {
                return mForgotPassword;
            }
            set
            {
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;

                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }

        public string RegisterName
        {
            get
            {
                return mRegisterName;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;

                    RaisePropertyChanged("RegisterName");
                }
            }
        }

        public string RegisterPassword
        {
            get
            {
                return mRegisterPassword;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;

                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        public string RegisterAccount
        {
            get
            {
                return mRegisterAccount;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    // The hint is "TextVerifyCodeHint1" + account + "TextVerifyCodeHint2", taken
                    // from application resources and cast to string. For account "abc", the result
                    // is the first text, then "abc", then the second text. FindResource throws if
                    // a key is missing. The hint's notification fires before RegisterAccount's
                    // own.
                    RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }

        /// <summary>
        /// The property name differs from its field (mRegisterEmail), so bindings must use
        /// RegisterEmailInfo.
        /// </summary>
        public string RegisterEmailInfo
        {
            get
            {
                return mRegisterEmail;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;

                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }

        public string RegisterVerificationCode
        {
            get
            {
                return mRegisterVerificationCode;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;

                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        public string RegisterVerificationCodeHint
        {
            get
            {
                return mRegisterVerificationCodeHint;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;

                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        public string ResendVerificationCodeTime
        {
            get
            {
                return mResendVerificationCodeTime;
            }
            set
            {
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;

                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        private bool mResendVerificationCodeBtnEnable = false;
        public bool ResendVerificationCodeBtnEnable
        {
            get
            {
                return mResendVerificationCodeBtnEnable;
            }
            set
            {
                // Notifies only on an actual change. The button starts disabled.
                if (value != mResendVerificationCodeBtnEnable)
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        public ObservableCollection<CountryCode> CountryCodeList
        {
            get
            {
                return mCountryCodeList;
            }
            set
            {
                // A null list is ignored and the previous one is kept. There is no equality check,
                // so assigning the same instance again still notifies.
                if (value != null)
                {
                    mCountryCodeList = value;

                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        private CountryCode mSelectedCountryCode = null;
        public CountryCode SelectedCountryCode
        {
            get
            {
                return mSelectedCountryCode;
            }
            set
            {
                // Null is ignored, so once a country is chosen the selection cannot be cleared
                // through this setter. It starts null until the first non-null assignment.
                if (value != null)
                {
                    mSelectedCountryCode = value;

                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }
    }
}
