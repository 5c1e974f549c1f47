/*
 * Runs the floating mini call window. It hosts one video element inside a shared WPF Border, which
 * sits in a shared WinForms ElementHost placed in winVedio, and its small toolbar mirrors the view
 * model's camera, mute and hold state. The element is either the local camera or the one
 * CallSessionViewModel offers. Loading, visibility changes and the view model's updateSmallVideo
 * delegate all lead to UpdateSmallVideoElement, which detaches the old element, reparents the new
 * one and lets OnholdProcess choose between the video, no-video and on-hold grids. A 40 ms timer
 * polls native microphone energy to fill the mute icon, and left-button presses on the video start
 * a native window move. The host, border, hover flag, hover countdown and hover timer are static,
 * so every instance shares them.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using FenmeVex.Common;
using FenmeVex.Controls;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.View;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix;
using VellaLix.Service;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using UICommons.Base;
using UICommons.CustomControl;
using WinXYSDK;

namespace FenmeVex.View.MiniWindow
{
    /// <summary>
    /// Interaction logic for MiniCallSessionWindow.xaml
    /// </summary>
    public partial class MiniCallSessionWindow :OWindow
    {
        /// <summary>
        /// Win32 system-command message and the command value that Elemt_MouseLeftButtonDownVerify
        /// sends with it, so the native window move loop takes over the drag.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_DRAGMOVE = 0xF012;

        private static ILog log = LogManager.GetLogger("MiniCallSessionWindow");
        /// <summary>
        /// Mic meter timer. System.Timers fires on a thread-pool thread, which is why its handler
        /// hops to the Dispatcher. It is disposed and set to null on Unloaded.
        /// </summary>
        private System.Timers.Timer _TimerMicEnergy = null;
        /// <summary>
        /// Static hover state shared by all instances. TimerWhenMouseLeave reads this flag, the 100
        /// ms DispatcherTimer and the countdown that starts at 20.
        /// </summary>
        static bool isMouseEnterSmallwindow = false;
        /// <summary>
        /// Native handle of this window. It stays zero until the window source exists, so it is
        /// read in root_Loaded and read again before each drag.
        /// </summary>
        IntPtr Handle = IntPtr.Zero;
        private static DispatcherTimer timer;
        static  int count = 20;
        /// <summary>
        /// Press position and drag flag. Lambdas attached in UpdateSmallVideoElement set them, and
        /// Elemt_PreviewMouseMove reads them.
        /// </summary>
        private Point pointDragposition= new Point();
        bool isinDrag = false;
        /// <summary>
        /// Element last passed to UpdateSmallVideoElement. ClearElementParent clears it, and
        /// OnholdProcess checks it for remote video.
        /// </summary>
        FrameworkElement currentElelent = null;
        /// <summary>
        /// Hold state given with each UpdateSmallVideoElement call. When true, OnholdProcess shows
        /// only the on-hold grid.
        /// </summary>
        public bool Holding = false;

        /// <summary>
        /// Static and internal, so one host chain serves every instance: video element inside the
        /// Border, Border inside the ElementHost, ElementHost inside winVedio.
        /// </summary>
        internal static ElementHost elemhost = new ElementHost();
        internal static Border MiniElementHostBorder = new Border();

        /// <summary>
        /// The parameter is typed as INotifyPropertyChanged, but every handler casts DataContext to
        /// CallSessionViewModel, so anything else fails those casts. DataContext is set before
        /// InitializeComponent so bindings resolve against it from the start.
        /// </summary>
        public MiniCallSessionWindow(INotifyPropertyChanged viewModel)
        {
            this.DataContext = viewModel;
            InitializeComponent();

            // Created disabled. Only the visibility transitions below start and stop it.
            _TimerMicEnergy = new System.Timers.Timer(40);
            _TimerMicEnergy.Elapsed += new ElapsedEventHandler(_TimerMicEnergy_Elapsed);
            _TimerMicEnergy.Enabled = false;
            
            Unloaded += MiniCallSessionWindow_Unloaded;
            Closed += MiniCallSessionWindow_Closed;
            this.IsVisibleChanged += MiniCallSessionWindow_IsVisibleChanged;
        }

        private void MiniCallSessionWindow_Closed(object sender, EventArgs e)
        {
        }

        private void MiniCallSessionWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only real transitions act: false to true starts the meter, and true to false stops
            // it.
            if ((bool)e.NewValue && !(bool)e.OldValue)
            {
                _TimerMicEnergy.Start();
            }
            if (!(bool)e.NewValue && (bool)e.OldValue)
            {
                _TimerMicEnergy.Stop();
            }
        }
        /// <summary>
        /// Copies the toolbar visibilities from CallToolBarModel, then overrides them. While the
        /// hand-up or hand-down button is visible, UnMute is forced visible; otherwise, while the
        /// end-speaker button is visible, Mute is forced visible. Their click handlers then show a
        /// notice instead of toggling the mic.
        /// </summary>
        private void InitToolBarState()
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            GridtoolbarSmallWindow.Visibility = Visibility.Visible; 
            btnToMiniwindow.Visibility = Visibility.Visible;
            closeCameraSmallWindow.Visibility = viewModel.CallToolBarModel.CloseCameraVisible;
            openCameraSmallWindow.Visibility = viewModel.CallToolBarModel.OpenCameraVisible;
            Mute.Visibility = viewModel.CallToolBarModel.MuteMicVisible;
            UnMute.Visibility = viewModel.CallToolBarModel.UnMuteVisible;
            exitSmallWindow.Visibility = Visibility.Visible;
            
            BorderMiniWindow.Visibility = viewModel.DataModel.MiniBarVisibility;
            GriShowNovideo.Visibility = Visibility.Visible;
            GridonHolding.Visibility = Visibility.Collapsed;
            if (viewModel.CallToolBarModel.HandsUpBtnVisible == Visibility.Visible ||viewModel.CallToolBarModel.HandsDownBtnVisible == Visibility.Visible)
            {
                UnMute.Visibility = Visibility.Visible;
            }
            else if (viewModel.CallToolBarModel.EndSpeakerBtnVisible == Visibility.Visible)
            {
                Mute.Visibility = Visibility.Visible;
            }
            // Full 10 by 17 rectangle, the same shape the meter timer produces for volume 100.
            Mute.Value = new RectangleGeometry(new Rect(0, 0, 10, 17));
        }

        /// <summary>
        /// Subscribes to updateSmallVideo and removeChild so the view model can push a new element
        /// or strip the current one. It then hosts either the local camera or the view model's
        /// element, depending on isInlocal.
        /// </summary>
        private void root_Loaded(object sender, RoutedEventArgs e)
        {
            log.Info("MiniCallSessionWindow loaded.");
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            InitToolBarState();
            viewModel.updateSmallVideo += new CallSessionViewModel.UpdateSmallWindow<FrameworkElement>(UpdateSmallVideoElement);
            viewModel.removeChild += new Action(RemoveWinVideoChild);
            // In local mode the window shows the user's own camera, so the speaker name becomes
            // the account's display name.
            if (isInlocal)
            {
                FrameworkElement ele= NemoServiceFactory.getNemoService()?.getVideoElement4Camera( VideoCaptureOrdinalManaged.eVideoCaptureOrdinal_Big);
                viewModel.MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
                UpdateSmallVideoElement(ele, Holding);

            }
            else
            {
                UpdateSmallVideoElement(viewModel?.MiniWindowElement, Holding);
            }

            UpdateCameraStateChanged();
            // Read only after load, because WindowInteropHelper returns zero before the window
            // source exists. The handle is then passed to AppSharingIgnoreCoveredWindow with true.
            Handle = new WindowInteropHelper(this).Handle;
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(Handle, true);
        }
        
        #region 本地方法
        private void ChangeSmallMiniwindow_Click(object sender, RoutedEventArgs e)
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            viewModel?.Action_SmallMiniWindowChange();
        }

        /// <summary>
        /// After the camera closes, local mode collapses the video grid at once.
        /// UpdateCameraStateChanged then refreshes the buttons and grids.
        /// </summary>
        private void closeCameraSmallWindow_Click(object sender, RoutedEventArgs e)
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            viewModel.Action_CloseCamera();
            if (isInlocal)
            {
                Gridvideo.Visibility = Visibility.Collapsed;
            }
            UpdateCameraStateChanged();
        }
        /// <summary>
        /// After the camera opens, local mode fetches the local camera element again and rehosts it
        /// through UpdateSmallVideoElement.
        /// </summary>
        private void openCameraSmallWindow_Click(object sender, RoutedEventArgs e)
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            viewModel.Action_OpenCamera();
            if (isInlocal)
            {
                FrameworkElement ele = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.eVideoCaptureOrdinal_Big);
                viewModel.MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
                UpdateSmallVideoElement(ele, Holding);
            }
            UpdateCameraStateChanged();
        }
      /// <summary>
      /// Re-reads the open/close camera visibilities and reruns OnholdProcess, because in local
      /// mode the grid choice depends on OpenCameraVisible.
      /// </summary>
      public void UpdateCameraStateChanged()
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            openCameraSmallWindow.Visibility = viewModel.CallToolBarModel.OpenCameraVisible;
            closeCameraSmallWindow.Visibility = viewModel.CallToolBarModel.CloseCameraVisible;
            OnholdProcess(Holding);
        }

        /// <summary>
        /// While the end-speaker button is visible, this shows a modal notice centred on this
        /// window instead of muting. ShowDialog blocks until the notice closes, and the mic state
        /// stays unchanged.
        /// </summary>
        private void MuteBtnSmallWindow_Click(object sender, RoutedEventArgs e)
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            if (viewModel.CallToolBarModel.EndSpeakerBtnVisible == Visibility.Visible)
            {

                NotifyWindow notify = new NotifyWindow(Application.Current.FindResource("exitContentWindowTitle") as string, Application.Current.FindResource("forceMuteinSmallwindowTomute") as string);
                notify.Owner = this;
                notify.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                notify.ShowDialog();
            }
            else
            {
                viewModel.Action_MuteMic();
                UpdateMuteStateChange();
            }
        }
        /// <summary>
        /// While the hand-up or hand-down button is visible, this shows a modal notice instead of
        /// unmuting. Otherwise it unmutes and refreshes the buttons.
        /// </summary>
        private void UnMuteBtnSmallWindow_Click(object sender, RoutedEventArgs e)
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            if (viewModel.CallToolBarModel.HandsUpBtnVisible == Visibility.Visible || viewModel.CallToolBarModel.HandsDownBtnVisible == Visibility.Visible)
            {

                NotifyWindow notify = new NotifyWindow(Application.Current.FindResource("exitContentWindowTitle") as string, Application.Current.FindResource("forceMuteinSmallwindow") as string);
                notify.Owner = this;
                notify.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                notify.ShowDialog();
            }
            else
            {
                viewModel.Action_UnMuteMic();
                UpdateMuteStateChange();
            }
        }

      /// <summary>
      /// Refreshes Mute and UnMute from the model and applies the same hand and end-speaker
      /// overrides as InitToolBarState.
      /// </summary>
      public void UpdateMuteStateChange()
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            Mute.Visibility = viewModel.CallToolBarModel.MuteMicVisible;
            UnMute.Visibility = viewModel.CallToolBarModel.UnMuteVisible;
            if (viewModel.CallToolBarModel.HandsUpBtnVisible == Visibility.Visible ||
                viewModel.CallToolBarModel.HandsDownBtnVisible == Visibility.Visible)
            {
                UnMute.Visibility = Visibility.Visible;
            }
            else if (viewModel.CallToolBarModel.EndSpeakerBtnVisible == Visibility.Visible)
            {
                Mute.Visibility = Visibility.Visible;
            }
        }


        /// <summary>
        /// Maps volume to the top edge of the meter rectangle. Volume 50 gives height 8.5 and
        /// Rect(0, 8.5, 10, 17); volume 100 gives top 0; volume 0 gives top 17. Only the assignment
        /// goes through BeginInvoke, because Mute belongs to the UI thread.
        /// </summary>
        private void _TimerMicEnergy_Elapsed(object sender, ElapsedEventArgs e)
        {
            int vol = GetLocalMicVolume();
            float height = 17 - (vol / 100f) * 17;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Mute.Value = new RectangleGeometry(new Rect(0, height, 10, 17));
            }));
        }

        /// <summary>
        /// Returns 0 when no NativeMedia instance exists. If GetMicOutEnergy returns -1, it falls
        /// back to the capture peak meter: 0.5 becomes 50, then 50 * 18 / 100 = 9 after truncation.
        /// Otherwise it rescales with integer maths, so energy 90 becomes 100, 45 becomes 50 and 10
        /// becomes 11.
        /// </summary>
        private int GetLocalMicVolume()
        {
            NativeMedia nativeMedia = NativeMedia.GetInstance();

            if (nativeMedia == null)
            {
                return 0;
            }

            int vol = nativeMedia.GetMicOutEnergy();
            if (-1 == vol)
            {
                float peak = nativeMedia.GetCapturePeakMeter(AudioEndpointOrdinalManaged.eAudioEndpointOrdinal_Communications) * 100;

                //重定位精度
                float value = (peak * 18) / 100;
                return (int)value;
            }
            else
            {
                //重定位精度,能量的最大值为90
                int value = (int)((vol) * 100 / 90);
                return (int)value;
            }
        }

        /// <summary>
        /// The null check makes a second Unloaded harmless after the timer is disposed.
        /// </summary>
        private void MiniCallSessionWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            log.Info("MiniCallSessionWindow unloaded, _TimerMicEnergy: "+ _TimerMicEnergy);
            if (_TimerMicEnergy == null) return;
            _TimerMicEnergy.Enabled = false;
            _TimerMicEnergy.Dispose();
            _TimerMicEnergy = null;
        }

        private void exitSmallWindow_Click(object sender, RoutedEventArgs e)
        {
            ExitSmallWindow();
        }
        /// <summary>
        /// Hides the window and frees the element from its parent before switching to normal mode,
        /// because a WPF element can have only one parent and the normal window needs to add it
        /// again.
        /// </summary>
        public void ExitSmallWindow()
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            this.Hide();
            ClearElementParent(currentElelent);

            viewModel.Action_MiniWindow(WindowMode.NormalWindow);

        }


        #region 显示用户头像 mouse hover事件
        
        /// <summary>
        /// Any move or entry restarts the countdown at 20 and shows the bar. Leaving only clears
        /// the flag, and the countdown decides when to hide the bar.
        /// </summary>
        private void GridMiniwindow_MouseMove(object sender, MouseEventArgs e)
        {
            Control_MouseEnter();
        }

        private void MainSmallWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            Control_MouseEnter();
            e.Handled = false;
        }
        
        private void MainSmallWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            Control_MouseLeave();
            e.Handled = false;
        }
        private void Control_MouseEnter()
        {
            count = 20;
            isMouseEnterSmallwindow = true;
            miniBarwindowHost.Visibility = Visibility.Visible;
        }

        private void Control_MouseLeave()
        {
            isMouseEnterSmallwindow = false;
        }
        /// <summary>
        /// Only one static timer exists; if it is already running, the method returns, so the Tick
        /// handler is attached once per timer. Each 100 ms tick lowers count but restores it while
        /// the mouse is inside. From 20, the bar collapses after 20 ticks outside, about two
        /// seconds, when count reaches exactly 0.
        /// </summary>
        private void TimerWhenMouseLeave()
        {

            if (timer == null)
            {
                timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                timer.Start();
            }
            else
            {
                return;
            }
            timer.Tick += (object s, EventArgs arg) =>
            {

                count--;
                if (isMouseEnterSmallwindow)
                {
                    count++;
                }
                if (count == 0)
                {
                    timer.Stop();
                    timer = null;
                    miniBarwindowHost.Visibility = Visibility.Collapsed;
                }
            };
        }
        #endregion

        /// <summary>
        /// Central rehosting step. It detaches the previous element, stores the hold state and
        /// element, refreshes the toolbar and grids, swaps in the local camera when in local mode,
        /// then moves the element into the shared Border and host chain.
        /// </summary>
        public void UpdateSmallVideoElement(FrameworkElement elemt, bool isholding)
        {
            log.Info($"--UpdateSmallVideoElement--elemt:{elemt == null},isholding:{isholding}");
            // The previous element is detached only when a different one arrives. If the same
            // element is passed again, it keeps its parent and the install block below is skipped.
            if (currentElelent != null && elemt != currentElelent)
            {
                ClearElementParent(currentElelent);
            }

            UpdateMuteStateChange();
            if (elemt != null)
            {
                //移除鼠标事件
                elemt.MouseLeftButtonDown -= Elemt_MouseLeftButtonDownVerify;
                elemt.MouseLeftButtonDown += Elemt_MouseLeftButtonDownVerify;
            }
            else
            {
                log.Error($"elemt is NULL");
            }

            // Remove-then-add keeps exactly one ChildChanged subscription however often this runs.
            // ClearElementParent removes it again.
            elemhost.ChildChanged -= hostChildChanged;
            elemhost.ChildChanged += hostChildChanged;

            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            // Holding and currentElelent are stored before the local-mode substitution, so they
            // reflect the element that was passed in.
            Holding = isholding;
            InitToolBarState();
            currentElelent = elemt;
            OnholdProcess(Holding);
            // Local mode ignores the passed element. If the open-camera button is visible, meaning
            // the camera is off, nothing is hosted; otherwise the local camera element replaces
            // it. The view model's MiniWindowElement is cleared either way.
            if (isInlocal)
            {
                if(viewModel.CallToolBarModel.OpenCameraVisible== Visibility.Visible)
                {
                    elemt = null;
                }
                else
                {
                    FrameworkElement ele = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.eVideoCaptureOrdinal_Big);
                    viewModel.MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
                    elemt = ele;
                }
                viewModel.MiniWindowElement = null;
            }
                if (elemt != null)
                {
                // Installs only when the element is not already both the Border's child and
                // parented by it.
                if (MiniElementHostBorder.Child != elemt || (elemt?.Parent!=MiniElementHostBorder))
                    {
                    elemhost.Name = "Oelemhost";
                    // Detaches the element from a foreign parent. A Border has its Child cleared;
                    // a VideoHWND under any other parent gets ResetParent; other element kinds are
                    // only logged.
                    if(elemt.Parent != null && elemt.Parent != MiniElementHostBorder)
                    {
                        if (elemt.Parent is Border border)
                        {
                            border.Child = null;
                        }
                        else
                        {

                            log.Warn("elemt.Parent is: " + elemt.Parent.ToString());
                            if (elemt is VideoHWND videoElement)
                            {
                                log.Debug("ResetParent");
                                videoElement.ResetParent();
                            }
                        }
                    }
                    

                    // Hit testing is turned on so the hover and drag handlers below receive mouse
                    // events.
                    elemt.IsHitTestVisible = true;
                    //增加鼠标事件
                    elemt.MouseEnter -= Elemt_MouseEnter;
                    elemt.MouseEnter += Elemt_MouseEnter;
                    elemt.MouseLeave -= Elemt_MouseLeave;
                    elemt.MouseLeave += Elemt_MouseLeave;
                    elemt.MouseLeftButtonDown -= Elemt_MouseLeftButtonDownVerify;
                    elemt.MouseLeftButtonDown += Elemt_MouseLeftButtonDownVerify;
                   // to drag the small miniwindow
                    elemt.MouseLeftButtonDown += (s, e) => { pointDragposition = e.GetPosition(this); };
                    // Pressing records the position and sets isinDrag; releasing or leaving clears
                    // it. Elemt_PreviewMouseMove reads both values.
                    elemt.MouseLeftButtonDown += (s, e) => { isinDrag = true; };
                    elemt.MouseLeftButtonUp += (s, e) => { isinDrag = false; };
                    elemt.MouseLeave += (s, e) => { isinDrag = false; };

                    // Builds the chain element → Border → ElementHost → winVedio and makes each
                    // layer visible. Exceptions are only logged, so any layers already set stay as
                    // they are.
                    try
                    {
                        MiniElementHostBorder.Child = elemt;
                        elemhost.Child = MiniElementHostBorder;
                        elemhost.Visible = true;
                        GridsmallWindow.Visibility = Visibility.Visible;
                        GridMainMouseInOut.Visibility = Visibility.Visible;
                        MainSmallWindowGrid.Visibility = Visibility.Visible;
                        Gridvideo.Visibility = Visibility.Visible;
                        winVedio.Visibility = Visibility.Visible;
                        MiniElementHostBorder.Visibility = Visibility.Visible;
                        winVedio.Child = elemhost;
                    }
                    catch (Exception ex)
                    {
                        log.Error($"winVedio set Child error:{ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Diagnostic only. It logs the previous and new child handles in hex, plus sizes and
        /// visibility, and changes nothing.
        /// </summary>
        private void hostChildChanged(object sender, ChildChangedEventArgs e)
        {
            ElementHost elemhost = (sender as ElementHost);
            VideoHWND child2 = ((elemhost?.Child as Border)?.Child as VideoHWND);
            VideoHWND hWNDPrevious = e?.PreviousChild as VideoHWND;
            IntPtr handleP = (hWNDPrevious == null) ? IntPtr.Zero : hWNDPrevious.GetHwnd();
            IntPtr handleN = (child2 != null) ? child2.GetHwnd() : IntPtr.Zero;
            log.Debug($"PreviousChild:{handleP.ToString("x")},NowChild:{handleN.ToString("x")},WindowShowMode:{CallSessionViewModel.WindowShowMode}");
            PrintControlVisible();           
            log.Debug($"ChildChanged status:host--hei:{elemhost?.Height},Wid:{elemhost?.Width},Visb:{elemhost?.Visible},VideoHWND--ActHei:{child2?.ActualHeight},ActWid:{child2?.ActualWidth},visb:{child2?.IsVisible}");
        }

        private void PrintControlVisible()
        {
            log.Debug($"ChildChanged status:GridsmallWindow visb:{GridsmallWindow?.IsVisible},W:{GridsmallWindow?.Width},H:{GridsmallWindow?.Height},GridMainMouseInOut visb:{GridMainMouseInOut?.IsVisible},W:{GridMainMouseInOut?.Width},H:{GridMainMouseInOut?.Height},MainSmallWindowGrid visb:{MainSmallWindowGrid?.IsVisible},W:{MainSmallWindowGrid?.Width},H:{MainSmallWindowGrid?.Height},Gridvideo visb:{Gridvideo?.IsVisible},W:{Gridvideo?.Width},H:{Gridvideo?.Height},winVedio visb:{winVedio?.IsVisible},W:{winVedio?.Width},H:{winVedio?.Height},elemhost visb:{elemhost?.Visible}");
        }


        /// <summary>
        /// WPF DragMove throws unless the left button is pressed, hence the check.
        /// </summary>
        private void Elemt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
                e.Handled = false;
            }
        }

        /// <summary>
        /// Releases WPF mouse capture first so the system command can start the native move loop.
        /// The handle is re-read on each press.
        /// </summary>
        private void Elemt_MouseLeftButtonDownVerify(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Win32.ReleaseCapture();
                Handle = new WindowInteropHelper(this).Handle;
                Win32.SendMessage(Handle, WM_SYSCOMMAND, SC_DRAGMOVE, 0);
            }
        }
        #region 拖动
        /// <summary>
        /// Moves one axis per event, preferring X. With a press at (10,10) and the mouse at
        /// (15,12), only Left grows by 5; Top changes only when X is unchanged.
        /// </summary>
        private void Elemt_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point point2 = e.GetPosition(this);
            if (isinDrag == true)
            {
                Point point = e.GetPosition(this);
                if (point.X != pointDragposition.X)
                {
                    double x = point.X - pointDragposition.X;
                    this.Left = this.Left + x;
                }
                else if (point.Y != pointDragposition.Y)
                {
                    double y = point.Y - pointDragposition.Y;
                    this.Top = this.Top + y;
                }
            }
        }
        /// <summary>
        /// Null input is logged and returns without clearing currentElelent or unsubscribing.
        /// Otherwise currentElelent is cleared first. An element inside a Border has that Border's
        /// child cleared; any other element leads to RemoveWinVideoChild emptying the host and
        /// Border. The ChildChanged handler is then removed.
        /// </summary>
        private void ClearElementParent(FrameworkElement element)
        {
            log.Debug($"ClearElementParent");
            if (element == null)
            {
                log.Error($"element is NULL,return");
                return;
            }
            currentElelent = null;
            if (element?.Parent is Border border)
            {
                VideoHWND child2 = border?.Child as VideoHWND;
                var handleN = (child2 != null) ? child2.GetHwnd() : IntPtr.Zero;
                log.Debug($"remove child:{handleN.ToString("x")}");
                border.Child = null;
            }
            else
            {
                VideoHWND child2 = elemhost?.Child as VideoHWND;
                var handleN = (child2 != null) ? child2.GetHwnd() : IntPtr.Zero;
                log.Debug($"remove child:{handleN.ToString("x")}");
                RemoveWinVideoChild();
            }
            
            elemhost.ChildChanged -= hostChildChanged;
        }
        #endregion

        private void Elemt_MouseLeave(object sender, MouseEventArgs e)
        {
            Control_MouseLeave();
            e.Handled = false;
        }

        private void Elemt_MouseEnter(object sender, MouseEventArgs e)
        {
            Control_MouseEnter();
            e.Handled = false;
        }
        #endregion

        /// <summary>
        /// Also reached through the view model's removeChild delegate. It resets the current
        /// VideoHWND's parent, then empties both the host and the Border.
        /// </summary>
        public  void RemoveWinVideoChild()
        {
            ResetCurVideoEleParent();
            if (elemhost != null)
            {
                elemhost.Child = null;
            }
            if (MiniElementHostBorder != null)
            {
                MiniElementHostBorder.Child = null;
            }
        }

        //当调用的localvideo.ResetParent()后直接清除掉了currentElelent中Parent链接个没有清空MiniElementHostBorder中Child链接上的localvideo，此时后续会再次添加时会报错
        private void ResetCurVideoEleParent()
        {
            // Does nothing when the current element is null or not a VideoHWND.
            var curVideoElement = currentElelent as VideoHWND;
            curVideoElement?.ResetParent();
        }
        //Onhold过程显示或者隐藏视频
        public void OnholdProcess(bool hoding)
        {
            // Holding takes precedence: only the on-hold grid shows, with the user's own name.
            // Otherwise, local mode shows the no-video grid when the open-camera button is
            // visible, and remote mode shows it when no element is recorded.
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            if (hoding)
            {
                viewModel.MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
                Gridvideo.Visibility = Visibility.Collapsed;
                GriShowNovideo.Visibility = Visibility.Collapsed;
                GridonHolding.Visibility = Visibility.Visible;

            }
            else
            {
                if (isInlocal)
                {
                    if( viewModel.CallToolBarModel.OpenCameraVisible== Visibility.Visible)
                    {
                        Gridvideo.Visibility = Visibility.Collapsed;
                        GriShowNovideo.Visibility = Visibility.Visible;
                        GridonHolding.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Gridvideo.Visibility = Visibility.Visible;
                        GriShowNovideo.Visibility = Visibility.Collapsed;
                        GridonHolding.Visibility = Visibility.Collapsed;
                    }
                   
                }
                else
                {
                    if (currentElelent == null)
                    {
                        Gridvideo.Visibility = Visibility.Collapsed;
                        GriShowNovideo.Visibility = Visibility.Visible;
                        GridonHolding.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Gridvideo.Visibility = Visibility.Visible;
                        GriShowNovideo.Visibility = Visibility.Collapsed;
                        GridonHolding.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

       
        /// <summary>
        /// Empties the host and Border first, then clears any still-recorded element's parent and
        /// the record itself.
        /// </summary>
        private void smallRoot_Closing(object sender, CancelEventArgs e)
        {
   

            RemoveWinVideoChild();
            if (currentElelent != null)
            {
                ClearElementParent(currentElelent);
            }


        }
        /// <summary>
        /// True only when a layout result exists and its layoutInfos array is empty. A null result
        /// or null array makes Length null, which is not 0, so the property is false.
        /// </summary>
        bool isInlocal
        {
            get
            {
                if(LayoutService.GetService().CurrentLayoutResult?.layoutInfos?.Length == 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// When the window is showing and not on hold, this rehosts the video: in local mode only
        /// if the camera is on, otherwise the view model's element. The toolbar and grids are
        /// refreshed on every visibility change, whether shown or hidden.
        /// </summary>
        private void smallRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CallSessionViewModel viewModel = (CallSessionViewModel)this.DataContext;
            if (this.IsShowing)
            {
                if (!Holding)
                {
                    if (isInlocal)
                    {
                       if(viewModel.CallToolBarModel.OpenCameraVisible != Visibility.Visible)
                        {
                            FrameworkElement ele = NemoServiceFactory.getNemoService()?.getVideoElement4Camera(VideoCaptureOrdinalManaged.eVideoCaptureOrdinal_Big);
                            viewModel.MiniWindowActiveSpeakername = AccountService.GetService().DisplayName;
                            UpdateSmallVideoElement(ele, Holding);
                        }
                       
                    }
                    else
                    {
                        UpdateSmallVideoElement(viewModel.MiniWindowElement, Holding);
                    }
                }
            }
            InitToolBarState();
            OnholdProcess(Holding);
        }
    }
}
