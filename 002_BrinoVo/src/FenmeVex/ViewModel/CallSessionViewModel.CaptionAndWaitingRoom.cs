namespace FenmeVex.ViewModel
{
    using GalaSoft.MvvmLight.Command;
    using log4net;
    using FenmeVex.Service;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Reactive.Linq;
    using UICommons;
    using UICommons.Base;
    using WinXYSDK;
    using FenmeVex.ViewModel.Data;
    using FenmeVex.View.Utils;
    using FenmeVex.View;
    using VellaLix.Service;
    using VellaLix.Utils;
    using VellaLix;
    using VellaLix.Module;
    using System.Windows.Input;
    using static FenmeVex.View.CallSessionWindow;
    using VellaLix.Service.RestAPI.Rx;
    using VellaLix.Module.RestAPI;
    using System.Windows.Interop;
    using FenmeVex.Util;
    using UICommons.Map;
    using Microsoft.WindowsAPICodePack.Shell;
    using System.Diagnostics;


    public partial class CallSessionViewModel : BaseCallViewModel<ICallSessionView>
    {
        /// <summary>
        /// Callback for refreshing the small window; isholding carries the waiting-room state and
        /// defaults to false.
        /// </summary>
        public delegate void UpdateSmallWindow<T>(T element, bool isholding = false);

        private static ILog log = LogManager.GetLogger(typeof(CallSessionViewModel).Name);

        /// <summary>
        /// 会议管理日志，方便定位会议问题
        /// </summary>
        private static ILog mConfMgrLog = LogManager.GetLogger("ConfMgrLog");

        /// <summary>
        /// Static, so one dictionary is shared by every instance for the life of the process.
        /// </summary>
        public static Dictionary<string, LayoutCell> mLayoutCellDict = new Dictionary<string, LayoutCell>();

        public static readonly int CommonMultiple = 840;

        public static readonly int ColumnNemoLiveWidth = 380;

        public static readonly string LOCAL_PREVIEW_CELL_KEY_NAME = "LocalPreview";

        public static readonly string REMOTE_CELL_KEY_NAME_PREFIX = "videoCell";

        private static ulong loop_count = 0;

        public ICommand OpenFeccWin
        {

            get
            {

                // The command is created on first access and reused afterwards.
                if (this.mOpenFeccWin == null)
                {
                    this.mOpenFeccWin = new RelayCommand(() =>
                    {
                        // The more-popup is closed before the FECC window opens.
                        CallToolBarModel.IsCallWinMorePopupOpen = false;
                        this.view.OpenFeccWindow();
                    });

                }

                return this.mOpenFeccWin;
            }
        }

        /// <summary>
        /// Both the base handler and the view touch UI state, so they run on the UI thread, base
        /// first.
        /// </summary>
        protected override void OnCaptionNotify(CaptionNotify caption)
        {

            App.RunOnUIThread(() =>
            {
                base.OnCaptionNotify(caption);
                view.OnCaptionNotify(caption);
            });

        }

        private void OnCallWindowLoaded(Window e)
        {
            Win32.BringWindowToTop(new WindowInteropHelper(e).Handle);
            //防止重新呼叫导致视频禁用
            if (DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall && CallService.GetService().DialNumber == DatabaseService.GetService().AutoRecallInfo.mVcNumber)
            {
                log.Info("LoadedCommand--InCallVideoMute=" + CallService.GetService().InCallVideoMute.ToString()
                    + "InCallMicMute=" + CallService.GetService().InCallMicMute.ToString());
                // A saved video mute state from the recovered call is restored only when the
                // account has no autoVideoMute value; a non-empty account value takes precedence.
                if (string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("autoVideoMute")))
                    CallService.GetService().InCallVideoMute = DatabaseService.GetService().AutoRecallInfo.mVideoMute;
                // Same rule for the microphone: an autoAudioMute account value wins over the saved
                // recovery state.
                if (string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("autoAudioMute")))
                    CallService.GetService().InCallMicMute = DatabaseService.GetService().AutoRecallInfo.mAudioMute;
                // A recovered call is treated as joining a meeting.
                CallService.GetService().CallSource = ParticipateMeetingEnum.JoinMeeting;
                log.Info("LoadedCommand--InCallVideoMute=" + DatabaseService.GetService().AutoRecallInfo.mVideoMute.ToString()
                    + "InCallMicMute=" + DatabaseService.GetService().AutoRecallInfo.mAudioMute.ToString());
            }
            SetSrcWin(e);
            // Cleared so no stream info from an earlier call is reused; ConstructLayout does
            // nothing until new stream info with layoutInfos arrives.
            mCurrentStreamInfo = null;
            InitTimer();
            InitRecordTimer();
            InitRecordIconTimer();
            InitSpeakerVolume();
            InitRecord();
            InitAudioInputTimer();
            DataModel.CallGridVisibility = System.Windows.Visibility.Visible;
            BaseDataModel.OnHoldElementVisibility = System.Windows.Visibility.Collapsed;
            MainViewModel.GetInstance().ActiveLayoutInfo = null;

            // The live hint and window title are set only when the customized key differs from the
            // one compared here.
            if (!VellaLix.Utils.Common.VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                view.UpdateLiveTitle(FenmeVex.View.Utils.Res.GetString("CUSTOM_HINT_NEMO_LIVE"));
                Title = ConfigService.GetService().GetTitle();
            }
            CallToolBarModel.InviteCallUrlVisible = AppUIManager.GetManager().MeetingInviteUrlVisible;

            log.Debug("LoadedCommand");
            // ES_CONTINUOUS keeps the display and system awake until the thread's execution state
            // is set again.
            UICommons.Base.Win32.SetThreadExecutionState(
                    UICommons.Base.Win32.ExecutionFlag.ES_DISPLAY_REQUIRED |
                    UICommons.Base.Win32.ExecutionFlag.ES_SYSTEM_REQUIRED |
                    UICommons.Base.Win32.ExecutionFlag.ES_CONTINUOUS);

            IntPtr hwndWindow = new WindowInteropHelper(this.view as CallSessionWindow).Handle;

            // The hook needs a live window handle, which exists once the window has loaded;
            // WindowProc then receives this window's messages.
            HwndSource.FromHwnd(hwndWindow).AddHook(WindowProc);
            log.Info(string.Format("LoadedCommand, window: {0}", hwndWindow));
            view.InitTurningPageButton();
            InitMaxLayoutCellResource();
            InitWindowsHistory();
        }

        /// <summary>
        /// Turning off clears badges, AI data and popups, then requests streams again; turning on
        /// triggers detection only when a custom layout manager exists.
        /// </summary>
        public void Process_OpenCloseFaceFuntion(bool open)
        {
            CallToolBarModel.IsCallWinMorePopupOpen = false;
            if (open)
            {
                AiService.GetService().IsCallLayoutAiOn = true;
                if (mCustomLayoutMgr != null)
                {
                    mCustomLayoutMgr.TriggerFaceDetectRequest();
                }
                UpdateAiUserInfo(null);
            }
            else
            {
                AiService.GetService().IsCallLayoutAiOn = false;
                if (AiService.GetService().GetFaceDetectBroadcastBadge())
                {
                    // This loop must run before AiParamDict is cleared below, since each entry's
                    // callUri is needed to send an empty badge for its source.
                    foreach (var it in AiService.GetService().AiParamDict)
                    {
                        var sourceId = LayoutService.GetService().FindDataSourceByCallUri(mCurrentStreamInfo, it.Value.callUri);
                        AiService.GetService().UpdateBadgeInfo(new BadgeInfoManaged()
                        {
                            sourceId = sourceId
                        });
                    }
                }
                else
                {
                    // Without badge broadcasting, a single null update clears the badges instead
                    // of one update per participant.
                    AiService.GetService().UpdateBadgeInfo(null);
                }
                AiService.GetService().AiParamDict.Clear();
                AiService.GetService().AiUserInfoDict.Clear();
                AiService.GetService().ElecBadgePidAiParamDict.Clear();
                // Every popup is closed first, and the lists are emptied only afterwards.
                foreach (var win in mCurHideAiDisplayPop)
                {
                    win.Close();
                }

                foreach (var win in mCurShowAiDisplayPopList)
                {
                    win.Close();
                }
                mCurShowAiDisplayPopList.Clear();
                mCurHideAiDisplayPop.Clear();
                UpdateRequiredStreams();
            }
        }

        private void ChangeAifaceSetting()
        {
            var aiFaceConfig = DataModel.AiFaceDecModel;
            // An unset checkbox counts as unchecked; turning broadcasting off expires the local AI
            // parameters.
            var isBroadcastBadgeChecked = aiFaceConfig.BroadcastLocalBadgeChecked ?? false;
            AiService.GetService().SetFaceDetectBroadcastBadge(isBroadcastBadgeChecked);
            if (!isBroadcastBadgeChecked)
            {
                HandleAiParamExpire(new AIParamManaged()
                {
                    callUri = VellaLix.Module.RestAPI.GlobalDefs.LocalStr
                });
            }

            var displayFaceFlag = aiFaceConfig.DisplayRemoteFaceInfoChecked ?? false;
            AiService.GetService().SetFaceDetectRemoteFaceInfo(displayFaceFlag);
            if (displayFaceFlag)
            {
                // A display-mode change first clears all badges and popups, so items drawn in the
                // old mode do not remain.
                FaceInfoDisplayMode newMode = aiFaceConfig.ModeBadgeChecked.GetValueOrDefault() ? FaceInfoDisplayMode.Badge : FaceInfoDisplayMode.Text;
                if (newMode != AiService.GetService().GetFaceDetectDisplayMode())
                {
                    NemoServiceFactory.getNemoService().UpdateBadgeInfo(null);
                    ClearAllAiPopWin();
                }
                AiService.GetService().SetFaceDetectDisplayMode(newMode);
            }

            // Comparing with true makes a null checkbox value count as off.
            Process_OpenCloseFaceFuntion(aiFaceConfig.DisplayRemoteFaceInfoChecked == true);
            ClearAllAiPopWin();
            view.CloseAiFaceDecSettingWin();
        }


        public void WaitingroomChangeElementVisiable(bool isOnhold)
        {
            // The on-hold elements and the call grid always get opposite visibility.
            BaseDataModel.OnHoldElementVisibility = isOnhold ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            DataModel.CallGridVisibility = isOnhold ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// UpdateWaitingHomeState：侍候室 此函数作用主要功能是更新自己的头像以及入会成功后的视频布局
        /// </summary>
        public void UpdateWaitingHomeState(waitingRoomProp waitingRoom, int onHoldState, int callIndex)
        {
            //进入侍候室的话需要关闭白板窗口。
            if (waitingRoom != null)
            {
                // The whiteboard is closed whenever waiting-room data is present, regardless of
                // onHoldState.
                view.CloseWhiteboardWindow();
            }

            // Only the value 1 enters the waiting room; every other value is handled as leaving
            // it.
            if (onHoldState == 1)
            {   
                //进入侍候室关闭其他相关窗口。
                view.CloseNonCallWindow(true);

                view.ClearAllReminder();

                IsOnholdState = true;
                WaitingroomChangeElementVisiable(true);
                ClearLayout();

                UserProfile userProfile = AccountService.GetService().UserProfile;
                if (userProfile != null)
                {
                    SetHoldHeaderImage(userProfile.profilePicture);
                    // In the small-window modes the small video is refreshed with no element and
                    // the current hold flag.
                    if(WindowShowMode != WindowMode.NormalWindow)
                        this.updateSmallVideo?.Invoke(null, IsOnholdState);
                }
                

                var nemoService = NemoServiceFactory.getNemoService();
                // The hold request passes both mute flags as false, so the next two calls push the
                // user's actual video and mic mute state back to the SDK.
                nemoService?.changeCallMode(callIndex, CallModeManaged.Hold, false, false);
                nemoService?.SetVideoMute(callIndex, CallService.GetService().InCallVideoMute);
                nemoService?.SetMicMute(callIndex, CallService.GetService().InCallMicMute);
                
                StopRecordTimer();
            }
            else
            {
                CallModeManaged mode = CallModeManaged.Normal;
                IsOnholdState = false;
                var nemoService = NemoServiceFactory.getNemoService();
                // Mic mute is passed before video mute in this call.
                nemoService?.changeCallMode(callIndex, mode, CallService.GetService().InCallMicMute, CallService.GetService().InCallVideoMute);
                WaitingroomChangeElementVisiable(false);
                mCustomLayoutMgr.UpdateRequiredStream(false);
                view.ShowPreviousCaptionNotify();

                UpdateTurningPageBtnStatus();
                StartTimer();
            }
        }

        /// <summary>
        /// A discussion-group leader (groupType 1) gets a confirmation window first; the window
        /// then closes only through its callback.
        /// </summary>
        protected override void CloseWindowExecute()
        {
            if (curGroupInfo?.groupType == 1 && curGroupInfo?.groupLeader == true)
            {
                // 主持人，弹出转发的提示
                CalculateGroupInfoValue(GroupNotifyType.Leave, curGroupInfo?.groupName);
                view.OpenGroupInfoWindow(GroupInfo, () =>
                {
                    base.CloseWindowExecute();
                });
            }
            else
            {
                base.CloseWindowExecute();
            }
        }

        protected override void DrawingWhiteBoardOnOpened(DrawingBoardOpenedEventArgs e)
        {
            base.DrawingWhiteBoardOnOpened(e);
        }
        protected override void OpenContentSendWindow()
        {
            base.OpenContentSendWindow();
            CallToolBarModel.StopOrEndShare = FenmeVex.View.Utils.Res.GetString("shareStop");
            HideToolBar();
        }

        protected override void OnPasswordSuccess(string password)
        {
            base.OnPasswordSuccess(password);
            // The "from" value is the live id in NemoLive mode and empty otherwise.
            var from = string.Empty;
            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
            {
                from = LiveService.GetService().NemoLiveId;
            }

            CallService.GetService().MakeCall(mCallUrl, CallModeManaged.Normal, "", from, "", "",
            password, UserNumber);
        }

        /// <summary>
        /// A newly arrived camera becomes the selected device; the choice is applied first and then
        /// saved to the app settings.
        /// </summary>
        private void onVideoCaptureDevNewArrived(MediaDevInfoManaged deviceinfo)
        {
            // 1. 设置摄像头 然后修改摄像头 
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            DatabaseService.GetService().AppSettingsInfo.videoInID = deviceinfo.symbolicLink;
            param.devType = MediaDevTypeManaged.MediaDev_Camera;
            param.symbolicLink = DatabaseService.GetService().AppSettingsInfo.videoInID;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.CameraSecond;
            VideoService.GetService().ChooseVideoDev(param);
            log.Info(" call ChooseMediaDev when onMediaDeviceChanged");
            DatabaseService.GetService().UpdateAppSettings(DatabaseService.GetService().AppSettingsInfo);
        }
        
        private void onVideoCaptureDevRemoved(MediaDevInfoManaged deviceinfo)
        {
            ChooseDevParamManaged param = new ChooseDevParamManaged();
            param.devType = MediaDevTypeManaged.MediaDev_Camera;
            param.symbolicLink = deviceinfo.symbolicLink;
            param.vidCapOrdinal = VideoCaptureOrdinalManaged.CameraSecond;
            DatabaseService.GetService().AppSettingsInfo.videoInID = deviceinfo.symbolicLink;
            VideoService.GetService().ChooseVideoDev(param);
            VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.CameraSecond);
            DatabaseService.GetService().UpdateAppSettings(DatabaseService.GetService().AppSettingsInfo);
        }
        private void onAudioInDevChanged(MediaDevInfoManaged devInfo)
        {
            view.onAudioInDevChanged(devInfo);
        }

        private void onAudioOutDevChanged(MediaDevInfoManaged devInfo)
        {
            view.onAudioOutDevChanged(devInfo);
        }

        /// <summary>
        /// Grid placement of one layout element: row and column plus their spans, given to the
        /// constructor in the order r, c, rs, cs.
        /// </summary>
        public class LayoutElemArea
        {
            public LayoutElemArea(int r, int c, int rs, int cs)
            {
                row = r;
                column = c;
                rSpan = rs;
                cSpan = cs;
            }

            public int row { get; set; }
            public int column { get; set; }
            public int rSpan { get; set; }
            public int cSpan { get; set; }

            public override string ToString()
            {
                return "LayoutElemArea items:row," + row.ToString() + ",column," + column.ToString() +
                    ",rSpan," + rSpan.ToString() + ",cSpan," + cSpan.ToString();
            }
        }
    }
}
