/*
 * Connects the call window's view model to call, content, access and SDK service notifications, to
 * view events and to toolbar-model events, and disconnects them again; it also drives pausing,
 * resuming and stopping of content sharing and restoring the window. RegisterEvent collects each
 * returned subscription in disposeList and attaches plain events with +=, which UnregisterEvent
 * later disposes or removes one by one. PauseShareContent, ResumeShareContent,
 * ChangeShareContentState and ResumeToolBar all read or write the shared isPauseShare flag.
 * StopShare decides whether to refuse, prompt or close at once before it calls
 * CloseContentSendWindow.
 */
using System;
using System.Text;
using System.Windows;
using FenmeVex.Service.Data;
using VellaLix.Service;
using FenmeVex.Service;
using log4net;
using System.Windows.Controls;
using System.Web.UI;
using VellaLix.Module.RestAPI;
using FenmeVex;
using FenmeVex.View;
using FenmeVex.View.Utils;
using VellaLix;
using System.Windows.Threading;
using System.Security.Policy;
using WinXYSDK;
using VellaLix.Service.RestAPI.Rx;
using System.Runtime.Remoting;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using System.Reactive.Linq;
using FenmeVex.ViewModel.Data;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T> : XyBaseWindowViewModel<T> where T : ICallView
    {
        /// <summary>
        /// Subscriptions that return a disposable go into disposeList so UnregisterEvent can
        /// release them, and plain events are attached with += and must be removed by name there,
        /// so any handler added here needs a matching removal.
        /// </summary>
        protected virtual void RegisterEvent()
        {
            var nemoService = NemoServiceFactory.getNemoService();
            // When getNemoService returns null, the native-media and access events and the
            // video-stream, co-chair, IM, mic-clipping and conference-info subscriptions in this
            // block are skipped, while everything after the block still registers.
            if (nemoService != null)
            {
                disposeList.Add(CallService.GetService().SubscribeVideoStreamChangedUI(OnVideoStreamChangedUI));
                nemoService.NativeMediaEvents().OnAppWindowCaptureStateEvent += OnAppWindowCaptureState;
                nemoService.AccessEvents().OnRecordControlNotify += OnRecordControlNotify;
                nemoService.AccessEvents().OnContentControlNotify += OnContentControlNotify;

                nemoService.AccessEvents().OnCaptionNotify += OnCaptionNotify;
                disposeList.Add(CallService.GetService().SubscribeCoChairInfoChanged(OnCoChairInfoChanged));
                disposeList.Add(AccessServerService.GetService().SubscribeImInfo(OnIMStatusChanged));
                disposeList.Add(WinXySDKService.GetService().SubscribeMicClippingDetected(HandleMicClippingDetected));
                disposeList.Add(CallService.GetService().SubscribeConfInfoChanged(OnConfinfoChanged));
            }

            view.OnShareContentWindowClosed += HandleShareContentWindowClosed;
            view.OnAppListItemMouseDoubleClick += HandleAppListItemDoubleClick;
            view.UpdateApplistEvent += UpdateApplist;
            view.OnWindowHandleAvailable += OnWindowHandleAvailable;
            view.NormalEvent += View_NormalEvent;
            view.ParentWindowResumeEvent += View_ParentWindowResumeEvent;
            view.OnValidatPasswordEvent += OnValidatPassword;
            // The delegate reads IsOnholdState each time the view invokes it, so the view always
            // gets the current value rather than a snapshot.
            view.CheckOnHoldState += () => { return IsOnholdState; };

            disposeList.Add(ContentService.GetService().SubscribeWhiteBoardOnServerConnChanged(DrawingWhiteBoardOnServerConnChanged));
            disposeList.Add(ContentService.GetService().SubscribeWhiteBoardOnOpened(DrawingWhiteBoardOnOpened));
            disposeList.Add(ContentService.GetService().SubscribeWhiteBoardOnAllLinesCleared(DrawingWhiteBoardOnAllLinesCleared));
            disposeList.Add(ContentService.GetService().SubscribeWhiteBoardOnLineDrawed(DrawingWhiteBoardOnLineDrawed));
            disposeList.Add(ContentService.GetService().SubscribeWhiteBoardOnLineRecved(DrawingWhiteBoardOnLineRecved));
            disposeList.Add(ContentService.GetService().SubscribeWhiteBoardOnClosed(DrawingWhiteBoardOnClosed));
            // ObserveOnDispatcher delivers notifications on the Dispatcher of the thread that
            // subscribes, so RegisterEvent must run on the UI thread for these handlers to touch
            // view-bound state.
            disposeList.Add(CallService.GetService().WhiteboardStateChangedEventObs.ObserveOnDispatcher().XySubscribe(OnWhiteBoardStateChanged));
            
            disposeList.Add(ContentService.GetService().SubscribeAnnotationOnServerConnChanged(DrawingAnnotationOnServerConnChanged));
            disposeList.Add(ContentService.GetService().SubscribeAnnotationOnOpened(DrawingAnnotationOnOpened));
            disposeList.Add(ContentService.GetService().SubscribeAnnotationOnAllLinesCleared(DrawingAnnotationOnAllLinesCleared));
            disposeList.Add(ContentService.GetService().SubscribeAnnotationOnLineDrawed(DrawingAnnotationOnLineDrawed));
            disposeList.Add(ContentService.GetService().SubscribeAnnotationOnLineRecved(DrawingAnnotationOnLineRecved));
            disposeList.Add(ContentService.GetService().SubscribeAnnotationOnClosed(DrawingAnnotationOnClosed));

            disposeList.Add(CallService.GetService().InviteCallNotifyEventObs.ObserveOnDispatcher().XySubscribe(OnInviteCallNotify));
            disposeList.Add(CallService.GetService().CallReplaceEventObs.ObserveOnDispatcher().XySubscribe(OnCallReplace));
            disposeList.Add(CallService.GetService().CallEventReportEventObs.ObserveOnDispatcher().XySubscribe(OnCallEventReport));
            disposeList.Add(CallService.GetService().RecordStateChangedEventObs.ObserveOnDispatcher().XySubscribe(onRecordingStateChanged));
            disposeList.Add(CallService.GetService().OperateRecordAckEventObs.ObserveOnDispatcher().XySubscribe(onOperateRecordAck));
            disposeList.Add(CallService.GetService().RecordStateNotificationEventObs.ObserveOnDispatcher().XySubscribe(onRecordingStateNotification));
            disposeList.Add(CallService.GetService().AnnotationStateChangedEventObs.ObserveOnDispatcher().XySubscribe(OnAnnotationStateChanged));
            disposeList.Add(CallService.GetService().ConfMgmtStateChangedEventObs.ObserveOnDispatcher().XySubscribe(OnConfMgmtStateChanged));
            disposeList.Add(CallService.GetService().VideoInputExceptionEventObs.ObserveOnDispatcher().XySubscribe(OnVideoInputException));
            disposeList.Add(CallService.GetService().NetworkIndicatorLevelEventObs.ObserveOnDispatcher().XySubscribe(OnNetworkIndicatorLevel));
            disposeList.Add(CallService.GetService().OnHoldMediaEventObs.ObserveOnDispatcher().XySubscribe(OnHoldMediaEvent));
            
            disposeList.Add(CallService.GetService().ImNotificationEventObs.ObserveOnDispatcher().XySubscribe(onIMNotification));
            disposeList.Add(CallService.GetService().AiFaceRecvEventObs.ObserveOnDispatcher().XySubscribe(OnAiFaceRecv));
            disposeList.Add(CallService.GetService().MicArrayBestMicChangedEventObs.ObserveOnDispatcher().XySubscribe(OnMicArrayBestMicChanged));
            disposeList.Add(CallService.GetService().MicClippingDetectedEventObs.ObserveOnDispatcher().XySubscribe(OnMicClippingDetected));
            disposeList.Add(CallService.GetService().UdpBlockReportEventObs.ObserveOnDispatcher().XySubscribe(OnUdpBlockReport));
            disposeList.Add(CallService.GetService().DualStreamStateChangedEventObs.ObserveOnDispatcher().XySubscribe(OnDualStreamStateChanged));
            disposeList.Add(CallService.GetService().EncoderCapabilityChangedEventObs.ObserveOnDispatcher().XySubscribe(OnEncoderCapabilityChanged));
            disposeList.Add(CallService.GetService().InOutReminderEventObs.ObserveOnDispatcher().XySubscribe(onInOutReminder));
            disposeList.Add(CallService.GetService().NeedChangeCallModeEventObs.ObserveOnDispatcher().XySubscribe(OnNeedChangeCallMode));
            disposeList.Add(CallService.GetService().RequestSpeakInformationEventObs.ObserveOnDispatcher().XySubscribe(OnRequestSpeakInfoChanged));

            // This is a single delegate slot set by assignment, so it replaces any handler already
            // there, and it is not tracked in disposeList.
            CallService.GetService().CallStateUpdateEvent4CallWin = OnCallStateUpdateEvent;

            // The handler is passed straight to this method, which returns the disposable; no
            // ObserveOnDispatcher is applied in this call, so the thread the handler runs on is
            // whatever that method uses.
            disposeList.Add(CallService.GetService().ConfInteractPublishResultEventObs(OnConfInteractPublishResult));
            disposeList.Add(CallService.GetService().ConfInteractCloseResultEventObs.ObserveOnDispatcher().XySubscribe(OnConfInteractCloseResult));
            disposeList.Add(CallService.GetService().SubscribeDisplayConfNumChanged(OnDisplayConfNumChanged));
            disposeList.Add(CallService.GetService().SubConfInteract(OnConfInteract));
            
            view.PauseShareContentEvent += PauseShareContent;
            view.ResumeShareContentEvent += ResumeShareContent;
            // Toolbar-model handlers are bound last; DeBindCallToolModelEvent removes the same
            // set.
            BindCallToolModelEvent();
        }

        /// <summary>
        /// Passes OnCallErrorClean to the conflict window as its callback, so closing the conflict
        /// flow can reset the call state along with the last dialed number.
        /// </summary>
        protected void OnMeeringConflict(ConferenceConflictInfo obj, String lastDialNumber)
        {
            view.OpenConflictWindow(obj, OnCallErrorClean, lastDialNumber);
        }

        #region 复会阻断性Box弹出对话框
        /// <summary>
        /// Sets State back to eCallInit before the window closes and only then notifies AppUIState,
        /// so anything reacting to the close already sees the reset state.
        /// </summary>
        private void OnCallErrorClean()
        {
            State = CallSessionState.eCallInit;
            view.CloseCallWindow();
            AppUIState.getIntance().onCallErrorClean();
        }
        #endregion

        /// <summary>
        /// Null entries are skipped, and disposed entries stay in disposeList afterwards. Toolbar
        /// handlers are unbound before the nemoService check, so they are removed even when the
        /// service is null.
        /// </summary>
        protected virtual void UnregisterEvent()
        {
            disposeList.ForEach(disp => 
            {
                if (disp == null)
                    return;
                disp.Dispose();
            });
            DeBindCallToolModelEvent();

            var nemoService = NemoServiceFactory.getNemoService();
            // This early return also skips every view-event detachment below, not just the
            // nemoService ones.
            if (nemoService == null)
                return;
            nemoService.NativeMediaEvents().OnAppWindowCaptureStateEvent -= OnAppWindowCaptureState;
            view.OnShareContentWindowClosed -= HandleShareContentWindowClosed;
            view.OnAppListItemMouseDoubleClick -= HandleAppListItemDoubleClick;
            view.UpdateApplistEvent -= UpdateApplist;
            view.OnWindowHandleAvailable -= OnWindowHandleAvailable;
            nemoService.AccessEvents().OnRecordControlNotify -= OnRecordControlNotify;
            nemoService.AccessEvents().OnContentControlNotify -= OnContentControlNotify;

            nemoService.AccessEvents().OnCaptionNotify -= OnCaptionNotify;
            view.NormalEvent -= View_NormalEvent;
            view.ParentWindowResumeEvent -= View_ParentWindowResumeEvent;
            view.OnValidatPasswordEvent -= OnValidatPassword;

            view.PauseShareContentEvent -= PauseShareContent;
            view.ResumeShareContentEvent -= ResumeShareContent;
        }


        #region Private method
        private void HandleShareContentWindowClosed(object sender, EventArgs e)
        {
            // Empties the toolbar's app list when the share window closes, so the next open starts
            // from a list rebuilt by DetermineApplist.
            CallToolBarModel.appList.Clear();
        }

        private void HandleAppListItemDoubleClick(object sender, RoutedEventArgs e)
        {
            // Shares whichever item is currently held in ShareAppSelectedItem, so the selection
            // must be updated before the double-click event fires.
            Action_SelectAppToShare(ShareAppSelectedItem);
        }

        private void UpdateApplist()
        {
            DetermineApplist();
        }

        private void View_ParentWindowResumeEvent()
        {
            // Restores the normal window first and then re-enables sharing status, so the sharing
            // controls are refreshed on a window that is no longer minimized or mini.
            View_NormalEvent();
            EnableSharingStatus();
        }

        private void View_NormalEvent()
        {
            // A mini or minimized window is switched back to normal mode through Action_MiniWindow
            // before WinState is forced to Normal; an already normal window only gets the state
            // and title-bar height reset.
            if (WindowShowMode == WindowMode.MiniWindow || WinState == WindowState.Minimized)
            {
                Action_MiniWindow(WindowMode.NormalWindow);
            }
            WinState = WindowState.Normal;
            // GridLength(30) is a fixed 30-pixel row, which restores the title bar height after
            // the window is restored.
            BaseDataModel.TitleBarRowHeight = new GridLength(30);
        }

        /// <summary>
        /// 开始/结束录制
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void OnRecordControlNotify(bool obj)
        {
        }

        /// <summary>
        /// 开始/结束共享内容
        /// </summary>
        /// <param name="isStart"></param>
        protected virtual void OnContentControlNotify(bool isStart)
        {
            // The work runs on the UI thread because it changes ShareAppSelectedItem and starts
            // share actions from the UI.
            App.RunOnUIThread(new Action(() =>
            {
                if (isStart)
                {
                    // A start request is ignored when the dual stream is already Started;
                    // otherwise a new item with category 0 is shared.
                    if (ContentService.GetService().DualStreamState != DualStreamStateManaged.Started) //如果双流不是处于启动状态, 则选共享内容
                    {
                        ShareAppSelectedItem = new AppInfoManagedWrapped() { category = 0 };
                        Action_SelectAppToShare(ShareAppSelectedItem);
                    }
                    return;
                }

                // A stop request stops the dual stream of the current call index with the Default
                // type, whatever the current stream state is.
                ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.Default);
            }));
        }


        /// <summary>
        /// Empty hook that subclasses override to handle caption notifications.
        /// </summary>
        protected virtual void OnCaptionNotify(CaptionNotify caption)
        {
        }
        #endregion
        #region Call Window Tool Events

        private void OnOpenSettingWinEvent()
        {
            // Both "more" popups are closed first so neither stays open over the settings window.
            CallToolBarModel.IsCallWinMorePopupOpen = false;
            CallToolBarModel.IsToolBarUcMorePopupOpen = false;

            view.OpenAudioVideoSettingWindow(AiService.GetService().IsCallLayoutAiOn);
            // The call window stays disabled after the settings window opens until IsWindowEnabled
            // is set back to true.
            IsWindowEnabled = false;
        }




        /// <summary>
        /// Virtual so subclasses can add work around the toolbar's stop-share action; the decision
        /// logic itself is in StopShare.
        /// </summary>
        protected virtual void StopShareContent()
        {
            Log.Info("StopShare btn_Click");
            StopShare();
        }

        private void PauseShareContent()
        {
            // The guard makes repeated pause requests harmless, for example when both the view
            // (PauseShareContentEvent) and the toolbar fire: the second call returns before
            // PauseContentShareSending runs again.
            if (isPauseShare)
                return;

            // Order: sending is paused in the service, the button text switches to the resume
            // label, the flag is set, and only then is the new state propagated.
            ContentService.GetService().PauseContentShareSending();
            CallToolBarModel.PauseBtnContent = Res.GetString("shareResume");
            isPauseShare = true;
            ChangeShareContentState(isPauseShare);
        }
        private void ResumeShareContent()
        {
            // Mirrors PauseShareContent: when sharing is not paused this returns at once, so
            // StartContentShareSending is not called twice.
            if (!isPauseShare)
                return;
            ContentService.GetService().StartContentShareSending();
            CallToolBarModel.PauseBtnContent = Res.GetString("sharePause");
            isPauseShare = false;
            ChangeShareContentState(isPauseShare);
        }

        private void ChangeShareContentState(Boolean isPause)
        {
            SwitchContentShareState(isPause);
            view.SetWhiteBoardPauseState(isPause);
            // Shared audio is suspended or resumed only for Screen, App or RegionScreen sharing in
            // V1AllInMain mode; for example, sharing of any other type, or in another mode,
            // changes the video and whiteboard state but leaves audio untouched.
            if ((ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen ||
                ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App ||
                ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.RegionScreen)
                && ContentService.GetService().DualStreamMode == DualStreamModeManaged.V1AllInMain)
            {
                ContentService.GetService().SuspendAudioShareContent(isPause);
            }
        }

        private void ResumeToolBar()
        {
            // Reapplies the current isPauseShare value to the whiteboard so its pause state
            // matches the share state after a resume.
            view.SetWhiteBoardPauseState(isPauseShare);
        }

        /// <summary>
        /// A missing whiteboard window closes the share at once. An existing one shows a refusal
        /// when the whiteboard was opened by someone else and conference management disables it.
        /// Otherwise it shows a confirmation when opened by someone else and the window is visible,
        /// or closes directly.
        /// </summary>
        protected void StopShare()
        {
            Window whiteboardWindow = view.GetWhiteboardWindow();
            if (WindowHelper.CheckWindowExist(whiteboardWindow))
            {
                // With ConfMgmtInfo null the ?. yields null, which is not equal to true, so the
                // whiteboard counts as not disabled and closing proceeds.
                if (WhiteboardService.GetService().WhiteboardOpenBySelf == false && MainViewModel.GetInstance().ConfMgmtInfo?.whiteboardIsDisabled == true)
                {
                    String title = Res.GetString("WHITE_BOARD_CLOSE_TITLE");
                    String message = Res.GetString("WHITE_BOARD_CLOSE_NOPERMISSION");
                    MessageBoxResult result = CustomMessageBox.Show(title, message, null, false);
                }
                else
                {
                    // Set before any prompt appears, so it is already true whichever button the
                    // user picks in the confirmation.
                    WhiteboardService.GetService().WhiteboardCloseBySelf = true;
                    if (WhiteboardService.GetService().WhiteboardOpenBySelf == false && isStopWhiteboardHintShowing == false)
                    {
                        
                        String title = Res.GetString("WHITE_BOARD_CLOSE_TITLE");
                        String message = Res.GetString("WHITE_BOARD_CLOSE_PROMPT");
                        // Only a visible whiteboard window gets the confirmation; an invisible one
                        // is closed without asking.
                        if (whiteboardWindow != null && whiteboardWindow.IsVisible == true)
                        {
                            // The flag stops a second confirmation from stacking while one is
                            // open; both the confirm and the cancel callbacks clear it, and only
                            // confirm closes the share.
                            isStopWhiteboardHintShowing = true;
                            CustomMessageBox.Show(title, message, whiteboardWindow, delegate ()
                            {
                                isStopWhiteboardHintShowing = false;
                                Log.Info("StopShare");
                                CloseContentSendWindow();

                            }, delegate ()
                            {
                                isStopWhiteboardHintShowing = false;
                            });
                        }
                        else 
                        {
                            Log.Info("StopShare for whiteboard window not null but invisible");
                            CloseContentSendWindow();
                        }
                    }
                    else
                    {
                        // Reached when the whiteboard was opened by this client or a confirmation
                        // is already showing, so the share closes without another prompt.
                        Log.Info("StopShare");
                        CloseContentSendWindow();
                    }
                }
            }
            else 
            {
                Log.Info("StopShare");
                CloseContentSendWindow();
            }
        }
        #endregion

        #region CallToolModel Event

        /// <summary>
        /// Every event bound here has a matching removal in DeBindCallToolModelEvent; both lists
        /// must change together. Pause and resume are also bound from the view, which the
        /// isPauseShare guards absorb.
        /// </summary>
        private void BindCallToolModelEvent()
        {
            CallToolBarModel.OpenMeetChatWinEvent += ChatExecute;
            CallToolBarModel.OpenBoardEvent += OpenBoardWin;
            CallToolBarModel.AnotationStartEvent += AnnotationStart;
            CallToolBarModel.OpenSettingWinEvent += OnOpenSettingWinEvent;
            CallToolBarModel.StopShareEvent += StopShareContent;
            CallToolBarModel.PauseShareContentEvent += PauseShareContent;
            CallToolBarModel.ResumeShareContentEvent += ResumeShareContent;
            CallToolBarModel.OpenMeetingMgrEvent += OpenMeetingMngWindow;
            CallToolBarModel.PrepareShareContentEvent += PrepareShareContentExecute;
            CallToolBarModel.StopRecordEvent += Action_StopRecordBtn_Click;
            CallToolBarModel.StartRecordEvent += Action_StartRecordBtn_Click;
            CallToolBarModel.PauseRecordCommandEvent += Action_PauseRecordBtn_Click;
            CallToolBarModel.ResumeRecordEvent += Action_ResumeRecordBtn_Click;
            CallToolBarModel.CloseVolumeEvent += Action_CloseVolumeBtn_Click;
            CallToolBarModel.OpenVolumeEvent += Action_openVolumeBtn_click;
            CallToolBarModel.OpenCameraEvent += Action_OpenCamera;
            CallToolBarModel.CloseCameraEvent += Action_CloseCamera;
            CallToolBarModel.MuteMicEvent += Action_MuteMic;
            CallToolBarModel.UnMuteMicEvent += Action_UnMuteMic;
            CallToolBarModel.HandsDownEvent += Action_HandsDownCmd;
            CallToolBarModel.HandsUpEvent += Action_HandsUpCmd;
            CallToolBarModel.EndSpeakEvent += Action_EndSpeakerBtn_Click;
        }

        /// <summary>
        /// Removal order does not matter because each -= removes one matching delegate on its own.
        /// </summary>
        private void DeBindCallToolModelEvent()
        {
            CallToolBarModel.OpenMeetChatWinEvent -= ChatExecute;
            CallToolBarModel.OpenBoardEvent -= OpenBoardWin;
            CallToolBarModel.OpenSettingWinEvent -= OnOpenSettingWinEvent;
            CallToolBarModel.StopShareEvent -= StopShareContent;
            CallToolBarModel.AnotationStartEvent -= AnnotationStart;
            CallToolBarModel.ResumeShareContentEvent -= ResumeShareContent;
            CallToolBarModel.PauseShareContentEvent -= PauseShareContent;
            CallToolBarModel.OpenMeetingMgrEvent -= OpenMeetingMngWindow;
            CallToolBarModel.PrepareShareContentEvent -= PrepareShareContentExecute;
            CallToolBarModel.StopRecordEvent -= Action_StopRecordBtn_Click;
            CallToolBarModel.StartRecordEvent -= Action_StartRecordBtn_Click;
            CallToolBarModel.PauseRecordCommandEvent -= Action_PauseRecordBtn_Click;
            CallToolBarModel.ResumeRecordEvent -= Action_ResumeRecordBtn_Click;
            CallToolBarModel.CloseVolumeEvent -= Action_CloseVolumeBtn_Click;
            CallToolBarModel.OpenVolumeEvent -= Action_openVolumeBtn_click;
            CallToolBarModel.OpenCameraEvent -= Action_OpenCamera;
            CallToolBarModel.CloseCameraEvent -= Action_CloseCamera;
            CallToolBarModel.MuteMicEvent -= Action_MuteMic;
            CallToolBarModel.UnMuteMicEvent -= Action_UnMuteMic;
            CallToolBarModel.HandsDownEvent -= Action_HandsDownCmd;
            CallToolBarModel.HandsUpEvent -= Action_HandsUpCmd;
            CallToolBarModel.EndSpeakEvent -= Action_EndSpeakerBtn_Click;
        }

        #endregion
        /// <summary>
        /// Empty hook that subclasses override to react to call-replace events.
        /// </summary>
        protected virtual void OnCallReplaceSub(CallReplaceEventArgs args)
        {
        }
        public void UpdateMicCameraState(bool isMuteMic, bool isMuteCamera)
        {
            // A muted mic only runs Action_MuteMic; an unmuted one also turns the speaker volume
            // on. Action_Camera runs in both cases.
            if (isMuteMic)
            {
                Action_MuteMic();
            }
            else
            {
                Action_UnMuteMic();
                Action_openVolumeBtn_click(); //进入会议室后，如果未静音，要打开声音
            }
            Action_Camera();
        }
    }
}
