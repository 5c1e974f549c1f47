// Stands in for the native media SDK's managed wrapper (WinXYSDK): its enums, with every spelling the project's files use.
// Spellings that name one value (the files come from several SDK versions) share that value.
namespace WinXYSDK
{
    public enum AECaseManaged
    {
        PEOPLE_IN = 0,
    }

    public enum AVSessionTypeManaged
    {
        NULL = 0, AVSessionTypeNone = 0,
        VIDEO = 1, CAMERA = 1, eAVSessionType_Video = 1, AVSessionTypeMain = 1, AV_SESSION_TYPE_VIDEO = 1, kAVSessionType_Video = 1,
        eAVSessionType_Content = 2, AVSessionTypeSlides = 2, eContentSession = 2, AV_SESSION_TYPE_CONTENT = 2, kAVSessionType_ContentShare = 2,
        AV_SESSION_TYPE_VIDEO_2 = 3,
        kAVSessionType_Audio = 4,
    }

    public enum AnnotationStateManaged
    {
        ANNOTATION_STATE_STOPPED = 0,
        ANNOTATION_STATE_STARTED = 1,
    }

    public enum AudioClientEventManaged
    {
        AUDIO_CLIENT_EVENT_DEVICE_STATE_CHANGED_ACTIVE = 0,
        AUDIO_CLIENT_EVENT_ENDPOINT_FORMAT_CHANGED = 1,
    }

    public enum AudioDecTypeManaged
    {
        ONPERMISSION = 0,
    }

    public enum AudioDeviceTypeManaged
    {
        LOCAL_RENDER = 0,
        LOCAL_CAPTURE = 1, AUDIO_DEV_TYPE_CAP = 1, ADT_MICROPHONE = 1,
    }

    public enum AudioEndpointOrdinalManaged
    {
        AUDIO_ENDPOINT_COMMUNICATION = 0, Communications = 0, eAudioEndpointOrdinal_Communications = 0,
    }

    public enum AvState
    {
        AVS_LOCAL_VIDEO_MUTE = 1,
    }

    public enum CallEventTypeManaged
    {
        CALL_EVENT_COMMON_SIG_REPORT = 0,
    }

    public enum CallModeManaged
    {
        Normal = 0, FULL = 0,
        Hold = 1,
        CONTENT_ONLY = 2,
        CallMode_Apply = 3,
    }

    public enum CallStateManaged
    {
        eIdle = 0, CallstateIdleManaged = 0, CALL_STATE_INIT = 0, XY_CALL_BEGINNING = 0,
        CallstateReservedidle0Managed = 1,
        eOffering = 2, OFFERING = 2, XY_CALL_RINGING = 2,
        eCalling = 3, CALL_STATE_CALLING = 3, INITIATED = 3, XY_CALL_INITED = 3,
        CALL_STATE_PROCEEDING = 4,
        eConnected = 5, Connected = 5, CS_ESTABLISHED = 5, ESTABLISHED = 5, CALL_STATE_CONNECTED = 5, CALL_STATE_ESTABLISHED = 5,
        XY_CALL_ANSWERED = 5, VERIFIED = 5,
        CALL_LOCAL_HOLD = 6,
        CallStateDisconnecting = 7,
        eDisconnected = 8, DISCONNECTED = 8, CS_ENDED = 8, CallStateOver = 8, CALL_STATE_TERMINATED = 8, CallstateDisconnectedManaged = 8,
        FAILED = 9,
    }

    public enum DualStreamModeManaged
    {
        DUALSTREAM_MODE_AUTO = 0, NONE = 0, DS_MODE_NONE = 0, DUAL_STREAM_MODE_NORMAL = 0,
        XY_DS_SEND_ONLY = 1,
        REMOTE = 2,
        DS_MODE_SLIDE = 3,
        DS_MODE_IMAGE = 4,
        DS_MODE_VIDEO = 5, DUAL_STREAM_MODE_VIDEO = 5, SMALLVEDIO = 5, SMALLVIDEOONLY = 5,
        DUAL_STREAM_MODE_AUDIO = 6, AUDIOONLY_16K_TONE = 6,
        DUAL_STREAM_MODE_AUDIO_VIDEO = 7, SMALLVEDIOANDAUDIO = 7,
        DUAL_STREAM_MODE_LIVE = 8,
        AppShare = 9, DUAL_STREAM_MODE_SCREEN = 9, DualStreamMode_Vbss = 9,
        AppShareWithAudio = 10, DUAL_STREAM_MODE_SCREEN_AND_AUDIO = 10, DualStreamMode_VbssFullAudio = 10,
        V1AllInMain = 11,
        extCamera = 12,
        file = 13,
        DUAL_STREAM_MODE_PACKED = 14,
        DUAL_STREAM_MODE_QN = 15,
        DUAL_STREAM_MODE_DUAL = 16,
    }

