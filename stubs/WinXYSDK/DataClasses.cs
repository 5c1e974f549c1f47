// Stands in for the native media SDK's managed wrapper (WinXYSDK): its data classes, with the fields the project's files read and set.
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace WinXYSDK
{
    public class AppIdManaged { }
    public class AudioDeviceEventManaged { }
    public class AudioDeviceParamManaged { }
    public class CameraOperateManaged { }
    public class ConfereeStateInfoManaged { }
    public class DisplayDevInfoManaged { }
    public class DisplayManaged { }
    public class ExStreamStateManaged { }
    public class ExStreamVideoInfoManaged { }
    public class ExternalAudioData { }
    public class ExternalVideoData { }
    public class InspectionInfoManaged { }
    public class MediaDevErrorParamManaged { }
    public class PingExceptionManaged { }
    public class PingResultManaged { }
    public class SpeakersInfoPutManaged { }
    public class TracerouteResultManaged { }
    public class VideoCaptureDevEventParamManaged { }
    public class VideoPreprocessorParamManaged { }

    public class AIParamManaged
    {
        public string callUri; public int participantId; public int expire; public int type;
        public FacePositionInfo[] positionVec;
    }

    public class FacePositionInfo
    {
        public int faceId; public int left; public int top; public int right; public int bottom;
    }

    public class AVSessionParamManaged
    {
        public int sessionId; public bool isArxMute; public bool isAtxMute; public bool isVrxMute; public bool isVtxMute;
        public AVSessionTypeManaged sessionType;
    }

    public class AnnotationStateInfoManaged
    {
        public bool isStart; public AnnotationStateManaged annotationState;
        public string url;   // the annotation websocket (AnnotationMgr connects to it)
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class AppInfoManaged
    {
        public IntPtr hAppMainWnd; public string appName; public System.Windows.Media.Imaging.BitmapSource thumbnail; public uint processId;
    }

    public class AudioDeviceSourceManaged
    {
        public AECaseManaged aeCase; public bool bLocal; public int channelID; public AudioDecTypeManaged decisionType;
        public string deviceId; public int energyThreshold; public float weight;
    }

    public class AudioMeterInfoManaged
    {
        public string callUri; public int energy;
    }

    public class BadgeInfoManaged
    {
        public string sourceId; public int type; public BadgeParamInfoManaged[] infos;
    }

    public class BadgeParamInfoManaged
    {
        public int left; public int top; public int right; public int bottom; public string descTop; public string descBtm;
    }

    public class BwTestExceptionManaged
    {
        public int errorCode;
    }

    public class BwTestDetailManaged
    {
        public uint bandwidth; public uint setBandwidth; public uint jitter; public float lostRate; public uint missorder; public uint pktNum; public uint rtt;
    }

    public class BwTestQualityManaged
    {
        public int recvQualityLevel; public int sendQualityLevel;
    }

    public class BwTestResultManaged
    {
        public BwTestDetailManaged[] recvDetail; public BwTestDetailManaged[] sendDetail; public BwTestQualityManaged result;
    }

    public class CDRContentManaged
    {
        public long timestamp; public string device;
    }

    public class CDREventInfoManaged
    {
        public CDRContentManaged content;
    }

    public class CallEventReportInfoManaged
    {
        public CallEventTypeManaged callEventType; public string eventContent;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class CallExceptionInfoManaged
    {
        public int callIndex; public string exception;
    }

    public class CallInfoManaged
    {
        public CallStateManaged callState; public CallModeManaged callMode; public PeerTypeManaged peerType;
        public string commonStr; public string remoteURI; public string remoteName; public string vcNumber; public string meetingId;
        public bool forceAutoAnswer; public bool autoAnswer; public string remoteDeviceType; public string append; public string remoteTel;
        public string caller; public int callRate; public string disconnectReason; public bool groupvc;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class CallModeInfoManaged
    {
        public int callIndex; public CallModeManaged callMode; public string reason;
    }

    public class CallReplaceInfoManaged
    {
        public int oldCallIndex; public CallModeManaged callMode; public string newRemoteUri; public string vcNmuber; public string newMeetingId;
        public string commonStr;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class CallStateChangedInfoManaged
    {
        public int callIndex; public CallStateManaged state; public string reason; public string commonStr; public string vcnumber;
        public string meetingId; public string remoteURI;
    }

    public class ChooseDevParamManaged
    {
        public MediaDevTypeManaged devType; public string symbolicLink; public AudioEndpointOrdinalManaged audioEndpointOrdinal;
        public VideoCaptureOrdinalManaged vidCapOrdinal;
    }

    public class ClientParamManaged
    {
        public string serverIp; public int serverPort; public string gwIp; public ulong userId; public uint startBitrate; public uint uploadBitrate;
        public uint uploadPkgSize; public uint downloadBitrate; public uint downloadPkgSize; public bool isAutoDetect; public bool isUdp;
    }

    public class SessionInfoManaged
    {
        public int sessionId; public AVSessionTypeManaged sessionType; public uint endpointCount;
    }

    public class ConfInfoManaged
    {
        public int totalEpCount; public int displayableEpCount; public int onHoldCount; public bool isAnnotationEnable; public string chairManUrl;
        public SessionInfoManaged[] sessionInfos;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class GroupInfoManaged
    {
        public int groupType; public string groupName; public bool groupLeader;
    }

    public class ConfMgmtInfoManaged
    {
        public int callIndex; public string operation; public string chairmanUri; public string layoutMode; public string rollCallUri;
        public string venueUri; public string customizedLayout; public string uriReason; public string commonJson;
        public bool isChairmanMode; public bool contentIsDisabled; public bool whiteboardIsDisabled; public bool muteIsDisabled;
        public string isMuteSpeaker; public bool feccIsDisabled; public bool recordIsDisabled; public bool annotationDisabled;
        public GroupInfoManaged[] groupInfoList;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class CustomLayoutElementManaged
    {
        public int participantId; public int width; public int height;
    }

    public class CustomLayoutInfoManaged
    {
        public string layoutMode; public CustomLayoutElementManaged[] layoutElements;
    }

    public class EventReportInfoManaged
    {
        public string reportInfo;
    }

    public class IMNotificationManaged
    {
        public string msg;
    }

    public class IconDataManaged
    {
        public IntPtr data;
    }

    public class InOutReminderManaged
    {
        public object[] reminderUserList;
    }

    // the in-call message of sendInformation/onInformation (json): type "requestSpeak"/"cancelSpeak", name in base64,
    // startTime in ms
    public class Information
    {
        public string name; public string type; public string startTime; public string uri;
    }

    public class IncomingCallInfoManaged
    {
        public int callIndex; public CallInfoManaged callInfo;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class LayoutInfoManaged
    {
        public LayoutVideoStateManaged layoutVideoState; public string dataSourceID; public bool isAudioMute; public string remoteName;
        public UILayoutResourceManaged layoutUIResources;
    }

    public class LayoutChangedInfoManaged
    {
        public LayoutInfoManaged[] layoutInfos;
    }

    public class MediaDevEventParamManaged
    {
        public string devInstancePath; public MediaDevTypeManaged devType; public MediaDevEventManaged devEvent;
    }

    public class AudioDevInfoManaged
    {
        public bool bCommunicationsRole; public bool bHdmi;
    }

    public class MediaDevInfoManaged
    {
        public string busReportedDeviceDesc; public string devFriendlyName; public string deviceId; public string symbolicLink; public string location;
        public AudioDevInfoManaged audioDevInfo = new AudioDevInfoManaged();
    }

    public class MediaFileEventArgMananged
    {
        public MediaFileEventTypeMananged eventType; public MediaFileErrorCodeMananged errorCode; public long position; public bool hasAudio;
        public bool hasVideo; public int videoWidth; public int videoHeight; public int aspectRatioW; public int aspectRatioH; public long duration;
    }

    public class MediaFileInfoManaged
    {
        public int width; public int height; public MediaFileTypeManaged type;
    }

    public class MicArrayBestMicInfoManaged
    {
        public int bestMic;
    }

    public class MicConnectionStatusManaged
    {
        public int channel; public int status;
    }

    public class MicVolumeInfoManaged
    {
        public float volumeDB;
    }

    public class MonitorInfoManaged
    {
        public string monitorName; public System.Windows.Media.Imaging.BitmapSource thumbnail; public Rectangle monitorRect;
    }

    public class RecordStateChangedManaged
    {
        public bool isRecorded; public string reason; public string remoteUri; public RecordingStateManaged state;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class RecordStateNotifyManaged
    {
        public int callIndex; public string callUri; public bool isStart; public string status; public string uri;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class RosterInfoManaged
    {
        public uint seqId;
    }

    public class SourceIDInfoManaged
    {
        public string sourceId; public bool isContent; public int sourceKey;
    }

    public class StateInfoManaged
    {
        public string endpointId; public bool isSend;
    }

    public class UIViewBasicInfoManaged
    {
        public bool reqFaceDetect; public uint quality; public string renderDeviceId; public string uiDefineData; public uint resolution;
        public uint displayArea;
    }

    public class UIViewReqInfoManaged
    {
        public string callUri; public uint sessionId; public UIViewBasicInfoManaged uiSubViewInfo;
    }

    public class UILayoutCommonReqManaged
    {
        public UIViewReqInfoManaged[] reqList; public string[] callUriOrderListByConfMgmt;
    }

    public class UILayoutReqManaged
    {
        public bool isRealtime; public int layoutMode; public uint pageIndex; public uint maxViewCountPerPage;
        public UILayoutCommonReqManaged commonReq;
    }

    public class UILayoutResourceManaged
    {
        public IntPtr viewId;
    }

    public class UILayoutResultElementManaged
    {
        public string callUri; public string remoteName; public string dataSourceID; public uint sessionId; public AVSessionTypeManaged sessionType;
        public LayoutVideoStateManaged layoutState; public bool isVideoMute; public bool isAudioMute; public bool isActiveSpeaker;
        public MuteReasonManaged videoMuteReason; public uint feccOri; public UILayoutResourceManaged uiResource;
        public uint videoWidth; public uint videoHeight; public uint oriWidth; public uint oriHeight;
    }

    public class UILayoutResultManaged
    {
        public UILayoutResultElementManaged[] layoutInfos;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class VideoCaptureCapabilityManaged
    {
        public int width; public int height; public int frameRate;
    }

    public class VideoExceptionInfoManaged
    {
        public bool inException; public MediaSourceManaged dataSource;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class VideoStreamInfoManaged
    {
        public string sourceID; public bool bAudioMuted; public IntPtr viewHandle; public string displayName;
    }

    public class VideoStreamInfoManagedAnnotation
    {
        public int width; public int height; public int originalWidth; public int originalHeight;
    }

    public class VideoStreamRequestInfoManaged
    {
        public string sourceId; public bool isContent; public int width; public int height; public float framerate;
    }

    public class WhiteboardStateInfoManaged
    {
        public string data;
        public string toJson() { return JsonConvert.SerializeObject(this); }
    }

    public class WinXYSDKParamManaged
    {
        public string logpath; public int logLevel; public int sysType; public string nemoMachineType; public string deviceModel;
        public string osVersion; public string swVersion; public string hwVersion; public string mpDebugFodler; public uint mpDebugMask;
        public string recordingStorageFolder; public string sdkFolder;
    }

    public class XYSDKStatisticsManaged
    {
        public string staDBA; public string staETC; public string staARX; public string staATX; public string staVRX; public string staVTX;
        public string staCARX; public string staCATX; public string staCVRX; public string staCVTX; public string staRoster;
    }
}
