/*
 * Serves as the main window's view model. On construction it subscribes to call, account and media
 * service streams, moves most of their events onto the UI dispatcher, and decides which window
 * handles each call step: call session, content-only, incoming call or meeting manager. Outgoing
 * dials end in onCallUrlInfo, which turns resolved number info into a MakeCall, a meeting-manager
 * window or a password prompt. Incoming calls go through OnReceiveIncomingCall, an address lookup
 * and OnIncomingCallUrlInfo before an incoming-call window opens. Shared state lives mostly in the
 * CallService and AccountService singletons (IncomingCallSession, DialType, ActiveCallSession,
 * DialNumber), so the order in which these handlers set and read it matters. The remaining members
 * are bindable properties for branding, profile, call history, schedule, QR code and network or
 * upgrade banners, and all subscriptions are disposed when the view closes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using WinXYSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Built around the main view passed to the base class; the inherited view reference is what
    /// every handler here uses to hide the main window and open, close or feed child windows.
    /// </summary>
    public class MainViewModel : XyBaseWindowViewModel<IMainView>
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("MainViewModel");

        public bool MediaListIsExpand { get; set; } = true;

        public SettingGeneralModel SettingGeneralModel { get; set; } = new SettingGeneralModel();

        /// <summary>
        /// Holds every subscription made in RegisterEvents so UnRegisterEvents can dispose them
        /// when the view closes; a new subscription added without going into this list would
        /// outlive the window.
        /// </summary>
        private List<IDisposable> dispList = new List<IDisposable>();

        /// <summary>
        /// Guards against opening the call UI twice for one outgoing attempt. The first OFFERING or
        /// INITIATED update sets it; ESTABLISHED, FAILED or a handled call exception clear it
        /// again.
        /// </summary>
        private bool isHandledOffering = false;

        /// <summary>
        /// Cancels pending one-second retries of incoming calls: each retry chain ends with
        /// TakeUntil on this subject, and OnReceiveIncomingCall emits on it when it actually
        /// processes a call.
        /// </summary>
        private readonly ISubject<bool> mIncomingCallTimer = new Subject<bool>();

        private WindowState mWinState;
        
        /// <summary>
        /// When false, changes to AccountStatus are still stored and notified, but
        /// AccountStatusChangedEvent is not fired.
        /// </summary>
        public bool IsMainWindowCheck = true;

        /// <summary>
        /// The Closed handler is attached first so the subscriptions made below always have a
        /// release path. Branding is loaded before the service events are registered.
        /// </summary>
        public MainViewModel(IMainView mainView) : base(mainView)
        {
            view.Closed += (s, e) =>
            {
                UnRegisterEvents();
            };
            GetBusunessName();
            RegisterEvents();

            // enterpriseAdmin is true only when the address info is in the default partition and
            // the login response marks the user as an enterprise admin; both services must already
            // be populated at construction time.
            enterpriseAdmin = DatabaseService.GetService().AddressInfo.isInDefaultPartition && AccountService.GetService().LoginResponse.enterpriseAdmin;
        }

        /// <summary>
        /// Subscribes to each service stream and stores the returned disposable. Most streams are
        /// observed on the dispatcher so the handlers can touch windows and bound properties
        /// directly.
        /// </summary>
        private void RegisterEvents()
        {
            dispList.Add(CallService.GetService().CallStateUpdateEventObs.ObserveOnDispatcher().XySubscribe(OnCallStateUpdateEvent));

            // DispatcherScheduler.Current is read at subscribe time, so incoming-call events run
            // on the dispatcher of the thread that builds this view model.
            dispList.Add(CallService.GetService().IncomingCallEventObs.ObserveOn(System.Reactive.Concurrency.DispatcherScheduler.Current).XySubscribe(OnReceiveIncomingCall));

            dispList.Add(CallService.GetService().SubscribeUpdateCallHistoryEvent(onUpdateCallhistory));

            dispList.Add(CallService.GetService().CallExceptionEventObs.ObserveOnDispatcher().XySubscribe(OnCallException));

            dispList.Add(CallService.GetService().WhiteboardStateChangedEventObs.ObserveOnDispatcher().XySubscribe(onWhiteboardStateChanged));

            // Only caches the latest conference-management state in ConfMgmtInfo; no window is
            // opened or updated here.
            dispList.Add(CallService.GetService().ConfMgmtStateChangedEventObs.ObserveOnDispatcher().XySubscribe(managed =>
            {
                ConfMgmtInfo = managed;
            }));
            
            dispList.Add(CallService.GetService().MediaFileEventObs.ObserveOnDispatcher().XySubscribe(OnMediaFileEvent));
            
            dispList.Add(CallService.GetService().InviteCallNotifyEventObs.ObserveOnDispatcher().XySubscribe(OnInviteCallNotify));
            
            dispList.Add(AccountService.GetService().PwdExpiredEventObs.ObserveOnDispatcher().XySubscribe(OnPwdExpired));

            dispList.Add(MediaService.GetService().SubscribeAudioInDevChanged(onAudioInDevChanged));
            dispList.Add(MediaService.GetService().SubscribeAudioOutDevChanged(onAudioOutDevChanged));
        }

        /// <summary>
        /// Disposes each stored subscription and skips null entries; the list itself is not
        /// cleared.
        /// </summary>
        private void UnRegisterEvents()
        {
            dispList.ForEach(disp => disp?.Dispose());
        }

        /// <summary>
        /// Opens a new, non-modal countdown window for each password-expired event.
        /// </summary>
        private void OnPwdExpired(EventArgs args)
        {
            PasswordExpiredCountDownWindow passwordWindow = new PasswordExpiredCountDownWindow();
            passwordWindow.Show();
        }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged, so the bound
        /// window always re-applies the state.
        /// </summary>
        public WindowState WinState
        {
            get
            {
                return mWinState;
            }
            set
            {
                mWinState = value;
                RaisePropertyChanged("WinState");
            }
        }
        
        /// <summary>
        /// Handles an invitation only when no call-session or content-only window is open and the
        /// login is not anonymous; otherwise the event is dropped. It then marks the main window as
        /// shown, restores it from minimized, brings it to the foreground by its window handle, and
        /// passes the resolved URL info to onCallUrlInfo with the current DialType, as if the user
        /// had dialled.
        /// </summary>
        private void OnInviteCallNotify(InviteCallNotifyEventArgs args)
        {
            CallSessionWindow callSessionWindow = WindowHelper.GetCallSessionWindow();
            ContentOnlyWindow contentOnlyWindow = WindowHelper.GetContentOnlyWindow();
            // A window counts as open when it exists and has not been closed.
            if (!(callSessionWindow == null || callSessionWindow.IsClosed))//会话 Call 窗口打开
                return;
            if (!(contentOnlyWindow == null || contentOnlyWindow.IsClosed))
                return;
            if (AccountService.GetService().AnonymousLogin)
            {
                log.Info("anonymous login can not show main window");
                return;
            }
            AppService.GetService().ClientWindowStatus = ClientWindowState.MainwindowShow;
            // Only Minimized is changed to Normal; a Maximized or Normal window keeps its state.
            WinState = WinState == WindowState.Minimized ? WindowState.Normal : WinState;
            this.view.Show();
            // The handle comes from the view's presentation source; if the view is not a Window or
            // has no source yet, IntPtr.Zero is passed instead.
            IntPtr handlerOwner = ((HwndSource)PresentationSource.FromVisual(this.view as Window))?.Handle ?? IntPtr.Zero;
            AppUtils.SetWindowToForeground(handlerOwner);
            this.onCallUrlInfo(args.UrlInfo, CallService.GetService().DialType, args.Result);
        }
        
        /// <summary>
        /// Forwards media-file events only to an existing MediaFileShareWindow; when none is open
        /// the event is dropped.
        /// </summary>
        private void OnMediaFileEvent(MediaFileEventArgMananged info)
        {
            MediaFileShareWindow  mediaFileWindow = WindowHelper.FindWindow<MediaFileShareWindow>();
            mediaFileWindow?.onMediaFileEvent(info);
        }

        /// <summary>
        /// Returns early while a call-session window exists or the login is anonymous, leaving
        /// isHandledOffering and the ringtone untouched in those cases.
        /// </summary>
        private void OnCallException(CallExceptionEventArgs args)
        {
            if (WindowHelper.GetCallSessionWindow() != null)
            {
                return;
            }
            if (AccountService.GetService().AnonymousLogin)
            {
                return;
            }
            // The exception code doubles as a resource key; a code with no matching resource falls
            // back to the DefaultErrorTip text.
            string hint = Res.GetString(args.ExceptionInfo.exception);
            if (hint == null)
            {
                // 预先设置好的资源没有匹配上，采用默认的情况
                log.Error("reset Resource: " + args.ExceptionInfo.exception + " Not Found, Use Default");
                hint = Res.GetString("DefaultErrorTip");
            }
            view.ShowToast(hint, View.PopupWindows.Dialog.ToastLocation.Center);
            // Clearing the guard lets the next OFFERING or INITIATED update open the call UI
            // again, and the ring started for an incoming call is stopped.
            this.isHandledOffering = false;
            CallService.GetService().StopPlayRing();
        }

        /// <summary>
        /// Only two groups of states matter here. The first OFFERING or INITIATED update opens the
        /// call UI, and repeats are ignored until ESTABLISHED or FAILED resets the guard. Example:
        /// INITIATED then OFFERING for one call gives a single OnCallStateOfferingEvent; after
        /// FAILED, the next INITIATED opens the UI again.
        /// </summary>
        private void OnCallStateUpdateEvent(CallStateEventArgs args)
        {
            if (args?.CallInfo == null)
            {
                return;
            }

            if (args.CallInfo.callState == CallStateManaged.OFFERING || args.CallInfo.callState == CallStateManaged.INITIATED)
            {
                if (this.isHandledOffering == true)
                {
                    return;
                }
                this.isHandledOffering = true;
                OnCallStateOfferingEvent(args);
            }

            if (args.CallInfo.callState == CallStateManaged.ESTABLISHED || args.CallInfo.callState == CallStateManaged.FAILED)
            {
                this.isHandledOffering = false;
            }
        }

        /// <summary>
        /// Hides the main and login windows and closes the meeting manager first, so only the call
        /// window stays visible. ContentOnly calls apply the camera and mic mute config and use the
        /// content-only window; every other source uses the call-session window. Either window is
        /// opened only when missing or closed, and then it receives the offering state.
        /// </summary>
        private void OnCallStateOfferingEvent(CallStateEventArgs args)
        {
            view?.Hide();
            (AppUIState.getIntance().LoginWindow as Window)?.Hide();
            view.CloseMeetingMgrWindow();

            if (args.CallSource == ParticipateMeetingEnum.ContentOnly)
            {
                CallService.GetService().CameraMicMuteConfig();
                ContentOnlyWindow contentOnlyWindow = WindowHelper.GetContentOnlyWindow();
                if (contentOnlyWindow == null || contentOnlyWindow.IsClosed)
                {
                    view.OpenContentOnlyWindow();
                }
                view.ContOnlyWinCallStateOffering(args);
            }
            else
            {
                CallSessionWindow callSessionWindow = WindowHelper.GetCallSessionWindow();
                if (callSessionWindow == null || callSessionWindow.IsClosed)
                {
                    view.OpenCallSessionWindow();
                }
                view.CallSessionWinCallStateOffering(args);
            }
        }

        /// <summary>
        /// Decides the fate of an incoming call in a fixed order: defer while the previous call is
        /// still on screen, reject when in hosting do-not-disturb, reject during an active call,
        /// auto-answer, reject when an incoming-call window is already up, and otherwise store the
        /// session and look up the caller's address.
        /// </summary>
        private void OnReceiveIncomingCall(IncomingCallEventArgs args)
        {
            CallSessionWindow callSessionWindow = view.GetCallSessionWindow();
            if (callSessionWindow?.IsLoaded == true &&
                (CallService.GetService().CurrentCallState == CallStateManaged.ESTABLISHED ||
                 CallService.GetService().CurrentCallState == CallStateManaged.FAILED))
            {
                // While a loaded call-session window shows an ESTABLISHED or FAILED call, the same
                // arguments are retried after one second on the dispatcher instead of being
                // handled now. Each retry re-enters this method, so it keeps looping once a second
                // until the state changes, unless the next emission of mIncomingCallTimer cancels
                // it.
                Observable.Return(args).Delay(TimeSpan.FromSeconds(1)).TakeUntil(mIncomingCallTimer)
                    .SubscribeOn(TaskPoolScheduler.Default).ObserveOn(DispatcherScheduler.Current)
                    .Subscribe(OnReceiveIncomingCall);
                return;
            }
            // Emitting here cancels every pending one-second retry, so only the call being
            // processed now goes on.
            mIncomingCallTimer.OnNext(false);
            // With the meeting manager window open and the hosting do-not-disturb config on, the
            // call is rejected.
            if (WindowHelper.FindWindow<MeetingManagerWindow>() != null && AccountService.GetService().ClientConfigs.enableNotDisturbInHosting)
            {
                log.Info("In Hosting Meeting,Do not Disturb Incall, pc client reject call ");
                CallService.GetService().RejectIncomingCall(args.CallSession);
                return;
            }

            // During an active call the new one is rejected when the current dial type is
            // AudioVideo or the in-call do-not-disturb config is on. Example: during a ContentOnly
            // call with that config off, the new call continues.
            if (CallService.GetService().ActiveCallSession != null && (CallService.GetService().DialType == UIDialType.AudioVideo || AccountService.GetService().ClientConfigs.enableNotDisturbIncall))
            {
                log.Info("onCallInvitation, Do not Disturb Incall, pc client reject call");
                CallService.GetService().RejectIncomingCall(args.CallSession);
                return;
            }

            // Auto-answer, by config or by the call's forceAutoAnswer flag, accepts the call at
            // once and skips the ring and the incoming-call window.
            if (AccountService.GetService().ClientConfigs.enableAutoAnswer || args.CallSession.mCallInfoManaged.forceAutoAnswer)
            {
                CallService.GetService().AcceptIncomingCall(args.CallSession, false);
                return;
            }

            // Only one incoming-call window is allowed at a time, so a second caller is rejected.
            if (view.CheckIncomingCallWinExist())
            {
                log.Info("onCallInvitation, have an unhandled call, pc client reject call");
                CallService.GetService().RejectIncomingCall(args.CallSession);
                return;
            }

            // From here the call is pending. Dial state is reset for audio/video, the session mode
            // is kept only when another call is active (otherwise Normal), and the session is
            // stored for OnIncomingCallUrlInfo and DropIncomingCallExecute to pick up.
            CallService.GetService().DialType = UIDialType.AudioVideo;
            CallService.GetService().IsScheduledMeetingControl = false;
            CallService.GetService().CallSessionMode = CallService.GetService().ActiveCallSession != null ? CallService.GetService().CallSessionMode
                : UICallSessionMode.Normal;
            CallService.GetService().IncomingCallSession = args.CallSession;

            // The display number parsed from the call's common string becomes DialNumber.
            string displayNumber = CallService.GetService().ParseDisplayNumberFromCommonstr(args.CallSession.mCallInfoManaged.commonStr);
            CallService.GetService().DialNumber = displayNumber;
            IObservable<RxHttpResult<CallUrlInfoResponse>> resultOb;
            // H323 callers skip the REST lookup: a success result with null Data is built so that
            // OnIncomingCallUrlInfo fills in the info from the call itself.
            if (args.CallSession.mCallInfoManaged.remoteDeviceType == "H323")
            {
                RxHttpResult<CallUrlInfoResponse> result = new RxHttpResult<CallUrlInfoResponse>
                {
                    Code = RestAPIResults.RestAPISuccess,
                    Data = null,
                };
                resultOb = Observable.Return(result);
            }
            else
            {
                // Other callers are looked up by the currently stored IncomingCallUrl.
                resultOb = CallService.GetService().GetIncomingUrlInfo(CallService.GetService().IncomingCallUrl);
            }
            // The lookup runs on the task pool and its result is handled on the dispatcher.
            resultOb.SubscribeOnTaskPool().ObserveOnDispatcher().XySubscribe(OnIncomingCallUrlInfo);
        }

        /// <summary>
        /// Completes an incoming call after the address lookup. It fills in missing info from the
        /// call session, attaches the caller number, stores the info on the session, stops any
        /// audio test, chooses where to show the call based on which windows are visible, and
        /// starts the ringtone.
        /// </summary>
        private void OnIncomingCallUrlInfo(RxHttpResult<CallUrlInfoResponse> result)
        {
            CallSession callSession = CallService.GetService().IncomingCallSession;

            // When the lookup failed or returned no data, missing Data is rebuilt from the
            // session's remote URI, name and device type, and Code is forced to success so the
            // view treats it as resolved. When the lookup failed but did return data, that data is
            // kept along with its error code.
            if ((!result.IsNoError()||result.Data==null)&& callSession != null)//未获取到地址去用户名、号码、号码类型，直接给上层赋值
            {
                if (result.Data == null)
                {
                    result.Data = new CallUrlInfoResponse()
                    {
                        callUrl = (callSession.mCallInfoManaged.remoteURI),
                        displayName = (callSession.mCallInfoManaged.remoteName),
                        numberType = (callSession.mCallInfoManaged.remoteDeviceType),
                    };
                    result.Code = RestAPIResults.RestAPISuccess;//可用来判断是否获取到地址信息
                }
            }
            if (result.Data != null && callSession != null)
            {
                // The number always comes from the call's append field and overrides any number
                // from the lookup; callNumber mirrors it.
                result.Data.number = CallService.GetService().ParseAppendCallerNumber(callSession.mCallInfoManaged.append);
                result.Data.callNumber = result.Data.number;
            }
            
            if (callSession != null)
            {
                // Data cannot be null here, because it was rebuilt above whenever the session
                // exists and Data was missing. The session keeps the final info and
                // IncomingCallUrl takes its callUrl.
                callSession.mIncomingCallUrlInfo = result.Data;
                CallService.GetService().IncomingCallUrl = result.Data.callUrl;
            }
            //当前正在对声音参数测试时收到入会请求，直接停止声音参数测试
            AudioService.GetService().IsAudioTesting = false;

            CallSession activeCall = CallService.GetService().ActiveCallSession;
            MeetingManagerWindow meetingManagerWindow = WindowHelper.GetMeetingManagerWindow();

            // When the main window is shown and neither a content-only nor a meeting-manager
            // window exists, the main window hides, the call-session window opens, and the info
            // and code are passed to it.
            if (AppService.GetService().ClientWindowStatus== ClientWindowState.MainwindowShow 
                && WindowHelper.GetContentOnlyWindow()==null && meetingManagerWindow==null)
            {
                view.Hide();
                view.OpenCallSessionWindow();
                view.TransferIncomingCallurlInfo2Callsessionwin(result.Data, result.Code);
            }
            else if (!(AppService.GetService().ClientWindowStatus != ClientWindowState.MainwindowHide && activeCall == null)||meetingManagerWindow!=null)
            {
                view.Hide();
                this.OnIncomingCallUrlInfo(result.Data, result.Code);
            }
            // The ringtone starts on every path through this method; within this class,
            // OnCallException is the only place that stops it.
            CallService.GetService().StartPlayRing();
        }

        /// <summary>
        /// Pulls branding and menu visibility from AppUIManager into the bound properties, applies
        /// overrides keyed by VersionUtil.CustomerizedKey, and returns the business name.
        /// BusinessName and ImgBusinessLogoSmall ignore empty and null values, so the
        /// field-initializer defaults stay when the manager supplies none.
        /// </summary>
        public string GetBusunessName()
        {
            BusinessName = AppUIManager.GetManager().BusinessName;
            ImgBusinessLogoSmall = AppUIManager.GetManager().MainSmallLogo;
            ServiceInfoVisible = AppUIManager.GetManager().FeedbackServiceInfoVisible;
            ShowServerAddress = AppUIManager.GetManager().LoginMenuSetServerVisible;
            SetProxyVisible = AppUIManager.GetManager().LoginMenuSetProxyVisible;
            UpdateSettingModel();

            ShowScheduleMeeting = AppUIManager.GetManager().IsShowScheduleMeeting;
            ShowLive = AppUIManager.GetManager().IsShowLive;
            StartMeetingShareVisible = AppUIManager.GetInviteMeetingShareVisible();
            StartMeetingShareWxVisible = AppUIManager.GetWxShareVisible();
            // For every key but one, the feedback-number hint is set and the modify-password entry
            // is shown unless the login used third-party auth; three further keys each override
            // one more item. The excepted key leaves all of these as they were.
            if (!VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                CustomService.GetService().CustomNemoNumberHint = Res.GetString("CUSTOM_HINT_FEEDBACK_NUMBER");
                if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    CustomService.GetService().CustomNemoNumberHint = Res.GetString("deviceNumber");
                }
                else if (VersionUtil.CustomerizedKey.Equals("synoto"))
                {
                    CustomService.GetService().QRCodeVisible = Visibility.Collapsed;
                }
                else if (VersionUtil.CustomerizedKey.Equals("ouc"))
                {
                    Show400number = Visibility.Collapsed;
                }
                ShowModifyPasswords= (AccountService.GetService().IsThirdAuth)? Visibility.Collapsed : Visibility.Visible;
            }
            return BusinessName;
        }

        /// <summary>
        /// Copies the three email-related visibility flags into the shared settings model;
        /// GetBusunessName calls it, and it is public so the flags can be refreshed later.
        /// </summary>
        public void UpdateSettingModel()
        {
            SettingGeneralModel.EmailInfoVisible = AppUIManager.GetManager().EmailInfoVisible;
            SettingGeneralModel.EmailOperateVisible = AppUIManager.GetManager().EmailOperateVisible;
            SettingGeneralModel.EmailVerifyVisible = AppUIManager.GetManager().EmailVerifyVisible;
        }

        /// <summary>
        /// Finds this view model through the main window's DataContext. It returns null when there
        /// is no main window, and the cast throws InvalidCastException if the DataContext holds
        /// another type.
        /// </summary>
        public static MainViewModel GetInstance()
        {
            return (MainViewModel)(WindowHelper.GetMainWindow())?.DataContext;
        }

        private Visibility startMeetingShareVisible = Visibility.Visible;
        public Visibility StartMeetingShareVisible
        {
            get => startMeetingShareVisible;
            set
            {
                startMeetingShareVisible = value;
                RaisePropertyChanged("StartMeetingShareVisible");
            }
        }

        private Visibility startMeetingShareWxVisible = Visibility.Visible;
        public Visibility StartMeetingShareWxVisible
        {
            get => startMeetingShareWxVisible;
            set
            {
                startMeetingShareWxVisible = value;
                RaisePropertyChanged("StartMeetingShareWxVisible");
            }
        }

        private string mUserDisplayName = string.Empty;
        private string mUserNumber = string.Empty;
        private string customizedEnterpriseLogo4Desktop = string.Empty;
        private string customizedEnterpriseLongLogoUrl = string.Empty;
        /// <summary>
        /// These initializers read application resources when the object is built; FindResource
        /// throws if the key is missing, unlike the TryFindResource calls used elsewhere in this
        /// class.
        /// </summary>
        private string mBusinessName = (string)Application.Current.FindResource("UserWindowTitle");
        private BitmapImage mRoundImage = View.Utils.Res.GetBitmapImage("imgDefaultCloudBig");
        private BitmapImage mBusinessLogoSmall = View.Utils.Res.GetBitmapImage("imgTitleLogo");

        /// <summary>
        /// Null is ignored, so a decode that yields null keeps the previous portrait on screen.
        /// </summary>
        public BitmapImage RoundImage
        {
            get
            {
                return mRoundImage;
            }
            set
            {
                if (value != null)
                {
                    mRoundImage = value;
                    RaisePropertyChanged("RoundImage");
                }
            }
        }

        /// <summary>
        /// Null is ignored, keeping the built-in title logo or the last good logo.
        /// </summary>
        public BitmapImage ImgBusinessLogoSmall
        {
            get
            {
                return mBusinessLogoSmall;
            }
            set
            {
                if (value != null)
                {
                    mBusinessLogoSmall = value;
                    RaisePropertyChanged("ImgBusinessLogoSmall");
                }
            }
        }

        /// <summary>
        /// Null or empty names are ignored, keeping the UserWindowTitle resource default.
        /// </summary>
        public string BusinessName
        {
            get
            {
                return mBusinessName;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    mBusinessName = value;
                    RaisePropertyChanged("BusinessName");
                }
            }
        }

        /// <summary>
        /// Null and unchanged values are ignored, which avoids redundant change notifications.
        /// </summary>
        public string UserDisplayName
        {
            get
            {
                return mUserDisplayName;
            }
            set
            {
                if (value != null && !value.Equals(mUserDisplayName))
                {
                    mUserDisplayName = value;
                    RaisePropertyChanged("UserDisplayName");
                }
            }
        }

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

        /// <summary>
        /// A new non-null URL is fetched through AvatarService. An empty local path falls back to
        /// the built-in title logo, otherwise the file is decoded, and the result replaces the
        /// small logo. Setting the same URL again does nothing, and download errors are only
        /// logged.
        /// </summary>
        public string CustomizedEnterpriseLogoUrl
        {
            get
            {
                return customizedEnterpriseLogo4Desktop;
            }
            set
            {
                if (value != null&& customizedEnterpriseLogo4Desktop != value)
                {
                    customizedEnterpriseLogo4Desktop = value;
                    AvatarService.GetService().GetImageObservable(value)
                        .ObserveOn(DispatcherScheduler.Current).SubscribeOn(TaskPoolScheduler.Default)
                        .Select(path=>string.IsNullOrEmpty(path) ? Res.GetBitmapImage("imgTitleLogo") : decodeImage(path))
                        .XySubscribe((setLogo),(exception) => log.Error("get logo error", exception));
                }
            }
        }

        /// <summary>
        /// Unlike the short logo, every non-null set fetches again, even when the URL is repeated.
        /// The result goes to AppUIManager.LoginLogo, with imgLoginLogo as the fallback for an
        /// empty path, and it is observed on the dispatcher of the thread that sets the property.
        /// </summary>
        public string CustomizedEnterpriseLongLogoUrl
        {
            get
            {
                return customizedEnterpriseLongLogoUrl;
            }
            set
            {
                if (value != null)
                {
                    customizedEnterpriseLongLogoUrl = value;
                    AvatarService.GetService().GetImageObservable(value)
                        .SubscribeOn(TaskPoolScheduler.Default).ObserveOn(System.Windows.Threading.Dispatcher.CurrentDispatcher)
                        .Select(filePath=>string.IsNullOrEmpty(filePath) ? Res.GetBitmapImage("imgLoginLogo") : decodeImage(filePath))
                        .XySubscribe((SetLongLogo), (exception) => log.Error("download long logo error:", exception));
                }
            }
        }

        /// <summary>
        /// Static because it writes only to AppUIManager; an exception from the assignment is
        /// logged as a warning and not rethrown.
        /// </summary>
        private static void SetLongLogo(BitmapImage image)
        {
            try
            {
                   AppUIManager.GetManager().LoginLogo = image;
            }
            catch (Exception ex)
            {
                log.Warn("bad portrait image " + ex.ToString());
            }
        }

        /// <summary>
        /// Download callback that may arrive off the UI thread; Invoke blocks the caller until the
        /// logo has been decoded and applied on the dispatcher.
        /// </summary>
        private void onCustomizedLogoDownloadCompleted(string arg1, string localFileName)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                BitmapImage image = decodeImage(localFileName); 
                setLogo(image);
            });
        }

        /// <summary>
        /// Null images are dropped by the ImgBusinessLogoSmall setter, and exceptions raised by the
        /// assignment are logged.
        /// </summary>
        private void setLogo(BitmapImage image)
        {
            try
            {
                    ImgBusinessLogoSmall = image;
            }
            catch (Exception ex)
            {
                log.Warn("bad portrait image " + ex.ToString());
            }
        }

        /// <summary>
        /// GetAvataImage returns an image right away, which may be null, as the log records, and
        /// later calls onUserIamgeDownloadCompleted when a download finishes; both paths end in
        /// setUserPortrait.
        /// </summary>
        public void updateProfilePicture(string url)
        {
            BitmapImage image = AvatarService.GetService().GetAvataImage(url, onUserIamgeDownloadCompleted);
            log.Info(String.Format("updateProfilePicture, url={0}, image:{1}", url, image == null));
            setUserPortrait(image);
        }

        /// <summary>
        /// Copies the profile's name and phone into the bound properties, removing everything up to
        /// and including the first hyphen. Example: a cellPhone of "44-12345" gives "12345", and
        /// one without '-' is kept whole. The avatar is then loaded the same way as in
        /// updateProfilePicture.
        /// </summary>
        public void onUserProfileChanged(UserProfile userProfile)
        {
            if (userProfile != null)
            {
                UserDisplayName = userProfile.displayName;
                string number = userProfile.cellPhone;
                int num = number.IndexOf('-');
                if (num != -1)
                {
                    number = number.Substring(num + 1);
                }
                UserNumber = number;
                BitmapImage image = AvatarService.GetService().GetAvataImage(userProfile.profilePicture, onUserIamgeDownloadCompleted);
                setUserPortrait(image);
            }
            AccountService.GetService().GetShareCodeInfo(userProfile.cellPhone);
        }

        /// <summary>
        /// Asks the server to log out only when a user number is known; Reset runs in either case
        /// and clears the call state and cached data.
        /// </summary>
        public void logout()
        {
            if (!mUserNumber.Equals(string.Empty))
            {
                log.Info("logout for " + mUserNumber);
                AccountService.GetService().Logout(mUserNumber);
            }
            else
            {
                log.Warn("logout error due to empty user name");
            }
            Reset();
        }

        /// <summary>
        /// Callback for the user's own portrait; it switches synchronously to the UI thread to
        /// decode and set the image.
        /// </summary>
        private void onUserIamgeDownloadCompleted(string url, string localFileName)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                BitmapImage image = decodeImage(localFileName);
                setUserPortrait(image);
            });
        }

        /// <summary>
        /// Returns null for an empty path and otherwise loads the file as an absolute URI. If
        /// building the URI or EndInit throws, the default contact image is returned instead, so
        /// callers get null only for an empty path.
        /// </summary>
        private BitmapImage decodeImage(string fileName)
        {
            BitmapImage image = null;
            if (string.IsNullOrEmpty(fileName))
                return null;
            try
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(fileName, UriKind.Absolute);
                image.EndInit();
            }
            catch (Exception ex)
            {
                log.Warn("fail to decode image after download " + fileName, ex);
                image = Res.GetBitmapImage("imageDefaulContact104");
            }
            return image;
        }

        /// <summary>
        /// RoundImage ignores null, and exceptions from the assignment are logged rather than
        /// rethrown.
        /// </summary>
        private void setUserPortrait(BitmapImage image)
        {
            try
            {
                RoundImage = image;
            }
            catch (Exception ex)
            {
                log.Warn("bad portrait image " + ex.ToString());
            }
        }

        /// <summary>
        /// Stops the camera preview and clears the content-sharing type and send/receive flags, so
        /// the next call starts with no content stream.
        /// </summary>
        public void ResetCallSessionSta()
        {
            VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.CAMERA_PREVIEW);
            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.NONE;
            ContentService.GetService().IsContentRecv = false;
            ContentService.GetService().IsContentSnd = false;
        }

        private int mCanBeCalledIndex;
        public int CanBeCalledIndex
        {
            get
            {
                return mCanBeCalledIndex;
            }
            set
            {
                mCanBeCalledIndex = value;
                RaisePropertyChanged("CanBeCalledIndex");
            }
        }

        /// <summary>
        /// Passes the value straight to ContentService on every set; no change notification is
        /// raised.
        /// </summary>
        private bool mSharingLocalContent = false;
        public bool SharingLocalContent
        {
            get
            {
                return mSharingLocalContent;
            }
            set
            {
                mSharingLocalContent = value;
                ContentService.GetService().SetActiveContent(value);
            }
        }

        private UILayoutResultElementManaged mActiveLayoutInfo = null;
        /// <summary>
        /// Every set asks FECCService to recompute the device capability, even when the value is
        /// unchanged.
        /// </summary>
        public UILayoutResultElementManaged ActiveLayoutInfo
        {
            get
            {
                return mActiveLayoutInfo;
            }
            set
            {
                mActiveLayoutInfo = value;
                FECCService.GetService().UpdatePidDevCapability();
            }
        }
        public bool IsLocalParallelSession = false;

        /// <summary>
        /// Setting this also sets HaveNewSchedule and ScheduCanShow to the same value.
        /// </summary>
        private bool mHaveNewConf = false;
        public bool HaveNewConf
        {
            get
            {
                return mHaveNewConf;
            }
            set
            {
                mHaveNewConf = value;
                HaveNewSchedule = value;
                ScheduCanShow = value;
                RaisePropertyChanged("HaveNewConf");
            }
        }

        /// <summary>
        /// Also sets HaveNewSchedule, so whichever of HaveNewConf and HaveNewLive was set last
        /// decides that shared flag. Example: HaveNewConf = true then HaveNewLive = false leaves
        /// HaveNewSchedule false.
        /// </summary>
        private bool mHaveNewLive = false;
        public bool HaveNewLive
        {
            get
            {
                return mHaveNewLive;
            }
            set
            {
                mHaveNewLive = value;
                HaveNewSchedule = value;
                RaisePropertyChanged("HaveNewLive");
            }
        }

        private bool mHaveNewSchedule = false;
        public bool HaveNewSchedule
        {
            get
            {
                return mHaveNewSchedule;
            }
            set
            {

                mHaveNewSchedule = value;
                RaisePropertyChanged("HaveNewSchedule");

            }
        }

        private bool haveNotifyCreateBusiness = false;

        public bool NotifyCreateBusiness
        {
            get
            {
                return haveNotifyCreateBusiness;
            }
            set
            {
                haveNotifyCreateBusiness = value;
                RaisePropertyChanged("NotifyCreateBusiness");
            }
        }

        /// <summary>
        /// Only a real change has any effect. Entering CAllStateFailToGetUrl starts a 5-second
        /// reset timer, shows a 3-second toast, pops a notice beside the control of the current
        /// conference page, logs out an anonymous session unless IsLxLogin is set, and clears
        /// DialNumber. Any other new state stops the timer.
        /// </summary>
        private UserCallState mCallState = UserCallState.CallStateInit;
        public UserCallState CallState
        {
            get
            {
                return mCallState;
            }
            set
            {
                if (value != mCallState)
                {
                    mCallState = value;
                    this.RaisePropertyChanged("CallState");
                    if (mCallState == UserCallState.CAllStateFailToGetUrl)
                    {
                        startFailureStartTimer();
                        var hint = (string)Application.Current.TryFindResource("numberErrorTip");
                        App.ShowToast(hint, 3000);
                        // The popup anchor depends on the current conference page; on other pages
                        // there is no popup, only the toast.
                        FrameworkElement popNotifyContainer = null;

                        if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfShareScreen)
                        {
                            var list = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow,
                                    "comboCallHistory");
                            ComboBox comboBox = list?.FirstOrDefault();
                            popNotifyContainer = comboBox;
                        }
                        else if(AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfAddPage)
                        {

                            var listBox = AppUtils.FindChild<ListBox>(AppUIState.getIntance().MainControlWindow,
                                    "ListBoxHistory");
                            ListBox lb = listBox?.FirstOrDefault();
                            popNotifyContainer = lb;
                        }
                        else if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage)
                        {
                            var list = AppUtils.FindChild<Border>(AppUIState.getIntance().MainControlWindow,
                                    "LocationBdHost");
                            Border border = list?.SingleOrDefault();
                            popNotifyContainer = border;
                        }
                        //在pc7.0使用共享内容入会时，入会失败应该提示用户
                        //来源：入会卡顿提升pc7.0+移动满足需求.docx
                        if (popNotifyContainer != null)
                        {
                            AppUIState.getIntance()
                                .popupNotify(hint, popNotifyContainer, 250, 3000, null, 14, 0.8);
                        }
                        // After a failed lookup, an anonymous session without IsLxLogin is logged
                        // out and the anonymous call error hint is cleared.
                        if(AccountService.GetService().AnonymousLogin && !AccountService.GetService().IsLxLogin)
                        {
                            AppUIState.getIntance().Logout();
                            AppUIState.getIntance().SetAnonymousCallErrorHint(false);
                        }
                        CallService.GetService().DialNumber = string.Empty;
                    }
                    else
                    {
                        stopFailureStartTimer();
                    }

                }
            }
        }
        /// <summary>
        /// Milliseconds before a failed-lookup state reverts to CallStateInit.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;
        /// <summary>
        /// Creates the one-shot timer only when none exists. When it fires, setting CallStateInit
        /// goes through the CallState setter's else branch, which stops and clears the timer, so
        /// the next failure creates a fresh one.
        /// </summary>
        private void startFailureStartTimer()
        {
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed += new ElapsedEventHandler(OnTimedFailureCleanEvent);
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // AutoReset false makes the timer fire once.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        /// <summary>
        /// Resetting the state through the property, not the field, also raises the change and
        /// stops and clears this timer.
        /// </summary>
        private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
        {
            CallState = UserCallState.CallStateInit;
        }

        private void stopFailureStartTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        /// <summary>
        /// On an actual change it toggles the disconnect banner. On disconnect it hides the upgrade
        /// tip; on reconnect the upgrade tip comes back only if NeedShowUpgradeTip is set.
        /// </summary>
        private bool mServerConnected = true;
        public bool ServerConnected
        {
            get
            {
                return mServerConnected;
            }
            set
            {
                if (value != mServerConnected)
                {
                    mServerConnected = value;
                    RaisePropertyChanged("ServerConnected");
                    this.ShowNetserverconnectedTip = this.mServerConnected ? Visibility.Collapsed : Visibility.Visible;
                    if (!this.mServerConnected)
                    {
                        this.ShowUpgradeTip = Visibility.Collapsed;
                    }
                    else
                    {
                        if (this.NeedShowUpgradeTip)
                        {
                            this.ShowUpgradeTip = Visibility.Visible;
                        }
                    }
                }
            }
        }

        private string mMyCloudMeetingName = string.Empty;
        private string mMyCloudMeetingNumber = string.Empty;
        private string mMyCloudMeetingPassword = string.Empty;

        /// <summary>
        /// Null while no failure countdown is running.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;
        public CallUrlInfoResponse CallUrlInfo { get; set; }

        /// <summary>
        /// Device type of the last known-type number resolved by onCallUrlInfo.
        /// </summary>
        public EDeviceType DeviceType = EDeviceType.EDTNemo;
        public ConfMgmtInfoManaged ConfMgmtInfo = null;

        /// <summary>
        /// Turns resolved URL info for an outgoing dial into an action. Null info marks the lookup
        /// as failed and reopens the main control window in NemoLive mode. SOFT devices cannot take
        /// content-only dials and get a message box. Known number types are checked against
        /// anonymous limits, then either open the meeting manager for MeetingMgr dials to a
        /// conference number or place a call, picking a password source when the target needs one.
        /// </summary>
        public void onCallUrlInfo(VellaLix.Module.RestAPI.CallUrlInfoResponse info, UIDialType dialType, RestAPIResults err)
        {
            if (info == null)
            {
                log.Error("onCallUrlInfo info is null, err: " + err.ToString());
                CallState = UserCallState.CAllStateFailToGetUrl;
                if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
                {
                    AppUIState.getIntance().OpenMainControlWindow();
                }
            }
            else
            {
                if (info.deviceType.Equals("SOFT") && dialType == UIDialType.ContentOnly)
                {
                    // Replace drops the full-width question mark from the title resource.
                    var title = Application.Current.TryFindResource("shareContent").ToString().Replace("？","");
                    var content = Application.Current.TryFindResource("notSupportContentOnlyPhone").ToString();
                    // The message box anchors to the history combo box when it is found, otherwise
                    // to the main control window, with a different offset for each.
                    var comboBox = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow, "comboCallHistory").FirstOrDefault();
                    if (comboBox != null)
                    {
                        CustomMessageBox.Show(title,content, comboBox,false,-200);
                    }
                    else
                    {
                        CustomMessageBox.Show(title, content, AppUIState.getIntance().MainControlWindow,false,300);
                    }
                    return;
                }
                // A null or UNKNOWN number type counts as a failed lookup.
                if (info.numberType != null && !("UNKNOWN").Equals(info.numberType))
                {
                    // The number is the part of callUrl before '@'; for example "1234@host" gives
                    // "1234".
                    string number = info.callUrl.Substring(0, info.callUrl.IndexOf('@'));
                    EDeviceType deviceType = EDeviceType.EDTUnknown;
                    // Both values are passed by ref, so analysisDeviceType can replace the number
                    // as well as the device type.
                    AppUtils.analysisDeviceType(info, ref number, ref deviceType);
                    DeviceType = deviceType;
                    // Anonymous logins may call only known device types that are not apps;
                    // anything else is treated as a failed lookup.
                    if (AccountService.GetService().AnonymousLogin && (deviceType == EDeviceType.EDTAPP || deviceType == EDeviceType.EDTUnknown))
                    {
                        CallState = UserCallState.CAllStateFailToGetUrl;
                        log.Warn("anonymous login mode can not call app !");
                        return;
                    }

                    // MeetingMgr dials must resolve to a CONFNO device. Otherwise an
                    // invalid-number popup shows, anchored on the history combo box on the host
                    // page and with a null anchor elsewhere.
                    if (dialType == UIDialType.MeetingMgr)
                    {
                        if (!info.deviceType.Equals("CONFNO"))
                        {
                            var hint = (string)Application.Current.TryFindResource("INVALID_NEMONO");
                            FrameworkElement popNotifyContainer = null;
                            if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage)
                            {
                                var comboBox = AppUtils.FindChild<ComboBox>(AppUIState.getIntance().MainControlWindow,
                                        "comboCallHistory")?
                                        .FirstOrDefault();
                                popNotifyContainer = comboBox;
                            }
                            AppUIState.getIntance()
                                .popupNotify(hint, popNotifyContainer, 250, 3000, null);
                            return;
                        }

                        // Ownership is decided by comparing the resolved call number with the
                        // user's own cloud meeting number.
                        CallService.GetService().IsMeetingOwner =
                            info.callNumber == AccountService.GetService().MyCloudMeetingNumber;
                        CallService.GetService().MeetingRoomDisplayName = info.displayName;
                        CallService.GetService().SetMeetingRoomNumber(number);
                        view.OpenMeetingMgrWindow(CallService.GetService().IsMeetingOwner);
                    }
                    else
                    {
                        // SelectedDevice is recorded before dialling so the password prompt and
                        // later windows can read the target; when the number is empty, callNumber
                        // is used.
                        CallService.GetService().SelectedDevice = new DeviceInfo(String.Format("{0}", info.deviceId),
                            info.displayName,
                            string.IsNullOrEmpty(info.number) ? info.callNumber : info.number,
                            info.avatar,
                            deviceType,
                            "",info.enablePwd);
                        // Every dial type other than AudioVideo reaching this point gets
                        // CONTENT_ONLY.
                        CallModeManaged mode = CallModeManaged.FULL;
                        if (dialType == UIDialType.AudioVideo)
                        {
                            mode = CallModeManaged.FULL;
                        }
                        else
                        {
                            mode = CallModeManaged.CONTENT_ONLY;
                        }
                        // Live info is attached when starting or joining a live in NemoLive mode,
                        // or when auto-recall is recovering a call to the same number; in the
                        // recall case the saved live JSON also becomes the current live id.
                        string strliveinfo = string.Empty;
                        if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive &&
                            (LiveService.GetService().LiveAction.Equals("start") ||
                             LiveService.GetService().LiveAction.Equals("join")))
                        {
                            strliveinfo = LiveService.GetService().NemoLiveId;
                        }
                        else if (DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall
                            && CallService.GetService().DialNumber == DatabaseService.GetService().AutoRecallInfo.mVcNumber)
                        {
                            strliveinfo = LiveService.GetService().NemoLiveId = DatabaseService.GetService().AutoRecallInfo.mLiveInfoJson;
                        }
                        // Without a password requirement the call goes out with a display number
                        // from CallUrlInfoUtil. With one, the password is taken, in order, from
                        // the user's own cloud room, a permanent cloud room with this number, or
                        // the scheduled meeting password; if none applies, the user is prompted.
                        if (!info.enablePwd)
                        {
                            string displayNum = FenmeVex.Util.CallUrlInfoUtil.GetDisplayNumber(info);
                            CallService.GetService().MakeCall(info.callUrl, mode, "", strliveinfo,password: "",trueNumber:displayNum);
                        }
                        else
                        {
                            CloudMeetingRoom cr = CallService.GetService().CloudMeetingRooms?.Where(r => r.meetingNumber.Equals(number) && r.permanent == true).FirstOrDefault();
                            if (mMyCloudMeetingNumber.Equals(number))
                            {
                                CallService.GetService().MakeCall(info.callUrl, mode, "", strliveinfo, password: AccountService.GetService().MyCloudMeetingRoom?.password,trueNumber: info.number);
                            }
                            else if (cr != null)
                            {
                                CallService.GetService().MakeCall(info.callUrl, mode, "", strliveinfo, password: cr.password, trueNumber: info.number);
                            }
                            else if (!String.IsNullOrEmpty(CallService.GetService().ScheduledPassword))
                            {
                                CallService.GetService().MakeCall(info.callUrl, mode, "", strliveinfo, password: CallService.GetService().ScheduledPassword, trueNumber: info.number);
                            }
                            else
                            {
                                OnValidatePassword(CallService.GetService().SelectedDevice, info.callUrl, info);
                            }
                        }
                    }

                }
                else
                {
                    log.Error("onCallUrlInfo numberType: " + info.numberType + " is error");
                    CallState = UserCallState.CAllStateFailToGetUrl;
                }
            }
        }

        //弹出密码窗口需要先隐藏要不然Toast没有办法显示
        private void OnValidatePassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info = null)
        {
            view.Hide();
            if (CallService.GetService().DialType == UIDialType.AudioVideo)
            {
                view.OpenCallSessionWindow();
            }
            else if(CallService.GetService().DialType == UIDialType.ContentOnly)
            {
                view.OpenContentOnlyWindow();
            }
            
            view.OnValidatPassword(target, callUrl, info);
        }
        
        private bool mShowLive = false;
        public bool ShowLive
        {
            get => mShowLive;
            set
            {
                mShowLive = value;
                RaisePropertyChanged("ShowLive");
            }
        }

        private Visibility serviceInfoVisible = Visibility.Visible;

        public Visibility ServiceInfoVisible
        {
            get => serviceInfoVisible;
            set
            {
                serviceInfoVisible = Visibility.Collapsed;
                RaisePropertyChanged("ServiceInfoVisible");
            }
        }

        private Visibility mShowServerAddress;
        public Visibility ShowServerAddress
        {
            get => mShowServerAddress;
            set
            {
                mShowServerAddress = Visibility.Collapsed;
                RaisePropertyChanged("ShowServerAddress");
            }
        }


        private Visibility setProxyVisible = Visibility.Visible;
        public Visibility SetProxyVisible
        {
            get => setProxyVisible;
            set
            {
                setProxyVisible = value;
                RaisePropertyChanged("SetProxyVisible");
            }
        }

        private Visibility mShow400Number;
        /// <summary>
        /// The getter forces Collapsed for three customization keys on every read, overriding any
        /// value that was set. Other keys return the last set value, which starts as Visible, the
        /// enum's default.
        /// </summary>
        public Visibility Show400number
        {
            get
            {
                if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    mShow400Number = Visibility.Collapsed;
                }else if(VersionUtil.CustomerizedKey.Equals("Welratix") || VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    mShow400Number = Visibility.Collapsed;
                }
                return mShow400Number;
            } 
            set
            {
                mShow400Number = value;
                RaisePropertyChanged("Show400number");
            }
        }

        private bool mShowShareCenter = false;
        public bool ShowShareCenter
        {
            get => mShowShareCenter;
            set
            {
                mShowShareCenter = value;
                RaisePropertyChanged("ShowShareCenter");
            }
        }

        private bool mShowJoinMeeting = false;
        public bool ShowJoinMeeting
        {
            get => mShowJoinMeeting;
            set
            {
                mShowJoinMeeting = value;
                RaisePropertyChanged("ShowJoinMeeting");
            }
        }

        private bool mShowShareScreen = true;
        public bool ShowShareScreen
        {
            get => mShowShareScreen;
            set
            {
                mShowShareScreen = value;
                RaisePropertyChanged("ShowShareScreen");
            }
        }

        /// <summary>
        /// For that key every set is ignored and the value stays false.
        /// </summary>
        private bool mShowInviteMeeting = false;
        public bool ShowInviteMeeting
        {
            get => mShowInviteMeeting;
            set
            {
                if (VersionUtil.CustomerizedKey.Equals("synoto"))
                {//暂无分享功能
                    return;
                }
                mShowInviteMeeting = value;
                RaisePropertyChanged("ShowInviteMeeting");
            }
        }

        private bool mShowHostMeeting;
        public bool ShowHostMeeting
        {
            get => mShowHostMeeting;
            set
            {
                mShowHostMeeting = value;
                RaisePropertyChanged("ShowHostMeeting");
            }
        }

        /// <summary>
        /// Ignored for one customization key, which keeps the value false.
        /// </summary>
        private bool mShowScheduleMeeting;
        public bool ShowScheduleMeeting
        {
            get => mShowScheduleMeeting;
            set
            {
                if (VersionUtil.CustomerizedKey.Equals("synoto"))
                    return;
                mShowScheduleMeeting = value;
                RaisePropertyChanged("ShowScheduleMeeting");
            }
        }

        private bool mShowCalendar = false;
        public bool ShowCalendar
        {
            get => mShowCalendar;
            set
            {
                mShowCalendar = value;
                RaisePropertyChanged("ShowCalendar");
            }
        }

        private bool showResoutcePlat = false;
        public bool ShowResourcePlatform
        {
            get => showResoutcePlat;
            set
            {
                showResoutcePlat = value;
                RaisePropertyChanged("ShowResourcePlatform");
            }
        }
        private bool mShowInviteCall = false;
        public bool ShowInviteCall
        {
            get => mShowInviteCall;
            set
            {
                mShowInviteCall = value;
                RaisePropertyChanged("ShowInviteCall");
            }
        }
        private bool mShowWhiteboard = false;
        public bool ShowWhiteboard
        {
            get => mShowWhiteboard;
            set
            {
                this.mShowWhiteboard = value;
            }
        }

        private bool mShowImageShare = false;
        public bool ShowImageShare
        {
            get => mShowImageShare;
            set
            {
                mShowImageShare = value;
                RaisePropertyChanged("ShowImageShare");
            }
        }

        private bool mShowUserName = false;
        public bool ShowUserName
        {
            get => mShowUserName;
            set
            {
                mShowUserName = value;
                RaisePropertyChanged("ShowUserName");
            }
        }

        private bool mShowPassword = false;
        public bool ShowPassword
        {
            get => mShowPassword;
            set
            {
                mShowPassword = value;
                RaisePropertyChanged("ShowPassword");
            }
        }

        private bool mShowMailbox = false;
        public bool ShowMailbox
        {
            get => mShowMailbox;
            set
            {
                mShowMailbox = value;
                RaisePropertyChanged("ShowMailbox");
            }
        }
        /// <summary>
        /// The setter stores the negation, so it takes a disable flag: assigning true turns name
        /// editing off.
        /// </summary>
        private bool mEnableChangeName = true;
        public bool EnableChangeName
        {
            get => mEnableChangeName;
            set
            {
                //关闭修改姓名
                mEnableChangeName = !value;
                RaisePropertyChanged("EnableChangeName");
            }
        }
        
        /// <summary>
        /// Same inverted rule as EnableChangeName: assigning true turns mail editing off.
        /// </summary>
        private bool mEnableChangeMail = true;
        public bool EnableChangeMail
        {
            get => mEnableChangeMail;
            set
            {
                //关闭修改邮箱
                mEnableChangeMail = !value;
                RaisePropertyChanged("EnableChangeMail");
            }
        }
        private bool mEnableCreateLive = false;
        public bool EnableCreateLive
        {
            get => mEnableCreateLive;
            set
            {
                mEnableCreateLive = value;
                RaisePropertyChanged("EnableCreateLive");
            }
        }

        private bool mEnableCreateMeeting = false;
        public bool EnableCreateMeeting
        {
            get => mEnableCreateMeeting;
            set
            {
                mEnableCreateMeeting = value;
                RaisePropertyChanged("EnableCreateMeeting");
            }
        }


        private bool mEnableWindowSizeFollowup = false;
        public bool EnableWindowSizeFollowup
        {
            get => mEnableWindowSizeFollowup;
            set
            {
                mEnableWindowSizeFollowup = value;
                RaisePropertyChanged("EnableWindowSizeFollowup");
            }
        }



        /// <summary>
        /// Raised from the AccountStatus setter only when IsMainWindowCheck is true and local
        /// settings ask for password-expiry handling.
        /// </summary>
        public delegate void AccountStatusChanged(AccountStatus status);
        public event AccountStatusChanged AccountStatusChangedEvent;

        private AccountStatus mAccountStatus;
        /// <summary>
        /// Always raises PropertyChanged; the AccountStatusChangedEvent notification comes in
        /// addition and only under its two conditions.
        /// </summary>
        public AccountStatus AccountStatus
        {
            get => mAccountStatus;
            set
            {
                mAccountStatus = value;
                RaisePropertyChanged("AccountStatus");
                if(IsMainWindowCheck && ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire)
                {
                    AccountStatusChangedEvent?.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Opens the incoming-call window only for a successful result with info, and tells the
        /// view whether another call is active. A failed or empty result is only logged, and no
        /// window opens.
        /// </summary>
        public void OnIncomingCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            if (result != RestAPIResults.RestAPISuccess || urlInfo == null)
            {
                log.Info("onIncomingCallUrlInfo urlInfo is null or restApiResult is error : " + result);
                return;
            }
            view.OpenIncomingCallWindow(CallService.GetService().ActiveCallSession != null, urlInfo);
        }

        /// <summary>
        /// Rejects the pending incoming call when one exists with an index other than -1, then
        /// always clears IncomingCallSession so later handlers see no pending call.
        /// </summary>
        public void DropIncomingCallExecute()
        {
            log.Info("DropIncomingCallExecute");
            CallSession callSession = CallService.GetService().IncomingCallSession;
            if (callSession != null &&
                callSession.mCallIndex != -1)
            {
                string remoteNumber = string.Empty;
                //使用来电类创建展示号码
                var jsonAnon = JsonUtil.toAnonymousObject(CallService.GetService().IncomingCallSession.mCallInfoManaged?.commonStr,
                                    new { displayNum = "" })
                      as dynamic;
                if (jsonAnon != null)
                {
                    remoteNumber = jsonAnon.displayNum;
                }
                CallService.GetService().RejectIncomingCall(CallService.GetService().IncomingCallSession);
            }
            else
            {
                log.Warn("DropIncomingCallExecute invalid callIndex ");
            }
            CallService.GetService().IncomingCallSession = null;
        }

        private bool CanDropIncomingCall()
        {
            return true;
        }

        /// <summary>
        /// A new RelayCommand is created on each read of the property; it can always execute.
        /// </summary>
        public ICommand DropIncomingCall => new RelayCommand(DropIncomingCallExecute, CanDropIncomingCall);

        /// <summary>
        /// Returns to a logged-out baseline: the call state goes to init, which stops any failure
        /// timer, the connection flags go to true, the cloud room is cleared, and cached history,
        /// schedule and selection are dropped.
        /// </summary>
        private void Reset()
        {
            CallState = UserCallState.CallStateInit;
            ServerConnected = true;
            AccessServerService.GetService().IsServerConnected = true;
            AccountService.GetService().MyCloudMeetingRoom = null;
            ClearDataManagerData();
        }

        private string wbOweruser = string.Empty;
        public string WhiteBoardownerName
        {
            get
            {
                return wbOweruser;
            }
            set
            {
                if (value != null && !value.Equals(wbOweruser))
                {
                    wbOweruser = value;
                    RaisePropertyChanged("WhiteBoardownerName");
                }
            }
        }

        /// <summary>
        /// Parses the whiteboard JSON and clears the owner name before reading it, so missing or
        /// empty owner data leaves the name empty. A parse exception is thrown before the clear, so
        /// the previous name stays and only a log entry is written.
        /// </summary>
        internal void onWhiteboardStateChanged(WhiteboardStateInfoManaged info)
        {
            try
            {
                WhiteboardUrlData wbdata = JsonUtil.toObject(info.data, typeof(WhiteboardUrlData)) as WhiteboardUrlData;
                WhiteBoardownerName = string.Empty;
                if (wbdata != null)
                {
                    if (!string.IsNullOrEmpty(wbdata.ownerName))
                    {
                        WhiteBoardownerName = wbdata.ownerName;
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("onWhiteboardStateChanged error,reason:" + e?.ToString());
            }
        }

        private Visibility showModify;
        public Visibility ShowModifyPasswords
        {
            get => showModify;
            set
            {
                showModify = value;
                RaisePropertyChanged("ShowModifyPasswords");
            }
        }
        ObservableCollection<CallHistoryData> callhistory = new ObservableCollection<CallHistoryData>();
        public ObservableCollection<CallHistoryData> CallHistoryInfo
        {
            get
            {
                return callhistory;
            }
            // For one customization key, an entry named by the customCenter resource with a fixed
            // number is ensured first. Then every entry is formatted on the dispatcher: avatar
            // lookup, a date label, and visibility for the numbers governed by IsShowService188
            // and IsShowService288.
            set
            {
                if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    // If no entry has the fixed number yet, an entry with either special number is
                    // reused (its number and name change), or a new CONFNO entry stamped with the
                    // current time is created; the result is then added to the list.
                    var oldRFCent = value.Where(r => r?.number.Equals("400100")==true).FirstOrDefault();
                    if (oldRFCent == null)
                    {
                        var cusSer = value.Where(r => r?.number.Equals("188188") == true || r?.number.Equals("288288") == true).FirstOrDefault();
                        if (cusSer == null)
                        {
                            cusSer = new CallHistoryData();
                            cusSer.numberType = "CONFNO";
                            cusSer.callTime =(long)AppUtils.ConvertToUnixTimestamp(DateTime.Now);
                        }
                        cusSer.number = "400100";
                        string name = (string)Application.Current.TryFindResource("customCenter");
                        cusSer.displayName = name;
                        value.Add(cusSer);
                    }
                    
                }
                callhistory = value;
                // callTime is read as Unix epoch milliseconds in UTC and converted to local time.
                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Formatting is queued with BeginInvoke, so the PropertyChanged below is raised
                // before labels and pictures are filled in.
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (callhistory == null)
                        return;
                    foreach (CallHistoryData history in callhistory)
                    {
                        // Avatar downloads finish later through the three-argument
                        // onUserIamgeDownloadCompleted, which finds the entry again by avatar and
                        // id.
                        history.PeoplePicture = PortraitMgr.getInstance().getPortait(history.avatar,history.id, onUserIamgeDownloadCompleted);
                        DateTime time = start.AddMilliseconds(history.callTime).ToLocalTime();

                        // Example: a call at 09:30 today shows its short time, a call from
                        // yesterday shows the Yesterday resource, and an older one shows month and
                        // day, such as 03/07 in English.
                        if (time.Date == DateTime.Today)
                        {
                            history.DateTime = time.ToShortTimeString();
                        }
                        else if (time.Date == DateTime.Today.AddDays(-1))
                        {
                            history.DateTime = (string)Application.Current.TryFindResource("Yesterday");
                        }
                        else
                        {
                            if (Common.LanguageService.GetService().IsEnglish())
                            {
                                history.DateTime = time.ToString("MM'/'dd");
                            }
                            else
                            {
                                history.DateTime = time.ToString("M月dd日");
                            }
                        }
                        if(!string.IsNullOrEmpty(history.number))
                        {
                            if(history.number.Equals("188188"))
                            {
                                history.HistoryVisiablity = View.Utils.AppUIManager.IsShowService188();
                                history.PeoplePicture = ImageAvatar188;
                            }
                            else if (history.number.Equals("288288"))
                            {
                                history.HistoryVisiablity = View.Utils.AppUIManager.IsShowService288();
                            }
                        }
                    }
                }));

                RaisePropertyChanged("CallHistoryInfo");
            }
        }

        private string mJoinmeetingNumber;
        public string JoinMeetingNumber
        {
            get => mJoinmeetingNumber;
            set
            {
                mJoinmeetingNumber = value;
                RaisePropertyChanged("JoinMeetingNumber");
            }
        }

        private CallHistoryData selectitem = null;
        public CallHistoryData SelectHistory
        {
            get => selectitem;
            set
            {
                selectitem = value;
                RaisePropertyChanged("SelectHistory");
                // Selecting an entry copies its number into JoinMeetingNumber; clearing the
                // selection leaves the number as it was.
                if (selectitem != null)
                {
                    JoinMeetingNumber = selectitem.number;
                }
            }


        }

        /// <summary>
        /// Filters the history list in place by setting HistoryVisiablity on the dispatcher. An
        /// empty filter shows every entry except the two special numbers, whose visibility comes
        /// from AppUIManager. Otherwise, entries whose name and number both lack the text are
        /// hidden, then entries whose name or number contains it are shown. Example: the filter
        /// "12" hides {Ann, 345} and shows {Bob, 9123}.
        /// </summary>
        public void CheckContains(string tempNumber)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (string.IsNullOrEmpty(tempNumber))
                {
                    if(CallHistoryInfo !=null && CallHistoryInfo?.Count > 0)
                    {
                        foreach (CallHistoryData history in CallHistoryInfo)
                        {
                            if ("188188".Equals(history.number))
                            {
                                history.HistoryVisiablity = View.Utils.AppUIManager.IsShowService188();
                            }
                            else if ("288288".Equals(history.number))
                            {
                                history.HistoryVisiablity = View.Utils.AppUIManager.IsShowService288();
                            }
                            else
                            {
                                history.HistoryVisiablity = true;
                            }
                        }
                    }
                    else
                    {
                        log.Warn("CallHistoryInfo is null");
                    }
                    return;
                }
                // Entries with a null name or a null number are never hidden by this step.
                var tempValue = CallHistoryInfo?.Where(r => r.displayName!=null && !r.displayName.Contains(tempNumber) && r.number!=null && !r.number.Contains(tempNumber))?.ToList();
                if (tempValue!=null && tempValue?.Count>0)
                {
                    foreach (var r in tempValue)
                    {
                        r.HistoryVisiablity = false;
                    }
                    var tempInvalue = CallHistoryInfo?.Where(r => r.displayName != null && r.displayName.Contains(tempNumber) || r.number!=null && r.number.Contains(tempNumber))?.ToList();
                    if (tempInvalue != null && tempInvalue?.Count > 0)
                    {
                        foreach (var r in tempInvalue)
                        {
                            r.HistoryVisiablity = true;
                        }
                    }
                    else
                    {
                        log.Warn("tempInvalue is null");
                    }
                 }
                else
                {
                    log.Warn("tempValue is null");

                }
            }));

        }

        public void JoinMeeting(string number)
        {
        }

        /// <summary>
        /// Avatar callback for history entries; unlike the two-argument overload, it queues the
        /// work asynchronously on the dispatcher.
        /// </summary>
        private void onUserIamgeDownloadCompleted(string url, string id, string localFileName)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                BitmapImage image = decodeImage(localFileName);
                setUserPortrait(url, id, image);
            }));
        }

        /// <summary>
        /// Only the first entry found in the first pass that matches gets the image, so other
        /// entries with the same avatar keep their picture. A null image is still assigned; it is
        /// only logged.
        /// </summary>
        private void setUserPortrait(string url, string id, BitmapImage image)
        {
            if(image == null)
            {
                log.Info("parse image error!");
            }
            var temp = CallHistoryInfo?.Where(r => r.avatar != null && r.avatar.Equals(url) && r.id != null && r.id.Equals(id))?
                    .FirstOrDefault();///优先选择同时含有id和avatar信息的对象
            if (temp == null)
            {
                temp = CallHistoryInfo?.Where(r => r.avatar != null && r.avatar.Equals(url) && r.id == null)?
                    .FirstOrDefault();///次级选取avatar匹配但是id为空的第一个
            }
            if (temp == null)
            {
                temp = CallHistoryInfo?.Where(r => r.id != null && r.id.Equals(id))?
                    .FirstOrDefault();///再次选取id匹配但avatar不一致的第一个
                    
            }
            if (temp!=null) 
            {
                temp.PeoplePicture = image;
            }
        }

        List<CallHistoryData> lstHistroy = new List<CallHistoryData>();
        /// <summary>
        /// Puts the user's own cloud meeting first. An existing entry with that number is moved to
        /// the top; otherwise a new one with a first-join button is created. Both are marked as
        /// owned and renamed to the current cloud meeting name, and an entry with a null number is
        /// not inserted. A null list is ignored.
        /// </summary>
        public void onUpdateCallhistory(List<CallHistoryData> list)
        {
            if (list != null)
            {
                lstHistroy = list;
                // The history JSON is passed through LogUtil.Base64Log before being logged.
                log.Debug("onUpdateCallHistory:" + LogUtil.Base64Log(JsonUtil.toJson(lstHistroy)));
                //删除重复项个人云会议
                CallHistoryData data = lstHistroy.FirstOrDefault((r) => r.number == AccountService.GetService().MyCloudMeetingNumber);
                if (data != null)
                {
                    lstHistroy.Remove(data);
                }
                else
                {
                    data = new CallHistoryData();
                    data.number = AccountService.GetService().MyCloudMeetingNumber;
                    data.displayName = AccountService.GetService().MyCloudMeetingName;
                    data.ShowFirstJoinButton = true;
                }
                //补充缺失项个人云会议
                data.IsMeetingRoomOwner = true;
                data.displayName = AccountService.GetService().MyCloudMeetingName;
                if (data.number != null)//号码异常，不在插入到历史会议列表中，直接返回
                {
                    lstHistroy.Insert(0, data);
                }
                // The list is copied into a new ObservableCollection, which runs the
                // CallHistoryInfo setter and its formatting.
                CallHistoryInfo = new ObservableCollection<CallHistoryData>(lstHistroy);
            }
        }
        private bool popIsopen;
        public bool PopisOpend
        {
            get => popIsopen;
            set
            {
                popIsopen = value;
                RaisePropertyChanged("PopisOpend");
            }
        }

        private Visibility showNetserverConnected = Visibility.Collapsed;
        /// <summary>
        /// Routes the banner to the secondary-page or first-level-page slot according to the
        /// current main window page; other pages update only the general value.
        /// </summary>
        public Visibility ShowNetserverconnectedTip
        {
            get => showNetserverConnected;
            set
            {
                switch (AppUIState.getIntance().MainWindowLabel)
                {
                    case MainWindowRoute.ConferencesPage:
                    case MainWindowRoute.SettingsPage:
                        this.SecondaryPageNetserverStatus = value;
                        break;
                    case MainWindowRoute.ContactsPage:
                    case MainWindowRoute.FoldersPage:
                        this.FirstLevelPageNetserverStatus = value;
                        break;
                }
                showNetserverConnected = value;
                RaisePropertyChanged("ShowNetserverconnectedTip");
            }
        }

        private Visibility pageRouteNetserverStatus = Visibility.Collapsed;
        /// <summary>
        /// The two page slots exclude each other: making one Visible collapses the other. The
        /// recursion stops because setting Collapsed does not set the first slot back.
        /// </summary>
        public Visibility SecondaryPageNetserverStatus
        {
            get => pageRouteNetserverStatus;
            set
            {
                pageRouteNetserverStatus = value;
                if (pageRouteNetserverStatus == Visibility.Visible)
                {
                    FirstLevelPageNetserverStatus = Visibility.Collapsed;
                }
                RaisePropertyChanged("SecondaryPageNetserverStatus");
            }
        }
        private Visibility firstPageNetserverStatus = Visibility.Collapsed;
        public Visibility FirstLevelPageNetserverStatus
        {
            get => firstPageNetserverStatus;
            set
            {
                firstPageNetserverStatus = value;
                if (firstPageNetserverStatus == Visibility.Visible)
                {
                    SecondaryPageNetserverStatus = Visibility.Collapsed;
                }
                RaisePropertyChanged("FirstLevelPageNetserverStatus");
            }
        }

        private bool needShowUpgrade;
        /// <summary>
        /// Raises no notification; ServerConnected reads it on reconnect to decide whether the
        /// upgrade tip returns.
        /// </summary>
        public bool NeedShowUpgradeTip
        {
            get => needShowUpgrade;
            set
            {
                needShowUpgrade = value;
            }
        }
        private Visibility showUpgrade = Visibility.Collapsed;
        /// <summary>
        /// Uses the same page routing as ShowNetserverconnectedTip, feeding the two upgrade-tip
        /// slots.
        /// </summary>
        public Visibility ShowUpgradeTip
        {
            get => showUpgrade;
            set
            {
                switch (AppUIState.getIntance().MainWindowLabel)
                {
                    case MainWindowRoute.ConferencesPage:
                    case MainWindowRoute.SettingsPage:
                        this.SecondaryPageShowUpgradeTip = value;
                        break;
                    case MainWindowRoute.ContactsPage:
                    case MainWindowRoute.FoldersPage:
                        this.FirstLevelPageShowUpgradeTip = value;
                        break;
                }
                showUpgrade = value;
                RaisePropertyChanged("ShowUpgradeTip");
            }
        }

        private Visibility pageRouteShowUpgradeTip = Visibility.Collapsed;
        /// <summary>
        /// Same mutual exclusion as the network-status slots: setting one to Visible collapses the
        /// other.
        /// </summary>
        public Visibility SecondaryPageShowUpgradeTip
        {
            get => pageRouteShowUpgradeTip;
            set
            {
                pageRouteShowUpgradeTip = value;
                if (pageRouteShowUpgradeTip == Visibility.Visible)
                {
                    FirstLevelPageShowUpgradeTip = Visibility.Collapsed;
                }
                RaisePropertyChanged("SecondaryPageShowUpgradeTip");
            }
        }
        private Visibility firstLevelPageShowUptip = Visibility.Collapsed;
        public Visibility FirstLevelPageShowUpgradeTip
        {
            get => firstLevelPageShowUptip;
            set
            {
                firstLevelPageShowUptip = value;
                if (firstLevelPageShowUptip == Visibility.Visible)
                {
                    SecondaryPageShowUpgradeTip = Visibility.Collapsed;
                }
                RaisePropertyChanged("FirstLevelPageShowUpgradeTip");
            }
        }
        private ImageSource qrCodeimage;
        public ImageSource QRDynImage
        {
            get => qrCodeimage;
            set
            {
                qrCodeimage = value;
                RaisePropertyChanged("QRDynImage");
            }
        }
        
        private ShareCodeVO mShareCode;
        /// <summary>
        /// Records when the code arrived and its remaining time, makes sure the content ends with
        /// '?', then builds the QR image from that content and shows the tip text. Example: content
        /// "abc" becomes "abc?". Setting null stores null but keeps the old QR image and tip.
        /// </summary>
        public ShareCodeVO ShareCode
        {
            get => mShareCode;
            set
            {
                mShareCode = value;
                if(mShareCode!= null)
                {
                    mShareCode.storedTime = DateTime.Now;
                    mShareCode.storeDuration = mShareCode.leftTime;
                    if(!mShareCode.content.EndsWith("?"))
                    {
                        mShareCode.content = mShareCode.content + "?";
                    }
                    log.Info("qrcodeurl:" + LogUtil.Base64Log(JsonUtil.toJson(mShareCode) ?? ""));
                    QRDynImage = View.Utils.QRUtil.CreateQrCode(mShareCode.content, true);
                    showqrTipText = Visibility.Visible;
                }
            }
        }

        private Visibility qrTiptext = Visibility.Collapsed;
        public Visibility showqrTipText
        {
            get => qrTiptext;
            set
            {
                qrTiptext = value;
                RaisePropertyChanged("showqrTipText");
            }
        }
        private ScheduledEvent scheduled;
        /// <summary>
        /// When a meeting is already shown, a new one arrives, and the current meeting has not
        /// ended, the new value is dropped and a timer refetches 5 s after the current meeting's
        /// end. Otherwise the value is stored, its title and local time range are formatted, and a
        /// timer refetches 3 s after its end.
        /// </summary>
        public ScheduledEvent ScheduledData
        {
            get => scheduled;
            set
            {
                if (scheduled != null && value !=null)
                {     
                    // Milliseconds until the current meeting's end, measured against Unix epoch
                    // milliseconds in UTC; an end 60000 ms from now gives a 65-second timer.
                    double setTimeOut = scheduled.endTime - DateTime.Now.ToUniversalTime().Subtract(new
                        DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    if (setTimeOut>0)
                    {
                        System.Windows.Threading.DispatcherTimer timers = new System.Windows.Threading.DispatcherTimer();
                        
                        // The interval is clamped to int.MaxValue milliseconds, about 24.8 days.
                        timers.Interval = TimeSpan.FromMilliseconds(Math.Min(setTimeOut + 5000, int.MaxValue));
                        timers.Start();
                        timers.Tick += (sender, args) =>
                        {
                            CallSchedule();
                            timers.Stop();
                        };
                        return;//等定时任务结束之后再去拉取下一场会议
                    }
                }

                scheduled = value;
                RaisePropertyChanged("ScheduledData");
                if (scheduled != null)
                {
                    ScheduMeetingName = scheduled.title;
                    DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    var start1 = start.AddMilliseconds(ScheduledData.startTime);
                    var start2 = start1.ToLocalTime();
                    DateTime staEnd = start.AddMilliseconds(ScheduledData.endTime);
                    DateTime staEnd2 = staEnd.ToLocalTime();

                    var value1 = start2.ToString("yyyy-MM-dd HH:mm");
                    var value2 = staEnd2.ToString("HH:mm");
                    // The start is formatted as yyyy-MM-dd HH:mm and the end as HH:mm, joined by
                    // '~'.
                    ScheduTime = value1 + "~" + value2;
                    // Only the day of the month is compared: an end one calendar day later appends
                    // "+1" and the days resource, while longer spans get no suffix.
                    if (start2.Day != staEnd2.Day)
                    {
                        if (start2.AddDays(1).Day == staEnd2.Day)
                        {
                            ScheduTime = ScheduTime + "+1" + (string)Application.Current.TryFindResource("days");
                        }
                    }
                    ScheduCanShow = true;
                    double setTimeOut = ScheduledData.endTime - DateTime.Now.ToUniversalTime().Subtract(new
                        DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                    // The timer is set only when the end is in the future and less than
                    // int.MaxValue milliseconds away, rather than clamping as above.
                    if(setTimeOut> 0 && setTimeOut< int.MaxValue)
                    {
                        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
                        timer.Interval = TimeSpan.FromMilliseconds(setTimeOut + 3000);
                        timer.Start();
                        timer.Tick += (sender, args) =>
                        {
                            CallSchedule();
                            timer.Stop();
                        };
                    }
                }
                else
                {
                    ScheduCanShow = false;
                }
            }
        }

        /// <summary>
        /// Asks CallService for scheduled meetings from the current time, passed as a Unix
        /// timestamp.
        /// </summary>
        private static void CallSchedule()
        {
            double DataTime = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
            CallService.GetService().GetmeetingSchduler(DataTime);
        }
        private bool schshow;
        public bool ScheduCanShow
        {
            get => schshow;
            set
            {
                schshow = value;
                RaisePropertyChanged("ScheduCanShow");
            }
        }
        private string scName;
        public string ScheduMeetingName
        {
            get => scName;
            set
            {
                scName = value;
                RaisePropertyChanged("ScheduMeetingName");
            }
        }
        private string schTime;
        public string ScheduTime
        {
            get => schTime;
            set
            {
                schTime = value;
                RaisePropertyChanged("ScheduTime");

            }
        }

        /// <summary>
        /// TryFindResource returns null for a missing key, so these fields can start out null.
        /// </summary>
        private BitmapImage imgAvatar188 = (BitmapImage)Application.Current.TryFindResource("imgAvatar188");
        private BitmapImage imgAvatar288 = (BitmapImage)Application.Current.TryFindResource("imgAvatar288");
        private bool isEnAdmin = false;
        /// <summary>
        /// Set once in the constructor from the address info and the login response.
        /// </summary>
        public bool enterpriseAdmin
        {
            get => isEnAdmin;
            set
            {
                isEnAdmin = value;
                RaisePropertyChanged("enterpriseAdmin");
            }
        }

        public BitmapImage ImageAvatar188
        {
            get
            {
                return imgAvatar188;
            }
            set
            {
                if (value != null)
                {
                    imgAvatar188 = value;
                    RaisePropertyChanged("ImageAvatar188");
                }
            }
        }
        public BitmapImage ImageAvatar288
        {
            get
            {
                return imgAvatar288;
                
            }
            set
            {
                if (value != null)
                {
                    imgAvatar288 = value;
                    RaisePropertyChanged("ImageAvatar288");
                }
            }
        }
        private string qrString;
        public string QRString
        {
            get
            {
                return qrString;
            }
            set
            {
                qrString = value;
                RaisePropertyChanged("QRString");
            }
        }


        private BitmapImage pic = View.Utils.Res.GetBitmapImage("imageDefaulConference");
        public BitmapImage CloudMeetingPicture
        {
            get
            {
                return pic;
            }
            set
            {
                pic = value;
                RaisePropertyChanged("CloudMeetingPicture");
            }
        }

        ImageSource weChatQRcode;
        public ImageSource WeChatShareRCdode
        {
            get => weChatQRcode;
            set
            {
                weChatQRcode = value;
                RaisePropertyChanged("WeChatShareRCdode");
            }
        }
        /// <summary>
        /// Clears the backing fields directly, so bindings for history, selection, schedule and
        /// meeting number receive no change notification; only ShowResourcePlatform notifies.
        /// </summary>
        public void ClearDataManagerData()
        {
            selectitem = null;
            callhistory = null;
            scheduled = null;
            mJoinmeetingNumber = null;
            ShowResourcePlatform = false;
        }

        private bool mRetryLogin = false;
        public bool RetryLogon
        {
            get => mRetryLogin;
            set
            {
                mRetryLogin = value;
                RaisePropertyChanged("RetryLogon");
            }
        }
        
        /// <summary>
        /// Has no backing field: reads and writes go straight to AudioService's microphone endpoint
        /// volume scaler.
        /// </summary>
        public int MicVolumnValue
        {
            get => AudioService.GetService().GetMicEndpointVolumeScaler();
            set
            {
                AudioService.GetService().SetMicEndpointVolumeScaler(value);
                RaisePropertyChanged("MicVolumnValue");
            }
        }

        /// <summary>
        /// Has no backing field: reads and writes go straight to AudioService's speaker endpoint
        /// volume scaler.
        /// </summary>
        public int SpkVolumnValue
        {
            get => AudioService.GetService().GetSpeakerEndpointVolumeScaler();
            set
            {
                AudioService.GetService().SetSpeakerEndpointVolumeScaler(value);
                RaisePropertyChanged("SpkVolumnValue");
            }
        }
    
        public double VolumeValue = 100.00;

        /// <summary>
        /// Audio device-change events are passed to the view unchanged.
        /// </summary>
        private void onAudioInDevChanged(MediaDevInfoManaged devInfo)
        {
            view.onAudioInDevChanged(devInfo);
        }

        private void onAudioOutDevChanged(MediaDevInfoManaged devInfo)
        {
            view.onAudioOutDevChanged(devInfo);
        }
    }
}