    public enum DualStreamStateManaged
    {
        DUAL_STREAM_STATE_IDLE = 0, DUALSTREAM_NOT_IN_USING = 0,
        wait = 1,
        SENDING = 2, Started = 2, kDualStreamStateSending = 2, DUAL_STREAM_STATE_SENDING = 2,
        DUAL_STREAM_STATE_PRESENTER = 3,
        DUAL_STREAM_STATE_INSHARE = 4,
        DUAL_STREAM_STATE_PRESENTER_FAILED = 5,
    }

    public enum DualStreamTypeManaged
    {
        DUAL_STREAM_TYPE_IDLE = 0, Default = 0,
        PRIMARY_LOCAL_CONTENT = 1, DUAL_STREAM_TYPE_LOCAL = 1, SCREEN = 1, DualStreamType_Screen = 1, DUALSTREAM = 1,
        SECONDARY_LOCAL_CONTENT = 2, cont = 2,
        MEDIAFILE = 3, mediaFile = 3,
        VGA = 4,
        Master = 5,
    }

    public enum FECCCommandMananged
    {
        DEFAULT = 0, MOVELEFT, MOVEUP, MOVERIGHT, MOVEDOWN, ZOOMIN, ZOOMOUT,
        RESETLEFT, RESETUP, RESETRIGHT, RESETDOWN, RESETZOOMIN, RESETZOOMOUT, STOPZOOM, STOPRAISEORDOWM,
    }

    public enum HWCodecFrameworkManaged
    {
        MSDK = 1,
    }

    public enum LayoutModeManaged
    {
        NORMAL = 0,
    }

    public enum LayoutVideoStateManaged
    {
        RECVING = 0, SUITABLE = 0,
        LayoutVideoStateRequesting = 1,
        LayoutVideoStateContentVideo = 2,
        LayoutVideoStateMute = 3, VIDEO_OFF = 3, LAYOUT_VIDEO_STATE_LOCAL_VIDEO_MUTED = 3,
        LayoutVideoStateNetworkBad = 4,
        LayoutVideoStateNoDecoder = 5, LAYOUT_VIDEO_STATE_NO_DECODER = 5,
        LayoutVideoStateTelephone = 6,
        LayoutVideoStateCUCalladdr = 7,
        LayoutVideoStateLocal = 8,
        LayoutVideoStateNocpuresource = 9,
        LVS_PAUSED = 10,
    }

    public enum MediaDevEventManaged
    {
        MEDIA_DEV_EVENT_INITED = 0,
        MEDIA_DEV_EVENT_ADDED = 1, MDE_ARRIVED = 1,
        MEDIA_DEV_EVENT_REMOVED = 2, MEDIA_DEVEVT_REMOVE = 2, Removed = 2,
        MEDIA_DEV_EVENT_DEFAULT_CHANGED = 3,
    }

    public enum MediaDevTypeManaged
    {
        VIDEO_CAPTURE = 0, MEDIA_DEVTYPE_VIDEOIN = 0, VIDEO_DEV = 0, XYMDT_VIDEO_CAPTURE = 0, MediaDev_Camera = 0, vidcapdev = 0,
        MEDIA_DEV_VIDEO_CAPTURE = 0, MDT_VIDEO_CAPTURE = 0,
        AUDIO_CAPTURE = 1, eAudioCapture = 1, eAudioCapDev = 1, RealCapture = 1, MEDIA_DEV_AUDIO_CAPTURE = 1, MDT_AUDIO_CAPTURE = 1,
        AUDIO_RENDER = 2, eAudioRender = 2, RealRender = 2, MEDIA_DEV_AUDIO_RENDER = 2, MDT_AUDIO_RENDER = 2,
        XYMDT_VIDEO_RENDER = 3,
    }

