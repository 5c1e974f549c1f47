/*
 * Checks a password entered for a called number against the meeting service and reports the
 * outcome through ValidateStateEvent. The ValidatePassword command runs ValidateCalleePassword,
 * which stops early with NumberEmpty or PasswordEmpty. Otherwise it sends the request on the task
 * pool and handles the reply on the dispatcher. Failures are counted in retryCount across calls,
 * and reaching MaxRetryCount reports CountExceedLimit and starts the count again.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.View;
using FenmeVex.View.Call;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;

namespace FenmeVex.ViewModel.Call
{
    public class CalleePwdValidateViewMode : XyBaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CalleePwdValidateViewMode).Name);
        public const int MaxRetryCount = 3;

        public string CalleeNumber { private get; set; }
        private int retryCount = 0;

        private string password;
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
            }
        }
        private ICommand validatePassword;
        public ICommand ValidatePassword
        {
            // The command is created on first read and reused after that.
            get => validatePassword ?? (validatePassword = new RelayCommand(() => ValidateCalleePassword()));
        }

        public bool IsUserTriggerValidate = false;

        public event Action<PasswordValidateState, string> ValidateStateEvent;
        private void ValidateCalleePassword()
        {
            if (string.IsNullOrWhiteSpace(CalleeNumber))
            {
                ValidateStateEvent?.Invoke(PasswordValidateState.NumberEmpty, Password);
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                ValidateStateEvent?.Invoke(PasswordValidateState.PasswordEmpty, Password);
                return;
            }

            // Each double quote is escaped with a backslash before sending, so a"b is sent as
            // a\"b. Only the request gets the escaped form; the events pass Password as entered.
            string pwd = Password.Replace("\"", "\\\"");
            INemoService nemoService = NemoServiceFactory.getNemoService();
            // When no service is available, nothing is sent and no event is raised.
            nemoService?.MeetingAPI()
                .ValidateCalleePassword(CalleeNumber, pwd)
                .ObserveOn(DispatcherScheduler.Current)
                .SubscribeOn(TaskPoolScheduler.Default)
                .XySubscribe((result) =>
                {
                    Log.Info($"validate callee pwd:{result.IsNoError()}");

                    if (result.IsNoError())
                    {
                        ValidateStateEvent?.Invoke(PasswordValidateState.Success, Password);
                    }
                    else
                    {
                        // Password is cleared before the event fires, so a failure event carries
                        // an empty string.
                        Password = string.Empty;
                        ++retryCount;
                        // With MaxRetryCount 3, the first and second failures raise Failure, and
                        // the third raises CountExceedLimit and resets the count to 0. A success
                        // leaves the count unchanged.
                        if (retryCount >= MaxRetryCount)
                        {
                            ValidateStateEvent?.Invoke(PasswordValidateState.CountExceedLimit, Password);
                            retryCount = 0;
                        }
                        else
                        {
                            ValidateStateEvent?.Invoke(PasswordValidateState.Failure, Password);
                        }
                    }

                });
        }
    }
}
