/*
 * Shows live call statistics in a borderless window and lets the user move, resize, maximize and
 * full-screen it. The constructor starts a two-second timer, and each tick runs RunRefreshData.
 * That method asks the service for one StatisticsInfo snapshot and passes it in turn to four
 * Update methods. Each of those builds a fresh row collection, assigns it to a property of the
 * CallStatisticViewModel DataContext and shows or collapses its panel. The window-state methods
 * set mFullScreenState, and WmGetMinMaxInfo reads it when Windows asks for the maximized size, so
 * a normal maximize fills the work area and full screen fills the whole monitor.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Command;
using System.Windows.Threading;
using System.Windows.Controls;
using FenmeVex;
using VellaLix.Service;
using UICommons.Base;
using FenmeVex.ViewModel;
using VellaLix.Service.Types;

namespace FenmeVex.View
{
    public partial class CallStatisticWindow : Window
    {
        /// <summary>
        /// The logger is named after the class's simple name, not its full namespace-qualified
        /// name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(CallStatisticWindow).Name);
        /// <summary>
        /// Set only by SwitchWindowState and read in WmGetMinMaxInfo; true makes the next maximize
        /// cover the full monitor rectangle instead of the work area.
        /// </summary>
        private bool mFullScreenState = false;
        private const int REFRESH_TIMEOUT = 2;  //刷新间隔，单位：秒
        /// <summary>
        /// Ticks on the UI dispatcher every REFRESH_TIMEOUT seconds; it is stopped in
        /// Window_Closed.
        /// </summary>
        private DispatcherTimer mReflashTimer;
        /// <summary>
        /// Carries out the custom resizing and dragging that the mouse handlers at the end of the
        /// class pass on to it.
        /// </summary>
        private WindowResizer mResizer;


        public CallStatisticWindow()
        {
            // InitializeComponent must run first, because the resizer and the Update methods use
            // the named panels and the DataContext that the XAML sets up.
            InitializeComponent();
            mResizer = new WindowResizer(this);
            // The timer is started and then one refresh runs at once, so the window shows data
            // right away instead of waiting two seconds for the first tick.
            InitTimer();
            RunRefreshData();
        }

        /// <summary>
        /// Hides Window.Close with new. It runs only when the call is made through a
        /// CallStatisticWindow reference, and it simply forwards to the base method.
        /// </summary>
        public new void Close()
        {
            base.Close();
        }

        /// <summary>
        /// Builds a single row from statisticsInfo.encrypt: the label comes from Utils.Res and the
        /// value is the encrypt string. A null or empty string clears the collection and collapses
        /// the MediaEncrypt panel.
        /// </summary>
        private void UpdateMediaEncryptStatistics(StatisticsInfo statisticsInfo)
        {
            CallStatisticViewModel c = (CallStatisticViewModel)DataContext;
            if (!String.IsNullOrEmpty(statisticsInfo.encrypt))
            {
                ObservableCollection<CallStatictisLineItems> mediaEncryptStatistics = new ObservableCollection<CallStatictisLineItems>();
                CallStatictisLineItems callStatictisLineItems = new CallStatictisLineItems()
                {
                    mItem1 = Utils.Res.GetString("MediaEncryptType"),
                    mItem2 = statisticsInfo.encrypt,
                };
                mediaEncryptStatistics.Add(callStatictisLineItems);
                c.MediaEncryptStatistics = mediaEncryptStatistics;
                SetStackPanelVisible(MediaEncrypt, Visibility.Visible);
            }
            else
            {
                c.MediaEncryptStatistics = null;
                SetStackPanelVisible(MediaEncrypt, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Produces a send row and a receive row. Each row holds the label, the detected bandwidth,
        /// the summed actual bandwidth, the loss, the round-trip time and the jitter. Both rows
        /// show the same rtt value. Without networkInfo, the collection is cleared and the panel is
        /// collapsed.
        /// </summary>
        private void UpdateNetworkStatictis(StatisticsInfo callStatistic)
        {
            if (callStatistic.networkInfo != null)
            {
                ObservableCollection<CallStatictisLineItems> networkStatictis = new ObservableCollection<CallStatictisLineItems>();
                CallStatictisLineItems csl_send = new CallStatictisLineItems();
                csl_send.mItem1 = (string)Application.Current.FindResource("Send");
                csl_send.mItem2 = callStatistic.networkInfo.txDetectBw.ToString();
                // actbw adds up actBw over every transmitted people and content stream, video and
                // audio alike; any null array is skipped. For example, people video at 512 and
                // 256, people audio at 64 and content video at 1024 give 1856.
                int actbw = 0;
                if (callStatistic.people != null)
                {
                    if (callStatistic.people.videoTxInfo != null)
                    {
                        foreach (StatisticsInfo.VideoTxInfo info in callStatistic.people.videoTxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                    if (callStatistic.people.audioTxInfo != null)
                    {
                        foreach (StatisticsInfo.AudioInfo info in callStatistic.people.audioTxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                }
                if (callStatistic.content != null)
                {
                    if (callStatistic.content.videoTxInfo != null)
                    {
                        foreach (StatisticsInfo.VideoTxInfo info in callStatistic.content.videoTxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                    if (callStatistic.content.audioTxInfo != null)
                    {
                        foreach (StatisticsInfo.AudioInfo info in callStatistic.content.audioTxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                }
                csl_send.mItem3 = actbw.ToString();
                csl_send.mItem4 = callStatistic.networkInfo.txLost.ToString();
                csl_send.mItem5 = callStatistic.networkInfo.rtt.ToString();
                csl_send.mItem6 = callStatistic.networkInfo.txJitter.ToString();
                networkStatictis.Add(csl_send);

                CallStatictisLineItems csl_recv = new CallStatictisLineItems();
                csl_recv.mItem1 = (string)Application.Current.FindResource("Receive");
                csl_recv.mItem2 = callStatistic.networkInfo.rxDetectBw.ToString();
                // Reset before the receive row, so it adds up only received streams, using the
                // same null-skipping rules as the send total.
                actbw = 0;
                if (callStatistic.people != null)
                {
                    if (callStatistic.people.videoRxInfo != null)
                    {
                        foreach (StatisticsInfo.VideoRxInfo info in callStatistic.people.videoRxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                    if (callStatistic.people.audioRxInfo != null)
                    {
                        foreach (StatisticsInfo.AudioInfo info in callStatistic.people.audioRxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                }

                if (callStatistic.content != null)
                {
                    if (callStatistic.content.videoRxInfo != null)
                    {
                        foreach (StatisticsInfo.VideoRxInfo info in callStatistic.content.videoRxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                    if (callStatistic.content.audioRxInfo != null)
                    {
                        foreach (StatisticsInfo.AudioInfo info in callStatistic.content.audioRxInfo)
                        {
                            actbw += info.actBw;
                        }
                    }
                }
                csl_recv.mItem3 = actbw.ToString();
                csl_recv.mItem4 = callStatistic.networkInfo.rxLost.ToString();
                csl_recv.mItem5 = callStatistic.networkInfo.rtt.ToString();
                csl_recv.mItem6 = callStatistic.networkInfo.rxJitter.ToString();
                networkStatictis.Add(csl_recv);
                ((CallStatisticViewModel)DataContext).NetworkDetectStatictis = networkStatictis;
                SetStackPanelVisible(NetworkDetect, Visibility.Visible);
            }
            else
            {
                ((CallStatisticViewModel)DataContext).NetworkDetectStatictis = null;
                SetStackPanelVisible(NetworkDetect, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Received content takes precedence over sent content. If either receive array has
        /// entries, exactly two rows are shown, taken from element 0 of each array. Otherwise, if
        /// either send array has entries, one row is shown per sent stream. If all four arrays are
        /// null or empty, the panel is collapsed even though content is present.
        /// </summary>
        private void UpdateContentStatictis(StatisticsInfo callStatistic)
        {
            if (callStatistic.content != null)
            {
                ObservableCollection<CallStatictisLineItems> contentStatictis = new ObservableCollection<CallStatictisLineItems>();
                if ((callStatistic.content.videoRxInfo != null && callStatistic.content.videoRxInfo.Length != 0) || (callStatistic.content.audioRxInfo != null && callStatistic.content.audioRxInfo.Length != 0))
                {
                    // This row is added even when videoRxInfo is empty, which happens when only
                    // audio is received. In that case it carries just its label and the other
                    // columns stay unset.
                    CallStatictisLineItems csl_video = new CallStatictisLineItems();

                    csl_video.mItem1 = (string)Application.Current.FindResource("VideoRecv");
                    if (callStatistic.content.videoRxInfo != null && callStatistic.content.videoRxInfo.Length != 0)
                    {
                        csl_video.mItem2 = callStatistic.content.videoRxInfo[0].codecType;
                        csl_video.mItem3 = callStatistic.content.videoRxInfo[0].resolution;
                        csl_video.mItem4 = callStatistic.content.videoRxInfo[0].frameRate.ToString();
                        csl_video.mItem5 = callStatistic.content.videoRxInfo[0].actBw.ToString();
                    }
                    contentStatictis.Add(csl_video);

                    // The same applies here: when only video is received, the audio row carries
                    // only its label.
                    CallStatictisLineItems csl_audio = new CallStatictisLineItems();
                    csl_audio.mItem1 = (string)Application.Current.FindResource("AudioRecv");
                    if (callStatistic.content.audioRxInfo != null && callStatistic.content.audioRxInfo.Length != 0)
                    {
                        csl_audio.mItem2 = callStatistic.content.audioRxInfo[0].codecType;
                        // Audio has no resolution or frame rate, so those columns show "--".
                        csl_audio.mItem3 = "--";
                        csl_audio.mItem4 = "--";
                        csl_audio.mItem5 = callStatistic.content.audioRxInfo[0].actBw.ToString();
                    }
                    contentStatictis.Add(csl_audio);
                }
                else if ((callStatistic.content.videoTxInfo != null && callStatistic.content.videoTxInfo.Length != 0) || (callStatistic.content.audioTxInfo != null && callStatistic.content.audioTxInfo.Length != 0))
                {
                    // In the send branch, every stream of a type shares the same label. Video rows
                    // come first, then audio rows.
                    string prefix = (string)Application.Current.FindResource("VideoSnd");
                    if (callStatistic.content.videoTxInfo != null)
                    {
                        foreach (StatisticsInfo.VideoTxInfo info in callStatistic?.content?.videoTxInfo)
                        {
                            CallStatictisLineItems csl_video = new CallStatictisLineItems();
                            csl_video.mItem1 = prefix;
                            csl_video.mItem2 = info.codecType;
                            csl_video.mItem3 = info.resolution;
                            csl_video.mItem4 = info.frameRate.ToString();
                            csl_video.mItem5 = info.actBw.ToString();
                            contentStatictis.Add(csl_video);
                        }
                    }
                    prefix = (string)Application.Current.FindResource("AudioSnd");
                    if (callStatistic.content.audioTxInfo != null)
                    {
                        foreach (StatisticsInfo.AudioInfo info in callStatistic?.content?.audioTxInfo)
                        {
                            CallStatictisLineItems csl_audio = new CallStatictisLineItems();
                            csl_audio.mItem1 = prefix;
                            csl_audio.mItem2 = info.codecType;
                            csl_audio.mItem3 = "--";
                            csl_audio.mItem4 = "--";
                            csl_audio.mItem5 = info.actBw.ToString();
                            contentStatictis.Add(csl_audio);
                        }
                    }
                }
                else
                {
                    ((CallStatisticViewModel)DataContext).ContentStatictis = null;
                    SetStackPanelVisible(Content, Visibility.Collapsed);
                    // Return early so that the code below does not overwrite the cleared
                    // collection or make the panel visible again.
                    return;
                }

                ((CallStatisticViewModel)DataContext).ContentStatictis = contentStatictis;
                SetStackPanelVisible(Content, Visibility.Visible);
            }
            else
            {
                ((CallStatisticViewModel)DataContext).ContentStatictis = null;
                SetStackPanelVisible(Content, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// The visibility change is queued on the window's dispatcher with BeginInvoke instead of
        /// being set at once. It therefore takes effect after the current work on that thread
        /// finishes.
        /// </summary>
        private void SetStackPanelVisible(StackPanel p,Visibility v)
        {
            this.Dispatcher.BeginInvoke(new Action(() => { p.Visibility = v; }), null);
        }

        /// <summary>
        /// The rows always begin with one audio-send row and one audio-receive row, even when the
        /// arrays are null or empty, in which case they show only a label. After them come one row
        /// per sent video stream and one row per received video stream. Item1 is a name column,
        /// which the audio rows leave empty. The other values move one column right compared with
        /// the content table.
        /// </summary>
        private void UpdateParticipantStatictis(StatisticsInfo callStatistic)
        {
            if (callStatistic.people != null)
            {
                ObservableCollection<CallStatictisLineItems> participantStatictis = new ObservableCollection<CallStatictisLineItems>();
                CallStatictisLineItems csl_audio = new CallStatictisLineItems();
                csl_audio.mItem2 = (string)Application.Current.FindResource("AudioSnd");
                // Only the first audio stream in each direction is shown, however many the array
                // holds.
                if (callStatistic.people.audioTxInfo != null && callStatistic.people.audioTxInfo.Length != 0)
                {
                    csl_audio.mItem3 = callStatistic.people.audioTxInfo[0].codecType;
                    csl_audio.mItem4 = "--";
                    csl_audio.mItem5 = "--";
                    csl_audio.mItem6 = callStatistic.people.audioTxInfo[0].actBw.ToString();
                }
                participantStatictis.Add(csl_audio);

                CallStatictisLineItems csl_recv_audio = new CallStatictisLineItems();
                csl_recv_audio.mItem2 = (string)Application.Current.FindResource("AudioRecv");
                if (callStatistic.people.audioRxInfo != null && callStatistic.people.audioRxInfo.Length != 0)
                {
                    csl_recv_audio.mItem3 = callStatistic.people.audioRxInfo[0].codecType;
                    csl_recv_audio.mItem4 = "--";
                    csl_recv_audio.mItem5 = "--";
                    csl_recv_audio.mItem6 = callStatistic.people.audioRxInfo[0].actBw.ToString();
                }
                participantStatictis.Add(csl_recv_audio);

                if (callStatistic.people.videoTxInfo != null && callStatistic.people.videoTxInfo.Length != 0)
                {
                    // Numbering starts at 1 and is added only when more than one video stream is
                    // sent. Three streams give the labels VideoSnd1, VideoSnd2 and VideoSnd3,
                    // while a single stream keeps the plain VideoSnd label.
                    int index = 1;
                    foreach (StatisticsInfo.VideoTxInfo info in callStatistic.people.videoTxInfo)
                    {
                        CallStatictisLineItems csl_video = new CallStatictisLineItems();
                        csl_video.mItem1 = (string)Application.Current.FindResource("LocalName");
                        csl_video.mItem2 = (string)Application.Current.FindResource("VideoSnd");
                        if (callStatistic.people.videoTxInfo.Length > 1)
                        {
                            csl_video.mItem2 += index.ToString();
                            index++;
                        }
                        csl_video.mItem3 = info.codecType;
                        csl_video.mItem4 = info.resolution;
                        csl_video.mItem5 = info.frameRate.ToString();
                        csl_video.mItem6 = info.actBw.ToString();
                        participantStatictis.Add(csl_video);
                    }
                }

                if (callStatistic.people.videoRxInfo != null && callStatistic.people.videoRxInfo.Length != 0)
                {
                    foreach (StatisticsInfo.VideoRxInfo info in callStatistic.people.videoRxInfo)
                    {
                        CallStatictisLineItems csl_video = new CallStatictisLineItems();
                        // disName holds a Base64 string whose bytes are decoded as UTF-8 to form
                        // the display name. If disName is null or empty, the name column stays
                        // unset. A value that is not valid Base64 makes Convert.FromBase64String
                        // throw a FormatException. That exception leaves this method and
                        // RunRefreshData, so the participant table is not updated on that pass.
                        if (info != null && info.disName != null && info.disName.Length > 0)
                        {
                            Byte[] bytes = Convert.FromBase64String(info.disName);
                            UTF8Encoding encoding = new UTF8Encoding();
                            string result = encoding.GetString(bytes);
                            csl_video.mItem1 = result;
                        }
                        csl_video.mItem2 = (string)Application.Current.FindResource("VideoRecv");
                        csl_video.mItem3 = info.codecType;
                        csl_video.mItem4 = info.resolution;
                        csl_video.mItem5 = info.frameRate.ToString();
                        csl_video.mItem6 = info.actBw.ToString();
                        participantStatictis.Add(csl_video);
                    }
                }
                ((CallStatisticViewModel)DataContext).ParticipantStatictis = participantStatictis;
                SetStackPanelVisible(Participant, Visibility.Visible);
            }
            else
            {
                ((CallStatisticViewModel)DataContext).ParticipantStatictis = null;
                SetStackPanelVisible(Participant, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// If the service factory returns null, or there are no statistics, nothing is updated and
        /// the tables keep the rows from the last successful refresh. The four updates run in a
        /// fixed order, and each one replaces its own view-model property.
        /// </summary>
        private void RunRefreshData()
        {
            var callStatistic = NemoServiceFactory.getNemoService()?.getStatisticsInfo();
            if (callStatistic != null)
            {
                UpdateNetworkStatictis(callStatistic);
                UpdateMediaEncryptStatistics(callStatistic);
                UpdateContentStatictis(callStatistic);
                UpdateParticipantStatictis(callStatistic);
            }
        }


        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Dragging happens only while the left button is held down. DragMove requires the
            // primary button to be pressed.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer ends the refreshes, which would otherwise keep reading the
            // DataContext of a closed window. The application state is then told that this window
            // is gone.
            mReflashTimer.Stop();
            AppUIState.getIntance().CloseCallStatisticWindow();
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMainMaximize_Click(object sender, RoutedEventArgs e)
        {
            // The maximize button always passes false, so from the Maximized state it restores the
            // window rather than switching to full screen.
            SwitchWindowState(false);
        }

        private void InitTimer()
        {
            mReflashTimer = new DispatcherTimer();
            mReflashTimer.Tick += DateAndTimerEvent;
            // The TimeSpan arguments are days, hours, minutes and seconds, so the interval is
            // REFRESH_TIMEOUT seconds, which is 2.
            mReflashTimer.Interval = new TimeSpan(0, 0, 0, REFRESH_TIMEOUT);
            mReflashTimer.Start();
        }

        private void DateAndTimerEvent(object sender, EventArgs e)
        {
            // The refresh runs on the window's dispatcher, the same thread that owns the panels
            // and the DataContext.
            Dispatcher.Invoke(new Action(() => { ; RunRefreshData(); }));

        }

        /// <summary>
        /// The HWND exists only once SourceInitialized fires, so the message hook is attached here
        /// rather than in the constructor.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WindowProc));
        }

        /// <summary>
        /// Only WM_GETMINMAXINFO is intercepted. handled stays false, so Windows still does its
        /// default processing using the MINMAXINFO values changed here.
        /// </summary>
        private IntPtr WindowProc(System.IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x0024:/* WM_GETMINMAXINFO */
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Reads the MINMAXINFO structure that lParam points to, changes the maximized position and
        /// size, and writes it back. info describes the monitor at point (0,0), or the primary
        /// monitor if no monitor is there. If GetMonitorInfo fails, the structure is left
        /// unchanged.
        /// </summary>
        private void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            Win32.POINT lMouse;
            Win32.GetCursorPos(out lMouse);

            IntPtr screenWithCursor = Win32.MonitorFromPoint(new Win32.POINT(0, 0), Win32.MonitorOptions.MONITOR_DEFAULTTOPRIMARY);
            Win32.MONITORINFO info = new Win32.MONITORINFO();
            if (!Win32.GetMonitorInfo(screenWithCursor, info))
            {
                return;
            }

            // This is the monitor nearest the cursor. It is compared with the (0,0) monitor to
            // choose between the two sizing rules below.
            IntPtr currentScreen = Win32.MonitorFromPoint(lMouse, Win32.MonitorOptions.MONITOR_DEFAULTTONEAREST);

            Win32.MINMAXINFO mmi = (Win32.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(Win32.MINMAXINFO));

            // When the cursor is on that monitor, the window is placed at the work area's top-left
            // corner. On a 1920x1080 monitor with a 40-pixel taskbar at the bottom, a normal
            // maximize gives 1920x1040, and full screen gives 1920x1080, covering the taskbar.
            if (screenWithCursor.Equals(currentScreen))
            {
                // handle the maximized size of our Window
                mmi.ptMaxPosition.X = info.rcWork.Left;
                mmi.ptMaxPosition.Y = info.rcWork.Top;

                if (mFullScreenState)
                {
                    // full screen
                    mmi.ptMaxSize.X = info.rcMonitor.Right - info.rcMonitor.Left;
                    mmi.ptMaxSize.Y = info.rcMonitor.Bottom - info.rcMonitor.Top;
                }
                else
                {
                    // maximized
                    mmi.ptMaxSize.X = info.rcWork.Right - info.rcWork.Left;
                    mmi.ptMaxSize.Y = info.rcWork.Bottom - info.rcWork.Top;
                }
            }
            else
            {
                // When the cursor is on any other monitor, the full rectangle of the (0,0) monitor
                // is used, regardless of mFullScreenState.
                mmi.ptMaxPosition.X = info.rcMonitor.Left;
                mmi.ptMaxPosition.Y = info.rcMonitor.Top;

                mmi.ptMaxSize.X = info.rcMonitor.Right - info.rcMonitor.Left;
                mmi.ptMaxSize.Y = info.rcMonitor.Bottom - info.rcMonitor.Top;
            }

            // fDeleteOld is true, so the old contents at lParam are released before the changed
            // structure is copied back.
            Marshal.StructureToPtr(mmi, lParam, true);
        }

        /// <summary>
        /// From Normal, the requested mode is recorded and then either full screen or a plain
        /// maximize is applied. From Maximized, a full-screen request that is not already full
        /// screen switches to full screen; every other request restores the window. Minimized is
        /// not handled, so calls made in that state do nothing.
        /// </summary>
        private void SwitchWindowState(bool fullScreen)
        {
            switch (this.WindowState)
            {
                case WindowState.Normal:
                    // The flag must be set before the state changes, because the maximize triggers
                    // WM_GETMINMAXINFO, and that handler reads the flag.
                    mFullScreenState = fullScreen;
                    if (fullScreen == true)
                        switch2FullScreenState();
                    else
                        switch2MaxState();
                    break;
                case WindowState.Maximized:
                    // 判断当前操作是否为全屏化
                    // 若操作为全屏化且当前非全屏状态，则先切换至全屏状态（全屏化再全屏化操作）
                    if (fullScreen && !mFullScreenState)
                    {
                        mFullScreenState = fullScreen;
                        switch2FullScreenState();
                    }
                    else
                        switch2NormalState();
                    break;
            }
        }

        /// <summary>
        /// The window passes through Normal so that a real maximize happens even if it was already
        /// maximized. The size limits are then requested again with the current mFullScreenState.
        /// The three template images switch to the restore icons.
        /// </summary>
        private void switch2MaxState()
        {
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgRestoreNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgRestoreOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgRestoreClick");
        }

        /// <summary>
        /// The Normal-then-Maximized sequence is the same as in switch2MaxState. Here
        /// mFullScreenState is already true, so the maximize covers the whole monitor. The button
        /// images are left as they are.
        /// </summary>
        private void switch2FullScreenState()
        {
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// mFullScreenState is not cleared here. The Normal branch of SwitchWindowState sets it
        /// again before the next maximize.
        /// </summary>
        private void switch2NormalState()
        {
            WindowState = WindowState.Normal;

            changeButtonImageSource(BtnMainMax, "imageMaxNormal", "imgMaxNormal");
            changeButtonImageSource(BtnMainMax, "imageMaxOver", "imgMaxOver");
            changeButtonImageSource(BtnMainMax, "imageMaxClick", "imgMaxClick");
        }


        /// <summary>
        /// The Image is looked up by name inside the button's applied template. If the template has
        /// not been applied, or has no element with that name, nothing happens. FindResource throws
        /// if sourceName is missing, and the cast fails if the resource is not a BitmapImage.
        /// </summary>
        private void changeButtonImageSource(Button button, string imageName, string sourceName)
        {
            Image imageFromButton = button.Template.FindName(imageName, button) as Image;
            if (imageFromButton != null)
            {
                imageFromButton.Source = (System.Windows.Media.Imaging.BitmapImage)Application.Current.FindResource(sourceName);
            }
        }

        /// <summary>
        /// This handler and the three below only pass mouse events on to mResizer, which does the
        /// resizing, cursor changes and dragging.
        /// </summary>
        private void Resize(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mResizer.resizeWindow(sender);
        }

        private void DisplayResizeCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            mResizer.displayResizeCursor(sender);
        }

        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            mResizer.resetCursor();
        }

        private void Drag(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mResizer.dragWindow();
        }
    }
}
