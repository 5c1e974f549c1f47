/*
 * Handles call, sharing, annotation, network and media events for the call window view model,
 * translating each event into updates on shared singleton services (CallService, ContentService,
 * AnnotationService, LayoutService, AiService) and calls on the view. Most handlers first store
 * the incoming state in a service and then read it back when deciding which windows to open or
 * close, so later handlers and helpers see the latest value. The annotation path is spread over
 * OnAnnotationStateChanged, EnterAnnotationState, StartAnnotation and StopAnnotation, and content
 * sharing over OnDualStreamStateChanged. Many members are empty virtual hooks that subclasses
 * override to add window-specific behaviour.
 */
using log4net;
using Newtonsoft.Json;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Model;
using FenmeVex.View;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix;
using VellaLix.Module;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Drawing;
using System.Text;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using WinXYSDK;
using System.Windows;
using System.Windows.Interop;
using UICommons.Base;
using System.Timers;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T> : XyBaseWindowViewModel<T> where T : ICallView
    {
        /// <summary>
        /// Re-syncs the window after the active call is replaced: mic/camera state, room config,
        /// reminder flag, toolbar visibility, call URL info, AI state, and the window restored from
        /// minimized.
        /// </summary>
        protected virtual void OnCallReplace(CallReplaceEventArgs args)
        {
            UpdateMicCameraState(CallService.GetService().InCallMicMute, CallService.GetService().InCallVideoMute);
            CallService.GetService().GetMeetingRoomConfig(args?.ReplaceInfo?.vcNmuber);
            if (CallService.GetService().ActiveCallSession.mCallInfoManaged != null)
            {
                // The reminder flag is set when the property is "true" in any letter case or
                // exactly "1"; any other value, or a missing one, clears it.
                IsSubscribeReminder = args.Properties?.inoutReminder?.ToLower() == "true" || args.Properties?.inoutReminder == "1";
                OnCallReplaceSub(args);
        
            }

            // The soft-call invitation flag is consumed once here: it is reset to false, and the
            // meeting manager button is swapped for its forbidden variant.
            if (CallService.GetService().IsSoftCallInvitation)
            {
                CallService.GetService().IsSoftCallInvitation = false;
                CallToolBarModel.MeetingMgrBtnVisible = Visibility.Collapsed;
                CallToolBarModel.MeetingMgrForbiddenBtn = Visibility.Visible;
                DeviceType = EDeviceType.EDTUnknown;
                if (this is CallSessionViewModel){
                    AdjustRecordBtnVisibility();
                }
            }

            // With no vcNmuber the URL info is looked up from the new remote URI and the invite
            // URL button is hidden; otherwise it is looked up by number and the button is shown.
            if (string.IsNullOrEmpty(args.ReplaceInfo.vcNmuber))
            {
                // The request runs on the task pool and the result is observed on the dispatcher,
                // so the window calls in the callback happen on the UI thread.
                CallService.GetService().GetIncomingUrlInfo(args.ReplaceInfo.newRemoteUri)
                .SubscribeOnTaskPool()
                .ObserveOnDispatcher()
                .XySubscribe(result =>
                {
                    // The meeting manager and quiz windows are closed for the new call unless the
                    // call is on local hold.
                    if (CallService.GetService().CurrentCallState != CallStateManaged.CALL_LOCAL_HOLD)
                    {
                        view.CloseMeetingManagerWindow();
                        view.CloseQuizHintDialog();
                        view.CloseQuizWindow();
                    }

                    onCallUrlInfo(result.Data, result.Code);
                });
                CallToolBarModel.InviteCallUrlVisible = Visibility.Collapsed;
            }
            else
            {
                CallService.GetService().GetCallUrlInfo(args.ReplaceInfo.vcNmuber, false)
                .SubscribeOnTaskPool()
                .ObserveOnDispatcher()
                .XySubscribe(result =>
                {
                    onCallUrlInfo(result.Data, result.Code);
                });
                CallToolBarModel.InviteCallUrlVisible = Visibility.Visible;
            }

            AiService.GetService().IsCallLayoutAiOn = false;
            AiService.GetService().ResetAllELectronicBadge();
            AiService.GetService().SetFaceDetectRemoteFaceInfo(false);
            ResetCallState();

            if (WinState == WindowState.Minimized)
            {
                WinState = WindowState.Normal;
            }
        }

        protected virtual void AdjustRecordBtnVisibility(){}
        protected virtual void ResetCallState(){}

        protected virtual void OnCallEventReport(CallEventReportInfoManaged info) {}

        protected virtual void onRecordingStateChanged(RecordStateChangedManaged state) {}

        protected virtual void onOperateRecordAck(OperateRecordAck ack) {}

        protected virtual void onRecordingStateNotification(RecordStateNotifyManaged info) {}

        /// <summary>
        /// Applies an annotation state change to the view, but only when this client opened
        /// annotation itself or the content send window is visible; otherwise the state is only
        /// stored in AnnotationService.
        /// </summary>
        protected virtual void OnAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            AnnotationService.GetService().AnnotationStateInfo = info;
            if (AnnotationService.GetService().IsAnnotationOpenBySelf || view.GetContentSendWindowVisibility() == Visibility.Visible)
            {
                // While this client is sending content, a "started" event that reports the stopped
                // state is treated as started before it is passed on, so the annotation is not
                // torn down during local sharing.
                if (info.isStart &&
                    info.annotationState == AnnotationStateManaged.ANNOTATION_STATE_STOPPED &&
                    ContentService.GetService().IsContentSnd)
                {
                    info.annotationState = AnnotationStateManaged.ANNOTATION_STATE_STARTED;
                }
                AnnotationService.GetService().UpdateAnnotation(info, AnnotationService.GetService().IsAnnotationOpenBySelf);

                if (info.isStart)
                {
                    if (info.annotationState == AnnotationStateManaged.ANNOTATION_STATE_STARTED)
                    {
                        // When sending content, the annotation window is placed by
                        // EnterAnnotationState; when receiving, it is placed over the content
                        // window rectangle.
                        if (view.GetContentSendWindowVisibility() == Visibility.Visible)
                        {
                            if (view.GetAnnotationWindowVisibility() != Visibility.Visible)
                            {
                                EnterAnnotationState();
                            }
                        }
                        else
                        {
                            if (view.GetAnnotationWindowVisibility() != Visibility.Visible)
                            {
                                Rect rect = GetContentWindowRect();
                                // A zero width or height means no usable content area, so no
                                // window is opened; the base GetContentWindowRect always returns
                                // an empty Rect, so this branch opens a window only when an
                                // override supplies a size.
                                if (rect.Width != 0 && rect.Height != 0)
                                {
                                    view.OpenAnnotationWindowWithPosition(rect, false);
                                }
                            }
                        }
                       
                    }
                    else
                    {
                        // For a started event that is not in the started state, a window is
                        // entered for a remote starter, while a self-opened annotation is started
                        // again through StartAnnotation.
                        if (view.GetContentSendWindowVisibility() == Visibility.Visible)
                        {
                            if (!AnnotationService.GetService().IsAnnotationOpenBySelf)
                            {
                                if (view.GetAnnotationWindowVisibility() != Visibility.Visible)
                                {
                                    EnterAnnotationState();
                                }
                            }
                            else
                            {
                                StartAnnotation();
                            }
                        }
                    }

                }
                else
                {
                    view.CloseAnnotationWindow();

                }
            }
        }

        /// <summary>
        /// Base implementation returns a zero-size Rect; subclasses override it to report where
        /// received content is drawn.
        /// </summary>
        public virtual Rect GetContentWindowRect()
        {
            Rect contentRect = new Rect();

           
            return contentRect;
        }

        /// <summary>
        /// Opens the annotation window over the annotated area: by default the rectangle stored in
        /// AnnotationService, but for share category 4 the visible area of the shared application
        /// window.
        /// </summary>
        private void EnterAnnotationState()
        {
            Rectangle RectAnotation = AnnotationService.GetService().RectAnotation;
            Rect rect = new Rect(RectAnotation.Left, RectAnotation.Top, RectAnotation.Width, RectAnotation.Height);
            IntPtr hAppMainWndforOpenAnnoWindow = IntPtr.Zero;
            if (currentShareCategory == 4)
            {
                // The ?? fallback to the selected item's handle applies only when no Nemo service
                // is available.
                hAppMainWndforOpenAnnoWindow = NemoServiceFactory.getNemoService()?.GetAppSharingWnd()
                    ?? ShareAppSelectedItem.HAppMainWnd;
                Rectangle volaidRect = new Rectangle();
                NemoServiceFactory.getNemoService()?.GetAppWindowVisibleArea(hAppMainWndforOpenAnnoWindow, ref volaidRect);
                // The visible area comes back as edges, so width and height are derived as Right -
                // Left and Bottom - Top; e.g. Left 100, Right 900 gives width 800.
                rect = new Rect(volaidRect.Left, volaidRect.Top, volaidRect.Right - volaidRect.Left, volaidRect.Bottom - volaidRect.Top);
            }
            view.OpenAnnotationWindowWithPosition(rect, true);
            // Making the shared application window the owner keeps the annotation window on top of
            // it; with no handle the window keeps its default owner.
            if (hAppMainWndforOpenAnnoWindow != IntPtr.Zero)
            {
                view.GetAnnoationWindowInteropHelper().Owner = hAppMainWndforOpenAnnoWindow;
            }
        }
      

        /// <summary>
        /// Hides the pause button and starts annotation on the current call when the conference
        /// allows it, marking it as opened by this client.
        /// </summary>
        private void StartAnnotation()
        {
            view.ContentSendWindowShowPauseButton(false);
            // Comparing with false means a null ConfMgmtInfo does not start annotation, since null
            // == false is false.
            if (MainViewModel.GetInstance().ConfMgmtInfo?.annotationDisabled == false)
            {               
                NemoServiceFactory.getNemoService()?.startAnnotation(CallService.GetService().CallIndex);
                AnnotationService.GetService().IsAnnotationOpenBySelf = true;
            }
            // When the stored state already reports a started annotation but the window is not
            // loaded, the stored state is replayed through OnAnnotationStateChanged so the
            // window-opening branches run.
            if ((AnnotationService.GetService().AnnotationStateInfo?.isStart??false) 
                && !view.IsAnnotationWindowLoaded())
            {
                OnAnnotationStateChanged(AnnotationService.GetService().AnnotationStateInfo);
            }           
        }

        /// <summary>
        /// The subclass hook runs before the annotation button state is updated from the new
        /// conference management info.
        /// </summary>
        protected virtual void OnConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            Log.Info("OnConfMgmtStateChanged:" + JsonUtil.toJson(info));
            OnConfMgmtStateChanged_priv(info);
            bool buttonEnabled = !info.annotationDisabled;
            ConfigService.GetService().IsToolBarUCAnnotationButtonEnabled = buttonEnabled;
            CallToolBarModel.IsAnnotationEnabled = buttonEnabled;

            // When annotation becomes disabled, the annotation toolbar is closed along with the
            // button being disabled.
            if (!buttonEnabled)
            {
                view.CloseAnnotationWindowToolBar();
            }
            UpdateRecvAnnoButtonState();
        }

        protected virtual void OnConfMgmtStateChanged_priv(ConfMgmtInfoManaged info){}


        /// <summary>
        /// Encodes the mute state as a byte: 1 for video-only mute, 16 for mic-only mute, 17 (1 |
        /// 16) for both, 0 for neither.
        /// </summary>
        public byte GetAV_state()
        {
            if (CallService.GetService().InCallVideoMute && CallService.GetService().InCallMicMute)
            {
                return 17;
            }
            else if (CallService.GetService().InCallVideoMute)
            {
                return 1;
            }
            else if (CallService.GetService().InCallMicMute)
            {
                return 16;
            }

            return 0;
        }

        /// <summary>
        /// Restarts a camera that reports an input exception, choosing the call or the content
        /// capture by the reported source; events without an exception are ignored.
        /// </summary>
        private void OnVideoInputException(VideoExceptionInfoManaged info)
        {
            if (info.inException)
            {
                if (info.dataSource == MediaSourceManaged.WIN_CAMERA_VIDEO)
                {
                    // The call camera is restarted only in a video call when the state value is 1,
                    // i.e. video muted and mic not muted.
                    if (AppService.GetService().ClientWindowStatus == ClientWindowState.InVideoCall
                    && GetAV_state() == 1)
                    {
                        VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CALL);
                        VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CALL);
                    }
                }
                else if (info.dataSource == MediaSourceManaged.WIN_SECOND_CAMERA_VIDEO
                    && ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Camera)
                {
                    VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CONTENT);
                    VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CONTENT);
                }

                else
                {
                    Log.Warn("dataSource is invaild, dataSource:" + info.dataSource);
                }
            }
        }

        /// <summary>
        /// URL info pushed by an invite notification is applied only while the call is on local
        /// hold; in other states it is only logged.
        /// </summary>
        private void OnInviteCallNotify(InviteCallNotifyEventArgs args)
        {
            Log.Info(string.Format("--OnInviteCallNotify-- args:{0},callState;{1}", LogUtil.Base64Log(JsonUtil.toJson(args))
                , CallService.GetService().CurrentCallState));
            if (CallService.GetService().CurrentCallState == CallStateManaged.CALL_LOCAL_HOLD)
            {
                onCallUrlInfo(args.UrlInfo, args.Result);
            }
        }

        private void OnReceiveIncomingCall(IncomingCallEventArgs args)
        {
            
        }

        /// <summary>
        /// Maps indicator levels 1 and 2 to the poor-quality text and 3 and 4 to the good-quality
        /// text; other levels leave the text unchanged.
        /// </summary>
        protected virtual void UpdateNetworkIndicatorLevel(int level)
        {
            switch (level)
            {
                case 1:
                    BaseDataModel.NetWorkStatusString = Res.GetString("NetworkQualityPoor");
                    break;
                case 2:
                    BaseDataModel.NetWorkStatusString = Res.GetString("NetworkQualityPoor");
                    break;
                case 3:
                case 4:
                    BaseDataModel.NetWorkStatusString = Res.GetString("NetworkQualityWell");
                    break;

            }
            // The image name is the fixed prefix plus the level, e.g. level 3 gives
            // "imgNetStateNormal03"; the same image is used for the normal and hover states.
            var netStateName = "imgNetStateNormal0" + level;
            BaseDataModel.NetworkStImg = Res.GetBitmapImage(netStateName);
            BaseDataModel.NetworkStHoverImg = Res.GetBitmapImage(netStateName);
        }

        /// <summary>
        /// Levels outside 1 to 4 are dropped before anything is stored or shown.
        /// </summary>
        private void OnNetworkIndicatorLevel(int level)
        {
            Log.Info("OnNetworkIndicatorLevel, level: " + level);
            if (level < 1 || level > 4)
            {
                return;
            }

            NetworkService.GetService().NetWorkIndicateLevel = level;

            UpdateNetworkIndicatorLevel(level);
            // Only level 1 shows the network quality hint; every other accepted level hides it.
            if (level == 1)
            {
                view.ShowNetworkQualityHint(Res.GetString("NetworkQualityPoor"));
            }
            else
            {
                view.HideNetworkQualityHint();
            }

        }

        /// <summary>
        /// Hold events for calls other than the active one are ignored.
        /// </summary>
        protected void OnHoldMediaEvent(HoldMediaEventArgs args)
        {
            if(args.CallIndex == CallService.GetService().ActiveCallSession.mCallIndex)
            {
                IsOnholdState = args.IsOnHold;
                onHoldMedia(args.CallIndex, IsOnholdState);

                // On resume, cached actions are replayed; the bound is re-read each pass, and a
                // null cacheFun gives no passes because comparing with null is false.
                if (!IsOnholdState)
                {
                    for (int i = 0; i < cacheFun?.Count; i ++)
                    {
                        getNextAction()?.Invoke();
                    }
                }
            }
        }

        protected virtual void onHoldMedia(int callIndex, bool onHold){}

        /// <summary>
        /// Stores a new layout result and forwards it to subclasses; a null result is ignored.
        /// </summary>
        private void OnVideoStreamChangedUI(UILayoutResultManaged newInfo)
        {
            if (newInfo == null)
            {
                return;
            }

            // The change check runs before CurrentLayoutResult is replaced, so the service is
            // asked while it still holds the previous layout; when not presenting, a changed dual
            // stream stops and closes annotation.
            if (ContentService.GetService().DualStreamState != 
                DualStreamStateManaged.DUAL_STREAM_STATE_PRESENTER)
            {
                if (LayoutService.GetService().IsDualStreamChanged(newInfo))
                {
                    StopAnnotation();
                    view.CloseAnnotationWindow();
                }
            }

            LayoutService.GetService().CurrentLayoutResult = newInfo;

            LayoutService.GetService().EnsureLayoutAvatar();

            onVideoLayoutChanged(newInfo);

            var content = LayoutService.GetService().GetContentElement(LayoutService.GetService().CurrentLayoutResult);
            // alreadyShow is set once content first appears in a layout and is not cleared here.
            if (content != null && !alreadyShow)
            {
                alreadyShow = true;
            }
        }

        public virtual void onIMNotification(IMNotificationManaged info)
        {
            
        }

        protected virtual void OnAiFaceRecv(AIParamManaged info)
        {

        }

        /// <summary>
        /// When the best microphone changes, video is unmuted on the active call, if any, and the
        /// call camera is started.
        /// </summary>
        private void OnMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            if (CallService.GetService().ActiveCallSession != null)
            {
                VideoService.GetService().SetVideoMute(CallService.GetService().ActiveCallSession.mCallIndex, false);
            }
            VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CALL);
        }

        protected virtual void OnMicClippingDetected(EventArgs args) { }

        /// <summary>
        /// A UDP block report resets the call with the reason "MediaUdpBlock", which matches
        /// neither special case in Reset and so returns true.
        /// </summary>
        protected virtual void OnUdpBlockReport(EventArgs args) 
        {
            Reset("MediaUdpBlock");
        }

        /// <summary>
        /// Clears the call index, then handles two disconnect reasons specially and returns false
        /// for them; any other reason returns true. disconnectReason must not be null, as Equals is
        /// called on it.
        /// </summary>
        public virtual bool Reset(string disconnectReason)
        {
            CallService.GetService().CallIndex = -1;
            Log.Info("reset disconnect reason: " + disconnectReason + " State: " + State);
            
            if (disconnectReason.Equals("CHARGE:670"))
            {
                Log.Info("--Reset--UserNumber:" + UserNumber);
                // For "CHARGE:670" the meeting conflict info is fetched for the user number and
                // handled in OnMeeringConflict.
                CallService.GetService().GetMeetingConflictInfo(OnMeeringConflict, UserNumber);
                return false;
            }
            else if (disconnectReason.Equals("CHARGE:671"))
            {
                // For "CHARGE:671" a pre-start tip window opens, with OnCallErrorClean as its
                // callback.
                view.OpenPreStartMeetingTipWindow(OnCallErrorClean);

                return false;
            }
            return true;
        }

        protected virtual void MinimizeWindow()
        {
            WinState = WindowState.Minimized;
        }
        /// <summary>
        /// Drives the content sharing UI from dual-stream state changes; the new state is stored in
        /// ContentService before any branch so later reads see it.
        /// </summary>
        private void OnDualStreamStateChanged(DualStreamStateEventArgs args)
        {
            ContentService.GetService().DualStreamState = args.State;

            // A "SIG:479" reason shows its error toast for 3000 ms and ends handling; the share
            // category is cleared to -1 only if the stream became idle.
            if(args.Reason == "SIG:479")
            {
                string notifyMessage = ErrorCode.GetInstance().GetErrorCodeNotifyText(args.Reason);
                view.ShowToast(notifyMessage, ToastLocation.Top, showTime: 3000);
                if(args.State == DualStreamStateManaged.DUAL_STREAM_STATE_IDLE)
                    currentShareCategory = -1;
                return;
            }

            // Sending and in-share states need no UI change here.
            if (args.State == DualStreamStateManaged.DUAL_STREAM_STATE_SENDING
                || args.State == DualStreamStateManaged.DUAL_STREAM_STATE_INSHARE)
            {
                return;
            }

            // Becoming presenter marks local content as shared, switches to the send layout,
            // minimizes this window and opens the window that matches the sharing type.
            if (args.State == DualStreamStateManaged.DUAL_STREAM_STATE_PRESENTER)
            {
                MainViewModel.GetInstance().SharingLocalContent = true;
                SetContentSendLayout(true);
                MinimizeWindow();
                Log.Info("onDualStreamStateChanged, UIDualStreamSharingType:" + ContentService.GetService().UIDualStreamType);
                if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.RegionScreen)
                {
                    // For share category 4, the shared application window is shown (one of two
                    // show commands, chosen by whether it is minimized), brought to the
                    // foreground, selected for sharing and activated.
                    if (ContentService.GetService().ShareAppSelectedItem?.category == 4)
                    {
                        bool isIconic = Win32.IsIconic(ContentService.GetService().ShareAppSelectedItem.HAppMainWnd);
                        Log.Info($"ShareApp IsIconic: {isIconic},HAppMainWnd:{ContentService.GetService().ShareAppSelectedItem.HAppMainWnd}");
                        bool result = false;
                        result = Win32.ShowWindow(ContentService.GetService().ShareAppSelectedItem.HAppMainWnd, isIconic ? 4 : 8);
                        Log.Info($"ShowWindow result: {result}");
                        AppUtils.SetWindowToForeground(ContentService.GetService().ShareAppSelectedItem.HAppMainWnd, 8);
                        //selected it
                        ContentService.GetService().SelectAppWindowToShare(ContentService.GetService().ShareAppSelectedItem.HAppMainWnd);
                        // The window is raised to the top only when the service reports it as its
                        // own topmost window.
                        if (NemoServiceFactory.getNemoService()?.GetAppTopmostWindow(
                            ContentService.GetService().ShareAppSelectedItem.HAppMainWnd)
                            == ContentService.GetService().ShareAppSelectedItem.HAppMainWnd)
                        {
                            Win32.BringWindowToTop(ContentService.GetService().ShareAppSelectedItem.HAppMainWnd);
                        }
                        Win32.SetActiveWindow(ContentService.GetService().ShareAppSelectedItem.HAppMainWnd);
                    }

                    // Audio-only calls skip this second minimize.
                    if (CallService.GetService().DialType != UIDialType.AudioOnly)
                    {
                        MinimizeWindow();
                    }
                    ContentService.GetService().StartContentShareSending();
                }
                else if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
                {
                    Log.Info("onDualStreamStateChanged, MediaSharingFilePath:" + ContentService.GetService().MediaSharingFilePath);
                    // Media sharing prepares the selected file with the value 0.5 before opening
                    // the media share window.
                    ContentService.GetService().PrepareMediaFile(ContentService.GetService().MediaSharingFilePath, 0.5f);
                    view.OpenShareMediaWindow();
                }
                else
                {
                    view.OpenShareCameraWindow();
                }

                // An annotation window that was already loaded is closed; for screen, app or
                // region sharing it is reopened over the new share area as a non-manual
                // annotation.
                if (view.IsAnnotationWindowLoaded())
                {
                    view.CloseAnnotationWindow();
                    if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.RegionScreen)
                    {
                        AnnotationService.GetService().IsManualOpenAnnotation = false;
                        EnterAnnotationState();
                    }
                }

                OpenContentSendWindow();
                UpdateShareButtonState(isShareStarted: true);
            }
            else if (args.State == DualStreamStateManaged.DUAL_STREAM_STATE_PRESENTER_FAILED)
            {
                view.OpenContentSendFailHintWindow();
            }
            else
            {
                if (AnnotationService.GetService().IsAnnotationOpenBySelf)
                {
                    view.CloseAnnotationWindow();
                    StopAnnotation();
                }
                UpdateShareButtonState(false);
                // The share cleanup runs only when local content was being shared or the reason is
                // "SIG:408".
                if (MainViewModel.GetInstance().SharingLocalContent || args.Reason == "SIG:408")
                {
                    MainViewModel.GetInstance().SharingLocalContent = false;
                    UpdateRecvAnnoButtonState();
                    ResetContentSendwinToolBar();
                    if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.RegionScreen)
                    {
                        // IsNeedRestartTag 1 asks for screen-type sharing to be restarted instead
                        // of torn down; it is set back to -1 so the restart happens once.
                        if (ContentService.GetService().IsNeedRestartTag == 1)
                        {
                            ContentService.GetService().IsNeedRestartTag = -1;
                            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App)
                            {
                                // Restarting an app share first picks screen-with-audio or
                                // screen-only mode from the content audio setting.
                                ContentService.GetService().DualStreamMode = ConfigService.GetService().EnableContentAudio ? 
                                    DualStreamModeManaged.DUAL_STREAM_MODE_SCREEN_AND_AUDIO : DualStreamModeManaged.DUAL_STREAM_MODE_SCREEN;
                                ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUAL_STREAM_TYPE_LOCAL, 
                                    AnnotationService.GetService().EnableAnnotation);
                            }
                            else
                            {
                                ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUAL_STREAM_TYPE_LOCAL, 
                                    AnnotationService.GetService().EnableAnnotation);
                            }
                        }
                        else
                        {
                            // Without a restart, screen capture stops, the send window closes, the
                            // main window is restored and the stored layout is cleared.
                            ContentService.GetService().StopScreenCapture();
                            view.CloseContentSendWindow();
                            view.NormalWindowAfterExitShare();
                            LayoutService.GetService().CurrentLayoutResult = null;
                        }
                    }
                    else if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal
                    || ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl)
                    {
                        // If the stream went idle and the media share window reports handling the
                        // restart itself, handling ends here, skipping the layout reset below.
                        if (args.State == DualStreamStateManaged.DUAL_STREAM_STATE_IDLE && view.CheckMediaShareWinRestartDualStream() == true)
                        {
                            return;
                        }
                        if (ContentService.GetService().IsNeedRestartTag == 1)
                        {
                            ContentService.GetService().IsNeedRestartTag = -1;
                            ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUAL_STREAM_TYPE_LOCAL, 
                                AnnotationService.GetService().EnableAnnotation);
                        }
                        view.CloseMediaShareWinow();
                    }
                    else if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Camera)
                    {
                        // Camera sharing uses restart tag 2 instead of 1; without it the content
                        // camera is stopped.
                        if (ContentService.GetService().IsNeedRestartTag == 2)
                        {
                            ContentService.GetService().IsNeedRestartTag = -1;
                            ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.DUAL_STREAM_TYPE_LOCAL, 
                                AnnotationService.GetService().EnableAnnotation);
                        }
                        else
                        {
                            VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_CONTENT);
                        }
                        view.CloseShareCameraWin();
                    }
                    else
                    {
                        view.CloseShareCameraWin();
                    }
                    SetContentSendLayout(false);
                    // When idle, a non-audio-only call hides the view only for
                    // ContentOnlyViewModel, while an audio-only call clears the content image.
                    if (args.State == DualStreamStateManaged.DUAL_STREAM_STATE_IDLE)
                    {
                        if (CallService.GetService().DialType != UIDialType.AudioOnly)
                        {
                            if (this is ContentOnlyViewModel)
                            {
                                view.Hide();
                            }
                        }
                        else
                        {
                            ClearContentImage();
                        }
                    }
                }
            }
        }
        public virtual void ClearContentImage() { }
        protected virtual void SetContentSendLayout(bool isContentSend) { }
        public virtual void UpdateRecvAnnoButtonState() { }

        /// <summary>
        /// When the secondary video stream encoder is no longer available while content is being
        /// sent and shown in the layout, a toast is shown for 3000 ms and the annotation window is
        /// closed.
        /// </summary>
        private void OnEncoderCapabilityChanged(EncoderCapabilityChangedEventArgs args)
        {
            if (args.StreamName == VideoStreamNameManaged.VIDEO_STREAM_NAME_VICE && !args.Available)
            {
                if (view.GetContentSendWindowVisibility() == Visibility.Visible &&
                    LayoutService.GetService().IsContentExist(LayoutService.GetService().CurrentLayoutResult))
                {
                    Log.Info("Content alility shortage,close content send.");
                    var tip = Res.GetString("codecContentAlilityShortage");
                    view.ShowToast(tip, ToastLocation.Top, showTime: 3000);
                    view.CloseAnnotationWindow();
                }
            }
        }

        protected virtual void onInOutReminder(InOutReminderManaged info){}
        protected virtual void OnNeedChangeCallMode(CallModeInfoManaged info){}
        
        protected virtual void OnRequestSpeakInfoChanged(RequestSpeakInformationEventArgs args){}
        protected virtual void onVideoLayoutChanged(UILayoutResultManaged info) { }

        /// <summary>
        /// Counterpart of StartAnnotation: shows the pause button again and stops annotation on the
        /// current call.
        /// </summary>
        public void StopAnnotation()
        {   
            view.ContentSendWindowShowPauseButton(true);
            AnnotationService.GetService().StopAnnotation(CallService.GetService().CallIndex);
        }

        public virtual void onCallUrlInfo(CallUrlInfoResponse info, RestAPIResults results) { }

        /// <summary>
        /// Returns false when the disconnect belongs to a call other than the active one; otherwise
        /// clears the active session, resets the watermark to "0" and stops the ring. Returns true
        /// when there is no active session.
        /// </summary>
        protected bool CheckAcSessionWhenDiscon(int callIndex)
        {
            if (CallService.GetService().ActiveCallSession != null)
            {
                if (callIndex != CallService.GetService().ActiveCallSession.mCallIndex)
                {
                    Log.Info("onCallStateChange disconnect callIndex: " + callIndex);
                    return false;
                }
                CallService.GetService().Watermark = "0";
                CallService.GetService().ActiveCallSession = null;
                CallService.GetService().StopPlayRing();
            }
            return true;
        }

        /// <summary>
        /// Resets per-call state in the services after disconnect, so the next call starts as
        /// audio-video with the conference number shown and no meeting, topic or dial number.
        /// </summary>
        public virtual void OnCallStateDisconnected(CallStateEventArgs args)
        {
            AnnotationService.GetService().DisconnectAnnotationWs();
            AiService.GetService().ResetAllELectronicBadge();
            AiService.GetService().IsCallLayoutAiOn = false;
            AccessServerService.GetService().ResetIMStatusInfo();
            CallService.GetService().ResetHostOwnerInfo();
            CallService.GetService().DialType = UIDialType.AudioVideo;
            CallToolBarModel.MeetingPeopleNumber = string.Empty;
            AccountService.GetService().Topic = string.Empty;
            CallService.GetService().DisplayConfNum = true;
            CallService.GetService().IsMeeting = false;
            CallService.GetService().DialNumber = string.Empty;
        }
    }
}
