// Stands in for the native media SDK's managed wrapper (WinXYSDK): the callback interfaces (the methods the project's
// implementers carry: WinXYSDKEventConverter, NativeMediaEventConverter, NetworkService) and the log delegate.
using System;
using System.Collections.Generic;

namespace WinXYSDK
{
    public delegate void LoggerDelegate(int level, string tag, string text);

    public interface IWinXYSDKCallbacks
    {
        void onCallStateUpdated(CallStateChangedInfoManaged info);
        void onCallInvitation(IncomingCallInfoManaged info);
        void onConfCall(IncomingCallInfoManaged info);
        void onWhiteboardStateChanged(WhiteboardStateInfoManaged info);
        void onAnnotationStateChanged(AnnotationStateInfoManaged info);
        void onVideoSourceRequested(VideoStreamRequestInfoManaged info);
        void onVideoSourceReleased(SourceIDInfoManaged info);
        void onAudioSourceRequested(SourceIDInfoManaged info);
        void onAudioSourceReleased(SourceIDInfoManaged info);
        void onAudioSinkRequested(SourceIDInfoManaged info);
        void onAudioSinkReleased(SourceIDInfoManaged info);
        void onCDRReport(CDREventInfoManaged info);
        void onEventReport(EventReportInfoManaged info);
        void onVideoStreamChanged(UILayoutResultManaged info);
        void onVideoStreamChanged(LayoutChangedInfoManaged info);
        void onSetMicVolumeRequest(MicVolumeInfoManaged info);
        void onMediaFileEvent(MediaFileEventArgMananged arg);
        void onCallMsgSendRequest(byte[] info, bool isSurv);
        void onCallException(CallExceptionInfoManaged info);
        void onRecordingStateChanged(RecordStateChangedManaged info);
        void onOperateRecordAck(string ack);
        void onRecordingStateNotification(RecordStateNotifyManaged info);
        void onConfereeStateChanged(ConfereeStateInfoManaged info);
        void onCallEventReport(CallEventReportInfoManaged info);
        void onCallReplace(CallReplaceInfoManaged info);
        void onConfMgmtStateChanged(ConfMgmtInfoManaged info);
        void onVideoInputException(VideoExceptionInfoManaged info);
        void onHoldMedia(int callIndex, bool onHold);
        void onNetworkIndicatorLevel(int level);
        void onLiveStatusNotification(int callIndex, bool isStart, string uri);
        void onRosterChanged(RosterInfoManaged rosterinfo);
        void onConfInfoChanged(ConfInfoManaged info);
        void onIMNotification(IMNotificationManaged info);
        void onFileReady();
        void onRecordExpired();
        void onAiFaceRecv(AIParamManaged info);
        void onFaceDetected();
        void onMotionDetected();
        void onHowlingDetected();
        void onMicClippingDetected();
        void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info);
        void onStartMotor(CameraOperateManaged info);
        void onUdpBlockReport();
        void onStopMotor();
        void onStopZoom();
        void onStopTiltCamera();
        void onUploadFile();
        void onEVBiasChange();
        void onEVBiasReset();
        void onVideoStatusChange(int status);
        void onRelayInfoChanged();
        void onMediaException();
        void onDummyKeyFrameRequest();
        void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason);
        void onSocksProxyValidateCompleted(string errorCode);
        void onSurveillanceLayoutInfoChanged(string layoutStr);
        void onBroadcastRecv(string info);
        void onInspectionInfoChange(InspectionInfoManaged info);
        void onExStreamStateChanged(ExStreamStateManaged info);
        void onExStreamVideoReceived(ExStreamVideoInfoManaged info);
        void onExStreamVideoRemoved(ExStreamVideoInfoManaged info);
        void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor);
        void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available);
        void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info);
        void onInOutReminder(InOutReminderManaged inOutObj);
        void OnNeedChangeCallMode(CallModeInfoManaged info);
        void onInformation(int callIndex, string info);
        void onMicDataByAEReady(bool isFloat, UInt32 samplesPerSec, UInt32 numChannels, UInt32 bitsPerSample, UInt32 containerSize, UInt64 timeStamp, IntPtr dataPtr, UInt32 dataLen);
        void OnReconnectWsReq();
        void onCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList);
    }

    public interface INativeMediaCallbacks
    {
        void onAudioDeviceReset(AudioDeviceTypeManaged type, AudioDeviceParamManaged param);
        void onAudioVolumeChanged(AudioDeviceTypeManaged type, bool changedBySelf);
        void onAudioClientEvent(AudioClientEventManaged evt, AudioDeviceTypeManaged audioDevtype, AudioEndpointOrdinalManaged ordinal, bool isLoopbackCap);
        void onMediaDeviceChanged(MediaDevEventParamManaged evtParam);
        void onCameraCardHasContent(bool hasContent);
        void onMediaDeviceError(MediaDevErrorParamManaged errParam);
        void onMicConnectionStatusChanged(MicConnectionStatusManaged statusParam);
        void onVideoCaptureEvent(VideoCaptureDevEventManaged evt, VideoCaptureDevEventParamManaged param);
        void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused);
    }

    public interface IWinNetToolCallbacks
    {
        void oBwTestResult(BwTestResultManaged result);
        void onBwTestException(BwTestExceptionManaged exception);
        void onComplete();
        void onDisplay(DisplayManaged display);
        void onPingException(PingExceptionManaged exception);
        void onPingResult(PingResultManaged result);
        void onStatInfo(StateInfoManaged stateInfo);
        void onTracerouteResult(TracerouteResultManaged result);
    }

    // named only by `using static WinXYSDK.Constant_csharp`
    public static class Constant_csharp
    {
    }
}
