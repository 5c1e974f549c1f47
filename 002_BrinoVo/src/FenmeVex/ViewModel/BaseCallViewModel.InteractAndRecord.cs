/*
 * Runs the in-call interactive features of a call window's view model and mirrors their state onto
 * the toolbar and base data models that the view binds to. Quiz start and stop signals, result
 * publishing and the status bar all share HostInteractionStatus, mStartSignature, publishAnswer
 * and one status bar identified by InteractStateBarTagName, so each step reopens or hides that
 * bar. Chat, whiteboard, annotation, content-share pause, recording, speaker volume, waiting-room
 * and co-host handlers mostly translate a view callback or server event into CallToolBarModel or
 * BaseDataModel properties. The quiz answering window expects mStartSignature to be set before it
 * is opened.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using FenmeVex.Common;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.CallWindows;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix;
using VellaLix.Module.Log;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WinXYSDK;
using Button = System.Windows.Controls.Button;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MessageBox = System.Windows.MessageBox;
using VerticalAlignment = System.Windows.VerticalAlignment;
using WinForms = System.Windows.Forms;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T> : XyBaseWindowViewModel<T> where T : ICallView
    {
        public static readonly int MSG_INCALL_CLEAN_INTERVAL = 6000;
        /// <summary>
        /// One logger under a fixed name, shared by every view model instance whatever T is.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("BaseCallViewModel");
        private static readonly int FAILURE_CLEAN_INTERVAL = 5000;
        /// <summary>
        /// Because the field is static inside a generic class, one copy exists per closed type
        /// argument T, shared by all view models of that T.
        /// </summary>
        private static WindowMode mwindowmode = WindowMode.NormalWindow;

       
        #region 问卷功能--start

        /// <summary>
        /// 小问卷功能 -开始
        /// </summary>
        /// <param name="vo"></param>
        public void HandleQuizInteract(ConfMgmtVoteSignature vo)
        {
            // Any earlier hint dialog is closed first, so a new start or stop prompt never stacks
            // on top of an older one.
            this.view.CloseQuizHintDialog();

            // The same signature type carries both signals: stop set means the quiz ended,
            // otherwise a participant is being invited to take part.
            if (vo.stop)
            {
                // 移除工具栏弹出投票
                this.view.RemoveInteractStateBar(this.InteractStateBarTagName);
                // Set before the branches so that a later UpdateInteractState call sees the quiz
                // as ended whichever path runs below.
                this.HostInteractionStatus = VoteQuizStatus.EndQuiz;

                // 收到发起问卷的stop信令，结束问卷
                if (this.mStartSignature is null)
                {
                    // 收到信令, 但是未发起投票(收到消失的signature)
                    this.view.CloseQuizWindow();

                    // 展示问卷结束了的弹窗
                    this.view.ShowStopQuizHintDialog(vo, (result) => { });
                }
                else
                {
                    // 已经发起了问卷后结束问卷
                    if (!this.view.IsUserSubmitAnswer())
                    {
                        // 未提交答案，自动提交
                        // 如果收到第二个stop信令, 就不弹出结束页面
                        if (this.view.CheckQuizWindowExist())
                        {
                            // 打开状态--提交
                            // 方案--重新提交最新页面。
                            this.view.ShowQuizWindow(null, null, true);
                            // The window was reshown with a null URL to resubmit its current page,
                            // and the end time is then pushed into the page so it can finish the
                            // answer itself.
                            this.view.TellH5TimeIsEnd(vo.endUtcTime);
                        }
                        else
                        {
                            //关闭状态--提交答案
                            var interactDuration = this.mStartSignature.duration > 0 ? this.mStartSignature.duration : -1;
                            // A non-positive duration is sent as -1, so a signature with duration
                            // 0 builds the URL with -1, while duration 120 is passed through as
                            // 120.
                            var interactUrl = GetInteractUrl(this.mStartSignature.newWebViewUrl, this.mStartSignature.questionnaireId, ConfMgmtVoteSignature.VoteType.QUIZ, interactDuration);

                            // The quiz window is not open, so a separate window loads the quiz URL
                            // and submits the unsent answer by the given end time.
                            this.view.ShowAutoSubAnswerQuizWin(interactUrl, vo.endUtcTime);
                        }
                    }
                    else
                    {
                        // 关闭问卷窗口
                        this.view.CloseQuizWindow();

                        // 展示问卷结束了的弹窗
                        this.view.ShowStopQuizHintDialog(vo, (result) => { });
                    }

                    // Cleared after either stop path so the next quiz starts with no submission
                    // recorded.
                    this.view.ResetSubmitAnswerFlag();
                }
            }
            else
            {
                // 参加者收到发起问卷的信令
                this.HostInteractionStatus = VoteQuizStatus.Voting;

                // 弹窗提示
                this.view.ShowLaunchQuizHintDialog(vo, (result) =>
                {
                    // 弹出窗口
                    if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
                    {
                        // Taking part opens the answering window, which also hides the status bar.
                        this.OpenQuizWindow();
                    }

                    // 关闭窗口toolbar toast
                    if (result == ConfMgmtInteractResult.CloseHintDialog)
                    {
                        // Dismissing the prompt leaves the status bar as the way back into the
                        // quiz.
                        this.ShowQuizInteractBar();
                    }
                });
            }

        }

        /// <summary>
        /// 展示问卷工具栏
        /// </summary>
        protected void ShowQuizInteractBar()
        {
            var content = Res.GetString("quizing");
            var buttonText = Res.GetString("viewquiz");
            // Every bar uses the same tag, so this replaces whatever interaction bar was showing,
            // and its button reopens the answering window.
            this.view.ShowInteractStateBar(this.InteractStateBarTagName, content, true, buttonText, 
                (s, e) =>
                {
                    this.OpenQuizWindow();
                }, 
                System.Windows.Visibility.Collapsed);
        }

        /// <summary>
        /// 打开问卷窗口
        /// </summary>
        private void OpenQuizWindow()
        {
            // Voted and IsViewedConfInteract are read later by UpdateInteractState; the EndQuiz
            // case only offers the bar again if the user had opened the quiz.
            this.HostInteractionStatus = VoteQuizStatus.Voted;
            this.IsViewedConfInteract = true;
            this.view.HideInteractStateBar(this.InteractStateBarTagName);

            // mStartSignature is dereferenced without a null check here, so this path is only
            // reached after a start signature has been stored.
            var interactDuration = this.mStartSignature.duration > 0 ? this.mStartSignature.duration : -1;
            var interactUrl = GetInteractUrl(this.mStartSignature.newWebViewUrl, this.mStartSignature.questionnaireId, ConfMgmtVoteSignature.VoteType.QUIZ, interactDuration);

            // Closing or hiding the page restores the status bar so the quiz can be reopened; any
            // other result leaves the bar hidden.
            this.view.ShowQuizWindow(interactUrl, interactResult =>
            {
                if (interactResult == ConfMgmtInteractResult.ClosePartakePage || interactResult == ConfMgmtInteractResult.HidePartakePage)
                {
                   // 展示问卷工具栏
                    this.ShowQuizInteractBar();
                }
            });
        }

        #endregion
        #region 问卷功能--end

        #region 问卷结果

        /// <summary>
        /// 问卷发布结果
        /// </summary>
        /// <param name="publish"></param>
        private void PublishQuiz(ConfMgmtAnswerPublish publish)
        {
            // Any open answering window is closed before the results are announced.
            this.view.CloseQuizWindow();

            // Kept so OpenQuizResultWindow can build the result URL when the user opens it,
            // possibly later from the status bar.
            this.publishAnswer = publish;
            this.HostInteractionStatus = VoteQuizStatus.ViewResult;

            // 展示发布结果弹窗
            this.view.ShowQuizPublishResultHintDialog(publish, (result) =>
            {
                // 弹出窗口
                if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
                {
                    this.OpenQuizResultWindow();
                }

                // 关闭窗口toolbar toast
                if (result == ConfMgmtInteractResult.CloseHintDialog)
                {
                    this.ShowPublishQuizInteractBar();
                }
            });
        }

        /// <summary>
        /// 显示问卷结果工具栏
        /// </summary>
        protected void ShowPublishQuizInteractBar()
        {
            var content = Res.GetString("publishingQuiz");
            var buttonText = Res.GetString("viewquiz");
            this.view.ShowInteractStateBar(this.InteractStateBarTagName, content, true, buttonText, 
                (s, e) =>
                {
                    this.OpenQuizResultWindow();
                }, 
                System.Windows.Visibility.Collapsed);
        }

        /// <summary>
        /// 打开问卷查看结果窗口
        /// </summary>
        private void OpenQuizResultWindow()
        {
            // ViewResulted differs from ViewResult only in recording that the user has opened the
            // results page.
            this.HostInteractionStatus = VoteQuizStatus.ViewResulted;
            this.view.HideInteractStateBar(this.InteractStateBarTagName);

            // Null-conditional access means a missing publishAnswer passes null URL and id to
            // GetInteractUrl; duration is 0 here, whereas the answering window uses the signature
            // duration or -1.
            var interactUrl = GetInteractUrl(this.publishAnswer?.newWebViewUrl, this.publishAnswer?.questionnaireId, ConfMgmtVoteSignature.VoteType.QUIZ, 0);
            this.view.ShowQuizWindow(interactUrl, interactResult =>
            {
                // As with the answering window, closing or hiding the results page brings back the
                // results bar.
                if (interactResult == ConfMgmtInteractResult.ClosePartakePage || interactResult == ConfMgmtInteractResult.HidePartakePage)
                {
                    // 展示问卷查看结果工具栏
                    this.ShowPublishQuizInteractBar();
                }
            });
        }
        #endregion

        #region 工具栏
        /// <summary>
        /// 更新投票问卷工具栏
        /// </summary>
        /// <param name="status"></param>
        public void UpdateInteractState(VoteQuizStatus status)
        {
            // Defaults: bar shown, empty texts and no button handler; each case below overrides
            // only what it needs.
            var isShow = true;
            var content = "";
            var buttonText = "";
            // True sends the values to ShowInteractStateBar; only CheckAllFinish and unlisted
            // statuses set it false, which hides the bar instead.
            var needHide = true;
            RoutedEventHandler ButtonClickFun = null;
            
            switch (status)
            {
                case VoteQuizStatus.Voting: // 正在投票
                case VoteQuizStatus.Voted:
                    content = Res.GetString("quizing");
                    buttonText = Res.GetString("viewquiz");
                    // While the quiz window is already on screen, isShow is false and no click
                    // handler is attached.
                    isShow = !this.view.IsQuizWindowShowing();

                    if (isShow)
                    {
                        ButtonClickFun = (s, e) =>
                        {
                            this.OpenQuizWindow();
                        };
                    }

                    break;
                case VoteQuizStatus.EndQuiz:// 已结束
                    content = Res.GetString("quizing");
                    buttonText = Res.GetString("viewquiz");
                    // An ended quiz keeps its bar only if the user opened it, did not submit and
                    // the window is not showing; for example, opened but unsubmitted and closed
                    // gives true, while submitted gives false.
                    isShow = this.IsViewedConfInteract && !this.view.IsUserSubmitAnswer() && !this.view.IsQuizWindowShowing();
                    if (isShow)
                    {
                        ButtonClickFun = (s, e) =>
                        {
                            this.OpenQuizWindow();
                        };
                    }
                    break;
                // These statuses and the later empty cases keep the defaults, so the bar is shown
                // with empty text, isShow true and no button handler.
                case VoteQuizStatus.ViewResult:// 正在发布结果
                case VoteQuizStatus.ViewResulted:
                    break;
                case VoteQuizStatus.NotifyActionMuteMic:
                case VoteQuizStatus.NotifyActionHandsUp:
                case VoteQuizStatus.NotifyActionCameraOpen:
                    // Vote notifications set texts but pass isShow false to ShowInteractStateBar.
                    content = Res.GetString("VoteRunning");
                    buttonText = Res.GetString("CommonTextView");
                    isShow = false;
                    break;
                case VoteQuizStatus.NotifyActionEnd:
                case VoteQuizStatus.NotifyViewResultActionEnd:
                    break;
                case VoteQuizStatus.VoteSigning:
                    break;
                case VoteQuizStatus.VoteSignedIn: // 抢答上台
                    content = Res.GetString("signsuccess");
                    isShow = false;
                    break;
                case VoteQuizStatus.IndividuationQuizReceived: // 课程评估
                case VoteQuizStatus.IndividuationQuizVoting:
                    content = Res.GetString("courseEvaluateHint");
                    buttonText = Res.GetString("viewquiz");
                    // Course evaluation always gets a button that opens the answering window,
                    // which reads mStartSignature.
                    ButtonClickFun = (s, e) => { this.OpenQuizWindow(); };
                    break;
                case VoteQuizStatus.IndividuationQuizHaveVoted: // 课程评估--已评估
                    content = Res.GetString("courseEvaluateHint");
                    buttonText = Res.GetString("evaluated");
                    // The evaluated label is appended to the hint, giving one combined message
                    // with isShow false.
                    content += buttonText;
                    isShow = false;
                    break;
                // Everything is finished: all quiz, hint and vote windows close and the bar is
                // hidden rather than updated.
                case VoteQuizStatus.CheckAllFinish:
                    needHide = false;
                    this.view.CloseQuizWindow();
                    this.view.CloseQuizHintDialog();
                    this.view.CloseVoteWindow();
                    break;
                default:
                    needHide = false;
                    break;
            }

            if (needHide)
            {
                this.view.ShowInteractStateBar(this.InteractStateBarTagName, content, isShow, buttonText, ButtonClickFun);
            }
            else
            {
                this.view.HideInteractState();
            }
        }

        #endregion
        #endregion 问卷功能-end
        
        #region IM功能
        /// <summary>
        /// 会议中打开聊天窗口--按钮
        /// 聊天窗口DataContext设为当前会议对象
        /// </summary>
        public ICommand OpenMeetChatWinCmd
        {
            get
            {
                // Created once on first read and cached; false is MvvmLight's keepTargetAlive
                // argument, so the command does not keep a strong reference to the handler's
                // target.
                return mOpenMeetChatWinCmd ??
                       (mOpenMeetChatWinCmd = new RelayCommand(ChatExecute, false));
            }
        }

        private void ChatExecute()
        {
            // The toolbar button always asks the view to show the window, and both "more" popups
            // are closed afterwards.
            OpenMeetingChatWindow(true);
            CallToolBarModel.IsCallWinMorePopupOpen = false;
            CallToolBarModel.IsToolBarUcMorePopupOpen = false;
            Log.Info("open chatmeeting button had clicked");
        }

        /// <summary>
        /// 打开按钮支持直接唤起窗口
        /// </summary>
        public void OpenMeetingChatWindow(bool showWin = false)
        {
            // While on hold the chat window is never opened; the request is only logged.
            if (IsOnholdState)
            {
                Log.Info($"OpenMeetingChatWindow,OnholdState:{IsOnholdState}");
            }
            else
            {
                // The callbacks let the chat window report visibility, window state, button
                // enablement and new messages back into CallToolBarModel; with no view nothing
                // happens.
                this.view?.OpenMeetingChatWindow(OnChatWinClosed, OnChatWinVisibleChanged, OnChatWinStateChanged,
                    ChangeBtnChatIsEnable, HandleChatMsg, showWin);
            }
        }

        private void OnChatWinVisibleChanged(Visibility vb)
        {
            CallToolBarModel.MeetChatWinVisibility = vb;
        }
        private void OnChatWinStateChanged(WindowState state)
        {
            CallToolBarModel.MeetChatWinWindowState = state;
        }

        private void ChangeBtnChatIsEnable(bool enable)
        {
            CallToolBarModel.BtnChatIsEnable = enable;
        }

        private void HandleChatMsg(string from, string to, string content, int count)
        {
            // Sender, receiver, text and count are stored before the zero check, so a zero count
            // still updates them.
            CallToolBarModel.Sender = from;
            CallToolBarModel.Receiver = to;
            CallToolBarModel.Content = content;
            CallToolBarModel.MsgCount = count;

            // With zero messages the badge visibilities keep whatever they were set to before.
            if (count == 0)
            {
                return;
            }

            // Exactly one badge is made visible by size: 7 selects CanvasMsgCountLVisible, 42
            // selects BtnMsgCountHVisible, 150 selects PathMsgCountMaxVisible; a negative count
            // also takes the first branch.
            if (count < 10)
            {
                CallToolBarModel.CanvasMsgCountLVisible = Visibility.Visible;
                CallToolBarModel.PathMsgCountMaxVisible = Visibility.Collapsed;
                CallToolBarModel.BtnMsgCountHVisible = Visibility.Collapsed;
            }
            else if (count < 100)
            {
                CallToolBarModel.CanvasMsgCountLVisible = Visibility.Collapsed;
                CallToolBarModel.PathMsgCountMaxVisible = Visibility.Collapsed;
                CallToolBarModel.BtnMsgCountHVisible = Visibility.Visible;
            }
            else
            {
                CallToolBarModel.CanvasMsgCountLVisible = Visibility.Collapsed;
                CallToolBarModel.PathMsgCountMaxVisible = Visibility.Visible;
                CallToolBarModel.BtnMsgCountHVisible = Visibility.Collapsed;
            }

            // A new message reveals a hidden toolbar when the window is not minimized; only
            // CallSessionViewModel has ShowToolbarTrigger, so for other subclasses the cast yields
            // null and nothing happens.
            if (WinState != WindowState.Minimized && CallToolBarModel.CallToolBarVisibility != Visibility.Visible)
            {
                CallSessionViewModel callSessionViewModel =
                    this as CallSessionViewModel;
                callSessionViewModel?.ShowToolbarTrigger();
            }
        }

        /// <summary>
        /// 聊天窗口关闭回调
        /// </summary>
        private void OnChatWinClosed(object sender, EventArgs e)
        {
            // Resets the unread count and window state so the toolbar no longer reflects the
            // closed window.
            CallToolBarModel.MsgCount = 0;
            CallToolBarModel.MeetChatWinVisibility = Visibility.Hidden;
            CallToolBarModel.MeetChatWinWindowState = WindowState.Normal;
        }

        public void CloseMeetingChatWindow()
        {
            Log.Info("--CloseMeetingChatWindow--");
            // Clears the unread count before asking the view to close the window.
            CallToolBarModel.MsgCount = 0;
            this.view.CloseMeetingChatWindow();
        }

        public void OnIMStatusChanged(string status)
        {
            // Null, empty or whitespace status values are ignored.
            if (string.IsNullOrWhiteSpace(status))
            {
                return;
            }

            Log.Info("--OnIMStatusChanged-- ");
            // Matching is by substring and "on" is tested first, so a status containing both words
            // enables chat.
            if (status.Contains("on"))
            {
                CallToolBarModel.BtnChatIsEnable = true;
            }
            else if (status.Contains("off"))
            {
                // The user is told chat was forbidden only if the chat window is currently open;
                // the button is disabled and the window closed in either case.
                if(this.view.CheckMeetingChatWinShowed())
                {
                    this.view.ShowToast(Res.GetString("ForbidChat"), ToastLocation.Top, 3000);
                }
                CallToolBarModel.BtnChatIsEnable = false;
                CloseMeetingChatWindow();
            }
        }
        #endregion
        
        #region 白板功能
        /// <summary>
        ///  打开白板
        /// </summary>
        public ICommand OpenBoardCmd
        {
            get
            {
                // Same lazy, cached command pattern as the chat command.
                return mOpenBoardCmd ??
                       (mOpenBoardCmd = new RelayCommand(OpenBoardWin, false));
            }
        }

        public void OpenBoardWin()
        {
            this.CallToolBarModel.IsCallWinMorePopupOpen = false;
            this.CallToolBarModel.IsToolBarUcMorePopupOpen = false;

            // One board window is reused while it exists; a new one is created only after the
            // previous one has closed.
            if (null == this.boardWin)
            {
                this.boardWin = new DTMFWindow();
                // On close the call window is re-enabled and the field cleared, so the next call
                // builds a fresh window instead of showing a closed one.
                this.boardWin.Closed += (object s, EventArgs e) => { this.SetWindowEnableStatus(true); this.boardWin = null; };

            }

            // Ownership is set only when the view is a WPF Window; otherwise the board stays
            // unowned.
            if (this.view as Window != null)
            {
                this.boardWin.Owner = this.view as Window;
            }

            // Topmost is refreshed on every show from the AI layout flag, so it follows that
            // setting even for a reused window.
            this.boardWin.Topmost = AiService.GetService().IsCallLayoutAiOn;
            this.boardWin.Show();
        }
        #endregion

        #region CallSettingWindow

        //会议没音频的提示消失
        private void HandleMicClippingDetected(object e)
        {
            if (this.view.IsCallSettingWindowVisible() || FenmeVex.ViewModel.Data.CallService.GetService().CurrentCallState != CallStateManaged.CALL_STATE_CONNECTED)
            {
                return;
            }
        }
        #endregion
        #region 邀请别人
        public void GetShareConference(string myUserNumber)
        {
            Log.Info("GetShareConference -- number:" + myUserNumber);
            // A blank number sends no request and leaves the share data unchanged.
            if (string.IsNullOrWhiteSpace(myUserNumber))
            {
                return;
            }
            // The result arrives asynchronously; valid data refreshes ShareInfoModel, while an
            // error or empty data hides the invite URL on the toolbar.
            AccountService.GetService().GetShareConference(myUserNumber)
                .XySubscribe(res =>
                {
                    if (res.IsNoError() && res.Data != null && !res.Data.IsNull())
                    {
                        ShareInfoModel.UpdateData(res.Data);
                    }
                    else
                    {
                        Log.Error("onRestShareConferenceInfo, result is null");
                        CallToolBarModel.InviteCallUrlVisible = Visibility.Collapsed;
                    }
                });
        }
        #endregion
        #region 会议室处理

        /// <summary>
        /// 会议信息变化：主持人对会议室内状态的改变
        /// </summary>
        /// <param name="eventInfo">会议信息</param>
        protected virtual void OnConfinfoChanged(ConfInfoManaged info)
        {
            // A null info is ignored, so no counts or layout are updated.
            if (null == info)
            {
                return;
            }

            //  有人在会议室中等待
            if (info?.onHoldCount != 0)
            {
                //  控制只弹一个等人窗
                if (!IsDontShowWaitRoomPopWinAgain && this.State == CallSessionState.eCallConnected)
                {
                    Log.Info($"show WaitRoomNotifyWindow, IsMeetingOwnerOrHost:{CallService.GetService().IsMeetingOwnerOrHost},IsOnholdState:{this.IsOnholdState}");
                    //  控制在非保护会议模式下不需弹窗
                    if (!this.IsOnholdState && CallService.GetService().IsMeetingOwnerOrHost && !this.view.CheckMeetingMgrWinExist())
                    {
                        // The count popup appears only when the call is connected, the user has
                        // not dismissed it, the local side is not on hold, the user is owner or
                        // host, and the meeting management window is not open.
                        this.view.ShowWaitRoomNotifyWindow((int)info?.onHoldCount, this);
                    }
                }
            }
            else
            {
                // With nobody waiting, the view is called with 0 regardless of the flags above.
                this.view.ShowWaitRoomNotifyWindow(0, this);
            }

            // Total endpoint count is shown as text on the toolbar.
            this.CallToolBarModel.MeetingPeopleNumber = info.totalEpCount.ToString();
            //超过2人，会议管理允许弹出
            if (info.totalEpCount > 2)
            {
                // More than two endpoints enables meeting management: 3 makes the button visible,
                // while 2 or fewer leaves both visibilities as they were.
                CallToolBarModel.MeetingMgrBtnVisible = System.Windows.Visibility.Visible;
                CallToolBarModel.MeetingMgrForbiddenBtn = System.Windows.Visibility.Collapsed;
            }

            // The custom layout manager receives every non-null update after the toolbar is
            // refreshed.
            this.mCustomLayoutMgr.OnConfInfoChanged(info);
        }
        #endregion

        #region 标注功能
        private void AnnotationStart(bool clear)
        {
            Log.Info("BtnAnnotationBoard_Click");
            // Marks the annotation as opened by the user before the session is started.
            AnnotationService.GetService().IsManualOpenAnnotation = true;

            // The clear flag from the command parameter decides whether existing marks are wiped;
            // a null service skips the call.
            NemoServiceFactory.getNemoService()?.SetStartAnnotationWithClear(clear);
           
            // 如果是暂停共享，点击标注需要重新共享桌面
            ResumeShareContent();
            // An already loaded annotation window only switches its toolbar; otherwise the view
            // starts a new annotation.
            if (view.IsAnnotationWindowLoaded())
            {
                view.SwitchAnnoWinToolBar();
            }
            else
            {
                view.StartAnnotation();
            }
        }

        public ICommand AnnotationStartCmd
        {
            get
            {
                if (mAnnotationStartCmd == null)
                {
                    // The bool command parameter becomes the clear flag; both "more" popups are
                    // closed before annotation starts.
                    mAnnotationStartCmd = new GalaSoft.MvvmLight.CommandWpf.RelayCommand<bool>(
                        clear =>
                        {
                            CallToolBarModel.IsCallWinMorePopupOpen = false;
                            CallToolBarModel.IsToolBarUcMorePopupOpen = false;
                            AnnotationStart(clear);
                        }, false);
                }

                return mAnnotationStartCmd;
            }
        }
        #endregion

        #region 暂停桌面共享，恢复桌面共享

        private void SwitchToolBarLayout()
        {
            // Content-only sessions use the content-only share toolbar layout; every other view
            // model uses the call layout.
            if (this is ContentOnlyViewModel)
            {
                this.view.ContentSendWinSwitchContentOnlyLayout();
            }
            else
            {
                this.view.ContentSendWinSwitchCallLayout();
            }
        }

        /// <summary>
        /// 重置共享窗口暂停按钮、
        /// </summary>
        private void ResetContentSendwinToolBar()
        {
            // Restores the pause button text, then runs the full unpaused state switch below.
            CallToolBarModel.PauseBtnContent = Res.GetString("sharePause");

            this.isPauseShare = false;
            this.SwitchContentShareState(this.isPauseShare);
        }

        private void SwitchContentShareState(bool bPause)
        {
            // Stored here as well so direct callers keep isPauseShare consistent with the toolbar
            // they set.
            this.isPauseShare = bPause;

            SwitchToolBarLayout();

            // Paused shows the resume control, the pause tip title and the pause background;
            // unpaused shows the pause control, the user number as title and the resume
            // background.
            if (bPause)
            {
                CallToolBarModel.PauseBorderVisibility = Visibility.Collapsed;
                CallToolBarModel.ResumeBorderVisibility = Visibility.Visible;
                CallToolBarModel.ToolBarTitle = Res.GetString("sharePauseTip");
                CallToolBarModel.ShareWindowTipBg = Brush_pause;
            }
            else
            {
                CallToolBarModel.PauseBorderVisibility = Visibility.Visible;
                CallToolBarModel.ResumeBorderVisibility = Visibility.Collapsed;
                CallToolBarModel.ToolBarTitle = UserNumber;
                CallToolBarModel.ShareWindowTipBg = Brush_resume;
            }

            // The border colour of the send window is only changed when sharing the system screen,
            // and it uses this view model's ShareWindowTipBg.
            if (ContentService.GetService().CurrentShareCategory == (int)ShareCategory.eCategorySystemScreen)
            {
                this.view.SetContentSendwinBorderBrush(ShareWindowTipBg);
            }
        }
        #endregion

        #region 录制
        public ICommand StopRecordBtn_Click
        {
            get
            {
                return mStopRecordCommand ??
                       (mStopRecordCommand = new RelayCommand(Action_StopRecordBtn_Click, false));
            }
        }

        public void Action_StopRecordBtn_Click()
        {
            // The stop request is sent before any authority check, and the record menu is closed
            // either way.
            RecordingService.GetService().RequestStopRecording(this.RecordingUrl);
            this.CallToolBarModel.IsRecordMenuOpen = false;

            // If the user lacks recording authority or someone else controls recording, the
            // forbidden start button is shown after the stop.
            if (!CanRecording() || IsOtherOperateRecord)
            {
                Log.Info($"Action_StopRecordBtn_Click-- no record auth,IsOtherOperateRecord:{IsOtherOperateRecord},CanRecording:{CanRecording()}");
                this.CallToolBarModel.StartRecordForbiddenBtnVisible = Visibility.Visible;
            }
        }

        //会控录制，需要主持人/协作者权限
        protected bool CanRecording()
        {
            // Both authority and a known conference that allows recording are required; a null
            // mConfInfo makes this false.
            return this.HasRecoringAuthority && ((this.mConfInfo != null && !this.mConfInfo.recordIsDisabled));
        }

        public ICommand StartRecordBtn_Click
        {
            get
            {
                return mStartRecordCommand ??
                       (mStartRecordCommand = new RelayCommand(Action_StartRecordBtn_Click, false));
            }
        }

        public void Action_StartRecordBtn_Click()
        {
            // Without authority, or while another user controls recording, nothing is requested.
            if (!CanRecording() || IsOtherOperateRecord)
            {
                Log.Info($"Action_StartRecordBtn_Click-- no record auth,IsOtherOperateRecord:{IsOtherOperateRecord},CanRecording:{CanRecording()}");
                return;
            }

            // Recording is not started directly; storage is checked first and the answer goes to
            // OnRestChargeStorageResult.
            RecordingService.GetService().CheckRecordChargeStorage(this.RecordingUrl, this.OnRestChargeStorageResult);
        }

        protected virtual void OnRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
        }

        public ICommand PauseRecordBtn_Click
        {
            get
            {
                return mPauseRecordCommand ??
                       (mPauseRecordCommand = new RelayCommand(() => { Action_PauseRecordBtn_Click(); }, false));
            }
        }

        public void Action_PauseRecordBtn_Click()
        {
            // Sends the pause request for this call's recording URL and closes the record menu.
            RecordingService.GetService().RequestPauseRecording(this.RecordingUrl);
            this.CallToolBarModel.IsRecordMenuOpen = false;
        }

        public ICommand ResumeRecordBtn_Click
        {
            get
            {
                return mResumeRecordCommand ??
                       (mResumeRecordCommand = new RelayCommand(() => { Action_ResumeRecordBtn_Click(); }, false));
            }
        }

        public void Action_ResumeRecordBtn_Click()
        {
            // Sends the resume request for this call's recording URL and closes the record menu.
            RecordingService.GetService().RequestResumeRecoring(this.RecordingUrl);
            this.CallToolBarModel.IsRecordMenuOpen = false;
        }
        #endregion

        #region 音量
        /// <summary>
        /// 开
        /// </summary>
        public ICommand OpenVolumeBtn_Click
        {
            get
            {
                return mOpenVolumeCommand ??
                       (mOpenVolumeCommand = new RelayCommand(Action_openVolumeBtn_click, false));
            }
        }

        public void Action_openVolumeBtn_click()
        {
            // Restores the level saved by the close action from the shared MainViewModel and swaps
            // the two buttons.
            this.CallToolBarModel.VolumeValue = MainViewModel.GetInstance().VolumeValue;
            this.CallToolBarModel.CloseVolumeBtnVisible = Visibility.Visible;
            this.CallToolBarModel.OpenVolumeBtnVisible = Visibility.Collapsed;
            // A saved level of 0 leaves the speaker muted, but the volume is still set to 0 below.
            if (CallToolBarModel.VolumeValue != 0)
            {
                AudioService.GetService().SetSpeakerMute(false);
            }
            // The level is truncated to int, so 45.7 becomes 45.
            AudioService.GetService().SetSpeakerVolume((int)CallToolBarModel.VolumeValue);
        }

        public ICommand CloseVolumeBtn_Click
        {
            get
            {
                return mCloseVolumeCommand ??
                       (mCloseVolumeCommand = new RelayCommand(Action_CloseVolumeBtn_Click, false));
            }
        }

        public void Action_CloseVolumeBtn_Click()
        {
            this.CallToolBarModel.CloseVolumeBtnVisible = Visibility.Collapsed;
            this.CallToolBarModel.OpenVolumeBtnVisible = Visibility.Visible;

            // Order matters: the current level is saved to MainViewModel before being zeroed, so
            // the open action can restore it.
            AudioService.GetService().SetSpeakerMute(true);

            MainViewModel.GetInstance().VolumeValue = CallToolBarModel.VolumeValue;
            this.CallToolBarModel.VolumeValue = 0;
        }
        #endregion       

        #region 摄像头
        /// <summary>
        /// These camera, mic, hand-raise and speaker actions are hooks; the base class does nothing
        /// and subclasses override them.
        /// </summary>
        public virtual void Action_CloseCamera()
        {
        }

        public virtual void Action_OpenCamera()
        {
        }
        #endregion

        #region 麦克风

        public virtual void Action_UnMuteMic()
        {
        }

        public virtual void Action_MuteMic()
        {
        }
        #endregion

        #region 摄像头
        public virtual void Action_Camera()
        {
        }
        #endregion

        #region 举手发言
        public virtual void Action_HandsUpCmd()
        {
        }

        public virtual void Action_HandsDownCmd(bool needCallReset)
        {
        }
        #endregion

        #region 投屏数据
        public virtual void Action_EndSpeakerBtn_Click()
        {
        }
        #endregion

        protected virtual void InitWindowsHistory()
        {
            WindowPositionStatus win = new WindowPositionStatus();
            win.WindowShowMode = WindowMode.NormalWindow;
            // Mode 0 uses the data model's size; any other mode uses a fixed 854 by 566 size,
            // while the stored entry is always keyed as NormalWindow.
            win.Width = WindowShowMode == 0 ? BaseDataModel.WindowWidth : 854;
            win.Height = WindowShowMode == 0 ? BaseDataModel.WindowHeight : 566;
            win.Topmost = BaseDataModel.Topmost;
            win.WinState = WinState;
            WindowPositionStatusDict.Add(win.WindowShowMode, win);
        }

        public void OnDisplayConfNumChanged(bool displayConfNum)
        {
            BaseDataModel.DeviceNoVisibility = displayConfNum ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        #region 密码验证
        public virtual void OnValidatPassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info = null)
        {
            // target must not be null; its number fills both the local and remote number fields.
            Log.Info("onValidatPassword " + target.Number + "callurl: " + callUrl);
            this.mCallUrl = callUrl;

            this.UserNumber = target.Number;
            this.RemoteNumber = target.Number;
            this.Title = CheckSchemeTopic(target.DisplayName, this.UserNumber);
            this.DeviceType = target.Type;
            // State is changed last, after number, title and type are filled in for the password
            // prompt.
            this.State = CallSessionState.eCallRequirePassword;
        }

        protected string CheckSchemeTopic(string targetName, string displayNum)
        {
            // Priority: a non-empty topic when joined by link, then the two fixed numbers mapped
            // to resource strings, then the target name.
            if (!string.IsNullOrEmpty(AccountService.GetService().Topic) && CallService.GetService().CallSource == ParticipateMeetingEnum.LinkUrl)
            {
                this.UserDisplayName = AccountService.GetService().Topic;
            }
            else if (displayNum == "188188")
            {
                this.UserDisplayName = Res.GetString("188188Center");
            }
            else if (displayNum == "288288")
            {
                this.UserDisplayName = Res.GetString("288288Center");
            }
            else
            {
                this.UserDisplayName = targetName;
            }

            // A name that looks Base64-encoded is decoded; the result is both stored in
            // UserDisplayName and returned.
            if (FenmeVex.Util.StringHelper.IsBase64Encode(this.UserDisplayName))
            {
                this.UserDisplayName = FenmeVex.View.Utils.AppUtils.Base64ToString(this.UserDisplayName);
            }

            return this.UserDisplayName;
        }

        #endregion

        #region 等待室通知条 --start

        /// <summary>
        /// 关闭等待室通知
        /// </summary>
        public ICommand CloseWaitRoomNotifyWinCmd
        {
            get
            {
                if (null == this.mCloseWaitRoomNotifyWinCmd)
                {
                    this.mCloseWaitRoomNotifyWinCmd = new RelayCommand(() =>
                    {
                        // Closing sets IsDontShowWaitRoomPopWinAgain, which OnConfinfoChanged
                        // checks, so no further waiting-room popups appear in this call.
                        this.view.CloseWaitRoomPopWindow();
                        this.IsDontShowWaitRoomPopWinAgain = true;
                    }, false);
                }

                return this.mCloseWaitRoomNotifyWinCmd;
            }
        }
        #endregion

        protected void SetHoldHeaderImage(string avtUrl)
        {
            Log.Info($"onHoldMedia---->SetHoldHeaderImage,avtUrl:{avtUrl}");
            // An empty URL leaves the current hold image unchanged.
            if (!string.IsNullOrEmpty(avtUrl))
            {
                BitmapImage image;
                // The service returns an image at once and calls back with a file name once the
                // avatar is downloaded; the callback decodes that file on the UI dispatcher and
                // replaces the image.
                image = AvatarService.GetService().GetAvataImage(avtUrl, (url, fileName) =>
                {
                    // 回调中修改下载的头像后，图片也需要更改，否则不显示头像
                    System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        image = AvatarService.GetService().DecodeImage(fileName);
                        BaseDataModel.HoldStateIconImg = image;
                    }));

                });
                // The image returned at once is shown until the download callback replaces it.
                this.BaseDataModel.HoldStateIconImg = image;
            }
        }

        #region 处理异常流程

        private Action getNextAction()
        {
            Action func = null;
            try
            {
                // Locked on the same queue as AddAction so producers and this consumer can run on
                // different threads; actions come out first in, first out, and null means the
                // queue is empty.
                lock (cacheFun)
                {
                    if (cacheFun.Count > 0)
                    {
                        func = cacheFun.Dequeue();

                        return func;
                    }

                    return null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method returns null, as for an empty queue.
                Log.Info($"getNextAction:{ex}");
            }

            return null;
        }

        public void AddAction(Action action)
        {
            // Shares the lock with getNextAction so an enqueue never interleaves with a dequeue.
            lock (cacheFun)
            {
                cacheFun.Enqueue(action);
            }
        }
        #endregion

        #region  主持人 & 联席主持人
        protected void OnCoChairInfoChanged(bool isCoChair)
        {
            // The title is always the co-host label; the caption says whether the role was granted
            // or revoked, and the same notify window shows both.
            BaseDataModel.CommonTitle = $"{Res.GetString("CoHost")}";
            if (isCoChair)
            {
                BaseDataModel.CommonCaption = $"{Res.GetString("haveBeenSetCoHost")}";
            }
            else
            {
                BaseDataModel.CommonCaption = $"{Res.GetString("haveBeenRevokedCoHost")}";
            }
            view.OpenNotifyWindow(this);
        }
        #endregion

        public void UpdateEncryptTip()
        {
            // The service factory result is used without a null check here, unlike the annotation
            // path.
            var statisticsInfo = NemoServiceFactory.getNemoService().getStatisticsInfo();
            // The generic lock tip is used unless both the encryption type and the encryption name
            // are present.
            if (statisticsInfo?.encryptType != null && !string.IsNullOrEmpty(statisticsInfo.encrypt))
            {
                // Only the exact string "SM4" gets the name-specific tip, built as prefix plus
                // name plus suffix with its own icons; other names fall back to the generic tip.
                if (statisticsInfo.encrypt == "SM4")
                {
                    BaseDataModel.EncryptTip = Res.GetString("LockTipPrefix") + statisticsInfo.encrypt + Res.GetString("LockTipSuffix");
                    BaseDataModel.EncryptNormalImage = Res.GetBitmapImage("IcLockTipCallingSM4Normal");
                    BaseDataModel.EncryptHoverImage = Res.GetBitmapImage("IcLockTipCallingSM4Hover");
                }
                else
                {
                    BaseDataModel.EncryptTip = Res.GetString("lockTip");
                    BaseDataModel.EncryptNormalImage = Res.GetBitmapImage("IcLockTipCallingNormal");
                    BaseDataModel.EncryptHoverImage = Res.GetBitmapImage("IcLockTipCallingHover");
                }
            }
            else
            {
                BaseDataModel.EncryptTip = Res.GetString("lockTip");
                BaseDataModel.EncryptNormalImage = Res.GetBitmapImage("IcLockTipCallingNormal");
                BaseDataModel.EncryptHoverImage = Res.GetBitmapImage("IcLockTipCallingHover");
            }
        }
    }
}
