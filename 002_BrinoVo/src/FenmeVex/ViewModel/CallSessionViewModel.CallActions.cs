/*
 * Handles the in-call window's toolbar commands (mic mute and unmute, hands up and down, end
 * speaking, drop, reject and answer), the window lifecycle events, and the AI face-info overlays.
 * Each command property creates its RelayCommand on first read and caches it in a field, so
 * bindings get the same instance. The Action_ methods flip CallToolBarModel visibility flags, push
 * the new state into the CallService and AudioService singletons, and send the matching REST
 * request through the nemo service. UpdateAiUserInfo works out the AI layout mode from
 * mCurrentStreamInfo, the forced-layout count mMaxELemNum and the gallery state. It then rebuilds
 * or keeps mCurShowAiDisplayPopList, and switches local face detection only when the wanted value
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Web.Script.Serialization;
using System.Reactive.Linq;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;

using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.ViewModel.Data;
using FenmeVex.View.Utils;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex;
using VellaLix.Service.Types;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Module.RestAPI;
using FenmeVex.Service.Data;
using UICommons.Base;
using Microsoft.WindowsAPICodePack.Shell;
using WinXYSDK;

namespace FenmeVex.ViewModel
{
    public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
    {
        #region  Callsession

        #region command

        /// <summary>
        /// Shows only the mute button, hiding hands-up, hands-down and end-speaker. It records the
        /// unmuted state in CallService before redrawing the layout. The toolbar changes even when
        /// there is no active session; only the audio engine call and the translator refresh depend
        /// on one.
        /// </summary>
        public override void Action_UnMuteMic()
        {
            CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsUpBtnVisible = Visibility.Collapsed;
            CallToolBarModel.UnMuteVisible = Visibility.Collapsed;
            CallToolBarModel.MuteMicVisible = Visibility.Visible;
            CallService.GetService().InCallMicMute = false;
            // The camera layout is redrawn only when mMaxELemNum is 0 or negative and the call is
            // connected, so a forced layout with one or more elements is left untouched.
            if (mMaxELemNum < 1 && CallService.GetService().IsCallConnected)
            {
                DrawCameraVideoLayout(true);
            }
            log.Info("unMuteMicExecute  ");

            if (CallService.GetService().ActiveCallSession != null)
            {
                AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, false);
                // The translator path is taken when the translator button is enabled; otherwise
                // the participant translation settings are reapplied for the new mic state.
                if (CallToolBarModel.IsTranslatorBtnEnable)
                {
                    HandleTranslatorSettings();
                }
                else
                {
                    HandleParticipantTransSettings();
                }
            }
            // The mini call window is told about the mic change last, after both the toolbar and
            // the engine are updated.
            view.MiniCallWindowMicStateChanged();
        }

        /// <summary>
        /// The ?? assignment builds the command on first access and returns the cached field
        /// afterwards.
        /// </summary>
        public ICommand MuteMic
        {
            get
            {
                return muteMic ?? (muteMic = new RelayCommand(Action_MuteMic));
            }
        }

        /// <summary>
        /// Mirrors Action_UnMuteMic: it shows the unmute button, stores InCallMicMute = true and
        /// redraws under the same mMaxELemNum/connected condition. When a session exists, the
        /// engine is muted first and muted again inside the translator block further down.
        /// </summary>
        public override void Action_MuteMic()
        {
            log.Info("muteMicExecute,");
            if (CallService.GetService().ActiveCallSession != null)
            {
                AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, true);
            }
            CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsUpBtnVisible = Visibility.Collapsed;
            CallToolBarModel.MuteMicVisible = Visibility.Collapsed;
            CallToolBarModel.UnMuteVisible = Visibility.Visible;
            CallService.GetService().InCallMicMute = true;
            if (mMaxELemNum < 1 && CallService.GetService().IsCallConnected)
            {
                DrawCameraVideoLayout(true);
            }

            if (CallService.GetService().ActiveCallSession != null)
            {
                AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, true);
                if (CallToolBarModel.IsTranslatorBtnEnable)
                {
                    HandleTranslatorSettings();
                }
                else
                {
                    HandleParticipantTransSettings();
                }
            }
            view.MiniCallWindowMicStateChanged();
        }

        public ICommand HandsUpCmd
        {
            get
            {
                return handsUpCmd ?? (handsUpCmd = new RelayCommand(Action_HandsUpCmd));
            }
        }

        /// <summary>
        /// Swaps the hands-up button for hands-down and shows a three-second toast at the top. If
        /// the nemo service is null, no request is sent; if there is no active session, the meeting
        /// id passed is null.
        /// </summary>
        public override void Action_HandsUpCmd()
        {
            CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsDownBtnVisible = Visibility.Visible;
            CallToolBarModel.HandsUpBtnVisible = Visibility.Collapsed;
            view.ShowToast(Res.GetString("handsUpRequest"), ToastLocation.Top, 3000);

            VellaLix.Service.NemoServiceFactory.getNemoService()?.restHandsup(CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
        }

        public ICommand HandsDownCmd
        {
            get
            {
                return handsDownCmd ?? (handsDownCmd = new RelayCommand<bool>(Action_HandsDownCmd));
            }
        }

        /// <summary>
        /// Acts only when the conference operation is neither "mute" nor "forcemute"
        /// (case-sensitive Equals), or when muteIsDisabled is set. For example, operation
        /// "forcemute" with muteIsDisabled false does nothing, while operation "mute" with
        /// muteIsDisabled true still runs.
        /// </summary>
        public override void Action_HandsDownCmd(bool needCallRest = true)
        {
            if (!(mConfInfo.operation != null && (mConfInfo.operation.Equals("mute") || mConfInfo.operation.Equals("forcemute")))
                || mConfInfo.muteIsDisabled)
            {
                CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
                CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
                // The hands-up button comes back only when muteIsDisabled is true; otherwise all
                // three speaker buttons stay hidden.
                CallToolBarModel.HandsUpBtnVisible = mConfInfo.muteIsDisabled ? Visibility.Visible : Visibility.Collapsed;
                // Callers pass needCallRest = false to update only the toolbar without sending the
                // hands-down request; the command binding supplies its bool parameter here.
                if (needCallRest)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restHandsdown(CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
                }
            }
        }

        public ICommand EndSpeakerBtn_Click
        {
            get
            {
                return endSpeakerBtn_Click ?? (endSpeakerBtn_Click = new RelayCommand(Action_EndSpeakerBtn_Click));
            }
        }

        /// <summary>
        /// Restores the hands-up button and mutes the engine for the active call index, then sends
        /// end-speaking. InCallMicMute and the mute/unmute buttons are not changed here.
        /// </summary>
        public override void Action_EndSpeakerBtn_Click()
        {
            CallToolBarModel.EndSpeakerBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsDownBtnVisible = Visibility.Collapsed;
            CallToolBarModel.HandsUpBtnVisible = Visibility.Visible;
            if (CallService.GetService().ActiveCallSession != null)
            {
                AudioService.GetService().SetMicMute(CallService.GetService().ActiveCallSession.mCallIndex, true);
            }

            VellaLix.Service.NemoServiceFactory.getNemoService()?.restEndSpeaking(CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId);
        }

        public ICommand DropCall
        {
            get
            {
                return mDropCallCommand ?? (mDropCallCommand = new RelayCommand(Action_DropCall));
            }
        }

        /// <summary>
        /// A group leader of group type 1 first sees the group info window. The actual drop runs in
        /// that window's callback, so the call is not ended until the callback fires.
        /// </summary>
        public void Action_DropCall()
        {
            if (curGroupInfo?.groupType == 1 && curGroupInfo?.groupLeader == true)
            {
                // GroupInfo is filled for a Leave notification before the window that displays it
                // is opened.
                CalculateGroupInfoValue(GroupNotifyType.Leave, curGroupInfo?.groupName);
                view.OpenGroupInfoWindow(GroupInfo, () =>
                {
                    Action_DropCall_priv();
                });
            }
            else
            {
                Action_DropCall_priv();
            }
        }

        /// <summary>
        /// Has three outcomes: the end/leave meeting window when IsNeedShowEndMeetingWindow says
        /// so, "STATE:200" when connected, and "SIG:487" for any other call state.
        /// </summary>
        private void Action_DropCall_priv()
        {
            if (IsNeedShowEndMeetingWindow())
            {
                ShowCloseMyCMRMeetingWindow();
            }
            else if (CallService.GetService().CurrentCallState == CallStateManaged.Connected)
            {
                endCallExecute("STATE:200", false);
            }
            else
            {
                endCallExecute("SIG:487", false);
            }
        }

        public ICommand RejectCall
        {
            get
            {
                return mRejectCallCommand ?? (mRejectCallCommand = new RelayCommand(Action_RejectCall));
            }
        }

        public void Action_RejectCall()
        {
            endCallExecute("SIG:486", false);
        }

        public ICommand AnswerCall
        {
            get
            {
                return mAnswerCallCommand ?? (mAnswerCallCommand = new RelayCommand(Action_AnswerCall));
            }
        }

        /// <summary>
        /// In the failure or password-required state, the answer button does not answer; it moves
        /// the session back to eCallInit. Otherwise it answers the pending incoming session.
        /// </summary>
        public void Action_AnswerCall()
        {
            log.Info("AnswerCallExecute  State:" + State);
            if (CallSessionState.eCallFailure == State ||
                CallSessionState.eCallRequirePassword == State)
            {
                State = CallSessionState.eCallInit;
            }
            else
            {
                CallSession callSession = CallService.GetService().IncomingCallSession;
                AnswerCallFunc(callSession);
            }
        }

        private void AnswerCallFunc(CallSession callSession, bool isIncomingcall = false)
        {
        }

        /// <summary>
        /// Resets the watermark to "0". It marks the whiteboard as closed by this side before
        /// closing its window, then clears translation, pending requests and speak-request info. It
        /// leaves the small window and finally takes the media for CallService's call index off
        /// hold.
        /// </summary>
        public void AcceptIncomingCall()
        {
            CallService.GetService().Watermark = "0";
            WhiteboardService.GetService().WhiteboardCloseBySelf = true;
            view.CloseWhiteboardWindow();

            RecoverTransToNormal();
            ResetRequest();
            onIncommingCall();
            RestRequestSpeakInfo();
            view.ExitSmallWindow();
            onHoldMedia(CallService.GetService().CallIndex, false);
        }

        /// <summary>
        /// Shows the camera/mic default hint once per account: the check is skipped if it was
        /// already shown or the user has changed the setting. The flag is saved before the dialog
        /// opens, so closing or failing the dialog does not bring it back.
        /// </summary>
        private void CheckIsNeedShowCloseCameraMicHintWindow()
        {
            // A missing login response gives a null account id, which is passed straight to the
            // settings store.
            string userAccountId = AccountService.GetService().LoginResponse?.indentity;
            LocalAppSetting localAppSetting = StringDbManager.GetInstance().GetLocalAppSetting(userAccountId);
            if (localAppSetting.DefaultMicCameraConfig.IsShownSetDefaultAfterMeeting || localAppSetting.DefaultMicCameraConfig.IsUserChangedSetting)
            {
                return;
            }
            if (!localAppSetting.DefaultMicCameraConfig.IsShownSetDefaultAfterMeeting)
            {
                localAppSetting.DefaultMicCameraConfig.IsShownSetDefaultAfterMeeting = true;
                StringDbManager.GetInstance().UpdateLocalAppSetting(userAccountId, localAppSetting);
                ShowCloseCameraMicHintWindow();
            }
        }

        /// <summary>
        /// Shows the hint as a modal dialog centred on the main window, dimming the main window to
        /// 0.3 opacity while it is open and restoring it to 1 afterwards. Choosing GO_SETTING opens
        /// the video settings page before the shadow is lifted.
        /// </summary>
        private void ShowCloseCameraMicHintWindow()
        {
            CloseCameraOrMicrophoneHintWindow hintWindow = new CloseCameraOrMicrophoneHintWindow();

            // only when the main window is loaded and the user is not logged in as a visitor
            if (AppUIState.getIntance().MainControlWindow.IsLoaded && !AccountService.GetService().AnonymousLogin)
            {
                hintWindow.Owner = AppUIState.getIntance().MainControlWindow;
                hintWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                hintWindow.ShowInTaskbar = false;

                AppUIState.getIntance().SetMainWindowShadow(0.3);
                hintWindow.ShowDialog();

                if (hintWindow.HintResult == HintWindowResult.GO_SETTING)
                {
                    AppUIState.getIntance().MainControlWindow.SwitchToSettingPage(SetPageRoute.SetVideoPage);
                }
                AppUIState.getIntance().SetMainWindowShadow(1);
            }
        }

        /// <summary>
        /// Before the end/leave dialog opens, cleans up host interaction UI based on
        /// HostInteractionStatus. Signing closes the sign window and shows the sign bar. A finished
        /// sign hides the quiz window and shows the quiz bar. Collected results hide it and show
        /// the publish bar. Every other status leaves the UI as it is.
        /// </summary>
        private void ShowCloseMyCMRMeetingWindow()
        {
            switch (HostInteractionStatus)
            {
                case SignStatus.stateNoInteractivity:
                    break;
                case SignStatus.stateSignIniting:
                    break;
                case SignStatus.stateSigning:
                    view.CloseSignWindow();
                    ShowSignInteractBar();
                    break;
                case SignStatus.stateSignSignaled:
                    break;
                case SignStatus.stateSignOver:
                    {
                        view.HideQuizWindow();
                        ShowQuizInteractBar();
                        break;
                    }
                case SignStatus.stateSignCollected:
                    {
                        view.HideQuizWindow();
                        ShowPublishQuizInteractBar();
                        break;
                    }
                case SignStatus.stateSignEnded:
                    break;
                case SignStatus.stateSignCanceled:
                    break;
            }
            
            // HandleExitLeaveMeeting is passed in as the callback for the user's choice in the
            // dialog.
            view.ShowEndLeaveMeetingWindow(HandleExitLeaveMeeting);
        }

        private void ShowCloseOtherMeetingWindow()
        {
        }

        /// <summary>
        /// Clears the error flag, then validates asynchronously: the request runs on the task pool
        /// and the result is handled on the UI dispatcher. A success calls OnPasswordSuccess; any
        /// error puts the session back into eCallRequirePassword.
        /// </summary>
        private void ValidateCalleePassword(string scheduledEventId = null)
        {
            DataModel.PasswordError = false;
            if (!string.IsNullOrWhiteSpace(BaseDataModel.Password))
            {
                // Each double quote is escaped with a backslash, so a"b becomes a\"b. The escaped
                // form is both sent and passed to OnPasswordSuccess.
                string password = BaseDataModel.Password.Replace("\"", "\\\"");
                VellaLix.Service.NemoServiceFactory.getNemoService().MeetingAPI().ValidateCalleePassword(UserNumber, password, "").ObserveOn(System.Reactive.Concurrency.DispatcherScheduler.Current).SubscribeOn(System.Reactive.Concurrency.TaskPoolScheduler.Default).XySubscribe(res =>
                {
                    if (res.IsNoError())
                    {
                        OnPasswordSuccess(password);
                    }
                    else
                    {
                        State = CallSessionState.eCallRequirePassword;
                    }
                });
            }
            else
            {
                // A blank password is only checked for scheduled meetings, using the scheduled
                // event id; for other call sources nothing is sent and the state is left
                // unchanged.
                if (CallService.GetService().CallSource == ParticipateMeetingEnum.ScheduleMeeting)
                {
                    VellaLix.Service.NemoServiceFactory.getNemoService().MeetingAPI().ValidateCalleePassword(UserNumber, BaseDataModel.Password, scheduledEventId).ObserveOn(System.Reactive.Concurrency.DispatcherScheduler.Current).SubscribeOn(System.Reactive.Concurrency.TaskPoolScheduler.Default).XySubscribe(res =>
                    {
                        if (res.IsNoError())
                        {
                            OnPasswordSuccess(BaseDataModel.Password);
                        }
                        else
                        {
                            State = CallSessionState.eCallRequirePassword;
                        }
                    });
                }
            }
        }

        public ICommand LoadedCommand
        {
            get
            {
                // The generic RelayCommand<Window> hands the loaded window to OnCallWindowLoaded.
                return mLoadedCommand ?? (mLoadedCommand = new RelayCommand<Window>(OnCallWindowLoaded));
            }
        }

        public ICommand UnLoadedCommand
        {
            get
            {

                // On unload, stops timers, turns the AI layout off and marks the call
                // disconnected. It then disposes every layout cell before clearing the dictionary,
                // so no disposed cell stays reachable. The calling popup is closed and nulled,
                // which makes UpdateCallingPopWinPosition skip it.
                return mUnLoadedCommand ?? (mUnLoadedCommand = new RelayCommand(() =>
                {
                    StopAllTimer();
                    AiService.GetService().IsCallLayoutAiOn = false;
                    CallService.GetService().IsCallConnected = false;
                    foreach (KeyValuePair<string, LayoutCell> keyPair in mLayoutCellDict)
                    {
                        keyPair.Value.Dispose();

                    }
                    mLayoutCellDict.Clear();
                    LayoutCell.ReleaseTipPopWin();
                    if (mCallingPopWin != null)
                    {
                        mCallingPopWin.Close();
                        mCallingPopWin = null;
                    }
                    ResetCallSessionSta();
                }));
            }
        }

        /// <summary>
        /// Stops the master camera and resets the content-sharing type and the send and receive
        /// flags to idle.
        /// </summary>
        private void ResetCallSessionSta()
        {
            VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.Master);
            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.NONE;
            ContentService.GetService().IsContentRecv = false;
            ContentService.GetService().IsContentSnd = false;
        }
        public ICommand Window_LocationChanged
        {
            get
            {
                // Keeps floating windows in place as the call window moves: the More popup, when
                // open, and the calling popup.
                return window_LocationChanged ?? (window_LocationChanged = new RelayCommand<EventArgs>((e) =>
                {
                    if (CallToolBarModel.IsCallWinMorePopupOpen)
                    {
                        view.UpdateMorePopupLocation();
                    }

                    UpdateCallingPopWinPosition();
                    // A WPF Popup does not follow its placement target when the window moves.
                    // Bumping HorizontalOffset by 1 and setting it back forces it to re-place;
                    // setting the same value alone would not count as a change.
                    if (AppUIState.getIntance().confnotifyPop != null)
                    {
                        double temp = AppUIState.getIntance().confnotifyPop.HorizontalOffset;
                        AppUIState.getIntance().confnotifyPop.HorizontalOffset = temp + 1;
                        AppUIState.getIntance().confnotifyPop.HorizontalOffset = temp;
                    }
                }));
            }
        }

        public ICommand Window_SizeChanged
        {
            get
            {
                return window_SizeChanged ?? (window_SizeChanged = new RelayCommand<SizeChangedEventArgs>((e) =>
                {
                    view.UpdateFeccWindowPosition();
                    UpdateCallingPopWinPosition();
                }));
            }
        }

        /// <summary>
        /// Centres the calling popup on mSrcWin when both are visible. Left = src.Left + src.Width
        /// - pop.Width/2 - src.Width/2 reduces to src.Left + src.Width/2 - pop.Width/2. For
        /// example, src Left 100 and width 800 with a 200-wide popup gives 100 + 800 - 100 - 400 =
        /// 400, so the popup spans 400–600 around the centre at 500. Top works the same way with
        /// the heights.
        /// </summary>
        private void UpdateCallingPopWinPosition()
        {
            if (mCallingPopWin != null && mCallingPopWin.IsVisible)
            {
                if (mSrcWin != null && mSrcWin.IsVisible)
                {
                    mCallingPopWin.Left = mSrcWin.Left+
                        mSrcWin.ActualWidth - mCallingPopWin.ActualWidth/2 -mSrcWin.ActualWidth/2;
                    mCallingPopWin.Top = mSrcWin.Top +
                        mSrcWin.ActualHeight - mCallingPopWin.ActualHeight / 2 - mSrcWin.ActualHeight / 2;
                }
            }
        }

        /// <summary>
        /// Closing the window ends the call with "STATE:200". It closes the live web view in
        /// NemoLive mode and sets the thread execution state back to Continuous alone. It also
        /// uploads the audio-engine dump if one was enabled, and clears the IM status info.
        /// </summary>
        public ICommand Window_Closed
        {
            get
            {
                return window_Closed ?? (window_Closed = new RelayCommand<EventArgs>((e) =>
                {
                    endCallExecute("STATE:200", false);
                    if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
                    {
                        view.CloseLiveWeb();
                    }
                    Win32.SetThreadExecutionState(Win32.ExecutionFlag.Continuous);
                    // IsAEDump is set by double-clicking the in-call time. It is cleared before
                    // uploading, so the dump is uploaded once per enable.
                    if (AudioService.GetService().IsAEDump)
                    {
                        AudioService.GetService().IsAEDump = false;
                        UploadAEDumperData();
                    }
                    CallService.GetService().IMStatusInfo = null;
                }));
            }
        }

        public ICommand Window_SourceInitialized
        {
            get
            {
                return window_SourceInitialized ?? (window_SourceInitialized = new RelayCommand(() =>
                {
                }));
            }
        }

        public ICommand window_StateChangeed
        {
            get
            {
                // Normal state gives the live panel its column width and shows it; Maximized
                // collapses it to width 0 and hides it; Minimized changes nothing. All of this
                // applies only in NemoLive mode.
                return windowStateChanged ?? (windowStateChanged = new RelayCommand(()=> {
                    switch(WinState)
                    {
                        case WindowState.Normal:
                            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
                            {
                                view.UpdateLiveSize(ColumnNemoLiveWidth);
                                view.ShowLiveWeb();
                            }
                            break;
                        case WindowState.Maximized:
                            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
                            {
                                view.UpdateLiveSize(0);
                                view.HideLiveWeb();
                            }
                            break;
                    }
                }));
            }
        }

        public ICommand IncallTime_MouseLeftDown
        {
            get
            {
                // A double left-click on the in-call time turns on audio-engine dumping, places a
                // marker and shows a toast; the data is uploaded when the window closes.
                return incallTime_MouseLeftDown ?? (incallTime_MouseLeftDown = new RelayCommand<System.Windows.Input.MouseButtonEventArgs>((e)=> {
                    if (e.ClickCount == 2)
                    {
                        AudioService.GetService().IsAEDump = true;
                        AudioService.GetService().MarkAEDumper();
                        view.ShowToast(Res.GetString("AEDumperMark"), ToastLocation.Top, 3000);
                    }
                }));
            }
        }

        public ICommand IncallTime_MouseRightDown
        {

            get
            {
                // A double right-click on the in-call time opens the statistics window.
                return incallTime_MouseRightDown ?? (incallTime_MouseRightDown = new RelayCommand<System.Windows.Input.MouseButtonEventArgs>((e) =>
                {
                    if (e.ClickCount == 2)
                    {
                        AppUIState.getIntance().ShowStatisticsWindow();
                    }
                }));
            }
        }

        public ICommand OpenMediaFilecmd
        {
            get
            {
                return openMediaFileShare ?? (openMediaFileShare = new RelayCommand(Action_OpenMediaFileToShare));
            }
        }

        private void Action_OpenMediaFileToShare()
        {
            OpenMediaFile();
        }

        #endregion

        #region Property
        #endregion
        #endregion


        #region AISDK

        /// <summary>
        /// Maps the expired AI parameter's call URI to a data source in the current stream. If none
        /// is found it only logs a warning; otherwise it sends a new badge object with only
        /// sourceId set, replacing that source's badge.
        /// </summary>
        public void HandleAiParamExpire(AIParamManaged aiParam)
        {
            string targetDSourceId = LayoutService.GetService().FindDataSourceByCallUri(mCurrentStreamInfo, aiParam.callUri);
            if (string.IsNullOrEmpty(targetDSourceId))
            {
                log.Warn("CheckBadgeFaceInfoMode  can't find " + aiParam.callUri + "'s dataSourceId !!!");
            }
            else
            {
                var badgeInfo = new BadgeInfoManaged();
                badgeInfo.sourceId = targetDSourceId;
                AiService.GetService().UpdateBadgeInfo(badgeInfo);
            }
        }

        /// <summary>
        /// Refreshes the AI face overlays. With layout AI on and a gallery of more than 3 layouts,
        /// overlays and badges are cleared and the method stops; it also does nothing while
        /// minimized. The overlay list is then rebuilt for one of three modes: LOCAL (no remote
        /// layouts), GALLARY (3 or fewer layouts, or while sending content) or LECTURE (first
        /// layout is the speaker).
        /// </summary>
        public void UpdateAiUserInfo(AIParamManaged info = null)
        {
            if (AiService.GetService().IsCallLayoutAiOn && mCurrentStreamInfo != null && mCurrentStreamInfo.layoutInfos.Length > 3
                && LayoutService.GetService().IsLayoutInGalleryMode)
            {
                ClearAllAiPopWin();
                if (AiService.GetService().GetFaceDetectDisplayMode() == FaceInfoDisplayMode.BADGE)
                {
                    AiService.GetService().UpdateBadgeInfo(null);
                }
                return;
            }

            if (WinState == WindowState.Minimized)
            {
                return;
            }
            // A non-null info with a negative mMaxELemNum skips these forced-layout filters and
            // goes to the auto-layout check in the else branch.
            if (info != null && mMaxELemNum >= 0)
            {
                /// not forced layout
                if (mMaxELemNum == 0 && info.callUri != GlobalDefs.LocalStr)
                {
                    log.Info("not handle no-force layout info");
                    return;
                }
                /// forced layout
                if (mMaxELemNum > 0 && LayoutService.GetService().ForcedLayoutElem?.CallUri != info.callUri)
                {
                    log.Info("not handle no-force layout info");
                    return;
                }
            }
            else
            {
                /// auto layout
                if ((LayoutService.GetService().IsLayoutInGalleryMode && mCurrentStreamInfo != null
                    && mCurrentStreamInfo.layoutInfos.Length > 3) || mCustomLayoutMgr.CurPageIndex > 1)
                {
                    log.Info("not handle > 3 layout info");
                    return;
                }
            }

            // Drops popups whose Owner is null. i is stepped back after RemoveAt so the item
            // shifted into slot i is still checked; for [A(no owner), B], A is removed and B is
            // then checked at index 0.
            for (int i = 0; i < mCurShowAiDisplayPopList.Count; i++)
            {
                if (mCurShowAiDisplayPopList[i].Owner == null)
                {
                    mCurShowAiDisplayPopList.RemoveAt(i);
                    i--;
                }
            }

            // participantId 0 is treated as the local participant, as the gallery branch below
            // does when it looks up the local parameter.
            if (info != null && info.participantId == 0 && !AiService.GetService().GetFaceDetectBroadcastBadge())
            {
                ClearSpecficWinBadge(GlobalDefs.LocalStr);
            }

            // In broadcast-badge mode, the local badge is refreshed with the extra true flag when
            // there are no layouts, a small gallery, or content being sent. The AiMode tested here
            // is the value left by the previous call, since the branches below set it afterwards.
            if (AiService.GetService().GetFaceDetectBroadcastBadge() && AiService.GetService().AiMode != AiLayoutMode.DISABLE && AiService.GetService().AiMode != AiLayoutMode.LECTURE)
            {
                if ((mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos.Length == 0) ||
                    (LayoutService.GetService().IsLayoutInGalleryMode && mCurrentStreamInfo.layoutInfos.Length <= 3) ||
                    ContentService.GetService().IsContentSnd)
                {
                    AIParamManaged localAiParam = AiService.GetService().FindAiParam(GlobalDefs.LocalStr);
                    CheckBadgeFaceInfoMode(localAiParam, GlobalDefs.LocalStr, true);
                }
            }

            // The previous list is set aside so UpdateFacePopWin can reuse or discard its windows
            // by ref. Branches that build nothing put oldList back so existing popups stay shown.
            var oldList = mCurShowAiDisplayPopList;
            mCurShowAiDisplayPopList = new List<AiDisplayPopWin>();
            // Runs when layout AI is on, or when the incoming parameter has type 2 even with
            // layout AI off.
            if (AiService.GetService().IsCallLayoutAiOn || info?.type == 2)
            {
                bool enableLocalFd = false;
                AIParamManaged aiParam = null;
                if (mCurrentStreamInfo == null || mCurrentStreamInfo.layoutInfos.Length == 0)
                {
                    AiService.GetService().AiMode = AiLayoutMode.LOCAL;
                    aiParam = AiService.GetService().FindAiParam(GlobalDefs.LocalStr);
                    if (!CheckBadgeFaceInfoMode(aiParam, GlobalDefs.LocalStr) && AiService.GetService().IsCallLayoutAiOn)
                    {
                        UpdateFacePopWin(aiParam, ref oldList);
                    }
                    else
                    {
                        mCurShowAiDisplayPopList = oldList;
                    }
                    enableLocalFd = true;
                }
                else if ((LayoutService.GetService().IsLayoutInGalleryMode && mCurrentStreamInfo.layoutInfos.Length <= 3)
                    || ContentService.GetService().IsContentSnd)
                {
                    AiService.GetService().AiMode = AiLayoutMode.GALLARY;
                    aiParam = info;
                    // This is reached only when content is being sent with more than 3 layouts;
                    // the method returns before the local face-detection toggle at the end.
                    if (mCurrentStreamInfo.layoutInfos.Length > 3)
                    {
                        return;
                    }
                    if (aiParam != null)
                    {
                        if (aiParam.participantId == 0)
                        {
                            if (!AiService.GetService().GetFaceDetectBroadcastBadge())
                            {
                                aiParam = AiService.GetService().FindAiParam(GlobalDefs.LocalStr);
                                if (!CheckBadgeFaceInfoMode(aiParam, GlobalDefs.LocalStr) && AiService.GetService().IsCallLayoutAiOn)
                                {
                                    UpdateFacePopWin(aiParam, ref oldList);
                                }
                                else
                                {
                                    mCurShowAiDisplayPopList = oldList;
                                }
                            }
                            else
                            {
                                mCurShowAiDisplayPopList = oldList;
                            }
                        }
                        else
                        {
                            // Local face detection is enabled for small galleries. Only a
                            // parameter whose call URI matches one of the shown layouts updates
                            // popups.
                            if (mCurrentStreamInfo.layoutInfos.Length <= 3)
                            {
                                enableLocalFd = true;
                                for (int i = 0; i < mCurrentStreamInfo.layoutInfos.Length; i++)
                                {
                                    if (aiParam.callUri == mCurrentStreamInfo.layoutInfos[i].callUri)
                                    {
                                        if (!CheckBadgeFaceInfoMode(aiParam, aiParam?.callUri) && AiService.GetService().IsCallLayoutAiOn)
                                        {
                                            UpdateFacePopWin(aiParam, ref oldList);
                                        }
                                        else
                                        {
                                            mCurShowAiDisplayPopList = oldList;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                else
                {
                    enableLocalFd = false;
                    AiService.GetService().AiMode = AiLayoutMode.LECTURE;

                    // If the main slot holds a content stream, there is no speaker face to label,
                    // so the lecture id, electronic badges and popups are all cleared.
                    if (mCurrentStreamInfo.layoutInfos.ElementAt(0).sessionType == AVSessionTypeManaged.eContentSession)
                    {
                        mLecturePid = string.Empty;
                        AiService.GetService().ResetAllELectronicBadge();
                        ClearAllAiPopWin();
                        return;
                    }

                    // mLecturePid remembers the speaker whose popups are shown; a different URI in
                    // the first slot clears the old popups first.
                    if (mLecturePid != mCurrentStreamInfo.layoutInfos.ElementAt(0).callUri)
                    {
                        mLecturePid = mCurrentStreamInfo.layoutInfos.ElementAt(0).callUri;
                        ClearAllAiPopWin();
                    }

                    // In lecture mode, only a parameter for the first layout's URI is handled,
                    // re-read from AiService; any other or missing info keeps the old popups.
                    if (info != null)
                    {
                        if (!string.IsNullOrEmpty(info.callUri) &&
                          info.callUri == mCurrentStreamInfo.layoutInfos[0].callUri)
                        {
                            aiParam = AiService.GetService().FindAiParam(mCurrentStreamInfo.layoutInfos[0].callUri);
                        }
                        else
                        {
                            mCurShowAiDisplayPopList = oldList;
                            return;
                        }
                    }
                    else
                    {
                        mCurShowAiDisplayPopList = oldList;
                        return;
                    }
                    if (!CheckBadgeFaceInfoMode(aiParam, aiParam?.callUri ?? "") && AiService.GetService().IsCallLayoutAiOn)
                    {
                        UpdateFacePopWin(aiParam, ref oldList);
                    }
                    else
                    {
                        mCurShowAiDisplayPopList = oldList;
                    }
                }


                // mTmpEnableLocalFD caches the last value sent, so EnableLocalFD is called only
                // when the wanted state changes.
                if (mTmpEnableLocalFD != enableLocalFd)
                {
                    AiService.GetService().EnableLocalFD(enableLocalFd);
                    mTmpEnableLocalFD = enableLocalFd;
                }
            }
        }
        #endregion
    }
}
