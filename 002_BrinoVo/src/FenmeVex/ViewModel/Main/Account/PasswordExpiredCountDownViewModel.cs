/*
 * Shows how many days remain before the account password expires. On confirm, it starts the
 * password-change flow and closes the window. The day count is copied from the account service
 * into PasswordModel once, at construction.
 */
using FenmeVex.Model;
using FenmeVex.Model.Main;
using FenmeVex.Model.Main.Account;
using FenmeVex.ViewModel.Data;
using FenmeVex.Service.Data;
using FenmeVex.View;
namespace FenmeVex.ViewModel.Main.Account
{
    public class PasswordExpiredCountDownViewModel : XyBaseWindowViewModel<IBaseWindowView>
    {
        public PasswordExpiredCountDownModel PasswordModel { get; private set; } = new PasswordExpiredCountDownModel();
        private IBaseWindowView mWin = null;

        public PasswordExpiredCountDownViewModel(IBaseWindowView win) : base(win)
        {
            mWin = win;
            initialize();
        }

        private void initialize()
        {
            PasswordModel.PasswordExpiredDays = AccountService.GetService().PasswordExpiredDays;
        }

        private GalaSoft.MvvmLight.Command.RelayCommand mYesCmd = null;
        public GalaSoft.MvvmLight.Command.RelayCommand YesCmd
        {
            get
            {
                if (mYesCmd == null)
                {
					mYesCmd = new GalaSoft.MvvmLight.Command.RelayCommand(() => ExcuteYesCmd());
                }
                return mYesCmd;
            }
            set
            {
                mYesCmd = value;
            }
        }
        private void ExcuteYesCmd()
        {
            // The cell phone is used when it is not null and email otherwise. An empty cell phone
            // string is not replaced by email, so the request is skipped.
            string sendTo = AccountService.GetService().LoginResponse.userProfile.cellPhone ?? AccountService.GetService().LoginResponse.userProfile.email;
            if (!string.IsNullOrEmpty(sendTo))
            {
                // The source is recorded on the shared UI state before the request is sent.
                AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordWillExpire;
                AccountService.GetService().EnhancePasswordConfig(sendTo);
            }
            mWin?.Close();
			// Clearing mWin makes a repeated run of the command skip the close.
			mWin = null;
        }
    }
}
