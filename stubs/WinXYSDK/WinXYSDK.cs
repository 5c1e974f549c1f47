// Stands in for the native media SDK's managed wrapper (WinXYSDK): the call/signalling engine class WinXYSDK.
// Plain stand-in: it carries no media and no signalling. Requests return at once; those the SDK answers with a
// callback (start/accept/end call, mute, layout, dual stream, whiteboard, annotation, recording, media file, socks
// proxy test) are answered to the registered IWinXYSDKCallbacks with values taken from the request and from what the
// engine handed over (setConfig), so the engine's call flow runs through it. As the SDK, it reports the later states
// of a call from a thread of its own after the request returned; an invitation comes in through notifyCallMsgReceived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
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
        private readonly List<JObject> mCameras = new List<JObject>();
        // the far end's camera abilities (feccOri bits: 1 pan, 2 tilt, 4 zoom), the value the engine gives a camera
        // that can be steered (RestAPI.setFeccOri)
        private const uint FAR_END_FECC_ORI = 22;
        // what the engine handed over through setConfig (its provision: uri, displayName; cloudIPAddress, ...)
        private readonly JObject mConfig = new JObject();
        // the SDK's own thread: the reports after a request, in the order they were caused
        private Task mReports = Task.FromResult(0);
        private readonly object mReportsLock = new object();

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
        public void mediaFileAdjustVolume(float volume) { }
        public void mediaFileRelease() { }
        public void setMediaFileShareOnlyMode() { }
        public void notifyNetworkChanged(string ipAddr, int networkType, string netKey) { }
        public void notifyAudioDeviceEvent(AudioDeviceTypeManaged type, AudioDeviceEventManaged evt) { }
        public void setAudioDeviceParam(AudioDeviceTypeManaged type, AudioDeviceParamManaged param) { }

        public void shutdown()
        {
            mActiveCallIndex = -1;
        }

        // one-level json objects; what is not json (e.g. {"electronicBadge":True}) is only logged
        public void setConfig(string json)
        {
            try
            {
                lock (mConfig)
                {
                    mConfig.Merge(JObject.Parse(json));
                }
            }
            catch (JsonException)
            {
                Log("config not kept: " + json);
            }
        }

        private string Config(string key)
        {
            lock (mConfig)
            {
                return (string)mConfig[key];
            }
        }

        private void Post(Action report)
        {
            lock (mReportsLock)
            {
                mReports = mReports.ContinueWith(t => report(), TaskScheduler.Default);
            }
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

        // the request is taken at once (Calling); the far end answers later, from the SDK's thread
        public void startCall(string json)
        {
            JObject req = JObject.Parse(json);
            int callIndex = (int?)req["call_index"] ?? generateCallIndex();
            mRemoteUri = (string)req["callee_uri"] ?? string.Empty;
            ReportCallState(callIndex, CallStateManaged.eCalling, string.Empty);
            Post(() => Connect(callIndex));
        }

        // an invitation answered: the call is taken at once (Offering, on which the program opens the call window)
        public void acceptCall(string json)
        {
            JObject req = JObject.Parse(json);
            int callIndex = (int?)req["call_index"] ?? 0;
            mRemoteUri = (string)req["callee_uri"] ?? string.Empty;
            ReportCallState(callIndex, CallStateManaged.eOffering, string.Empty);
            Post(() => Connect(callIndex));
        }

        public void endCall(int callIndex, string reason)
        {
            Post(() =>
            {
                if (mActiveCallIndex == callIndex)
                    mActiveCallIndex = -1;
                ReportCallState(callIndex, CallStateManaged.eDisconnected, reason);
            });
        }

        // connected: the conference is this endpoint and the far end, both sending video, nobody chairing
        private void Connect(int callIndex)
        {
            mActiveCallIndex = callIndex;
            ReportCallState(callIndex, CallStateManaged.eConnected, string.Empty);
            mCallbacks?.onConfInfoChanged(new ConfInfoManaged
            {
                totalEpCount = 2,
                displayableEpCount = 2,
                isAnnotationEnable = true,
                chairManUrl = string.Empty,
                sessionInfos = new[] { new SessionInfoManaged { sessionId = 0, sessionType = AVSessionTypeManaged.eAVSessionType_Video, endpointCount = 2 } },
            });
            mCallbacks?.onConfMgmtStateChanged(new ConfMgmtInfoManaged { callIndex = callIndex, chairmanUri = string.Empty, layoutMode = string.Empty });
        }

        // the number of a call uri ("9001@CONFNO" -> "9001")
        private static string Number(string uri)
        {
            int at = uri.IndexOf('@');
            return at < 0 ? uri : uri.Substring(0, at);
        }

        // a call signal the engine relays from the push channel: the frame [1, 0, json]; an invitation is
        // {"type":"invite","caller_uri":"1001@DESK","caller_name":"Bob"}
        public void notifyCallMsgReceived(byte[] sigMsg, bool isSurv)
        {
            string text = Encoding.UTF8.GetString(sigMsg, 2, sigMsg.Length - 2);
            JObject msg = null;
            try
            {
                msg = JObject.Parse(text);
            }
            catch (JsonException)
            {
                Log("call signal not json: " + text);
                return;
            }
            if ((string)msg?["type"] != "invite")
            {
                Log("call signal ignored: " + text);
                return;
            }
            string caller = (string)msg["caller_uri"] ?? string.Empty;
            string name = (string)msg["caller_name"] ?? caller;
            int callIndex = generateCallIndex();
            Post(() => mCallbacks?.onCallInvitation(new IncomingCallInfoManaged
            {
                callIndex = callIndex,
                callInfo = new CallInfoManaged
                {
                    callState = CallStateManaged.eOffering,
                    remoteURI = caller,
                    remoteName = Convert.ToBase64String(Encoding.UTF8.GetBytes(name)),   // the engine decodes it
                    remoteDeviceType = caller.Contains("@") ? caller.Substring(caller.IndexOf('@') + 1) : string.Empty,
                    append = Number(caller),
                    commonStr = string.Empty,
                    vcNumber = string.Empty,
                    meetingId = string.Empty,
                },
            }));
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
                vcnumber = Number(mRemoteUri),
                meetingId = string.Empty,
            });
        }

        // mic mute is confirmed as the conference management state of the call
        public void mute(int callIndex, MediaMuteTypeManaged type, bool bMute)
        {
            if (type != MediaMuteTypeManaged.AUDIO)
                return;
            Post(() => mCallbacks?.onConfMgmtStateChanged(new ConfMgmtInfoManaged
            {
                callIndex = callIndex,
                operation = bMute ? "mute" : "unmute",
            }));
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
                    callUri = Address(view),
                    remoteName = Convert.ToBase64String(Encoding.UTF8.GetBytes(Number(Address(view)))),   // the engine decodes it
                    sessionId = view.sessionId,
                    sessionType = view.sessionId == 1 ? AVSessionTypeManaged.eAVSessionType_Content : AVSessionTypeManaged.eAVSessionType_Video,
                    dataSourceID = Address(view) + "#" + view.sessionId,
                    layoutState = LayoutVideoStateManaged.RECVING,
                    feccOri = view.sessionId == 1 ? 0 : FAR_END_FECC_ORI,
                    uiResource = mLayoutResources[i],
                }).ToArray(),
            };
            mCallbacks?.onVideoStreamChanged(result);
        }

        // surveillance: the request names the cameras, {"survId":1,"ipcList":[{"deviceID":"ipc-1","displayName":"Door"}]};
        // the layout (the engine's SurResp) holds one element a camera started and not stopped, each shown on the render
        // view of its place (setLayoutConfig); it comes from the SDK's thread after the request returned
        public void startSurveillances(string ipcJson)
        {
            JObject req = JObject.Parse(ipcJson);
            mCameras.AddRange(req["ipcList"].Cast<JObject>());
            ReportSurveillances(req["survId"]);
        }

        public void stopSurveillances(string ipcJson)
        {
            JObject req = JObject.Parse(ipcJson);
            mCameras.RemoveAll(ipc => req["ipcList"].Any(stop => (string)stop["deviceID"] == (string)ipc["deviceID"]));
            ReportSurveillances(req["survId"]);
        }

        private void ReportSurveillances(JToken survId)
        {
            JObject layout = new JObject
            {
                ["survId"] = survId,
                ["layoutList"] = new JArray(mCameras.Select((ipc, i) => new JObject(ipc)
                {
                    ["dataSourceID"] = "surv#" + ipc["deviceID"],
                    ["status"] = "SURVEILLANCE_STATUS_STREAM_RECEIVED",
                    ["viewHandler"] = i < mLayoutResources.Length ? mLayoutResources[i].viewId.ToInt64() : 0,
                })),
            };
            Post(() => mCallbacks?.onSurveillanceLayoutInfoChanged(layout.ToString(Formatting.None)));
        }

        // a view asked for without an address (CustomLayoutMgr asks so for the views of a page) is the far end's
        private string Address(UIViewReqInfoManaged view)
        {
            return string.IsNullOrEmpty(view.callUri) ? mRemoteUri : view.callUri;
        }

        // content: the request is taken at once (Sending); this endpoint becomes the presenter later, from the SDK's thread
        public void dualStreamStart(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type, bool enableAnnotation)
        {
            mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.SENDING, mode, string.Empty);
            Post(() => mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_STATE_PRESENTER, mode, string.Empty));
        }

        public void dualStreamStop(int callIndex, DualStreamModeManaged mode, DualStreamTypeManaged type)
        {
            Post(() => mCallbacks?.onDualStreamStateChanged(callIndex, DualStreamStateManaged.DUAL_STREAM_STATE_IDLE, mode, string.Empty));
        }

        // the board of the call (its number) on the cloud: the host is the cloud address the engine handed over
        // (cloudIPAddress); the engine puts its whiteboard prefix (host:port) in its place when it has one
        private string BoardUrl(string kind)
        {
            return "ws://" + Config("cloudIPAddress") + "/" + kind + "?board=" + Uri.EscapeDataString(Number(mRemoteUri));
        }

        public void whiteboardStart(int callIndex, string data)
        {
            JObject state = new JObject
            {
                ["action"] = "start",
                ["url"] = BoardUrl("whiteboard"),
                ["ownerUri"] = Config("uri"),
                ["ownerName"] = Config("displayName"),
            };
            mCallbacks?.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = state.ToString(Formatting.None) });
        }

        public void whiteboardStop(int callIndex)
        {
            mCallbacks?.onWhiteboardStateChanged(new WhiteboardStateInfoManaged { data = "{\"action\":\"stop\"}" });
        }

        public void annotationStart(int callIndex)
        {
            mCallbacks?.onAnnotationStateChanged(new AnnotationStateInfoManaged { isStart = true, annotationState = AnnotationStateManaged.ANNOTATION_STATE_STARTED, url = BoardUrl("annotation") });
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

        // media file sharing: no decoding; the file's kind decides what it holds (its length and picture size are unknown)
        public void mediaFilePrepare(string fileName, float volume)
        {
            MediaFileInfoManaged info = new MediaFileInfoManaged();
            getMediaFileType(fileName, info);
            if (info.type == MediaFileTypeManaged.MEDIAFILE_TYPE_INVALID)
            {
                MediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MEDIAFILE_EVENT_ERROR });
                return;
            }
            MediaFileEvent(new MediaFileEventArgMananged
            {
                eventType = MediaFileEventTypeMananged.MEDIAFILE_EVENT_PLAY_INFO,
                hasAudio = true,
                hasVideo = info.type == MediaFileTypeManaged.MEDIAFILE_TYPE_AUDIO_VIDEO,
            });
        }

        public void mediaFileStart()
        {
            MediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MEDIAFILE_EVENT_START_DONE });
        }

        public void mediaFilePause()
        {
            MediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MEDIAFILE_EVENT_PAUSE_DONE });
        }

        public void mediaFileSeek(long position)
        {
            MediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MEDIAFILE_EVENT_POSITION_CHANGED, position = position });
        }

        public void mediaFileStop()
        {
            MediaFileEvent(new MediaFileEventArgMananged { eventType = MediaFileEventTypeMananged.MEDIAFILE_EVENT_STOP_DONE });
        }

        private void MediaFileEvent(MediaFileEventArgMananged arg)
        {
            Post(() => mCallbacks?.onMediaFileEvent(arg));
        }

        // the proxy test: a socks5 greeting (no auth, or user/password when a user is given) to the given host and port
        public void validateSocksProxy(string ip, int port, string username, string password)
        {
            Task.Run(() => mCallbacks?.onSocksProxyValidateCompleted(TrySocksProxy(ip, port, username, password)));
        }

        private static string TrySocksProxy(string ip, int port, string username, string password)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    if (!client.ConnectAsync(ip, port).Wait(5000))
                        return "SOCK_ERROR_TIMEOUT";
                }
                catch (AggregateException e)
                {
                    bool refused = (e.InnerException as SocketException)?.SocketErrorCode == SocketError.ConnectionRefused;
                    return refused ? "SOCK_ERROR_SERVER_REFUSED" : "SOCK_ERROR_NETWORK";
                }
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 5000;
                bool withUser = !string.IsNullOrEmpty(username);
                try
                {
                    stream.Write(new byte[] { 5, 1, (byte)(withUser ? 2 : 0) }, 0, 3);
                    byte[] answer = new byte[2];
                    if (stream.Read(answer, 0, 2) != 2 || answer[0] != 5)
                        return "SOCK_ERROR_SERVER_REFUSED";
                    if (answer[1] == 0xFF)
                        return "SOCK_ERROR_AUTH_METHOD";
                    if (answer[1] == 2)
                    {
                        byte[] user = Encoding.UTF8.GetBytes(username ?? string.Empty);
                        byte[] pwd = Encoding.UTF8.GetBytes(password ?? string.Empty);
                        byte[] auth = new byte[] { 1, (byte)user.Length }.Concat(user).Concat(new[] { (byte)pwd.Length }).Concat(pwd).ToArray();
                        stream.Write(auth, 0, auth.Length);
                        if (stream.Read(answer, 0, 2) != 2 || answer[1] != 0)
                            return "SOCK_ERROR_USER_PASSWORD";
                    }
                    return "SOCKS_ERROR_OK";
                }
                catch (IOException e)
                {
                    bool timedOut = (e.InnerException as SocketException)?.SocketErrorCode == SocketError.TimedOut;
                    return timedOut ? "SOCK_ERROR_TIMEOUT" : "SOCK_ERROR_SERVER_REFUSED";
                }
            }
        }
    }
}
