/*
 * Holds the number of days for a password-expiry countdown as a bindable long, raising a change
 * notification on each assignment; it starts at 0.
 */
using FenmeVex.View;

namespace FenmeVex.Model.Main.Account
{
    public class PasswordExpiredCountDownModel : XyObservableObject
    {
        private long mPasswordExpiredDays = 0;
        public long PasswordExpiredDays
        {
            get
            {
                return mPasswordExpiredDays;
            }
            set
            {
                mPasswordExpiredDays = value;
                RaisePropertyChanged("PasswordExpiredDays");
            }
        }
    }
}
