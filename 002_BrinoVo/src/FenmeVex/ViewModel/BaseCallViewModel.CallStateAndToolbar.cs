/*
 * Turns call-service events into view calls and state for the call window: call-state changes,
 * pages shown before joining, toolbar visibility, whiteboard and annotation sharing, and
 * in-meeting interactions such as sign-in, questionnaire and vote. Call-state updates pass through
 * OnCallStateUpdateEvent to the connected or disconnected handler. The connected path stores the
 * waiting-room state in IsOnholdState, and the interaction handlers later check it and drop events
 * while it is set. Interaction events arrive at OnConfInteract and OnConfInteractPublishResult,
 * which store the start signature and HostInteractionStatus. The code then moves between hint
 * dialogs, web windows built from GetInteractUrl, and one interaction state bar identified by
 * InteractStateBarTagName.
 */
using FenmeVex;
using FenmeVex.Model;
using FenmeVex.Model.Main.Account;
using FenmeVex.Model.Call;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.CallWindows;
using FenmeVex.Controls;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Call;
using FenmeVex.ViewModel.Data;
using VellaLix;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using WinXYSDK;
using static VellaLix.Module.RestAPI.ConfMgmtVoteSignature;
using Binding = System.Windows.Data.Binding;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T> : XyBaseWindowViewModel<T> where T : ICallView
    {
        #region Field Property

        /// <summary>
        /// Countdown text shown for a running vote. The setter raises the change notification on
        /// every assignment, even when the value is the same.
        /// </summary>
        public string VoteTimerData
        {
            get
            {
                return mVoteTimerData;
            }
            set
            {
                mVoteTimerData = value;
                RaisePropertyChanged(nameof(VoteTimerData));
            }
        }

        /// <summary>
        /// Where the current interaction stands, such as sign started or vote result shown. The
        /// interaction flows below read it to pick bar text and buttons. It is a plain
        /// auto-property, so setting it raises no change notification.
        /// </summary>
        public VoteQuizStatus HostInteractionStatus { get; set; }
        /// <summary>
        /// Set to true when the user opens the vote from the launch hint. Reset to false when a new
        /// interaction starts or the hint is just closed.
        /// </summary>
        public bool IsViewedConfInteract { get; private set; }
        #endregion


        #region call state change

        /// <summary>
        /// Runs when the call connects. It reads the waiting-room state, asks for the room config,
        /// and checks host rights for the meeting. It also starts a latest-version lookup for the
        /// desktop client.
        /// </summary>
        public virtual void OnCallStateConnected(CallStateEventArgs args)
        {
            // commonStr holds JSON parsed as ReminderConfig. A null call info, null JSON or
            // missing waitingRoomProps gives a null props object here.
            waitingRoomProp waitingProps = JsonUtil.toObject<ReminderConfig>(args?.CallInfo?.commonStr)?.waitingRoomProps;
            // A missing waiting state counts as 0, which is not on hold. Only the value 1 sets
            // IsOnholdState, and while it is set, vote and interaction events are dropped.
            int status = waitingProps?.waitingState ?? 0;
            IsOnholdState = status == 1;


            CallService.GetService().GetMeetingRoomConfig(args?.CallInfo?.vcNumber);

            // For a meeting joined from the schedule, the scheduled meeting id goes to
            // CheckIfHost. Any other join source passes an empty string.
            string scheduleMeetingId = string.Empty;
            if (CallService.GetService().CallSource == ParticipateMeetingEnum.ScheduleMeeting)//从日程进入传moduleId，再次调用CheckIfHost
            {
                scheduleMeetingId = CallService.GetService().ScheduledMeetingId;
            }
            CallService.GetService().CheckIfHost(AccountService.GetService().UserProfile?.id.ToString(), args?.CallInfo?.vcNumber, scheduleMeetingId);

            UpgradeService.GetService().RestGetLatestVersion("desktop_pc");

        }


        /// <summary>
        /// Routes call-state updates. INIT and TERMINATED both lead to the disconnect path. CALLING
        /// and PROCEEDING are ignored here. CONNECTED runs OnCallStateConnected, and any other
        /// state is only logged. An update with no call info is ignored.
        /// </summary>
        private void OnCallStateUpdateEvent(CallStateEventArgs args)
        {
            if (args?.CallInfo == null)
                return;

            switch (args.CallInfo.callState)
            {
                case CallStateManaged.CALL_STATE_INIT:
                case CallStateManaged.CALL_STATE_TERMINATED:
                    {
                        OnCallStateDisconnected(args);
                    }
                    break;
                case CallStateManaged.CALL_STATE_CALLING:
                case CallStateManaged.CALL_STATE_PROCEEDING:
                    break;
                case CallStateManaged.CALL_STATE_CONNECTED:
                    {
                        OnCallStateConnected(args);
                    }
                    break;
                default:
                    Log.Warn($"OnCallStateUpdateEvent, receive invalid call state:{args.CallInfo.callState}");
                    break;
            }
        }

        public void HandleCalleeUrlInfo(CallUrlInfoResponse calleeInfo)
        {
            urlInfo = calleeInfo;
        }

        /// <summary>
        /// Handles the result of the callee password page. State is set to eCallRequirePassword
        /// first, so every failure case stays on the password step. Each failure shows a centered
        /// toast for 3000 ms. Only CountExceedLimit also closes the call window. Any state not
        /// listed, which includes success, goes to OnPasswordSuccess, and that overwrites State
        /// with a calling state.
        /// </summary>
        public void HandleCalleePwdValidateResult(PasswordValidateState state, string password)
        {
            State = CallSessionState.eCallRequirePassword;

            if (state == PasswordValidateState.PasswordEmpty)
            {
                view.ShowToast(Res.GetString("TwoStepVerifyInputPasswordHint"), ToastLocation.Center, 3000);
            }
            else if (state == PasswordValidateState.NumberEmpty)
            {
                view.ShowToast(Res.GetString("CallNumEmpty"), ToastLocation.Center, 3000);
            }
            else if (state == PasswordValidateState.Failure)
            {
                view.ShowToast(Res.GetString("PwdNotRight"), ToastLocation.Center, 3000);
            }
            else if (state == PasswordValidateState.CountExceedLimit)
            {
                view.ShowToast(Res.GetString("PwdErrorTimesOutLimit"), ToastLocation.Center, 3000);
                view.CloseCallWindow();
            }
            else
            {
                OnPasswordSuccess(password);
            }
        }

        /// <summary>
        /// Shows the toolbar, then chooses the audio-only calling state when in-call video is muted
        /// and the normal calling state otherwise.
        /// </summary>
        protected virtual void OnPasswordSuccess(string password)
        {
            ShowToolBar();
            if (CallService.GetService().InCallVideoMute)
            {
                State = CallSessionState.eAudioCalling;
            }
            else
            {
                State = CallSessionState.eCalling;
            }
        }

        /// <summary>
        /// Makes the call toolbar visible. The reminder bar is shown only if the user subscribed to
        /// reminders. The waiting-room popup is moved for a visible toolbar.
        /// </summary>
        public virtual void ShowToolBar()
        {
            Log.Info($"--ShowToolBar-- CallToolBarBorder visibility:{this.CallToolBarModel.CallToolBarVisibility}");
            this.CallToolBarModel.CallToolBarVisibility = Visibility.Visible;

            if (AppUIState.getIntance().issubscribeReminder)
            {
                view.ShowReminderBar();
            }

            view.UpdateWaitRoomPopWindowLocation(false);
        }

        /// <summary>
        /// Hides the toolbar unless the config keeps it shown during calls, in which case nothing
        /// below runs. Hidden keeps the toolbar's layout space, unlike Collapsed. The reminder bar
        /// is hidden too, the chat window state is adjusted, and the waiting-room popup is moved
        /// with the opposite flag to ShowToolBar.
        /// </summary>
        public void HideToolBar()
        {
            Log.Info($"--HideToolBar-- EnableShowToolbarIncall{ConfigService.GetService().EnableShowToolbarIncall};CallToolBarBorder visibility:{this.CallToolBarModel.CallToolBarVisibility}");
            if (ConfigService.GetService().EnableShowToolbarIncall)
            {
                return;
            }

            this.CallToolBarModel.CallToolBarVisibility = Visibility.Hidden;

            view.HideReminderBar();

            view.HandleMeetChatMsgWinState();

            view.UpdateWaitRoomPopWindowLocation(true);
        }

        public void ReminderUpdatePosition()
        {
            view.UpdateReminderPosition();
        }
        #endregion

        #region berfore join call
        /// <summary>
        /// Called when the outgoing call is cancelled. A Drop result marks the session
        /// disconnected, and any other result returns it to idle. The call window is closed either
        /// way.
        /// </summary>
        public void HandleCancelOutCall(OutCallResult result)
        {
            State = result == OutCallResult.Drop ? CallSessionState.eCallDisconnected : CallSessionState.eCallIdle;
            view.CloseCallWindow();
        }
        public void OnIncomingCallPageShow(IncomingCallPage page)
        {

            IncomingCallViewModel viewModel = (IncomingCallViewModel)page.DataContext;
            
        }

        /// <summary>
        /// Fills the outgoing-call page with the remote party's name and avatar, starts its loading
        /// animation, and listens for cancel so HandleCancelOutCall can end the call. A null page
        /// is logged and skipped.
        /// </summary>
        public void OnOutCallPageShow(OutCallPage page)
        {
            if (page == null)
            {
                Log.Error("OutCallPage page is Null");
                return;
            }

            OutCallViewModel viewModel = (OutCallViewModel)page.DataContext;
            viewModel.CalleeName = RemoteDisplayName;
            viewModel.CalleeHeaderUrl = RemoteAvatarUrl;
            viewModel.CalleeHeaderImage = RemoteHeaderImage;
            viewModel.LoadAnimationVisibility = Visibility.Visible;
            viewModel.PlayLoadingAnimation = true;

            viewModel.CancelCallEvent += HandleCancelOutCall;
        }

        /// <summary>
        /// Wires the password page to HandleCalleePwdValidateResult. Removing the handler before
        /// adding it means showing the page again does not attach it twice. Unloaded removes it
        /// when the page leaves the visual tree.
        /// </summary>
        public void OnCalleePwdValidatePageShow(CalleePwdValidatePage page)
        {
            CalleePwdValidateViewMode pageVm = (CalleePwdValidateViewMode)page.DataContext;

            pageVm.CalleeNumber = RemoteNumber;
            pageVm.ValidateStateEvent -= HandleCalleePwdValidateResult;
            pageVm.ValidateStateEvent += HandleCalleePwdValidateResult;
            page.Unloaded += (object sender, RoutedEventArgs args) =>
            {
                pageVm.ValidateStateEvent -= HandleCalleePwdValidateResult;
            };
        }
        #endregion


        #region base action
        public void CopyMeetingNumber()
        {

        }

        public void CopyMeetingUrl()
        {

        }

        public void OpenSimpleStatisticsWindow()
        {

        }

        public void OpenDetailStatisticsWindow()
        {

        }

        public void OpenShareContentWindow(Window window)
        {
        }

        /// <summary>
        /// Decides whether leaving should show the end-meeting window. MeetingPeopleNumber is
        /// parsed into a nullable int. If the model or its count is null, num is null and each
        /// lifted comparison below is false, so the result is false. Examples: owner with num 1
        /// gives false; owner or host who is not co-chair with num 3 gives true. Otherwise the
        /// result is true only when num is above 1 and the active call's remote URI or meeting
        /// number contains the user's own cloud meeting number.
        /// </summary>
        protected bool IsNeedShowEndMeetingWindow()
        {
            var num = CallToolBarModel?.MeetingPeopleNumber?.ToInt(0);
            if (CallService.GetService().IsMeetingOwner && num <= 1)
                return false;
            if (CallService.GetService().IsMeetingOwnerOrHost && !CallService.GetService().IsCoChair && num > 1)
                return true;
            if (CallService.GetService().ActiveCallSession != null && num > 1 && !string.IsNullOrEmpty(AccountService.GetService().MyCloudMeetingNumber)
                && ((CallService.GetService().ActiveCallSession.mCallInfoManaged?.remoteURI?.Contains(AccountService.GetService().MyCloudMeetingNumber) ?? false)
                || (CallService.GetService().ActiveCallSession?.mCallInfoManaged?.vcNumber?.Contains(AccountService.GetService().MyCloudMeetingNumber) ?? false)))
                return true;

            return false;
        }

        #endregion

        #region set name
        public void SetNameAboutContentWindow()
        {

        }

        #endregion

        #region whiteboard

        private void OnWhiteBoardStateChanged(WhiteboardStateInfoManaged info)
        {

        }


        /// <summary>
        /// Cleans up after the whiteboard closes. The share button comes back and the whiteboard
        /// window closes. The content send window is closed only when no app, screen, media URL,
        /// region, local media or camera share is still running, so an ongoing share keeps its
        /// window.
        /// </summary>
        private void DrawingWhiteBoardOnClosed(EventArgs e)
        {
            UpdateShareButtonState(false);
            view.CloseWhiteboardWindow();
            var dstype = ContentService.GetService().UIDualStreamType;

            if(dstype != UIDualStreamSharingType.App 
               && dstype != UIDualStreamSharingType.Screen 
               && dstype != UIDualStreamSharingType.MediaUrl 
               && dstype != UIDualStreamSharingType.RegionScreen
               && dstype != UIDualStreamSharingType.MediaLocal
               && ContentService.GetService().UIDualStreamType != UIDualStreamSharingType.Camera)
            {
                CloseContentSendWindow();
            }
        }
        /// <summary>
        /// Closes the content send window, restores the main window after sharing, resets the share
        /// category to -1, and shows the toolbar again.
        /// </summary>
        private void CloseContentSendWindow()
        {
            view.CloseContentSendWindow();
            view.NormalWindowAfterExitShare();
            currentShareCategory = -1;
            ShowToolBar();
        }

        /// <summary>
        /// The content-only share button is shown only while no share is running.
        /// </summary>
        private void UpdateShareButtonState(bool isShareStarted)
        {
            CallToolBarModel.ContentOnlyShareBtnVisible = (isShareStarted ? Visibility.Collapsed : Visibility.Visible);



        }

        private void DrawingWhiteBoardOnLineRecved(DrawingBoardLineRecvedEventArgs e)
        {

        }

        private void DrawingWhiteBoardOnLineDrawed(DrawingBoardLineDrawedEventArgs e)
        {
            view.OnWhiteboardLineDrawed(e.data);
        }

        private void DrawingWhiteBoardOnAllLinesCleared(EventArgs e)
        {
            view.OnWhiteboardAllLinesCleared();
        }
        /// <summary>
        /// Category 1 is set before OpenContentSendWindow because that method reads
        /// CurrentShareCategory to set up the window. The whiteboard opens at the size the event
        /// gives, with the business and owner names.
        /// </summary>
        protected virtual void DrawingWhiteBoardOnOpened(DrawingBoardOpenedEventArgs e)
        {
            ContentService.GetService().CurrentShareCategory = 1;
            OpenContentSendWindow();
            view.OpenWhiteboardWindow(e.width, e.height, BaseDataModel.BusinessName, BaseDataModel.WhiteBoardownerName);
        }

        /// <summary>
        /// Opens the send window for the current share category with the toolbar model, then resets
        /// that window's toolbar.
        /// </summary>
        protected virtual void OpenContentSendWindow()
        {
            view.OpenContentSendWindow(ContentService.GetService().CurrentShareCategory, CallToolBarModel);
            ResetContentSendwinToolBar();
        }


        private void DrawingWhiteBoardOnServerConnChanged(WsStatusEventArgs e)
        {

        }


        #endregion

        #region Annotation

        private void DrawingAnnotationOnLineRecved(DrawingBoardLineRecvedEventArgs e)
        {
            view.OnAnnotationNotifyLineRecved(e.data);
        }

        private void DrawingAnnotationOnLineDrawed(DrawingBoardLineDrawedEventArgs e)
        {
            view.OnAnnotationLineDrawed(e.data);
        }

        private void DrawingAnnotationOnAllLinesCleared(EventArgs e)
        {
            view.OnAnnotationAllLinesCleared();
        }

        private void DrawingAnnotationOnClosed(EventArgs e)
        {
            view.CloseAnnotationWindow();
        }

        /// <summary>
        /// The annotation window gets the event's size and a flag telling it whether the content
        /// send window is visible right now.
        /// </summary>
        protected virtual void DrawingAnnotationOnOpened(DrawingBoardOpenedEventArgs e)
        {
            view.OpenAnnotationWindow(e.width, e.height, view.GetContentSendWindowVisibility() == Visibility.Visible);
        }

        private void DrawingAnnotationOnServerConnChanged(WsStatusEventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// Reacts to capture-state changes of a shared app window. The toolbar and view updates run
        /// on the UI thread. Stopping capture when the window is closed runs on the calling thread,
        /// outside that delegate.
        /// </summary>
        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            Log.Warn("OnAppWindowCaptureState: isClosed=" + isClosed + ",isOccluded=" + isOccluded + ",isPaused=" + isPaused);

            App.RunOnUIThread(delegate
            {
                // While occluded, only share category 4 changes the toolbar. It shows the occluded
                // title, switches the tip background brush, and activates the toolbar. When not
                // occluded, the title goes back to UserNumber and the brush is restored for any
                // category. Share state then follows isPaused.
                if (isOccluded)
                {
                    if (4 == ContentService.GetService().CurrentShareCategory)
                    {
                        CallToolBarModel.ToolBarTitle = Res.GetString("shareAppOccluded");
                        CallToolBarModel.ShareWindowTipBg = Res.ToBrush("#e6a845");
                        IsActiveUCToolBar = true;
                    }
                }
                else
                {
                    CallToolBarModel.ToolBarTitle = UserNumber;
                    CallToolBarModel.ShareWindowTipBg = Res.ToBrush("#2394dc");
                    SwitchContentShareState(isPaused);
                }
                
                if (4 == ContentService.GetService().CurrentShareCategory)
                {
                    view.CloseAnnotationWindowToolBar();
                }
            });
            // A closed window stops screen capture and sets the active call's dual stream to IDLE.
            if (isClosed)
            {
                ContentService.GetService().StopScreenCapture();
                ContentService.GetService().StopDualStream(CallService.GetService().ActiveCallSession.mCallIndex, DualStreamTypeManaged.DUAL_STREAM_TYPE_IDLE);
            }
        }

        #region conference window

        /// <summary>
        /// Ends the interaction. It clears the published answer, marks the interaction ended, and
        /// removes the state bar and all interaction windows.
        /// </summary>
        private void OnConfInteractCloseResult(bool flag)
        {
            publishAnswer = null;
            HostInteractionStatus = VoteQuizStatus.InteractEnd;
            view.RemoveInteractStateBar(InteractStateBarTagName);
            view.CloseAllConfInteractWindow();
        }

        /// <summary>
        /// Handles the host publishing results. Null input or the on-hold state is ignored. Vote
        /// and quiz results set the matching status and open their publish flow. Sign and
        /// questionnaire results do nothing here.
        /// </summary>
        private void OnConfInteractPublishResult(ConfMgmtAnswerPublish publish)
        {
            if (publish == null)
                return;
            if (IsOnholdState)
            {
                Log.Info($"OnConfInteractPublishResult,IsOnholdState:{IsOnholdState}");
                return;
            }
            switch ((VoteType)publish.voteType)
            {
                case VoteType.Vote:
                    {
                        HostInteractionStatus = VoteQuizStatus.PublishVoteResult;
                        PublishVote(publish);
                    }
                    break;
                case VoteType.Quiz:
                    {
                        HostInteractionStatus = VoteQuizStatus.PublishQuizResult;
                        PublishQuiz(publish);
                    }
                    break;
                case VoteType.Sign:
                case VoteType.Questionnaire:
                default:
                    break;
            }
        }
        /// <summary>
        /// Entry point for interaction start and stop events. Events that are null, belong to
        /// another conference, or arrive while on hold are dropped.
        /// </summary>
        private void OnConfInteract(ConfMgmtVoteSignature signature)
        {
            if (signature == null)
            {
                Log.Warn("signature is Null!");
                return;
            }

            if (!CallService.GetService().IsCurrentConference(signature.conferenceNo))
            {
                Log.Warn("receive not current conference vote result publish!");
                return;
            }

            if (IsOnholdState)
            {
                Log.Info($"IsOnholdState:{IsOnholdState}");
                return;
            }

            Log.Info("OnConfInteract : " + JsonUtil.toJson(signature));
            // A stop event is stored separately, so mStartSignature still holds the start data
            // that the URL builders read. A start event first clears windows, submit flags and the
            // bar from any earlier interaction.
            if (signature.stop)
            {
                mStopSignature = signature;
            }
            else
            {
                view.CloseAllConfInteractWindow();
                view.ResetSubmitAnswerFlag();
                view.RemoveInteractStateBar(InteractStateBarTagName);
                IsViewedConfInteract = false;
                mStartSignature = signature;
            }

            switch ((VoteType)signature.voteType)
            {
                case VoteType.Sign:
                    HandleSignInteract(signature);
                    break;
                case VoteType.Questionnaire:
                    HandleQuestionnaireInteract(signature);
                    break;
                case VoteType.Quiz:
                    HandleQuizInteract(signature);
                    break;
                case VoteType.Vote:
                    HandleVoteInteract(signature);
                    break;
                default:
                    Log.Warn($"receive a not support type:{signature.voteType}");
                    break;
            }
        }

        /// <summary>
        /// Sign-in flow. Stop removes the bar, shows the stopped window and sets SignStopped. Start
        /// sets SignStarted and opens the launch window.
        /// </summary>
        private void HandleSignInteract(ConfMgmtVoteSignature sign)
        {
            //签到里点击提交后有一个选项前和选项后弹框，若提前关闭，就会出现提交成功后依然弹出选项前弹框的问题，所以在这里关掉。与通用修改一下。
            view.CloseSignWindow(); 
            if (sign.stop)
            {
                view.RemoveInteractStateBar(InteractStateBarTagName);
                view.ShowStopSignWindow(sign);
                HostInteractionStatus = VoteQuizStatus.SignStopped;
            }
            else
            {
                HostInteractionStatus = VoteQuizStatus.SignStarted;
                ShowLaunchSignWindow();
            }
        }

        /// <summary>
        /// The bar is hidden rather than removed, so it can reappear. When the launch window closes
        /// it calls ShowSignInteractBar, and its state callback writes back into
        /// HostInteractionStatus.
        /// </summary>
        private void ShowLaunchSignWindow()
        {
            view.HideInteractStateBar(InteractStateBarTagName);
            view.ShowLaunchSignWindow(mStartSignature, null, ShowSignInteractBar, (state) => { HostInteractionStatus = state; });
        }

        /// <summary>
        /// Shows the sign-in bar unless sign-in was stopped. After SdkSign it shows a success
        /// message with no button. In every other state it shows a signing message with a button
        /// that reopens the launch window.
        /// </summary>
        protected void ShowSignInteractBar()
        {
            if (HostInteractionStatus == VoteQuizStatus.SignStopped)
                return;
            string signStateMessage = string.Empty;
            string signBtnText = string.Empty;
            bool showSignBtn = false;
            if (HostInteractionStatus == VoteQuizStatus.SdkSign)
            {
                signStateMessage = Res.GetString("signsuccess");
            }
            else
            {
                signStateMessage = Res.GetString("signing");
                signBtnText = Res.GetString("voting");
                showSignBtn = true;
            }

            view.ShowInteractStateBar(InteractStateBarTagName, signStateMessage, showSignBtn, signBtnText, delegate (object s, RoutedEventArgs e)
            {
                ShowLaunchSignWindow();
            }, Visibility.Collapsed, null, "", TextWrapping.NoWrap, false);
        }

        private Action<ConfMgmtInteractResult> ActionAfterSign(ConfMgmtVoteSignature sign)
        {
            return (result =>
            {
            });
        }

        /// <summary>
        /// Questionnaire flow. Stop closes the evaluation window, removes the bar, and shows the
        /// hint dialog with no callback. Start shows the hint dialog. From there, closing it shows
        /// the bar, the countdown ending closes the evaluation window, and joining opens the
        /// questionnaire window.
        /// </summary>
        private void HandleQuestionnaireInteract(ConfMgmtVoteSignature questionnaire)
        {
            if (questionnaire.stop)
            {
                HostInteractionStatus = VoteQuizStatus.QuestionnaireStopped;
                view.CloseCurseEvaluateWindow();
                view.RemoveInteractStateBar(InteractStateBarTagName);
                view.ShowCourseEvaluateHintDialog(questionnaire, null);
            }
            else
            {
                HostInteractionStatus = VoteQuizStatus.QuestionnaireStarted;
                view.ShowCourseEvaluateHintDialog(questionnaire, (result) =>
                {
                    if (result == ConfMgmtInteractResult.CloseHintDialog)
                    {
                        ShowQuestionnaireInteractBar();
                    }
                    else
                    {
                        if (result == ConfMgmtInteractResult.TimeCountDown)
                        {
                            view.CloseCurseEvaluateWindow();
                        }
                        if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
                        {
                            ShowQuestionnaireWindow();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Builds the questionnaire bar from the status. Started or not submitted shows the hint
        /// with a button that hides the bar and opens the window. Submitted appends the evaluated
        /// text and has no button. Any other status shows an empty message with no button or
        /// handler.
        /// </summary>
        private void ShowQuestionnaireInteractBar()
        {
            string message = "";
            string btnText = "";
            bool showEvaluateBtn = false;
            RoutedEventHandler measureClickFunc = null;//评分

            switch (HostInteractionStatus)
            {
                case VoteQuizStatus.QuestionnaireStarted:
                case VoteQuizStatus.QuestionnaireNotSubmit:
                    message = $"{Res.GetString("courseEvaluateHint")}";
                    btnText = Res.GetString("viewquiz");
                    measureClickFunc = (s, e) =>
                    {
                        view.HideInteractStateBar(InteractStateBarTagName);
                        ShowQuestionnaireWindow();
                    };
                    showEvaluateBtn = true;
                    break;
                case VoteQuizStatus.QuestionnaireSubmited:
                    message = $"{Res.GetString("courseEvaluateHint") + Res.GetString("evaluated")}";
                    break;
            }
            view.ShowInteractStateBar(InteractStateBarTagName, message, showEvaluateBtn, btnText, measureClickFunc, Visibility.Collapsed, null, "", TextWrapping.NoWrap, false);
        }

        /// <summary>
        /// The URL comes from the stored start signature. If no signature is stored, the web URL is
        /// null and GetInteractUrl returns an empty string. Closing or hiding the page brings back
        /// the bar, and the state callback updates HostInteractionStatus.
        /// </summary>
        private void ShowQuestionnaireWindow()
        {
            string interactUrl = GetInteractUrl(mStartSignature?.newWebViewUrl, mStartSignature?.questionnaireId);
            view.ShowCourseEvaluateWindow(interactUrl, (interactResult) =>
            {
                if (interactResult == ConfMgmtInteractResult.ClosePartakePage
                    || interactResult == ConfMgmtInteractResult.HidePartakePage)
                {
                    ShowQuestionnaireInteractBar();
                }
            }, (interactState) =>
            {
                HostInteractionStatus = interactState;
            });
        }

        public static string GetInteractUrl(string webViewUrl, string id, VoteType voteType = VoteType.Quiz, long time = 0)
        {
            if (string.IsNullOrEmpty(webViewUrl))
            {
                return string.Empty;
            }
            string webSerUrl = ConfigService.GetService().ServerConfig.webServerUrl?.Replace("https://", "").Replace("http://", "");
            string interactUrl = $"{webViewUrl}?questionnaireId={id}&h={webSerUrl}&uid={AccountService.GetService().UserProfile?.id}"
                + $"&sk={CallService.GetService().SecurityKey}&deviceId={AccountService.GetService().LoginResponse?.userProfile.id}"
                + $"&deviceType=5&locale={AppUtils.sH5Locale}&version={VersionUtil.GetAppBigVersion()}";
           
            if (voteType == VoteType.Vote)
            {
                interactUrl += $"&localEndtime={time}";
            }

            return interactUrl;
        }

        /// <summary>
        /// Vote flow. Stop closes the vote window, removes the bar, sets VoteStopped, and shows the
        /// stop hint with the end time.
        /// </summary>
        private void HandleVoteInteract(ConfMgmtVoteSignature vote)
        {
            if (vote.stop)
            {
                view.CloseVoteWindow();
                view.RemoveInteractStateBar(InteractStateBarTagName);
                HostInteractionStatus = VoteQuizStatus.VoteStopped;
                view.ShowStopVoteHintDialog(vote.endUtcTime);
            }
            else
            {
                HostInteractionStatus = VoteQuizStatus.VoteStarted;
                // The end time stays -1 when there is no duration. Otherwise duration is
                // multiplied by 1000 and added to the current timestamp, so duration 60 adds
                // 60000. The value goes into the vote URL as localEndtime.
                mVoteEndTime = -1;
                if (vote.duration > 0)
                {
                    mVoteEndTime = (vote.duration * 1) * 1000 + DateTimeUtil.CurrentTimeStamp();
                }
                // The hint is told whether a countdown applies and for how long. Closing it shows
                // the voting bar, and joining opens the vote window with the viewed flag set.
                view.ShowLaunchVoteHintDialog(vote.duration > 0, (int)vote.duration, (hintResult) =>
                {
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
                });
            }
        }

        /// <summary>
        /// The bar's button handler is ShowVoteWindow itself, which matches the RoutedEventHandler
        /// signature.
        /// </summary>
        private void ShowVotingInteractBar()
        {
            string message = Res.GetString("VoteRunning");
            string btnText = Res.GetString("CommonTextView");
            view.ShowInteractStateBar(InteractStateBarTagName, message, true, btnText, ShowVoteWindow, Visibility.Collapsed, null, "", TextWrapping.NoWrap, false);
        }

        /// <summary>
        /// Sets VoteNotSubmit, hides the bar, and opens the vote page with the stored end time.
        /// Hiding the page brings the voting bar back.
        /// </summary>
        private void ShowVoteWindow(object sender, RoutedEventArgs e)
        {
            HostInteractionStatus = VoteQuizStatus.VoteNotSubmit;
            view.HideInteractStateBar(InteractStateBarTagName);

            string interactUrl = GetInteractUrl(mStartSignature.newWebViewUrl, mStartSignature.questionnaireId, VoteType.Vote, mVoteEndTime);

            view.ShowVoteWindow(interactUrl, (voteResult) =>
            {
                if (voteResult == ConfMgmtInteractResult.HidePartakePage)
                {
                    ShowVotingInteractBar();
                }
            });
        }

        /// <summary>
        /// Stores the published answer and shows the result hint. Joining opens the result window,
        /// and closing shows the result bar.
        /// </summary>
        private void PublishVote(ConfMgmtAnswerPublish publish)
        {
            publishAnswer = publish;
            this.HostInteractionStatus = VoteQuizStatus.PublishVoteResult;
            view.ShowVotePublishResultHintWindow((result) =>
            {
                if (result == ConfMgmtInteractResult.ClickHintDialogPartake)
                {
                    OpenVoteResultWindow(publish);
                }
                else if (result == ConfMgmtInteractResult.CloseHintDialog)
                {
                    ShowVoteResultInteractBar(publish);
                }
            });
        }

        /// <summary>
        /// The result URL uses the default Quiz type, so no localEndtime is added. Hiding the page
        /// brings back the result bar, whose button reopens this window.
        /// </summary>
        private void OpenVoteResultWindow(ConfMgmtAnswerPublish publish)
        {
            HostInteractionStatus = VoteQuizStatus.ViewVoteResult;
            view.HideInteractStateBar(InteractStateBarTagName);
            string interactUrl = GetInteractUrl(publish.newWebViewUrl, publish.questionnaireId);
            view.ShowVoteWindow(interactUrl, (voteResult) =>
            {
                if (voteResult == ConfMgmtInteractResult.HidePartakePage)
                {
                    ShowVoteResultInteractBar(publish);
                }
            });
        }

        /// <summary>
        /// Shows the result-showing bar. Its button reopens the result window for the same publish
        /// data.
        /// </summary>
        private void ShowVoteResultInteractBar(ConfMgmtAnswerPublish publish)
        {
            string message = Res.GetString("VoteResultShowing");
            string btnText = Res.GetString("CommonTextView");
            view.ShowInteractStateBar(InteractStateBarTagName, message, true, btnText, (s, e) =>
            {
                OpenVoteResultWindow(publish);
            }, Visibility.Collapsed, null, "", TextWrapping.NoWrap, false);
        }

        #endregion
    }
}
