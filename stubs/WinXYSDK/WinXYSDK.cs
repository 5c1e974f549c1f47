// Stands in for the native media SDK's managed wrapper (WinXYSDK): the call/signalling engine class WinXYSDK.
// Plain stand-in: it carries no media and no signalling. Requests return at once; those the SDK answers with a
// callback (start/accept/end call, mute, layout, dual stream, whiteboard, annotation, recording) are answered to the
// registered IWinXYSDKCallbacks with values taken from the request, so the engine's call flow runs through it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace WinXYSDK
{
    public class WinXYSDK
    {
        private const string TAG = "WinXYSDK";
        private readonly IWinXYSDKCallbacks mCallbacks;
        private readonly LoggerDelegate mLogger;
        private UILayoutResourceManaged[] mLayoutResources = new UILayoutResourceManaged[0];
        private int mLastCallIndex = 0;
        private int mActiveCallIndex = -1;
        private string mRemoteUri = string.Empty;

        public WinXYSDK(WinXYSDKParamManaged param, IWinXYSDKCallbacks callbacks, LoggerDelegate logger)
        {
            mCallbacks = callbacks;
            mLogger = logger;
            Log("stand-in started, sysType " + param?.sysType);
        }

        private void Log(string text)
        {
            mLogger?.Invoke(3, TAG, text);
        }

        public string getSigVersion() { return "0"; }

        // settings with nobody reading them back
        public void setContentSupport(bool support) { }
        public void setAudioLpbSupported(bool support) { }
        public void setDualStreamSupport(bool support) { }
        public void setAudioPeakMeterEnabled(bool enabled) { }
        public void setAudioConfigPath(string path) { }
        public void setAELoggingFolder(string folder) { }
        public void setExStreamUIResource(IntPtr render) { }
        public void setVAProcessor4Encoder(IntPtr[] processors) { }
        public void setVideoCodecFramework(HWCodecFrameworkManaged framework) { }
        public void setAudioMusicMode(bool enabled) { }
        public void setAudioFeatures(uint domain, uint features, uint initDelay) { }
        public void setConfig(string json) { }
        public void setMicDataByAEEnabled(bool enabled) { }
        public void setAudioDeviceSources(AudioDeviceSourceManaged[] sources, bool isContent) { }
        public void setMicFixedGain(int gain) { }
        public void setMicArrayProcess(MicArrayProcessManaged mode, int param) { }
        public void setFilterBankDelayMode(uint mode) { }
        public void setAudioInDRCParam(int gain) { }
        public void enableAEDumper(string path, uint capacityInMB) { }
        public void disableAEDumper() { }
        public void markAEDumper() { }
        public void enableAudioDecisionDump(bool enabled, bool enableTerminalLifeCycleLoop) { }
        public void setMediaDumpMask(uint mask) { }
        public void setNConsoleAudioConfig(string config) { }
        public void setLayoutForceTarget(uint partId) { }
        public void requestLayoutInfo() { }
        public void toggleCustomLayout(bool enabled, bool needRoster) { }
        public void customLayout(CustomLayoutInfoManaged layoutInfo) { }
        public void setManualPollingMode(bool enable) { }
        public void enableImmediateRoster(bool enable) { }
        public void requestRoster(int startIndex, int length, uint seqId) { }
        public void subscribeRoster(string[] devices, uint seqId) { }
        public void setHiddenWatermark(bool enabled, int level, string watermark) { }
        public void enableLocalFD(bool enabled) { }
        public void silenceSign(bool beLast) { }
        public void fdService(int type, bool isStart) { }
        public void saveDump() { }
        public void orientationChanged(int orientation) { }
        public void addOtherCallee(string json) { }
        public void cancelAddCallee(string json) { }
        public void changeCallMode(int callIndex, int callMode, bool audioMute, bool videoMute) { }
        public void setForcedFocus(int callIndex, bool isFocus) { }
        public void sendInformation(int callIndex, string[] uris, string json) { }
        public void dialDtmf(int callIndex, string peerUri, string content) { }
        public void enableVideoInputAbnormalCheck(bool enabled) { }
        public void validateSocksProxy(string ip, int port, string username, string password) { }
        public void startExStreamManager(string ip, int port) { }
        public void stopExStreamManager() { }
        public void stopActiveExStream() { }
        public void openExtraMediaSession(AVSessionParamManaged param) { }
        public void closeExtraMediaSession(int sessionId) { }
        public void updateExtraMediaSession(AVSessionParamManaged param) { }
        public void switchMajorMediaSession(int sessionId) { }
        public void subscribeInOutReminder(bool isSubscribe) { }
        public void farEndHardwareControl(int participantId, FECCCommandMananged command, int angle) { }
        public void farEndHardwareControl(string callUri, FECCCommandMananged command, int angle) { }
        public void setSpkSampleRate(int sampleRate) { }
        public void mediaFilePrepare(string fileName, float volume) { }
        public void mediaFileStart() { }
        public void mediaFilePause() { }
        public void mediaFileStop() { }
        public void mediaFileSeek(long position) { }
        public void mediaFileAdjustVolume(float volume) { }
        public void mediaFileRelease() { }
        public void setMediaFileShareOnlyMode() { }
        public void notifyCallMsgReceived(byte[] sigMsg, bool isSurv) { }
        public void notifyNetworkChanged(string ipAddr, int networkType, string netKey) { }
        public void startSurveillances(string ipcJson) { }
        public void stopSurveillances(string ipcJson) { }
        public void notifyAudioDeviceEvent(AudioDeviceTypeManaged type, AudioDeviceEventManaged evt) { }
        public void setAudioDeviceParam(AudioDeviceTypeManaged type, AudioDeviceParamManaged param) { }

        public void shutdown()
        {
            mActiveCallIndex = -1;
        }

        // no media: no statistics and no diagnosis
        public void getStatistics(XYSDKStatisticsManaged sta)
        {
            sta.staDBA = sta.staETC = sta.staARX = sta.staATX = sta.staVRX = sta.staVTX = string.Empty;
            sta.staCARX = sta.staCATX = sta.staCVRX = sta.staCVTX = sta.staRoster = string.Empty;
        }

        public string getStatisticsInfo() { return string.Empty; }

        public string getSurvStatistics() { return string.Empty; }

        public string audioDiagnoseProcess(string wavPath, bool isReverbEn, bool isClockDriftEn, bool isInitDelayEn)
        {
            return string.Empty;
        }

        public void getMediaFileType(string fileName, MediaFileInfoManaged info)
        {
            string ext = Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant();
            if (!File.Exists(fileName))
                info.type = MediaFileTypeManaged.MEDIAFILE_TYPE_INVALID;
            else if (new[] { ".mp3", ".wav", ".aac", ".m4a", ".wma" }.Contains(ext))
                info.type = MediaFileTypeManaged.MEDIAFILE_TYPE_AUDIO;
            else if (new[] { ".mp4", ".avi", ".mkv", ".mov", ".wmv", ".flv" }.Contains(ext))
                info.type = MediaFileTypeManaged.MEDIAFILE_TYPE_AUDIO_VIDEO;
            else
                info.type = MediaFileTypeManaged.MEDIAFILE_TYPE_INVALID;
        }

        // calls
        public int generateCallIndex()
        {
            return ++mLastCallIndex;
        }

        public int getActiveCallIndex()
        {
            return mActiveCallIndex;
        }

        public void startCall(string json)
        {
            JObject req = JObject.Parse(json);
            int callIndex = (int?)req["call_index"] ?? generateCallIndex();
            mRemoteUri = (string)req["callee_uri"] ?? string.Empty;
            ReportCallState(callIndex, CallStateManaged.eCalling, string.Empty);
            mActiveCallIndex = callIndex;
            ReportCallState(callIndex, CallStateManaged.eConnected, string.Empty);
        }

        public void acceptCall(string json)
        {
            JObject req = JObject.Parse(json);
            int callIndex = (int?)req["call_index"] ?? 0;
            mRemoteUri = (string)req["callee_uri"] ?? string.Empty;
            mActiveCallIndex = callIndex;
            ReportCallState(callIndex, CallStateManaged.eConnected, string.Empty);
        }

        public void endCall(int callIndex, string reason)
        {
            if (mActiveCallIndex == callIndex)
                mActiveCallIndex = -1;
            ReportCallState(callIndex, CallStateManaged.eDisconnected, reason);
        }

        private void ReportCallState(int callIndex, CallStateManaged state, string reason)
        {
            Log($"call {callIndex} state {state} reason {reason}");
            mCallbacks?.onCallStateUpdated(new CallStateChangedInfoManaged
            {
                callIndex = callIndex,
                state = state,
                reason = reason,
                remoteURI = mRemoteUri,
                commonStr = string.Empty,
                vcnumber = string.Empty,
                meetingId = string.Empty,
            });
        }

        // mic mute is confirmed as the conference management state of the call
        public void mute(int callIndex, MediaMuteTypeManaged type, bool bMute)
        {
            if (type != MediaMuteTypeManaged.AUDIO)
                return;
            mCallbacks?.onConfMgmtStateChanged(new ConfMgmtInfoManaged
            {
                callIndex = callIndex,
                operation = bMute ? "mute" : "unmute",
            });
        }

        // layout: every requested view is shown at once, on the render views handed over by setLayoutConfig
        public void setLayoutConfig(LayoutModeManaged mode, UILayoutResourceManaged[] resources)
        {
            mLayoutResources = resources ?? new UILayoutResourceManaged[0];
        }

        public void requestLayout(UILayoutReqManaged req)
        {
            UIViewReqInfoManaged[] views = req?.commonReq?.reqList ?? new UIViewReqInfoManaged[0];
            UILayoutResultManaged result = new UILayoutResultManaged
            {
                layoutInfos = views.Take(mLayoutResources.Length).Select((view, i) => new UILayoutResultElementManaged
                {
                    callUri = view.callUri,
                    remoteName = view.callUri,
                    sessionId = view.sessionId,
                    sessionType = view.sessionId == 1 ? AVSessionTypeManaged.eAVSessionType_Content : AVSessionTypeManaged.eAVSessionType_Video,
                    dataSourceID = view.callUri + "#" + view.sessionId,
                    layoutState = LayoutVideoStateManaged.RECVING,
                    uiResource = mLayoutResources[i],
                }).ToArray(),
            };
            mCallbacks?.onVideoStreamChanged(result);
        }

        // content
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool enableAnnotation)
        {
            mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.SENDING, mode, string.Empty);
        }

        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_STATE_IDLE, mode, string.Empty);
        }

        public void whiteboardStart(int callIndex, string data)
        {
            mCallbacks?.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = data });
        }

        public void whiteboardStop(int callIndex)
        {
            mCallbacks?.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = "{\"action\":\"stop\"}" });
        }

        public void annotationStart(int callIndex)
        {
            mCallbacks?.onAnnotationStateChanged(new AnnotationStateInfoManaged { isStart = true, annotationState = AnnotationStateManaged.ANNOTATION_STATE_STARTED });
        }

        public void annotationStop(int callIndex)
        {
            mCallbacks?.onAnnotationStateChanged(new AnnotationStateInfoManaged { isStart = false, annotationState = AnnotationStateManaged.ANNOTATION_STATE_STOPPED });
        }

        // recording
        public void requestStartRecording(int callIndex, string remoteUri, bool isLocal)
        {
            mCallbacks?.onRecordingStateChanged(new RecordStateChangedManaged
            {
                isRecorded = true, state = RecordingStateManaged.RECORDING_STATE_STARTED, remoteUri = remoteUri, reason = string.Empty,
            });
        }

        public void requestOperateRecording(int callIndex, string remoteUri, string operation)
        {
            mCallbacks?.onOperateRecordAck(new JObject { ["callIndex"] = callIndex, ["operType"] = operation }.ToString());
        }

        public void requestStopRecording(int callIndex, string remoteUri)
        {
            mCallbacks?.onRecordingStateChanged(new RecordStateChangedManaged
            {
                isRecorded = false, state = RecordingStateManaged.RECORDING_STATE_STOPED, remoteUri = remoteUri, reason = string.Empty,
            });
        }
    }
}
