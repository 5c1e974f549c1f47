/*
 * Bridges WinXYSDK callbacks to two audiences: the inherited WinXYSDKEvents members, and the
 * INemoServiceObserver given at construction, cast to IWinXYSDKCallbacks on each call. There are
 * two routes. For most callbacks, the on* interface method calls the inherited member and then the
 * observer with the same arguments. For call state, invitations, conference calls, whiteboard and
 * annotation state, source and sink requests and releases, reports, layout changes, mic volume,
 * media file events and call messages, the on* method only raises a service event, and a separate
 * ToEvent method must be called to reach the inherited member and the observer.
 */
using System;
using System.Collections.Generic;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// Implements IWinXYSDKCallbacks, so it can be registered wherever that callback interface is
    /// expected. It holds no state beyond the observer and the service events.
    /// </summary>
    public class WinXYSDKEventConverter : WinXYSDKEvents, IWinXYSDKCallbacks
    {
        /// <summary>
        /// Protected and not readonly, so derived classes can swap the target, and each forwarding
        /// call re-casts it, so a replacement takes effect on the next callback. A null observer,
        /// or one that does not implement IWinXYSDKCallbacks, makes every forwarding call throw
        /// NullReferenceException.
        /// </summary>
        protected INemoServiceObserver observer;
        public WinXYSDKEventConverter(INemoServiceObserver galvelioServiceObserver)
        {
            this.observer = galvelioServiceObserver;
        }
        /// <summary>
        /// Only onCallStateUpdated raises this event. The inherited CallStateUpdated and the
        /// observer are reached only when CallStateUpdatedToEvent is invoked.
        /// </summary>
        public event Action<CallStateChangedInfoManaged> CallStateUpdatedServiceEvent;
        /// <summary>
        /// The inherited member runs first, then the observer's onCallStateUpdated. That is the
        /// observer's method, not this class's, so this call does not re-raise
        /// CallStateUpdatedServiceEvent.
        /// </summary>
        public void CallStateUpdatedToEvent(CallStateChangedInfoManaged info)
        {
            CallStateUpdated(info);
            (this.observer as IWinXYSDKCallbacks).onCallStateUpdated(info);
        }
        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {
            CallStateUpdatedServiceEvent?.Invoke(info);
        }

        /// <summary>
        /// Invitations follow the same two-step route: onCallInvitation raises this event, and
        /// CallInvitationToEvent forwards to the inherited CallInvitation and then to the observer.
        /// </summary>
        public event Action<IncomingCallInfoManaged> CallInvitationServiceEvent;
        public void CallInvitationToEvent(IncomingCallInfoManaged info)
        {
            CallInvitation(info);
            (this.observer as IWinXYSDKCallbacks).onCallInvitation(info);
        }
        public void onCallInvitation(IncomingCallInfoManaged info)
        {
            CallInvitationServiceEvent?.Invoke(info);
        }

        /// <summary>
        /// onConfCall carries the same IncomingCallInfoManaged type as an invitation but goes to
        /// its own event, inherited member and observer method, so handlers of one never see the
        /// other.
        /// </summary>
        public event Action<IncomingCallInfoManaged> ConfCallServiceEvent;
        public void ConfCallToEvent(IncomingCallInfoManaged info)
        {
            ConfCall(info);
            (this.observer as IWinXYSDKCallbacks).onConfCall(info);
        }
        public void onConfCall(IncomingCallInfoManaged info)
        {
            ConfCallServiceEvent?.Invoke(info);
        }

        public event Action<WhiteboardStateInfoManaged> WhiteboardStateChangedServiceEvent;
        public void WhiteboardStateChangedToEvent(WhiteboardStateInfoManaged info)
        {
            WhiteboardStateChanged(info);
            (this.observer as IWinXYSDKCallbacks).onWhiteboardStateChanged(info);
        }
        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            WhiteboardStateChangedServiceEvent?.Invoke(info);
        }

        public event Action<AnnotationStateInfoManaged> AnnotationStateChangedServiceEvent;
        public void AnnotationStateChangedToEvent(AnnotationStateInfoManaged info)
        {
            AnnotationStateChanged(info);
            (this.observer as IWinXYSDKCallbacks).onAnnotationStateChanged(info);
        }
        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            AnnotationStateChangedServiceEvent?.Invoke(info);
        }

        /// <summary>
        /// Each request and release, from here through AudioSinkReleased, has its own service
        /// event, ToEvent method and observer callback. All except this video request carry a
        /// SourceIDInfoManaged.
        /// </summary>
        public event Action<VideoStreamRequestInfoManaged> VideoSourceRequestedServiceEvent;
        public void VideoSourceRequestedToEvent(VideoStreamRequestInfoManaged info)
        {
            VideoSourceRequested(info);
            (this.observer as IWinXYSDKCallbacks).onVideoSourceRequested(info);
        }
        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info)
        {
            VideoSourceRequestedServiceEvent?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> VideoSourceReleasedServiceEvent;
        public void VideoSourceReleasedToEvent(SourceIDInfoManaged info)
        {
            VideoSourceReleased(info);
            (this.observer as IWinXYSDKCallbacks).onVideoSourceReleased(info);
        }
        public void onVideoSourceReleased(SourceIDInfoManaged info)
        {
            VideoSourceReleasedServiceEvent?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> AudioSourceRequestedServiceEvent;
        public void AudioSourceRequestedToEvent(SourceIDInfoManaged info)
        {
            AudioSourceRequested(info);
            (this.observer as IWinXYSDKCallbacks).onAudioSourceRequested(info);
        }
        public void onAudioSourceRequested(SourceIDInfoManaged info)
        {
            AudioSourceRequestedServiceEvent?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> AudioSourceReleasedServiceEvent;
        public void AudioSourceReleasedToEvent(SourceIDInfoManaged info)
        {
            AudioSourceReleased(info);
            (this.observer as IWinXYSDKCallbacks).onAudioSourceReleased(info);
        }
        public void onAudioSourceReleased(SourceIDInfoManaged info)
        {
            AudioSourceReleasedServiceEvent?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> AudioSinkRequestedServiceEvent;
        public void AudioSinkRequestedToEvent(SourceIDInfoManaged info)
        {
            AudioSinkRequested(info);
            (this.observer as IWinXYSDKCallbacks).onAudioSinkRequested(info);
        }
        public void onAudioSinkRequested(SourceIDInfoManaged info)
        {
            AudioSinkRequestedServiceEvent?.Invoke(info);
        }

        public event Action<SourceIDInfoManaged> AudioSinkReleasedServiceEvent;
        public void AudioSinkReleasedToEvent(SourceIDInfoManaged info)
        {
            AudioSinkReleased(info);
            (this.observer as IWinXYSDKCallbacks).onAudioSinkReleased(info);
        }
        public void onAudioSinkReleased(SourceIDInfoManaged info)
        {
            AudioSinkReleasedServiceEvent?.Invoke(info);
        }

        /// <summary>
        /// Call detail records take the same two-step route. With no subscriber to
        /// CDRReportServiceEvent, onCDRReport does nothing, because the null-conditional invoke
        /// skips an empty event.
        /// </summary>
        public event Action<CDREventInfoManaged> CDRReportServiceEvent;
        public void CDRReportToEvent(CDREventInfoManaged info)
        {
            CDRReport(info);
            (this.observer as IWinXYSDKCallbacks).onCDRReport(info);
        }
        public void onCDRReport(CDREventInfoManaged info)
        {
            CDRReportServiceEvent?.Invoke(info);
        }

        public event Action<EventReportInfoManaged> EventReportServiceEvent;
        public void EventReportToEvent(EventReportInfoManaged info)
        {
            EventReport(info);
            (this.observer as IWinXYSDKCallbacks).onEventReport(info);
        }
        public void onEventReport(EventReportInfoManaged info)
        {
            EventReportServiceEvent?.Invoke(info);
        }

        /// <summary>
        /// There are two overloads of onVideoStreamChanged, chosen by argument type: a
        /// UILayoutResultManaged goes to VideoStreamChangedUIServiceEvent, and a
        /// LayoutChangedInfoManaged goes to VideoStreamChangedServiceEvent.
        /// </summary>
        public event Action<UILayoutResultManaged> VideoStreamChangedUIServiceEvent;
        /// <summary>
        /// Calls the inherited VideoStreamChangedUI, then the observer's onVideoStreamChanged.
        /// Overload resolution on UILayoutResultManaged picks the observer's UI overload even
        /// though that method name lacks UI.
        /// </summary>
        public void VideoStreamChangedUIToEvent(UILayoutResultManaged info)
        {
            VideoStreamChangedUI(info);
            (this.observer as IWinXYSDKCallbacks).onVideoStreamChanged(info);
        }
        public void onVideoStreamChanged(UILayoutResultManaged info)
        {
            VideoStreamChangedUIServiceEvent?.Invoke(info);
        }
       
        public event Action<LayoutChangedInfoManaged> VideoStreamChangedServiceEvent;
        public void VideoStreamChangedToEvent(LayoutChangedInfoManaged info)
        {
            VideoStreamChanged(info);
            (this.observer as IWinXYSDKCallbacks).onVideoStreamChanged(info);
        }
        public void onVideoStreamChanged(LayoutChangedInfoManaged info)
        {
            VideoStreamChangedServiceEvent?.Invoke(info);
        }

        /// <summary>
        /// A mic volume request uses the two-step route as well, so the inherited
        /// SetMicVolumeRequest runs only when SetMicVolumeRequestToEvent is called.
        /// </summary>
        public event Action<MicVolumeInfoManaged> SetMicVolumeRequestServiceEvent;
        public void SetMicVolumeRequestToEvent(MicVolumeInfoManaged info)
        {
            SetMicVolumeRequest(info);
            (this.observer as IWinXYSDKCallbacks).onSetMicVolumeRequest(info);
        }
        public void onSetMicVolumeRequest(MicVolumeInfoManaged info)
        {
            SetMicVolumeRequestServiceEvent?.Invoke(info);
        }

        public event Action<MediaFileEventArgMananged> MediaFileEventServiceEvent;
        public void MediaFileEventToEvent(MediaFileEventArgMananged arg)
        {
            MediaFileEvent(arg);
            (this.observer as IWinXYSDKCallbacks).onMediaFileEvent(arg);
        }
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
            MediaFileEventServiceEvent?.Invoke(arg);
        }

        /// <summary>
        /// Unlike the other service events, this one has no Service in its name and carries two
        /// values: the byte array reference and the isSurv flag. Both reach subscribers, the
        /// inherited member and the observer as received.
        /// </summary>
        public event Action<byte[],bool> CallMsgSendRequestEvent;
        public void CallMsgSendRequestToEvent(byte[] info, bool isSurv)
        {
            CallMsgSendRequest(info, isSurv);
            (this.observer as IWinXYSDKCallbacks).onCallMsgSendRequest(info, isSurv);
        }
        public void onCallMsgSendRequest(byte[] info, bool isSurv)
        {
            CallMsgSendRequestEvent?.Invoke(info, isSurv);
        }

        /// <summary>
        /// From here on, each callback has a single route: the inherited member is called first and
        /// the observer second, with no service event between them and no ToEvent counterpart.
        /// </summary>
        public void onCallException(CallExceptionInfoManaged info)
        {
            CallException(info);
            (this.observer as IWinXYSDKCallbacks).onCallException(info);
        }

        public void onRecordingStateChanged(RecordStateChangedManaged info)
        {
            RecordingStateChanged(info);
            (this.observer as IWinXYSDKCallbacks).onRecordingStateChanged(info);
        }

        /// <summary>
        /// The acknowledgement string is forwarded as received, so a null string reaches both
        /// targets as null.
        /// </summary>
        public void onOperateRecordAck(string ack)
        {
            OperateRecordAck(ack);

            (this.observer as IWinXYSDKCallbacks).onOperateRecordAck(ack);
        }

        public void onRecordingStateNotification(RecordStateNotifyManaged info)
        {
            RecordingStateNotification(info);
            (this.observer as IWinXYSDKCallbacks).onRecordingStateNotification(info);
        }

        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
            ConfereeStateChanged(info);
            (this.observer as IWinXYSDKCallbacks).onConfereeStateChanged(info);
        }

        public void onCallEventReport(CallEventReportInfoManaged info)
        {
            CallEventReport(info);
            (this.observer as IWinXYSDKCallbacks).onCallEventReport(info);
        }

        public void onCallReplace(CallReplaceInfoManaged info)
        {
            CallReplace(info);
            (this.observer as IWinXYSDKCallbacks).onCallReplace(info);
        }

        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            ConfMgmtStateChanged(info);
            (this.observer as IWinXYSDKCallbacks).onConfMgmtStateChanged(info);
        }


        public void onVideoInputException(VideoExceptionInfoManaged info)
        {
            VideoInputException(info);
            (this.observer as IWinXYSDKCallbacks).onVideoInputException(info);
        }

        public void onHoldMedia(int callIndex, bool onHold)
        {
            HoldMedia(callIndex, onHold);
            (this.observer as IWinXYSDKCallbacks).onHoldMedia(callIndex, onHold);
        }

        public void onNetworkIndicatorLevel(int level)
        {
            NetworkIndicatorLevel(level);
            (this.observer as IWinXYSDKCallbacks).onNetworkIndicatorLevel(level);
        }

        /// <summary>
        /// callIndex, isStart and uri go to both targets in the same order. This method neither
        /// checks the index nor inspects the uri.
        /// </summary>
        public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
        {
            LiveStatusNotification(callIndex, isStart, uri);
            (this.observer as IWinXYSDKCallbacks).onLiveStatusNotification(callIndex, isStart, uri);
        }

        public void onRosterChanged(RosterInfoManaged rosterinfo)
        {
            RosterChanged(rosterinfo);
            (this.observer as IWinXYSDKCallbacks).onRosterChanged(rosterinfo);
        }

        public void onConfInfoChanged(ConfInfoManaged info)
        {
            ConfInfoChanged(info);
            (this.observer as IWinXYSDKCallbacks).onConfInfoChanged(info);
        }

        public void onIMNotification(IMNotificationManaged info)
        {
            IMNotification(info);
            (this.observer as IWinXYSDKCallbacks).onIMNotification(info);
        }


        /// <summary>
        /// Parameterless notifications such as this one and the detection and motor callbacks below
        /// carry no data, so the inherited member and the observer learn only that the event
        /// happened.
        /// </summary>
        public void onFileReady()
        {
            FileReady();
            (this.observer as IWinXYSDKCallbacks).onFileReady();
        }

        public void onRecordExpired()
        {
            RecordExpired();
            (this.observer as IWinXYSDKCallbacks).onRecordExpired();
        }

        public void onAiFaceRecv(AIParamManaged info)
        {
            AiFaceRecv(info);
            (this.observer as IWinXYSDKCallbacks).onAiFaceRecv(info);
        }

        public void onFaceDetected()
        {
            FaceDetected();
            (this.observer as IWinXYSDKCallbacks).onFaceDetected();
        }

        public void onMotionDetected()
        {
            MotionDetected();
            (this.observer as IWinXYSDKCallbacks).onMotionDetected();
        }

        public void onHowlingDetected()
        {
            HowlingDetected();
            (this.observer as IWinXYSDKCallbacks).onHowlingDetected();
        }

        public void onMicClippingDetected()
        {
            MicClippingDetected();
            (this.observer as IWinXYSDKCallbacks).onMicClippingDetected();
        }

        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            MicArrayBestMicChanged(info);
            (this.observer as IWinXYSDKCallbacks).onMicArrayBestMicChanged(info);
        }

        public void onStartMotor(CameraOperateManaged info)
        {
            StartMotor(info);

            (this.observer as IWinXYSDKCallbacks).onStartMotor(info);
        }

        public void onUdpBlockReport()
        {
            UdpBlockReport();
            (this.observer as IWinXYSDKCallbacks).onUdpBlockReport();
        }

        public void onStopMotor()
        {
            StopMotor();
            (this.observer as IWinXYSDKCallbacks).onStopMotor();
        }

        public void onStopZoom()
        {
            StopZoom();
            (this.observer as IWinXYSDKCallbacks).onStopZoom();
        }

        public void onStopTiltCamera()
        {
            StopTiltCamera();
            (this.observer as IWinXYSDKCallbacks).onStopTiltCamera();
        }

        public void onUploadFile()
        {
            UploadFile();
            (this.observer as IWinXYSDKCallbacks).onUploadFile();
        }

        public void onEVBiasChange()
        {
            EVBiasChange();
            (this.observer as IWinXYSDKCallbacks).onEVBiasChange();
        }

        public void onEVBiasReset()
        {
            EVBiasReset();
            (this.observer as IWinXYSDKCallbacks).onEVBiasReset();
        }

        public void onVideoStatusChange(int status)
        {
            VideoStatusChange(status);
            (this.observer as IWinXYSDKCallbacks).onVideoStatusChange(status);
        }

        public void onRelayInfoChanged()
        {
            RelayInfoChanged();
            (this.observer as IWinXYSDKCallbacks).onRelayInfoChanged();
        }

        public void onMediaException()
        {
            MediaException();
            (this.observer as IWinXYSDKCallbacks).onMediaException();
        }

        public void onDummyKeyFrameRequest()
        {
            DummyKeyFrameRequest();
            (this.observer as IWinXYSDKCallbacks).onDummyKeyFrameRequest();
        }

        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
            DualStreamStateChanged(callIndex, state, mode, reason);
            (this.observer as IWinXYSDKCallbacks).onDualStreamStateChanged(callIndex, state, mode, reason);
        }

        /// <summary>
        /// The error code arrives as a string and is forwarded without parsing.
        /// </summary>
        public void onSocksProxyValidateCompleted(string errorCode)
        {
            SocksProxyValidateCompleted(errorCode);
            (this.observer as IWinXYSDKCallbacks).onSocksProxyValidateCompleted(errorCode);
        }

        public void onSurveillanceLayoutInfoChanged(string layoutStr)
        {
            SurveillanceLayoutInfoChanged(layoutStr);
            (this.observer as IWinXYSDKCallbacks).onSurveillanceLayoutInfoChanged(layoutStr);
        }

        public void onBroadcastRecv(string info)
        {
            BroadcastRecv(info);
            (this.observer as IWinXYSDKCallbacks).onBroadcastRecv(info);
        }

        public void onInspectionInfoChange(InspectionInfoManaged info)
        {
            InspectionInfoChange(info);
            (this.observer as IWinXYSDKCallbacks).onInspectionInfoChange(info);
        }

        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
            ExStreamStateChanged(info);
            (this.observer as IWinXYSDKCallbacks).onExStreamStateChanged(info);
        }

        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            ExStreamVideoReceived(info);
            (this.observer as IWinXYSDKCallbacks).onExStreamVideoReceived(info);
        }

        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            ExStreamVideoRemoved(info);
            (this.observer as IWinXYSDKCallbacks).onExStreamVideoRemoved(info);
        }

        /// <summary>
        /// Both flags travel in one callback, so a single call can report a frozen image, a
        /// pure-colour image, both, or neither (false, false).
        /// </summary>
        public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor)
        {
            VideoInputAbnormalDetected(bFrozen, bPureColor);
            (this.observer as IWinXYSDKCallbacks).onVideoInputAbnormalDetected(bFrozen, bPureColor);
        }

        public void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available)
        {
            EncoderCapabilityChanged(streamName, available);
            (this.observer as IWinXYSDKCallbacks).onEncoderCapabilityChanged(streamName, available);
        }

        public void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info)
        {
            VideoStreamInfo(info);
            (this.observer as IWinXYSDKCallbacks).onVideoStreamInfo(info);
        }

        public void onInOutReminder(InOutReminderManaged inOutObj)
        {
            InOutReminder(inOutObj);
            (this.observer as IWinXYSDKCallbacks).onInOutReminder(inOutObj);
        }

        /// <summary>
        /// Capital O, like the interface member it implements. The inherited member it calls is
        /// NeedChangeCallMode.
        /// </summary>
        public void OnNeedChangeCallMode(CallModeInfoManaged info)
        {
            NeedChangeCallMode(info);
            (this.observer as IWinXYSDKCallbacks).OnNeedChangeCallMode(info);
        }

        /// <summary>
        /// The names differ here: onInformation calls the inherited RequestSpeakInfoChanged, then
        /// the observer's onInformation with the same callIndex and string.
        /// </summary>
        public void onInformation(int callIndex, string info)
        {
            RequestSpeakInfoChanged(callIndex, info);
            (this.observer as IWinXYSDKCallbacks).onInformation(callIndex, info);
        }

        /// <summary>
        /// Forwards a raw audio buffer as an IntPtr plus length, along with its format fields and
        /// timestamp. This method neither reads nor copies the memory, so each consumer interprets
        /// dataPtr using dataLen and the format values it receives.
        /// </summary>
        public void onMicDataByAEReady(bool isFloat, UInt32 samplesPerSec, UInt32 numChannels, UInt32 bitsPerSample, UInt32 containerSize, UInt64 timeStamp, IntPtr dataPtr, UInt32 dataLen)
        {
            MicDataByAEReady(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
            (this.observer as IWinXYSDKCallbacks).onMicDataByAEReady(isFloat, samplesPerSec, numChannels, bitsPerSample, containerSize, timeStamp, dataPtr, dataLen);
        }

        public void OnReconnectWsReq()
        {
        }

        /// <summary>
        /// Both targets receive the same IList instance, so if the inherited HandleCurrentSpeakers
        /// changes the list, the observer sees that change.
        /// </summary>
        public void onCurrentSpeakers(IList<SpeakersInfoPutManaged> speakersList)
        {
            HandleCurrentSpeakers(speakersList);
            (this.observer as IWinXYSDKCallbacks).onCurrentSpeakers(speakersList);
        }
    }
}
