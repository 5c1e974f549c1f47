/*
 * Keeps the state of the current call and meeting, and relays call, media and meeting events from
 * the conferencing SDK and the access server to the UI as C# events, observables and
 * BehaviorSubjects. The private constructor runs RegisterEventHandler, which attaches one private
 * handler per SDK or access-server event. Each handler logs, sometimes updates shared state, and
 * then raises its own event. Call-state changes take a separate path: they are copied into a
 * CallInfoPureManaged, moved onto the UI thread, and sorted into disconnected, offering or
 * connected handling. An outgoing call normally runs PrepareToMakeCall, which stores the dial
 * settings and fetches call URL info, then MakeCall, which starts the call, plays ringback with a
 * 60-second auto-stop and records call history; incoming calls fill the Incoming* properties,
 * which are cleared again on disconnect or reject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using log4net;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Utils;
using UICommons.Base;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using WinXYSDK;

namespace FenmeVex.ViewModel.Data
{
    /// <summary>
    /// Process-wide singleton reached through GetService, since the constructor is private. Most
    /// members are public mutable properties read and written by view models and by the event
    /// handlers below, so the object acts as a shared blackboard for the current call. Only the
    /// call-state path is explicitly moved onto the UI thread with App.RunOnUIThread. Every other
    /// handler raises its event on the thread the SDK calls it on, unless the subscriber adds
    /// dispatcher scheduling itself.
    /// </summary>
    public class CallService
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(CallService));

        /// <summary>
        /// Lazy&lt;T&gt; with the default mode builds the instance once, in a thread-safe way, on
        /// the first GetService call. Creating it registers the SDK handlers, so events are only
        /// relayed once something has asked for the service. If the nemo service is not available
        /// at that moment, RegisterEventHandler attaches nothing.
        /// </summary>
        private static readonly Lazy<CallService>
            Lazy = new Lazy<CallService>(() => new CallService());

        /// <summary>
        /// Subscription to the 60-second timer started by StartPlayRing; StopPlayRing disposes it
        /// so the pending auto-stop does not fire later.
        /// </summary>
        private IDisposable callRingTimer;

        public static CallService GetService()
        {
            return Lazy.Value;
        }

        #region UI Properties

        /// <summary>
        /// 拨打电话的号码或者appId
        /// </summary>
        public string CallNumber { get; set; } = string.Empty;


        /// <summary>
        /// Number being dialled, set by PrepareToMakeCall and by SchemeCall. RejectCall uses it as
        /// the call-history target and then clears it to empty.
        /// </summary>
        public string DialNumber { get; set; } = string.Empty;

        /// <summary>
        /// 当前呼叫的来源
        /// </summary>
        public ParticipateMeetingEnum CallSource { get; set; } = ParticipateMeetingEnum.None;
        /// <summary>
        /// A public delegate field, not an event, so assigning to it replaces any handler already
        /// there. It is raised only for disconnected and connected states, never for offering or
        /// calling, unlike CallStateUpdateEvent.
        /// </summary>
        public Action<CallStateEventArgs> CallStateUpdateEvent4CallWin;

        /// <summary>
        /// 打给对端的号码
        /// </summary>
        public string CalleeNumber { get; set; }

        /// <summary>
        /// Filled by StartPrepareToMakeCall from the call URL info the server returns for the
        /// dialled number.
        /// </summary>
        public string CalleeDisplayNumber { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public EDeviceType CalleeDeviceType { get; set; }

        /// <summary>
        /// 打电话的名称
        /// </summary>
        public string CalleeDisplayName { get; set; }

        /// <summary>
        /// 本地的呼叫类型
        /// </summary>
        public UIDialType DialType { get; set; }

        /// <summary>
        /// 当前呼叫sessionmode
        /// </summary>
        public UICallSessionMode CallSessionMode { get; set; }

        /// <summary>
        /// 选中的设备
        /// </summary>
        public DeviceInfo SelectedDevice { get; set; }

        /// <summary>
        /// Set from commonStr or append when an invitation arrives, refreshed when an incoming call
        /// connects, and set to empty by ResetIncomingCallMsg.
        /// </summary>
        public string IncomingDisplayNumber { get; private set; }

        /// <summary>
        /// Only assigned when an incoming call with URL info connects, derived from that info's
        /// numberType. ResetIncomingCallMsg returns it to EDTUnknown.
        /// </summary>
        public EDeviceType IncomingDeviceType { get; private set; }

        /// <summary>
        /// The caller's remote URI with everything from the first ';' removed, see
        /// GetCallSessionRemoteUrl. RejectIncomingCall and AcceptIncomingCall use it as the
        /// call-history URL.
        /// </summary>
        public string IncomingCallUrl { get; set; }

        /// <summary>
        /// 远端发过来的显示用户名
        /// </summary>
        public string IncomingUsername { get; set; }

        /// <summary>
        /// This class only reads it, in HandleCallConnected and OnCallReplace, to build
        /// SelectedDevice from mIncomingCallUrlInfo, and clears it in Reset.
        /// </summary>
        public CallSession IncomingCallSession { get; set; }

        public UserCallState UserCallState { get; set; }

        /// <summary>
        /// Desired local camera mute for the call. It is filled from the prepare info, scheme links
        /// or local settings, and UpdateCameraSet applies it to the SDK.
        /// </summary>
        public bool InCallVideoMute { get; set; }

        /// <summary>
        /// Backing field for InCallMicMute; the property passes values straight through with no
        /// side effects.
        /// </summary>
        private bool _debugInCallMicMute = false;

        /// <summary>
        /// Desired local mic mute. Besides callers, UpdateInCallMicMute sets it when conference
        /// management reports mute, forcemute or unmute, and UpdateMicMute pushes a true value to
        /// the SDK.
        /// </summary>
        public bool InCallMicMute
        {
            get { return _debugInCallMicMute; }
            set
            {
                _debugInCallMicMute = value;
            }
        }

        /// <summary>
        /// 是否是呼入电话
        /// </summary>
        public bool IsIncomingCall { get; set; }

        /// <summary>
        /// 通话时，当前的session
        /// </summary>
        public CallSession ActiveCallSession { get; set; }
        public CallInfoPureManaged ActiveCallInfo { get; set; }

        /// <summary>
        /// Starts at -1 and is set when a call enters offering or calling, and to the old index on
        /// a call replace. SendRequestInfomation addresses this index.
        /// </summary>
        public int CallIndex { get; set; } = -1;
        /// <summary>
        /// 当前正在通话的callIndex
        /// </summary>
        public int CurrentCallIndex { get; private set; }

        /// <summary>
        /// 当前正在通话的号码
        /// </summary>
        public string CurrentCallNumber { get; set; } = string.Empty;

        /// <summary>
        /// 当前通话是否没有摄像头
        /// </summary>
        public bool NoCameraAvailable { get; set; } = false;

        /// <summary>
        /// sdk拨打电话
        /// </summary>
        public CallStateManaged CurrentCallState { get; private set; } = CallStateManaged.eIdle;

        /// <summary>
        /// 听会/会控
        /// </summary>
        public bool IsMeeting { get; set; } = false;

        /// <summary>
        /// Loaded by Init from the local settings of the given identity and cleared to null by
        /// Reset.
        /// </summary>
        public DefaultMicCameraConfig MicCameraConfig { get; set; }

        public string SecurityKey { get; set; }

        /// <summary>
        /// Derived in ParseCommonStr from confAuxProperties.inoutReminder: "true" in any letter
        /// case or "1" gives true, anything else or a missing value gives false.
        /// HandleCallConnected passes it to SubscribeInOutReminder.
        /// </summary>
        public bool IsSubscribeReminder { get; set; }

        /// <summary>
        /// 区分日程会议
        /// </summary>
        public string ScheduledPassword { get; set; } = string.Empty;

        /// <summary>
        /// 区分日程会议
        /// </summary>
        public string HostPwd { get; set; } = "";

        /// <summary>
        /// 调用SDK的 Extinfo 方法发送的 数据
        /// </summary>
        public string ScheduledMeetingId { get; set; } = string.Empty;

        public string ScheduledMeetingTitle { get; set; } = string.Empty;

        /// <summary>
        /// Set true by OnInviteCallNotify and otherwise copied from the prepare info in
        /// PrepareToMakeCall.
        /// </summary>
        public bool IsScheduledMeetingControl { get; set; } = false;
        /// <summary>
        /// 收藏 、常用 
        /// </summary>
        public string ShareCenterUrl { get; set; } = string.Empty;


        /// <summary>
        /// IM状态
        /// </summary>
        public IMStatusInfo IMStatusInfo { get; set; } = new IMStatusInfo();

        /// <summary>
        /// 当前的会议信息
        /// </summary>
        public CallUrlInfoResponse CurrentCallUrlInfo { get; set; } = null;

        public Html5Urls Html5Urls { get; set; } = new Html5Urls();
        /// <summary>
        /// 匿名会议
        /// </summary>
        public bool AnonymousCall { get; set; } = false;

        /// <summary>
        /// Backing value for Watermark, starting at "0"; assign through the property so that
        /// WatermarkChangedEvent fires.
        /// </summary>
        private string mWatermark = "0";

        /// <summary>
        /// 会议是否已经连接上了
        /// </summary>
        public bool IsCallConnected { get; set; } = false;

        /// <summary>
        /// 发起会议查询请求后的结果,离线会议和指示灯状态是用来做会议冲突警告所用。
        /// </summary>
        public List<CloudMeetingRoom> CloudMeetingRooms { get; set; } = new List<CloudMeetingRoom>();

        /// <summary>
        /// 入会主席模式时的主席 callUri ，通过 callUrlInfo 接口来获取的
        /// </summary>
        public string ChairmanCallUri { get; set; } = string.Empty;

        /// <summary>
        /// 入会主席模式时的主席昵称 ，通过 callUrlInfo 接口来获取的
        /// </summary>
        public string MeetingRoomDisplayName { get; set; } = string.Empty;

        /// <summary>
        ///  记录点击加入当前正在通话的会议的MeetingNnumber; eg:110@CONFNO 取110
        /// (从通话框点击加入会议，请求 /rest/callurl/{callNumber}/info 取其confNum作为回拨接口的参数,目的是为了后续加入列表的删除操作)
        /// </summary>
        public string MeetingRoomNumber { get; private set; } = string.Empty;

        /// <summary>
        /// true 表示直接入会而非预览会议
        /// </summary>
        public bool StraightJoinAnonMeeting { get; set; } = false;

        /// <summary>
        /// Plain-text password taken from a Base64 scheme-link password and decoded as UTF-8.
        /// HandleCallDisconnected clears it unless EndCallForLinkJoinMeeting is set.
        /// </summary>
        public string SchemeCallPwd { get; set; } = string.Empty;

        /// <summary>
        /// True once SchemeCall has decoded a link password; cleared together with SchemeCallPwd on
        /// disconnect.
        /// </summary>
        public bool SchemeCallHasPwd { get; set; }

        /// <summary>
        /// false 表示假会控   挂断电话时，不关闭客户端 
        /// </summary>
        public bool QuitWhenCallFinish { get; set; } = true;

        public string SchemeCallURLStr { get; set; } = string.Empty;


        public bool IsChairmanMode { get; set; } = false;

        /// <summary>
        /// 记录从url加入会议结束通话后不关闭客户端
        /// </summary>
        public bool EndCallForLinkJoinMeeting { get; set; }

        /// <summary>
        /// 表示当前通话是软终端请求的原始http设备的呼叫
        /// </summary>
        public bool IsSoftCallInvitation { get; set; } = false;

        /// <summary>
        /// Result of the most recent SchemeCall parse; each call replaces it, and LinkStartEvent
        /// carries the same object.
        /// </summary>
        public LinkStart LinkStart { get; private set; } = null;

        /// <summary>
        /// Records the isPub argument of the last SchemeCall.
        /// </summary>
        public bool IsPubSchemeCall { get; private set; }

        /// <summary>
        /// Records the isAnonymous argument of the last SchemeCall.
        /// </summary>
        public bool IsAnonymousSchemeCall { get; private set; }

        /// <summary>
        /// 1.2.1版本增加输入会议号界面 显示当前会议号
        /// </summary>
        public bool DisplayConfNum
        {
            // Returns the stored flag, which starts as true (mDisplayConfNum).
            get { return mDisplayConfNum; }
            // The change event is raised before the new value is stored, so a handler that reads
            // DisplayConfNum inside the callback still sees the old value. It also fires when the
            // value is unchanged, unlike Watermark.
            set
            {
                OnDisplayConfNumChanged?.Invoke(value);
                mDisplayConfNum = value;
            }
        }
        
        /// <summary>
        ///  监听 会议号显示框 配置的改变事件
        /// </summary>
        private event Action<bool> OnDisplayConfNumChanged;
        /// <summary>
        /// Wraps the private change event so it can only be observed from outside. Handlers run on
        /// the dispatcher through ObserveOnDispatcher, and callers stop listening by disposing the
        /// returned IDisposable.
        /// </summary>
        public IDisposable SubscribeDisplayConfNumChanged(Action<bool> action)
        {
            return Observable.FromEvent<bool>(ac=> OnDisplayConfNumChanged+=ac, rc=> OnDisplayConfNumChanged-=rc)
                             .ObserveOnDispatcher().XySubscribe(action);
        }

        /// <summary>
        /// Starts with null, so a new subscriber immediately receives either the latest conference
        /// info or null. OnConfInfoChanged feeds it and ResetBehaviorSubject pushes null back into
        /// it, so subscribers must handle null.
        /// </summary>
        private BehaviorSubject<ConfInfoManaged> confInfoBeahavSubj = new BehaviorSubject<ConfInfoManaged>(null);

        /// <summary>
        /// 头部水印配置，仅S10支持 正常为0  true水印 false标签  2、水印+标签
        /// </summary>
        public string Watermark
        {
            // Returns the current mode string, "0" until a commonStr or call replace sets another
            // value.
            get { return mWatermark; }
            // Raises WatermarkChangedEvent only on a real string change: assigning "2" twice in a
            // row fires once. AcceptIncomingCall sets "0", which fires only if the previous value
            // differed.
            set
            {
                if (mWatermark != value)
                {
                    mWatermark = value;
                    WatermarkChangedEvent?.Invoke(mWatermark);
                }
            }
        }
        /// <summary>
        /// 头部水印/标签显示配置变化事件
        /// </summary>
        public event Action<string> WatermarkChangedEvent;

        /// <summary>
        /// 会控面板数据前置请求的结果传递
        /// </summary>
        public ConfMgmtVoteSignature VoteSig { get; set; } = null;
        public ConfMgmtVoteSignatureUser VoteUser { get; set; } = null;
        public ConfMgmtAnswerPublish AnswerPublish { get; set; } = null;

        /// <summary>
        ///  记录已方会议号
        /// </summary>
        public void SetMeetingRoomNumber(string vcNumber)
        {
            // vcNumber must not be null, since Equals is called on it. For the two fixed numbers,
            // or when the current call URL info has numberType "VIRTUALNEMO", the supplied number
            // is replaced by the active session's vcNumber, which is null when there is no active
            // session. Example: passing "188188" during a call whose session vcNumber is "9001"
            // stores "9001".
            if (vcNumber.Equals("188188")
                || vcNumber.Equals("288288")
                || CurrentCallUrlInfo?.numberType == "VIRTUALNEMO")
            {
                vcNumber = ActiveCallSession?.mCallInfoManaged?.vcNumber;

                Log.Info("SetMeetingRoomNumber:"+ vcNumber);
            }
            MeetingRoomNumber = vcNumber;
        }

        #endregion

        #region properties

        /// <summary>
        /// Set only by the response handler in CheckIfHost and cleared by ResetHostOwnerInfo. It is
        /// one of the four inputs of IsMeetingOwnerOrHost.
        /// </summary>
        public bool IsCheckHost { get; private set;} = false;

        /// <summary>
        /// Backing value for DisplayConfNum, true by default and set back to true on every call
        /// replace.
        /// </summary>
        private bool mDisplayConfNum = true;

        public CommonNotifyDataInfo CoChairNotifyData { get; set; } = new CommonNotifyDataInfo();

        #endregion

        #region Events

        public event Action<LinkStart> LinkStartEvent;

        /// <summary>
        /// Every *Obs property below follows the same pattern. Each read creates a new wrapper,
        /// each subscription adds one handler to the underlying event, and disposing that
        /// subscription removes the handler again. Nothing is buffered, so events raised before
        /// subscribing are lost.
        /// </summary>
        public IObservable<LinkStart> LinkStartEventObservable => Observable.FromEvent<LinkStart>(
            action => { LinkStartEvent += action; },
            action => { LinkStartEvent -= action; });

        public event Action<IncomingCallEventArgs> IncomingCallEvent;

        /// <summary>
        /// Raised by OnCallInvitation and OnConfCall after the Incoming* properties are updated, so
        /// subscribers can read them.
        /// </summary>
        public IObservable<IncomingCallEventArgs> IncomingCallEventObs => Observable.FromEvent<IncomingCallEventArgs>(
            action => { IncomingCallEvent += action; },
            action => { IncomingCallEvent -= action; });

        public event Action<CallReplaceEventArgs> CallReplaceEvent;

        /// <summary>
        /// Raised at the end of OnCallReplace, after the active session, watermark and device
        /// selection have been updated.
        /// </summary>
        public IObservable<CallReplaceEventArgs> CallReplaceEventObs => Observable.FromEvent<CallReplaceEventArgs>(
            action => { CallReplaceEvent += action; },
            action => { CallReplaceEvent -= action; });

        public event Action<CallExceptionEventArgs> CallExceptionEvent;

        /// <summary>
        /// Raised by OnCallException after it has handed a synthetic disconnected state to
        /// OnCallStateUpdated.
        /// </summary>
        public IObservable<CallExceptionEventArgs> CallExceptionEventObs => Observable.FromEvent<CallExceptionEventArgs>(
            action => { CallExceptionEvent += action; },
            action => { CallExceptionEvent -= action; });

        public event Action<CallStateEventArgs> CallStateUpdateEvent;

        /// <summary>
        /// Covers disconnected, offering or calling, and connected states; states outside these
        /// groups are only logged.
        /// </summary>
        public IObservable<CallStateEventArgs> CallStateUpdateEventObs => Observable.FromEvent<CallStateEventArgs>(
            action => { CallStateUpdateEvent += action; },
            action => { CallStateUpdateEvent -= action; });

        /// <summary>
        /// BehaviorSubject seeded with null, so a late subscriber still gets the last published
        /// answer result. It is fed by OnAnswerPublish and reset to null by ResetBehaviorSubject.
        /// </summary>
        public BehaviorSubject<ConfMgmtAnswerPublish> ConfInteractPublishResultEvent =
            new BehaviorSubject<ConfMgmtAnswerPublish>(null);

        /// <summary>
        /// Delivers on the dispatcher, replaying the current value, which may be null, on
        /// subscribe.
        /// </summary>
        public IDisposable ConfInteractPublishResultEventObs(Action<ConfMgmtAnswerPublish> onConfInteract)
        {
            return ConfInteractPublishResultEvent
                .ObserveOnDispatcher().XySubscribe(onConfInteract);
        }

        /// <summary>
        /// Only ever raised with true, by OnCloseAnswerResult.
        /// </summary>
        public event Action<bool> ConfInteractCloseResultEvent;

        public IObservable<bool> ConfInteractCloseResultEventObs => Observable.FromEvent<bool>(
            action => { ConfInteractCloseResultEvent += action; },
            action => { ConfInteractCloseResultEvent -= action; });

        /// <summary>
        /// A public delegate field that the observable below attaches to with += and -=. Nothing in
        /// this class invokes it.
        /// </summary>
        public Action<string> OnIMStatusChanged;

        public IObservable<string> OnIMStatusChangedEventObs => Observable.FromEvent<string>(
            action => { OnIMStatusChanged += action; },
            action => { OnIMStatusChanged -= action; });

        /// <summary>
        /// Private, so outside code can only observe it through InviteCallNotifyEventObs; raised by
        /// OnInviteCallNotify.
        /// </summary>
        private event Action<InviteCallNotifyEventArgs> InviteCallNotifyEvent;

        public IObservable<InviteCallNotifyEventArgs> InviteCallNotifyEventObs => Observable.FromEvent<InviteCallNotifyEventArgs>(
            action => { InviteCallNotifyEvent += action; },
            action => { InviteCallNotifyEvent -= action; });

        public event Action<CallEventReportInfoManaged> CallEventReportEvent;

        public IObservable<CallEventReportInfoManaged> CallEventReportEventObs => Observable.FromEvent<CallEventReportInfoManaged>(
            action => { CallEventReportEvent += action; },
            action => { CallEventReportEvent -= action; });

        public event Action<RecordStateChangedManaged> RecordStateChangedEvent;

        public IObservable<RecordStateChangedManaged> RecordStateChangedEventObs => Observable.FromEvent<RecordStateChangedManaged>(
            action => { RecordStateChangedEvent += action; },
            action => { RecordStateChangedEvent -= action; });

        public event Action<OperateRecordAck> OperateRecordAckEvent;

        public IObservable<OperateRecordAck> OperateRecordAckEventObs => Observable.FromEvent<OperateRecordAck>(
            action => { OperateRecordAckEvent += action; },
            action => { OperateRecordAckEvent -= action; });

        public event Action<RecordStateNotifyManaged> RecordStateNotificationEvent;

        public IObservable<RecordStateNotifyManaged> RecordStateNotificationEventObs => Observable.FromEvent<RecordStateNotifyManaged>(
            action => { RecordStateNotificationEvent += action; },
            action => { RecordStateNotificationEvent -= action; });

        public event Action<WhiteboardStateInfoManaged> WhiteboardStateChangedEvent;

        public IObservable<WhiteboardStateInfoManaged> WhiteboardStateChangedEventObs => Observable.FromEvent<WhiteboardStateInfoManaged>(
            action => { WhiteboardStateChangedEvent += action; },
            action => { WhiteboardStateChangedEvent -= action; });

        public event Action<AnnotationStateInfoManaged> AnnotationStateChangedEvent;

        public IObservable<AnnotationStateInfoManaged> AnnotationStateChangedEventObs => Observable.FromEvent<AnnotationStateInfoManaged>(
            action => { AnnotationStateChangedEvent += action; },
            action => { AnnotationStateChangedEvent -= action; });

        public event Action<ConfMgmtInfoManaged> ConfMgmtStateChangedEvent;

        public IObservable<ConfMgmtInfoManaged> ConfMgmtStateChangedEventObs => Observable.FromEvent<ConfMgmtInfoManaged>(
            action => { ConfMgmtStateChangedEvent += action; },
            action => { ConfMgmtStateChangedEvent -= action; });

        public event Action<VideoExceptionInfoManaged> VideoInputExceptionEvent;

        public IObservable<VideoExceptionInfoManaged> VideoInputExceptionEventObs => Observable.FromEvent<VideoExceptionInfoManaged>(
            action => { VideoInputExceptionEvent += action; },
            action => { VideoInputExceptionEvent -= action; });

        /// <summary>
        /// Carries the SDK's network indicator level unchanged.
        /// </summary>
        private event Action<int> NetworkIndicatorLevelEvent;
        public IObservable<int> NetworkIndicatorLevelEventObs => Observable.FromEvent<int>(
            action => { NetworkIndicatorLevelEvent += action; },
            action => { NetworkIndicatorLevelEvent -= action; });
        /// <summary>
        /// 远端语音或者视频保留，本地保持
        /// </summary>
        private event Action<HoldMediaEventArgs> OnHoldMediaEvent;
        /// <summary>
        /// Wraps the private hold event; each HoldMediaEventArgs carries the call index and whether
        /// media is on hold.
        /// </summary>
        public IObservable<HoldMediaEventArgs> OnHoldMediaEventObs => Observable.FromEvent<HoldMediaEventArgs>(
            action => { OnHoldMediaEvent += action; },
            action => { OnHoldMediaEvent -= action; });

        private event Action<LayoutChangedInfoManaged> VideoStreamChangedEvent;
        /// <summary>
        /// Raw layout changes from the SDK, passed through without logging.
        /// </summary>
        public IObservable<LayoutChangedInfoManaged> VideoStreamChangedEventObs => Observable.FromEvent<LayoutChangedInfoManaged>(
            action => { VideoStreamChangedEvent += action; },
            action => { VideoStreamChangedEvent -= action; });

        /// <summary>
        /// Holds the latest UI layout result, starting with null, so a view subscribing late still
        /// gets the current layout. ResetBehaviorSubject pushes null into it.
        /// </summary>
        private BehaviorSubject<UILayoutResultManaged> videoStreamChangedUIBeSubj =
            new BehaviorSubject<UILayoutResultManaged>(null);


      
        /// <summary>
        /// SubscribeOnDispatcher runs the subscription itself on the dispatcher and
        /// ObserveOnDispatcher delivers values there, replaying the current value, possibly null,
        /// first.
        /// </summary>
        public IDisposable SubscribeVideoStreamChangedUI(Action<UILayoutResultManaged> action)
        {
            return videoStreamChangedUIBeSubj
                .ObserveOnDispatcher()
                .SubscribeOnDispatcher()
                .XySubscribe(action);
        }

        /// <summary>
        /// Attached directly to the SDK's OnVideoStreamChangedUI and also public, so other code can
        /// push a layout too. info must not be null, since it is serialised for the log before
        /// being published.
        /// </summary>
        public void HandleVideoStreamChangedUI(UILayoutResultManaged info)
        {
            Log.Info("--"+nameof(HandleVideoStreamChangedUI)+"-- info:"+LogUtil.Base64Log(info.toJson()));
            videoStreamChangedUIBeSubj.OnNext(info);
        }
        
        public event Action<IMNotificationManaged> ImNotificationEvent;
        public IObservable<IMNotificationManaged> ImNotificationEventObs => Observable.FromEvent<IMNotificationManaged>(
            action => { ImNotificationEvent += action; },
            action => { ImNotificationEvent -= action; });

        public event Action<AIParamManaged> AiFaceRecvEvent;
        public IObservable<AIParamManaged> AiFaceRecvEventObs => Observable.FromEvent<AIParamManaged>(
            action => { AiFaceRecvEvent += action; },
            action => { AiFaceRecvEvent -= action; });

        public event Action<MicArrayBestMicInfoManaged> MicArrayBestMicChangedEvent;
        public IObservable<MicArrayBestMicInfoManaged> MicArrayBestMicChangedEventObs => Observable.FromEvent<MicArrayBestMicInfoManaged>(
            action => { MicArrayBestMicChangedEvent += action; },
            action => { MicArrayBestMicChangedEvent -= action; });

        /// <summary>
        /// Private, with the payload always EventArgs.Empty; only the observable is visible
        /// outside.
        /// </summary>
        private event Action<EventArgs> MicClippingDetectedEvent;
        public IObservable<EventArgs> MicClippingDetectedEventObs => Observable.FromEvent<EventArgs>(
            action => { MicClippingDetectedEvent += action; },
            action => { MicClippingDetectedEvent -= action; });

        /// <summary>
        /// Raised with EventArgs.Empty when the SDK reports a UDP block.
        /// </summary>
        public event Action<EventArgs> UdpBlockReportEvent;
        public IObservable<EventArgs> UdpBlockReportEventObs => Observable.FromEvent<EventArgs>(
            action => { UdpBlockReportEvent += action; },
            action => { UdpBlockReportEvent -= action; });

        public event Action<int> VideoStatusChangedEvent;
        public IObservable<int> VideoStatusChangedEventObs => Observable.FromEvent<int>(
            action => { VideoStatusChangedEvent += action; },
            action => { VideoStatusChangedEvent -= action; });

        public event Action<MediaFileEventArgMananged> MediaFileEvent;
        public IObservable<MediaFileEventArgMananged> MediaFileEventObs => Observable.FromEvent<MediaFileEventArgMananged>(
            action => { MediaFileEvent += action; },
            action => { MediaFileEvent -= action; });

        public event Action<DualStreamStateEventArgs> DualStreamStateChangedEvent;
        public IObservable<DualStreamStateEventArgs> DualStreamStateChangedEventObs => Observable.FromEvent<DualStreamStateEventArgs>(
            action => { DualStreamStateChangedEvent += action; },
            action => { DualStreamStateChangedEvent -= action; });

        public event Action<EncoderCapabilityChangedEventArgs> EncoderCapabilityChangedEvent;
        public IObservable<EncoderCapabilityChangedEventArgs> EncoderCapabilityChangedEventObs => Observable.FromEvent<EncoderCapabilityChangedEventArgs>(
            action => { EncoderCapabilityChangedEvent += action; },
            action => { EncoderCapabilityChangedEvent -= action; });

        public event Action<InOutReminderManaged> InOutReminderEvent;
        public IObservable<InOutReminderManaged> InOutReminderEventObs => Observable.FromEvent<InOutReminderManaged>(
            action => { InOutReminderEvent += action; },
            action => { InOutReminderEvent -= action; });

        public event Action<CallModeInfoManaged> NeedChangeCallModeEvent;

        public IObservable<CallModeInfoManaged> NeedChangeCallModeEventObs => Observable.FromEvent<CallModeInfoManaged>(
            action => { NeedChangeCallModeEvent += action; },
            action => { NeedChangeCallModeEvent -= action; });

        public event Action<RequestSpeakInformationEventArgs> RequestSpeakInformationEvent;

        public IObservable<RequestSpeakInformationEventArgs> RequestSpeakInformationEventObs => Observable.FromEvent<RequestSpeakInformationEventArgs>(
            action => { RequestSpeakInformationEvent += action; },
            action => { RequestSpeakInformationEvent -= action; });
        #endregion
        /// <summary>
        /// Attaching handlers in the constructor means the singleton listens from the moment Lazy
        /// creates it.
        /// </summary>
        private CallService()
        {
            RegisterEventHandler();
        }

        #region Event Handle

        /// <summary>
        /// Attaches every handler to the nemo service's SDK events and access events. Calling it
        /// again adds the same handlers a second time, following normal C# event semantics, so each
        /// SDK event would be handled twice. If there is no nemo service, it returns without doing
        /// anything.
        /// </summary>
        public void RegisterEventHandler()
        {
            INemoService nemoService = VellaLix.Service.NemoServiceFactory.getNemoService();
            if (nemoService != null)
            {
                nemoService.WinXYSDKEvents().OnCallException += OnCallException;
                nemoService.WinXYSDKEvents().OnCallStateUpdated += OnCallStateUpdated;
                nemoService.WinXYSDKEvents().OnRecordingStateChanged += OnRecordingStateChanged;
                nemoService.WinXYSDKEvents().OnOperateRecordAck += OnOperateRecordAck;
                nemoService.WinXYSDKEvents().OnRecordingStateNotification += OnRecordingStateNotification;
                nemoService.WinXYSDKEvents().OnCallInvitation += OnCallInvitation;
                nemoService.WinXYSDKEvents().OnConfCall += OnConfCall;
                nemoService.WinXYSDKEvents().OnCallEventReport += OnCallEventReport;
                nemoService.WinXYSDKEvents().OnCallReplace += OnCallReplace;
                nemoService.WinXYSDKEvents().OnWhiteboardStateChanged += OnWhiteboardStateChanged;
                nemoService.WinXYSDKEvents().OnAnnotationStateChanged += OnAnnotationStateChanged;
                nemoService.WinXYSDKEvents().OnConfMgmtStateChanged += OnConfMgmtStateChanged;
                nemoService.WinXYSDKEvents().OnVideoInputException += OnVideoInputException;
                nemoService.WinXYSDKEvents().OnNetworkIndicatorLevel += OnNetworkIndicatorLevel;
                nemoService.WinXYSDKEvents().OnHoldMedia += OnHoldMedia;
                nemoService.WinXYSDKEvents().OnVideoStreamChanged += OnVideoStreamChanged;
                // The UI layout event is wired straight to the public HandleVideoStreamChangedUI
                // instead of a private relay.
                nemoService.WinXYSDKEvents().OnVideoStreamChangedUI += HandleVideoStreamChangedUI;
                nemoService.WinXYSDKEvents().OnConfInfoChanged += OnConfInfoChanged;
                nemoService.WinXYSDKEvents().OnIMNotification += OnIMNotification;
                nemoService.WinXYSDKEvents().OnAiFaceRecv += OnAiFaceRecv;
                nemoService.WinXYSDKEvents().OnMicArrayBestMicChanged += OnMicArrayBestMicChanged;
                nemoService.WinXYSDKEvents().OnMicClippingDetected += OnMicClippingDetected;
                nemoService.WinXYSDKEvents().OnUdpBlockReport += OnUdpBlockReport;
                nemoService.WinXYSDKEvents().OnVideoStatusChange += OnVideoStatusChange;
                nemoService.WinXYSDKEvents().OnMediaFileEvent += OnMediaFileEvent;
                nemoService.WinXYSDKEvents().OnDualStreamStateChanged += OnDualStreamStateChanged;
                nemoService.WinXYSDKEvents().OnEncoderCapabilityChanged += OnEncoderCapabilityChanged;
                nemoService.WinXYSDKEvents().OnInOutReminder += OnInOutReminder;
                nemoService.WinXYSDKEvents().OnNeedChangeCallModeEvent += OnNeedChangeCallModeEvent;
                nemoService.WinXYSDKEvents().OnRequestSpeakInfoChanged += OnRequestSpeakInfoChanged;
                // Access-server events, feeding meeting invitation, vote and answer, and co-chair
                // state.
                nemoService.AccessEvents().OnInviteCallNotify += OnInviteCallNotify;
                nemoService.AccessEvents().OnVoteSignature += OnVoteSignature;
                nemoService.AccessEvents().OnVoteSignatureUser += OnVoteSignatureUser;
                nemoService.AccessEvents().OnAnswerPublish += OnAnswerPublish;
                nemoService.AccessEvents().OnCloseAnswerResult += OnCloseAnswerResult;
                nemoService.AccessEvents().OnAccessServerCoChairInfo += OnAccessServerCoChairInfo;
            }
        }

        /// <summary>
        /// Detaches the SDK and access-server handlers listed below, looking up the nemo service
        /// again and doing nothing if none is returned.
        /// </summary>
        public void UnregisterEventHandler()
        {
            INemoService nemoService = VellaLix.Service.NemoServiceFactory.getNemoService();
            if (nemoService != null)
            {
                nemoService.WinXYSDKEvents().OnCallException -= OnCallException;
                nemoService.WinXYSDKEvents().OnCallStateUpdated -= OnCallStateUpdated;
                nemoService.WinXYSDKEvents().OnRecordingStateChanged -= OnRecordingStateChanged;
                nemoService.WinXYSDKEvents().OnOperateRecordAck -= OnOperateRecordAck;
                nemoService.WinXYSDKEvents().OnRecordingStateNotification -= OnRecordingStateNotification;
                nemoService.WinXYSDKEvents().OnCallInvitation -= OnCallInvitation;
                nemoService.WinXYSDKEvents().OnConfCall -= OnConfCall;
                nemoService.WinXYSDKEvents().OnCallEventReport -= OnCallEventReport;
                nemoService.WinXYSDKEvents().OnCallReplace -= OnCallReplace;
                nemoService.WinXYSDKEvents().OnWhiteboardStateChanged -= OnWhiteboardStateChanged;
                nemoService.WinXYSDKEvents().OnAnnotationStateChanged -= OnAnnotationStateChanged;
                nemoService.WinXYSDKEvents().OnConfMgmtStateChanged -= OnConfMgmtStateChanged;
                nemoService.WinXYSDKEvents().OnVideoInputException -= OnVideoInputException;
                nemoService.WinXYSDKEvents().OnNetworkIndicatorLevel -= OnNetworkIndicatorLevel;
                nemoService.WinXYSDKEvents().OnHoldMedia -= OnHoldMedia;
                nemoService.WinXYSDKEvents().OnVideoStreamChanged -= OnVideoStreamChanged;
                nemoService.WinXYSDKEvents().OnVideoStreamChangedUI -= HandleVideoStreamChangedUI;
                nemoService.WinXYSDKEvents().OnConfInfoChanged -= OnConfInfoChanged;
                nemoService.WinXYSDKEvents().OnIMNotification -= OnIMNotification;
                nemoService.WinXYSDKEvents().OnAiFaceRecv -= OnAiFaceRecv;
                nemoService.WinXYSDKEvents().OnMicArrayBestMicChanged -= OnMicArrayBestMicChanged;
                nemoService.WinXYSDKEvents().OnMicClippingDetected -= OnMicClippingDetected;
                nemoService.WinXYSDKEvents().OnUdpBlockReport -= OnUdpBlockReport;
                nemoService.WinXYSDKEvents().OnVideoStatusChange -= OnVideoStatusChange;
                nemoService.WinXYSDKEvents().OnMediaFileEvent -= OnMediaFileEvent;
                nemoService.WinXYSDKEvents().OnDualStreamStateChanged -= OnDualStreamStateChanged;
                nemoService.WinXYSDKEvents().OnEncoderCapabilityChanged -= OnEncoderCapabilityChanged;
                nemoService.WinXYSDKEvents().OnInOutReminder -= OnInOutReminder;
                nemoService.WinXYSDKEvents().OnNeedChangeCallModeEvent -= OnNeedChangeCallModeEvent;
                nemoService.WinXYSDKEvents().OnRequestSpeakInfoChanged -= OnRequestSpeakInfoChanged;
                nemoService.AccessEvents().OnInviteCallNotify -= OnInviteCallNotify;
                nemoService.AccessEvents().OnVoteSignature -= OnVoteSignature;
                nemoService.AccessEvents().OnVoteSignatureUser -= OnVoteSignatureUser;
                nemoService.AccessEvents().OnAnswerPublish -= OnAnswerPublish;
                nemoService.AccessEvents().OnCloseAnswerResult -= OnCloseAnswerResult;
            }
        }

        /// <summary>
        /// Turns an SDK exception into a disconnected state update, with the exception as the
        /// reason, so the normal disconnect handling and its events run. That handling goes through
        /// App.RunOnUIThread, so whether it has finished before CallExceptionEvent fires depends on
        /// how that helper schedules the work.
        /// </summary>
        private void OnCallException(CallExceptionInfoManaged info)
        {
            CallStateChangedInfoManaged stateInfo = new CallStateChangedInfoManaged
            {
                callIndex = info.callIndex,
                state = CallStateManaged.eDisconnected,
                reason = info.exception
            };
            OnCallStateUpdated(stateInfo);

            CallExceptionEventArgs eventArgs = new CallExceptionEventArgs
            {
                ExceptionInfo = info,
                StateChangedInfo = stateInfo
            };

            CallExceptionEvent?.Invoke(eventArgs);
        }

        /// <summary>
        /// Entry point for SDK call-state changes. It copies the state, reason, vcnumber, meeting
        /// id, remote URI and commonStr into a new CallInfoPureManaged, whose other fields keep
        /// their defaults. The call index travels separately, and the rest of the work runs on the
        /// UI thread through App.RunOnUIThread.
        /// </summary>
        void OnCallStateUpdated(CallStateChangedInfoManaged info)
        {
            if (null == info)
            {
                Log.Info("OnOnCallStateUpdated info is null");
                return;
            }

            var callInfo = new CallInfoPureManaged
            {
                callState = info.state,
                disconnectReason = info.reason,
                vcNumber = info.vcnumber,
                meetingId = info.meetingId,
                remoteURI = info.remoteURI,
                commonStr = info.commonStr,
            };
            Log.Info($"OnOnCallStateUpdated, CallStateChangedInfoManaged state :{info.state},index:{info.callIndex} ,CallInfoPureManaged is:{callInfo.toJson()}");
            App.RunOnUIThread(() => OnCallStateUpdatePri(info.callIndex, callInfo));
        }

        /// <summary>
        /// CurrentCallState follows only the active call: with an active session on index 2, an
        /// update for index 3 leaves CurrentCallState unchanged. The switch below still runs for
        /// that index 3 update, though, so its handlers and events fire anyway.
        /// </summary>
        void OnCallStateUpdatePri(int callIndex, CallInfoPureManaged callInfo)
        {
            if (ActiveCallSession != null && ActiveCallSession.mCallIndex != callIndex)
            {
                Log.Info("OnCallStateUpdatePri, active call session is not null or callIndex is not active call index ");
            }
            else
            {
                CurrentCallState = callInfo.callState;
            }

            switch (callInfo.callState)
            {
                // eIdle and eDisconnected take the same end-of-call path.
                case CallStateManaged.eIdle: // 挂断
                case CallStateManaged.eDisconnected:
                    HandleCallDisconnected(callIndex, callInfo);
                    break;
                case CallStateManaged.eOffering:
                case CallStateManaged.eCalling:
                    HandleCallOffering(callIndex, callInfo);
                    break;
                case CallStateManaged.eConnected:
                    HandleCallConnected(callIndex, callInfo);
                    break;
                default:
                    Log.Warn($"OnCallStateUpdatePri, receive invalid call state:{CurrentCallState}");
                    break;
            }
        }

        /// <summary>
        /// Runs for any call index, including ones that are not the active call, and leaves
        /// ActiveCallSession untouched.
        /// </summary>
        private void HandleCallDisconnected(int callIndex, CallInfoPureManaged callInfo)
        {
            ResetIncomingCallMsg();

            // A link-joined meeting keeps its scheme password through one disconnect: when the
            // flag is set, the flag is cleared and the password kept, and the next disconnect
            // clears the password.
            if (!EndCallForLinkJoinMeeting)
            {
                SchemeCallHasPwd = false;
                SchemeCallPwd = string.Empty;
            }
            else
            {
                EndCallForLinkJoinMeeting = false;
            }

            // Ringback is stopped here only when no call is active and the index is positive; a
            // connected call stops it in HandleCallConnected instead.
            if (ActiveCallSession == null && callIndex > 0)
            {
                StopPlayRing();
            }

            CallStateEventArgs eventArgs = new CallStateEventArgs
            {
                CallIndex = callIndex,
                CallSource = CallSource,
                CallInfo = callInfo
            };

            CallStateUpdateEvent?.Invoke(eventArgs);
            CallStateUpdateEvent4CallWin?.Invoke(eventArgs);
        
        }

        /// <summary>
        /// Records the ringing call's index in CallIndex and raises only CallStateUpdateEvent;
        /// CallStateUpdateEvent4CallWin is not raised for this state.
        /// </summary>
        private void HandleCallOffering(int callIndex, CallInfoPureManaged callInfo)
        {
            CallIndex = callIndex;

            CallStateEventArgs eventArgs = new CallStateEventArgs
            {
                CallIndex = callIndex,
                CallSource = CallSource,
                CallInfo = callInfo
            };

            CallStateUpdateEvent?.Invoke(eventArgs);
        }

        /// <summary>
        /// Creates a fresh ActiveCallSession from the connected call's info, using an explicit cast
        /// to CallInfoManaged, before the event is raised, so subscribers see the new session. It
        /// resets local content sharing, stops ringback and applies the default face-detection
        /// display.
        /// </summary>
        private void HandleCallConnected(int callIndex, CallInfoPureManaged callInfo)
        {
            ActiveCallSession = new CallSession((CallInfoManaged)callInfo, callIndex);
            MainViewModel.GetInstance().SharingLocalContent = false;
            StopPlayRing();
            AiService.GetService().SetFaceDetectDisplayMode(FaceInfoDisplayMode.BADGE);
            AiService.GetService().SetFaceDetectRemoteFaceInfo(false);
            // The broadcast badge flag is applied again only when it is already on; otherwise it
            // stays off.
            if (AiService.GetService().GetFaceDetectBroadcastBadge())
            {
                AiService.GetService().SetFaceDetectBroadcastBadge(true);
            }

            // For an answered incoming call with server URL info, the remote party becomes
            // SelectedDevice and the incoming display fields are refreshed. The number comes from
            // commonStr's displayNum, or from append when that is null.
            if (IsIncomingCall && IncomingCallSession?.mIncomingCallUrlInfo != null)
            {
                Log.Info("mIncomingCallUrlInfo:" + IncomingCallSession.mIncomingCallUrlInfo.toJson());
                CallUrlInfoResponse call_urlinfo = IncomingCallSession.mIncomingCallUrlInfo;
                SelectedDevice = new DeviceInfo($"{call_urlinfo.deviceId}", call_urlinfo.displayName, call_urlinfo.number,
                    call_urlinfo.avatar, call_urlinfo.numberType, "", false);
                IncomingDeviceType = AppUtils.analysisDeviceTypeFromNumberType(call_urlinfo.numberType);
                IncomingDisplayNumber = GetService().GetIncomingCallerNumber(callInfo.commonStr, callInfo.append);
                DisplayConfNum = true;
            }

            if (!string.IsNullOrEmpty(callInfo?.commonStr))
            {
                // ParseCommonStr has to run first, because it computes IsSubscribeReminder, which
                // the next call sends to the SDK. It may also change Watermark and the hidden
                // watermark.
                ParseCommonStr(callInfo?.commonStr);
                Log.Info($"subscribeInOutReminder():{IsSubscribeReminder}");
                SubscribeInOutReminder(IsSubscribeReminder);
            }


            // A scheduled-meeting id survives only for calls started as ScheduleMeeting.
            if (CallSource != ParticipateMeetingEnum.ScheduleMeeting)
            {
                ScheduledMeetingId = string.Empty;
            }


            CallStateEventArgs eventArgs = new CallStateEventArgs
            {
                CallIndex = callIndex,
                CallSource = CallSource,
                CallInfo = callInfo
            };


            CallStateUpdateEvent?.Invoke(eventArgs);
            CallStateUpdateEvent4CallWin?.Invoke(eventArgs);
        }

        /// <summary>
        /// Sets the desired mute state from local settings according to how the call was started.
        /// AcceptCall and LinkUrl use the settings only; the meeting and contact sources also force
        /// the camera off when NoCameraAvailable is true. JoinMeeting, CallHistory, None and any
        /// source not listed leave both flags as they are. Settings are looked up by the login
        /// identity, which is null when there is no login response.
        /// </summary>
        public void CameraMicMuteConfig()
        {
            LocalAppSetting appSetting = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);
            switch (CallSource)
            {
                case ParticipateMeetingEnum.AcceptCall:
                    InCallVideoMute = appSetting.DefaultMicCameraConfig.IsSettingDisableCamera;
                    InCallMicMute = appSetting.DefaultMicCameraConfig.IsSettingDisableMic;
                    break;

                case ParticipateMeetingEnum.ContentOnly:
                case ParticipateMeetingEnum.InviteMeeting:
                case ParticipateMeetingEnum.HostMeeting:
                case ParticipateMeetingEnum.ScheduleMeeting:
                case ParticipateMeetingEnum.Live:
                case ParticipateMeetingEnum.Contact:
                    InCallVideoMute =
                        appSetting.DefaultMicCameraConfig.IsSettingDisableCamera || GetService().NoCameraAvailable;
                    InCallMicMute = appSetting.DefaultMicCameraConfig.IsSettingDisableMic;
                    break;

                case ParticipateMeetingEnum.JoinMeeting:
                case ParticipateMeetingEnum.CallHistory:
                    break;

                case ParticipateMeetingEnum.LinkUrl:
                    InCallVideoMute = appSetting.DefaultMicCameraConfig.IsSettingDisableCamera;
                    InCallMicMute = appSetting.DefaultMicCameraConfig.IsSettingDisableMic;
                    break;
            }
        }

        /// <summary>
        /// Same rule as the meeting sources in CameraMicMuteConfig, but applied whatever the call
        /// source is.
        /// </summary>
        public void SetCameraMicMuteWithSetting()
        {
            LocalAppSetting appSetting = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);
            InCallVideoMute = appSetting.DefaultMicCameraConfig.IsSettingDisableCamera || GetService().NoCameraAvailable;
            InCallMicMute = appSetting.DefaultMicCameraConfig.IsSettingDisableMic;
        }

        /// <summary>
        /// Pushes InCallVideoMute to the SDK and starts or stops the real camera to match. The mute
        /// branch reads ActiveCallSession.mCallIndex directly, so it needs an active session. The
        /// unmute branch uses index -1 when there is none.
        /// </summary>
        public void UpdateCameraSet()
        {
            if (InCallVideoMute)
            {
                VideoService.GetService().SetVideoMute(ActiveCallSession.mCallIndex, true);
                VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.eRealCamera);
            }
            else
            {
                VideoService.GetService().SetVideoMute(ActiveCallSession?.mCallIndex ?? -1, false);
                VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.eRealCamera);
            }
        }

        /// <summary>
        /// Only ever mutes; when InCallMicMute is false nothing is sent to the SDK.
        /// </summary>
        public void UpdateMicMute()
        {
            if (InCallMicMute)
            {
                AudioService.GetService().SetMicMute(ActiveCallSession.mCallIndex, true);
            }
        }

        /// <summary>
        /// commonStr is JSON whose confAuxProperties field is itself a JSON string, so it is parsed
        /// twice. The reminder flag is recomputed on every call and becomes false when properties
        /// are missing. A watermark value of "2" or "3" turns the hidden watermark on at level 2
        /// with the concealed text, and any other non-null value turns it off with empty text.
        /// </summary>
        private void ParseCommonStr(string commonStr)
        {
            Log.Info("ParseCommonStr:" + commonStr);
            if (string.IsNullOrEmpty(commonStr))
                return;

            var reminderConfig = JsonUtil.toObject<ReminderConfig>(commonStr);

            var properties = JsonUtil.toObject<ConfAuxProperties>(reminderConfig?.confAuxProperties);
            IsSubscribeReminder = properties?.inoutReminder?.ToLower()=="true" || properties?.inoutReminder=="1";

            if (properties?.watermark != null)
            {
                Watermark = properties.watermark;
                bool enabled = Watermark == "2" || Watermark == "3";
                string watermarkStr = enabled ? WatermarkUtil.GetConcealedWatermarkText() : string.Empty;
                SetHiddenWatermark(enabled, 2, watermarkStr);
            }
        }

        /// <summary>
        /// Returns null for blank input; otherwise the displayNum field of the JSON, or null if the
        /// parser returns no object.
        /// </summary>
        public string ParseDisplayNumberFromCommonstr(string commonStr)
        {
            Log.Info("ParseDisplayNumber commonStr:" + commonStr);
            if (string.IsNullOrWhiteSpace(commonStr))
                return null;

            var anony = JsonUtil.toAnonymousObject(commonStr, new { displayNum = "" });
            return anony?.displayNum;
        }

        /// <summary>
        /// Extracts a caller number only when "caller_number" appears after position 0; otherwise
        /// the input comes back unchanged. The first '-' followed by digits, dots or '#' wins,
        /// without the dash. Otherwise the first run of those characters is taken. Example: "x
        /// caller_number-123#45" gives "123#45"; "x caller_number=88" gives "88"; a string starting
        /// with "caller_number" is returned whole.
        /// </summary>
        public string ParseAppendCallerNumber(string append)
        {
            if (string.IsNullOrEmpty(append))
            {
                return string.Empty;
            }

            if (append.IndexOf("caller_number", StringComparison.Ordinal) > 0)
            {
                MatchCollection mc = Regex.Matches(append, "-[0-9.#]+");
                if (mc != null && mc.Count > 0)
                {
                    string str = mc[0].Value.Substring(1);
                    return str;
                }

                mc = Regex.Matches(append, "[0-9.#]+");
                if (mc.Count > 0)
                {
                    return mc[0].Value;
                }
            }

            return append;
        }


        private void OnRecordingStateChanged(RecordStateChangedManaged info)
        {
            Log.Info("OnRecordingStateChanged, info:" + info.toJson());
            RecordStateChangedEvent?.Invoke(info);
        }

        /// <summary>
        /// The SDK sends the acknowledgement as a JSON string, which is deserialised into
        /// OperateRecordAck before it is relayed.
        /// </summary>
        private void OnOperateRecordAck(string ack)
        {
            Log.Info("OnOperateRecordAck, ack:" + ack);
            var acknowledge = JsonUtil.toObject<OperateRecordAck>(ack);
            OperateRecordAckEvent?.Invoke(acknowledge);
        }

        private void OnRecordingStateNotification(RecordStateNotifyManaged info)
        {
            Log.Info("OnRecordingStateNotification, info:" + info.toJson());
            RecordStateNotificationEvent?.Invoke(info);
        }

        /// <summary>
        /// Marks the call as incoming and fills the Incoming* fields before raising
        /// IncomingCallEvent, so handlers can read them. IsSoftCallInvitation is true when the
        /// remote URI contains "SOFT" or "DESK".
        /// </summary>
        private void OnCallInvitation(IncomingCallInfoManaged info)
        {
            Log.Info("OnCallInvitation info:" + info.toJson());
            IsIncomingCall = true;
            IncomingCallUrl = GetCallSessionRemoteUrl(info?.callInfo?.remoteURI);
            IncomingDisplayNumber = GetIncomingCallerNumber(info?.callInfo?.commonStr, info?.callInfo?.append);
            IncomingUsername = info?.callInfo?.remoteName;
            IsSoftCallInvitation = IsSoftIncomingCall(info);
            IncomingCallEvent?.Invoke(ConvertToIncomingCallEventArgs(info));
        }

        /// <summary>
        /// Like OnCallInvitation, but the event is flagged as a conference call. The URL falls back
        /// to the inviter's confUri only when the remote URI is null, because
        /// GetCallSessionRemoteUrl returns null only for null input. The name falls back to
        /// confName when remoteName is null.
        /// </summary>
        private void OnConfCall(IncomingCallInfoManaged info)
        {
            Log.Info("OnConfCall info:" + info.toJson());
            IsIncomingCall = true;
            IncomingCallUrl = GetCallSessionRemoteUrl(info?.callInfo?.remoteURI) ?? GetIncomingCallerUrl(info?.callInfo?.commonStr);
            IncomingDisplayNumber = GetIncomingCallerNumber(info?.callInfo?.commonStr, info?.callInfo?.append);
            IncomingUsername = info?.callInfo?.remoteName ?? GetIncomingConfName(info?.callInfo?.commonStr);
            IsSoftCallInvitation = IsSoftIncomingCall(info);
            IncomingCallEvent?.Invoke(ConvertToIncomingCallEventArgs(info, true));
        }


        private void OnCallEventReport(CallEventReportInfoManaged info)
        {
            Log.Info("OnCallEventReport, info:" + info.toJson());
            CallEventReportEvent?.Invoke(info);
        }

        /// <summary>
        /// Handles the SDK moving the current call to another remote party or meeting. It first
        /// clears per-meeting state: ringback, cached subjects, host and owner flags, IM status,
        /// and DisplayConfNum back to true. The existing ActiveCallSession object is kept and
        /// rewritten with the new index, mode, URI, vcNumber, meeting id and commonStr. When there
        /// is no active session, the event args carry only ReplaceInfo.
        /// </summary>
        public void OnCallReplace(CallReplaceInfoManaged info)
        {
            Log.Info("OnCallReplace, info:" + info.toJson());
            var eventArgs = new CallReplaceEventArgs();
            eventArgs.ReplaceInfo = info;
            StopPlayRing();
            ResetBehaviorSubject();
            ResetHostOwnerInfo();
            AccessServerService.GetService().ResetIMStatusInfo();
            DisplayConfNum = true;
            if (ActiveCallSession != null)
            {
                ActiveCallSession.mCallIndex = info.oldCallIndex;
                if (ActiveCallSession.mCallInfoManaged != null)
                {
                    ActiveCallSession.mCallInfoManaged.callMode = info.callMode;
                    ActiveCallSession.mCallInfoManaged.remoteURI = info.newRemoteUri;
                    ActiveCallSession.mCallInfoManaged.vcNumber = info.vcNmuber;
                    ActiveCallSession.mCallInfoManaged.meetingId = info.newMeetingId;
                    ActiveCallSession.mCallInfoManaged.commonStr = info.commonStr;
                    // Reads watermark and display number from the new commonStr.
                    // NeedChangedDevNumber is set only on this branch, where session call info
                    // exists.
                    ParseConfAuxPropertiesFromCommonStr(info.commonStr, out eventArgs.Properties);
                    if (eventArgs.Properties?.watermark != null)
                    {
                        Watermark = eventArgs.Properties.watermark;
                        bool enabled = Watermark == "2" || Watermark == "3";
                        string watermarkStr = enabled ? WatermarkUtil.GetConcealedWatermarkText() : string.Empty;
                        SetHiddenWatermark(enabled, 2, watermarkStr);
                    }
                    eventArgs.DisplayNumber = ParseDisplayNumberFromCommonstr(info.commonStr);
					eventArgs.NeedChangedDevNumber = true;
                }
                else
                {
                    Log.Error("onCallReplace, mCallInfoManaged of active call is null.");
                }


                CallIndex = info.oldCallIndex;
                CallSessionMode = UICallSessionMode.CallOnly;
            }

            // Mute defaults are re-derived from CallSource after the replace, and SelectedDevice
            // is rebuilt from the incoming URL info when there is one. The event is raised last so
            // subscribers see all these updates.
            CameraMicMuteConfig();
            var call_urlinfo = IncomingCallSession?.mIncomingCallUrlInfo;
            if (null != call_urlinfo)
            {
                SelectedDevice = new DeviceInfo($"{call_urlinfo.deviceId}", call_urlinfo.displayName,
                    call_urlinfo.number, call_urlinfo.avatar, call_urlinfo.numberType, "", false);
            }

            CallReplaceEvent?.Invoke(eventArgs);
        }

        private void OnWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            Log.Info("OnWhiteboardStateChanged: " + info.toJson());
            WhiteboardStateChangedEvent?.Invoke(info);
        }

        public void OnAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
            Log.Info("OnAnnotationStateChanged: " + info.toJson());
            AnnotationStateChangedEvent?.Invoke(info);
        }

        /// <summary>
        /// The mic mute flag is updated before the event is raised, so subscribers read the new
        /// InCallMicMute.
        /// </summary>
        private void OnConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
            Log.Info("OnConfMgmtStateChanged: " + info.toJson());
            UpdateInCallMicMute(info);
            ConfMgmtStateChangedEvent?.Invoke(info);
        }

        /// <summary>
        /// Exact, case-sensitive match: "mute" or "forcemute" set true, "unmute" sets false, and
        /// any other operation, null or empty leaves the flag unchanged.
        /// </summary>
        private void UpdateInCallMicMute(ConfMgmtInfoManaged info)
        {
            if (string.IsNullOrEmpty(info?.operation))
                return;
            if (info.operation.Equals("mute") || info.operation.Equals("forcemute"))
            {
                GetService().InCallMicMute = true;
            }
            else if (info.operation.Equals("unmute"))
            {
                GetService().InCallMicMute = false;
            }

            Log.Info($"OnConfMgmtStateChanged_priv----Update InCallMicMute={GetService().InCallMicMute}");
        }

        private void OnVideoInputException(VideoExceptionInfoManaged info)
        {
            Log.Info("OnVideoInputException: " + info.toJson());
            VideoInputExceptionEvent?.Invoke(info);
        }

        private void OnNetworkIndicatorLevel(int level)
        {
            Log.Info($"OnNetworkIndicatorLevel: {level}");
            NetworkIndicatorLevelEvent?.Invoke(level);
        }

        private void OnHoldMedia(int callIndex, bool onHold)
        {
            Log.Info($"OnHoldMedia: callIndex:{callIndex}, onHold:{onHold}");
            var eventArgs = new HoldMediaEventArgs();
            eventArgs.CallIndex = callIndex;
            eventArgs.IsOnHold = onHold;
            OnHoldMediaEvent?.Invoke(eventArgs);
        }

        private void OnVideoStreamChanged(LayoutChangedInfoManaged info)
        {
            VideoStreamChangedEvent?.Invoke(info);
        }

        /// <summary>
        /// Pushes into the BehaviorSubject so later subscribers get the newest conference info;
        /// info must not be null because it is serialised for the log.
        /// </summary>
        private void OnConfInfoChanged(ConfInfoManaged info)
        {
            Log.Info("onConfInfoChanged confInfo:" + info.toJson());
            Log.Info($"MeetingNum->{info.totalEpCount}");
            confInfoBeahavSubj.OnNext(info);
        }

        /// <summary>
        /// Replays the current conference info, or null, on subscribe and delivers on the
        /// dispatcher.
        /// </summary>
        public IDisposable SubscribeConfInfoChanged(Action<ConfInfoManaged> onNext)
        {
            return confInfoBeahavSubj.ObserveOnDispatcher().XySubscribe(onNext);
        }

        private void OnIMNotification(IMNotificationManaged info)
        {
            ImNotificationEvent?.Invoke(info);
        }

        /// <summary>
        /// When the local preview is mirrored, the boxes of participant 0 are mirrored about 10000
        /// in place. Example: left 1000 and right 3000 give width 2000, then right = 9000 and left
        /// = 10000 - 3000 = 7000. The info object is changed even if it is then dropped, which
        /// happens unless the call is connected and a session is active.
        /// </summary>
        private void OnAiFaceRecv(AIParamManaged info)
        {
            if (VideoService.GetService().IsLocalPreviewFlip)
            {
                if (info.participantId == 0)
                {
                    foreach (var facePositionInfo in info.positionVec)
                    {
                        int width = facePositionInfo.right - facePositionInfo.left;
                        facePositionInfo.right = (ushort)(10000 - facePositionInfo.left);
                        facePositionInfo.left = (ushort)(10000 - (width + facePositionInfo.left));
                    }
                }
            }
            if ((CurrentCallState != CallStateManaged.eConnected) || (ActiveCallSession == null))
            {
                return;
            }

            AiFaceRecvEvent?.Invoke(info);
        }

        /// <summary>
        /// Only indices 0 and 1 that exist in the current audio capture list switch the device. The
        /// choice is built as an audio-capture selection and sent through
        /// VideoService.ChooseVideoDev. The event is raised whether or not a switch happened.
        /// </summary>
        private void OnMicArrayBestMicChanged(MicArrayBestMicInfoManaged info)
        {
            MediaDevInfoManaged[] audioCapDeviceList = AudioService.GetService().GetAudioCaptureDevList();
            if (info.bestMic >= 0 && info.bestMic < 2 &&
                audioCapDeviceList.Length > info.bestMic)
            {
                ChooseDevParamManaged chooseDevParam = new ChooseDevParamManaged();
                chooseDevParam.devType = MediaDevTypeManaged.eAudioCapDev;
                chooseDevParam.symbolicLink = audioCapDeviceList[info.bestMic].symbolicLink;
                chooseDevParam.vidCapOrdinal = VideoCaptureOrdinalManaged.eRealCamera;
                VideoService.GetService().ChooseVideoDev(chooseDevParam);
            }

            MicArrayBestMicChangedEvent?.Invoke(info);
        }

        private void OnMicClippingDetected()
        {
            MicClippingDetectedEvent?.Invoke(EventArgs.Empty);
        }

        private void OnUdpBlockReport()
        {
            UdpBlockReportEvent?.Invoke(EventArgs.Empty);
        }

        private void OnVideoStatusChange(int status)
        {
            VideoStatusChangedEvent?.Invoke(status);
        }

        private void OnMediaFileEvent(MediaFileEventArgMananged arg)
        {
            MediaFileEvent?.Invoke(arg);
        }

        /// <summary>
        /// Packs the SDK's four dual-stream arguments into one event argument object.
        /// </summary>
        private void OnDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode,
            string reason)
        {
            var eventArgs = new DualStreamStateEventArgs();
            eventArgs.CallIndex = callIndex;
            eventArgs.State = state;
            eventArgs.Mode = mode;
            eventArgs.Reason = reason;
            DualStreamStateChangedEvent?.Invoke(eventArgs);
        }

        private void OnEncoderCapabilityChanged(VideoStreamNameManaged info, bool available)
        {
            var eventArgs = new EncoderCapabilityChangedEventArgs();
            eventArgs.StreamName = info;
            eventArgs.Available = available;
            EncoderCapabilityChangedEvent?.Invoke(eventArgs);
        }

        private void OnInOutReminder(InOutReminderManaged info)
        {
            InOutReminderEvent?.Invoke(info);
        }

        private void OnNeedChangeCallModeEvent(CallModeInfoManaged info)
        {
            NeedChangeCallModeEvent?.Invoke(info);
        }

        /// <summary>
        /// The information arrives as JSON with a Base64 name, which is decoded as UTF-8, the
        /// reverse of SendRequestInfomation. A name that is not valid Base64 makes
        /// Convert.FromBase64String throw FormatException, and the event is then not raised.
        /// </summary>
        private void OnRequestSpeakInfoChanged(int callIndex, string info)
        {
            Log.Info("onInformation,info:" + info);
            var eventArgs = new RequestSpeakInformationEventArgs();
            eventArgs.CallIndex = callIndex;
            eventArgs.Info = JsonUtil.toObject<Information>(info);
            eventArgs.Info.name = Encoding.UTF8.GetString(Convert.FromBase64String(eventArgs.Info.name));
            RequestSpeakInformationEvent?.Invoke(eventArgs);
        }

        #endregion

        #region Access

        /// <summary>
        /// A server invitation always sets up an audio/video, call-only session in scheduled
        /// meeting control mode with no scheduled meeting id, and reports RAE_OK with the URL info.
        /// </summary>
        private void OnInviteCallNotify(CallUrlInfoResponse info)
        {
            Log.Info("--OnInviteCallNotify-- info:" + LogUtil.Base64Log(info.toJson()));
            DialType = UIDialType.AudioVideo;
            CallSessionMode = UICallSessionMode.CallOnly;
            IsScheduledMeetingControl = true;
            ScheduledMeetingId = string.Empty;
            var eventArgs = new InviteCallNotifyEventArgs();
            eventArgs.Result = RestAPIResults.RAE_OK;
            eventArgs.UrlInfo = info;
            InviteCallNotifyEvent?.Invoke(eventArgs);
        }

        /// <summary>
        /// Published into confInteractBeahavior so the conference panel gets the latest vote or
        /// signature even if it subscribes later.
        /// </summary>
        private void OnVoteSignature(ConfMgmtVoteSignature signature)
        {
            Log.Info("--OnVoteSignature-- signature:" + LogUtil.Base64Log(signature.toJson()));
            confInteractBeahavior?.OnNext(signature);
        }

        private void OnVoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
        }

        /// <summary>
        /// Stores the answer result in the BehaviorSubject, replacing any earlier one.
        /// </summary>
        private void OnAnswerPublish(ConfMgmtAnswerPublish publish)
        {
            Log.Info("--OnAnswerPublish-- publish:" + LogUtil.Base64Log(publish.toJson()));
            ConfInteractPublishResultEvent?.OnNext(publish);
        }

        private void OnCloseAnswerResult()
        {
            Log.Info("--OnCloseAnswerResult--");
            ConfInteractCloseResultEvent?.Invoke(true);
        }

        #endregion

        /// <summary>
        /// Expects local settings to exist for the identity, since DefaultMicCameraConfig is read
        /// from the result directly.
        /// </summary>
        public void Init(string identity)
        {
            MicCameraConfig = StringDbManager.GetInstance().GetLocalAppSetting(identity).DefaultMicCameraConfig;
        }


        #region opt

        /// <summary>
        /// User-id calls use GetCallUrlInfoById; numbers use GetCallUrlInfo with the flag true and
        /// "UTF-8". The request runs on the task pool and results come back on
        /// DispatcherScheduler.Current, taken when this method runs. It returns null when there is
        /// no nemo service.
        /// </summary>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfo(string number, bool isUserIdCall = false)
        {
            Log.Info($"GetCallUrlInfo number:{number},isUserIdCall:{isUserIdCall}");

            if (isUserIdCall)
            {
                return NemoServiceFactory.getNemoService()?.MeetingAPI().GetCallUrlInfoById(number)
                    .ObserveOn(DispatcherScheduler.Current).SubscribeOn(TaskPoolScheduler.Default);
            }

            return NemoServiceFactory.getNemoService()?.MeetingAPI()
                .GetCallUrlInfo(number, true, "UTF-8")
                .ObserveOn(DispatcherScheduler.Current).SubscribeOn(TaskPoolScheduler.Default);
        }

        /// <summary>
        /// Returns the API observable as is, with no scheduler applied, so the caller decides the
        /// threading.
        /// </summary>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetIncomingUrlInfo(string url)
        {
            return NemoServiceFactory.getNemoService().MeetingAPI().GetIncomingCallUrlInfo(url);
        }

        public IObservable<RxHttpResult<CloudMeetingRoom>> GetCloudMeetingConfig(string number)
        {
            return NemoServiceFactory.getNemoService().MeetingAPI().GetCloudMeetingConfig(number);
        }

        public IObservable<RxHttpResult<MeetingRoomScheduledCallData>> GetOnlyScheduledCall(string meetingNumber)
        {
            return NemoServiceFactory.getNemoService().MeetingAPI().GetOnlyScheduledCall(meetingNumber)
                .ObserveOn(DispatcherScheduler.Current).SubscribeOn(TaskPoolScheduler.Default);
        }

        /// <summary>
        /// Fire-and-forget. On success, and for any number other than the two fixed ones,
        /// DisplayConfNum takes the server's displayConfNo flag, or false when configs or the flag
        /// are missing. Errors leave it unchanged. Setting it raises OnDisplayConfNumChanged even
        /// if the value is the same.
        /// </summary>
        public void GetMeetingRoomConfig(string cloudMeetingNumber)
        {
            NemoServiceFactory.getNemoService().MeetingAPI().GetCloudMeetingConfig(cloudMeetingNumber)
                .SubscribeOn(TaskPoolScheduler.Default)
                .ObserveOn(DispatcherScheduler.Current)
                .XySubscribe(result =>
                {
                    if (result.IsNoError() && cloudMeetingNumber != "188188" && cloudMeetingNumber != "288288")
                    {
                        DisplayConfNum = result.Data?.configs?.displayConfNo.ToBool() ?? false;
                    }
                });
        }

        /// <summary>
        /// Starts a call from a link URL. It parses the link, records the pub and anonymous flags,
        /// prepares mute defaults and server address, stores dial number and password, and for
        /// anonymous links fills the anonymous login state. LinkStartEvent, raised at the end, is
        /// what actually triggers the call flow, and only when the link carries a number and any
        /// password is valid Base64.
        /// </summary>
        public void SchemeCall(string linkUrl, bool isPub = true, bool isAnonymous = false)
        {
            LinkStart = LinkStart.ParseLinkUrl(linkUrl);
            IsPubSchemeCall = isPub;
            IsAnonymousSchemeCall = isAnonymous;

            bool autoAudioMute = false;
            bool autoVideoMute = false;

            // Link mute defaults are worked out only for a logged-in user and stay false
            // otherwise. An empty link value falls back to the local setting. A present value must
            // parse with bool.TryParse, any case, or it becomes false. Example: AutoAudioMute
            // "yes" gives false; "True" gives true.
            if(AccountService.GetService().IsLoginSuccessed){
                if(string.IsNullOrEmpty(LinkStart.AutoAudioMute))
                {
                    autoAudioMute  = AccountService.GetService().GetLocalAppSetting()?.DefaultMicCameraConfig.IsSettingDisableMic ?? false;
                }
                else
                {
                    if (!bool.TryParse(LinkStart.AutoAudioMute, out autoAudioMute)){
                        autoAudioMute = false;
                    }
                }

                if(string.IsNullOrEmpty(LinkStart.AutoVideoMute))
                {
                    autoVideoMute  = AccountService.GetService().GetLocalAppSetting()?.DefaultMicCameraConfig.IsSettingDisableCamera ?? false;
                }
                else
                {
                    if (!bool.TryParse(LinkStart.AutoVideoMute, out autoVideoMute)){
                        autoVideoMute = false;
                    }
                }
            }

            // A server from the link is applied only when not logged in, and replaces both the
            // server and the display address.
            if (!string.IsNullOrEmpty(LinkStart.AccessServer) && !AccountService.GetService().IsLoginSuccessed)
            {
                DatabaseService.GetService().AddressInfo.mServerAddress = LinkStart.AccessServer;
                DatabaseService.GetService().AddressInfo.mDisplayAddress = LinkStart.AccessServer;
            }

            // When the stored server equals the zone host or is empty, a fixed default host is
            // stored instead.
            if (DatabaseService.GetService().AddressInfo.mServerAddress == ServerManager.GetManager().ZoneHost ||
                string.IsNullOrEmpty(DatabaseService.GetService().AddressInfo.mServerAddress))
            {
                DatabaseService.GetService().AddressInfo.mServerAddress = "cloud.torrera.com";
            }

            // Ports are applied only when they parse as integers; "abc" leaves the stored port
            // unchanged.
            if (!string.IsNullOrEmpty(LinkStart.HttpsPort) && int.TryParse(LinkStart.HttpsPort, out var httpsPort))
            {
                DatabaseService.GetService().AddressInfo.mHttpsPort = httpsPort;
            }

            if (!string.IsNullOrEmpty(LinkStart.HttpPort) && int.TryParse(LinkStart.HttpPort, out var httpPort))
            {
                DatabaseService.GetService().AddressInfo.mHttpPort = httpPort;
            }

            // Without a number nothing further happens and no LinkStartEvent is raised.
            if (!string.IsNullOrEmpty(LinkStart.Number))
            {
                DialNumber = LinkStart.Number;
                // These two flags need exactly "true" (case-sensitive), unlike the TryParse
                // handling above.
                InCallMicMute = "true".Equals(LinkStart.AutoMute);
                InCallVideoMute = "true".Equals(LinkStart.CloseCamera);

                // A password that is not Base64 aborts here, after DialNumber and the mute flags
                // have already been set, and before the anonymous setup and LinkStartEvent.
                if (!string.IsNullOrEmpty(LinkStart.Pwd))
                {
                    if (!StringHelper.IsBase64Encode(LinkStart.Pwd))
                    {
                        Log.Error("Scheme call------------ password is not Base64 format");
                        return;
                    }
                    SchemeCallHasPwd = true;
                    var utf8NoBom = new UTF8Encoding(false);
                    var passwordUtf8 = Convert.FromBase64String(LinkStart.Pwd);
                    SchemeCallPwd = utf8NoBom.GetString(passwordUtf8);
                }

                // For anonymous links the computed auto-mute values override the AutoMute and
                // CloseCamera flags set just above. Account state is marked for anonymous login,
                // and the login window's view model gets the number and the display name, or the
                // OS user name when the link has none.
                if (isAnonymous)
                {
                    InCallMicMute = autoAudioMute;
                    InCallVideoMute = autoVideoMute;

                    AccountService.GetService().AnonymousFulllStr = linkUrl;
                    AccountService.GetService().AnonymousCodeStr = LinkStart.Number;
                    AccountService.GetService().AnonymousLogin = true;
                    AnonymousCall = true;
                    StraightJoinAnonMeeting = true;
                    var loginPageVM = ((FrameworkElement)WindowHelper.FindWindow<LoginWindow>()).DataContext as LoginViewModel;
                    if (loginPageVM != null)
                    {
                        loginPageVM.AnonymousNumber = LinkStart.Number;
                        loginPageVM.AnonymousName = string.IsNullOrEmpty(LinkStart.DisplayName) ? Environment.UserName : LinkStart.DisplayName;
                    }
                    
                    // With this login type the anonymous join goes through the preview instead of
                    // joining straight away.
                    if (AccountService.GetService().IsLxLogin)
                    {
                        StraightJoinAnonMeeting = false;
                    }
                }

                LinkStartEvent?.Invoke(LinkStart);
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Runs PrepareToMakeCall on the task pool and handles the result on the dispatcher. The
        /// display number and CurrentCallUrlInfo are stored even when the request failed, in which
        /// case Data may be null. The result code goes to the main view model with the data.
        /// </summary>
        public void StartPrepareToMakeCall(UIPrepareMakeCallInfo info)
        {
            PrepareToMakeCall(info)
                .SubscribeOn(TaskPoolScheduler.Default)
                .ObserveOn(DispatcherScheduler.Current)
                .XySubscribe(result =>
                {
                    CalleeDisplayNumber = CallUrlInfoUtil.GetDisplayNumber(result.Data);
                    CurrentCallUrlInfo = result.Data; 
                    MainWindow mainWindow = WindowHelper.GetMainWindow();
                    MainViewModel mainVM = (MainViewModel) mainWindow?.DataContext;
                    mainVM?.onCallUrlInfo(result.Data, info.DialType, result.Code);
                });
        }
        
        /// <summary>
        /// Copies the dial settings and mute choices into the service before the URL lookup is
        /// made, so they are in place whatever the lookup returns. The returned observable is the
        /// one from GetCallUrlInfo.
        /// </summary>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> PrepareToMakeCall(UIPrepareMakeCallInfo info)
        {
            Log.Info($"PrepareToMakeCall:{info.toJson()}");

            DialType = info.DialType;
            CallSessionMode = info.CallSessionMode;
            CallSource = info.CallSource;
            DialNumber = info.DialNumber;
            AnonymousCall = info.AnonymousCall;
            IsScheduledMeetingControl = info.IsScheduledMeetingControl;
            ScheduledMeetingId = info.ScheduledMeetingId;
            ScheduledMeetingTitle = info.ScheduledMeetingTitle;
            ScheduledPassword = info.ScheduledPassword;
            HostPwd = info.HostPwd;

            InCallMicMute = info.MuteMic;
            InCallVideoMute = info.MuteVideo;

            return GetCallUrlInfo(info.DialNumber, info.IsUserIdCall);
        }

        /// <summary>
        /// A NemoLive call without a live id is refused unless the live action is "join". The
        /// request carries AccountService's caller append; the append argument only appears in the
        /// log. Aliases come from MainViewModel's CallUrlInfo, or an empty array when it is null.
        /// After starting, ringback plays and a dial entry goes to call history.
        /// </summary>
        public void MakeCall(string calleeUrl, CallModeManaged sdkCallMode, string append, string liveId, string hideId = "", string associatedEntity = "", string password = "", string trueNumber = "")
        {
            if (CallSessionMode == UICallSessionMode.NemoLive && string.IsNullOrEmpty(liveId) && !LiveService.GetService().LiveAction.Equals("join"))
            {
                Log.Warn("StartCall, live id is null!");
                return;
            }

            IsIncomingCall = false;
            string add = AccountService.GetService().GetCallerAppend();
            string aliasUri = MainViewModel.GetInstance().CallUrlInfo == null ? "" : string.Join(",", MainViewModel.GetInstance().CallUrlInfo.alias);
            string[] aliasArray = MainViewModel.GetInstance().CallUrlInfo == null ? new string [0] : MainViewModel.GetInstance().CallUrlInfo.alias;
            Log.Info($"StartCall, url: {calleeUrl}, callMode:{sdkCallMode}, append:{append}, liveId:{liveId}, remoteAliasUri: {aliasUri}");
            var info = new MakeCallInfo
            {
                callee_uri = calleeUrl,
                call_mode = (int)sdkCallMode,
                append = add,
                live_id = liveId,
                hide_id = hideId,
                associated_entity = associatedEntity,
                callee_uri_alias = aliasArray,
                password = password,
            };
            // Only calls started as ScheduleMeeting pass the scheduled meeting id to the SDK.
            if(GetService().CallSource == ParticipateMeetingEnum.ScheduleMeeting) 
            {
                info.scheduledEventId = ScheduledMeetingId;
            }
            NemoServiceFactory.getNemoService()?.startCall(info);
            StartPlayRing();

            AddCallHistory2ServerWithUpdate(calleeUrl, trueNumber, CallHistory.TypeMackCall);
        }

        /// <summary>
        /// 播放通话回铃
        /// </summary>
        public void StartPlayRing()
        {
            // Starts ringback and arms a 60-second timer that calls StopPlayRing if nothing stops
            // it sooner. The timer's callback runs on DispatcherScheduler.Current, taken when this
            // method runs.
            VellaLix.Service.NemoServiceFactory.getNemoService()?.StartPlayRing("ring.wav", 0);
            callRingTimer = Observable.Timer(TimeSpan.FromSeconds(60)).ObserveOn(DispatcherScheduler.Current)
                .SubscribeOn(TaskPoolScheduler.Default)
                .XySubscribe(l =>
                {
                    StopPlayRing();
                });
        }

        /// <summary>
        /// 停止通话回铃
        /// </summary>
        public void StopPlayRing()
        {
            // Disposing the subscription cancels the pending 60-second stop before the SDK
            // ringback is stopped.
            callRingTimer?.Dispose();
            VellaLix.Service.NemoServiceFactory.getNemoService()?.StopPlayRing();
        }

        public void AddCallHistory2ServerWithUpdate(CallHistory history)
        {
            AddCallHistory2ServerWithUpdate(history.callUrl, history.target, history.callType);
        }
        /// <summary>
        /// Uploads one history entry, and only when the upload reports no error fetches the full
        /// history again. UpdateCallHistoryEvent is raised with it only when that fetch returns
        /// RAE_OK, so subscribers always get a complete list, never a single entry.
        /// </summary>
        public void AddCallHistory2ServerWithUpdate(string callUrl, string target , int callType = 0)
        {
            AddCallHistory2Server(callUrl, target, callType).XySubscribe(setResult =>
            {
                if (setResult)
                {
                    GetCallHistoryData()
                        .ObserveOnDispatcher()
                        .SubscribeOnTaskPool()
                        .XySubscribe(result =>
                        {
                            if (result.Code == RestAPIResults.RAE_OK)
                            {
                                UpdateCallHistoryEvent?.Invoke(result.Data);
                            }
                        });
                }
            });
        }

        private event Action<List<CallHistoryData>> UpdateCallHistoryEvent;
        /// <summary>
        /// Exposes the private history event; delivery and subscription both happen on the
        /// dispatcher.
        /// </summary>
        public IDisposable SubscribeUpdateCallHistoryEvent(Action<List<CallHistoryData>> action)
        {
            return Observable.FromEvent<List<CallHistoryData>>(ac=> UpdateCallHistoryEvent+=ac, rc=> UpdateCallHistoryEvent-=rc)
                .SubscribeOnDispatcher()
                             .ObserveOnDispatcher()
                             .XySubscribe(action);
        }
        /// <summary>
        /// Reduces the server reply to true when it reports no error. It returns null when there is
        /// no nemo service.
        /// </summary>
        public IObservable<bool> AddCallHistory2Server(string callUrl, string target, int callType = 0)
        {
            var history = new CallHistory
            {
                callType = callType,
                callUrl = callUrl,
                target = target
            };
            return NemoServiceFactory.getNemoService()?.MeetingAPI().SetCallHistory2Server(history)
                .Select(result => result.IsNoError());
        }

        /// <summary>
        /// The server sends history as a JSON string, which is deserialised into the list while the
        /// result code is copied through unchanged.
        /// </summary>
        public IObservable<RxHttpResult<List<CallHistoryData>>> GetCallHistoryData()
        {
            return NemoServiceFactory.getNemoService().MeetingAPI().GetCallHistory().Select(result =>
            {
                RxHttpResult<List<CallHistoryData>> rxResult = new RxHttpResult<List<CallHistoryData>>();
                Log.Info(
                    $"call history code:{result.Code},data:{LogUtil.Base64Log(result.Data)}");
                rxResult.Code = result.Code;
                rxResult.Data = JsonUtil.toObject<List<CallHistoryData>>(result.Data);
                return rxResult;
            });
        }

        public bool IsContentOnlyCall() => DialType == UIDialType.ContentOnly;

        public bool IsHostMeetingCall() => DialType == UIDialType.MeetingMgr;

        public void OnCallStateChanged()
        {
        }

        /// <summary>
        /// Clears only callee name and number, call source, mic and camera config and the incoming
        /// session; other call state such as the Incoming* strings and scheduled meeting fields is
        /// left as is.
        /// </summary>
        public void Reset()
        {
            CalleeNumber = string.Empty;
            CalleeDisplayName = string.Empty;
            CallSource = ParticipateMeetingEnum.None;
            MicCameraConfig = null;
            IncomingCallSession = null;
        }

        public void SendRequestInfomation(bool isCancel)
        {
            List<string> to = new List<string>();
            Information info = new Information();
            info.type = (isCancel ? "cancelSpeak" : "requestSpeak");
            info.startTime = DateTimeUtil.CurrentTimeStamp().ToString();
            info.name = Convert.ToBase64String(Encoding.UTF8.GetBytes(AccountService.GetService().DisplayName));
            info.uri = AccountService.GetService().LoginResponse?.userProfile.id + "@DESK";
            NemoServiceFactory.getNemoService()?.sendInformation(CallIndex,to,info);
        }

        /// <summary>
        /// Sorts a disconnect reason into one of two failure states. Only the exact, case-sensitive
        /// strings listed give eCallLongInfoFailure. Every other reason, including null and empty,
        /// gives eCallFailure. Example: "CHARGE:452" gives the long state, but "charge:452" does
        /// not.
        /// </summary>
        public CallSessionState GetState(string disconnectReason)
        {
            CallSessionState callSessionState;
            if (!string.IsNullOrEmpty(disconnectReason) && (disconnectReason.Equals("CHARGE:452") ||
                                                            disconnectReason.Equals("CHARGE:453") ||
                                                            disconnectReason.Equals("CHARGE:457") ||
                                                            disconnectReason.Equals("CHARGE:458") ||
                                                            disconnectReason.Equals("CHARGE:459") ||
                                                            disconnectReason.Equals("CHARGE:473") ||
                                                            disconnectReason.Equals("CHARGE:474") ||
                                                            disconnectReason.Equals("CHARGE:476") ||
                                                            disconnectReason.Equals("CHARGE:477") ||
                                                            disconnectReason.Equals("CHARGE:601") ||
                                                            disconnectReason.Equals("CHARGE:475") ||
                                                            disconnectReason.Equals("CHARGE:603") ||
                                                            disconnectReason.Equals("CHARGE:606") ||
                                                            disconnectReason.Equals("CHARGE:609") ||
                                                            disconnectReason.Equals("CHARGE:608") ||
                                                            disconnectReason.Equals("CHARGE:627") ||
                                                            disconnectReason.Equals("CHARGE:628") ||
                                                            disconnectReason.Equals("CHARGE:629") ||
                                                            disconnectReason.Equals("CHARGE:630") ||
                                                            disconnectReason.Equals("CHARGE:631") ||
                                                            disconnectReason.Equals("CHARGE:632") ||
                                                            disconnectReason.Equals("CHARGE:633") ||
                                                            disconnectReason.Equals("CHARGE:644")))
            {
                callSessionState = CallSessionState.eCallLongInfoFailure;
            }
            else
            {
                callSessionState = CallSessionState.eCallFailure;
            }

            return callSessionState;
        }

        /// <summary>
        /// With no current call URL info, every conference number counts as current. Otherwise
        /// callUrl must equal the argument exactly. Example: callUrl "100@CONFNO" matches
        /// "100@CONFNO" but not "100".
        /// </summary>
        public bool IsCurrentConference(string conferenceNo)
        {
            Log.Info($"get in IsCurrentConference, mCurrentCallInfo.callUrl={CurrentCallUrlInfo?.callUrl}, conferenceNo={conferenceNo}");
            if (CurrentCallUrlInfo == null)
            {
                return true;
            }

            if (!CurrentCallUrlInfo.callUrl.Equals(conferenceNo))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hangs up with reason "SIG:486" and logs a dropped call. The history entry uses
        /// IncomingCallUrl and IncomingDisplayNumber before ResetIncomingCallMsg clears them, so
        /// this order has to stay.
        /// </summary>
        public void RejectIncomingCall(CallSession incomingCallSession)
        {
            GetService().Hangup(incomingCallSession.mCallIndex, "SIG:486");
            GetService().AddCallHistory2ServerWithUpdate(IncomingCallUrl, IncomingDisplayNumber, CallHistory.TypeDropCall);
            GetService().StopPlayRing();
            ResetIncomingCallMsg();
        }

        /// <summary>
        /// Returns false for a null session or one already answered. mIsCallAnswered is set before
        /// the SDK accept call, so a second accept for the same session is refused. Forced
        /// auto-answer switches to audio/video, the watermark goes back to "0", the call source
        /// becomes AcceptCall, and an answered-call history entry is recorded.
        /// </summary>
        public bool AcceptIncomingCall(CallSession callSession, bool isReplace)
        {
            if (callSession == null || callSession.mIsCallAnswered)
            {
                Log.Error($"call session is null: {callSession == null}, mIsCallAnswered:{callSession?.mIsCallAnswered}");
                return false;
            }

            if (callSession.mCallInfoManaged.forceAutoAnswer)
            {
		        GetService().DialType = UIDialType.AudioVideo;
            }
            GetService().Watermark = "0";
            WhiteboardService.GetService().WhiteboardCloseBySelf = true;

            AcceptCallInfo acceptCallInfo = new AcceptCallInfo();
            acceptCallInfo.call_index = callSession.mCallIndex;
            acceptCallInfo.call_mode = 0;
            acceptCallInfo.callee_uri = callSession.mCallInfoManaged.remoteURI;
            acceptCallInfo.replace = isReplace;
            GetService().CallSource = ParticipateMeetingEnum.AcceptCall;

            callSession.mIsCallAnswered = true;
            // 接听时即以来电方为会话对象（呼叫窗口 OnCalling 读它）
            if (callSession.mIncomingCallUrlInfo != null)
            {
                CallUrlInfoResponse call_urlinfo = callSession.mIncomingCallUrlInfo;
                SelectedDevice = new DeviceInfo($"{call_urlinfo.deviceId}", call_urlinfo.displayName, call_urlinfo.number,
                    call_urlinfo.avatar, call_urlinfo.numberType, "", false);
            }

            GetService().AcceptCall(acceptCallInfo);
            GetService().AddCallHistory2ServerWithUpdate(GetService().IncomingCallUrl, GetService().IncomingDisplayNumber, CallHistory.TypeAnswerCall);
            return true;
        }

        /// <summary>
        /// Empties the incoming display state. It runs on every disconnect and after rejecting an
        /// incoming call.
        /// </summary>
        private void ResetIncomingCallMsg()
        {
            GetService().IncomingCallUrl = string.Empty;
            GetService().IncomingDisplayNumber = string.Empty;
            GetService().IncomingUsername = string.Empty;
            GetService().IncomingDeviceType = EDeviceType.EDTUnknown;
        }

        /// <summary>
        /// commonStr holds an inviterConfInfo string that is itself JSON, so two parses are needed
        /// to reach confUri; either level failing gives null.
        /// </summary>
        public string GetIncomingCallerUrl(string commonStr)
        {
            var commonStrAno = JsonUtil.toAnonymousObject(commonStr, new {inviterConfInfo = ""});
            var inviterAno = JsonUtil.toAnonymousObject(commonStrAno?.inviterConfInfo, new {confUri = "", confName = ""});
            return inviterAno?.confUri;
        }

        /// <summary>
        /// Same two-level parse as GetIncomingCallerUrl, returning confName.
        /// </summary>
        public string GetIncomingConfName(string commonStr)
        {
            var commonStrAno = JsonUtil.toAnonymousObject(commonStr, new { inviterConfInfo = "" });
            var inviterAno = JsonUtil.toAnonymousObject(commonStrAno?.inviterConfInfo, new { confUri = "", confName = "" });
            return inviterAno?.confName;
        }

        /// <summary>
        /// append is used only when commonStr gives null; an empty displayNum string is returned as
        /// is.
        /// </summary>
        public string GetIncomingCallerNumber(string commonStr, string append)
        {
            var str = ParseDisplayNumberFromCommonstr(commonStr) ??  ParseAppendCallerNumber(append);
            return str;
        }


        /// <summary>
        /// 普通call挂断或者拒绝
        /// </summary>
        public void RejectCall(string reason, int callIndex, string callUrl, string number = "", bool isIncoming = false, bool isEndMeeting = false)
        {
            Log.Info($"RejectCall,rs:{reason},index:{callIndex},url:{callUrl},num:{number},isIncoming:{isIncoming},isEndMeeting:{isEndMeeting}");
            Hangup(callIndex, reason);
            if (callUrl != string.Empty && callUrl.Length > 0)
            {
                CallHistory history = new CallHistory();
                history.callType = 2;
                history.callUrl = callUrl;
                history.target = DialNumber;
                if (StringHelper.IsEmpty(DialNumber))
                {
                    history.target = isIncoming ? AppUtils.GetCallerNumber(number) : ViewModelLocator.Instance.CallSessionVM.UserNumber;
                }

                UpdateCallHistory(history);
            }

            // The conference number for ending the meeting comes from vcNumber, "123" becoming
            // "123@CONFNO" and then "123". Without a vcNumber the remote URI is used, so "456@X"
            // gives "456". A URI without '@' ends no meeting. Ringback stops and DialNumber is
            // cleared in every case.
            if (isEndMeeting)
            {
                string conf = ActiveCallSession?.mCallInfoManaged?.vcNumber;

                if (string.IsNullOrEmpty(conf))
                {
                    conf = ActiveCallSession?.mCallInfoManaged?.remoteURI;
                }
                else
                {
                    conf = conf + "@CONFNO";
                }

                if (!string.IsNullOrEmpty(conf) && conf.Contains('@'))
                {
                    string number2 = conf.Substring(0, conf.IndexOf('@'));
                    EndMeeting(GetService().ActiveCallSession?.mCallInfoManaged?.meetingId, conf, number2);
                }
            }

            StopPlayRing();

            GetService().DialNumber = string.Empty;
        }

        #region Proxy to SDK

        /// <summary>
        /// Needs a nemo service: with none, enable is a null bool? and reading .Value throws
        /// InvalidOperationException.
        /// </summary>
        public bool IsEnableEnteringTone()
        {
            var enable = NemoServiceFactory.getNemoService()?.getEnteringTone();
            return enable.Value;
        }


        public void UpdateEnteringTone(bool flag)
        {
            NemoServiceFactory.getNemoService()?.dbUpdateEnteringTone(flag);
        }

        public void GetmeetingSchduler(double starttime)
        {
            NemoServiceFactory.getNemoService()?.getmeetingSchduler(starttime);
        }

        /// <summary>
        /// Returns the SDK's result, which the code shows is an int; it needs a nemo service for
        /// the same .Value reason as IsEnableEnteringTone.
        /// </summary>
        public int StartCall(MakeCallInfo info)
        {
            var result = NemoServiceFactory.getNemoService()?.startCall(info);
            return result.Value;
        }

        /// <summary>
        /// 上报
        /// </summary>
        public void UpdateCallHistory(CallHistory callHistory)
        {
            // Direct SDK upload, without the history refresh and UpdateCallHistoryEvent that
            // AddCallHistory2ServerWithUpdate adds.
            NemoServiceFactory.getNemoService()?.RestSetCallHistory2Server(callHistory);
        }

        public void AcceptCall(AcceptCallInfo info)
        {
            NemoServiceFactory.getNemoService()?.acceptCall(info);
        }

        public void Hangup(int callIndex, string reason)
        {
            NemoServiceFactory.getNemoService()?.hangup(callIndex, reason);
        }

        public void EndMeeting(string meetingId, string callUri, string conferenceNo)
        {
            NemoServiceFactory.getNemoService()?.endMeeting(meetingId, callUri, conferenceNo);
        }

        public void SubscribeInOutReminder(bool isSubscribe)
        {
            NemoServiceFactory.getNemoService()?.subscribeInOutReminder(isSubscribe);
        }

        public void SetHiddenWatermark(bool enabled, int level, string watermarkStr)
        {
            NemoServiceFactory.getNemoService()?.setHiddenWatermark(enabled, level, watermarkStr);
        }

        public IObservable<RxHttpResult<SignResponse>> ConfSign(SignVo vo)
        {
            return NemoServiceFactory.getNemoService().MeetingAPI().ConfmgmtSign(vo);
        }

        /// <summary>
        /// This and the proxies below call the nemo service without a null check, so they need it
        /// to exist.
        /// </summary>
        public int GetActiveCallIndex()
        {
            return NemoServiceFactory.getNemoService().getActiveCallIndex();
        }

        public void AddOtherCallee(AddOtherCalleeInfo info)
        {
            NemoServiceFactory.getNemoService().addOtherCallee(info);
        }

        public void CancelAddCallee(CancelAddCallee info)
        {
            NemoServiceFactory.getNemoService().cancelAddCallee(info);
        }

        public void ChangeCallMode(int callIndex, CallModeManaged callMode, bool audioMute = false,
            bool videoMute = false)
        {
            NemoServiceFactory.getNemoService().changeCallMode(callIndex, callMode, audioMute, videoMute);
        }

        #endregion

        #endregion


        #region tools

        /// <summary>
        /// Wraps the SDK info in a new CallSession for the same call index, marked as a conference
        /// call when needed, and packs both into the event args.
        /// </summary>
        private static IncomingCallEventArgs ConvertToIncomingCallEventArgs(IncomingCallInfoManaged info,
            bool isConfCall = false)
        {
            var session = new CallSession(info.callInfo, info.callIndex)
            {
                mIsConfCall = isConfCall, mCallInfoManaged = info.callInfo
            };

            var incomingCallEventArgs = new IncomingCallEventArgs
            {
                IsConfCall = isConfCall,
                CallInfo = info,
                CallSession = session,
            };

            return incomingCallEventArgs;
        }

        /// <summary>
        /// Case-sensitive substring test: "123@SOFT" and "123@DESK" count as soft calls, but
        /// "123@soft" and a null URI do not.
        /// </summary>
        private static bool IsSoftIncomingCall(IncomingCallInfoManaged info)
        {
            string remoteUri = info?.callInfo?.remoteURI;
            return remoteUri != null && (remoteUri.Contains("SOFT") || remoteUri.Contains("DESK"));
        }

        /// <summary>
        /// Static form of the confAuxProperties parse. properties is null for blank input or when
        /// either JSON level fails to parse.
        /// </summary>
        public static void ParseConfAuxPropertiesFromCommonStr(string commonStr, out ConfAuxProperties properties)
        {
            properties = null;
            Log.Info($"ParseDisplayNumFromCommonStr:" + commonStr);
            if (string.IsNullOrWhiteSpace(commonStr))
                return;
            var reminderConfig = JsonUtil.toObject<ReminderConfig>(commonStr);
            properties = JsonUtil.toObject<ConfAuxProperties>(reminderConfig?.confAuxProperties);
        }

        /// <summary>
        /// Cuts the URI at the first ';': "123@DESK;tag=1" becomes "123@DESK". A URI without ';' is
        /// returned whole, and null stays null.
        /// </summary>
        public static string GetCallSessionRemoteUrl(string remoteURI)
        {
            string temp = remoteURI;
            int index = remoteURI?.IndexOf(";", StringComparison.Ordinal) ?? -1;
            if (index != -1)
            {
                temp = remoteURI.Substring(0, index);
            }

            return temp;
        }

        #endregion

        #region 会控面板

        /// <summary>
        /// Public subject seeded with null and holding the latest vote or signature.
        /// OnVoteSignature feeds it and ResetBehaviorSubject clears it.
        /// </summary>
        public BehaviorSubject<ConfMgmtVoteSignature> confInteractBeahavior =
            new BehaviorSubject<ConfMgmtVoteSignature>(null);

        /// <summary>
        /// Subscribes and delivers on the dispatcher, replaying the current value, possibly null.
        /// </summary>
        public IDisposable SubConfInteract(Action<ConfMgmtVoteSignature> onConfInteract)
        {
            return confInteractBeahavior.ObserveOnDispatcher()
                .SubscribeOnDispatcher()
                .XySubscribe(onConfInteract);
        }

        /// <summary>
        /// Pushes null into the four BehaviorSubjects so a subscriber arriving after a call replace
        /// does not get the previous meeting's data; subscribers must treat null as "nothing yet".
        /// </summary>
        public void ResetBehaviorSubject()
        {
            Log.Info("--ResetBehaviorSubject--");
            confInteractBeahavior?.OnNext(null);
            ConfInteractPublishResultEvent?.OnNext(null);
            confInfoBeahavSubj?.OnNext(null);
            videoStreamChangedUIBeSubj?.OnNext(null);
        }

        #endregion

        public void ResetCallResource()
        {
        }

        /// <summary>
        /// Asynchronous: IsCheckHost changes only when the response arrives, read from the isHost
        /// field of the returned JSON, or false when that cannot be read. An error response leaves
        /// the previous value.
        /// </summary>
        public void CheckIfHost(string userId,string number,string scheduledMeetingId="")
        {
            NemoServiceFactory.getNemoService().MeetingAPI().CheckIfHost(userId, number,scheduledMeetingId).XySubscribe(res => 
            {
                if(res.IsNoError())
                {
                    var str = res.Data;
                    var anonyValue = new {isHost = false};
                    var anon = JsonUtil.toAnonymousObject(str, anonyValue);
                    Log.Info($"set IsCurrentConfenrenceHost,isHost:{anon?.isHost}");
                    IsCheckHost = anon?.isHost ?? false;
                }
            });
        }



        /// <summary>
        /// True if any one of the four role flags is set.
        /// </summary>
        public bool IsMeetingOwnerOrHost
        {
            get
            {
                return IsCheckHost || IsMeetingOwner || IsHostRole || IsCoChair;
            }

        }
        public bool IsHostRole { get; set; } = false;

        public bool IsMeetingOwner { get; set; } = false;


        public bool IsCoChair { get; set; } = false;

        /// <summary>
        /// Clears all four role flags; OnCallReplace calls it when the call moves to another
        /// meeting.
        /// </summary>
        public void ResetHostOwnerInfo()
        {
            IsCoChair = false;
            IsMeetingOwner = false;
            IsHostRole = false;
            IsCheckHost = false;
        }

        /// <summary>
        /// The co-chair flag is true only for "on" in any letter case, and a null coChair field
        /// gives false. The change event fires for every non-null notification, even when the value
        /// has not changed.
        /// </summary>
        private void OnAccessServerCoChairInfo(CoChairInfo coChairInfo)
        {
            if (coChairInfo != null)
            {
                IsCoChair = coChairInfo?.coChair?.ToLower()?.Equals("on") ?? false;
                OnCoChairInfoChanged?.Invoke(IsCoChair);
            }
        }
        private event Action<bool> OnCoChairInfoChanged;
        /// <summary>
        /// Exposes the private co-chair event with handlers run on the dispatcher.
        /// </summary>
        public IDisposable SubscribeCoChairInfoChanged(Action<bool> action)
        {
            return Observable.FromEvent<bool>(ac=> OnCoChairInfoChanged+=ac, rc=> OnCoChairInfoChanged-=rc)
                .ObserveOnDispatcher().XySubscribe(action);
        }
        public GroupConfenrenceInfo GroupInfo { get; set; } = new GroupConfenrenceInfo();

        public Visibility ShowRecordTip { get; set; } = Visibility.Visible;

        /// <summary>
        /// The callback runs only on success, with the parsed conflict info and the lastDialNumber
        /// passed through unchanged, so the caller can redial it later.
        /// </summary>
        public void GetMeetingConflictInfo(Action<ConferenceConflictInfo, string> action, string lastDialNumber)
        {
            NemoServiceFactory.getNemoService().MeetingAPI().GetMeetingConflictInfo()
            .ObserveOnDispatcher()
            .SubscribeOnDispatcher()
            .XySubscribe(r => 
            {
                if (r.IsNoError())
                {
                    var data = r?.Data;
                    var responcInfo = (ConferenceConflictInfo)JsonUtil.toObject(data, typeof(ConferenceConflictInfo));
                    action?.Invoke(responcInfo, lastDialNumber);
                }
            });
        }

        /// <summary>
        /// Ends the conflicting conference, and only on success redials lastDialNumber through
        /// StartPrepareToMakeCall.
        /// </summary>
        public void FinishConflictConf(string meetingid, string lastDialNumber)
        {
            Log.Info("--FinishConflictConf-- mettingid:"+meetingid + ",lastDialNumber:"+lastDialNumber);
            NemoServiceFactory.getNemoService().MeetingAPI().RestFinishConflictConference(meetingid)
                .ObserveOnDispatcher()
                .ObserveOnDispatcher()
                .XySubscribe(r => 
                {
                    if (r.IsNoError())
                    {
                        // The redial keeps the current mic and video mute choices but resets
                        // everything else to an ordinary audio/video, call-only dial with no call
                        // source.
                        UIPrepareMakeCallInfo info = new UIPrepareMakeCallInfo()
                        {
                            DialNumber = lastDialNumber,
                            MuteMic = GetService().InCallMicMute,
                            MuteVideo = GetService().InCallVideoMute,
                            DialType = UIDialType.AudioVideo,
                            CallSource = ParticipateMeetingEnum.None,
                            CallSessionMode = UICallSessionMode.CallOnly,
                            AnonymousCall = false,
                            IsUserIdCall = false,
                            IsScheduledMeetingControl = false,
                        };
                        StartPrepareToMakeCall(info);
                    }
                });
        }
    }
}
