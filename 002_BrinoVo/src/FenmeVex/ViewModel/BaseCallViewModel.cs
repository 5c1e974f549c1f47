/*
 * Holds the shared view-model state for a call window: bindable presentation properties, window
 * position bookkeeping, toolbar commands and the list of screen-sharing sources, all driving an
 * ICallView through the inherited view reference. Setting State is the main control path. Each
 * change refreshes CallSessionMode from CallService, opens or closes the outgoing-call popup, and
 * starts the local camera preview while a video call is dialing. It also starts the join
 * notification once connected, and on failure arms a one-shot timer whose callback resets the
 * state and closes the windows on the UI thread. Window geometry for normal and mini modes is
 * mirrored into WindowPositionStatusDict by the Left/Top, SmallwindowLeft/Top and WinState
 * setters. Entering and quitting full screen use the NormalWindow entry to remember and restore
 * the previous window state.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using Microsoft.WindowsAPICodePack.Shell;
using FenmeVex.Model;
using FenmeVex.Model.Call;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.View.CallWindows;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinFormTimer = System.Windows.Forms.Timer;
using WinXYSDK;
using System.Threading;
using VellaLix.Module.RestAPI;
using VellaLix.Module;
using System.ComponentModel;

namespace FenmeVex.ViewModel
{
    public partial class BaseCallViewModel<T>: XyBaseWindowViewModel<T> where T : ICallView
    {
        #region "constructor"
        /// <summary>
        /// Base construction runs before Init, so anything the base sets up from callView already
        /// exists when events are registered.
        /// </summary>
        public BaseCallViewModel(T callView) : base(callView)
        {
            Init();
        }

        private void Init()
        {
            RegisterEvent();
        }
        #endregion

        #region "enable"
        /// <summary>
        /// The feature flags in this region have private setters, so only this class, across its
        /// partial parts, can change them; none of them raises a change notification.
        /// </summary>
        public bool RecordEnable
        {
            get; private set;
        }

        public bool WhiteboardEnable
        {
            get; private set;
        }

        public bool ShareContentEnable
        {
            get; private set;
        }

        public bool AnnotationEnable
        {
            get; private set;
        }

        public bool IMEnable
        {
            get; private set;
        }

        public bool ControlRemoteCameraEnable
        {
            get; private set;
        }
        #endregion

        #region  "presdiplay field"
        /// <summary>
        /// These remote-party fields are plain auto-properties with no change notification;
        /// RemoteDisplayName and RemoteAvatarUrl are read when the outgoing-call popup is shown.
        /// </summary>
        public string RemoteDisplayName { get; set;}

        public string RemoteNumber { get; set; }

        public string RemoteDisplayNumber { get; set; }

        public string RemoteAvatarUrl { get; set; }

        public bool IsActiveUCToolBar { get; set; }
        #endregion

        protected string mCallUrl = string.Empty;

        /// <summary>
        /// Toolbar, share-info and call-data models are created eagerly, so bindings see a model
        /// from construction on unless a caller assigns null through the public setters.
        /// </summary>
        public CallToolBarModel CallToolBarModel { get; set; } = new CallToolBarModel();
        public ShareConfInfoModel ShareInfoModel { get; set; } = new ShareConfInfoModel();
        public BaseCallDataModel BaseDataModel { get; set; } = new BaseCallDataModel();
        public CallSession CurrentSession { get; set; }
        public DualStreamModeManaged DualStreamMode { get; set; }

        public bool IsSubscribeReminder {
            get;private set;
        } = false;

        /// <summary>
        /// When true, a call failure skips the error toast and closes the window after 500 ms
        /// instead of the normal failure delay; see the State setter.
        /// </summary>
        public bool IncomingCallReject {
            get; set;
        } = false;

        #region pop's position fields
        private double mLeft;
        /// <summary>
        /// Stores the value and, only in normal-window mode, copies it into the NormalWindow entry
        /// of WindowPositionStatusDict; in other modes the field and binding change but the stored
        /// position does not.
        /// </summary>
        public double Left
        {
            get
            {
                return mLeft;
            }
            set
            {
                mLeft = value;
                RaisePropertyChanged("Left");
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus temp;
                    // A missing NormalWindow entry is only logged; the field and binding still
                    // take the new value.
                    if (!WindowPositionStatusDict.TryGetValue(WindowMode.NormalWindow, out temp))
                    {
                        Log.Error(" get normal key from historyStatus failed when set left value");
                    }
                    else
                    {
                        // The modified copy is written back because TryGetValue hands out a copy
                        // when WindowPositionStatus is a value type; changing temp alone would
                        // then leave the dictionary holding the old left.
                        temp.Left = mLeft;
                        WindowPositionStatusDict[WindowMode.NormalWindow] = temp;
                    }
                }
            }
        }
        private double mTop;
        /// <summary>
        /// Mirrors Left: updates the Top of the NormalWindow entry only while the window is in
        /// normal mode, writing the copy back the same way.
        /// </summary>
        public double Top
        {
            get
            {
                return mTop;
            }
            set
            {
                mTop = value;
                RaisePropertyChanged("Top");
                if (WindowShowMode == WindowMode.NormalWindow)
                {
                    WindowPositionStatus temp;
                    if (!WindowPositionStatusDict.TryGetValue(WindowMode.NormalWindow, out temp))
                    {
                        Log.Error(" get normal key from historyStatus failed when set Top value");
                    }
                    else
                    {
                        temp.Top = mTop;
                        WindowPositionStatusDict[WindowMode.NormalWindow] = temp;
                    }
                }
            }
        }

        private double smallwindowTop;
        /// <summary>
        /// Unlike Top, this setter always updates the MiniWindow entry, whatever WindowShowMode
        /// currently is, so the mini window position is kept even while the normal window is shown.
        /// </summary>
        public double SmallwindowTop
        {
            get
            {
                return smallwindowTop;
            }
            set
            {
                smallwindowTop = value;
                RaisePropertyChanged("SmallwindowTop");

                WindowPositionStatus temp;
                if (!WindowPositionStatusDict.TryGetValue(WindowMode.MiniWindow, out temp))
                {
                    Log.Error("Action_SmallWindow get small key from historyStatus failed");
                }
                else
                {
                    temp.Top = smallwindowTop;
                    WindowPositionStatusDict[WindowMode.MiniWindow] = temp;
                }
            }
        }

        private double smallwindowLeft;
        /// <summary>
        /// Same pattern as SmallwindowTop for the horizontal coordinate; a missing MiniWindow entry
        /// only logs an error.
        /// </summary>
        public double SmallwindowLeft
        {
            get
            {
                return smallwindowLeft;
            }
            set
            {
                smallwindowLeft = value;
                RaisePropertyChanged("SmallwindowLeft");
                WindowPositionStatus temp;
                if (!WindowPositionStatusDict.TryGetValue(WindowMode.MiniWindow, out temp))
                {
                    Log.Error("Action_SmallWindow get small key from historyStatus failed");
                }
                else
                {
                    temp.Left = smallwindowLeft;
                    WindowPositionStatusDict[WindowMode.MiniWindow] = temp;
                }
            }
        }
        #endregion

        #region presentation fields

        private Visibility mOutCallPageVisibility;
        public Visibility OutCallPageVisibility
        {
            get
            {
                return mOutCallPageVisibility;
            }
            set
            {
                mOutCallPageVisibility = value;
                RaisePropertyChanged("OutCallPageVisibility");
            }
        }

        private Visibility mCalleePageValidatePwdVisibility;
        public Visibility CalleePwdValidatePageVisibility
        {
            get
            {
                return mCalleePageValidatePwdVisibility;
            }
            set
            {
                mCalleePageValidatePwdVisibility = value;
                RaisePropertyChanged("CalleePwdValidatePageVisibility");
            }
        }

        private string meetingTitle;
        public string MeetingTitle
        {
            get
            {
                return meetingTitle;
            }
            set
            {
                meetingTitle = value;
                RaisePropertyChanged("MeetingTitle");
            }
        }

        private string meetingNumber;
        public string MeetingNumber
        {
            get
            {
                return meetingNumber;
            }
            set
            {
                meetingNumber = value;
                RaisePropertyChanged("MeetingNumber");
            }
        }

        private string meetingPwd;
        public string MeetingPwd
        {
            get
            {
                return meetingPwd;
            }
            set
            {
                meetingPwd = value;
                RaisePropertyChanged("MeetingPwd");
            }
        }

        private string meetingUrl;
        public string MeetingUrl
        {
            get
            {
                return meetingUrl;
            }
            set
            {
                meetingUrl = value;
                RaisePropertyChanged("MeetingUrl");
            }
        }

        /// <summary>
        /// Starts with the default contact image; assigning null is ignored, so the last non-null
        /// image stays and no notification fires.
        /// </summary>
        private BitmapImage mRemoteHeaderImage = Res.GetBitmapImage("imgDefaultContactBig");
        public BitmapImage RemoteHeaderImage
        {
            get
            {
                return mRemoteHeaderImage;
            }
            set
            {
                if (value != null)
                {
                    mRemoteHeaderImage = value;
                    RaisePropertyChanged("RemoteHeaderImage");
                }
            }
        }

        protected string mUserNumber;
        /// <summary>
        /// Null or an unchanged number is ignored without notification. OpenMeetingMngWindow reads
        /// this field's Length directly, so the field must be non-null before that command runs.
        /// </summary>
        public string UserNumber
        {
            get
            {
                return mUserNumber;
            }
            set
            {
                if (value != null && !value.Equals(mUserNumber))
                {
                    mUserNumber = value;
                    RaisePropertyChanged("UserNumber");
                }
            }
        }

        private string mUserDisplayName = string.Empty;
        /// <summary>
        /// Starts empty rather than null; null and repeated values are ignored. The name is
        /// appended to the join notification text and copied to CallService when the meeting
        /// manager opens.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }
            set
            {
                if (value != null && value.Equals(mUserDisplayName)==false)
                {
                    mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

        private string toolBarTitleVar;
        public string ToolBarTitle
        {
            get
            {
                return toolBarTitleVar;
            }
            set
            {
                toolBarTitleVar = value;
                RaisePropertyChanged("ToolBarTitle");
            }
        }

        private string title;
        /// <summary>
        /// Before the comparison, the literal room label is replaced by the localized
        /// cloudConferenceTxt resource. A null value is dropped, and the notification fires only
        /// when the substituted text differs from the current title.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                value = value?.Replace("云会议室", Res.GetString("cloudConferenceTxt"));
                if (value != null && value.Equals(title) == false)
                {
                    title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Defaults to EDTNemo and notifies only on an actual change.
        /// </summary>
        private EDeviceType mDeviceType = EDeviceType.EDTNemo;
        public EDeviceType DeviceType
        {
            get
            {
                return mDeviceType;
            }
            set
            {
                if (value != mDeviceType)
                {
                    mDeviceType = value;
                    RaisePropertyChanged("DeviceType");
                }
            }
        }

        private bool isWindowEnabled = true;
        public bool IsWindowEnabled
        {
            get
            {
                return isWindowEnabled;
            }
            set
            {
                isWindowEnabled = value;
                RaisePropertyChanged("IsWindowEnabled");
            }
        }

        private Brush mShareWindowTipBg = Res.ToBrush("#2394dc");
        public Brush ShareWindowTipBg
        {
            get
            {
                return mShareWindowTipBg;
            }
            set
            {
                mShareWindowTipBg = value;
                RaisePropertyChanged("ShareWindowTipBg");
            }
        }

        FrameworkElement MiniElement;

        /// <summary>
        /// Holds the element shown in the mini window; it is set to the local camera element while
        /// an outgoing video call is dialing. Unlike its neighbors it raises no change
        /// notification, so bindings do not refresh on assignment.
        /// </summary>
        public FrameworkElement MiniWindowElement
        {
            get
            {
                return MiniElement;
            }
            set
            {
                MiniElement = value;
            }
        }

        private string activeSpeakername = "";
        public string MiniWindowActiveSpeakername
        {
            get
            {
                return activeSpeakername;
            }
            set
            {
                activeSpeakername = value;
                RaisePropertyChanged("MiniWindowActiveSpeakername");
            }
        }

        public string lastMuteState = string.Empty;

        public bool isReShareApp = false;

        /// <summary>
        /// Defaults to the DefaultErrorTip resource. This text is the toast shown when State
        /// becomes a failure state, so it must be set before that transition to be seen.
        /// </summary>
        private string mErrorString = Res.GetString("DefaultErrorTip");
        public string ErrorString
        {
            get
            {
                return mErrorString;
            }
            set
            {
                if (value != null && value.Equals(mErrorString) == false)
                {
                    mErrorString = value;
                    RaisePropertyChanged("ErrorString");
                }
            }
        }

        private UICallSessionMode mCallSessionMode;
        /// <summary>
        /// Refreshed from CallService on every State change, so a value assigned directly is
        /// overwritten at the next transition.
        /// </summary>
        public UICallSessionMode CallSessionMode
        {
            get
            {
                return mCallSessionMode;
            }
            set
            {
                mCallSessionMode = value;
                RaisePropertyChanged("CallSessionMode");
            }
        }

        private CallSessionState mState = CallSessionState.eCallInit;
        /// <summary>
        /// Acts as the central call-state switch. Nothing happens when the value is unchanged;
        /// otherwise it notifies, re-reads CallSessionMode and then runs the branches below in
        /// order. Every change ends with a call-history request.
        /// </summary>
        public CallSessionState State
        {
            get
            {
                return mState;
            }
            set
            {
                if (!mState.Equals(value))
                {
                    mState = value;
                    RaisePropertyChanged("State");
                    CallSessionMode = CallService.GetService().CallSessionMode;
                    // Reaching eCallConnected starts the 3-second timer that later pops the join
                    // notification.
                    if (State == CallSessionState.eCallConnected)
                    {
                        startNotifyTimer();
                    }

                    // Both failure states share one path. It shows the error toast, or for a
                    // rejected incoming call skips it and shortens the delay to 500 ms. It then
                    // starts a one-shot timer whose callback closes the windows.
                    if (mState == CallSessionState.eCallFailure || mState == CallSessionState.eCallLongInfoFailure)
                    {
                        int delayCloseWinTimerInterval = FAILURE_CLEAN_INTERVAL;
                        if (!IncomingCallReject)
                        {
                            view.ShowToast(ErrorString, FenmeVex.View.PopupWindows.Dialog.ToastLocation.Top);
                        }
                        else
                        {
                            IncomingCallReject = true;
                            delayCloseWinTimerInterval = 500;
                        }
                        // The timer is built once, with AutoReset false so each start yields a
                        // single Elapsed. Its interval is set only here, so a later failure on the
                        // same view-model reuses the first interval. For example, after a toast
                        // failure it stays FAILURE_CLEAN_INTERVAL even if the next failure is a
                        // rejected call.
                        if (mDelayCloseWinTimer == null)
                        {
                            mDelayCloseWinTimer = new System.Timers.Timer();
                            mDelayCloseWinTimer.AutoReset = false;
                            mDelayCloseWinTimer.Interval = delayCloseWinTimerInterval;
                            mDelayCloseWinTimer.Enabled = true;
                            mDelayCloseWinTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanCallBack);
                        }

                        mDelayCloseWinTimer.Start();
                    }

                    // The dialing branch applies only to CallSessionViewModel instances; other
                    // subclasses skip the preview and the popup.
                    if ((mState == CallSessionState.eCalling || mState == CallSessionState.eAudioCalling) && this is CallSessionViewModel)
                    {
                        if (mState == CallSessionState.eCalling)
                        {
                            // For a video call, the camera saved in the app settings is chosen as
                            // the primary capture device and started, so the local preview can
                            // show while dialing.
                            ChooseDevParamManaged param = new ChooseDevParamManaged();
                            param.devType = MediaDevTypeManaged.VIDEO_DEV;
                            param.symbolicLink = DatabaseService.GetService().AppSettingsInfo.videoInID;
                            param.vidCapOrdinal = VideoCaptureOrdinalManaged.PRIMARY_VIDEO;
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.ChooseMediaDev(param);
                            VellaLix.Service.NemoServiceFactory.getNemoService()?.StartCamera(VideoCaptureOrdinalManaged.PRIMARY_VIDEO);
                            //为了cameraOn的时候可以显示自己的摄像头
                            FrameworkElement temp = VellaLix.Service.NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.PRIMARY_VIDEO);
                            //先断开与原来的Parent链接
                            if (temp?.Parent != null && temp.Parent is System.Windows.Controls.Border)
                            {
                                (temp.Parent as System.Windows.Controls.Border).Child = null; //WPF Border的默认只有一个child
                            }
                            else
                            {
                                // Elements without a Border parent are reset only when they are
                                // VideoHWND; any other element is used as it is.
                                if (temp is VideoHWND)
                                {
                                    //恢复到原始parent状态
                                    (temp as VideoHWND)?.ResetParent();     
                                }
                            }
                            // The same camera element is handed to the mini window, labeled with
                            // the local account's display name, and placed in the outgoing-call
                            // border.
                            MiniWindowElement = temp;
                            MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
                            view.SetOutCallBorderChild(temp);
                        }
                        // The outgoing-call popup is shown for both audio and video dialing except
                        // in NemoLive mode; HandleCancelOutCall is passed as its cancel callback.
                        if (CallService.GetService().CallSessionMode != UICallSessionMode.NemoLive)
                        {
                            view.ShowOutCallPopupWindow(RemoteDisplayName, RemoteAvatarUrl, RemoteHeaderImage, HandleCancelOutCall);
                        }
                    }
                    // Connecting, or being asked for a password, closes the outgoing-call popup
                    // for CallSessionViewModel.
                    if ((mState == CallSessionState.eCallConnected || mState == CallSessionState.eCallRequirePassword) && this is CallSessionViewModel)
                    {
                        view.CloseOutCallPopupWindow();
                    }
                    // Runs on every state change, including the reset to eCallInit done by the
                    // failure callback.
                    VellaLix.Service.NemoServiceFactory.getNemoService()?.restGetCallHistory();
                }
            }
        }

        /// <summary>
        /// Closes the meeting manager window, the call window and the content-send window, in that
        /// order, inside App.RunOnUIThread, so it can be called from a non-UI thread such as a
        /// timer callback.
        /// </summary>
        protected void CloseWindwosWhenCallErrorClean()
        {
            App.RunOnUIThread(() =>
            {
                view.CloseMeetingManagerWindow();
                view.Close();
                CloseContentSendWindow();
            });
        }

        /// <summary>
        /// Elapsed of System.Timers.Timer is raised on a thread-pool thread, so the cleanup is
        /// marshaled to the UI thread. Resetting State to eCallInit re-enters the State setter,
        /// which matches none of its branches but still requests call history.
        /// </summary>
        private void OnTimedFailureCleanCallBack(object sender, ElapsedEventArgs e)
        {
            App.RunOnUIThread(() =>
            {
                State = CallSessionState.eCallInit;
                CloseWindwosWhenCallErrorClean();
                AppUIState.getIntance().onCallErrorClean();
                // The application exits only when all three hold: it was not started online,
                // CallService is set to quit after the call, and this is not a scheme-call
                // auto-login. Otherwise it stays running after cleanup.
                if (!AccountService.GetService().IsOnlineStartup && CallService.GetService().QuitWhenCallFinish && !AccountService.GetService().IsSchemeCallAutoLogin)
                {
                    Application.Current.Shutdown();
                }
            });
        }
        #endregion

        #region "command"
        /// <summary>
        /// Backing fields for commands; each public command property creates its RelayCommand on
        /// first read and returns the cached instance afterwards.
        /// </summary>
        private ICommand mMinWindowCommand;
        private ICommand mMaxWindowCommand;
        private ICommand mEnterFullScreenCommand;
        private ICommand mQuitFullScreenCommand;
        private ICommand mCloseWindowCommand;
        private ICommand mNormalWindowCommand;
        private ICommand mOpenMeetingMgrCommand;
        private ICommand mPrepareShareContentCommand;
        private ICommand mOpenMeetChatWinCmd;
        private ICommand mOpenBoardCmd;
        private ICommand mAnnotationStartCmd;
        private ICommand mStopRecordCommand;
        private ICommand mStartRecordCommand;
        private ICommand mPauseRecordCommand;
        private ICommand mResumeRecordCommand;
        private ICommand mOpenVolumeCommand;
        private ICommand mCloseVolumeCommand;
        private ICommand mCloseWaitRoomNotifyWinCmd;

        public ICommand BtnMainMinimize_Click
        {
            get
            {
                return mMinWindowCommand ?? (mMinWindowCommand = new RelayCommand(MinWindowExecute));
            }
        }

        /// <summary>
        /// CanMaxWindowExecute gates this command, so it is disabled while the window is already
        /// maximized.
        /// </summary>
        public ICommand BtnMainMaximize_Click
        {
            get
            {
                return mMaxWindowCommand ??
                    (mMaxWindowCommand = new RelayCommand(MaxWindowExecute, CanMaxWindowExecute));
            }
        }

        public ICommand EnterFullScreenCommand
        {
            get
            {
                return mEnterFullScreenCommand ??
                    (mEnterFullScreenCommand = new RelayCommand(EnterFullScreenExecute));
            }
        }

        public ICommand QuitFullScreenCommand
        {
            get
            {
                return mQuitFullScreenCommand ??
                    (mQuitFullScreenCommand = new RelayCommand(QuitFullScreenExecute));
            }
        }

        public ICommand BtnMainClose_Click
        {
            get
            {
                return mCloseWindowCommand ?? (mCloseWindowCommand = new RelayCommand(CloseWindowExecute));
            }
        }

        public ICommand BtnMainNormal_Click
        {
            get
            {
                return mNormalWindowCommand ?? (mNormalWindowCommand = new RelayCommand(NormalWindowExecute, CanNormalWindowExecute));
            }
        }

        public virtual void MinWindowExecute()
        {
            view.MinCallWindow();
        }

        /// <summary>
        /// Maximizing also resets the toolbar to the non-full-screen state, showing the
        /// enter-full-screen button again.
        /// </summary>
        public virtual void MaxWindowExecute()
        {
            view.MaxCallWindow();
            ChangeFullScreenBtnState(false);
        }

        /// <summary>
        /// Returns false when the view is not a WPF Window or is already maximized.
        /// </summary>
        public bool CanMaxWindowExecute()
        {
            Window win = view as Window;
            if (win != null)
            {
                if (win.WindowState == WindowState.Maximized)
                    return false;
                else return true;
            }
            return false;
        }

        /// <summary>
        /// The current WinState is read before going full screen and written into the NormalWindow
        /// entry afterwards. The order matters because any WinState change made while entering full
        /// screen runs the WinState setter, which overwrites that entry, and QuitFullScreenExecute
        /// restores from it.
        /// </summary>
        public virtual void EnterFullScreenExecute()
        {
            WindowState currState = WinState;
            ChangeFullScreenBtnState(true);
            view.FullScreenCallWindow();
            SetWindowPositionStatusDic(WindowMode.NormalWindow, currState);
        }

        /// <summary>
        /// Restores whichever state was saved on entry. For example, entering from Normal stores
        /// Normal, so quitting calls NormalCallWindow. With no NormalWindow entry, the current
        /// WinState is used instead.
        /// </summary>
        public virtual void QuitFullScreenExecute()
        {
            ChangeFullScreenBtnState(false);
            WindowState storedState = GetEnterFullScreenPreviousState();
            if (storedState == WindowState.Maximized)
            {
                view.MaxCallWindow();
            }
            if (storedState == WindowState.Normal)
            {
                view.NormalCallWindow();
            }
            if (storedState == WindowState.Minimized)
            {
                view.MinCallWindow();
            }
        }

        /// <summary>
        /// IsNeedShowEndMeetingWindow selects between the end-or-leave dialog and the plain exit
        /// dialog; both report their result to HandleExitLeaveMeeting.
        /// </summary>
        protected virtual void CloseWindowExecute()
        {
            if (IsNeedShowEndMeetingWindow())
            {
                view.ShowEndLeaveMeetingWindow(HandleExitLeaveMeeting);
            }
            else
            {
                view.ShowExitMeetingWindow(HandleExitLeaveMeeting);
            }
        }

        /// <summary>
        /// Shows exactly one of the enter and quit full-screen buttons: true shows the quit button
        /// and clears IsCancelQuitFullBtn, and false does the reverse.
        /// </summary>
        protected void ChangeFullScreenBtnState(bool showFullScreen)
        {
            CallToolBarModel.FullScreenBtnVisibility = showFullScreen ? Visibility.Collapsed : Visibility.Visible;
            CallToolBarModel.QuitFullScreenBtnVisibility = showFullScreen ? Visibility.Visible : Visibility.Collapsed;
            CallToolBarModel.IsCancelQuitFullBtn = !showFullScreen;
        }

        public virtual void NormalWindowExecute()
        {
            ChangeFullScreenBtnState(false);
            view.NormalCallWindow();
        }

        /// <summary>
        /// Disabled when the view is not a Window or is already in normal state.
        /// </summary>
        public bool CanNormalWindowExecute()
        {
            Window win = view as Window;
            if (win != null)
            {
                if (win.WindowState == WindowState.Normal)
                    return false;
                else return true;
            }
            return false;
        }

        /// <summary>
        /// Empty hook that receives the exit dialog result; nothing happens here unless a subclass
        /// overrides it.
        /// </summary>
        public virtual void HandleExitLeaveMeeting(EndCallWindowResult result)
        {
        }

        public ICommand OpenMeetingMgrCommand
        {
            get
            {
                return mOpenMeetingMgrCommand ?? (mOpenMeetingMgrCommand = new RelayCommand(OpenMeetingMngWindow));
            }
        }

        /// <summary>
        /// Publishes the room name and number to CallService before opening the manager window,
        /// which is told whether the session is NemoLive and whether the user owns the meeting.
        /// With an empty number nothing opens, but both "more" popups are still closed and the call
        /// is logged.
        /// </summary>
        private void OpenMeetingMngWindow()
        {
            if (mUserNumber.Length > 0)
            {
                CallService.GetService().MeetingRoomDisplayName = UserDisplayName;
                CallService.GetService().SetMeetingRoomNumber(mUserNumber);
                bool isNemoLive = CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive;
                view.OpenMeetingManagerWindow(isNemoLive, CallService.GetService().IsMeetingOwner);
            }
            CallToolBarModel.IsCallWinMorePopupOpen = false;
            CallToolBarModel.IsToolBarUcMorePopupOpen = false;
            Log.Info("openMeetingMgrExecute,para-mUserNumber:" + mUserNumber);
        }

        public ICommand PrepareShareContentCommand
        {
            get
            {
                return mPrepareShareContentCommand ?? (mPrepareShareContentCommand = new RelayCommand(PrepareShareContentExecute));
            }
        }

        /// <summary>
        /// Rebuilds the share-source list from scratch each time, then opens the share window. Any
        /// exception is logged and swallowed, so a failure can leave the list partly filled and no
        /// window shown.
        /// </summary>
        public void PrepareShareContentExecute()
        {
            try
            {
                Log.Info("PrepareShareContentExecute");
                CallToolBarModel.AppList.Clear();

                // Keeps the last non-minimized state: if the window is minimized now, the previous
                // LastWindowState is kept.
                LastWindowState = (this.WinState == WindowState.Minimized) ? LastWindowState : this.WinState;
                int j = 1;

                Dictionary<string, System.Drawing.Rectangle> monitorsRectDictionary = new Dictionary<string, System.Drawing.Rectangle>();
                System.Windows.Forms.Screen thisScreen = null;
                IntPtr windowHandle = view.GetWindowInteropHelper().Handle;
                // Screen.FromHandle picks the display holding the largest part of the call window;
                // the monitor with that device name is labeled as the working screen.
                thisScreen = System.Windows.Forms.Screen.FromHandle(windowHandle);

                MonitorInfoManaged[] monitorList = VellaLix.Service.NemoServiceFactory.getNemoService()?.getMonitorList();
                if (monitorList != null && monitorList.Length > 0)
                {
                    // Monitors use category 0. The working screen gets its own label and the
                    // others are numbered in list order. With three monitors and the call window
                    // on the second, the names are shareContent 1, working screen, shareContent 2.
                    foreach (MonitorInfoManaged monitor in monitorList)
                    {
                        AppInfoManagedWrapped appInfo = new AppInfoManagedWrapped();
                        if (thisScreen != null && monitor.monitorName.Equals(thisScreen.DeviceName))
                        {
                            appInfo.category = 0;
                            appInfo.AppName = mWorkingScreen;
                            appInfo.Thumbnail = monitor.thumbnail;
                            appInfo.monitorRect = monitor.monitorRect;
                        }
                        else
                        {
                            String monitorTitle = Res.GetString("shareContent") + " " + j.ToString();
                            j++;
                            appInfo.category = 0;
                            appInfo.AppName = monitorTitle;
                            appInfo.Thumbnail = monitor.thumbnail;
                            appInfo.monitorRect = monitor.monitorRect;
                        }

                        CallToolBarModel.AppList.Add(appInfo);
                    }
                }

                // Fixed sources follow the monitors: region capture as category 5, then the
                // whiteboard as category 1 only when both the account config and the main
                // view-model allow it, then other video as 2 and media file as 3.
                CallToolBarModel.AppList.Add(new AppInfoManagedWrapped
                {
                    category = 5,
                    AppName = Res.GetString("regionCapture"),
                    Thumbnail = Res.GetBitmapImage("regionCapture_thumbnail")
                });

                if (AccountService.GetService().ClientConfigs.enableWhiteboard && MainViewModel.GetInstance().ShowWhiteboard)
                {
                    CallToolBarModel.AppList.Add(new AppInfoManagedWrapped
                    {
                        category = 1,
                        AppName = Res.GetString("WHITE_BOARD"),
                        Thumbnail = Res.GetBitmapImage("imgWhiteIcon")
                    });
                }

                CallToolBarModel.AppList.Add(new AppInfoManagedWrapped
                {
                    category = 2,
                    AppName = Res.GetString("OTHER_SHARING_VIDEO"),
                    Thumbnail = Res.GetBitmapImage("imgOtherMediaFileIcon")
                });
                CallToolBarModel.AppList.Add(new AppInfoManagedWrapped
                {
                    category = 3,
                    AppName = Res.GetString("MEDIA_SHARING_FILE"),
                    Thumbnail = Res.GetBitmapImage("imgMediaFileIcon")
                });

                // DetermineApplist and UpdateConfMgrState run after the list is complete. The
                // window is then opened with flags for content-only mode and the AI layout
                // setting.
                DetermineApplist();
                UpdateConfMgrState();
                view.OpenShareContentWindow(this is ContentOnlyViewModel, FenmeVex.Service.AiService.GetService().IsCallLayoutAiOn);
            }
            catch (Exception ex)
            {
                Log.Error("PrepareShareContentExecute error", ex);
            }
        }
        #endregion

        #region "window state and sharecontent setup"
        public Window mSrcWin;
        public Window srcSmallWin;
        private WindowState mWindowState;

        /// <summary>
        /// Every assignment logs and records the state in the NormalWindow entry. If the window is
        /// restored to Normal or Maximized while WindowShowMode still says MiniWindow, the mini
        /// window is switched back to normal first and the mode is reset, so mode and state agree.
        /// </summary>
        public WindowState WinState { 
            get {
                return mWindowState;
            }
            set {
                mWindowState = value;
                RaisePropertyChanged("WinState");
                Log.Info("Window state changed:" + mWindowState.ToString());
                //如果窗口恢复为普通或最大化
                if (mWindowState == WindowState.Normal || mWindowState == WindowState.Maximized)
                {
                    //并且当前是小窗口模式，那么主窗口恢复成NormalWindow
                    if (WindowShowMode == WindowMode.MiniWindow)
                    {
                        Action_MiniWindow(WindowMode.NormalWindow);
                        Log.Warn("WindowShowMode is ERROR,Reset it");
                        WindowShowMode = WindowMode.NormalWindow;
                        // 小窗口按钮翻转
                        checkEvent?.Invoke();
                    }
                }
                SetWindowPositionStatusDic(WindowMode.NormalWindow, mWindowState);
            }
        }

        /// <summary>
        /// Does nothing when the mode has no entry; otherwise only the stored WinState is replaced,
        /// keeping Left and Top.
        /// </summary>
        protected void SetWindowPositionStatusDic(WindowMode mode, WindowState state)
        {
            WindowPositionStatus tempState;
            if (WindowPositionStatusDict.TryGetValue(mode, out tempState))
            {
                tempState.WinState = state;
                WindowPositionStatusDict[mode] = tempState;
            }
        }

        /// <summary>
        /// Falls back to the live WinState when no NormalWindow entry exists.
        /// </summary>
        public WindowState GetEnterFullScreenPreviousState()
        {
            WindowState tempState = WinState;
            WindowPositionStatus normalState;
            if (WindowPositionStatusDict.TryGetValue(WindowMode.NormalWindow, out normalState))
            {
                tempState = normalState.WinState;
            }
            return tempState;
        }

        private AppInfoManagedWrapped shareAppSelectedItem;
        /// <summary>
        /// A null selection is stored locally, but ContentService keeps its previous item. Non-null
        /// selections are copied field by field into a new AppInfoManagedWrapped, so the service
        /// holds its own object rather than the list entry.
        /// </summary>
        public AppInfoManagedWrapped ShareAppSelectedItem { 
            get {
                return shareAppSelectedItem;
            }
            set {
                shareAppSelectedItem = value;
                if (value == null) {
                    return;
                }
                ContentService.GetService().ShareAppSelectedItem = new AppInfoManagedWrapped { AppName = shareAppSelectedItem.AppName, category = shareAppSelectedItem.category, categeryDescription = shareAppSelectedItem.categeryDescription, HAppMainWnd = shareAppSelectedItem.HAppMainWnd, monitorRect = shareAppSelectedItem.monitorRect, Thumbnail = shareAppSelectedItem.Thumbnail, ProcessId = shareAppSelectedItem.ProcessId };
            }
        }

        private List<AppInfoManagedWrapped> windows;
        #endregion

        #region " notify popwindow "
        DispatcherTimer notifyTimer = new DispatcherTimer();
        /// <summary>
        /// Sets a 3-second interval and starts the timer; each tick stops the timer first, so the
        /// notification appears once per start.
        /// </summary>
        public void startNotifyTimer()
        {
            notifyTimer.Interval = TimeSpan.FromSeconds(3);
            notifyTimer.Tick += (s, e) =>
            {
                notifyTimer.Stop();
                PopupNotify notify = new PopupNotify();

                string FirstToastStr = Application.Current.FindResource("firstJoinMeeting1")?.ToString();
                string SecondToastStr = Application.Current.FindResource("firstJoinMeeting2")?.ToString();

                // In minimized or mini-window mode the popup gets no owner window; otherwise it is
                // anchored to mSrcWin.
                if (WinState == WindowState.Minimized || BaseCallViewModel<T>.WindowShowMode == WindowMode.MiniWindow)
                {
                    //最小化后的气泡通知就展示在任务栏图标处.
                    notify.SetParameter(FirstToastStr + UserDisplayName, null);
                }
                else
                {
                    notify.SetParameter(FirstToastStr + UserDisplayName, mSrcWin);
                }

            };
            notifyTimer.Start();
        }

        public void SetWindowEnableStatus(bool isEnable)
        {
            IsWindowEnabled = isEnable;
        }

        #endregion

        #region fields
        private ContentSendViewModel contentSendVm;
        private AnnotationViewModel annotationVm;
        private Window CallingPopWin;
        private CallUrlInfoResponse urlInfo;

        public StateCheckEvent UpdateConf;

        private string mVoteTimerData;
        private ConfMgmtAnswerPublish publishAnswer;
        private ConfMgmtVoteSignature mStartSignature;
        private ConfMgmtVoteSignature mStopSignature;
        private long mVoteEndTime;

        /// <summary>
        /// Created on the first failure transition in the State setter and reused for later
        /// failures.
        /// </summary>
        private System.Timers.Timer mDelayCloseWinTimer = null;

        protected bool mLimitSharing = false;
        public bool mIsSharing = false;

        private DispatcherTimer mIncallTimer;

        protected bool IsOtherOperateRecord { get; set; } = false;              // 判断别人是否开始录制
        protected bool IsOtherStartRecord { get; set; } = false;
        protected bool IsRecording { get; set; } = false;                       // 判断是否正在录制
        protected bool HasRecoringAuthority = false;

        protected string RecordingUrl { get; set; } = string.Empty;
        private DispatcherTimer mRecordTimer;                                   // 会议记录计时器
        private DispatcherTimer mRecordIconTimer;                               // 会议录制符刷新计时器
        protected List<IDisposable> disposeList = new List<IDisposable>();

        public int  currentShareCategory = -1;//Category of source,0 的情况可能是xy的窗口或者显示器

        public Brush Brush_transparent = Res.ToBrush("#00ffffff");
        public Brush Brush_capture = Res.ToBrush("#53a9df");
        public Brush Brush_pause = Res.ToBrush("#eca330");
        public Brush Brush_resume = Res.ToBrush("#2394dc");

        public WinXYSDK.ConfMgmtInfoManaged mConfInfo = null;
        /// <summary>
        /// Label for the monitor that hosts the call window in the share list, read once from
        /// resources when the view-model is created.
        /// </summary>
        private String mWorkingScreen = Res.GetString("workingScreen");

        private Queue<Action> cacheFun = new Queue<Action>();
        #endregion

        object objLock = new object(); 

        bool isPauseShare = false;
        IntPtr handle = IntPtr.Zero;

        Dictionary<WindowMode, WindowPositionStatus> mWindowPositionStatusDict = new Dictionary<WindowMode, WindowPositionStatus>();

        // 布局变更相关变量
        protected FenmeVex.View.Utils.CustomLayoutMgr mCustomLayoutMgr = new FenmeVex.View.Utils.CustomLayoutMgr();

        private int currentpage = 1;

        // 共享白板提示
        private bool isStopWhiteboardHintShowing = false;

        bool alreadyShow = false;

        public bool IsOnholdState { get; set; } = false;

        public bool IsDontShowWaitRoomPopWinAgain { get; set; } = false;

        readonly string InteractStateBarTagName = "confInteract";

        System.Windows.Threading.DispatcherTimer mVideoLableUpdateTimer = null;

        protected bool mVideoMuteStateBak = false;

        DTMFWindow boardWin = null;   //摄像头遥控界面

    }
}
