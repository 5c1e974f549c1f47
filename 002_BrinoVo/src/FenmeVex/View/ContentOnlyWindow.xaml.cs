/*
 * Hosts a standalone call window that shows shared content as either a content image or a live
 * video cell whose aspect ratio is held at 16:9. On load, initVideoGrid builds an 840-by-840 grid
 * and places one LayoutCell across it, which SetContentVideoResource then updates or toggles
 * against the image cell as content state arrives. The window also runs a one-second call-duration
 * timer, gates content and whiteboard screens by the conference's chairman settings, and drives a
 * hover popup with meeting details that has copy-to-clipboard buttons. Keep-awake execution flags
 * are raised in the constructor and cleared on close, and explicit IBaseWindowView members forward
 * to the window's own Hide, state and events.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using WinXYSDK;
using System.Windows.Media;
using System.Runtime.CompilerServices;

using UICommons.Base;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using FenmeVex.View;
using FenmeVex.View.CallWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using VellaLix.Service;
using VellaLix.Utils.Common;

using Res = FenmeVex.View.Utils.Res;
using System.Timers;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using UICommons;
using FenmeVex;
using UICommons.CustomControl;
using log4net;
using VellaLix;
using System.Collections.Concurrent;

namespace FenmeVex.View
{
    /// <summary>
    /// ContentOnlyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContentOnlyWindow : BaseCallWindow, IContentOnlyView
    {
        private const int CommonMultiple = 840;
        private static readonly ILog log = LogManager.GetLogger("ContentOnlyWindow");
        /// <summary>
        /// Explicit interface members forward straight to the Window members and events, so a
        /// subscriber attached through IBaseWindowView gets the window's real lifecycle events.
        /// </summary>
        void IBaseWindowView.Hide() => ((Window)this).Hide();
        bool IBaseWindowView.IsClosed => base.IsClosed;
        bool IBaseWindowView.IsShowing => base.IsShowing;
        event EventHandler IBaseWindowView.SourceInitialized
        {
            add => SourceInitialized += value;
            remove => SourceInitialized -= value;
        }
        event RoutedEventHandler IBaseWindowView.Loaded
        {
            add => Loaded += value;
            remove => Loaded -= value;
        }
        event EventHandler IBaseWindowView.Activated
        {
            add => Activated += value;
            remove => Activated -= value;
        }
        event EventHandler IBaseWindowView.Deactivated
        {
            add => Deactivated += value;
            remove => Deactivated -= value;
        }
        event CancelEventHandler IBaseWindowView.Closing
        {
            add => Closing += value;
            remove => Closing -= value;
        }
        event EventHandler IBaseWindowView.Closed
        {
            add => Closed += value;
            remove => Closed -= value;
        }
        event RoutedEventHandler IBaseWindowView.Unloaded
        {
            add => Unloaded += value;
            remove => Unloaded -= value;
        }
        /// <summary>
        /// Shared by the Resize, DisplayResizeCursor, ResetCursor and Drag mouse handlers, which
        /// all forward to it.
        /// </summary>
        private WindowResizer resizer;
        /// <summary>
        /// Seconds shown by the title timer; InitTimer sets it to zero and each tick increments it
        /// after display.
        /// </summary>
        private long titleCounter = 0;
        private System.Windows.Threading.DispatcherTimer titleShowTimer;
        private Boolean bFullScreen = false;
        private Boolean bLimitSharing = false;
        private ConfMgmtInfoManaged mConfInfo = null;
        private LayoutCell videoLayoutCell;
        /// <summary>
        /// Target width-to-height ratio (about 1.778) that ReCalcVideoGridRatio fits the video grid
        /// to.
        /// </summary>
        private float mRatioTemplate = 16 / 9f;
        /// <summary>
        /// Created lazily by StartShowMeetinfoTimer; fires every 5 seconds to close the
        /// meeting-info popup unless the mouse is over it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;

        public ContentOnlyWindow()
        {
            // The view model is set before InitializeComponent so XAML bindings resolve against it
            // from the first load.
            DataContext = new ContentOnlyViewModel(this);
            InitializeComponent();
            resizer = new WindowResizer((Window)this);
            InitTimer();

            // The title is replaced only for the listed customization keys; any other key,
            // including the one excluded here, keeps the title from XAML.
            if (!VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
                    this.Title = Res.GetString("CUSTOM_RENREDEX_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("lorlelia"))
                    this.Title = Res.GetString("CUSTOM_LORLELIA_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                    this.Title = Res.GetString("CUSTOM_VALSAZA_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("mitaro"))
                    this.Title = Res.GetString("CUSTOM_MITARO_TITLE");
                else if (VersionUtil.CustomerizedKey.Equals("synoto"))
                    this.Title = Res.GetString("CUSTOM_FENROBEX_TITILE");
            }

            // Uses the Windows SetThreadExecutionState flags to keep the system and display awake
            // while this window is open; Window_Closed resets to the continuous flag alone,
            // clearing those requirements.
            Win32.SetThreadExecutionState(Win32.ExecutionFlag.EspContinuous |
                                                       Win32.ExecutionFlag.EspSystemRequired |
                                                       Win32.ExecutionFlag.EspDisplayRequired);
        }

        public void OpenGroupInfoWindow(Action action = null)
        {

        }

        //initial video layoutcell
        private void initVideoGrid()
        {
            // Releases any tip popup from an earlier call before the grid is rebuilt and
            // InitTipPopWin creates a new one for this grid.
            LayoutCell.ReleaseTipPopWin();
            VideoCellGrid.RowDefinitions.Clear();
            VideoCellGrid.ColumnDefinitions.Clear();
            VideoCellGrid.HorizontalAlignment = HorizontalAlignment.Stretch;
            VideoCellGrid.VerticalAlignment = VerticalAlignment.Stretch;

            // Builds 840 equal rows and 840 equal columns, giving LayoutCell a fine grid to
            // position itself on.
            for (int i = 0; i < CommonMultiple; i++)
            {
                ColumnDefinition col = new ColumnDefinition();
                VideoCellGrid.ColumnDefinitions.Add(col);

                RowDefinition row = new RowDefinition();
                VideoCellGrid.RowDefinitions.Add(row);
            }

            LayoutCell.InitTipPopWin(VideoCellGrid, CommonMultiple);

            ///加入视频
            videoLayoutCell = new LayoutCell
            {
                Name = "ContentOnlyCell"
            };
            VideoCellGrid.Children.Add(videoLayoutCell);

            videoLayoutCell.Loaded += VideoLayoutCell_Loaded;
            // Span starts at row 0, column 0 and covers all 840 rows and columns, so the single
            // cell fills the whole grid.
            videoLayoutCell.UpdateCellPosition(0, 0, 840, 840);
        }

        private void VideoLayoutCell_Loaded(object sender, RoutedEventArgs e)
        {
            log.Info("VideoLayoutCell_Loaded");
        }

        public void dealWithScreenList(ObservableCollection<ScreenInfo> mScreenList)
        {
            // Returns without touching the list or the buttons when there is no conference info or
            // it is not in chairman mode.
            if ((mConfInfo == null) || (!mConfInfo.isChairmanMode))
            {
                return;
            }

            Boolean getExistCanUseScreen = false;
            Boolean getExistCanUseScreenB = false;

            // Entries with IsOriginal equal to "1" are enabled unless content is disabled; the
            // flag tracks the setting, not whether such an entry exists in the list.
            if (mConfInfo.contentIsDisabled)
            {

                foreach (ScreenInfo obj in mScreenList)
                {
                    if (obj.IsOriginal.Equals("1"))
                    {
                        obj.IsCanUse = false;
                    }
                }
            }
            else
            {
                getExistCanUseScreen = true;

                foreach (ScreenInfo obj in mScreenList)
                {
                    if (obj.IsOriginal.Equals("1"))
                    {
                        obj.IsCanUse = true;
                    }
                }
            }

            // Entries whose name equals the whiteboard literal follow whiteboardIsDisabled the
            // same way. Example: content disabled and whiteboard enabled leaves original screens
            // unusable, the whiteboard usable, and the normal button shown.
            if (mConfInfo.whiteboardIsDisabled)
            {
                foreach (ScreenInfo obj in mScreenList)
                {
                    if (obj.name.Equals("白板"))
                    {
                        obj.IsCanUse = false;
                    }
                }
            }
            else
            {
                getExistCanUseScreenB = true;

                foreach (ScreenInfo obj in mScreenList)
                {
                    if (obj.name.Equals("白板"))
                    {
                        obj.IsCanUse = true;
                    }
                }
            }

            // Both buttons are collapsed first so exactly one is visible afterwards: normal if
            // either source is allowed, forbidden only when both are disabled.
            this.ContentNormalBtn.Visibility = Visibility.Collapsed;
            this.ContentForbiddenBtn.Visibility = Visibility.Collapsed;
            if (getExistCanUseScreen || getExistCanUseScreenB)
            {
                this.ContentNormalBtn.Visibility = Visibility.Visible;
            }
            else
            {
                this.ContentForbiddenBtn.Visibility = Visibility.Visible;
            }
        }

        public void StartTimer()
        {
            this.titleShowTimer.Start();
        }

        public void MinimizeWindow()
        {
            this.WindowState = WindowState.Minimized;
        }

        public override void Show()
        {
            // Resets the title bar height and leaves minimized state; setting Topmost true then
            // false raises the window above others without keeping it pinned on top.
            this.windowTopBar.Height = new System.Windows.GridLength(30);
            this.WindowState = WindowState.Normal;
            this.Topmost = true;
            this.Focus();
            base.Show();
            this.Topmost = false;
        }

        public Window TipPopWin
        {
            get { return LayoutCell.TipPopWin; }
        }

        /// <summary>
        /// 需求要求，界面设置，界面没有输入时，控制栏不隐藏
        /// </summary>
        public void ShowToolBar()
        {
            this.contentBGHint.Visibility = Visibility.Visible;
        }

        public void SetContentVideoResource(UILayoutResultElementManaged contentInfo)
        {
            if (contentInfo == null)
            {
                return;
            }
            // The video cell is hidden first; only the first and third branches show it again, so
            // an unmatched content state leaves it collapsed and the content cell unchanged.
            this.videoCell.Visibility = Visibility.Collapsed;
            // Slides with a data source show the video cell; the layout is only pushed when its
            // state is SUITABLE, otherwise a "requesting" toast is shown at the top.
            if (contentInfo.sessionType == AVSessionTypeManaged.AVSessionTypeSlides &&
                (!string.IsNullOrEmpty(contentInfo.dataSourceID)))
            {
                log.Debug("content info layout state: " + contentInfo.layoutState);
                this.contentCell.Visibility = Visibility.Collapsed;
                this.videoCell.Visibility = Visibility.Visible;

                if (contentInfo.layoutState == LayoutVideoStateManaged.SUITABLE)
                {
                    videoLayoutCell.UpdateLayoutCell(contentInfo, false, false, false, false);
                }
                else
                {
                    ShowToast(Res.GetString("layoutStateRequesting"), ToastLocation.Top);
                }

                // Same Topmost toggle as in Show, bringing the window to the front when video
                // content arrives.
                this.Topmost = true;
                this.Topmost = false;
            }
            else if (VideoCellGrid.Children.Count > 0 && contentInfo.sessionType == AVSessionTypeManaged.AVSessionTypeNone)
            {
                videoLayoutCell.UpdateTipState(true);
            }
            else if ((contentInfo.sessionType == AVSessionTypeManaged.AVSessionTypeSlides
                    && contentInfo.layoutState == LayoutVideoStateManaged.VIDEO_OFF))
            {
                this.contentCell.Visibility = Visibility.Collapsed;
                this.videoCell.Visibility = Visibility.Visible;

                videoLayoutCell.UpdateLayoutCell(contentInfo, false, false, false, false);
            }
        }

        public void SetContentImageResource()
        {
            this.contentCell.Visibility = Visibility.Visible;
            this.videoCell.Visibility = Visibility.Collapsed;
        }

        public void DisableSharingStatus()
        {

        }

        private void DisableSharingBtn()
        {

        }

        private void EnableSharingBtn()
        {

        }

        public void DualStreamNobandwidthHint()
        {
            string msg = string.Empty;
            msg = (string)Application.Current.FindResource("DUAL_STREAM_STATE_NOBANDWIDTH");
            // Shows the bandwidth notice as a popup on this window with the given width and a 3000
            // ms display time.
            AppUIState.getIntance().popupNotify(msg, this, 224, 3000);
        }

        private void ReCalcVideoGridRatio()
        {
            // Height comes from the content image grid while width comes from the whole window,
            // and the grid is shrunk on whichever axis is too long. Example: 1920 by 900 gives
            // ratio 2.13 > 1.78, so width becomes 900 × 16/9 = 1600; 1000 by 900 keeps width 1000
            // and sets height to 1000 / 1.78 = 562.5. A height of 0 makes the ratio infinite and
            // the width 0.
            double heightTmp = ContentImageGrid.ActualHeight;
            double widthTmp = ActualWidth;
            float ratioTmp = (float)widthTmp / (float)heightTmp;
            float newWidth = (float)widthTmp;
            float newHeight = (float)heightTmp;

            if (ratioTmp > mRatioTemplate)
                newWidth = (float)heightTmp * mRatioTemplate;
            else
                newHeight = (float)widthTmp / mRatioTemplate;

            VideoCellGrid.Width = newWidth;
            VideoCellGrid.Height = newHeight;
        }

        private void layoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Refits the video grid to 16:9 whenever the layout grid changes size.
            ReCalcVideoGridRatio();
        }

        /// <summary>
        /// Sets up the one-second title timer without starting it; StartTimer starts it.
        /// </summary>
        private void InitTimer()
        {
            this.titleCounter = 0;

            titleShowTimer = new System.Windows.Threading.DispatcherTimer();
            titleShowTimer.Tick += DateAndTimerEvent;
            titleShowTimer.Interval = new TimeSpan(0, 0, 0, 1);
        }

        private void StopTimer()
        {
            // Clears the displayed text to 00:00:00 but leaves titleCounter unchanged, so a later
            // StartTimer continues from the old count.
            titleShowTimer.Stop();
            this.tbTimer.Text = "00:00:00";
        }

        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            // Runs the text update synchronously on the window's dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                string title = string.Empty;
                // Treats the counter as seconds from DateTime's zero point and prints the time of
                // day. Example: counter 3725 shows 01:02:05, and the first tick shows 00:00:00
                // because the increment follows the display.
                DateTime dateTime = new DateTime(titleCounter * TimeSpan.TicksPerSecond);
                title = dateTime.ToString("HH:mm:ss");
                this.tbTimer.Text = title;
                titleCounter++;
            }));
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Win32.SetThreadExecutionState(Win32.ExecutionFlag.EspContinuous);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging the title bar with the left button held moves the window.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
        }

        private Boolean SetDualStreamMode(String fileName)
        {
            // Asks the service for the file's media info; the size check and type mapping below
            // read from its result.
            MediaFileInfoManaged fileInfo = NemoServiceFactory.getNemoService()?.getMediaFileType(fileName);

            // Rejects the file only when both dimensions exceed 1920 by 1080. Example: 2560 by
            // 1440 is rejected, while 2560 by 1080 passes because its height is not above 1080.
            if ((fileInfo.width > 1920) && (fileInfo.height > 1080))
            {
                log.Error("sharing media file resulution large than 1080, height: " + fileInfo.height + " width: " + fileInfo.width);
                return false;
            }

            // Defaults to slide mode, which stays in force for any media type not matched below;
            // OTHER maps to no dual-stream mode.
            DualStreamModeManaged type = DualStreamModeManaged.DS_MODE_SLIDE;

            switch (fileInfo.type)
            {
                case MediaFileTypeManaged.IMAGE:
                    {
                        type = DualStreamModeManaged.DS_MODE_IMAGE;
                        break;
                    }
                case MediaFileTypeManaged.PPT:
                    {
                        type = DualStreamModeManaged.DS_MODE_SLIDE;
                        break;
                    }
                case MediaFileTypeManaged.VIDEO:
                    {
                        type = DualStreamModeManaged.DS_MODE_VIDEO;
                        break;
                    }
                case MediaFileTypeManaged.OTHER:
                    {
                        type = DualStreamModeManaged.DS_MODE_NONE;
                        break;
                    }
                default:
                    break;
            }

            // Accepted files store the chosen mode on the content service and return true.
            ContentService.GetService().DualStreamMode = type;
            return true;
        }

        private void OpenMediaFile()
        {
        }

        /// <summary>
        /// The resize, cursor and drag handlers all forward to the shared WindowResizer for this
        /// window.
        /// </summary>
        private void Resize(object sender, MouseButtonEventArgs e)
        {
            resizer.resizeWindow(sender);
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            resizer.displayResizeCursor(sender);
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            resizer.resetCursor();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            resizer.dragWindow();
        }
        

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Frees the tip popup created by initVideoGrid when the window is unloaded.
            LayoutCell.ReleaseTipPopWin();
        }
        private void root_StateChanged(object sender, EventArgs e)
        {
            // Only a return to normal state reactivates the toolbar; minimizing or maximizing
            // leaves it as is.
            if (this.WindowState == WindowState.Normal)
            {
                SetbActiveUCToolBar(true);
            }
        }

        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds the video grid first so videoLayoutCell exists before the view model's
            // LoadedCommand runs.
            initVideoGrid();
            ((ContentOnlyViewModel)DataContext).LoadedCommand.Execute(this);
        }
        private void IncallTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            AppUIState.getIntance().OpenCallStatisticWindow();
            // Marks the click handled so parent elements do not also react to it.
            e.Handled = true;
        }
        private void copynumber_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clipboard is cleared and then set; clipboard calls can throw when another
                // process holds the clipboard, which the catch logs before showing a failure
                // notice.
                Clipboard.Clear();
                Clipboard.SetDataObject(cloudMeetNumber_run.Text);
                log.Info("copynumber_btn_Click ,text is:" + Clipboard.GetText());
                AppUIState.getIntance().popupNotify(Res.GetString("CloudMeetNumberCopied"), AppUIState.getIntance().ContentOnlyWindow, 250, 6000, null, 14, 0.8, false, true, "infoSuccessIcon", 27);
            }
            catch (Exception ex)
            {
                log.Error("clip url to board failed ex:" + ex.Message);
                AppUIState.getIntance().popupNotify(Res.GetString("Copy2ClipboardFail"), AppUIState.getIntance().ContentOnlyWindow, 250, 6000);
            }
        }
        private void copyLink_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same clear, set, log and notify sequence as the meeting-number copy, using the
                // meeting link text.
                Clipboard.Clear();
                Clipboard.SetDataObject(meetingLink_run.Text);
                log.Info("copyLink_btn_Click,text is:" + Clipboard.GetText());
                AppUIState.getIntance().popupNotify(Res.GetString("joinMeetUrlCopied"), AppUIState.getIntance().ContentOnlyWindow, 250, 6000, null, 14, 0.8, false, true, "infoSuccessIcon", 27);

            }
            catch (Exception ex)
            {
                log.Error("clip url to board failed ex:" + ex.Message);
                AppUIState.getIntance().popupNotify(Res.GetString("Copy2ClipboardFail"), AppUIState.getIntance().ContentOnlyWindow, 250, 6000);
            }
        }

        private void mettingLinkInfo_pop_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Opens the meeting-info popup when the mouse enters it or, through
            // meetingInfo_MouseEnter, its trigger element.
            if (!mettingLinkInfo_pop.IsOpen)
                mettingLinkInfo_pop.IsOpen = true;
        }

        private void mettingLinkInfo_pop_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The popup stays open while the mouse is over either the popup or meetingInfo, so
            // moving between the two does not close it.
            if (mettingLinkInfo_pop.IsMouseOver || meetingInfo.IsMouseOver)
                return;
            if (mettingLinkInfo_pop.IsOpen)
                mettingLinkInfo_pop.IsOpen = false;
        }
        private void StartShowMeetinfoTimer()
        {
            // The timer is created once and reused; a second hover does not restart it while it is
            // running.
            if (timer == null)
            {
                timer = new System.Windows.Threading.DispatcherTimer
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
            // The tick does not stop the timer, so it keeps checking every 5 seconds until
            // meetingInfo_MouseLeave stops it.
            if (mettingLinkInfo_pop.IsMouseOver)
                return;

            mettingLinkInfo_pop.IsOpen = false;
        }

        private void meetingInfo_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Entering the trigger starts the auto-close timer and then opens the popup through
            // the popup's own enter handler.
            StartShowMeetinfoTimer();
            mettingLinkInfo_pop_MouseEnter(sender, e);
        }

        private void meetingInfo_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Leaving the trigger stops the timer, then closes the popup unless the mouse has
            // moved onto it.
            timer?.Stop();
            mettingLinkInfo_pop_MouseLeave(sender, e);
        }
        private void tbTimer_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double right-click on the timer text opens the statistics window.
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow();
            }
        }

        public void CloseOutCall()
        {
        }

        public virtual void ShowExitMeetingWindow()
        {
            // Shows a modal confirmation centred on this window; the window closes only when the
            // result is RET_CONFIRM.
            TipWindow tipWindow = new TipWindow((string)Application.Current.FindResource("Exitthemeeting"),
                                                (string)Application.Current.FindResource("ExitthemeetingTip"));
            tipWindow.Owner = this;
            tipWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            tipWindow.ShowDialog();
            if (tipWindow.tipWindowResult == TipWindowResult.RET_CONFIRM)
            {
                Close();
            }
        }

        public override void UpdateWindowToolbarState(bool isNormalState)
        {
            WindowToolBar.IsNormalState = isNormalState;
        }
        private CalleePwdValidatePage mCalleePwdValidatePage;
        private OutCallPage mOutCallPage;
        private void CalleePwdFrame_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each page is created once and reused every time its frame becomes visible; the frame
            // navigates to it and the view model is told it is showing. Becoming hidden does
            // nothing.
            if (CalleePwdFrame.Visibility == Visibility.Visible)
            {
                if (mCalleePwdValidatePage == null)
                {
                    mCalleePwdValidatePage = new CalleePwdValidatePage();
                }
                CalleePwdFrame.NavigationService.Navigate(mCalleePwdValidatePage);
                ((ContentOnlyViewModel)DataContext).OnCalleePwdValidatePageShow(mCalleePwdValidatePage);
            }
        }



        private void OutCallFrame_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (OutCallFrame.Visibility == Visibility.Visible)
            {
                if (mOutCallPage == null)
                {
                    mOutCallPage = new OutCallPage();
                }
                OutCallFrame.NavigationService.Navigate(mOutCallPage);
                ((ContentOnlyViewModel)DataContext).OnOutCallPageShow(mOutCallPage);
            }
        }
        public override void CloseAllChildrenWindow(Func<Window, bool> CheckAvoidCloseOwnedWin = null)
        {
            // Closes the base class's child windows first, passing the filter through, then the
            // meeting manager window.
            base.CloseAllChildrenWindow(CheckAvoidCloseOwnedWin);
            CloseMeetingManagerWindow();
        }
    }
}
