/*
 * Shows a sign-in prompt for a conference vote: SetVo chooses which panel is visible and, for an
 * open vote with a positive duration, starts a one-second countdown. The sign button sends a
 * request on a background scheduler and handles the reply on the UI dispatcher, switching to the
 * success or repeat panel. Callers get results through the public actions InteractEvent,
 * ShowInteractBarAction and UpdateSignState. Unless built as a hint window, the window closes only
 * through its own Close override, and other close attempts are cancelled.
 */
using log4net;
using FenmeVex.ViewModel;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using FenmeVex.View.PopupWindows.Dialog;
using VellaLix.Module.RestAPI;
using UICommons.Base;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// RegistrationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RegistrationWindow : OWindow, INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger("RegistrationWindow");
        public Action<ConfMgmtInteractResult> InteractEvent;
        public Action ShowInteractBarAction;
        public Action<VoteQuizStatus> UpdateSignState;

        /// <summary>
        /// Ticks once a second after SetVo starts it, and stops only when the window's Closed event
        /// fires.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Seconds left in the countdown; MTimer_Tick decrements it.
        /// </summary>
        private long mDuration = 0;
        /// <summary>
        /// Set after a SUCCESS or VOTE_REPEAT reply so the close button closes the window instead
        /// of hiding it.
        /// </summary>
        private bool mVoteSuccess = false;
        private ConfMgmtVoteSignature mConfMgmtVoteSignature;
        private bool mIsHintWindow = false;
        public event PropertyChangedEventHandler PropertyChanged;

        private string mVoteEndTime;

        public string VoteEndTime
        {
            get { return mVoteEndTime; }
            set
            {
                mVoteEndTime = value;
            }
        }

        public RegistrationWindow(bool isHintWindow)
        {
            InitializeComponent();
            this.mIsHintWindow = isHintWindow;
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += MTimer_Tick;
        }

        public void SetVo(ConfMgmtVoteSignature vo)
        {
            if (vo == null)
                return;

            // All three panels are hidden before one is chosen; the repeat panel is not touched
            // here.
            this.mVoteSuccess = false;
            this.mConfMgmtVoteSignature = vo;
            this.grid_vote_normal.Visibility = Visibility.Hidden;
            this.grid_vote_success.Visibility = Visibility.Hidden;
            this.grid_vote_end.Visibility = Visibility.Hidden;

            if (!vo.stop)
            {
                this.grid_vote_normal.Visibility = Visibility.Visible;

                // A zero or negative duration blanks the countdown texts and never starts the
                // timer.
                if (vo.duration <= 0)
                {
                    txt1.Text = "";
                    txt2.Text = "";
                    deadline.Text = "";
                    return;
                }

                mDuration = vo.duration;
                mTimer.Start();
            }
            else
            {
                this.grid_vote_normal.Visibility = Visibility.Hidden;
                this.grid_vote_end.Visibility = Visibility.Visible;

                DateTime startime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

                string endtimestr;

                // endUtcTime is treated as milliseconds after 1970-01-01 and shown as HH:mm:ss.
                endtimestr = startime.AddMilliseconds(vo.endUtcTime).ToLocalTime().ToString("HH:mm:ss");

                endtime.Text = endtimestr;

            }

        }

        public void CallBackForVoteSuccess(SignResponse rlt)
        {
            // Any other status, or a null reply, leaves the window unchanged.
            if (rlt != null && rlt.status != null && rlt.status.Equals("SUCCESS"))
            {
                this.grid_vote_repeat.Visibility = Visibility.Hidden;
                this.grid_vote_normal.Visibility = Visibility.Hidden;
                this.grid_vote_end.Visibility = Visibility.Hidden;
                this.grid_vote_success.Visibility = Visibility.Visible;
                mVoteSuccess = true;
                UpdateSignState?.Invoke(VoteQuizStatus.Sign);

                Toast.ShowShort(Owner, Utils.Res.GetString("VoteSucess"), ToastLocation.Center);

                // Goes through the Close override, so Window_Closing lets it through even for a
                // non-hint window.
                this.Close();

                ShowInteractBarAction?.Invoke();
            }
            else if(rlt!=null && rlt.status!=null && rlt.status.Equals("VOTE_REPEAT"))
            {
                
                // The window stays open on the repeat panel, and mVoteSuccess lets the close
                // button close it later.
                this.grid_vote_repeat.Visibility = Visibility.Visible;
                this.grid_vote_normal.Visibility = Visibility.Hidden;
                this.grid_vote_end.Visibility = Visibility.Hidden;
                this.grid_vote_success.Visibility = Visibility.Hidden;
                UpdateSignState?.Invoke(VoteQuizStatus.Sign);
                mVoteSuccess = true;

            }
        }

        private void MTimer_Tick(object sender, EventArgs e)
        {
            // Starting from 3, the first two ticks show 2 and 1, and the third reaches 0, raises
            // TimeCountDown and closes.
            mDuration--;
            if (mDuration == 0)
            {
                InteractEvent?.Invoke(ConfMgmtInteractResult.TimeCountDown);
                this.Close();
            }
            else
            {
                VoteEndTime = UICommons.Base.Utils.FormatPeroid(mDuration);
                deadline.Text = VoteEndTime;
            }
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            log.Info("Sign button Click");
            var api = NemoServiceFactory.getNemoService().MeetingAPI();
            var vo = new SignVo
            {
                questionnaireId = mConfMgmtVoteSignature?.questionnaireId,
                deviceId = ViewModel.Data.AccountService.GetService().LoginResponse?.userProfile.id + "",
                deviceType = "5",
                answerType = 0
            };
            // The request is subscribed on the task pool and observed on the click thread's
            // dispatcher, so the callback can update controls.
            api.ConfmgmtSign(vo)
                .SubscribeOn(System.Reactive.Concurrency.TaskPoolScheduler.Default)
                .ObserveOn(System.Reactive.Concurrency.DispatcherScheduler.Current)
                .XySubscribe(result =>
            {
                CallBackForVoteSuccess(result.Data);
            });
        }

        private void IKnowButton_Click(object sender, RoutedEventArgs e)
        {
            ShowInteractBarAction?.Invoke();
            this.Close();
        }

        private void HintCloseBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // In any other case the window is only hidden, so its countdown and state remain and
            // it can be shown again.
            if (mIsHintWindow || mVoteSuccess || mConfMgmtVoteSignature?.stop==true)
            {
                
                this.Close();
            }
            else
            {
                this.Hide();
            }
            // The interaction bar is shown whether the window was closed or hidden.
            ShowInteractBarAction?.Invoke();
        }

        /// <summary>
        /// Tells closes made through the Close override apart from any other close route.
        /// </summary>
        private bool isNormalClose = false;
        public override void Close()
        {
            isNormalClose = true;
            base.Close();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!mIsHintWindow)
            {
                if (!isNormalClose)
                {
                    // A non-hint window rejects closing that did not come through Close.
                    e.Cancel = true;
                }
            }
        }

        private void RegistrationWindow_OnClosed(object sender, EventArgs e)
        {
            // Stops the timer so no tick runs after the window has closed.
            mTimer.Stop();
        }
    }
}
