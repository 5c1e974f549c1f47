/*
 * Serves as the base WPF call window that creates, reuses and closes the secondary windows of a
 * call: the outgoing-call popup, meeting management, sign/vote/quiz/evaluation dialogs,
 * whiteboard, annotation, content sharing, chat, settings and notices. Each of these is held in a
 * field, and most follow one pattern: an Open or Show method reuses the live instance or builds
 * and wires a new one, and a Close method closes it and usually clears the field. A
 * WM_GETMINMAXINFO hook reads IsFullScreen to decide whether maximizing fills the primary
 * monitor's work area or the whole monitor. Content sharing ties several windows to ContentService
 * and CallService state, so closing the content send window also stops capture and the local
 * content stream and closes the related share windows. Many members are empty virtual hooks for
 * derived windows, and some UI work is posted through the dispatcher or App.RunOnUIThread.
 */
using Newtonsoft.Json;
using FenmeVex.Common;
using FenmeVex.Controls;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.Util;
using FenmeVex.View.Call.UserInteract;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using UICommons.Base;
using WinXYSDK;
using static FenmeVex.Service.ContentScreenService;
using Dialog = FenmeVex.View.PopupWindows.Dialog;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace FenmeVex.View.CallWindows
{
    public class BaseCallWindow : OWindow
    {
        protected static log4net.ILog log = log4net.LogManager.GetLogger("BaseCallWindow");
        /// <summary>
        /// Created in InitCommon, so it stays null when an instance is built through the (name,
        /// isSave) constructor; ShowToast depends on it.
        /// </summary>
        protected Dialog.WindowToastManager mToastManager;
        /// <summary>
        /// Most child dialogs below are shown through this manager rather than by calling Show
        /// directly; like mToastManager it is only created by InitCommon.
        /// </summary>
        protected Dialog.ChildWindowManager mChildWidowManager;
        private WindowInteropHelper mWindowInteropHelper;
        #region OutCallWindow
        protected CallingWindow mOutCallingWindow;
        #endregion

        #region MeetingManagerWindow
        protected MeetingManagerWindow mMeetingManagerWindow;
        #endregion

        #region ContentWindow
        private WhiteboardWindow mWhiteboardWindow;
        private AnnotationWindow mAnnotationWindow;
        /// <summary>
        /// 辅流发送窗口
        /// </summary>
        private ContentSendWindow mContentSendWindow;
        protected ShareContentWindow mShareContentWindow;

        #endregion

        #region ConferenceInteract
        #region Quiz
        private QuizTipWindow mQuizHintDialog;
        private QuizWindow mQuizWindow;
        #endregion

        #region Vote
        private TextDialog mVoteHintDialog;
        private VoteWindow mVoteWindow;
        #endregion

        #region Evaluate
        private CourseEvaluateWindow mEvaluateHintDialog;
        private WebCourseEvaluate mEvaluateWindow;
        #endregion

        #region Sign
        private RegistrationWindow mSignWindow;
        #endregion

        #region StateWindow
        /// <summary>
        /// Used as the Owner of the whiteboard and share-content windows instead of this window
        /// itself.
        /// </summary>
        public Window TipPopWin
        {
            get { return LayoutCell.TipPopWin; }
        }

        /// <summary>
        /// Holds the stacked interaction state bars, each identified by its tag name; built in
        /// InitInteractStateBarWin and rebuilt by ShowInteractStateBar when CheckWindowExist no
        /// longer reports a live window.
        /// </summary>
        private InteractStateBarWin mStateWindow;

        private InteractStateBar mConfMngInteractBar;

        #endregion
        #endregion

        #region configWindow
        private SettingWindow mAudioVidoeSettingWindow;
        #endregion

        #region Chat
        protected MeetingChatWindow mMeetingChatWindow = null;
        /// <summary>
        /// Set from the chat window's message callback and reset to 0 when the chat window closes.
        /// </summary>
        protected int MsgCount = 0;
        private Emoji emojiTransformer = new Emoji();
        #endregion

        /// <summary>
        /// Subscription to the one-second vote countdown; it is disposed when the vote hint dialog
        /// closes or is replaced, which stops the ticks.
        /// </summary>
        private IDisposable mVoteTimer;
        /// <summary>
        /// Captured from the first OpenMeetingChatWindow call only; later calls leave the stored
        /// callback unchanged.
        /// </summary>
        private Action<bool> mChaneBtnChatIsEnable;

        private CameraShareWindow mShareCameraWin;
        private MediaFileShareWindow mMediaShareWin;
        private RegionCaptureWindows mRegionCaptureWindow;
        private ContentSendFailHintWindow mContentSendFailHintWindow;

        protected WaitRoomNotifyWindow mWaitRoomWindow;

        private ContentSafetyTips mContentSafeTipWindow;

        /// <summary>
        /// 共享摄像头配置窗口
        /// </summary>
        private SharingCameraSettingWindow mSharingCameraSettingWindow = null;
        /// <summary>
        /// Read by WmGetMinMaxInfo: true makes a maximize fill the whole primary monitor, false
        /// limits it to the work area. Every state-changing method below sets it before touching
        /// WindowState.
        /// </summary>
        public bool IsFullScreen { get; private set; } = false;

        /// <summary>
        /// Text run inside the timed vote hint message that the countdown rewrites every second;
        /// InitLaunchVoteHintDialog replaces it with a fresh run for each timed vote.
        /// </summary>
        private Run timeRun = new Run();
        /// <summary>
        /// Set by the quiz window's SubmitAnswerSuccessAction callback with the value it reports,
        /// and cleared by ResetSubmitAnswerFlag.
        /// </summary>
        private bool isUserSubmitAnswer = false;

        /// <summary>
        /// Fixed tag for the poor-network bar, so repeated hints update one bar and
        /// HideNetworkQualityHint removes exactly that bar.
        /// </summary>
        private readonly string poorNetWorkTag = "poorNetWork";
        /// <summary>
        /// Set to true each time the content safety tip is opened and cleared only by
        /// ResetShowContentSafeTipWinFlag; IsMeetCheckNameLegalCondition reports its inverse.
        /// </summary>
        public bool HadShowContentSafeTipWin = false;
        /// <summary>
        /// Only this constructor runs InitCommon and hooks Closed and Loaded; the Loaded handler
        /// relies on mStateWindow and mChildWidowManager that InitCommon creates.
        /// </summary>
        public BaseCallWindow() : base("BaseCallWindow", false)
        {
            InitCommon();
            Closed += Windows_Closed;
            Loaded += BaseCallWindow_Loaded;
        }

        /// <summary>
        /// Shows the state bar window once this window has loaded, placed manually because its
        /// position is computed from this window's bounds in UpdateInteractStateBarLocation.
        /// </summary>
        private void BaseCallWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!mStateWindow.IsShowing)
            {
                mChildWidowManager.Show(mStateWindow, WindowStartupLocation.Manual);
            }
        }

        /// <summary>
        /// Runs none of the setup of the parameterless constructor: the toast and child window
        /// managers and the state bar window stay null, and no Closed or Loaded handler is
        /// attached.
        /// </summary>
        public BaseCallWindow(string name, bool isSave = false) : base(name, isSave)
        {

        }

        /// <summary>
        /// Passing null as the filter means every owned window is closed, followed by each tracked
        /// child window in CloseAllChildrenWindow.
        /// </summary>
        private void Windows_Closed(object sender, EventArgs e)
        {

            CloseAllChildrenWindow(null);
        }

        /// <summary>
        /// The hook can only be attached here, after base.OnSourceInitialized, because the native
        /// window handle exists only from this point.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle)?.AddHook(new HwndSourceHook(WindowProc));
        }

        private IntPtr WindowProc(
              IntPtr hwnd,
              int msg,
              IntPtr wParam,
              IntPtr lParam,
              ref bool handled)
        {
            // Only WM_GETMINMAXINFO is acted on; handled stays false and IntPtr.Zero is returned,
            // so every message still goes on to normal processing after the hook edits the
            // structure.
            switch (msg)
            {
                case 0x0024:
                    /* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }

            return IntPtr.Zero;
        }

        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

            // The monitor is always the primary one, found from screen point (0,0), whichever
            // monitor the window is on; if GetMonitorInfo fails the structure is left as Windows
            // supplied it.
            IntPtr hMonitor = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);

            Win32.MONITORINFO monitor_info = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(hMonitor, monitor_info))
            {
                return;
            }


            // lParam points to the MINMAXINFO that Windows will read back, so the structure is
            // copied out, edited and written back in place.
            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));
            mmi.ptMaxPosition.X = monitor_info.rcWork.Left;
            mmi.ptMaxPosition.Y = monitor_info.rcWork.Top;
            // In Normal state the method returns before StructureToPtr, so nothing is written back
            // and Windows keeps its own values.
            if (WindowState == WindowState.Normal)
                return;

            // Full screen uses the whole monitor rectangle, otherwise the work area, which
            // excludes the taskbar. Example: a 1920x1080 primary monitor with a 40-pixel bottom
            // taskbar gives a maximized size of 1920x1080 in full screen and 1920x1040 otherwise.
            if (IsFullScreen)
            {
                mmi.ptMaxSize.X = monitor_info.rcMonitor.Right - monitor_info.rcMonitor.Left;
                mmi.ptMaxSize.Y = monitor_info.rcMonitor.Bottom - monitor_info.rcMonitor.Top;
            }
            else
            {
                mmi.ptMaxSize.X = monitor_info.rcWork.Right - monitor_info.rcWork.Left;
                mmi.ptMaxSize.Y = monitor_info.rcWork.Bottom - monitor_info.rcWork.Top;
            }

            // The final argument frees the old contents before overwriting; MINMAXINFO holds only
            // points, so this only copies the edited values back.
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        #region 弹窗Dialog & Toast
        /// <summary>
        /// The state bar window must exist before Loaded fires, because BaseCallWindow_Loaded reads
        /// mStateWindow.IsShowing without a null check.
        /// </summary>
        private void InitCommon()
        {
            mToastManager = new Dialog.WindowToastManager(this, 16);
            mChildWidowManager = new Dialog.ChildWindowManager(this);
            mWindowInteropHelper = new WindowInteropHelper(this);
            InitInteractStateBarWin();
        }

        public virtual void ShowToast(string message, Dialog.ToastLocation location = Dialog.ToastLocation.Top, long showTime = 3000, EventHandler closedHandler = null)
        {
            // An empty message is logged and dropped; otherwise the toast is built and queued on
            // the UI thread, so this method can be called from any thread.
            if (StringHelper.IsEmpty(message))
            {
                log.Info("Toast message is empty");
                return;
            }
            App.RunOnUIThread(() =>
            {
                Toast toast = Toast.CreateToast(this, message, location, showTime, 32);
                toast.MaxWidth = Res.GetDimension("minCallSessionWindowWidth") - 60; // 解决文本过长时，换行字数过少问题 
                // The text colour comes from the notifyBg resource brush, applied after creation
                // so it overrides the toast's own setting.
                toast.HintTb.Foreground = Res.GetBrush("notifyBg");
                mToastManager.ShowToast(toast);

            });
        }

        public WindowInteropHelper GetWindowInteropHelper()
        {
            return mWindowInteropHelper;
        }
        #endregion

        #region 外呼窗口

        /// <summary>
        /// 显示外呼弹窗
        /// </summary>
        /// <param name="calleeName"></param>
        /// <param name="calleeHeadUrl"></param>
        /// <param name="defaultHeader"></param>
        public virtual void ShowOutCallPopupWindow(string calleeName,
            string calleeHeadUrl,
            BitmapImage defaultHeader,
            Action<OutCallResult> cancelAction)
        {
            // Reuses the popup while CheckWindowExist reports it live and only creates a new one,
            // owned by this window and kept off the taskbar, when it does not. The callee fields
            // and loading animation are then set on its OutCallViewModel data context every time.
            var isCallingWinOpend = WindowHelper.CheckWindowExist<CallingWindow>(mOutCallingWindow);
            log.Info($"--ShowOutCallPopupWindow-- winExist:{isCallingWinOpend}");
            if (!isCallingWinOpend)
            {
                mOutCallingWindow = new CallingWindow()
                {
                    Owner = this,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            }

            var model = (OutCallViewModel)mOutCallingWindow.DataContext;
            model.CalleeName = calleeName;
            model.CalleeHeaderImage = defaultHeader;
            model.CalleeHeaderUrl = calleeHeadUrl;
            // The cancel handler is added with +=, so on a reused popup it runs alongside any
            // handler added by earlier calls.
            model.CancelCallEvent += cancelAction;
            model.LoadAnimationVisibility = Visibility.Visible;
            model.PlayLoadingAnimation = true;

            mOutCallingWindow.Show();
        }

        /// <summary>
        /// 更新通话窗口弹窗位置
        /// </summary>
        public void UpdateOutCallPopupWindowPosition()
        {
            // Centres the popup in the primary work area using its current rendered size. Example:
            // a work area ending at 1920x1040 and a 400x300 popup give Left 760 and Top 370.
            if (mOutCallingWindow != null)
            {
                mOutCallingWindow.Left = SystemParameters.WorkArea.Right / 2 - mOutCallingWindow.ActualWidth / 2;
                mOutCallingWindow.Top = SystemParameters.WorkArea.Bottom / 2 - mOutCallingWindow.ActualHeight / 2;
            }
        }

        /// <summary>
        /// 关闭外呼窗口
        /// </summary>
        public virtual void CloseOutCallPopupWindow()
        {
            log.Info("--CloseOutCallPopupWindow--");
            // Clearing the field makes the next ShowOutCallPopupWindow build a new popup instead
            // of reusing the closed one.
            mOutCallingWindow?.Close();
            mOutCallingWindow = null;
        }

        /// <summary>
        /// 给外呼窗口外层border设置子元素的内容
        /// </summary>
        /// <param name="element"></param>
        public virtual void SetOutCallBorderChild(FrameworkElement element)
        {
            // 外呼窗口视图不一样，在其中的子类实现  
        }
        #endregion

        #region MeetingManagerWindow
        /// <summary>
        /// 主讲人提示条
        /// </summary>
        public virtual void ShowReminderBar()
        {


        }

        /// <summary>
        /// 主讲人提示条-隐藏
        /// </summary>
        public virtual void HideReminderBar()
        {

        }

        /// <summary>
        /// 弹出主讲人进入提示
        /// </summary>
        /// <param name="info">进入房间主讲人的名字</param>
        public virtual void AddReminderInfo(string info)
        {

        }

        /// <summary>
        /// 弹出主讲人离开提示
        /// </summary>
        /// <param name="info">离开房间主讲人的名字</param>
        public virtual void LeaveReminderInfo(string info)
        {


        }

        /// <summary>
        /// 主讲人提示的UI位置更新
        /// </summary>
        public virtual void UpdateReminderPosition()
        {


        }

        public virtual void ClearAllReminder()
        {

        }

        /// <summary>
        /// 打开会议管理界面
        /// </summary>
        /// <param name="isLiveControl"></param>
        /// <param name="isHostMyMeeting">是否是主持人参会</param>
        public virtual void OpenMeetingManagerWindow(bool isLiveControl,
            bool isHostMyMeeting = false)
        {
            // The waiting-room notice is hidden first. The management browser is loaded only when
            // a new window is created, so reopening keeps the page already loaded and just
            // restores the window from a minimized or maximized state.
            mWaitRoomWindow?.HideWindow();
            if (!WindowHelper.CheckWindowExist<MeetingManagerWindow>(mMeetingManagerWindow))
            {
                mMeetingManagerWindow = new MeetingManagerWindow();
                mMeetingManagerWindow.Show();
                mMeetingManagerWindow.OpenMeetingMgrWebBrowser(isLiveControl, isHostMyMeeting);
            }
            if (mMeetingManagerWindow.WindowState != WindowState.Normal)
            {
                mMeetingManagerWindow.WindowState = WindowState.Normal;
            }
            mMeetingManagerWindow.Show();
        }

        /// <summary>
        /// 关闭会议管理界面
        /// </summary>
        public virtual void CloseMeetingManagerWindow()
        {
            mMeetingManagerWindow?.Close();
            mMeetingManagerWindow = null;
        }

        /// <summary>
        /// Lets callers test for a live management window without touching the field.
        /// </summary>
        public bool CheckMeetingMgrWinExist()
        {
            return WindowHelper.CheckWindowExist<MeetingManagerWindow>(mMeetingManagerWindow);
        }
        #endregion
        /// <summary>
        /// The base only drops the full-screen flag so that a later maximize is limited to the work
        /// area; derived windows add the actual closing.
        /// </summary>
        public virtual void CloseCallWindow()
        {
            IsFullScreen = false;
        }

        public void MinCallWindow()
        {
            IsFullScreen = false;
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Leaving full screen first resizes the window to the work area, then clears IsFullScreen
        /// before maximizing, so the WM_GETMINMAXINFO hook computes the work-area size rather than
        /// the whole monitor.
        /// </summary>
        public void MaxCallWindow()
        {
            if (IsFullScreen)
            {
                WindowStateToMax();
            }
            IsFullScreen = false;
            this.WindowState = WindowState.Maximized;
            UpdateWindowToolbarState(false);
        }

        /// <summary>
        /// Clears full screen before returning to Normal, then tells the toolbar hook that the
        /// window is in normal state.
        /// </summary>
        public void NormalCallWindow()
        {
            IsFullScreen = false;
            this.WindowState = WindowState.Normal;
            UpdateWindowToolbarState(true);
        }

        public event Action NormalEvent;
        /// <summary>
        /// Subscribers to NormalEvent run first, then the window is shown again and brought to the
        /// front after sharing ends.
        /// </summary>
        public void NormalWindowAfterExitShare()
        {
            NormalEvent?.Invoke();
            Show();
            this.Activate();
        }

        /// <summary>
        /// IsFullScreen is set before any resize so the WM_GETMINMAXINFO hook answers with the
        /// whole monitor. If the window is already maximized, setting WindowState again changes
        /// nothing, so the window is resized directly to the monitor bounds instead.
        /// </summary>
        public void FullScreenCallWindow()
        {
            IsFullScreen = true;
            if (WindowState == WindowState.Maximized)
            {
                Win32.POINT ptCursor;
                Win32.GetCursorPos(out ptCursor);
                // The cursor position is read but the monitor is still taken from point (0,0),
                // which is the primary monitor; if its info cannot be read the method returns
                // before the toolbar update.
                IntPtr hMonitor_Cursor = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);

                Win32.MONITORINFO monitor_info = new Win32.MONITORINFO();
                if (!Win32.GetMonitorInfo(hMonitor_Cursor, monitor_info))
                    return;

                // Places the window at the primary monitor's full rectangle. Example: a 1920x1080
                // primary monitor gives position (0,0) and size 1920x1080, taskbar area included.
                Win32.SetWindowPos((new WindowInteropHelper(this)).Handle, new IntPtr(0)
                    , monitor_info.rcMonitor.Left
                    , monitor_info.rcMonitor.Top
                    , monitor_info.rcMonitor.Right - monitor_info.rcMonitor.Left
                    , monitor_info.rcMonitor.Bottom - monitor_info.rcMonitor.Top
                    , (uint)0x0040);
            }
            else
            {
                this.WindowState = WindowState.Maximized;
            }

            UpdateWindowToolbarState(false);
        }

        /// <summary>
        /// Resizes the window to the primary monitor's work area without changing WindowState; it
        /// does nothing if the monitor info cannot be read or the window has no handle yet.
        /// </summary>
        private void WindowStateToMax()
        {
            Win32.POINT ptCursor;
            Win32.GetCursorPos(out ptCursor);
            IntPtr hMonitor_Cursor = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);

            Win32.MONITORINFO monitor_info = new Win32.MONITORINFO();

            IntPtr windowHandle = (new WindowInteropHelper(this)).Handle;

            if (!Win32.GetMonitorInfo(hMonitor_Cursor, monitor_info) || System.IntPtr.Zero == windowHandle)
            {
                return;
            }

            Win32.SetWindowPos((new WindowInteropHelper(this)).Handle, new IntPtr(0)
                   , monitor_info.rcWork.Left
                   , monitor_info.rcWork.Top
                   , monitor_info.rcWork.Right - monitor_info.rcWork.Left
                   , monitor_info.rcWork.Bottom - monitor_info.rcWork.Top
                   , (uint)0x0040);
        }

        public virtual void UpdateWindowToolbarState(bool isNormalState)
        {
        }
        #region SmallWindow

        public virtual void CreateSmallwindow(WindowPositionStatus wps, bool defaultHolding = false)
        {

        }

        #endregion

        #region ConferenceInteract

        /// <summary>
        /// ShowDialog blocks until the user answers, so the result read afterwards is final; the
        /// window is closed before the callback runs.
        /// </summary>
        public virtual void ShowEndLeaveMeetingWindow(Action<EndCallWindowResult> resultAction)
        {
            EndCallWindow window = new EndCallWindow();
            mChildWidowManager.ShowDialog(window, WindowStartupLocation.CenterOwner);

            window.Close();
            resultAction?.Invoke(window.Result);
        }

        public virtual void ShowExitMeetingWindow(Action<EndCallWindowResult> resultAction)
        {
            TipWindow window = new TipWindow(Res.GetString("Exitthemeeting"), Res.GetString("ExitthemeetingTip"));
            window.DataContext = DataContext;
            mChildWidowManager.ShowDialog(window, WindowStartupLocation.CenterOwner);

            window.Close();
            // Only the confirm result maps to LEAVE; any other way of closing the tip, including
            // the close button, maps to CANCEL.
            resultAction?.Invoke(window.tipWindowResult == TipWindowResult.RET_CONFIRM ? EndCallWindowResult.LEAVE : EndCallWindowResult.CANCEL);
        }

        /// <summary>
        /// Closes the sign, quiz, vote and evaluation windows and their hint dialogs, but leaves
        /// the fields set; the Show methods below test IsClosed or CheckWindowExist, so they
        /// rebuild on next use.
        /// </summary>
        public void CloseAllConfInteractWindow()
        {
            mSignWindow?.Close();
            mQuizHintDialog?.Close();
            mQuizWindow?.Close();
            mVoteHintDialog?.Close();
            mVoteWindow?.Close();
            mEvaluateHintDialog?.Close();
            mEvaluateWindow?.Close();
        }

        /// <summary>
        /// Always replaces any open sign window with a new one built with true, unlike
        /// ShowLaunchSignWindow which reuses a live window.
        /// </summary>
        public void ShowStopSignWindow(ConfMgmtVoteSignature signature = null)
        {
            CloseSignWindow();
            mSignWindow = new RegistrationWindow(true);
            mSignWindow.SetVo(signature);
            mChildWidowManager.Show(mSignWindow);
        }


        /// <summary>
        /// 发起签到
        /// </summary>
        /// <param name="signature">签到详情</param>
        /// <param name="interactEvent">交互事件</param>
        /// <param name="showInteractBarAction">显示会议交互条</param>
        public void ShowLaunchSignWindow(ConfMgmtVoteSignature signature = null, Action<ConfMgmtInteractResult> interactEvent = null,
            Action showInteractBarAction = null, Action<VoteQuizStatus> updateSignStateAction = null)
        {
            // The signature and the sign-state callback are applied only when a new window is
            // built; a reused window keeps its original values.
            if (!WindowHelper.CheckWindowExist<RegistrationWindow>(mSignWindow))
            {
                mSignWindow = new RegistrationWindow(false);
                mSignWindow.UpdateSignState = updateSignStateAction;
                mSignWindow.SetVo(signature);
            }

            // A null interactEvent keeps the existing handler, but ShowInteractBarAction is always
            // replaced, so passing null clears it.
            if (interactEvent != null)
            {
                mSignWindow.InteractEvent = interactEvent;
            }

            mSignWindow.ShowInteractBarAction = showInteractBarAction;

            mChildWidowManager.Show(mSignWindow);
        }

        public void CloseSignWindow()
        {
            mSignWindow?.Close();
            mSignWindow = null;
        }

        public void HideSignWindow()
        {
            mSignWindow?.Hide();
        }

        public void ShowConfSignResult(SignResponse response)
        {
        }

        public void ShowStopSignWindow()
        {
        }
        #endregion

        #region Vote
        public void ShowLaunchVoteHintDialog(bool isTimerVote, int time, Action<ConfMgmtInteractResult> interactAction = null)
        {
            // The dialog is rebuilt before the timer is created, because rebuilding disposes the
            // previous mVoteTimer; creating the timer first would dispose the new one.
            InitLaunchVoteHintDialog(time, isTimerVote, interactAction);
            if (isTimerVote)
            {
                // Interval with Take(time) emits t = 0 to time-1, one per second, on the
                // dispatcher. Example with time = 60: the run starts at 60 seconds, after one
                // second t = 0 shows 59, t = 58 shows 1, and t = 59 closes the dialog and reports
                // TimeCountDown. With time = 0 no tick is emitted.
                mVoteTimer = Observable.Interval(TimeSpan.FromSeconds(1)).Take(time).ObserveOnDispatcher()
                    .SubscribeOnDispatcher().XySubscribe(t =>
                    {
                        if (t == (time - 1))
                        {
                            mVoteHintDialog.Close();
                            interactAction?.Invoke(ConfMgmtInteractResult.TimeCountDown);
                        }
                        else
                        {
                            timeRun.Text = UICommons.Base.Utils.FormatPeroid(time - 1 - t);
                        }
                    });
            }
            mChildWidowManager.Show(mVoteHintDialog);
        }

        private void InitLaunchVoteHintDialog(int time, bool isTimerVote = false, Action<ConfMgmtInteractResult> interactAction = null)
        {
            // Any previous vote hint dialog is closed and its timer disposed before the fields are
            // replaced.
            CloseVoteHintDialog();
            mVoteHintDialog = new TextDialog();
            mVoteHintDialog.IsCanMoveWindow = true;
            mVoteHintDialog.TitleTb.Text = Res.GetString("Vote");
            mVoteHintDialog.MinButton.Visibility = Visibility.Collapsed;
            // Closing the dialog through its close action reports CloseHintDialog, while the right
            // button reports ClickHintDialogPartake; the left button is hidden, so these are the
            // only two choices.
            mVoteHintDialog.CloseAction += () =>
            {
                interactAction?.Invoke(ConfMgmtInteractResult.CloseHintDialog);
            };
            mVoteHintDialog.HintTitleTb.Text = Res.GetString("VoteLaunchByHost");
            mVoteHintDialog.RightBtn.Content = Res.GetString("VoteStart"); ;
            mVoteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            mVoteHintDialog.RightButtonAction += () =>
            {

                interactAction?.Invoke(ConfMgmtInteractResult.ClickHintDialogPartake);
            };

            // However the dialog closes, including the countdown closing it, the timer
            // subscription is disposed so no further ticks write to the dialog.
            mVoteHintDialog.Closed += (s, e) =>
            {
                mVoteTimer?.Dispose();
            };
            // A timed vote builds the message from inline runs so that only timeRun changes each
            // second; an untimed vote sets plain text instead.
            if (isTimerVote)
            {
                mVoteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteEndRemind")));
                timeRun = new Run() { Foreground = Res.ToBrush("#FF3976FF") };
                timeRun.Text = UICommons.Base.Utils.FormatPeroid(time);
                mVoteHintDialog.HintMsgTb.Inlines.Add(timeRun);
                mVoteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("CommonTextComma")));
                mVoteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteClickToComplete")));
            }
            else
            {
                mVoteHintDialog.HintMsgTb.Text = Res.GetString("VoteClickToStart");
            }

        }


        public void ShowStopVoteHintDialog(long endUtcTime = 0)
        {
            CloseVoteHintDialog();
            mVoteHintDialog = new TextDialog();
            mVoteHintDialog.IsCanMoveWindow = true;
            mVoteHintDialog.TitleTb.Text = Res.GetString("Vote");
            mVoteHintDialog.HintTitleTb.Text = Res.GetString("VoteEnded");
            mVoteHintDialog.MinButton.Visibility = Visibility.Collapsed;
            mVoteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteHostAt")));
            mVoteHintDialog.RightBtn.Content = Res.GetString("VoteStart");

            // endUtcTime is milliseconds since the Unix epoch in UTC, converted to local time for
            // display. Example: 3600000 is 01:00:00 UTC, shown as 09:00:00 on a machine at UTC+8.
            DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

            DateTime dt = TimeZone.CurrentTimeZone.ToLocalTime(startTime.AddMilliseconds(endUtcTime));
            Run timeRun1 = new Run()
            {
                Text = dt.ToString("HH:mm:ss"),
                Foreground = Res.ToBrush("#FF3976FF")
            };
            mVoteHintDialog.HintMsgTb.Inlines.Add(timeRun1);
            // The trailing "VoteEnd" text is appended only for the two Chinese locales, which
            // place it after the time; other languages end the sentence at the time.
            if (LanguageService.GetService().CurrentLanguageInfo.Code == "zh-CN" || LanguageService.GetService().CurrentLanguageInfo.Code == "zh-TW")
            {
                mVoteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteEnd")));
            }
            mVoteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            mVoteHintDialog.RightBtn.Content = Res.GetString("CommonTextKnow");
            mChildWidowManager.Show(mVoteHintDialog);
        }

        public void ShowVotePublishResultHintWindow(Action<ConfMgmtInteractResult> interactAction = null)
        {
            CloseVoteHintDialog();
            mVoteHintDialog = new TextDialog();
            mVoteHintDialog.IsCanMoveWindow = true;
            mVoteHintDialog.TitleTb.Text = Res.GetString("VoteResult");
            mVoteHintDialog.MinButton.Visibility = Visibility.Collapsed;
            mVoteHintDialog.CloseAction += () =>
            {
                interactAction?.Invoke(ConfMgmtInteractResult.CloseHintDialog);
            };
            mVoteHintDialog.RightButtonAction += () =>
            {
                interactAction?.Invoke(ConfMgmtInteractResult.ClickHintDialogPartake);
            };
            mVoteHintDialog.HintTitleTb.Text = Res.GetString("VotePublishResultByHost");
            mVoteHintDialog.HintMsgTb.Inlines.Add(new Run(Res.GetString("VoteClickToViewResult")));
            mVoteHintDialog.LeftBtn.Visibility = Visibility.Collapsed;
            mVoteHintDialog.RightBtn.Content = Res.GetString("CommonTextViewResult");
            mChildWidowManager.Show(mVoteHintDialog);
        }

        public void CloseVoteHintDialog()
        {
            // Closes only a dialog that is still open, then always disposes the timer, so this is
            // harmless to call when no dialog exists.
            if ((mVoteHintDialog != null) && (!mVoteHintDialog.IsClosed))
            {
                mVoteHintDialog.Close();
            }
            mVoteTimer?.Dispose();
        }


        public void ShowVoteWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null)
        {
            ShowVoteWindowByTag(url, 0, interactAction);
        }

        /// <summary>
        /// Tag 0 is used by ShowVoteWindow and 1 by ShowVoteResultWindow. The URL and the close
        /// callback are applied only when a new window is built, so a reused window keeps its page
        /// and callback and only its tag changes.
        /// </summary>
        private void ShowVoteWindowByTag(string url = null, int tag = 0, Action<ConfMgmtInteractResult> interactAction = null)
        {
            if ((mVoteWindow == null) || (mVoteWindow.IsClosed))
            {
                mVoteWindow = new VoteWindow();
                mVoteWindow.CloseEvent += () =>
                {
                    interactAction?.Invoke(ConfMgmtInteractResult.HidePartakePage);
                };
                mChildWidowManager.Show(mVoteWindow);
                if (!string.IsNullOrEmpty(url))
                {
                    mVoteWindow.SetContentUrl(url);
                }
            }
            mVoteWindow.SetTag(tag);
            mChildWidowManager.Show(mVoteWindow);
        }

        public void HideVoteWindow()
        {
            // Has no null check, so it requires ShowVoteWindow or ShowVoteResultWindow to have
            // created the window first.
            mVoteWindow.Hide();
        }

        public void CloseVoteWindow()
        {
            if ((mVoteWindow != null) && (!mVoteWindow.IsClosed))
            {
                mVoteWindow.Close();
            }
        }

        public void ShowVoteResultWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null)
        {
            ShowVoteWindowByTag(url, 1, interactAction);
        }
        #endregion

        #region Quiz
        public void ShowLaunchQuizHintDialog(ConfMgmtVoteSignature signature = null, Action<ConfMgmtInteractResult> interactAction = null)
        {
            ShowQuizHintDialog(signature, interactAction);
        }

        public void ShowStopQuizHintDialog(ConfMgmtVoteSignature signature = null, Action<ConfMgmtInteractResult> interactAction = null)
        {
            ShowQuizHintDialog(signature, interactAction);
        }

        /// <summary>
        /// Both the launch and stop hint variants end here and always replace the dialog; the
        /// dialog is shown before SetVo, and a null quiz leaves it without data.
        /// </summary>
        private void ShowQuizHintDialog(ConfMgmtVoteSignature quiz, Action<ConfMgmtInteractResult> interactAction)
        {
            CloseQuizHintDialog();
            mQuizHintDialog = new QuizTipWindow();
            mQuizHintDialog.DataContext = DataContext;
            mQuizHintDialog.InteractEvent += interactAction;
            mChildWidowManager.Show(mQuizHintDialog);
            if (quiz != null)
            {
                mQuizHintDialog.SetVo(quiz);
            }

        }

        public bool CheckQuizWindowExist()
        {
            return WindowHelper.CheckWindowExist<QuizWindow>(mQuizWindow);
        }

        /// <summary>
        /// The answer callback and URL are set only on creation. A non-null action replaces
        /// InteractEvent, but cancelAction is applied afterwards, so true clears the handler even
        /// when an action was passed in the same call.
        /// </summary>
        public void ShowQuizWindow(string url = null, Action<ConfMgmtInteractResult> action = null, bool cancelAction = false)
        {
            if ((mQuizWindow == null) || (mQuizWindow.IsClosed))
            {
                mQuizWindow = new QuizWindow();
                mQuizWindow.SubmitAnswerSuccessAction = res =>
                {
                    isUserSubmitAnswer = res;
                };
                mChildWidowManager.Show(mQuizWindow);
                if (!string.IsNullOrEmpty(url))
                {
                    mQuizWindow.SetContentUrl(url);
                }
            }
            if (action != null)
            {
                mQuizWindow.InteractEvent = action;
            }

            if (cancelAction)
            {
                mQuizWindow.InteractEvent = null;
            }

            mChildWidowManager.Show(mQuizWindow);
        }

        /// <summary>
        /// A window built here gets no answer callback, and the result handler is added with +=, so
        /// it runs alongside any handler the window already had.
        /// </summary>
        public void ShowQuizResultWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null)
        {
            if (!WindowHelper.CheckWindowExist<QuizWindow>(mQuizWindow))
            {
                mQuizWindow = new QuizWindow();
                mChildWidowManager.Show(mQuizWindow);
                if (!string.IsNullOrEmpty(url))
                {
                    mQuizWindow.SetContentUrl(url);
                }
            }

            mQuizWindow.TitleTb.Text = Res.GetString("QuizResult");
            if (interactAction != null)
            {
                mQuizWindow.InteractEvent += interactAction;
            }
            mChildWidowManager.Show(mQuizWindow);
        }

        public void CloseQuizHintDialog()
        {
            // The field is cleared only when an open dialog is closed; an already closed dialog
            // stays referenced until the next dialog replaces it.
            if ((mQuizHintDialog != null) && (!mQuizHintDialog.IsClosed))
            {
                mQuizHintDialog.Close();
                mQuizHintDialog = null;
            }
        }

        /// <summary>
        /// The dialog is shown before AnswerPublish fills it, and the handler is attached last.
        /// </summary>
        public void ShowQuizPublishResultHintDialog(ConfMgmtAnswerPublish publish, Action<ConfMgmtInteractResult> interactAction)
        {
            CloseQuizHintDialog();
            mQuizHintDialog = new QuizTipWindow();
            mChildWidowManager.Show(mQuizHintDialog);
            mQuizHintDialog.AnswerPublish(publish);
            mQuizHintDialog.InteractEvent += interactAction;
        }

        public void HideQuizWindow()
        {
            mQuizWindow?.Hide();
        }

        public void CloseQuizWindow()
        {
            if ((mQuizWindow != null) && (!mQuizWindow.IsClosed))
            {
                mQuizWindow.Close();
            }
        }
        public bool IsQuizWindowShowing()
        {
            // False when no quiz window was ever created.
            return mQuizWindow != null && mQuizWindow.IsShowing;
        }
        /// <summary>
        /// 重置answer
        /// </summary>
        public void ResetSubmitAnswerFlag()
        {
            isUserSubmitAnswer = false;
        }

        /// <summary>
        /// 是否answer提交 true 提交过  false  没有提交过
        /// </summary>
        public bool IsUserSubmitAnswer()
        {
            return isUserSubmitAnswer;
        }

        /// <summary>
        /// Always replaces the quiz window. The time is handed to the page through TellH5TimeIsEnd
        /// only once its web content has loaded, since the page cannot receive it earlier.
        /// </summary>
        public void ShowAutoSubAnswerQuizWin(string url, long time)
        {
            CloseQuizWindow();
            mQuizWindow = new QuizWindow();
            mQuizWindow.SubmitAnswerSuccessAction = res =>
            {
                isUserSubmitAnswer = res;
            };
            mQuizWindow.WebContentLoaded = () =>
            {
                TellH5TimeIsEnd(time);
            };
            mChildWidowManager.Show(mQuizWindow);
            if (!string.IsNullOrEmpty(url))
            {
                mQuizWindow.SetContentUrl(url);
            }
        }

        /// <summary>
        /// Does nothing when no quiz window exists.
        /// </summary>
        public void TellH5TimeIsEnd(long time)
        {
            mQuizWindow?.TellH5TimeIsEnd(time);
        }

        #endregion

        #region CourseEvaluate

        /// <summary>
        /// Any earlier hint dialog is closed first; the new one shares this window's DataContext.
        /// </summary>
        public void ShowCourseEvaluateHintDialog(ConfMgmtVoteSignature signature, Action<ConfMgmtInteractResult> interactAction)
        {
            CloseCourseEvaluateHintDialog();
            mEvaluateHintDialog = new CourseEvaluateWindow(DataContext);
            mEvaluateHintDialog.SetVo(signature);
            mEvaluateHintDialog.InteractEvent += interactAction;
            mChildWidowManager.Show(mEvaluateHintDialog);
        }

        public void CloseCourseEvaluateHintDialog()
        {
            // Only a dialog that is currently showing is closed, and the field is not cleared.
            if (mEvaluateHintDialog != null && mEvaluateHintDialog.IsShowing)
            {
                mEvaluateHintDialog.Close();
            }
        }

        /// <summary>
        /// The interact handler and URL are applied only on creation, while updateInteractState is
        /// replaced on every call, so null clears it.
        /// </summary>
        public void ShowCourseEvaluateWindow(string url = null,
            Action<ConfMgmtInteractResult> interactAction = null,
            Action<VoteQuizStatus> updateInteractState = null)
        {
            if (!WindowHelper.CheckWindowExist<WebCourseEvaluate>(mEvaluateWindow))
            {
                mEvaluateWindow = new WebCourseEvaluate();
                if (interactAction != null)
                {
                    mEvaluateWindow.InteractEvent += interactAction;
                }

                mChildWidowManager.Show(mEvaluateWindow);
                if (!string.IsNullOrEmpty(url))
                {
                    mEvaluateWindow.SetContentUrl(url);
                }
            }

            mEvaluateWindow.UpdateInteractState = updateInteractState;
            mChildWidowManager.Show(mEvaluateWindow);
        }

        public void CloseCurseEvaluateWindow()
        {
            mEvaluateWindow?.Close();
            mEvaluateWindow = null;
        }

        public void HideCurseEvaluateWindow()
        {
            mEvaluateWindow?.Hide();
        }

        #endregion

        #region ConferenceStateBar

        /// <summary>
        /// The owner's size, state and location handlers are attached only after the bar window
        /// loads, so the first position update has a real window to move; they are removed on
        /// Unload. Removing with a new delegate works because delegates with the same target and
        /// method compare equal.
        /// </summary>
        private void InitInteractStateBarWin()
        {
            mStateWindow = new InteractStateBarWin();
            mStateWindow.Loaded += new RoutedEventHandler((sender, args) =>
            {
                UpdateInteractStateBarLocation(sender, args);
                this.SizeChanged += new SizeChangedEventHandler(UpdateInteractStateBarLocation);
                this.StateChanged += new EventHandler(UpdateInteractStateBarLocation);
                this.LocationChanged += new EventHandler(UpdateInteractStateBarLocation);
            });
            mStateWindow.Unloaded += new RoutedEventHandler((sender, args) =>
            {
                this.SizeChanged -= new SizeChangedEventHandler(UpdateInteractStateBarLocation);
                this.StateChanged -= new EventHandler(UpdateInteractStateBarLocation);
                this.LocationChanged -= new EventHandler(UpdateInteractStateBarLocation);
            });
        }

        /// <summary>
        /// The work is posted to the dispatcher, so the bar appears later and callers on any thread
        /// can use this. A bar with the same tag is updated rather than duplicated, and the bar
        /// window is rebuilt and shown if needed.
        /// </summary>
        public void ShowInteractStateBar(string tagName, string hintText, bool isShowOperateButton = false, string operateText = "",
            RoutedEventHandler operateAction = null,
            Visibility iconVisibility = Visibility.Collapsed,
            ImageSource iconSource = null,
            string notOmitText = "",
            TextWrapping wrapping = TextWrapping.NoWrap,
            bool isTextTrimming = false)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                // If a CheckOnHoldState subscriber reports that the call is on hold, the request
                // is logged and dropped; with no subscriber the result counts as not on hold.
                if (CheckOnHoldState?.Invoke() ?? false)
                {
                    log.Info($"--ShowInteractStateBar-- tagname:{tagName},isOnhold:true");
                    return;
                }
                if (!WindowHelper.CheckWindowExist<InteractStateBarWin>(mStateWindow))
                {
                    InitInteractStateBarWin();
                }
                var bar = CrerateOrUpdateInteractBar(tagName, hintText, isShowOperateButton, operateText, operateAction, iconVisibility,
                    iconSource, notOmitText, wrapping, isTextTrimming);


                // A false result is only logged; the window is still shown below.
                var resultAdd = mStateWindow.AddOrShowInteractStateBar(bar);

                if (!resultAdd)
                {
                    log.Error($"--AddInteractStateBar error-- hintText:{hintText},operateText:{operateText}");
                }

                if (!mStateWindow.IsShowing)
                {
                    mChildWidowManager.Show(mStateWindow, WindowStartupLocation.Manual);
                }
            }));
        }



        public void RemoveInteractStateBar(string tagName)
        {
            mStateWindow?.RemoveInteractStateBar(tagName);
        }

        public void HideInteractStateBar(string tagName)
        {
            var bar = mStateWindow?.FindChildBarByTagName(tagName);
            if (bar != null)
            {
                bar.Visibility = Visibility.Collapsed;
            }
        }

        private InteractStateBar CrerateOrUpdateInteractBar(string tagName, string hintText, bool isShowOperateButton, string operateText,
            RoutedEventHandler operateAction,
            Visibility iconVisibility = Visibility.Collapsed, ImageSource iconSource = null, string notOmitText = "",
            TextWrapping Wrapping = TextWrapping.NoWrap, bool isTextTrimming = false)
        {

            // Finding the bar by tag makes this an update for a tag already shown, so only the
            // values passed in overwrite its current settings.
            InteractStateBar bar = mStateWindow.FindChildBarByTagName(tagName) ?? new InteractStateBar();


            bar.HorizontalAlignment = HorizontalAlignment.Left;
            bar.Tag = tagName;
            // An empty hint text or operate text keeps the bar's previous value, while the button
            // and icon visibility, wrapping and trimming are always reset from the arguments.
            if (!string.IsNullOrEmpty(hintText))
            {
                bar.HintText = hintText;
            }
            if (!string.IsNullOrWhiteSpace(notOmitText))
            {
                bar.NotOmitHintText = notOmitText;
            }
            bar.OperateBtnVisibility = isShowOperateButton ? Visibility.Visible : Visibility.Collapsed;
            if (!string.IsNullOrEmpty(operateText))
            {
                bar.OperateButtonContent = operateText;
            }
            if (operateAction != null)
            {
                // The click handler is added with +=, so an updated bar also keeps handlers added
                // by earlier calls for the same tag.
                bar.OperateClick += operateAction;
            }
            bar.StateImageVisibility = iconVisibility;
            // Supplying an icon source forces the icon visible even when iconVisibility says
            // Collapsed.
            if (iconSource != null)
            {
                bar.StateImageSource = iconSource;
                bar.StateImageVisibility = Visibility.Visible;
            }
            bar.TextWrap = Wrapping;
            bar.IsTextTrimming = isTextTrimming;

            return bar;
        }

        /// <summary>
        /// Skipped while minimized, so the bars do not follow the off-screen minimized bounds; the
        /// two numbers are passed straight to the bar window.
        /// </summary>
        private void UpdateInteractStateBarLocation(object sender, EventArgs args)
        {
            if (WindowState == WindowState.Minimized)
            {
                return;
            }
            mStateWindow?.UpdatePositinByOwner(this, 6, 36);
        }

        public void HideInteractState()
        {
            mStateWindow?.Hide();
        }
        #endregion

        #region ContentWindow
        #region WhiteboardWindow
        /// <summary>
        /// The service flag is cleared before opening. A live window is reused and Reset to the new
        /// size on every call; its Closed and toolbar handlers are attached only on creation.
        /// </summary>
        public void OpenWhiteboardWindow(int width, int height, string businessName, string whiteBoardName)
        {
            WhiteboardService.GetService().WhiteboardCloseBySelf = false;
            if ((mWhiteboardWindow == null) || (mWhiteboardWindow.IsClosed))
            {
                mWhiteboardWindow = new WhiteboardWindow(businessName, whiteBoardName);
                mWhiteboardWindow.Closed += MWhiteboardWindow_Closed;

                mWhiteboardWindow.Owner = TipPopWin;

                mWhiteboardWindow.BActiveUCToolBarChanged += SetbActiveUCToolBar;
            }
            mWhiteboardWindow.Reset(width, height);
            mWhiteboardWindow.Show();
        }

        /// <summary>
        /// When no content stream type is active the content send window is closed too; then the
        /// call window is restored and the whiteboard close is repeated on the already closing
        /// window.
        /// </summary>
        private void MWhiteboardWindow_Closed(object sender, EventArgs e)
        {
            if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.NONE)
            {
                CloseContentSendWindow();
            }

            NormalWindowAfterExitShare();

            CloseWhiteboardWindow();
        }

        public void CloseWhiteboardWindow()
        {
            mWhiteboardWindow?.Close();
        }

        public Window GetWhiteboardWindow()
        {
            return mWhiteboardWindow;
        }

        public event Action ParentWindowResumeEvent;

        public void ParentWindowResume()
        {
            ParentWindowResumeEvent?.Invoke();
        }

        public void SetWhiteBoardPauseState(bool isPaused)
        {
            if (WindowHelper.CheckWindowExist<WhiteboardWindow>(mWhiteboardWindow))
            {
                mWhiteboardWindow.SetPauseState(isPaused);
            }
        }

        public void OnWhiteboardLineDrawed(DrawLineResponseData data)
        {
            if (WindowHelper.CheckWindowExist<WhiteboardWindow>(mWhiteboardWindow))
            {
                mWhiteboardWindow.onWhiteboardLineDrawed(data);
            }
        }

        public void OnWhiteboardAllLinesCleared()
        {
            if (WindowHelper.CheckWindowExist<WhiteboardWindow>(mWhiteboardWindow))
            {
                mWhiteboardWindow.onWhiteboardAllLinesCleared();
            }
        }

        public void UpdateWhiteboardWindowAnnotationEnable(bool enable)
        {
            if (mWhiteboardWindow != null)
            {
                mWhiteboardWindow.IsAnnotationEnabled = enable;
            }
        }
        #endregion

        #region SmallWindow
        public void ExitSmallWindow()
        {


        }

        public void onHoldMedia(int callIndex, bool isNeed)
        {
        }

        public event Func<bool> CheckOnHoldState;
        #endregion

        #region AnnotationWindow
        /// <summary>
        /// Reports false when no annotation window was ever created.
        /// </summary>
        public bool IsAnnotationWindowLoaded()
        {
            if (mAnnotationWindow == null)
            {
                return false;
            }
            return mAnnotationWindow.IsLoaded;
        }

        public void SetAnnotationWindowSize(Rect rect)
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.SetWindowSize(rect);
            }
        }

        public WindowInteropHelper GetAnnoationWindowInteropHelper()
        {
            return new WindowInteropHelper(mAnnotationWindow);
        }

        public void SwitchAnnoWinToolBar()
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.SwitchToobar();
            }
        }

        public Visibility GetAnnotationWindowVisibility()
        {
            return mAnnotationWindow?.Visibility ?? Visibility.Collapsed;
        }

        public void UpdateAnnotationWindowVisibility(Visibility visibility)
        {
            if (mAnnotationWindow != null)
            {
                mAnnotationWindow.Visibility = visibility;
            }
        }

        public void CloseAnnotationWindow()
        {
            mAnnotationWindow?.Close();
            mAnnotationWindow = null;
        }

        public void CloseAnnotationWindowToolBar()
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.CloseToolbar();
            }
        }

        /// <summary>
        /// Differs from OpenAnnotationWindow only in applying the given rectangle when a new window
        /// is created. Work runs on the UI thread and exceptions are logged rather than thrown, so
        /// a failed open leaves no window shown.
        /// </summary>
        public void OpenAnnotationWindowWithPosition(Rect rec, bool isContentSending)
        {
            log.Info($"OpenAnnotationWindowWithPosition, thread:{System.Threading.Thread.CurrentContext.ContextID}");
            App.RunOnUIThread(() =>
            {
                try
                {
                    if (!WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
                    {
                        mAnnotationWindow = new AnnotationWindow();
                        mAnnotationWindow.SetWindowSize(rec);
                        // These callbacks read mRegionCaptureWindow when they run, not when they
                        // are set, so they see a region capture window opened after the annotation
                        // window.
                        mAnnotationWindow.GetRegionCaptureWinCapRegion = () =>
                        {
                            return mRegionCaptureWindow?.CaptureRegion();
                        };
                        mAnnotationWindow.GetRegionCaptureWinHandle = () =>
                        {
                            return mRegionCaptureWindow?.CaptureWinHandleIntPtr ?? IntPtr.Zero;
                        };
                        mAnnotationWindow.ShowContentSendWinPauseBtn += ContentSendWindowShowPauseButton;
                    }

                    // Reset runs only for a hidden or unloaded window, so an annotation window
                    // that is already showing keeps its drawings when opened again.
                    if (mAnnotationWindow.Visibility != Visibility.Visible || (!mAnnotationWindow.IsLoaded))
                    {
                        mAnnotationWindow.Reset(isContentSending);
                    }


                    mAnnotationWindow.Show();

                }
                catch (InvalidOperationException e)
                {
                    log.Error(e.Message, e);
                }
                catch (Exception e)
                {
                    log.Error(e.Message, e);
                }
            });
        }

        public void OpenAnnotationWindow(int width, int height, bool isContentSending)
        {
            log.Info($"OpenAnnotationWindow, thread:{System.Threading.Thread.CurrentContext.ContextID}");
            App.RunOnUIThread(() =>
            {
                try
                {
                    if (!WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
                    {
                        mAnnotationWindow = new AnnotationWindow();
                        mAnnotationWindow.GetRegionCaptureWinCapRegion = () =>
                        {
                            return mRegionCaptureWindow?.CaptureRegion();
                        };
                        mAnnotationWindow.GetRegionCaptureWinHandle = () =>
                        {
                            return mRegionCaptureWindow?.CaptureWinHandleIntPtr ?? IntPtr.Zero;
                        };
                        mAnnotationWindow.ShowContentSendWinPauseBtn += ContentSendWindowShowPauseButton;
                    }

                    if (mAnnotationWindow.Visibility != Visibility.Visible || (!mAnnotationWindow.IsLoaded))
                    {
                        mAnnotationWindow.Reset(isContentSending);
                    }


                    mAnnotationWindow.Show();

                }
                catch (InvalidOperationException e)
                {
                    log.Error(e.Message, e);
                }
                catch (Exception e)
                {
                    log.Error(e.Message, e);
                }
            });
        }

        /// <summary>
        /// Hides the content send pause button first. Annotation is started only when
        /// annotationDisabled is explicitly false; a missing ConfMgmtInfo counts as disabled.
        /// </summary>
        public void StartAnnotation()
        {
            ContentSendWindowShowPauseButton(false);
            if (MainViewModel.GetInstance().ConfMgmtInfo?.annotationDisabled == false)
            {
                AnnotationService.GetService().StartAnnotation(CallService.GetService().CallIndex);
            }

            // If the service says annotation has started but the annotation window exists without
            // being loaded, the state is replayed through CallService; with no window at all the
            // comparison is false and nothing is replayed.
            if ((AnnotationService.GetService().AnnotationStateInfo?.isStart ?? false) && (mAnnotationWindow?.IsLoaded == false))
            {
                CallService.GetService().OnAnnotationStateChanged(AnnotationService.GetService().AnnotationStateInfo);
            }
        }

        public void OnAnnotationLineDrawed(DrawLineResponseData data)
        {
            // While sending content, a line arriving when the window is not loaded or not visible
            // first opens it at 1280x720, passing whether the content send window is visible; the
            // line is then forwarded.
            if (ContentService.GetService().IsContentSnd && ((mAnnotationWindow?.IsLoaded != true) || (mAnnotationWindow?.IsVisible != true)))
            {
                var b = mContentSendWindow?.Visibility == Visibility.Visible;
                OpenAnnotationWindow(1280, 720, b);
            }
            mAnnotationWindow?.onWhiteboardLineDrawed(data);
        }

        public void OnAnnotationAllLinesCleared()
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.onWhiteboardAllLinesCleared();
            }
        }

        public void OnAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data)
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.onAnnotationNotifyLineRecved(data);
            }
        }

        public void ShowAnnotationWindow()
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.Topmost = true;
                mAnnotationWindow.Show();
            }
        }

        public void HideAnnotationWindow()
        {
            if (WindowHelper.CheckWindowExist<AnnotationWindow>(mAnnotationWindow))
            {
                mAnnotationWindow.Topmost = false;
                mAnnotationWindow.Hide();
            }
        }
        #endregion

        #region ContentSendWindow
        public void ContentSendWindowShowPauseButton(bool isShow)
        {
            if (WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow.ShowPauseButton(isShow);
            }
        }

        public void ContentSendWinSwitchContentOnlyLayout()
        {
            if (WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow.SwitchContentOnlyLayout();
            }
        }

        public void ContentSendWinSwitchCallLayout()
        {
            if (WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow.SwitchCallLayout();
            }
        }

        /// <summary>
        /// Returns the on-screen rectangle, in device-independent units, of the remote content as
        /// fitted inside the border, so annotations line up with the picture. It stays all zeros
        /// when the border or stream info is missing.
        /// </summary>
        public Rect GetContentSendWindowRect(Border mContentRecvViewBorder)
        {
            Rect resultRect = new Rect(0, 0, 0, 0);
            try
            {
                VideoStreamInfoManagedAnnotation info = AnnotationService.GetService().AnnotationVideoStreamInfo;

                if (null != mContentRecvViewBorder && null != info)
                {
                    System.Windows.Point curPoint = mContentRecvViewBorder.PointToScreen(new System.Windows.Point(0, 0));
                    PresentationSource presentationSource = PresentationSource.FromVisual(this);
                    System.Windows.Point targetPoints = presentationSource.CompositionTarget.TransformFromDevice.Transform(curPoint);

                    // remoteScale is the source aspect ratio compared with 16:9; a wider source
                    // keeps the border width and shrinks the height, a narrower one keeps the
                    // height and shrinks the width, and an exact 16:9 source fills the border.
                    var remoteScale = info.originalWidth * 1.0 / info.originalHeight;
                    var borderWidth = mContentRecvViewBorder.ActualWidth;
                    var borderHeight = mContentRecvViewBorder.ActualHeight;
                    resultRect.Width = mContentRecvViewBorder.ActualWidth;
                    resultRect.Height = mContentRecvViewBorder.ActualHeight;

                    if (remoteScale > 16.0 / 9.0)
                    {
                        if (info.originalWidth > borderWidth)
                        {
                            // Example: a 1920x800 source (ratio 2.4) in a 1280x720 border gives
                            // 800 / (1920 / 1280) = 533.33 as the height; the else branch gives
                            // the same height for a smaller source.
                            borderHeight = (info.originalHeight / (info.originalWidth / borderWidth));
                            resultRect.Height = borderHeight;
                        }
                        else
                        {
                            borderHeight = mContentRecvViewBorder.ActualWidth / remoteScale;
                            resultRect.Height = borderHeight;
                        }
                    }
                    else if (remoteScale < 16.0 / 9.0)
                    {
                        if (info.originalHeight > borderHeight)
                        {
                            // Example: a 1024x768 source (ratio 1.33) in a 1280x720 border gives
                            // 1024 / (768 / 720) = 960 as the width.
                            borderWidth = (info.originalWidth / (info.originalHeight / borderHeight));
                            resultRect.Width = borderWidth;
                        }
                        else
                        {
                            borderWidth = mContentRecvViewBorder.ActualHeight * remoteScale;
                            resultRect.Width = borderWidth;
                        }
                    }
                    // The fitted picture is centred in the border. Example: width 960 in a 1280
                    // border gives an X offset of 160; height 533.33 in a 720 border gives a Y
                    // offset of 93.33.
                    resultRect.X = targetPoints.X + (mContentRecvViewBorder.ActualWidth - borderWidth) / 2;
                    resultRect.Y = targetPoints.Y + (mContentRecvViewBorder.ActualHeight - borderHeight) / 2;
                }
            }
            catch (Exception excp)
            {
                // Any exception, for example when the window has no presentation source yet, is
                // logged and the rectangle built so far is returned.
                log.Error(excp.Message);
                log.Error(excp.StackTrace);
            }
            return resultRect;
        }

        public Visibility GetContentSendWindowVisibility()
        {
            return mContentSendWindow?.Visibility ?? Visibility.Collapsed;
        }

        public void UpdateContentSendWindowVisibility(Visibility visibility)
        {
            // Has no null check, so it requires the content send window to exist.
            mContentSendWindow.Visibility = visibility;
        }

        public object ContentSendWindowFindName(string name)
        {
            return mContentSendWindow?.FindName(name);
        }

        /// <summary>
        /// A new window receives the toolbar view model and whether this is a content-only window,
        /// and its pause and resume events are re-raised through this window's events. The share
        /// category is applied on every call.
        /// </summary>
        public void OpenContentSendWindow(int shareCategory, INotifyPropertyChanged ucToolBarViewModel)
        {
            if (!WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow = new ContentSendWindow(ucToolBarViewModel, this is ContentOnlyWindow);
                mContentSendWindow.PauseShareContentEvent += () =>
                {
                    PauseShareContentEvent?.Invoke();
                };
                mContentSendWindow.ResumeShareContentEvent += () =>
                {
                    ResumeShareContentEvent?.Invoke();
                };
            }
            SetContentSendWinShareCategory(shareCategory);

            // A failure to show is logged and swallowed, leaving the window object in place.
            try
            {
                mContentSendWindow.Show();
            }
            catch (Exception ex)
            {
                log.Error($"jdoe--> open CaptureContentWindow failed ! window type : {GetType().Name}", ex);
            }
        }

        public event Action PauseShareContentEvent;

        public event Action ResumeShareContentEvent;

        public void SetContentSendWinShareCategory(int shareCategory)
        {
            mContentSendWindow?.SetShareCategory(shareCategory);
        }

        public void SetContentSendWinTitle(string title)
        {
            if (WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow.Title = title;
            }
        }

        public void SetContentSendwinBorderBrush(System.Windows.Media.Brush brush)
        {
            if (WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow.BorderBrush = brush;
            }
        }

        public void SetContentWindowsLocation(Rectangle mRect)
        {
            if (WindowHelper.CheckWindowExist<ContentSendWindow>(mContentSendWindow))
            {
                mContentSendWindow.SetLocation(mRect);
            }
        }

        /// <summary>
        /// Closing the window and stopping the sharing always go together here; the field is
        /// cleared last so the teardown still sees the window.
        /// </summary>
        public void CloseContentSendWindow()
        {
            mContentSendWindow?.Close();
            HandleContentSendWinClosed();
            mContentSendWindow = null;
        }

        private void HandleContentSendWinClosed()
        {
            AnnotationService.GetService().IsManualOpenAnnotation = false;
            // A call index of -1 means no call, so the related windows and the stream are stopped
            // only during a call. Closing the media share window here raises its Closed handler,
            // which calls CloseContentSendWindow again.
            if (-1 != CallService.GetService().CallIndex)
            {
                CloseWhiteboardWindow();
                CloseShareCameraWin();
                CloseRegionCaptureWindow();
                CloseMediaShareWinow();
                CloseAnnotationWindow();
                ContentService.GetService().StopScreenCapture();
                ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, WinXYSDK.DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
            }
            else
            {
                log.Info("StopSendingContentExecute invalid call index");
            }

            // The sharing type is set to NONE and the annotation window closed whether or not a
            // call exists, so the UI state is reset even without a call.
            ContentService.GetService().UIDualStreamType = UIDualStreamSharingType.NONE;
            CloseAnnotationWindow();
            // A content-only window also closes its chat window along with sharing.
            if (this is ContentOnlyWindow)
            {
                CloseMeetingChatWindow();
            }
        }

        protected void SetbActiveUCToolBar(bool value)
        {
            if (mContentSendWindow != null)
            {
                mContentSendWindow.bActiveUCToolBar = value;
            }
        }
        #endregion
        #endregion
        public void HideCallWindow()
        {
            this.Hide();
        }

        public double GetActualWidth()
        {
            return this.ActualWidth;
        }

        public double GetActualHeight()
        {
            return this.ActualHeight;
        }

        public bool IsWindowActive()
        {
            return this.IsActive;
        }

        public object WindowFindByName(string name)
        {
            return this.FindName(name);
        }

        public void WindowDragMove()
        {
            // Posted through the dispatcher, so the drag starts after the current input handler
            // returns; DragMove only works while the left mouse button is down.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.DragMove();
            }));
        }

        #region configWindow
        public void ShowMeetingChatWindow()
        {
        }

        public void HideMeetingChatWindow()
        {
        }

        public void OpenAudioVideoSettingWindow(bool isTopmost)
        {
            // Topmost and the handler that re-enables this window on close are set only on
            // creation, so a reused window keeps its first Topmost value.
            if (!WindowHelper.CheckWindowExist<SettingWindow>(mAudioVidoeSettingWindow))
            {
                mAudioVidoeSettingWindow = new SettingWindow();
                mAudioVidoeSettingWindow.Topmost = isTopmost;
                mAudioVidoeSettingWindow.Closed += (s, e) =>
                {
                    this.IsEnabled = true;
                };
            }
            mChildWidowManager.Show(mAudioVidoeSettingWindow);
        }

        public bool IsCallSettingWindowVisible()
        {
            return mAudioVidoeSettingWindow?.IsVisible ?? false;
        }

        public void CloseAudioVideoSettingWindow()
        {
            mAudioVidoeSettingWindow?.Close();
            mAudioVidoeSettingWindow = null;
        }
        #endregion
        public virtual void OpenMeetChatMsgWindow()
        {

        }

        public virtual void HideMeetChatMsgWindow()
        {

        }

        public void OpenMeetingChatWindow(EventHandler onChatWinClosed,
        Action<Visibility> onChatWinVisibleChanged, Action<WindowState> onChatWinStateChanged,
        Action<bool> changeBtnChatIsEnable, Action<string, string, string, int> handleChatMsg, bool showWin = false)
        {
            var imState = CallService.GetService().IMStatusInfo;
            log.Info($"Open MeetingChatWindow--IMState:{imState?.imStatus}--MettingID:{LogUtil.Base64Log(imState?.meetingId)}--showWin:{showWin}");
            log.Info(string.Format("mMeetingChatWindow is null: {0};mMeetingChatWindow is loaded: {1}",
                mMeetingChatWindow == null, mMeetingChatWindow?.IsLoaded));
            // Only the first non-null callback is kept; later calls leave the stored one
            // unchanged.
            if (mChaneBtnChatIsEnable == null)
            {
                mChaneBtnChatIsEnable = changeBtnChatIsEnable;
            }
            // If IM belongs to another meeting, nothing is opened and the chat button is left
            // alone. If it belongs to the active meeting with status "off", the button is disabled
            // and nothing is opened. Otherwise the window is opened.
            if (!string.IsNullOrWhiteSpace(imState?.meetingId) && imState.meetingId != CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId)//im会议号不为空并且不是当前会议
            {
                return;//不打开im窗口，也不禁用工具条上的IM按钮
            }
            else if (imState?.meetingId == CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId && imState?.imStatus == "off")
            {
                changeBtnChatIsEnable?.Invoke(false);
                return;//不打开im窗口，禁用工具条上的IM按钮
            }
            // A window without a presentation source has no native window, for example after it
            // was closed, so it is replaced with a new one loaded from a freshly built IM URL.
            if (mMeetingChatWindow == null || PresentationSource.FromVisual(mMeetingChatWindow) == null)
            {
                mMeetingChatWindow = null;
                string url = GetImUrl();
                mMeetingChatWindow = new MeetingChatWindow(url);
                mMeetingChatWindow.ShowMsgInfo += (string sender, string receiver, string content, int msgCount) =>
                {
                    // Messages are ignored while IsAlive is true. Otherwise non-empty content is
                    // converted with TranslateExpression, the count stored and the message passed
                    // to handleChatMsg.
                    if (mMeetingChatWindow.IsAlive)
                    {
                        return;
                    }

                    if (!StringHelper.IsEmpty(content))
                    {
                        content = TranslateExpression(content);
                    }
                    MsgCount = msgCount;
                    handleChatMsg?.Invoke(sender, receiver, content, msgCount);

                    HandleMeetChatMsgWinState();
                };
                mMeetingChatWindow.Closed += (s, e) =>
                {
                    MsgCount = 0;
                    onChatWinClosed?.Invoke(s, e);
                };
                mMeetingChatWindow.IsVisibleChanged += (s, e) =>
                {
                    // The first visibility change is skipped, so opening the window does not
                    // report a visibility change.
                    if (mMeetingChatWindow.FirstInvoke)
                    {
                        return;
                    }

                    onChatWinVisibleChanged?.Invoke(mMeetingChatWindow.Visibility);
                    HandleMeetChatMsgWinState();
                };
                mMeetingChatWindow.StateChanged += (s, e) =>
                {
                    onChatWinStateChanged?.Invoke(mMeetingChatWindow.WindowState);
                    HandleMeetChatMsgWinState();
                };
            }

            // With showWin the window is not shown here and IsAlive is set true; otherwise it is
            // shown and IsAlive set false, and show errors are only logged.
            if (showWin)
            {
                mMeetingChatWindow.IsAlive = true;
            }
            else
            {
                try
                {
                    mMeetingChatWindow.Show();
                    mMeetingChatWindow.IsAlive = false;
                }
                catch (Exception ex)
                {
                    log.Error("OpenMeetingChatWindow ex: ", ex);
                }
            }
        }

        public bool CheckMeetingChatWinShowed()
        {
            // True only for a live window whose IsAlive flag is set.
            return WindowHelper.CheckWindowExist<MeetingChatWindow>(mMeetingChatWindow) && mMeetingChatWindow.IsAlive;
        }

        public void CloseMeetingChatWindow()
        {
            mMeetingChatWindow?.Close();
            mMeetingChatWindow = null;

        }

        private string GetImUrl()
        {
            string curId = string.Format("windows:{0}", AccountService.GetService().UserProfile.id);
            string curMeetingId = CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId;
            string curMeetingNumber = CallService.GetService().ActiveCallSession?.mCallInfoManaged?.vcNumber;
            string curIsHost = CallService.GetService().IsMeetingOwnerOrHost.ToString().ToLower();
            string curH = ConfigService.GetService().ServerConfig?.webServerUrl;
            string curPlatform = "windows";
            string curSecurityKey = CallService.GetService().SecurityKey;
            string curUrlClientIm = ConfigService.GetService().ClientIm;
            string locale = AppUtils.sH5Locale;

            if (CallService.GetService().IsIncomingCall && CallService.GetService().IncomingCallSession?.mCallInfoManaged?.peerType == WinXYSDK.PeerTypeManaged.NEMO_CONF)//服务器说来电加入会议时为空，老客户端不需要会议号
            {
                curMeetingNumber = string.Empty;
            }

            string webUrl = "";
            // The separator is chosen so the parameters join cleanly: "base" becomes "base?",
            // "base?a=1" becomes "base?a=1&", and a URL already ending in "?" or "&" is left
            // unchanged. The values are appended as they are, with no escaping.
            if (curUrlClientIm.IndexOf('?') < 0)
                curUrlClientIm = curUrlClientIm + "?";
            else if (!curUrlClientIm.EndsWith("&") && !curUrlClientIm.EndsWith("?"))
                curUrlClientIm = curUrlClientIm + "&";

            // Example: a host user 42 gives "...isHost=true&id=windows:42&meetingNumber=...", with
            // the remaining fields following in this fixed order.
            webUrl = curUrlClientIm + "isHost=" + curIsHost +
                    "&id=" + curId +
                    "&meetingNumber=" + curMeetingNumber +
                    "&meetingId=" + curMeetingId +
                    "&securityKey=" + curSecurityKey +
                    "&platform=" + curPlatform +
                    "&h=" + curH +
                    "&locale=" + locale;
            log.Info($"IM的H5路径：{LogUtil.Base64Log(curUrlClientIm ?? "")}");

            return webUrl;
        }

        /// <summary>
        /// Example: "a&amp;nbsp;&amp;lt;b&amp;gt;&lt;br&gt;" becomes "a &lt;b&gt;". Emoji
        /// conversion runs only when the text contains "/:", otherwise the text is returned after
        /// the replacements alone.
        /// </summary>
        private string TranslateExpression(string msg)
        {
            // replace nbsp and html
            msg = msg.Replace("&nbsp;", " ").Replace("<br>", "");
            // replace special html
            msg = msg.Replace("&lt;", "<").Replace("&gt;", ">");
            // replace emoji
            if (!msg.Contains("/:"))
            {
                return msg;
            }
            else
            {
                return emojiTransformer.TransformStr(msg);
            }
        }

        public virtual void HandleMeetChatMsgWinState()
        {

        }

        /// <summary>
        /// Meant as the filter for CloseAllChildrenWindow: it keeps a WebBrowserOverlay only in
        /// NemoLive mode and always keeps the page-turning buttons, VideoTipWin and
        /// ConferenceReminder windows open.
        /// </summary>
        public bool CheckIfAvoidCloseOwnedWinow(Window win)
        {
            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive && win is WebBrowserOverlay)
            {
                return true;
            }
            return (win is TurningPageBackBtn || win is TurningPageNextBtn) || (win is UICommons.Base.VideoTipWin) || win is View.Utils.ConferenceReminder;
        }

        /// <summary>
        /// Owned windows are closed unless the filter says to keep them; a null filter keeps none.
        /// </summary>
        public virtual void CloseAllChildrenWindow(Func<Window, bool> CheckAvoidCloseOwnedWin = null)
        {
            foreach (var ownedWin in this.OwnedWindows)
            {
                var win = ownedWin as Window;
                if (CheckAvoidCloseOwnedWin?.Invoke(win) ?? false)
                {
                    continue;
                }
                win?.Close();
            }

            // These tracked windows are closed explicitly because they are not all owned by this
            // window, so the loop above does not reach them.
            CloseMeetingChatWindow();
            CloseContentSendWindow();
            CloseRegionCaptureWindow();
            CloseContentSendFailHintWindow();
            CloseAudioVideoSettingWindow();
            CloseAnnotationWindow();
            CloseAllConfInteractWindow();
            CloseContentSafeTipWindow();
        }


        #region ShareContent
        /// <summary>
        /// A new window is owned by TipPopWin, told whether it serves a content-only window, and
        /// has its events wired once; Topmost, centring and activation are applied on every call.
        /// </summary>
        public void OpenShareContentWindow(bool isContentOnly, bool topmost)
        {
            if ((mShareContentWindow == null) || (mShareContentWindow.IsClosed))
            {
                mShareContentWindow = new ShareContentWindow(DataContext as INotifyPropertyChanged, isContentOnly);
                mShareContentWindow.Owner = TipPopWin;
                mShareContentWindow.ParentWin = isContentOnly ? "content" : "share";

                RegisterShareContentWinEvent();
            }
            mShareContentWindow.Topmost = topmost;
            mShareContentWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mShareContentWindow.Show();
            mShareContentWindow.Activate();
        }

        public void RefreashAppPermit()
        {
            if (WindowHelper.CheckWindowExist<ShareContentWindow>(mShareContentWindow))
            {
                mShareContentWindow.RefreashAppPermit();
            }
        }

        /// <summary>
        /// Each subscription here is undone in UnRegisterShareContentWinEvent, which
        /// CloseShareContentWindow calls before closing, so the closing window's own Closed event
        /// is no longer forwarded.
        /// </summary>
        private void RegisterShareContentWinEvent()
        {
            mShareContentWindow.Closed += MShareContentWindow_Closed;
            mShareContentWindow.OnAppListItemMouseDoubleClick += HandleAppListItemMouseDoubleClick;
            mShareContentWindow.UpdataApplistEvent += RaiseUpdataApplistEvent;
            mShareContentWindow.OnWindowHandleAvailable += RaiseWindowHandleAvailable;
        }

        private void UnRegisterShareContentWinEvent()
        {
            if (mShareContentWindow == null)
            {
                return;
            }
            mShareContentWindow.Closed -= MShareContentWindow_Closed;
            mShareContentWindow.OnAppListItemMouseDoubleClick -= HandleAppListItemMouseDoubleClick;
            mShareContentWindow.UpdataApplistEvent -= RaiseUpdataApplistEvent;
            mShareContentWindow.OnWindowHandleAvailable -= RaiseWindowHandleAvailable;
        }

        public event EventHandler OnShareContentWindowClosed;
        private void MShareContentWindow_Closed(object sender, EventArgs e)
        {
            OnShareContentWindowClosed?.Invoke(sender, e);
        }

        public event RoutedEventHandler OnAppListItemMouseDoubleClick;
        private void HandleAppListItemMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            OnAppListItemMouseDoubleClick?.Invoke(sender, e);
        }

        public event Action UpdateApplistEvent;
        private void RaiseUpdataApplistEvent()
        {
            UpdateApplistEvent?.Invoke();
        }

        public event Action<IntPtr> OnWindowHandleAvailable;
        private void RaiseWindowHandleAvailable(IntPtr handle)
        {
            OnWindowHandleAvailable?.Invoke(handle);
        }
        /// <summary>
        /// The safety tip is owned by the share-content window, so it is closed first.
        /// </summary>
        public void CloseShareContentWindow()
        {
            CloseContentSafeTipWindow();
            UnRegisterShareContentWinEvent();
            mShareContentWindow?.Close();
            mShareContentWindow = null;
        }

        public void ShareContentWindowUpdateEnableState(bool enable)
        {
            mShareContentWindow?.SwitchEnableState(enable);
        }

        #endregion



        #region StartShareVideoContent
        /// <summary>
        /// Modal: returns the ShowDialog result. Closing re-enables this window and resumes the
        /// parent, and confirming runs PrePlayDualStream for the chosen type with its result
        /// discarded.
        /// </summary>
        public bool? OpenSharingCameraSettingWindow()
        {
            if (!WindowHelper.CheckWindowExist<SharingCameraSettingWindow>(mSharingCameraSettingWindow))
            {
                mSharingCameraSettingWindow = new SharingCameraSettingWindow();

                mSharingCameraSettingWindow.Closed += (s, e) =>
                {
                    ParentWindowResume();
                    this.IsEnabled = true;
                };
                mSharingCameraSettingWindow.OnConfirm += (e) => PrePlayDualStream(e);
                mSharingCameraSettingWindow.Owner = this;
                mSharingCameraSettingWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            return mSharingCameraSettingWindow.ShowDialog();
        }

        public void CloseSharingCameraSettingWindow()
        {
            mSharingCameraSettingWindow?.Close();
            mSharingCameraSettingWindow = null;
        }

        /// <summary>
        /// A new window is owned by this window; closing it from its own button closes the content
        /// send window and restores the call window.
        /// </summary>
        public void OpenShareCameraWindow()
        {
            if (!WindowHelper.CheckWindowExist<CameraShareWindow>(mShareCameraWin))
            {
                mShareCameraWin = new CameraShareWindow();
                mShareCameraWin.Owner = this;
                mShareCameraWin.Closed += (s, e) =>
                {
                    ParentWindowResume();
                };
                mShareCameraWin.ClosedBySelfEvent += () =>
                {
                    //界面按钮关闭逻辑
                    CloseContentSendWindow();
                    NormalWindowAfterExitShare();
                };
                mShareCameraWin.BringParentWinToTopEvent += ToTop;
                mShareCameraWin.ToolbarDisplayAnotationEvent += ToolBarDisplayAnotation;
            }
            mShareCameraWin.Show();
        }

        public void CloseShareCameraWin()
        {
            mShareCameraWin?.Close();
            mShareCameraWin = null;
        }

        public void OpenShareMediaWindow()
        {
            if (!WindowHelper.CheckWindowExist<MediaFileShareWindow>(mMediaShareWin))
            {
                mMediaShareWin = new MediaFileShareWindow();
                // Closing the media window resumes the parent, tears down sharing, restores the
                // call window and clears the field; CloseContentSendWindow may close this window
                // again through HandleContentSendWinClosed.
                mMediaShareWin.Closed += (s, e) =>
                {
                    ParentWindowResume();
                    CloseContentSendWindow();
                    NormalWindowAfterExitShare();
                    CloseMediaShareWinow();
                };
                mMediaShareWin.BringParentWinToTopEvent += ToTop;
                mMediaShareWin.ToolbarDisplayAnotationEvent += ToolBarDisplayAnotation;
            }
            mMediaShareWin.Show();
        }

        public void CloseMediaShareWinow()
        {
            mMediaShareWin?.Close();
            mMediaShareWin = null;
        }

        public bool? CheckMediaShareWinRestartDualStream()
        {
            return mMediaShareWin?.CheckRestartDualStream();
        }

        public bool HasShareMediaWindow()
        {
            return WindowHelper.CheckWindowExist<MediaFileShareWindow>(mMediaShareWin);
        }

        public void OpenRegionCaptureWinow()
        {
            if (!WindowHelper.CheckWindowExist<RegionCaptureWindows>(mRegionCaptureWindow))
            {
                mRegionCaptureWindow = new RegionCaptureWindows();
            }
            mRegionCaptureWindow.Show();
        }

        public void CloseRegionCaptureWindow()
        {
            // Also turns off regional capture in the service, so the capture stops along with its
            // window.
            mRegionCaptureWindow?.Close();
            mRegionCaptureWindow = null;
            ContentService.GetService().EnableReionalCapture(false);
        }

        public IntPtr? GetRegionCaptureWinHandle()
        {
            return mRegionCaptureWindow?.CaptureWinHandleIntPtr;
        }

        public void UpdateRegionCapWinRec()
        {
            if (WindowHelper.CheckWindowExist<RegionCaptureWindows>(mRegionCaptureWindow))
            {
                mRegionCaptureWindow.updateCaptureRec();
            }
        }

        public void OpenContentSendFailHintWindow()
        {
            if (!WindowHelper.CheckWindowExist<ContentSendFailHintWindow>(mContentSendFailHintWindow))
            {
                mContentSendFailHintWindow = new ContentSendFailHintWindow();
                // Choosing to try again tears down sharing and the camera and media share windows,
                // and restores the call window.
                mContentSendFailHintWindow.BreakLinkTryAgainEvent += () =>
                {
                    CloseContentSendWindow();
                    NormalWindowAfterExitShare();
                    CloseMediaShareWinow();
                    CloseShareCameraWin();
                };
            }
            mContentSendFailHintWindow.Show();
        }

        public void CloseContentSendFailHintWindow()
        {
            mContentSendFailHintWindow?.Close();
            mContentSendFailHintWindow = null;
        }

        /// <summary>
        /// Prepares switching to a new content type. It returns true when nothing is active or the
        /// request needs no handling, and false after it has restarted or stopped the current
        /// stream, setting IsNeedRestartTag to 1, 2 or -1 where shown. With no call (index -1) it
        /// returns true at once.
        /// </summary>
        public bool PrePlayDualStream(UIDualStreamSharingType type, DualStreamModeManaged mode = DualStreamModeManaged.XY_DS_SEND_ONLY)
        {
            if (-1 == CallService.GetService().CallIndex)
            {
                return true;
            }
            if (type == UIDualStreamSharingType.App || type == UIDualStreamSharingType.Screen || type == UIDualStreamSharingType.RegionScreen)
            {
                if ((ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen) || (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App))
                {
                    //switch between app and screen no need to stop and start dualstream.
                    ContentService.GetService().IsNeedRestartTag = 1;
                    ContentService.GetService().StartDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
                    return false;
                }
                else if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Camera)
                {
                    // Switching from camera to app, screen or region closes the camera window and
                    // stops the secondary content stream.
                    ContentService.GetService().IsNeedRestartTag = 1;
                    CloseShareCameraWin();
                    ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
                    return false;
                }
                else if ((ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal) || (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl))
                {
                    // Switching from local or URL media to app, screen or region only closes the
                    // media window; no stream is stopped here.
                    ContentService.GetService().IsNeedRestartTag = 1;
                    CloseMediaShareWinow();
                    return false;
                }
                else
                {
                    // Any other current type, such as NONE or a region share, needs no
                    // preparation.
                    return true;
                }
            }
            else if (type == UIDualStreamSharingType.Camera)
            {
                // Switching from app or screen to camera stops screen capture and the secondary
                // content stream with tag 2.
                if ((ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App) ||
                    (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen))
                {
                    ContentService.GetService().IsNeedRestartTag = 2;
                    ContentService.GetService().StopScreenCapture();
                    ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
                    return false;
                }
                else if ((ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaLocal) ||
                    (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.MediaUrl))
                {
                    // Switching from media to camera closes the media window and stops the primary
                    // local content stream, unlike the other branches which stop the secondary
                    // one.
                    ContentService.GetService().IsNeedRestartTag = 2;
                    CloseMediaShareWinow();
                    ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.PRIMARY_LOCAL_CONTENT);
                    return false;
                }
                return true;
            }
            else if (type == UIDualStreamSharingType.MediaLocal || type == UIDualStreamSharingType.MediaUrl)
            {
                // Switching from app or screen to media stops capture with tag -1; from camera it
                // closes the camera window and stops the stream without changing the tag.
                if ((ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.App) ||
                    (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Screen))
                {
                    ContentService.GetService().StopScreenCapture();
                    ContentService.GetService().IsNeedRestartTag = -1;
                    ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
                    return false;
                }
                else if (ContentService.GetService().UIDualStreamType == UIDualStreamSharingType.Camera)
                {
                    CloseShareCameraWin();
                    ContentService.GetService().StopDualStream(CallService.GetService().CallIndex, DualStreamTypeManaged.SECONDARY_LOCAL_CONTENT);
                    return false;
                }
            }
            return true;
        }

        private void ToTop()
        {
            // Setting Topmost on and then off brings the window to the front without leaving it
            // always on top.
            this.Topmost = true;
            this.Topmost = false;
        }

        public void ToolBarDisplayAnotation(bool flag)
        {
            mContentSendWindow?.ToolbarDisplayAnotation(flag);
        }

        #endregion

        public event Action<DeviceInfo, string, CallUrlInfoResponse> OnValidatPasswordEvent;
        public void OnValidatPassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info)
        {
            OnValidatPasswordEvent?.Invoke(target, callUrl, info);
        }

        public void ShowNetworkQualityHint(string hint)
        {
            // Uses the fixed tag, so repeated hints replace the text of a single bar.
            ShowInteractStateBar(poorNetWorkTag, hint);
        }

        public void HideNetworkQualityHint()
        {
            RemoveInteractStateBar(poorNetWorkTag);
        }

        public void ShowWaitRoomNotifyWindow(int count, INotifyPropertyChanged viewmodel)
        {
            // Posted to the dispatcher. An existing window only gets the new count, and the first
            // call creates it; the position is set on every call.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (mWaitRoomWindow != null)
                {
                    mWaitRoomWindow.UpdateWaitCount(count);
                }
                else
                {
                    mWaitRoomWindow = new WaitRoomNotifyWindow(this, count, viewmodel);
                }

                mWaitRoomWindow?.SetPosition(0, 0, 180, 84, HorizontalAlignment.Left, VerticalAlignment.Top);
            }));
        }

        public void HideWaitRoomPopWindow()
        {
            mWaitRoomWindow?.HideWindow();
        }

        public void CloseWaitRoomPopWindow()
        {
            mWaitRoomWindow?.Close();
            mWaitRoomWindow = null;
        }

        public void UpdateWaitRoomPopWindowLocation(bool isToolBarHide)
        {
            mWaitRoomWindow?.UpdateLocation(isToolBarHide);
        }

        public virtual void OpenPreStartMeetingTipWindow(Action action)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                PreStartMeetingTip window = new PreStartMeetingTip(action);
                // The tip is owned by this window only while it is still live; otherwise it is
                // centred on the screen. ShowDialog blocks inside the posted callback.
                if (WindowHelper.CheckWindowExist<BaseCallWindow>(this))
                {
                    window.Owner = this;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                window.ShowDialog();
            }));
        }


        /// <summary>
        /// Shown without blocking, and owned by this window only while it is still live.
        /// </summary>
        public virtual void OpenConflictWindow(ConferenceConflictInfo confAction, Action actionBeforeAgree, string lastDialNumber)
        {
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                ConferenceConflict window = new ConferenceConflict(confAction, actionBeforeAgree, lastDialNumber);
                if (WindowHelper.CheckWindowExist<BaseCallWindow>(this))
                {
                    window.Owner = this;
                }
                window.Show();
            }));
        }

        public bool IsMeetCheckNameLegalCondition()
        {
            return !HadShowContentSafeTipWin;
        }
        /// <summary>
        /// A new tip is built when the old one is not loaded or has no native window, owned by and
        /// positioned against the share-content window; the flag is set before the modal dialog
        /// opens.
        /// </summary>
        public bool? OpenContentSafeTipWindow()
        {
            if (mContentSafeTipWindow?.IsLoaded != true
                || PresentationSource.FromVisual(mContentSafeTipWindow) == null)
            {
                mContentSafeTipWindow = new ContentSafetyTips();
                mContentSafeTipWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                mContentSafeTipWindow.Owner = mShareContentWindow;
                mContentSafeTipWindow.UpdatePosition(mShareContentWindow);
            }

            HadShowContentSafeTipWin = true;
            return mContentSafeTipWindow.ShowDialog();
        }

        public void ResetShowContentSafeTipWinFlag()
        {
            HadShowContentSafeTipWin = false;
        }

        protected void CloseContentSafeTipWindow()
        {
            log.Info("CloseContentSafeTipWindow");
            mContentSafeTipWindow?.Close();
            mContentSafeTipWindow = null;
        }

        private CommonNotifyWindow infoWindow;
        /// <summary>
        /// Any earlier notice is closed first, so only one is open at a time; the new one blocks
        /// until closed.
        /// </summary>
        public void OpenNotifyWindow(INotifyPropertyChanged viewModel)
        {
            infoWindow?.Close();
            infoWindow = new CommonNotifyWindow();
            infoWindow.DataContext = viewModel;
            if (WindowHelper.CheckWindowExist<BaseCallWindow>(this))
            {
                infoWindow.Owner = this;
            }
            infoWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            infoWindow.ShowDialog();
        }
    }
}
