/*
 * Decides which vote, quiz (number draw), questionnaire or published-result window or interaction
 * bar to show after each dialog reports a ConfMgmtInteractResult. Choosing to take part from a
 * hint dialog opens the full window. Closing the hint, or closing or hiding the participation
 * page, falls back to the compact interaction bar, which the user can click later to reopen the
 * window. Vote handling also keeps IsViewedConfInteract, which decides whether a click on the vote
 * bar reopens the existing page or builds a fresh page URL.
 */
using System.Reactive.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using FenmeVex;
using FenmeVex.ViewModel;
using VellaLix.Module;
using VellaLix.Module.RestAPI;
using VellaLix.Utils;
using WM = System.Windows.Media;
using WF = System.Windows.Forms;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Timers;
using FenmeVex.Service;
using FenmeVex.View;
using VellaLix.Service;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T>: XyBaseWindowViewModel<T> where T : ICallView
    {
        /// <summary>
        /// 开启签到窗口
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void OpenSignWindow(object s, RoutedEventArgs e)
        {
            ShowLaunchSignWindow();
        }


        /// <summary>
        /// Handles the sign hint dialog's outcome. Closing the hint shows the questionnaire bar, a
        /// countdown ending closes the evaluation window, and choosing to take part opens the
        /// questionnaire window. Any other result is ignored.
        /// </summary>
        private void OnReceiveSignCloseResult(ConfMgmtInteractResult result)
        {
            if (result == ConfMgmtInteractResult.CloseHintDialog)
            {
                ShowQuestionnaireInteractBar();
            }
            else if (result == ConfMgmtInteractResult.TimeCountDown)
            {
                view.CloseCurseEvaluateWindow();
            }
            else if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
            {
                ShowQuestionnaireWindow();
            }
        }

        private void OnCourseEvaluateClick(object s, RoutedEventArgs e)
        {
            view.ShowCourseEvaluateWindow(null, null, null);
        }

        private void OnReceiveInteractResult(ConfMgmtInteractResult interactResult)
        {
            if (interactResult == ConfMgmtInteractResult.ClosePartakePage || interactResult == ConfMgmtInteractResult.HidePartakePage)
            {
                ShowQuestionnaireInteractBar();
            }
        }

        private void UpdateState(VoteQuizStatus interactState)
        {
            HostInteractionStatus = interactState;
        }

        /// <summary>
        /// Declining the vote hint marks it as not viewed and shows the vote bar. Accepting marks
        /// it viewed and opens the vote window. OnVotingInteractContentClick later reads this flag.
        /// </summary>
        private void OnReceiveVoteResult(ConfMgmtInteractResult hintResult)
        {
            //投票弹窗二次提示的回调
            if (hintResult == ConfMgmtInteractResult.CloseHintDialog)
            {
                IsViewedConfInteract = false;
                ShowVotingInteractBar();
            }
            if (hintResult == ConfMgmtInteractResult.ClickHintDialogPartake)
            {
                IsViewedConfInteract = true;
                ShowVoteWindow(null, null); 
            }
        }

        private void OnReceiveVoteUserActionResult(ConfMgmtInteractResult voteResult)
        {
            if (voteResult == ConfMgmtInteractResult.HidePartakePage)
            {
                ShowVotingInteractBar();
            }
        }

        /// <summary>
        /// 抽号的回调
        /// </summary>
        /// <param name="result"></param>
        private void OnQuizResult(ConfMgmtInteractResult result)
        {
            // Accepting the draw hint opens the draw window; closing the hint shows the draw bar
            // instead. Both checks run, so a result matching neither does nothing.
            if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
            {
                OpenQuizWindow();
            }
            if (result == ConfMgmtInteractResult.CloseHintDialog) { ShowQuizInteractBar(); }

        }

        /// <summary>
        /// 响应抽号互动条的点击
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void OnInteractContentClick(object s, RoutedEventArgs e)
        {
            OpenQuizWindow();
        }

        /// <summary>
        /// 响应抽号页面的关闭
        /// </summary>
        /// <param name="interactResult"></param>
        private void OnReceiveClosePartakeResult(ConfMgmtInteractResult interactResult)
        {
            // Closing and hiding the draw page are treated the same: both leave the draw bar so
            // the page can be reopened from it.
            if (interactResult == ConfMgmtInteractResult.ClosePartakePage || 
                interactResult == ConfMgmtInteractResult.HidePartakePage)

            {
                ShowQuizInteractBar();
            }
        }

        /// <summary>
        /// 响应发布结果弹窗的选择
        /// </summary>
        /// <param name="result"></param>
        private void OnReceivePublishResult(ConfMgmtInteractResult result)
        {
            //提示弹窗“是”
            if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
            {
                OpenQuizResultWindow();
            }
            //提示弹窗“否”
            if (result == ConfMgmtInteractResult.CloseHintDialog)
            {
                ShowPublishQuizInteractBar();
            }
        }

        /// <summary>
        /// 响应发布结果查看的点击
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void OnPublishInteractContentClick(object s, RoutedEventArgs e)
        {
            OpenQuizResultWindow();
        }

        /// <summary>
        /// 响应发布结果弹窗的关闭
        /// </summary>
        /// <param name="interactResult"></param>
        private void OnReceivePublishResultClosePartakeResult(ConfMgmtInteractResult interactResult)
        {
            // Same fallback as the draw page: closing or hiding the result page leaves the publish
            // bar for reopening.
            if (interactResult == ConfMgmtInteractResult.ClosePartakePage ||
                interactResult == ConfMgmtInteractResult.HidePartakePage)
            {
                ShowPublishQuizInteractBar();
            }
        }
        /// <summary>
        /// 点击投票互动条后回调打开投票页面
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void OnVotingInteractContentClick(object s, RoutedEventArgs e)
        {
            // A vote already viewed reopens the quiz window with no URL and an empty callback. On
            // the first click the flag is set and the page URL is built from the start signature's
            // web view URL, its questionnaire id, the Vote type and mVoteEndTime.
            if (IsViewedConfInteract)
            {
                //见过投票才允许点击

                view.ShowQuizWindow(null, interactResult =>
                {


                }
                , false);

            }
            else
            {
                IsViewedConfInteract = true;
                string clickUrl = GetInteractUrl(mStartSignature.newWebViewUrl, mStartSignature.questionnaireId, ConfMgmtVoteSignature.VoteType.Vote, mVoteEndTime);

                view.ShowQuizWindow(clickUrl, interactResult =>
                {
                }, false);
            }
        }

        private void OnQuizWindowClick(object s, RoutedEventArgs e)
        {
            // Reopens the quiz window with no URL and no callback.
            view.ShowQuizWindow(null, null, false);
        }

        public delegate void UpdatePauseStatus(bool flag);
    }
}