    public enum MediaFileErrorCodeMananged
    {
        MEDIAFILE_ERROR_PLAY_END = 1,
    }

    public enum MediaFileEventTypeMananged
    {
        MEDIAFILE_EVENT_START_DONE = 0, StartPlayed = 0,
        MEDIAFILE_EVENT_PLAY_INFO = 1,
        MEDIAFILE_EVENT_POSITION_CHANGED = 2,
        MEDIAFILE_EVENT_PAUSE_DONE = 3,
        MEDIAFILE_EVENT_STOP_DONE = 4, Completed = 4,
        MEDIAFILE_EVENT_ERROR = 5, Error = 5,
    }

    public enum MediaFileTypeManaged
    {
        MEDIAFILE_TYPE_INVALID = 0, MEDIA_FILE_NONE = 0,
        MEDIAFILE_TYPE_AUDIO = 1, MEDIA_FILE_AUIDO_ONLY = 1,
        MEDIAFILE_TYPE_VIDEO = 2, MEDIA_FILE_VIDEO_ONLY = 2, VIDEO = 2,
        MEDIAFILE_TYPE_AUDIO_VIDEO = 3, MEDIA_FILE_AUDIO_AND_VIDEO = 3,
        IMAGE = 4,
        PPT = 5,
        OTHER = 6,
        FRAME_TYPE_NONE = 7,
        FRAME_TYPE_PACKED = 8,
        FRAME_TYPE_PACKED_QN = 9,
        FRAME_TYPE_DUAL = 10,
    }

    public enum MediaMuteTypeManaged
    {
        AUDIO = 0,
        VIDEO = 1,
        kMediaMute_All = 2,
        eByProductMute = 3,
    }

    public enum MediaSourceManaged
    {
        WIN_CAMERA_VIDEO = 0,
        WIN_SECOND_CAMERA_VIDEO = 1,
    }

    public enum MicArrayProcessManaged
    {
        MAP_NULL = 0,
        MAP_RANDOM = 1,
    }

    public enum MuteReasonManaged
    {
        MuteReasonUser = 0,
        MuteReasonBwlimit = 1,
        MuteReasonNoAudio = 2,
        MuteReasonConfMgr = 3,
    }

    public enum PeerTypeManaged
    {
        NEMO_CONF = 1,
    }

    public enum RecordingStateManaged
    {
        STOP = 0, RECORDING_STATE_STOPED = 0,
        RECORDING_STATE_STARTED = 1,
    }

    public enum SoftSysTypeManaged
    {
        SOFT_NEMO = 0,
        SOFT_MC = 1,
        SOFT_SDK = 2,
    }

    public enum UILayoutFeccOri
    {
        CAN_FECC_ORI_INVALID = 0,
    }

    public enum VideoCaptureOrdinalManaged
    {
        VID_CAP_ORD_1 = 0, Normal = 0, VIDEO_CAPTURE_ORDINAL_FIRST = 0, VIDCAPORD_LOCAL = 0, VIDEO_CAPTURE_ORDINAL_1 = 0, Master = 0,
        Main = 0, VIDEO_CAPTURE_ORDINAL_FOREGROUND = 0, PRIMARY_VIDEO = 0, LOCAL_CAPTURE = 0, PRIMARY = 0, eRealCamera = 0,
        vidCapPrimary = 0, kCaptureOrdinal_Selfview = 0, VIDEO_CAPTURE_CALL = 0, CAMERA_PREVIEW = 0, eVideoCaptureOrdinal_Big = 0,
        VCLO_PRIMARY = 0,
        CameraSecond = 1, vidCapContent = 1, VIDEO_CAPTURE_CONTENT = 1,
    }

    public enum VideoStreamNameManaged
    {
        VIDEO_STREAM_NAME_VICE = 1,
    }

    public enum VideoStreamTypeManaged
    {
        VIDEO_MAIN = 0,
    }

    // named by type only in the project's files
    public enum CameraControlProperty { }
    public enum VideoProcAmpProperty { }
    public enum NetworkTypeManaged { }
    public enum VideoCaptureDevEventManaged { }
    public enum XYLinkVGAFormatManaged { }
    public enum VideoPreprocessorNameManaged { }
}
