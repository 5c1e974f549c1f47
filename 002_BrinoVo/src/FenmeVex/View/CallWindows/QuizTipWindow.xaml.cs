/*
 * Shows a quiz prompt in one of four panels and reports each user choice or timeout to
 * InteractEvent subscribers as a ConfMgmtInteractResult. Callers choose the panel through SetVo
 * (quiz open or ended), ShowQuizSuccess or AnswerPublish, and each of these first collapses the
 * other panels. For an open quiz, a one-second DispatcherTimer counts the duration down on the
 * deadline text and closes the window at zero. The overridden Close marks a close as normal, so
 * the Closed handler reports CloseHintDialog only for closes that bypass it.
 */
using VellaLix.Module.RestAPI;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// Interaction logic for QuizTipWindow.xaml
    /// </summary>
    public partial class QuizTipWindow : UICommons.Base.OWindow
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("QuizTipWindow");

        public event System.Action<ConfMgmtInteractResult> InteractEvent;

        public QuizTipWindow()
        {
            InitializeComponent();
            mTimer.Interval = TimeSpan.FromSeconds(1);
            mTimer.Tick += MTimer_Tick;
        }

        /// <summary>
        /// Ticks on the UI thread, so MTimer_Tick can update controls directly; only SetVo starts
        /// it, and it is stopped when the window closes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Seconds left on the countdown, decremented once per tick.
        /// </summary>
        private long mDuration = 0;

        /// <summary>
        /// Set by Close; if it is still false when Closed fires, the window was closed some other
        /// way.
        /// </summary>
        private bool isNormalClose = false;

        private ConfMgmtVoteSignature mConfMgmtVoteSignature;

        private ConfMgmtVoteSignatureUser mConfMgmtVoteSignatureUser;

        private ConfMgmtAnswerPublish mConfMgmtAnswerPublish;

        public void SetVo(ConfMgmtVoteSignature vo)
        {
            this.mConfMgmtVoteSignature = vo;
            TitleTb.Text = Res.GetString("Quiz");
            this.grid_quiz_start_tip.Visibility = Visibility.Collapsed;
            this.grid_answer_success.Visibility = Visibility.Collapsed;
            this.grid_quiz_result_available.Visibility = Visibility.Collapsed;
            this.grid_quiz_end_tip.Visibility = Visibility.Collapsed;
            if (!vo.stop)
            {
                // A non-positive duration means there is no countdown: the deadline texts are
                // blanked and the timer is not started.
                if (vo.duration <= 0)
                {
                    deadline.Text = "";
                    this.txt1.Text = "";
                    this.dh.Text = "";
                    this.grid_quiz_start_tip.Visibility = Visibility.Visible;
                }
                else
                {
                    mDuration = vo.duration;
                    this.deadline.Text = UICommons.Base.Utils.FormatPeroid(mDuration);
                    this.mTimer.Start();
                    this.grid_quiz_start_tip.Visibility = Visibility.Visible;
                }
            }
            else
            {
                this.grid_quiz_end_tip.Visibility = Visibility.Visible;
                // endUtcTime is in milliseconds since the Unix epoch; for example, 3,600,000 gives
                // 01:00:00 UTC, which is then shown in local time as HH:mm:ss.
                DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddMilliseconds(vo.endUtcTime));
                this.endtime.Text = dt.ToString("HH:mm:ss");
            }
        }
        public void ShowQuizSuccess(ConfMgmtVoteSignatureUser user)
        {
            mConfMgmtVoteSignatureUser = user;
            this.grid_quiz_start_tip.Visibility = Visibility.Collapsed;
            this.grid_answer_success.Visibility = Visibility.Collapsed;
            this.grid_quiz_result_available.Visibility = Visibility.Collapsed;
            this.grid_quiz_end_tip.Visibility = Visibility.Collapsed;
            this.grid_answer_success.Visibility = Visibility.Visible;
        }

        public void AnswerPublish(ConfMgmtAnswerPublish result)
        {
            mConfMgmtAnswerPublish = result;
            this.grid_quiz_start_tip.Visibility = Visibility.Collapsed;
            this.grid_answer_success.Visibility = Visibility.Collapsed;
            this.grid_quiz_end_tip.Visibility = Visibility.Collapsed;
            this.grid_quiz_result_available.Visibility = Visibility.Visible;
            TitleTb.Text = Res.GetString("QuizResult");

        }

        private void MTimer_Tick(object sender, EventArgs e)
        {
            mDuration--;
            // The decrement happens before the test: with a duration of 3, SetVo shows the
            // formatted 3, the first two ticks show 2 and 1, and the third tick closes the window.
            if(mDuration == 0)
            {
                log.Info("CloseQuizTipWindow");
                // Subscribers hear TimeCountDown before Close runs; Close marks the close as
                // normal, so no CloseHintDialog follows.
                InteractEvent?.Invoke(ConfMgmtInteractResult.TimeCountDown);
                Close();
            }
            else
            {
                VoteEndTime = UICommons.Base.Utils.FormatPeroid(mDuration);
                this.deadline.Text = VoteEndTime;
            }
        }

        /// <summary>
        /// 倒计时界面显示
        /// </summary>
        public string VoteEndTime { get; set; }

        #region 标题栏事件

        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            if (args.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        
        #endregion

        private void btn_Start_Click(object sender, RoutedEventArgs e)
        {
            Close();
            InteractEvent?.Invoke(ConfMgmtInteractResult.ClickHintDialogPartake);
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Reported here rather than from Window_Closed, because Close sets the normal-close
            // flag and suppresses the report there.
            InteractEvent?.Invoke(ConfMgmtInteractResult.CloseHintDialog);
            Close();
        }

        /// <summary>
        /// Reports the same result as the start button and closes first.
        /// </summary>
        private void btn_Check_Click(object sender, RoutedEventArgs e)
        {
            Close();
            InteractEvent?.Invoke(ConfMgmtInteractResult.ClickHintDialogPartake);
        }

        /// <summary>
        /// Collapses every panel; if this runs after SetVo, ShowQuizSuccess or AnswerPublish, it
        /// hides the panel they made visible, so those calls belong after the window has loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.grid_quiz_start_tip.Visibility = Visibility.Collapsed;
            this.grid_answer_success.Visibility = Visibility.Collapsed;
            this.grid_quiz_result_available.Visibility = Visibility.Collapsed;
            this.grid_quiz_end_tip.Visibility = Visibility.Collapsed;
        }

        public override void Close()
        {
            this.isNormalClose = true;
            base.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops the countdown so no tick fires after closing, then clears the field.
            this.mTimer.Stop();
            this.mTimer = null;
            if (!isNormalClose)
            {
                InteractEvent?.Invoke(ConfMgmtInteractResult.CloseHintDialog);
            }
        }
    }
}
