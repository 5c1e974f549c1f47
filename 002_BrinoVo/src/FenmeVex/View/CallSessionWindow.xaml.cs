/*
 * Code-behind for the in-call window. It creates its view model in the constructor and passes most
 * user actions to it. It also manages a set of satellite windows whose lifetime and position
 * follow this window: far-end camera control, mini window, caption label, translation windows,
 * chat-message preview, reminders, page-turn buttons, request-to-speak and group tips. On Loaded
 * it wires view model events, centers itself, builds the video grid, reminder, mode-specific
 * toolbar and chat preview, then runs the view model's LoadedCommand. Most satellites are created
 * on demand, checked for existence before reuse, and nulled after closing so the next open builds
 * a fresh one.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using log4net;
using FenmeVex.Controls;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.View.CallWindows;
using FenmeVex.View.MiniWindow;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using UICommons.Base;
using UICommons.CustomControl;
using Point = System.Windows.Point;
using WinXYSDK;

namespace FenmeVex.View
{
    public partial class CallSessionWindow : BaseCallWindow, ICallSessionView
    {
        /// <summary>
        /// Class logger named "CallSessionWindow". HideToolBar and WindowStateUpdated write through
        /// it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("CallSessionWindow");

        /// <summary>
        /// NemoLive frame column width
        /// </summary>
        public static readonly int ColumnNemoLiveWidth = 380;

        private MicClipWindow mMicClipNotifyWin;

        /// <summary>
        /// Mini call window. CreateSmallwindow builds a new one whenever WindowHelper reports the
        /// current one gone, and root_Closing closes it through CloseMiniWindow.
        /// </summary>
        public MiniCallSessionWindow miniWindow = null;
        /// <summary>
        /// Browser overlay laid over NemoLiveBorder for the live-stream column. ShowLiveWeb creates
        /// it on demand, and CloseLiveWeb disposes its browser before closing it.
        /// </summary>
        private WebBrowserOverlay mLiveWeb;

        /// <summary>
        /// share announcement video labels
        /// </summary>
        private readonly Dictionary<string, VideoLabel> mVideoLabList = new Dictionary<string, VideoLabel>();

        /// <summary>
        /// 翻页器
        /// </summary>
        private TurningPageNextBtn mTurningPageNextBtn;
        /// <summary>
        /// Both page-turn buttons are built together in InitTurningPageButton and stay null until
        /// then. UpdateTurningPageButtonStatus calls into both, so InitTurningPageButton must run
        /// first.
        /// </summary>
        private TurningPageBackBtn mTurningPageBackBtn;
        /// <summary>
        /// Created in the constructor and also set as DataContext. Handlers that cast DataContext
        /// get this same object as long as DataContext is not replaced.
        /// </summary>
        private CallSessionViewModel viewModel = null;

        /// <summary>
        /// 媒体操控相关
        /// </summary>
        private FeccOpWindow FECCWindow = null;
        /// <summary>
        /// Created in OnSourceInitialized. The edge-rectangle mouse handlers use it and so depend
        /// on the window source having been initialized.
        /// </summary>
        public WindowResizer mResizer;
        /// <summary>
        /// The one label window that hosts the current caption. CloseCaption closes and nulls it,
        /// and OnCaptionNotify recreates it when it no longer exists.
        /// </summary>
        private VideoLabel mCaptionVideoLabel;
        /// <summary>
        /// Last push caption. OnCaptionNotify clears it at the start of every call and sets it
        /// again only for a "push" action. UpdateWindowToolbarState, Rectangle_OnMouseLeave and
        /// ShowPreviousCaptionNotify replay it.
        /// </summary>
        private CaptionNotify PreviousCapNotify;
        /// <summary>
        /// 互动翻译标签
        /// </summary>
        public TranslateLanguageSelectWindow mTransLanguageSelectWin = null;
        /// <summary>
        /// Translator notify window. Reused while it still exists; CloseTransLatorNotifyWin closes
        /// and nulls it.
        /// </summary>
        private TranslatorNotifyWindow mTransLatorNotifyWin = null;
        /// <summary>
        /// Translator channel pop window. Shown with SetOwner instead of the Owner property, and
        /// nulled when closed.
        /// </summary>
        private TranlatorChannelPopWin mTranlatorPopWin = null;
        /// <summary>
        /// Created in InitConferenceReminder during Loaded. Most reminder overrides call it without
        /// a null check, so they expect Loaded to have run; only HideToolBar and ClearAllReminder
        /// tolerate null.
        /// </summary>
        private ConferenceReminder mConferenceReminder;
        /// <summary>
        /// Five-second timer that closes the meeting-info popup unless the pointer is over it.
        /// MouseEnter on meetingInfo starts it and MouseLeave stops it.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// 呼出界面控件
        /// </summary>
        private CalleePwdValidatePage mCalleePwdValidatePage;

        /// <summary>
        /// Built once, the first time IncomingCallFrame becomes visible. CallResultEvent is
        /// subscribed only at creation, so the handler is attached once.
        /// </summary>
        private IncomingCallPage mIncomingCallPage;

        /// <summary>
        /// Small preview of new chat messages, anchored to CallToolBarBorder.
        /// HandleMeetChatMsgWinState decides whether it shows.
        /// </summary>
        private MettingChatMsgWindow mChatMsgWin = null;
        /// <summary>
        /// Message count recorded when the preview was last shown or the count dropped to zero or
        /// below. A preview is only triggered by a count that differs from this value.
        /// </summary>
        private int preMsgCount = 0;
        /// <summary>
        /// Face-detect settings window opened by OpenAiFaceDecSettingWin. The field is not cleared
        /// on close.
        /// </summary>
        private AiFaceDetectSettingWin aiFaceDetectSettingWin;
        /// <summary>
        /// Request-to-speak window. Its Closed handler resets this field to null so the next
        /// ActionRequestDetail builds a new one.
        /// </summary>
        private RequestSpeakWindow mRequestSpeakWindow;
        /// <summary>
        /// Latest group-conference tip window. OpenGroupInfoWindow closes the previous one before
        /// storing a new one here.
        /// </summary>
        private Window GroupConferenceWindow = null;

        public CallSessionWindow()
        {
            // The view model is created and made DataContext before InitializeComponent, so XAML
            // bindings resolve against it as soon as the elements are built.
            viewModel = new CallSessionViewModel(this);
            DataContext = viewModel;
            InitializeComponent();
        }

        private void InitConferenceReminder()
        {
            // A 288 by 144 reminder anchored top-left. It starts hidden until a reminder is shown.
            mConferenceReminder = new ConferenceReminder(this);
            mConferenceReminder?.SetPosition(0, 0, 288, 144, HorizontalAlignment.Left, VerticalAlignment.Top);
            mConferenceReminder?.Hide();
        }

        /// <summary>
        /// 关闭通话界面下，所有需要跟随窗口关闭的子窗口
        /// </summary>
        public void CloseAttachedWindow()
        {
            // Closes the three translation-related windows; each close also nulls its field.
            CloseTransLatorNotifyWin();
            CloseTranlatorPopWin();
            CloseTransLanguageSelectWin();
        }

        private void InitCallSessionInfo()
        {
            // NemoLive mode widens the window to the default width, gives the drop-call toolbar
            // column 90 units and the live column ColumnNemoLiveWidth (380). It shows End Live
            // when LiveAction is exactly "start", otherwise Quit Live, and hides the normal
            // drop-call and record-forbidden buttons.
            if (CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive)
            {
                Width = Res.GetDimension("defaultCallSessionWindowWidth");
                MinWidth = Res.GetDimension("defaultCallSessionWindowWidth");
                toolBarDropCallColumn.Width = new GridLength(90);
                UpdateLiveSize(ColumnNemoLiveWidth);
                if (LiveService.GetService().LiveAction.Equals("start"))
                {
                    EndLiveBtn.Visibility = Visibility.Visible;
                    QuitLiveBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    EndLiveBtn.Visibility = Visibility.Collapsed;
                    QuitLiveBtn.Visibility = Visibility.Visible;
                }
                DropCallBtn.Visibility = Visibility.Collapsed;
                StartRecordForbiddenBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Other modes use the minimum width and remove CallGrid's second column, which
                // only NemoLive keeps. Loaded runs this once; each further call would remove
                // another column.
                Width = Res.GetDimension("minCallSessionWindowWidth");
                MinWidth = Res.GetDimension("minCallSessionWindowWidth");
                RemoveCallGridColumn(1);
                this.HideToolBar();
            }
        }

        public void HideToolBar()
        {
            // When the configuration asks for the toolbar to stay visible during a call, this
            // returns before touching anything.
            Log.Info(string.Format("--HideToolBar-- EnableShowToolbarIncall{0}", ConfigService.GetService().EnableShowToolbarIncall) + string.Format(";CallToolBarBorder visibility:{0}", CallToolBarBorder.Visibility));
            if (ConfigService.GetService().EnableShowToolbarIncall)
            {
                return;
            }
            // Hidden rather than Collapsed, so the toolbar keeps its layout space while invisible.
            viewModel.CallToolBarModel.CallToolBarVisibility = Visibility.Hidden;
            // The null-conditional call lets this run before InitConferenceReminder has created
            // the reminder.
            mConferenceReminder?.HideReminderBar();
        }

        public void InitClearLayout()
        {
            // Goes through ViewModelLocator rather than the local field; the null-conditional
            // makes it a no-op when the locator has no call-session view model.
            ViewModelLocator.Instance.CallSessionVM?.InitClearLayout();
        }

        public void SetWindowEnableStatus(bool isEnable)
        {
            // Disables input for the whole window. The FECC window's Closed handler calls this
            // with true to re-enable it.
            IsEnabled = isEnable;
        }

        public bool GetCameraStatus()
        {
            // The camera counts as on when the toolbar offers the "close camera" control, that is
            // when CloseCameraVisible is Visible.
            return ViewModelLocator.Instance.CallSessionVM.CallToolBarModel.CloseCameraVisible == Visibility.Visible;
        }

        public void OnCallEventReport(CallEventReportInfoManaged info)
        {
            ViewModelLocator.Instance.CallSessionVM.onCallEventReport(info);
        }

        public void UpdateLayoutAudioValume()
        {
            ViewModelLocator.Instance.CallSessionVM.UpdateLayoutAudioVolume();
        }

        /// <summary>
        /// 双击打开码流详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IncallTime_MouseRightDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click (ClickCount 2) opens the statistics window; single clicks fall
            // through.
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow();
            }
        }

        /// <summary>
        /// double click marks the audio dump
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IncallTime_MouseLeftDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // A double click turns on the audio dump flag before marking the dumper, then
                // confirms with a popup. Handled stops the click from reaching parent handlers
                // such as the title-bar maximize toggle.
                AudioService.GetService().IsAEDump = true;
                AudioService.GetService().MarkAEDumper();
                string AEDumperMarkNotify = (string)Application.Current.FindResource("AEDumperMark");
                AppUIState.getIntance().popupNotify(AEDumperMarkNotify, this);
                e.Handled = true;
            }
        }

        public void OpenFeccWindow()
        {
            // The existing FECC window is reused only while it is still loaded. Otherwise a new
            // one is made with a Closed handler that re-enables this window.
            if (FECCWindow == null || !FECCWindow.IsLoaded)
            {
                FECCWindow = new FeccOpWindow();
                FECCWindow.Closed += delegate
                {
                    SetWindowEnableStatus(true);
                };
            }
            // Owner and position are reapplied on every open, so a reused window follows the main
            // window. It is topmost only while the AI call layout is on, and refreshes device
            // capabilities before showing.
            FECCWindow.Owner = this;
            UpdateFeccWindowPosition();
            FECCWindow.Topmost = AiService.GetService().IsCallLayoutAiOn;
            FECCWindow.updatePidDevCapability();
            FECCWindow.Show();
        }
        public void CloseFeccWindow()
        {
            FECCWindow?.Close();
            // Nulling the field makes the next OpenFeccWindow create a new window.
            FECCWindow = null;
        }
        public void UpdatePidDevCapability()
        {
            FECCWindow?.updatePidDevCapability();
        }
        public void UpdateFeccWindowPosition()
        {
            if (FECCWindow == null)
            {
                return;
            }
            // Places the FECC window 20 units in from the right edge, left of the live column, and
            // centered vertically. For example, Left 100, Width 1200, FECC width 300 and live
            // column 380 give Left 600; Top 50, Height 800 and FECC height 200 give Top 350.
            FECCWindow.Left = Left + Width - 20 - FECCWindow.Width - ColumnNemoLive.Width.Value;
            FECCWindow.Top = Top + (Height - FECCWindow.Height) / 2;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #region DLL

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The resizer is created before the base call. It then exists before any handler that
            // uses mResizer can run.
            mResizer = new WindowResizer(this);
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            // Hooks WndProc into the window's message loop when an HwndSource is available.
            if (source != null) source.AddHook(new HwndSourceHook(WndProc));
        }

        public override void UpdateWindowToolbarState(bool isNormalState)
        {
            WindowToolBar.IsNormalState = isNormalState;
            if (isNormalState)
            {
                // Returning to normal state replays the last push caption and raises the reminder
                // to topmost.
                OnCaptionNotify(PreviousCapNotify);
                this.mConferenceReminder.Topmost = true;
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0046:
                case 0x0047:
                    break;
            }

            // The hook never marks a message handled, so every message continues to default
            // processing.
            handled = false;
            return IntPtr.Zero;
        }

        #endregion DLL

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void root_Closed(object sender, EventArgs e)
        {
            ((CallSessionViewModel)DataContext).Window_Closed.Execute(e);
        }

        private void root_StateChanged(object sender, EventArgs e)
        {
            // All window state handling lives in WindowStateUpdated.
            WindowStateUpdated();
        }

        private void WindowStateUpdated()
        {
            Log.Debug(string.Format("WindowStateUpdated:{0}", WindowState));
            // In Normal or Maximized state the toolbar is re-enabled, and if the shared window
            // mode is MiniWindow the mini window is told to exit.
            if (WindowState == System.Windows.WindowState.Normal || WindowState == System.Windows.WindowState.Maximized)
            {
                SetbActiveUCToolBar(true);
                if (BaseCallViewModel<ICallSessionView>.WindowShowMode == WindowMode.MiniWindow)
                {
                    miniWindow.ExitSmallWindow();
                }
            }
            else if (WindowState == System.Windows.WindowState.Minimized)
            {
                // When minimized, this returns early if the setting hides the mini window during
                // local sharing and local content is being shared; otherwise it only logs.
                if (ConfigService.GetService().LocalSetting.hideMiniWindowInSharing && MainViewModel.GetInstance().SharingLocalContent)
                {
                    return;
                }
                Log.Debug(string.Format("WindowStateUpdated:{0}", WindowState));
            }
        }

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (CallSessionViewModel)DataContext;
            // Both handlers run whenever the view model raises checkEvent: one hides the mini
            // window, the other re-evaluates the chat preview.
            viewModel.checkEvent += HideMiniWindow;
            viewModel.checkEvent += HandleMeetChatMsgWinState;
            log.Info(string.Format("UpdateMicCameraState---InCallMicMute:{0},InCallVideoMute:{1}", CallService.GetService().InCallMicMute, CallService.GetService().InCallVideoMute));
            // Pushes the service's current mic and camera mute states into the view model before
            // the window finishes loading.
            viewModel.UpdateMicCameraState(CallService.GetService().InCallMicMute, CallService.GetService().InCallVideoMute);
            // Centers an 854 by 566 box in the work area. A 1920 by 1040 work area gives Left 533
            // and Top 237.
            Left = (SystemParameters.WorkArea.Width - 854) / 2;
            Top = (SystemParameters.WorkArea.Height - 566) / 2;
            ShowActivated = false;
            // The grid goes first and the reminder before InitCallSessionInfo. That step's
            // HideToolBar only hides the reminder bar if the reminder already exists.
            InitVideoGrid();
            InitConferenceReminder();
            InitCallSessionInfo();
            InitChatMsgWin();
            // Opening the "more" popup re-evaluates the chat preview, which hides it while the
            // popup is open.
            pop_more.Opened += (s, a) => { HandleMeetChatMsgWinState(); };
            // LoadedCommand runs last, after this window's own satellites exist.
            viewModel.LoadedCommand.Execute(this);
        }

        /// <summary>
        ///  init window video grid
        /// </summary>
        private void InitVideoGrid()
        {
            // Builds a square grid of CommonMultiple rows and columns. Default definitions size
            // every cell equally; a value of 6, for example, gives 36 equal cells.
            LayoutVideoGrid.RowDefinitions.Clear();
            LayoutVideoGrid.ColumnDefinitions.Clear();
            LayoutVideoGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            LayoutVideoGrid.VerticalAlignment = VerticalAlignment.Stretch;
            for (int i = 0; i < CallSessionViewModel.CommonMultiple; i++)
            {
                var colDef = new ColumnDefinition();
                LayoutVideoGrid.ColumnDefinitions.Add(colDef);
                var rowDef = new RowDefinition();
                LayoutVideoGrid.RowDefinitions.Add(rowDef);
            }
            // The tip popup is set up with the same grid and size. OnCaptionNotify later uses
            // LayoutCell.TipPopWin as the caption label's host.
            LayoutCell.InitTipPopWin(LayoutVideoGrid, CallSessionViewModel.CommonMultiple);
        }

        #region mini window

        public override void CreateSmallwindow(WindowPositionStatus wps, bool defaultHolding = false)
        {
            // A mini window is reused only while WindowHelper says it still exists; otherwise one
            // is built over the same view model.
            if (!WindowHelper.CheckWindowExist<MiniCallSessionWindow>(miniWindow))
            {
                miniWindow = new MiniCallSessionWindow(DataContext as CallSessionViewModel);
            }

            // Position and topmost come from the caller's WindowPositionStatus. The mini window
            // stays out of the taskbar, and the view model is notified only after it is shown.
            miniWindow.Top = wps.Top;
            miniWindow.Left = wps.Left;
            miniWindow.Topmost = wps.Topmost;
            miniWindow.ShowInTaskbar = false;
            miniWindow.Holding = defaultHolding;
            miniWindow.Show();
            ((CallSessionViewModel)DataContext)?.MiniWindowElementChanged();
        }

        public void HideMiniWindow()
        {
            miniWindow?.Hide();
        }

        public void ShowMiniWindow()
        {
            miniWindow?.Show();
        }

        public void CloseMiniWindow()
        {
            // The video child is removed before the window closes.
            miniWindow?.RemoveWinVideoChild();
            miniWindow?.Close();
        }

        public void MiniCallWindowCameraStateChanged()
        {
            miniWindow?.UpdateCameraStateChanged();
        }

        public void MiniCallWindowMicStateChanged()
        {
            miniWindow?.UpdateMuteStateChange();
        }
        #endregion

        private void root_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

            // Resets the parent of the first camera's video element before the window closes, then
            // closes the mini window.
            var window = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.VIDEO_CAPTURE_ORDINAL_1) as VideoHWND;
            window?.ResetParent();
            CloseMiniWindow();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the title border tries the maximize command first and falls back
            // to the normal-size command when maximize cannot execute, so it toggles between the
            // two.
            if (e.ClickCount == 2)//双击放大窗口
            {
                var viewModel = (CallSessionViewModel)DataContext;
                if (viewModel.BtnMainMaximize_Click.CanExecute(null))
                {
                    viewModel.BtnMainMaximize_Click.Execute(null);
                }
                else
                {
                    if (viewModel.BtnMainNormal_Click.CanExecute(null))
                    {
                        viewModel.BtnMainNormal_Click.Execute(null);
                    }
                }
            }
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            ((CallSessionViewModel)DataContext).WindowMouseMove();
        }

        private void Button_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Swallows double clicks on title-bar buttons so they do not reach
            // Border_MouseLeftButtonDown and toggle the window size.
            if (e.ClickCount == 2)//双击界面上标题栏上的button按钮，md导致放大缩小
            {
                e.Handled = true;
            }
        }

        private void openAnnoOp(object sender, RoutedEventArgs e)
        {
        }

        public void SetPasswordBoxFocus()
        {
        }

        public void ReminderMe()
        {
            // Delegates to the locator's call-session view model, not the local field.
            ViewModelLocator.Instance.CallSessionVM.ReminderMe();
        }

        private void root_Activated(object sender, EventArgs e)
        {
        }

        private void netState_Btn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Handled keeps the double click from bubbling to parent elements.
            AppUIState.getIntance().OpenCallStatisticWindow();
            e.Handled = true;
        }

        private void copynumber_btn_Click(object sender, RoutedEventArgs e)
        {
            // Clipboard is cleared before the meeting number is set, and a success popup confirms
            // the copy.
            Clipboard.Clear();
            Clipboard.SetDataObject(cloudMeetNumber_run.Text);
            AppUIState.getIntance().popupNotify(
                (string)Application.Current.FindResource("CloudMeetNumberCopied"),
                AppUIState.getIntance().CallSessionWindow, 250, 6000, null, 14, 0.8, false, true, "infoSuccessIcon", 27
            );
        }

        private void copyLink_btn_Click(object sender, RoutedEventArgs e)
        {
            // Same clipboard sequence and popup arguments as copynumber_btn_Click, applied to the
            // meeting link.
            Clipboard.Clear();
            Clipboard.SetDataObject(meetingLink_run.Text);
            AppUIState.getIntance().popupNotify(
                (string)Application.Current.FindResource("joinMeetUrlCopied"),
                AppUIState.getIntance().CallSessionWindow, 250, 6000, null, 14, 0.8, false, true, "infoSuccessIcon", 27
            );
        }

        private void mettingLinkInfo_pop_MouseEnter(object sender, MouseEventArgs e)
        {
            // Opens the meeting-info popup on hover; an already open popup is left alone.
            if (!mettingLinkInfo_pop.IsOpen)
            {
                mettingLinkInfo_pop.IsOpen = true;
            }
        }

        private void mettingLinkInfo_pop_MouseLeave(object sender, MouseEventArgs e)
        {
            // The popup stays open while the pointer is over either the popup or the meetingInfo
            // element, so moving between the two does not close it.
            if (mettingLinkInfo_pop.IsMouseOver || meetingInfo.IsMouseOver)
            { return; }
            if (mettingLinkInfo_pop.IsOpen)
            {
                mettingLinkInfo_pop.IsOpen = false;
            }
        }

        private void StartShowMeetinfoTimer()
        {
            // The timer is created once with a 5000 ms interval. Start is skipped while it runs,
            // so re-entering does not restart the current interval.
            if (timer == null)
            {
                timer = new DispatcherTimer()
                {
                    Interval = TimeSpan.FromMilliseconds(5000)
                };
                timer.Tick += Timer_Tick;
            }
            if (!timer.IsEnabled)
            {
                timer.Start();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // The timer is not stopped here, so it keeps firing every five seconds until
            // meetingInfo_MouseLeave stops it.
            if (mettingLinkInfo_pop.IsMouseOver) { return; }
            mettingLinkInfo_pop.IsOpen = false;
        }

        private void meetingInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            // The auto-close timer starts before the popup opens, so a popup left alone closes
            // after five seconds.
            StartShowMeetinfoTimer();
            mettingLinkInfo_pop_MouseEnter(sender, e);
        }

        private void meetingInfo_MouseLeave(object sender, MouseEventArgs e)
        {
            // Stops auto-close, then applies the same hover rule as leaving the popup.
            timer?.Stop();
            mettingLinkInfo_pop_MouseLeave(sender, e);
        }

        #region LiveWeb

        public void InitLiveWeb()
        {
            mLiveWeb = new WebBrowserOverlay(NemoLiveBorder);
        }

        public void ShowLiveWeb(string url = null)
        {
            // A closed overlay is recreated. The URL is applied only when non-empty, so a call
            // without one re-shows the last page.
            if (!WindowHelper.CheckWindowExist<WebBrowserOverlay>(mLiveWeb))
            {
                InitLiveWeb();
            }
            if (!string.IsNullOrEmpty(url) && mLiveWeb != null)
                mLiveWeb.Url = url;

            mLiveWeb?.Show();
        }

        public void UpdateLiveSize(double width)
        {
            // Sets the live column to a fixed pixel width; InitCallSessionInfo passes
            // ColumnNemoLiveWidth.
            ColumnNemoLive.Width = new GridLength(width);
        }

        public void HideLiveWeb()
        {
            mLiveWeb?.Hide();
        }

        public void CloseLiveWeb()
        {
            // The inner browser is disposed before the overlay window is closed.
            mLiveWeb?._wb.Dispose();
            mLiveWeb?.Close();
        }

        public void UpdateLiveTitle(string title)
        {
            NemoLiveTitle.Text = title;
        }
        public bool CheckLiveWebExist()
        {
            return WindowHelper.CheckWindowExist<WebBrowserOverlay>(mLiveWeb);
        }
        #endregion

        /// <summary>
        /// 由于MorePopup的PlacementTarget为 更多按钮button，会导致工具条高度变化后，
        /// Popup不会自动刷新位置
        /// </summary>
        public void UpdateMorePopupLocation()
        {
            // Calls Popup's non-public UpdatePosition through reflection. The null-conditional
            // makes this a no-op if the method is not found.
            MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
            mi?.Invoke(pop_more, null);
        }

        public void RemoveCallGridColumn(int index)
        {
            // Index-based removal; an index at or past the column count throws
            // ArgumentOutOfRangeException.
            CallGrid.ColumnDefinitions.RemoveAt(index);
        }

        /// <summary>
        /// 初始化翻页行为按钮
        /// </summary>
        public void InitTurningPageButton()
        {
            // Buttons are only built while the window is open. Their click events go straight to
            // the view model's page-turn handlers.
            if (!this.IsClosed)
            {
                mTurningPageNextBtn = new TurningPageNextBtn(this, CallToolBarBorder);
                mTurningPageBackBtn = new TurningPageBackBtn(this);
                var viewModel = (CallSessionViewModel)DataContext;
                mTurningPageNextBtn.NextBtnClicked += viewModel.MTurningPageNextBtn_NextBtnClicked;
                mTurningPageBackBtn.BackBtnClicked += viewModel.MTurningPageBackBtn_BackBtnClicked;
                mTurningPageBackBtn.HomeBtnClicked += viewModel.MTurningPageBackBtn_HomeBtnClicked;
            }
        }

        /// <summary>
        /// The left flag drives the back button and the right flag drives the next button. nextText
        /// becomes the next button's tip, and backVisible controls the back-to-first-page control.
        /// </summary>
        public void UpdateTurningPageButtonStatus(bool left, bool right, bool backVisible, string nextText = "")
        {
            if (mTurningPageNextBtn != null)
            {
                mTurningPageNextBtn.Visibility = right ? Visibility.Visible : Visibility.Collapsed;
            }
            if (mTurningPageNextBtn != null)
            {
                mTurningPageBackBtn.Visibility = left ? Visibility.Visible : Visibility.Collapsed;
            }
            mTurningPageNextBtn.SetTipNumber(nextText);
            mTurningPageBackBtn.SetBackFirstPageVisible(backVisible);
        }

        public void UpdateTurningPageButton()
        {
            // Each existing button is repositioned. Toggling Topmost on, activating, then turning
            // it off brings the button to the front without leaving it topmost.
            if (mTurningPageBackBtn != null)
            {
                mTurningPageBackBtn.UpdatePosition();
                mTurningPageBackBtn.Topmost = true;
                mTurningPageBackBtn.Activate();
                mTurningPageBackBtn.Topmost = false;
            }
            if (mTurningPageNextBtn != null)
            {
                mTurningPageNextBtn.UpdatePosition();
                mTurningPageNextBtn.Topmost = true;
                mTurningPageNextBtn.Activate();
                mTurningPageNextBtn.Topmost = false;
            }
        }

        private void CalleePwdValidateFrame_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The page is created once and navigated to each time the frame becomes visible, then
            // passed to the view model.
            log.Info($"--CalleePwdValidateFrame_OnIsVisibleChanged-- visibility:{CalleePwdValidateFrame.Visibility}");
            if (CalleePwdValidateFrame.Visibility == Visibility.Visible)
            {
                if (mCalleePwdValidatePage == null)
                {
                    mCalleePwdValidatePage = new CalleePwdValidatePage();
                }
                CalleePwdValidateFrame.NavigationService.Navigate(mCalleePwdValidatePage);

                ((CallSessionViewModel)DataContext).OnCalleePwdValidatePageShow(mCalleePwdValidatePage);
            }
        }

        private void IncomingCallFrame_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Same create-once-and-navigate pattern as the password page. The view model receives
            // the page every time it is shown.
            if (IncomingCallFrame.Visibility == Visibility.Visible)
            {
                if (mIncomingCallPage == null)
                {
                    mIncomingCallPage = new IncomingCallPage();
                    mIncomingCallPage.CallResultEvent += HandleIncomingCallResult;
                }
                IncomingCallFrame.NavigationService.Navigate(mIncomingCallPage);

                ((CallSessionViewModel)DataContext).OnIncomingCallPageShow(mIncomingCallPage);
            }
        }

        public override void SetOutCallBorderChild(FrameworkElement element)
        {
            // Replaces whatever the local preview cell held with the given element.
            LocalPreviewCell.Child = element;
        }

        public override void ShowReminderBar()
        {
            // Reminder calls pass straight to mConferenceReminder. They need
            // InitConferenceReminder to have run.
            mConferenceReminder.ShowReminderBar();
        }

        public override void HideReminderBar()
        {
            mConferenceReminder.HideReminderBar();
        }

        public override void AddReminderInfo(string info)
        {
            mConferenceReminder.AddConference(info);
        }

        public override void LeaveReminderInfo(string info)
        {
            mConferenceReminder.LeaveConference(info);
        }

        public override void UpdateReminderPosition()
        {
            mConferenceReminder.UpdatePosition();
        }

        public override void ClearAllReminder()
        {
            // The only reminder override that tolerates a missing reminder.
            mConferenceReminder?.ClearAllReminder();
        }

        public override void CloseCallWindow()
        {
            InitClearLayout(); //在关窗口的时候，reset VideoWindows，以重新分配防止断开后Window之前的内存被释放
            Close();
        }

        /// <summary>
        /// Resize the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Dragging an edge resizes only when the window is not maximized.
            if (WindowState != WindowState.Maximized)
                mResizer.resizeWindow(e.Source);
        }

        /// <summary>
        /// Display resize cursors over window edges
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Resize cursors appear only outside the maximized state; when maximized the cursor is
            // reset instead.
            if (WindowState != WindowState.Maximized)
                mResizer.displayResizeCursor(e.Source);
            else
                mResizer.resetCursor();
        }

        /// <summary>
        /// Reset cursor to default after resize
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rectangle_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving an edge resets the cursor and, once the window is loaded, replays the last
            // push caption.
            mResizer.resetCursor();
            if (IsLoaded)
                OnCaptionNotify(PreviousCapNotify);
        }

        #region caption notify

        public void ShowPreviousCaptionNotify()
        {
            OnCaptionNotify(PreviousCapNotify);
        }

        public void OnCaptionNotify(CaptionNotify caption)
        {
            // Does nothing once this window is closed.
            if (!WindowHelper.CheckWindowExist<CallSessionWindow>(this))
            {
                log.Info("this is closed,don`t show");
                return;
            }
            // Makes sure a label window exists, centered with zero size until content is measured.
            if (!WindowHelper.CheckWindowExist<VideoLabel>(mCaptionVideoLabel))
            {
                mCaptionVideoLabel = new VideoLabel(LayoutCell.TipPopWin, this);
                mCaptionVideoLabel.SetPosition(0, 0, 0, 0, HorizontalAlignment.Center, VerticalAlignment.Center);
            }
            // Cleared before the checks, so every outcome except a "push" also forgets the
            // replayable caption.
            PreviousCapNotify = null;
            // A null caption, or an empty action or content, closes the label, which also nulls
            // mCaptionVideoLabel.
            if (caption == null || caption.action == null || (caption.action.Length == 0) ||
                caption.content == null ||
                (caption.content.Length == 0))
            {
                CloseCaption();
                return;
            }
            log.Info("---caption---: cation: " + caption.action + ", content: " + caption.content + ", location: " +
                     caption.location + ", scroll: " + caption.scroll);
            var viewModel = (CallSessionViewModel)DataContext;
            // Only the exact, case-sensitive action "push" shows a caption.
            if (caption.action.Equals("push")) // push notify
            {
                PreviousCapNotify = caption;

                // On hold the caption is remembered but the label is closed, so a later replay
                // shows it.
                if (viewModel.IsOnholdState)
                {
                    CloseCaption();
                }
                else
                {
                    OutlinedText captioContent = null;
                    if (mCaptionVideoLabel != null)
                    {
                        // Reuse path: if the label's first child is an OutlinedText with the same
                        // action, location and scroll, it is updated in place instead of rebuilt.
                        if (((Grid)mCaptionVideoLabel.Content)?.Children?.Count > 0)
                        {
                            captioContent = ((Grid)mCaptionVideoLabel.Content).Children[0] as OutlinedText;
                            if (captioContent != null)
                            {
                                log.Info("captioContent !=NULL,return");
                                if (captioContent.action == caption.action &&
                                    captioContent.location == caption.location &&
                                    captioContent.scroll == caption.scroll)
                                {
                                    captioContent.Text = caption.content;
                                    captioContent.SetOutlinedText(caption.action, caption.content,
                                        caption.location, caption.scroll);
                                    CaptionUtil.UpdateCaptionFontSize(Width, caption, captioContent,
                                        CaptionUtil.GetSplitCount(caption));
                                    CaptionUtil.UpdateCaptionBackground(caption, captioContent, mCaptionVideoLabel);
                                    CaptionUtil.UpdateCaptionForeground(caption, captioContent);
                                    // The label is resized only when its width differs from
                                    // CallGrid's. Scrolling captions then get their marquee
                                    // restarted to match the new width.
                                    if (mCaptionVideoLabel.ActualWidth != CallGrid?.ActualWidth)
                                    {
                                        mCaptionVideoLabel?.SetSize((int)CallGrid?.ActualWidth, (int)captioContent.MaxTextHeight, CallGrid);
                                        if (caption.scroll > 0)
                                        {
                                            // Passing null removes the running margin animation
                                            // first, so the new one does not stack on it.
                                            captioContent?.BeginAnimation(FrameworkElement.MarginProperty, null);
                                            ThicknessAnimation ta = new ThicknessAnimation();
                                            ta.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);
                                            ta.To = new Thickness(-captioContent.MinWidth, 0, 0, 0);
                                            ta.RepeatBehavior = RepeatBehavior.Forever;
                                            // Duration scales with travel distance: (label width +
                                            // text minimum width) / 900 × 30 seconds. A 1200-wide
                                            // label and 600-wide text give 1800 / 900 × 30 = 60
                                            // seconds, about 30 units per second.
                                            double seconds = Math.Abs((mCaptionVideoLabel.ActualWidth + captioContent.MinWidth) / 900) * 30;
                                            ta.Duration = new Duration(TimeSpan.FromSeconds(seconds));
                                            Timeline.SetDesiredFrameRate(ta, 50);
                                            captioContent?.BeginAnimation(FrameworkElement.MarginProperty, ta);
                                        }
                                    }
                                    // The label is shown only in normal window mode and hidden
                                    // otherwise.
                                    if (BaseCallViewModel<ICallView>.WindowShowMode == WindowMode.NormalWindow)
                                    {
                                        mCaptionVideoLabel.Show();
                                    }
                                    else
                                    {
                                        mCaptionVideoLabel.Hide();
                                    }

                                    // Returning here skips the rebuild below.
                                    return;
                                }
                            }

                        }
                    }
                    else
                    {
                        mCaptionVideoLabel = new VideoLabel(LayoutCell.TipPopWin, this);
                    }
                    // Build path: a new OutlinedText is made and kept collapsed until its position
                    // and animation are set.
                    captioContent = new OutlinedText();
                    captioContent.SetOutlinedText(caption.action, caption.content, caption.location, caption.scroll);
                    captioContent.Visibility = Visibility.Collapsed;
                    // The split count feeds the font-size calculation below.
                    int splitCount = CaptionUtil.GetSplitCount(caption);
                    captioContent.Text = caption.content;
                    captioContent.Font = new FontFamily("Microsoft YaHei Bold");
                    CaptionUtil.UpdateCaptionFontSize(Width, caption, captioContent, splitCount);
                    CaptionUtil.UpdateCaptionBackground(caption, captioContent, mCaptionVideoLabel);
                    CaptionUtil.UpdateCaptionForeground(caption, captioContent);
                    log.Info(string.Format("captioContent.MaxTextWidth:{0},And this.Width:{1}", captioContent.MaxTextWidth, Width));
                    captioContent.Bold = true;
                    captioContent.VerticalAlignment = VerticalAlignment.Center;
                    captioContent.HorizontalAlignment = HorizontalAlignment.Center;
                    // Overrides the line above: scrolling captions align left so the margin
                    // animation starts at the label's left edge; others stay centered.
                    captioContent.HorizontalAlignment = (caption.scroll > 0) ? HorizontalAlignment.Left : HorizontalAlignment.Center;
                    mCaptionVideoLabel.Background = Brushes.Transparent;
                    mCaptionVideoLabel.Opacity = 1;
                    mCaptionVideoLabel.SetChild(captioContent);
                    // The label is shown only when the text is non-empty.
                    if (!string.IsNullOrEmpty(captioContent.Text))
                    {
                        mCaptionVideoLabel.Show();
                    }
                    else
                    {
                        mCaptionVideoLabel.Hide();
                    }
                    // "top" pins the label to the top of CallGrid and "bottom" to its bottom; any
                    // other location centers it.
                    if (caption.location == "top")
                    {
                        mCaptionVideoLabel.SetPosition(0, 0, (int)CallGrid?.ActualWidth, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Top, CallGrid);
                    }
                    else if (caption.location == "bottom")
                    {
                        // The negative offset lifts a bottom caption by the toolbar's current
                        // height, so a 60-high toolbar gives -60 and the caption sits above it.
                        mCaptionVideoLabel.SetPosition(0, -(int)CallToolBarBorder.ActualHeight, (int)CallGrid?.ActualWidth, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Bottom, CallGrid);
                    }
                    else
                    {
                        mCaptionVideoLabel.SetPosition(0, 0, (int)CallGrid?.ActualWidth, (int)captioContent.MaxTextHeight, HorizontalAlignment.Center, VerticalAlignment.Center, CallGrid);
                    }
                    log.Info("OnCaptionNotify");
                    // This block runs inline rather than through the dispatcher. Any exception
                    // from it is logged and not rethrown.
                    try
                    {
                        log.Info("OnCaptionNotifyBeginInvoke ");
                        {
                            if (caption.scroll > 0)
                            {
                                captioContent.HorizontalAlignment = HorizontalAlignment.Left;
                                // The label is aligned with the window's left edge. The text
                                // slides from the label's right edge to minus its own width, so it
                                // fully leaves before repeating forever.
                                mCaptionVideoLabel.Left = Left;
                                ThicknessAnimation ta = new ThicknessAnimation();
                                ta.From = new Thickness(mCaptionVideoLabel.ActualWidth, 0, 0, 0);
                                ta.To = new Thickness(-captioContent.MinWidth, 0, 0, 0);
                                ta.RepeatBehavior = RepeatBehavior.Forever;
                                double seconds = Math.Abs((mCaptionVideoLabel.ActualWidth + captioContent.MinWidth) / 900) * 30;
                                ta.Duration = new Duration(TimeSpan.FromSeconds(seconds));
                                Timeline.SetDesiredFrameRate(ta, 60);
                                captioContent?.BeginAnimation(FrameworkElement.MarginProperty, ta);
                            }
                            else
                            {
                                // Non-scrolling captions stop any running scroll and wrap at 80%
                                // of the owner width; an owner 1000 wide wraps at 800.
                                mCaptionVideoLabel?.EndThicknessScroll();
                                captioContent.MaxTextWidth = mCaptionVideoLabel.Owner.Width * 0.8;
                                captioContent.HorizontalAlignment = HorizontalAlignment.Center;
                            }
                            // The text becomes visible only now, after fullscreen state and
                            // position are applied. The label stays visible only in normal window
                            // mode.
                            captioContent.Visibility = Visibility.Visible;
                            mCaptionVideoLabel?.SetParentFullScreenState(IsFullScreen);
                            mCaptionVideoLabel?.UpdatePosition();
                            mCaptionVideoLabel.Visibility = BaseCallViewModel<ICallView>.WindowShowMode == WindowMode.NormalWindow ? Visibility.Visible : Visibility.Collapsed;
                            log.Info("mCaptionVideoLabel " + mCaptionVideoLabel.Visibility + ",WindowShowMode:" + BaseCallViewModel<ICallView>.WindowShowMode);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error in Dispatcher.begininvoke,error is: " + ex);
                    }
                }
            }
            else // 非push，则关闭
            {
                // Any action other than "push" closes the caption.
                PreviousCapNotify = null;
                CloseCaption();
            }


        }

        public void UpdateCaptionPosition(bool parentIsInFullScreen)
        {
            log.Debug("UpdateLabelPosition");
            // Queued at Render priority on this window's dispatcher, so callers return before
            // labels move.
            Dispatcher.BeginInvoke(DispatcherPriority.Render,
                        new Action(() =>
                        {
                            // The lock on mVideoLabList covers the caption label, every
                            // share-announcement label and both page-turn buttons.
                            lock (mVideoLabList)
                            {
                                log.Debug("UpdateLabelPosition0");
                                if (mCaptionVideoLabel != null)
                                {
                                    mCaptionVideoLabel.SetParentFullScreenState(parentIsInFullScreen);
                                    mCaptionVideoLabel.UpdatePosition();
                                }

                                foreach (var item in mVideoLabList)
                                {
                                    // Null entries in the dictionary are skipped.
                                    if (item.Value != null)
                                    {
                                        item.Value.SetParentFullScreenState(parentIsInFullScreen);
                                        item.Value.UpdatePosition();
                                    }
                                }

                                if (mTurningPageBackBtn != null)
                                {
                                    mTurningPageBackBtn.SetParentFullScreenState(parentIsInFullScreen);
                                }

                                if (mTurningPageNextBtn != null)
                                {
                                    mTurningPageNextBtn.SetParentFullScreenState(parentIsInFullScreen);
                                }
                            }
                        }));
        }

        public void HideCaption()
        {
            // Hiding keeps the label for reuse; CloseCaption discards it.
            mCaptionVideoLabel?.Hide();
        }

        public void CloseCaption()
        {
            if (mCaptionVideoLabel != null)
            {
                mCaptionVideoLabel.Close();
                mCaptionVideoLabel = null;
            }
        }

        #endregion caption notify

        #region 互动翻译

        public void OpenTransLanguageSelectWin(INotifyPropertyChanged viewModel)
        {
            log.Info("OpenTransLanguageSelectWin");
            // Closing first means the existence check below always creates a new window, so each
            // open uses the view model passed in.
            CloseTransLanguageSelectWin();
            if (!WindowHelper.CheckWindowExist<TranslateLanguageSelectWindow>(mTransLanguageSelectWin))
            {
                mTransLanguageSelectWin = new TranslateLanguageSelectWindow(viewModel);
            }

            mTransLanguageSelectWin.Owner = this;
            mTransLanguageSelectWin.Show();
        }

        public void CloseTransLanguageSelectWin()
        {
            log.Info("CloseTransLanguageSelectWin");
            mTransLanguageSelectWin?.Close();
            mTransLanguageSelectWin = null;
        }

        public void OpenTransLatorNotifyWin(INotifyPropertyChanged viewModel)
        {
            log.Info("OpenTransLatorNotifyWin");
            // The notify window is reused while it exists; Owner is reapplied before each Show.
            if (!WindowHelper.CheckWindowExist<TranslatorNotifyWindow>(mTransLatorNotifyWin))
            {
                mTransLatorNotifyWin = new TranslatorNotifyWindow(viewModel);
            }

            mTransLatorNotifyWin.Owner = this;
            mTransLatorNotifyWin.Show();
        }

        public void CloseTransLatorNotifyWin()
        {
            log.Info("CloseTransLatorNotifyWin");
            mTransLatorNotifyWin?.Close();
            mTransLatorNotifyWin = null;
        }

        public void OpenTranlatorPopWin(INotifyPropertyChanged viewModel)
        {
            log.Info("OpenTranlatorPopWin");

            if (!WindowHelper.CheckWindowExist<TranslatorNotifyWindow>(mTransLatorNotifyWin))
            {
                mTranlatorPopWin = new TranlatorChannelPopWin(viewModel);
            }

            // The channel pop window gets its owner through SetOwner rather than the Owner
            // property.
            mTranlatorPopWin.SetOwner(this);
            mTranlatorPopWin.Show();
        }

        public void CloseTranlatorPopWin()
        {
            log.Info("CloseTranlatorPopWin");
            mTranlatorPopWin?.Close();
            mTranlatorPopWin = null;
        }
        #endregion
        public void OpenAiFaceDecSettingWin(INotifyPropertyChanged viewmodel)
        {
            bool bClosed = false;
            // Scans every application window; bClosed is set as soon as a face-detect settings
            // window is found.
            for (int i = 0; i < Application.Current.Windows.Count; i++)
            {
                if (Application.Current.Windows[i] is AiFaceDetectSettingWin)
                {
                    bClosed = true;
                    break;
                }
            }
            // A new settings window is opened only when none exists, which keeps a single
            // instance.
            if (!bClosed)
            {
                aiFaceDetectSettingWin = new AiFaceDetectSettingWin(viewmodel);
                aiFaceDetectSettingWin.Owner = this;
                aiFaceDetectSettingWin.Show();
            }
        }

        public void CloseAiFaceDecSettingWin()
        {
            // Closes the window this class last opened; the field is not cleared.
            aiFaceDetectSettingWin?.Close();
        }
        public void OpenInviteCallWindow(INotifyPropertyChanged viewModel)
        {
            log.Info("OpenInviteCallWindow");
            // A new invite window is made on every call and not tracked. It is topmost only while
            // the AI call layout is on.
            InviteCallWindow InviteCallWin = new InviteCallWindow(viewModel);
            InviteCallWin.Owner = this;
            InviteCallWin.Topmost = AiService.GetService().IsCallLayoutAiOn;
            InviteCallWin.Show();
        }

        #region meeting chat message window

        public override void OpenMeetChatMsgWindow()
        {
            // Recreates the preview when it was never built or has unloaded.
            if (mChatMsgWin == null || !mChatMsgWin.IsLoaded)
            {
                InitChatMsgWin();
            }
            mChatMsgWin.Show();
        }

        public void InitChatMsgWin()
        {
            var viewModel = DataContext as CallSessionViewModel;
            // The preview is anchored to the toolbar. A left click on it opens the full meeting
            // chat window through the view model.
            mChatMsgWin = new MettingChatMsgWindow(this, CallToolBarBorder, viewModel?.CallToolBarModel);
            mChatMsgWin.OnMouseLeftButtonDown += () =>
            {
                // viewModel is captured when the preview is built, so the click uses the
                // DataContext of that moment.
                viewModel?.OpenMeetingChatWindow(true);
            };
        }

        public override void HideMeetChatMsgWindow()
        {
            mChatMsgWin?.Hide();
        }

        /// <summary>
        /// Both are null when no meeting chat window exists. Comparisons against a specific enum
        /// value are then false.
        /// </summary>
        private WindowState? MeetChatWinWindowState => mMeetingChatWindow?.WindowState;
        private Visibility? MeetChatWinVisibility => mMeetingChatWindow?.Visibility;
        public override void HandleMeetChatMsgWinState()
        {
            // tmpState null means undecided. Each hiding condition below sets it to false, and
            // only an undecided state with a changed count shows the preview.
            bool? tmpState = null;
            string log = $"pop_more_open:{pop_more.IsOpen} MsgCount:{MsgCount} ToolBarvisi:{CallToolBarBorder.Visibility}" +
                $" WindowState:{WindowState} MeetChatWinVisibility:{MeetChatWinVisibility} MeetChatWinWindowState:{MeetChatWinWindowState}";

            if (WindowState == WindowState.Minimized)
            {
                tmpState = false;
            }
            if (MeetChatWinWindowState == WindowState.Minimized)
            {
                tmpState = false;
            }
            // A visible, normal, live chat window already shows the messages, so no preview is
            // needed.
            if ((MeetChatWinWindowState == WindowState.Normal && MeetChatWinVisibility == Visibility.Visible && mMeetingChatWindow?.IsAlive == true))
            {
                tmpState = false;
            }
            if (pop_more.IsOpen)
            {
                tmpState = false;
            }
            // Any open meeting manager window also suppresses the preview.
            if (WindowHelper.FindWindow<MeetingManagerWindow>() != null)
            {
                tmpState = false;
            }
            // A count of zero or below resets preMsgCount, so the next message counts as new.
            if (MsgCount <= 0)
            {
                preMsgCount = MsgCount;
                tmpState = false;
            }
            // preMsgCount is not updated when a hiding condition won, so the change is still
            // pending once the blocker goes away. With 3 recorded and 5 present while the popup is
            // open, the preview hides; the next call after it closes shows it and records 5; a
            // later call with 5 hides it again.
            if (preMsgCount == MsgCount)
            {
                tmpState = false;
            }
            else if (tmpState == null)
            {
                preMsgCount = MsgCount;
                tmpState = true;
            }
            if (tmpState == true)
            {
                OpenMeetChatMsgWindow();
            }
            else
            {
                HideMeetChatMsgWindow();
            }
        }

        #endregion


        public override void CloseAllChildrenWindow(Func<Window, bool> CheckAvoidCloseOwnedWin = null)
        {
            // The base class closes owned windows according to the predicate. The meeting manager
            // window is then handled separately, and the group conference window is always closed.
            base.CloseAllChildrenWindow(CheckAvoidCloseOwnedWin);
            // Comparing with true treats a missing predicate as "do not spare", so the manager
            // window closes when no predicate is given.
            if (WindowHelper.CheckWindowExist<MeetingManagerWindow>(mMeetingManagerWindow) && CheckAvoidCloseOwnedWin?.Invoke(mMeetingManagerWindow) != true)
            {
                CloseMeetingManagerWindow();
            }
            CloseGroupConferenceWindow();
        }


        #region device-changed notify
        public void onAudioInDevChanged(MediaDevInfoManaged devInfo)
        {
            Window win = this;
            // The toast goes to the meeting manager window when it is open and this window is not
            // active; otherwise it goes to this window.
            if (mMeetingManagerWindow != null && !mMeetingManagerWindow.IsClosed && !IsActive)
            {
                win = mMeetingManagerWindow;
            }
            // The device's friendly name is appended to the localized message.
            AppUIState.getIntance().popupNotify(Res.GetString("audioInDefaultDevHasChanged") + devInfo.devFriendlyName, win, 400, 6000, null, 14, 0.8, false, false, "", -1);
        }

        public void onAudioOutDevChanged(MediaDevInfoManaged devInfo)
        {
            Window win = this;
            if (mMeetingManagerWindow != null && !mMeetingManagerWindow.IsClosed && !IsActive)
            {
                win = mMeetingManagerWindow;
            }
            // Same target choice and toast settings as the audio-input notice.
            AppUIState.getIntance().popupNotify(Res.GetString("audioOutDefaultDevHasChanged") + devInfo.devFriendlyName, win, 400, 6000, null, 14, 0.8, false, false, "", -1);
        }
        #endregion

        #region requestSpeak detail
        public void ActionRequestDetail()
        {
            // Queued on the application dispatcher, so the window work runs later on the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The window is built once with this window's DataContext, owned by the app's call
                // session window and centered on it. Its Closed handler clears the field.
                if (mRequestSpeakWindow == null)
                {
                    mRequestSpeakWindow = new RequestSpeakWindow();
                    mRequestSpeakWindow.DataContext = DataContext;
                    mRequestSpeakWindow.Owner = AppUIState.getIntance().CallSessionWindow;
                    mRequestSpeakWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    mRequestSpeakWindow.Closed += (sender, e) =>
                    {
                        mRequestSpeakWindow = null;
                    };
                }
                // An inactive window is shown; an already active one only has ShowActivated set.
                if (!mRequestSpeakWindow.IsActive)
                {
                    mRequestSpeakWindow.Show();
                }
                else
                {
                    mRequestSpeakWindow.ShowActivated = true;
                }
            }));
        }

        public void HideRequestDetail()
        {
            // Hides only when the window exists and is active.
            if (mRequestSpeakWindow != null && mRequestSpeakWindow.IsActive)
            {
                mRequestSpeakWindow.Hide();
            }
        }
        #endregion

        public void HandleIncomingCallurlInfo(CallUrlInfoResponse info, RestAPIResults result)
        {
            CallSessionViewModel viewModel = DataContext as CallSessionViewModel;
            // Passes the URL info and REST result to the view model.
            viewModel?.OnIncomingCallUrlInfo(info, result);
        }

        /// <summary>
        /// 处理呼入来电的话路布局选择结果
        /// </summary>
        /// <param name="result"></param>
        public void HandleIncomingCallResult(IncomingCallResult result)
        {
            CallSessionViewModel viewModel = DataContext as CallSessionViewModel;
            // Only Answer accepts the call; any other result sets the reject flag.
            if (result == IncomingCallResult.Answer)
            {
                viewModel?.AcceptIncomingCall();
            }
            else
            {
                viewModel.IncomingCallReject = true;
            }
        }

        #region group conference
        public void CloseGroupConferenceWindow()
        {
            // Closes the tip window if one was opened; the field keeps its reference.
            GroupConferenceWindow?.Close();
        }
        public void CloseNonCallWindow(bool onHoldState = false)
        {
            // All closing is queued on the application dispatcher and runs after this call
            // returns.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CloseAllChildrenWindow(delegate (Window win)
                {
                    // The predicate spares a window when the base check says so. Toasts are spared
                    // unless on hold, and the meeting manager is spared when not on hold and the
                    // user is owner or host.
                    bool closecheck = CheckIfAvoidCloseOwnedWinow(win);
                    bool isToast = win is Toast && !onHoldState;
                    bool closeManager = !onHoldState && CallService.GetService().IsMeetingOwnerOrHost && win is MeetingManagerWindow;
                    return closecheck || isToast || closeManager;
                });
                // Also closes the vote hint dialog and resets the host interaction status to
                // NOT_SHOW.
                DialogManager.GetManager.CloseVoteHintDialog();
                viewModel.HostInteractionStatus = VoteQuizStatus.NOT_SHOW;
                for (int i = 0; i < Application.Current.Windows.Count; i++)
                {
                    var win = Application.Current.Windows[i];
                    // Face-detect settings windows are closed wherever they are, owned or not.
                    if (win is AiFaceDetectSettingWin)
                    {
                        win.Close();
                    }
                }
                // Only the on-hold path stops the in-call timer.
                if (onHoldState)
                {
                    viewModel.StopInCallTimer();
                }
            }));
        }
        public void NotifyJoinGroup(string base64Name)
        {
            // CloseNonCallWindow is only queued, so it runs after this method; with onHoldState
            // false it spares Toast windows.
            CloseNonCallWindow();
            ClearAllReminder();
            // The group name arrives base64-encoded; it is decoded and wrapped in double quotes
            // before being put into the localized message.
            string groupName = "\"" + AppUtils.Base64ToString(base64Name) + "\"";
            string msg = string.Format(Res.GetString("YouHaveJoininGroupdiscuss"), groupName);
            // Shown at the top for 3000 ms.
            ShowToast(msg, ToastLocation.Top, 3000);
        }

        public void OpenGroupInfoWindow(INotifyPropertyChanged viewModel, Action action = null)
        {
            // Queued on the application dispatcher. The previous tip is closed before the new one
            // is created.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CloseGroupConferenceWindow();
                GroupConferenceTip win = new GroupConferenceTip(action, viewModel);
                // The tip is owned by this window while it exists; otherwise it centers on the
                // screen.
                if (WindowHelper.CheckWindowExist(this))
                {
                    win.Owner = this;
                }
                else
                {
                    win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }
                // Stored so CloseGroupConferenceWindow and CloseAllChildrenWindow can close it
                // later.
                GroupConferenceWindow = win;
                win.Show();
            }));
        }
        #endregion
    }
}
