/*
 * Builds and shows one vote-related TextDialog at a time through a single lazily created instance.
 * Each Show method first calls InitVoteHintDialog, which closes any dialog still open, creates a
 * fresh one, attaches the caller's close callback and stops any running countdown; the method then
 * fills in the texts and the right button. The countdown variant runs a one-second DispatcherTimer
 * that lowers voteCountdownTime and rewrites one highlighted Run, and when it reaches zero it
 * closes the dialog and calls countdownAction. CloseVoteHintDialog stops the timer and closes the
 * dialog from outside.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;
using FenmeVex.View.Utils;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    public class DialogManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory defaults to thread-safe creation, so every caller
        /// gets the same manager.
        /// </summary>
        public static DialogManager GetManager => Lazy.Value;

        private static readonly Lazy<DialogManager> Lazy = new Lazy<DialogManager>(() => new DialogManager());

        private DialogManager()
        {
        }

        /// <summary>
        /// The dialog currently tracked; each Show call replaces it with a new instance.
        /// </summary>
        private TextDialog voteHintDialog;

        private DispatcherTimer voteTimer;

        /// <summary>
        /// Seconds left in the countdown, read and lowered by the timer's Tick handler.
        /// </summary>
        private long voteCountdownTime;

        public void ShowHostLaunchVoteDialog(Window owner, Action closeAction, Action startVoteAction)
        {
            InitVoteHintDialog(owner, closeAction);

            voteHintDialog.HintTitleTb.Text = Res.GetString("VoteLaunchByHost");
            voteHintDialog.HintMsgTb.Text = Res.GetString("VoteClickToStart");
            voteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            voteHintDialog.RightButtonAction += startVoteAction;
            voteHintDialog.RightBtn.Content = Res.GetString("VoteStart");
            // Unlike the other Show methods this one is modal, so the call returns only after the
            // dialog closes.
            voteHintDialog.ShowDialog();
        }

        private void InitVoteHintDialog(Window owner, Action closeAction)
        {
            // Closing goes through TextDialog's Close override, which marks a normal close, so the
            // old dialog's CloseAction is not raised when it is replaced.
            if (voteHintDialog != null && !voteHintDialog.IsClosed)
            {
                voteHintDialog.Close();
            }

            voteHintDialog = new TextDialog();
            voteHintDialog.IsCanMoveWindow = true;
            voteHintDialog.TitleTb.Text = Res.GetString("Vote");
            voteHintDialog.MinButton.Visibility = Visibility.Collapsed;
            voteHintDialog.CloseAction += closeAction;

            // Both branches use the same startup location; they differ only in whether an owner is
            // set.
            if (owner != null)
            {
                voteHintDialog.Owner = owner;
                voteHintDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                voteHintDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            voteHintDialog.Topmost = true;

            // The Tick handler reads the voteTimer and voteHintDialog fields, so a timer left
            // running from an earlier countdown could close the newly created dialog if it were
            // not stopped here.
            if (voteTimer != null)
            {
                voteTimer.Stop();
                voteTimer = null;
            }
        }

        public void ShowHostLaunchVoteCountdownDialog(Window owner, long time, Action closeAction, Action startVoteAction, Action countdownAction)
        {
            InitVoteHintDialog(owner, closeAction);

            voteHintDialog.HintTitleTb.Text = Res.GetString("VoteLaunchByHost");
            // The message is built from separate Runs so the time Run alone can be recoloured and
            // rewritten on each tick.
            voteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteEndRemind")));
            Run timeRun = new Run
            {
                Text = UICommons.Base.Utils.FormatPeroid(time),
                Foreground = Res.ToBrush("#FF3976FF")
            };
            voteHintDialog.HintMsgTb.Inlines.Add(timeRun);

            voteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("CommonTextComma")));
            voteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteClickToComplete")));
            voteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            voteHintDialog.RightButtonAction += startVoteAction;
            voteHintDialog.RightBtn.Content = Res.GetString("VoteStart");

            // Worked example: with time = 3 the ticks go 3→2, 2→1, 1→0, and the fourth tick sees 0
            // and closes, so countdownAction fires about four seconds after start.
            voteCountdownTime = time;
            voteTimer = new DispatcherTimer()
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            // The local copy lets both handlers below stop this particular timer even after the
            // field is replaced or set to null.
            DispatcherTimer countdownTimer = voteTimer;
            voteHintDialog.RightButtonAction += () => countdownTimer.Stop();
            voteHintDialog.CloseAction += () => countdownTimer.Stop();

            voteTimer.Tick += (sender, args) =>
            {
                if (voteCountdownTime == 0)
                {
                    voteTimer.Stop();
                    // Close here goes through the override, so the dialog's CloseAction is not
                    // raised and only countdownAction runs.
                    voteHintDialog.Close();
                    countdownAction?.Invoke();
                }
                else
                {
                    voteCountdownTime--;
                    timeRun.Text = UICommons.Base.Utils.FormatPeroid(voteCountdownTime);
                }
            };

            voteTimer.Start();
            voteHintDialog.Show();
        }

        public void ShowContinueVoteDialog(Window owner, Action closeAction, Action continueAction)
        {
            InitVoteHintDialog(owner, closeAction);

            voteHintDialog.HintTitleTb.Visibility = Visibility.Collapsed;
            voteHintDialog.HintMsgTb.Text = Res.GetString("VoteContinueToCompleteHint");
            voteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            voteHintDialog.RightBtn.Content = Res.GetString("VoteContinue");
            voteHintDialog.RightButtonAction += continueAction;
            voteHintDialog.Show();
        }

        public void ShowHostFinishVoteDialog(Window owner, Action closeAction)
        {
            InitVoteHintDialog(owner, closeAction);

            voteHintDialog.HintTitleTb.Visibility = Visibility.Collapsed;
            voteHintDialog.HintMsgTb.Text = Res.GetString("VoteHostEnded");
            voteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            voteHintDialog.RightButtonAction += closeAction;
            voteHintDialog.RightBtn.Content = Res.GetString("CommonTextKnow");
            voteHintDialog.Show();
        }

        public void ShowHostPublishResultDialog(Window owner, Action closeAction, Action viewAction)
        {
            InitVoteHintDialog(owner, closeAction);
            voteHintDialog.TitleTb.Text = Res.GetString("VoteResult");
            voteHintDialog.HintTitleTb.Text = Res.GetString("VotePublishResultByHost");
            voteHintDialog.HintMsgTb.Text = Res.GetString("VoteClickToViewResult");
            voteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            voteHintDialog.RightButtonAction += viewAction;
            voteHintDialog.RightBtn.Content = Res.GetString("CommonTextViewResult");
            voteHintDialog.Show();
        }

        /// <summary>
        /// Both dialog and timer are closed through paths that do not raise the dialog's
        /// CloseAction; the dialog field is cleared only if it was still open.
        /// </summary>
        public void CloseVoteHintDialog()
        {
            if (voteTimer != null)
            {
                voteTimer.Stop();
                voteTimer = null;
            }

            if (voteHintDialog != null && !voteHintDialog.IsClosed)
            {
                voteHintDialog.Close();
                voteHintDialog = null;
            }
        }
    }
}
