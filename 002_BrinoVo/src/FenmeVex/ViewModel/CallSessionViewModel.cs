/*
 * Drives the in-call session window: it reacts to call connect and disconnect, toggles the camera,
 * the layout and request-to-speak, and checks names for blocked words before app sharing starts.
 * The constructor sets State to eCallInit and hooks the view's Closed event to Cleanup, which runs
 * the base cleanup, UnregisterEvent and then ReleaseResources in that order. Service subscriptions
 * made in RegisterEvent are kept in disposeList, except the watermark handler, which is a plain
 * event that UnregisterEvent detaches. While an audio-video call with a number is connected, a
 * one-second timer writes the current user, time and mute flags into the shared AutoRecallInfo
 * record. The disconnect handler stops that timer and clears the per-call state.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using FenmeVex.Model.Call;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.View.CallWindows;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Controls;
using System.Windows.Threading;
using WinXYSDK;
using UICommons.Mvvm.Model;
using UICommons.Base;

namespace FenmeVex.ViewModel
{
    public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
    {
        private DispatcherTimer mIncallTimer;
        private DispatcherTimer mRecordTimer;
        private DispatcherTimer mRecordIconTimer;
        private DispatcherTimer mAudioInputTimer;
        private Window mCallingPopWin;
        private TurningPageNextBtn mTurningPageNextBtn;
        private TurningPageBackBtn mTurningPageBackBtn;
        private Grid mLayoutVideoGrid;
        private RowDefinition mTitlebarRowDef;
        private RowDefinition mLayoutGridRowDef;
        private ColumnDefinition mRecordBtnColDef;
        private ColumnDefinition mRecordTxtColDef;
        private ICommand muteMic;
        private ICommand handsUpCmd;
        private ICommand handsDownCmd;
        private ICommand endSpeakerBtn_Click;
        private ICommand mDropCallCommand;
        private ICommand mRejectCallCommand;
        private ICommand mAnswerCallCommand;
        private ICommand mLoadedCommand;
        private ICommand mUnLoadedCommand;
        private ICommand window_LocationChanged;
        private ICommand window_SizeChanged;
        private ICommand window_Closed;
        private ICommand window_SourceInitialized;
        private ICommand windowStateChanged;
        private ICommand incallTime_MouseLeftDown;
        private ICommand incallTime_MouseRightDown;
        private ICommand openMediaFileShare;
        private RelayCommand<MouseEventArgs> titleBar_MouseMove;
        private ICommand layoutGrid_SizeChanged;
        private const string RECORDING_STATE_CHANGE_REASON_RESET = "recordingStateReset";
        private RelayCommand<MouseEventArgs> smWindow_MouseMove;
        public UpdateSmallWindow<FrameworkElement> updateSmallVideo;
        public UpdateSmallWindow<WindowPositionStatus> createShowMiniwindow;
        public Action removeChild;
        private ICommand btnsmallMiniChanged_click;
        private ICommand msmallLoadedCommand;
        private ICommand reInitTimerCount;
        private ICommand mHandleTranslate;
        private ICommand mConfirmTransLanguage;
        private ICommand mCloseTransChannelBtnCheckedCmd;
        private ICommand mLanguagesSelectedChanged;
        private ICommand mTranslatorConfirmCmd;
        private ICommand mFromBtnCheckedCmd;
        private ICommand mToBtnCheckedCmd;
        private ICommand mConfirmAiFaceDecSettingCmd;
        private ICommand mOpenFeccWin;

        public Dispatcher MyProperty { get; set; }

        /// <summary>
        /// Stores the window and looks up named row, column and grid elements through the view;
        /// because each lookup uses an "as" cast, a missing name or an element of another type
        /// leaves that field null.
        /// </summary>
        public void SetSrcWin(Window win)
        {
            log.Info($"setSrcWin,IsLoaded:{win.IsLoaded}");
            mSrcWin = win;

            // These five fields are filled only here, so any code that uses them before SetSrcWin
            // runs sees null.
            mTitlebarRowDef = view.WindowFindByName("TitlebarRowDef") as RowDefinition;
            mLayoutGridRowDef = view.WindowFindByName("LayoutGridRowDef") as RowDefinition;
            mLayoutVideoGrid = view.WindowFindByName("LayoutVideoGrid") as Grid;
            mRecordBtnColDef = view.WindowFindByName("RecordBtnColDef") as ColumnDefinition;
            mRecordTxtColDef = view.WindowFindByName("RecordTxtColDef") as ColumnDefinition;
        }

        /// <summary>   会控窗口主数据模型 </summary>
        public CallSessionModel DataModel { get; set; } = new CallSessionModel();

        /// <summary>   视频标签列表 </summary>
        private Dictionary<string, VideoLabel> mVideoLabList = new Dictionary<string, VideoLabel>();

        /// <summary>   密码重试次数 </summary>
        private int mPasswordRetryCount = 0;

        /// <summary>
        /// 录制持续时长
        /// </summary>
        private long mRecordTimerCounter = 0L;

        /// <summary>
        ///  会控录制
        /// </summary>
        private string mRecordingStr = (string)Application.Current.FindResource("recording");

        /// <summary>
        ///  会控暂停录制
        /// </summary>
        private string mRecordPausingStr = (string)Application.Current.FindResource("RecordPausing");

        /// <summary>
        /// 会控窗口白板全屏状态
        /// </summary>
        private bool mFullScreenState = false;

        /// <summary>   会控窗口是否能被语音控制 </summary>
        private bool mShowNow = true;

        /// <summary>   当前会议组信息 </summary>
        private ConfInfoManaged mCurrentConfInfo = null;

        /// <summary>   通话连接成功时间 </summary>
        private DateTime mCallConnectedTime = DateTime.Now;

        /// <summary>   会控视频标签更新定时器 </summary>
        private DispatcherTimer mVideoLableUpdateTimer = null;

        private DispatcherTimer notifyTimer = new DispatcherTimer();

        /// <summary>   内容接收视图边框 </summary>
        private Border mContentRecvViewBorder = null;

        /// <summary>   切换layout模式之后，需要赋值给小按钮 </summary>
        private int mPreLayoutNumber;

        /// <summary>   双击白板采集，延迟处理事件的定时器</summary>
        private System.Timers.Timer mDelayCloseWinTimer = null;

        /// <summary>
        /// Built in the constructor around LayoutBorderMouseUp, so attaching this handler to a
        /// layout border sends mouse button events to that method.
        /// </summary>
        public MouseButtonEventHandler MouseDownEventHandle = null;

        private bool mIsRingEnteringTone = false;

        private string mlastCallModeReason = string.Empty;

        private bool mHasNotifiedNoDecoder = false;
        private bool IsConcealedHintShow = false;
        private bool mConfMgFeccEnable = true;
        private ICommand mOpenAiFaceDetectWinCmd = null;
        private ICommand mInviteCallCmd = null;
        /// <summary>
        /// Public and writable, so callers may change the hide delay from its default of 5000.
        /// </summary>
        public int interval_hide_toolbar_time = 5000;
        private bool mIsRequestSpeaker = true;
        /// <summary>
        /// Starts as CANCEL until a close-camera-and-mic prompt stores a different result.
        /// </summary>
        private HintWindowResult CloseCameraMicResult = HintWindowResult.CANCEL;
        private int aiWinCnt = 0;

        public List<AiDisplayPopWin> mCurHideAiDisplayPop = new List<AiDisplayPopWin>();
        public List<AiDisplayPopWin> mCurShowAiDisplayPopList = new List<AiDisplayPopWin>();

        private bool mTmpEnableLocalFD = false;
        private string mLecturePid = "";
        /// <summary>
        /// -1 means no layout elements have been counted yet; Action_Camera redraws the camera
        /// layout while this is below 1.
        /// </summary>
        private int mMaxELemNum = -1;
        private List<LayoutElemArea> mlayoutAreaList = new List<LayoutElemArea>();
        private UILayoutResultManaged mCurrentStreamInfo = null;
        private bool mBCameraMax = false;
        private int mLayoutCount = 1;
        private string mLayoutMode = string.Empty;
        private float mRatioTemplate = 1.7777778f;
        /// <summary>
        /// Sized once, when the view model is built, from the layout service's current maximum plus
        /// four; if MaxDisplayVideoCount were 9, the array would hold 13 flags.
        /// </summary>
        private bool[] mBUpdateList = new bool[LayoutService.GetService().MaxDisplayVideoCount + 4];
        private readonly string confMuteSpekTag = "confMuteSpek";
        private readonly string chairManModeTag = "chairManMode";

        public WinXYSDK.GroupInfoManaged curGroupInfo { get; set; } = null;
        public WinXYSDK.GroupInfoManaged newGroupInfo { get; set; } = null;

        public GroupConfenrenceInfo GroupInfo { get; set; } = new GroupConfenrenceInfo();

        private readonly double DURATION = 1000d;
        private Win32.POINT prePoint = new Win32.POINT(0, 0);
        private readonly string requestInfoTag = "requestSpeak";

        public CallSessionViewModel(ICallSessionView callWindowSessionView) : base(callWindowSessionView)
        {
            view = callWindowSessionView;


            // In NemoLive session mode the host button shows the live-control text in place of its
            // default caption.
            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
            {
                CallToolBarModel.HostBtnTxt = View.Utils.Res.GetString("CtlLiveBtnTxt");
            }

            MouseDownEventHandle = new MouseButtonEventHandler(LayoutBorderMouseUp);

            // Closing the window runs Cleanup, which unregisters events and stops timers, so a
            // closed window stops reacting to service events.
            view.Closed += (s,e) => 
            {
                Cleanup();
            };



            // The state is set before the toolbar is initialised, so the toolbar setup runs with
            // the session in eCallInit.
            State = CallSessionState.eCallInit;

            InitCallToolBar();
        }

        /// <summary>
        /// 初始化工具栏
        /// </summary>
        private void InitCallToolBar()
        {
            // The ?? operator binds tighter than ?:, so a null EnterpriseConfig or a false
            // enableApplySpeak both give false and collapse the request-speak function.
            CallToolBarModel.RequestSpeakFunVisible = ConfigService.GetService().EnterpriseConfig?.enableApplySpeak ?? false ? Visibility.Visible : Visibility.Collapsed;

        }

        /// <summary>   注册事件 </summary>
        protected override void RegisterEvent()
        {
            // The base registration runs first, before this class adds its own subscriptions.
            base.RegisterEvent();

            // The only subscription made as a C# event; UnregisterEvent removes this one by hand.
            CallService.GetService().WatermarkChangedEvent += OnWatermarkChangedEvent;
            // Each subscription returns an IDisposable that goes into disposeList instead of being
            // undone in UnregisterEvent here.
            disposeList.Add(AccessServerService.GetService().SubscribeTranslatorInfo(HandleTranslatorInfo));
            disposeList.Add(AccessServerService.GetService().SubscribeTranslationSource(HandleTransLationSource));

            // The event argument is ignored; any capability change just makes the view refresh the
            // per-participant device capabilities.
            IDisposable subpidDevCapa = FECCService.GetService().SubscribePidDevCapabilityEvent(delegate(object e)
            {
                view.UpdatePidDevCapability();
            });
            disposeList.Add(subpidDevCapa);
            disposeList.Add(MediaService.GetService().SubscribeVideoCaptureDevNewArrived(onVideoCaptureDevNewArrived));
            disposeList.Add(MediaService.GetService().SubscribeVideoCaptureDevRemoved(onVideoCaptureDevRemoved));

            disposeList.Add(MediaService.GetService().SubscribeAudioInDevChanged(onAudioInDevChanged));
            disposeList.Add(MediaService.GetService().SubscribeAudioOutDevChanged(onAudioOutDevChanged));

            CallToolBarModel.DropCallEvent += Action_DropCall;
        }

        /// <summary>   登销事件 </summary>
        protected override void UnregisterEvent()
        {
            base.UnregisterEvent();

            CallService.GetService().WatermarkChangedEvent -= OnWatermarkChangedEvent;
		}

        /// <summary>
        /// The order matters: the base cleanup runs first, then the watermark handler is detached,
        /// and only then are the timers and translation state released.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            UnregisterEvent();

            ReleaseResources();
        }

        /// <summary>
        /// Stops the recall timer directly, without the anonymous-call check used in
        /// StopRecallRecordTimer, then stops the label timer and resets translation.
        /// </summary>
        private void ReleaseResources()
        {
            this.mRecallRecordTimer?.Stop();
            this.mRecallRecordTimer = null;

            StopVideoLableUpdateTimer();

            RecoverTransToNormal();
        }

        /// <summary>   开始回溯会议记录定时器 </summary>

        private System.Timers.Timer mRecallRecordTimer = null;

        /// <summary>
        /// Does nothing for anonymous calls or when the client configuration turns call recovery
        /// off; otherwise it reuses an existing timer or creates one and runs it every 1000 ms with
        /// AutoReset on.
        /// </summary>
        public void StartRecallRecordTimer()
        {
            if (CallService.GetService().AnonymousCall)
            {
                return;
            }

            if (!AccountService.GetService().ClientConfigs.enableCallRecovery)
            {
                return;
            }

            log.Info("startRecallRecordTimer!");
            if (mRecallRecordTimer == null)
            {
                mRecallRecordTimer = new System.Timers.Timer();
            }
            mRecallRecordTimer.AutoReset = true;
            mRecallRecordTimer.Interval = 1000;
            mRecallRecordTimer.Enabled = true;
            // System.Timers.Timer raises Elapsed on a thread-pool thread when no
            // SynchronizingObject is set, so onHandleRecallRecord does not run on the UI thread.
            mRecallRecordTimer.Elapsed += onHandleRecallRecord;
            mRecallRecordTimer.Start();

        }

        /// <summary>    每秒更新会议记录开始时间 </summary>
        private void onHandleRecallRecord(object source, ElapsedEventArgs e)
        {
            // Locks the shared AutoRecallInfo object so that the field updates and the database
            // write happen as one step for any other code that locks the same object.
            lock (DatabaseService.GetService().AutoRecallInfo)
            {
                DatabaseService.GetService().AutoRecallInfo.mCurrentUser = AccountService.GetService().LoginUserInfo.Name;
                // The time is stored as DateTime ticks from the local clock, refreshed on each
                // one-second tick while the timer runs.
                DatabaseService.GetService().AutoRecallInfo.mLastIncallTime = DateTime.Now.Ticks;
                DatabaseService.GetService().AutoRecallInfo.mAudioMute = CallService.GetService().InCallMicMute;
                DatabaseService.GetService().AutoRecallInfo.mVideoMute = CallService.GetService().InCallVideoMute;
                DatabaseService.GetService().UpdateAutoRecallInfo(DatabaseService.GetService().AutoRecallInfo);
            }
        }

        /// <summary>   结束回溯会议记录定时器 </summary>
        public void StopRecallRecordTimer()
        {
            // Returns early for anonymous calls, which matches StartRecallRecordTimer never
            // starting a timer for them.
            if (CallService.GetService().AnonymousCall)
            {
                return;
            }
            log.Info("stopRecallRecordTimer!");
            if (mRecallRecordTimer != null)
            {
                mRecallRecordTimer.Stop();
                // Setting the field to null makes the next StartRecallRecordTimer create a fresh
                // timer.
                mRecallRecordTimer = null;
            }
        }

        public override void OnCallStateConnected(CallStateEventArgs args)
        {
            // The base handler runs before any of the recall, camera or toolbar work below.
            base.OnCallStateConnected(args);

            // Recall bookkeeping starts only for audio-video dials whose call info has a non-empty
            // number; other dial types skip the database write and the timer.
            if (CallService.GetService().DialType == UIDialType.AudioVideo)
            {
                if (!string.IsNullOrEmpty(args?.CallInfo?.vcNumber))
                {
                    DatabaseService.GetService().UpdateDBAutoRecallInfo(args.CallInfo);
                    StartRecallRecordTimer();
                }
            }

            // Applies the configured camera and mic mute state and the camera settings once the
            // call is up, before the toolbar and the in-call timer start.
            CallService.GetService().CameraMicMuteConfig();
            CallService.GetService().UpdateCameraSet();

            ShowToolBar();
            StartTimer();

            // ShowNum starts as the dialled number; recording rights are checked against this
            // value before any display number from commonStr can replace it.
            string ShowNum = args.CallInfo.vcNumber;

            var reminderConfigJson = args.CallInfo?.commonStr;
            // commonStr is parsed as a reminder configuration to read the waiting-room properties;
            // if they are absent, OldWaitingSwitch defaults to 0.
            var rrc = VellaLix.Utils.Common.JsonUtil.toObject<ReminderConfig>(reminderConfigJson);
            var waitingRoomProps = rrc?.waitingRoomProps;
            int OldWaitingSwitch = waitingRoomProps?.waitingState ?? 0;
            if (!string.IsNullOrWhiteSpace(ShowNum))
            {
                CheckRecordAuth(ShowNum);

            }
            if (!String.IsNullOrWhiteSpace(args.CallInfo.vcNumber) && !String.IsNullOrWhiteSpace(args.CallInfo.commonStr))
            {
                // commonStr is parsed a second time for a displayNum field; for example, vcNumber
                // "9001" with commonStr {"displayNum":"Room A"} gives ShowNum "Room A", while a
                // blank or missing displayNum keeps "9001".
                var confInfo = VellaLix.Utils.Common.JsonUtil.toAnonymousObject(args.CallInfo.commonStr, new { displayNum = "" });
                if (confInfo !=null && !string.IsNullOrWhiteSpace(confInfo.displayNum))
                {
                    ShowNum = confInfo.displayNum;

                }
            }
            // OnCallConnected gets the display number, share info is refreshed for UserNumber, and
            // then the waiting-room state is compared against the switch value read earlier.
            OnCallConnected(args.CallIndex, ShowNum, CallService.GetService().SelectedDevice);
            GetShareConference(UserNumber);
            UpdateWaitingHomeState(waitingRoomProps, OldWaitingSwitch, args.CallIndex);
        }

        public override void OnCallStateDisconnected(CallStateEventArgs args)
        {
            // When the disconnect does not pass CheckAcSessionWhenDiscon for this call index, the
            // whole handler, including the base handler, is skipped.
            if (!CheckAcSessionWhenDiscon(args.CallIndex))
            {
                return;
            }

            base.OnCallStateDisconnected(args);
            // With a number present, CurrentCallNumber is set while the recall timer stops and the
            // call info is saved to the database, then it is cleared again at the end of this
            // method.
            if (!string.IsNullOrWhiteSpace(args?.CallInfo.vcNumber))
            {
                CallService.GetService().CurrentCallNumber = args?.CallInfo.vcNumber;
                StopRecallRecordTimer();
                DatabaseService.GetService().UpdateDBAutoRecallInfo(args.CallInfo);
            }

            // The window closes only when Reset returns true for the disconnect reason; the steps
            // below run whether or not it closes.
            if (Reset(args.CallInfo.disconnectReason))
            {
                view.CloseCallWindow();
            }
            CallService.GetService().CurrentCallNumber = string.Empty;
            // Per-call state is cleared here, the cached mute state included, so the next call
            // starts from empty values.
            CallService.GetService().ResetBehaviorSubject();
            lastMuteState = string.Empty;

            RecoverTransToNormal();
        }

        /// <summary>
        /// 租户隐示时的水印类型变化事件
        /// </summary>
        /// <param name="newtype"></param>
        private void OnWatermarkChangedEvent(String newtype)
        {

			// Types "2" and "3" show the watermark logo and show the concealed-watermark toast for
			// 3000 only once per view model; every other type hides the logo.
			if (newtype == "2" || newtype == "3")
            {
				if (!IsConcealedHintShow)
				{
					view.ShowToast(FenmeVex.View.Utils.Res.GetString("ConcealedWatermarkHint"), ToastLocation.Top, 3000, null);
					IsConcealedHintShow = true;
				}
				DataModel.WatermarkLogoVisible = Visibility.Visible;
			}
			else
			{
				DataModel.WatermarkLogoVisible = Visibility.Collapsed;
			}

            // The content cell is updated only while content is being received; otherwise only the
            // logo visibility above changes.
            if (!ContentService.GetService().IsContentRecv)
            {
                return;
            }

            LayoutCell cell = FindContentRecvCell();
            string watermarkText = WatermarkUtil.GetApparentWatermarkText(true);

            // Types "1" and "3" give the cell the apparent watermark text and "0" and "2" give it
            // null; any other value, or a missing cell, leaves the cell as it is.
            switch (newtype)
            {
                case "0"://去除水印
                    if(cell != null)
                    {
                        cell.UpdateWatermarkState(null);
                    }
                    break;
                case "1"://去除水印，显示隐示信息
                    if (cell != null)
                    {
                        cell.UpdateWatermarkState(watermarkText);
                    }
                    break;
                case "2"://显示水印
                    if (cell != null)
                    {
                        cell.UpdateWatermarkState(null);
                    }
                    break;
                case "3"://显示水印，显示隐示信息
                    if (cell != null)
                    {
                        cell.UpdateWatermarkState(watermarkText);
                    }
                    break;
            }

        }

        /// <summary>
        /// 更新ToolBar 按钮 批注接受是否可用
        /// </summary>
        public override void UpdateRecvAnnoButtonState()
        {
            // Annotation receive is enabled only when the roster allows annotation and the
            // configuration enables the toolbar annotation button.
            CallToolBarModel.IsRecvAnnoEnable = LayoutService.GetService().IsRosterEnableAnno &&ConfigService.GetService().IsToolBarUCAnnotationButtonEnabled;
        }

        /// <summary>
        /// A plain property with no change notification, so a binding does not see later changes;
        /// it starts as true.
        /// </summary>
        public bool ConfMgFeccEnable
        {
            get
            {
                return mConfMgFeccEnable;
            }
            set
            {
                mConfMgFeccEnable = value;
            }
        }

        /// <summary>
        /// 打开人脸识别设置窗口
        /// </summary>
        public ICommand OpenAiFaceDetectWin
        {
            get
            {
                // Like the other command properties here, the command is created on first access
                // and cached, so every binding gets the same instance.
                if (mOpenAiFaceDetectWinCmd == null)
                {
                    mOpenAiFaceDetectWinCmd = new RelayCommand(() => ExecuteOpenAiFAceDetect(), true);
                }
                return mOpenAiFaceDetectWinCmd;
            }
        }

        private void ExecuteOpenAiFAceDetect()
        {
            // The settings window receives this view model; the "more" popup is closed after it
            // opens.
            view.OpenAiFaceDecSettingWin(this);
            CallToolBarModel.IsCallWinMorePopupOpen = false;
        }

        /// <summary>
        /// 邀请其他人
        /// </summary>
        public ICommand InviteCallCmd
        {
            get
            {
                if (mInviteCallCmd == null)
                {
                    mInviteCallCmd = new RelayCommand(() =>
                    {
                        // Share info is refreshed before the check, and the invite window opens
                        // only when the session state is eCallConnected.
                        CallToolBarModel.IsCallWinMorePopupOpen = false;
                        GetShareConference(UserNumber);
                        if (State == CallSessionState.eCallConnected)
                        {
                            view.OpenInviteCallWindow(ShareInfoModel);
                        }
                    });
                }
                return mInviteCallCmd;
            }
        }

        private ICommand mSelectShareAppCommand;
        /// <summary>
        /// 选择共享的应用：ctl命令绑定
        /// </summary>
        public ICommand SelectAppToShare
        {
            get
            {
                if (mSelectShareAppCommand == null)
                {
                    mSelectShareAppCommand = new RelayCommand(Action_SelectAppToShare);
                }
                return mSelectShareAppCommand;
            }
        }

        /// <summary>
        /// Forwards the currently selected share item to the override below.
        /// </summary>
        public void Action_SelectAppToShare()
        {
            Action_SelectAppToShare(ShareAppSelectedItem);
        }

        /// <summary>
        /// 共享前检查会议名、显示名和远端名称是否含有敏感词，含有时弹出内容安全提示
        /// </summary>
        public override void Action_SelectAppToShare(AppInfoManagedWrapped ShareAppSelectedItem)
        {
            // The word check runs only when the view reports that the name-check condition holds
            // and the item's category is not 1; a null item also passes the category test.
            if (view.IsMeetCheckNameLegalCondition() && ShareAppSelectedItem?.category != 1)
            {
                // Fetches the blocked keys and handles the reply on the dispatcher, so the checks
                // and any tip window run on the UI thread.
                NemoServiceFactory.getNemoService().MeetingAPI().GetFraudKeys().ObserveOnDispatcher().XySubscribe(r =>
                {
                    string[] illegalKeys = null;
                    if (r.IsNoError())
                    {
                        illegalKeys = r.Data?.keys;
                        // Remote names are decoded from Base64 out of the current stream's layout
                        // infos; with no stream info the list is null and only the title and
                        // display name are checked.
                        List<string> remoteNames = mCurrentStreamInfo?.layoutInfos?.Select(layoutinfo => UICommons.Base.Utils.DecodeBase64String(layoutinfo?.remoteName)).ToList();
                        if (illegalKeys != null)
                        {
                            // Whitespace is removed before substring matching, so a title "Mo ney"
                            // matches a key "Money".
                            List<string> names = remoteNames?.Select(name => ReplaceAllWhiteSpace(name))?.ToList();
                            string meetingRoomTitle = ReplaceAllWhiteSpace(Title);
                            string displayName = ReplaceAllWhiteSpace(AccountService.GetService().DisplayName);
                            // The share is flagged when any key appears in the meeting title, the
                            // display name or any remote name.
                            bool isIllegal = illegalKeys.Any(key => meetingRoomTitle.Contains(key) || displayName.Contains(key));
                            if (names != null && names.Count > 0)
                            {
                                isIllegal = isIllegal || names.Any(name => illegalKeys.Any(key => name.Contains(key)));
                            }
                            if (isIllegal)
                            {
                                // When flagged, the share is cancelled unless the content-safety
                                // tip window returns true.
                                if (view.OpenContentSafeTipWindow() != true)
                                {
                                    return;
                                }
                            }
                        }
                    }
                    log.Info($"--Action_SelectAppToShare-- State:DataError:{r.IsNoError()},illegalKeys:{VellaLix.Utils.Common.JsonUtil.toJson(illegalKeys)}" + ",DisplayName:" + AccountService.GetService().DisplayName);
                    // Reached on a failed request, on a null key list, on no match or on
                    // confirmation, so in each of these cases sharing goes ahead.
                    base.Action_SelectAppToShare(ShareAppSelectedItem);
                });
            }
            else
            {
                log.Info("don`t meet condition of show safe tips");
                base.Action_SelectAppToShare(ShareAppSelectedItem);
            }
        }

        private ICommand mRequestSpeakCommand;
        /// <summary>
        /// 请求发言：ctl命令绑定
        /// </summary>
        public ICommand RequestSpeakBtn_Click
        {
            get
            {
                if (mRequestSpeakCommand == null)
                {
                    mRequestSpeakCommand = new RelayCommand(Action_RequestSpeakBtn_Click);
                }
                return mRequestSpeakCommand;
            }
        }

        /// <summary>
        /// 请求发言/取消请求发言
        /// </summary>
        private void Action_RequestSpeakBtn_Click()
        {
            CallToolBarModel.IsCallWinMorePopupOpen = false;
            // The first click sends false and shows the cancel button; the next click sends true
            // and restores the request button, and the flag flips after each click.
            if (mIsRequestSpeaker)
            {
                CallToolBarModel.RequestSpeakBtnVisible = Visibility.Collapsed;
                CallToolBarModel.CancelSpeakBtnVisible = Visibility.Visible;
                CallService.GetService().SendRequestInfomation(false);
            }
            else
            {
                CallToolBarModel.RequestSpeakBtnVisible = Visibility.Visible;
                CallToolBarModel.CancelSpeakBtnVisible = Visibility.Collapsed;
                CallService.GetService().SendRequestInfomation(true);
            }
            mIsRequestSpeaker = !mIsRequestSpeaker;
        }

        private ICommand mSwitchLayoutCommand;
        /// <summary>
        /// 切换页面布局：ctl命令绑定
        /// </summary>
        public ICommand SwitchLayoutModeBtn_Click
        {
            get
            {
                if (mSwitchLayoutCommand == null)
                {
                    mSwitchLayoutCommand = new RelayCommand(Action_SwitchLayoutModeBtn_click);
                }
                return mSwitchLayoutCommand;
            }
        }

        /// <summary>
        /// 切换页面布局
        /// </summary>
        public void Action_SwitchLayoutModeBtn_click()
        {
            log.Info("Switch layout btn clicked");
            // Switching layout always clears the badge info and the per-participant badge
            // parameters before the new layout is applied.
            AiService.GetService().UpdateBadgeInfo(null);
            log.InfoFormat("switchlayout clear reset electric logic.");
            AiService.GetService().ElecBadgePidAiParamDict.Clear();

            // 换布局之后需要清除badge
            if (AiService.GetService().GetFaceDetectRemoteFaceInfo() && AiService.GetService().GetFaceDetectDisplayMode() == FaceInfoDisplayMode.BADGE)
            {
                log.Info("[FD] SwitchLayout clear all badge texture");
                AiService.GetService().UpdateBadgeInfo(null);
            }

            if (ContentService.GetService().IsContentRecv)
            {
                UILayoutContentRecvMode mode = LayoutService.GetService().ContentRecvLayoutMode;

                // While receiving content, the content layout cycles by enum order: each mode
                // moves to the next declared value, and TWO_PIC_SYMMETRIC wraps back to
                // MULTI_PIC_CONTENT_HIGH_PRIORITY.
                if (mode == UILayoutContentRecvMode.TWO_PIC_SYMMETRIC)
                {
                    mode = UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY;
                }
                else
                {
                    mode++;
                }

                // In CONTENT_ONLY mode the mini window element is cleared, so no small video is
                // kept over the content.
                if(mode == UILayoutContentRecvMode.CONTENT_ONLY){
                    MiniWindowElement = null;
                }
                LayoutService.GetService().ContentRecvLayoutMode = mode;
                LayoutModeChanged();
            }
            else
            {
                // Without content, the switch just toggles between gallery and non-gallery layout.
                var mode = LayoutService.GetService().IsLayoutInGalleryMode;
                LayoutService.GetService().IsLayoutInGalleryMode = !mode;
                LayoutModeChanged();
            }
            // The caption is moved after the layout change, using the current whiteboard
            // full-screen state.
            view.UpdateCaptionPosition(mFullScreenState);
            log.DebugFormat("Action_SwitchLayoutModeBtn_click,WindowShowMode:{0},WindowState:{1},CallSessionWindow.WindowState:{2}", BaseCallViewModel<ICallSessionView>.WindowShowMode, WinState, (AppUIState.getIntance().CallSessionWindow as Window)?.WindowState.ToString());
        }

        private ICommand mOpenCameraCommand;
        /// <summary>
        /// 打开摄像头命令绑定
        /// </summary>
        public ICommand OpenCamera
        {
            get
            {
                if (mOpenCameraCommand == null)
                {
                    mOpenCameraCommand = new RelayCommand(Action_OpenCamera);
                }
                return mOpenCameraCommand;
            }
        }

        /// <summary>
        /// 打开摄像头
        /// </summary>
        public override void Action_OpenCamera()
        {
            // Clears the mute flag first so that Action_Camera reads the new state, then tells the
            // mini call window about the change.
            CallService.GetService().InCallVideoMute = false;
            Action_Camera();

            view.MiniCallWindowCameraStateChanged();
        }

        public override void Action_Camera()
        {
            // When muted, the close button is collapsed and the open button shown; when not muted,
            // the close button is shown and the open button is Hidden, so it keeps its layout
            // space, not Collapsed.
            CallToolBarModel.CloseCameraVisible = CallService.GetService().InCallVideoMute == true ? Visibility.Collapsed : Visibility.Visible;
            CallToolBarModel.OpenCameraVisible = CallService.GetService().InCallVideoMute == true ? Visibility.Visible : Visibility.Hidden;

            // mMaxELemNum is still below 1, as in its initial -1, when no layout elements have
            // been counted; a connected call then gets the camera layout drawn.
            if (mMaxELemNum < 1 && CallService.GetService().IsCallConnected)
            {
                DrawCameraVideoLayout(false);
            }

            log.Info("openCameraExecute  ");

            // 调用摄像头开关
            if (CallService.GetService().ActiveCallSession != null)
            {
                VideoService.GetService().SetVideoMute(CallService.GetService().ActiveCallSession.mCallIndex, CallService.GetService().InCallVideoMute);
            }

            if (CallService.GetService().InCallVideoMute == false)
            {
                VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.LOCAL_CAPTURE);
            }
            else
            {
                VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.LOCAL_CAPTURE);
            }

            // Badge parameters are cleared after a camera change while badge broadcasting is on.
            if (AiService.GetService().GetFaceDetectBroadcastBadge())
            {
                AiService.GetService().ElecBadgePidAiParamDict.Clear();
            }

        }

        private ICommand mCloseCameraCommand;
        /// <summary>
        /// 关闭摄像头
        /// </summary>
        public ICommand CloseCamera
        {
            get
            {
                if (mCloseCameraCommand == null)
                {
                    mCloseCameraCommand = new RelayCommand(Action_CloseCamera);
                }
                return mCloseCameraCommand;
            }
        }
        /// <summary>
        /// 关闭摄像头
        /// </summary>
        public override void Action_CloseCamera()
        {
            // Mirrors Action_OpenCamera: the mute flag is set before the shared camera logic runs,
            // then the mini window is told.
            CallService.GetService().InCallVideoMute = true;
            Action_Camera();

            view.MiniCallWindowCameraStateChanged();
        }

        private ICommand unMuteMic;
        /// <summary>
        /// 解除静音
        /// </summary>
        public ICommand UnMuteMic
        {
            get
            {
                if (unMuteMic == null)
                {
                    unMuteMic = new RelayCommand(Action_UnMuteMic);
                }
                return unMuteMic;
            }
        }
    }
}
