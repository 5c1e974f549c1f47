/*
 * Re-exposes SDK callbacks as public C# events. Each event has a protected method with a matching
 * signature that invokes it through the ?. operator, so a notification with no subscribers is
 * dropped silently. C# lets only the declaring class invoke a field-like event, so a subclass
 * raises these events through the protected methods. Handlers run synchronously on whichever
 * thread calls the raiser, and an exception thrown by a handler propagates back to that caller.
 */
using System;
using System.Collections.Generic;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// WinXYSDK 回调的事件 (NemoService.WinXYSDKEvents() 返回它, 程序订阅 OnXxx);
    /// WinXYSDKEventConverter 收到回调时调用对应的 protected 方法触发事件.
    /// </summary>
    public class WinXYSDKEvents
    {
        /// <summary>
        /// Each raiser is named after its event without the On prefix; the two exceptions are noted
        /// where they occur.
        /// </summary>
        public event Action<CallStateChangedInfoManaged> OnCallStateUpdated;
        protected void CallStateUpdated(CallStateChangedInfoManaged info)
        {
            // The ?. operator reads the delegate once, so a handler removed mid-call on another
            // thread cannot cause a null reference.
            OnCallStateUpdated?.Invoke(info);
        }

        public event Action<IncomingCallInfoManaged> OnCallInvitation;
        protected void CallInvitation(IncomingCallInfoManaged info)
        {
            OnCallInvitation?.Invoke(info);
        }

        /// <summary>
        /// Same payload type as OnCallInvitation but a separate event, so subscribing to one does
        /// not deliver the other.
        /// </summary>
        public event Action<IncomingCallInfoManaged> OnConfCall;
        protected void ConfCall(IncomingCallInfoManaged info)
        {
            OnConfCall?.Invoke(info);
        }

        /// <summary>
        /// The SDK whiteboard state object is passed through as is; nothing here parses its data.
        /// </summary>
        public event Action<WhiteboardStateInfoManaged> OnWhiteboardStateChanged;
        protected void WhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            OnWhiteboardStateChanged?.Invoke(info);
        }

        /// <summary>
        /// Carries the SDK annotation state, the same type that
        /// AnnotationMgr.onAnnotationStateChanged consumes.
        /// </summary>
        public event Action<AnnotationStateInfoManaged> OnAnnotationStateChanged;
        protected void AnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            OnAnnotationStateChanged?.Invoke(info);
        }

        /// <summary>
        /// Video source request and release are separate events, so a subscriber tracking sources
        /// should handle both.
        /// </summary>
        public event Action<VideoStreamRequestInfoManaged> OnVideoSourceRequested;
        protected void VideoSourceRequested(VideoStreamRequestInfoManaged info)
        {
            OnVideoSourceRequested?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> OnVideoSourceReleased;
        protected void VideoSourceReleased(SourceIDInfoManaged info)
        {
            OnVideoSourceReleased?.Invoke(info);
        }

        /// <summary>
        /// Audio source and audio sink each have a request event and a release event, all carrying
        /// SourceIDInfoManaged.
        /// </summary>
        public event Action<SourceIDInfoManaged> OnAudioSourceRequested;
        protected void AudioSourceRequested(SourceIDInfoManaged info)
        {
            OnAudioSourceRequested?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> OnAudioSourceReleased;
        protected void AudioSourceReleased(SourceIDInfoManaged info)
        {
            OnAudioSourceReleased?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> OnAudioSinkRequested;
        protected void AudioSinkRequested(SourceIDInfoManaged info)
        {
            OnAudioSinkRequested?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> OnAudioSinkReleased;
        protected void AudioSinkReleased(SourceIDInfoManaged info)
        {
            OnAudioSinkReleased?.Invoke(info);
        }

        /// <summary>
        /// CDR reports and general event reports are distinct events with different payload types.
        /// </summary>
        public event Action<CDREventInfoManaged> OnCDRReport;
        protected void CDRReport(CDREventInfoManaged info)
        {
            OnCDRReport?.Invoke(info);
        }

        public event Action<EventReportInfoManaged> OnEventReport;
        protected void EventReport(EventReportInfoManaged info)
        {
            OnEventReport?.Invoke(info);
        }

        /// <summary>
        /// This event carries a UI layout result, while OnVideoStreamChanged below carries layout
        /// change info; the two are raised independently.
        /// </summary>
        public event Action<UILayoutResultManaged> OnVideoStreamChangedUI;
        protected void VideoStreamChangedUI(UILayoutResultManaged info)
        {
            OnVideoStreamChangedUI?.Invoke(info);
        }

        public event Action<LayoutChangedInfoManaged> OnVideoStreamChanged;
        protected void VideoStreamChanged(LayoutChangedInfoManaged info)
        {
            OnVideoStreamChanged?.Invoke(info);
        }

        /// <summary>
        /// Forwards a mic volume request; this class applies no volume itself.
        /// </summary>
        public event Action<MicVolumeInfoManaged> OnSetMicVolumeRequest;
        protected void SetMicVolumeRequest(MicVolumeInfoManaged info)
        {
            OnSetMicVolumeRequest?.Invoke(info);
        }

        public event Action<MediaFileEventArgMananged> OnMediaFileEvent;
        protected void MediaFileEvent(MediaFileEventArgMananged arg)
        {
            OnMediaFileEvent?.Invoke(arg);
        }

        /// <summary>
        /// The raw message bytes and the isSurv flag are passed in that order; the array is not
        /// copied, so handlers see the caller's buffer.
        /// </summary>
        public event Action<byte[], bool> OnCallMsgSendRequest;
        protected void CallMsgSendRequest(byte[] info, bool isSurv)
        {
            OnCallMsgSendRequest?.Invoke(info, isSurv);
        }

        public event Action<CallExceptionInfoManaged> OnCallException;
        protected void CallException(CallExceptionInfoManaged info)
        {
            OnCallException?.Invoke(info);
        }

        /// <summary>
        /// Recording state change, operation ack and state notification are separate events, each
        /// with its own payload.
        /// </summary>
        public event Action<RecordStateChangedManaged> OnRecordingStateChanged;
        protected void RecordingStateChanged(RecordStateChangedManaged info)
        {
            OnRecordingStateChanged?.Invoke(info);
        }

        /// <summary>
        /// The ack arrives as a raw string, and any parsing is left to the handler.
        /// </summary>
        public event Action<string> OnOperateRecordAck;
        protected void OperateRecordAck(string ack)
        {
            OnOperateRecordAck?.Invoke(ack);
        }

        public event Action<RecordStateNotifyManaged> OnRecordingStateNotification;
        protected void RecordingStateNotification(RecordStateNotifyManaged info)
        {
            OnRecordingStateNotification?.Invoke(info);
        }

        public event Action<ConfereeStateInfoManaged> OnConfereeStateChanged;
        protected void ConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            OnConfereeStateChanged?.Invoke(info);
        }

        /// <summary>
        /// Differs from OnEventReport above by its payload type, CallEventReportInfoManaged.
        /// </summary>
        public event Action<CallEventReportInfoManaged> OnCallEventReport;
        protected void CallEventReport(CallEventReportInfoManaged info)
        {
            OnCallEventReport?.Invoke(info);
        }

        public event Action<CallReplaceInfoManaged> OnCallReplace;
        protected void CallReplace(CallReplaceInfoManaged info)
        {
            OnCallReplace?.Invoke(info);
        }

        public event Action<ConfMgmtInfoManaged> OnConfMgmtStateChanged;
        protected void ConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            OnConfMgmtStateChanged?.Invoke(info);
        }

        public event Action<VideoExceptionInfoManaged> OnVideoInputException;
        protected void VideoInputException(VideoExceptionInfoManaged info)
        {
            OnVideoInputException?.Invoke(info);
        }

        /// <summary>
        /// The arguments are the call index and the hold flag, in that order.
        /// </summary>
        public event Action<int, bool> OnHoldMedia;
        protected void HoldMedia(int callIndex, bool onHold)
        {
            OnHoldMedia?.Invoke(callIndex, onHold);
        }

        /// <summary>
        /// The level is passed as a plain int, with no range check here.
        /// </summary>
        public event Action<int> OnNetworkIndicatorLevel;
        protected void NetworkIndicatorLevel(int level)
        {
            OnNetworkIndicatorLevel?.Invoke(level);
        }

        /// <summary>
        /// Call index, start flag and uri are passed through unchecked; the uri can be whatever the
        /// caller supplies, including null.
        /// </summary>
        public event Action<int, bool, string> OnLiveStatusNotification;
        protected void LiveStatusNotification(int callIndex, bool isStart, string uri)
        {
            OnLiveStatusNotification?.Invoke(callIndex, isStart, uri);
        }

        /// <summary>
        /// Roster changes and conference info changes are separate events.
        /// </summary>
        public event Action<RosterInfoManaged> OnRosterChanged;
        protected void RosterChanged(RosterInfoManaged rosterinfo)
        {
            OnRosterChanged?.Invoke(rosterinfo);
        }

        public event Action<ConfInfoManaged> OnConfInfoChanged;
        protected void ConfInfoChanged(ConfInfoManaged info)
        {
            OnConfInfoChanged?.Invoke(info);
        }

        /// <summary>
        /// The IM notification object is forwarded unchanged.
        /// </summary>
        public event Action<IMNotificationManaged> OnIMNotification;
        protected void IMNotification(IMNotificationManaged info)
        {
            OnIMNotification?.Invoke(info);
        }

        /// <summary>
        /// Parameterless events such as this one carry no payload, so handlers must read any state
        /// they need elsewhere.
        /// </summary>
        public event Action OnFileReady;
        protected void FileReady()
        {
            OnFileReady?.Invoke();
        }

        public event Action OnRecordExpired;
        protected void RecordExpired()
        {
            OnRecordExpired?.Invoke();
        }

        /// <summary>
        /// Carries AI parameters, unlike the parameterless OnFaceDetected below.
        /// </summary>
        public event Action<AIParamManaged> OnAiFaceRecv;
        protected void AiFaceRecv(AIParamManaged info)
        {
            OnAiFaceRecv?.Invoke(info);
        }

        /// <summary>
        /// Face, motion, howling and mic clipping detections are four separate parameterless
        /// events.
        /// </summary>
        public event Action OnFaceDetected;
        protected void FaceDetected()
        {
            OnFaceDetected?.Invoke();
        }

        public event Action OnMotionDetected;
        protected void MotionDetected()
        {
            OnMotionDetected?.Invoke();
        }

        public event Action OnHowlingDetected;
        protected void HowlingDetected()
        {
            OnHowlingDetected?.Invoke();
        }

        public event Action OnMicClippingDetected;
        protected void MicClippingDetected()
        {
            OnMicClippingDetected?.Invoke();
        }

        /// <summary>
        /// The mic array's best-mic info is passed through unchanged.
        /// </summary>
        public event Action<MicArrayBestMicInfoManaged> OnMicArrayBestMicChanged;
        protected void MicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            OnMicArrayBestMicChanged?.Invoke(info);
        }

        /// <summary>
        /// Carries a CameraOperateManaged, whereas the stop events for motor, zoom and tilt below
        /// carry nothing.
        /// </summary>
        public event Action<CameraOperateManaged> OnStartMotor;
        protected void StartMotor(CameraOperateManaged info)
        {
            OnStartMotor?.Invoke(info);
        }

        public event Action OnUdpBlockReport;
        protected void UdpBlockReport()
        {
            OnUdpBlockReport?.Invoke();
        }

        public event Action OnStopMotor;
        protected void StopMotor()
        {
            OnStopMotor?.Invoke();
        }

        public event Action OnStopZoom;
        protected void StopZoom()
        {
            OnStopZoom?.Invoke();
        }

        public event Action OnStopTiltCamera;
        protected void StopTiltCamera()
        {
            OnStopTiltCamera?.Invoke();
        }

        public event Action OnUploadFile;
        protected void UploadFile()
        {
            OnUploadFile?.Invoke();
        }

        /// <summary>
        /// EV bias change and reset carry no value, so the new bias is not delivered with them.
        /// </summary>
        public event Action OnEVBiasChange;
        protected void EVBiasChange()
        {
            OnEVBiasChange?.Invoke();
        }

        public event Action OnEVBiasReset;
        protected void EVBiasReset()
        {
            OnEVBiasReset?.Invoke();
        }

        /// <summary>
        /// The status is a plain int, and its values are not interpreted here.
        /// </summary>
        public event Action<int> OnVideoStatusChange;
        protected void VideoStatusChange(int status)
        {
            OnVideoStatusChange?.Invoke(status);
        }

        /// <summary>
        /// The relay info, media exception and dummy key frame request events take no arguments.
        /// </summary>
        public event Action OnRelayInfoChanged;
        protected void RelayInfoChanged()
        {
            OnRelayInfoChanged?.Invoke();
        }

        public event Action OnMediaException;
        protected void MediaException()
        {
            OnMediaException?.Invoke();
        }

        public event Action OnDummyKeyFrameRequest;
        protected void DummyKeyFrameRequest()
        {
            OnDummyKeyFrameRequest?.Invoke();
        }

        /// <summary>
        /// Four arguments, in order: call index, state, mode and reason string.
        /// </summary>
        public event Action<int, DualStreamStateManaged, DualStreamModeManaged, string> OnDualStreamStateChanged;
        protected void DualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
            OnDualStreamStateChanged?.Invoke(callIndex, state, mode, reason);
        }

        /// <summary>
        /// The error code arrives as a string, not as a number or an enum.
        /// </summary>
        public event Action<string> OnSocksProxyValidateCompleted;
        protected void SocksProxyValidateCompleted(string errorCode)
        {
            OnSocksProxyValidateCompleted?.Invoke(errorCode);
        }

        /// <summary>
        /// The layout comes as a raw string; no SurveillanceStatus or other parsing happens here.
        /// </summary>
        public event Action<string> OnSurveillanceLayoutInfoChanged;
        protected void SurveillanceLayoutInfoChanged(string layoutStr)
        {
            OnSurveillanceLayoutInfoChanged?.Invoke(layoutStr);
        }

        /// <summary>
        /// Broadcast content is forwarded as an unparsed string.
        /// </summary>
        public event Action<string> OnBroadcastRecv;
        protected void BroadcastRecv(string info)
        {
            OnBroadcastRecv?.Invoke(info);
        }

        /// <summary>
        /// The inspection info object is forwarded unchanged.
        /// </summary>
        public event Action<InspectionInfoManaged> OnInspectionInfoChange;
        protected void InspectionInfoChange(InspectionInfoManaged info)
        {
            OnInspectionInfoChange?.Invoke(info);
        }

        /// <summary>
        /// Extra-stream state, video received and video removed are three events; the last two
        /// share ExStreamVideoInfoManaged.
        /// </summary>
        public event Action<ExStreamStateManaged> OnExStreamStateChanged;
        protected void ExStreamStateChanged(ExStreamStateManaged info)
        {
            OnExStreamStateChanged?.Invoke(info);
        }

        public event Action<ExStreamVideoInfoManaged> OnExStreamVideoReceived;
        protected void ExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            OnExStreamVideoReceived?.Invoke(info);
        }

        public event Action<ExStreamVideoInfoManaged> OnExStreamVideoRemoved;
        protected void ExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            OnExStreamVideoRemoved?.Invoke(info);
        }

        /// <summary>
        /// The first flag is bFrozen and the second is bPureColor; both can be true in a single
        /// raise.
        /// </summary>
        public event Action<bool, bool> OnVideoInputAbnormalDetected;
        protected void VideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
        {
            OnVideoInputAbnormalDetected?.Invoke(bFrozen, bPureColor);
        }

        /// <summary>
        /// Stream name first, then the availability flag.
        /// </summary>
        public event Action<VideoStreamNameManaged, bool> OnEncoderCapabilityChanged;
        protected void EncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available)
        {
            OnEncoderCapabilityChanged?.Invoke(streamName, available);
        }

        public event Action<VideoStreamInfoManagedAnnotation> OnVideoStreamInfo;
        protected void VideoStreamInfo(VideoStreamInfoManagedAnnotation info)
        {
            OnVideoStreamInfo?.Invoke(info);
        }

        /// <summary>
        /// The SDK reminder object is forwarded whole; this class reads none of its fields.
        /// </summary>
        public event Action<InOutReminderManaged> OnInOutReminder;
        protected void InOutReminder(InOutReminderManaged inOutObj)
        {
            OnInOutReminder?.Invoke(inOutObj);
        }

        /// <summary>
        /// Exception to the naming rule: this event is raised by NeedChangeCallMode, and its name
        /// ends in Event.
        /// </summary>
        public event Action<CallModeInfoManaged> OnNeedChangeCallModeEvent;
        protected void NeedChangeCallMode(CallModeInfoManaged info)
        {
            OnNeedChangeCallModeEvent?.Invoke(info);
        }

        /// <summary>
        /// Call index and an info string, passed through as given.
        /// </summary>
        public event Action<int, string> OnRequestSpeakInfoChanged;
        protected void RequestSpeakInfoChanged(int callIndex, string info)
        {
            OnRequestSpeakInfoChanged?.Invoke(callIndex, info);
        }

        /// <summary>
        /// Audio format values and a raw pointer with its length go to handlers; no buffer is
        /// copied here, so handlers read native memory through dataPtr and must treat dataLen as
        /// its size.
        /// </summary>
        public event Action<bool, UInt32, UInt32, UInt32, UInt32, UInt64, IntPtr, UInt32> OnMicDataByAEReady;
        protected void MicDataByAEReady(bool isFloat, UInt32 samplesPerSec, UInt32 numChannels, UInt32 bitsPerSample, UInt32 containerSize, UInt64 timeStamp, IntPtr dataPtr, UInt32 dataLen)
        {
            OnMicDataByAEReady?.Invoke(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
        }

        /// <summary>
        /// Exception to the naming rule: this event is raised by HandleCurrentSpeakers, which hands
        /// over the same list instance rather than a copy.
        /// </summary>
        public event Action<IList<SpeakersInfoPutManaged>> OnCurrentSpeakers;
        protected void HandleCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList)
        {
            OnCurrentSpeakers?.Invoke(speakersList);
        }
    }
}
