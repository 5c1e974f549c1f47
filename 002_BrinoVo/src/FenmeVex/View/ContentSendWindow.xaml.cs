/*
 * Hosts the toolbar shown over shared content in a topmost, maximized window hidden from the
 * taskbar, placed on the monitor given by the annotation service's rectangle. Two 100 ms timers
 * drive the toolbar: one notices the pointer touching the top edge of its screen, and the other
 * slides ManagerBar in while the pointer or bActiveUCToolBar asks for it and slides it out after
 * about 3 s otherwise. The timers share only flags and a tick count, which are read on the UI
 * thread. The constructor also installs a low-level keyboard hook, and Window_Closed removes it
 * along with the timers, the GC handle and the annotation. Closing is refused unless it comes
 * through the Close override.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static UICommons.Base.Win32;
using log4net;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Xaml;
using FenmeVex.Service;
using Newtonsoft.Json;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Microsoft.WindowsAPICodePack.Dialogs;
using VellaLix.Service;
using FenmeVex.ViewModel;
using VellaLix.Utils.Common;
using FenmeVex.ViewModel.Data;
using FenmeVex.View.Utils;
using System.Windows.Interop;
using System.ComponentModel;
using FenmeVex.Controls;
using FenmeVex.Model;
using System.Runtime.InteropServices.ComTypes;
using Newtonsoft.Json.Linq;
using FenmeVex;
using UICommons.Base;
using System.Diagnostics.CodeAnalysis;

namespace FenmeVex.View
{
    /// <summary>
    /// ContentSendWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContentSendWindow : OWindow, IContentSendView
    {
        private static ILog log = LogManager.GetLogger("ContentSendWindow");
        static int DEFAULT_CLIENT_ID = 0;
        private System.Timers.Timer managerBarTimer;
        private System.Timers.Timer checkMouseTimer;
        /// <summary>
        /// 工具栏是否处于正在绑定的状态,如果处于绑定的状态时,鼠标离开了工具栏,也不轻易的缩回去
        /// </summary>
        public bool bActiveUCToolBar { get; set; } = false;
        /// <summary>
        /// Stored from the constructor argument; the toolbar receives the same choice through its
        /// Tag.
        /// </summary>
        private bool IsContentOnly;
        public System.Action ResumeShareContentEvent;
        public System.Action PauseShareContentEvent;
        /// <summary>
        /// Called by EnumWindows once for each top-level window; it turns the pointer back into the
        /// handle made in the constructor and returns true so enumeration goes on to the end.
        /// </summary>
        private static bool CaptureEnumWindowsProc(int handle, IntPtr param)
        {
            GCHandle gch = GCHandle.FromIntPtr(param);
            return true;
        }


        /// <summary>
        /// Idle ticks counted by OnManagerBarEvent; reset while the bar is fully shown and wanted,
        /// and hiding begins at 30.
        /// </summary>
        private uint managerBarTimerCnt = 0;
        /// <summary>
        /// Set by toolbar mouse enter, by the top-edge check in onMouselocate and by the mouse
        /// callbacks; cleared by mouse leave or when a tick finds the pointer outside the toolbar.
        /// </summary>
        private bool managerBarMouseIn = false;
        private const int showBartoolTimesCnt = 30;//调整工具栏自动显示，隐藏的速度
        private const double toolBarTopMargin = -82;//自动隐藏的挡板高度
        private bool isNormalClose = false;//重载了Close方法，在界面关闭时可能被处理为hide的状态

        public ContentSendWindow(INotifyPropertyChanged ucToolBarViewModel, bool mIsContentOnly = false)
        {
            // The handle keeps this window reachable while its pointer is passed to native code;
            // it is freed in Window_Closed.
            gch = GCHandle.Alloc(this);
            CallBack cbp = new CallBack(CaptureEnumWindowsProc);
            EnumWindows(cbp, GCHandle.ToIntPtr(gch));

            // The view model is set before InitializeComponent so bindings resolve against it on
            // the first pass.
            this.DataContext = new FenmeVex.ViewModel.ContentSendViewModel(this);
            this.InitializeComponent();
            if (ucToolBarViewModel != null)
            {
                uc_toolbar.SetDataContext(ucToolBarViewModel);
            }

            // Paired with isNormalClose: any close request not made through the Close override is
            // cancelled.
            this.Closing += ContentSendWindow_Closing;


            this.IsContentOnly = mIsContentOnly;
            // The toolbar gets "1" for a content-only share and "0" otherwise.
            uc_toolbar.Tag = mIsContentOnly ? "1" : "0";
            this.Topmost = true;


            managerBarTimer = new System.Timers.Timer();

            this.startManagerBarTimer();
            this.StartMouseCheckTimer();
            // Title override by CustomerizedKey; for "torrera" or any key not listed, the title
            // from XAML stays.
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
            }
            // Installed here and removed by FreeHook in Window_Closed.
            KeyboardHook();
        }

        private void ContentSendWindow_Closing(object sender, CancelEventArgs e)
        {
            // Cancels the close unless Close() set the flag first, so a system close such as
            // Alt+F4 leaves the window open.
            e.Cancel = !isNormalClose;
        }

        public override void Close()
        {
            isNormalClose = true;
            base.Close();
        }

        /// <summary>
        /// Forwards to the base Show.
        /// </summary>
        public void Show()
        {
            base.Show();
        }


        public void StopSending()
        {
        }

        private void startManagerBarTimer()
        {
            managerBarTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnManagerBarEvent);  // 到达时间的时候执行事件 
            managerBarTimer.Interval = (100);     // 设置间隔时间 
            managerBarTimer.AutoReset = (true);   // 设置是执行一次（false）还是一直执行(true)
            managerBarTimer.Enabled = (true);     // 是否执行System.Timers.Timer.Elapsed事件
            managerBarTimer.Start();
        }


        /// <summary>
        /// Returns the pointer in screen coordinates, so it can be tested against the toolbar
        /// rectangle in OnManagerBarEvent.
        /// </summary>
        private Point GetMousePos(System.Windows.Controls.Control ct)
        {
            return ct.PointToScreen(Mouse.GetPosition(ct));
        }

        /// <summary>
        /// 显示工具栏的处理
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void OnManagerBarEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            // BeginInvoke queues the tick on the UI thread without blocking the timer thread.
            this.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                // While the toolbar is not loaded or the window is hidden, the tick does nothing,
                // and the idle count stays frozen.
                if (uc_toolbar.IsLoaded != true ||
                            this.IsVisible != true
                            )
                {
                    return;
                }
                // bActiveUCToolBar keeps the bar sliding in even after the pointer leaves, until
                // it is fully shown.
                if (managerBarMouseIn == true || bActiveUCToolBar == true)
                {
                    Rect r = AppUtils.GetAbsolutePlacement(uc_toolbar, true);
                    Point mousePosition = GetMousePos(uc_toolbar);
                    // The pointer has left the toolbar without a leave event (for example after
                    // the edge check set the flag), so the flag is cleared and hiding can begin.
                    if (!r.Contains(mousePosition))
                    {
                        managerBarMouseIn = false;
                    }


                    Thickness tk = this.ManagerBar.Margin;

                    if (tk.Top < 0)
                    {
                        // Slides in by 28 per tick and snaps to 10 on overshoot: from -82 the
                        // steps are -54, -26, then 2, which is clamped to 10.
                        tk.Top += 28;
                        if (tk.Top > 0)
                        {
                            tk.Top = 10;

                            managerBarTimerCnt = 0;
                        }

                        this.ManagerBar.Margin = tk;
                    }
                    else
                    {
                        // Once fully shown, the active state is dropped so the normal idle
                        // countdown decides when to hide.
                        this.bActiveUCToolBar = false;//工具栏自动隐藏
                        managerBarTimerCnt = 0;
                    }
                }

                // About 3 s at 100 ms per tick without the bar being wanted.
                if (managerBarTimerCnt >= 30)
                {
                    Thickness tk = this.ManagerBar.Margin;

                    if (tk.Top > toolBarTopMargin)
                    {
                        // Any popup of the toolbar is closed on each sliding-out step, so none
                        // stays floating over the retreating bar.
                        uc_toolbar.HidePop();
                        // Slides out by 14 per tick: from 10 the values are -4 through -74 in six
                        // steps, then -88, which is clamped to -82, for seven ticks in all.
                        tk.Top -= 14;
                        if (tk.Top < toolBarTopMargin)
                        {
                            tk.Top = toolBarTopMargin;
                        }

                        this.ManagerBar.Margin = tk;
                    }
                    else
                    {
                        // Fully hidden; skipping the increment keeps the count from growing
                        // without bound.
                        return;
                    }
                }

                managerBarTimerCnt++;
                return;
            }
            ));
        }


        private void BtnStopShare_Click(object sender, RoutedEventArgs e)
        {
        }




        private void ManagerBar_MouseEnter(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = true;
        }

        private void ManagerBar_MouseLeave(object sender, RoutedEventArgs e)
        {
            managerBarMouseIn = false;
        }

        /// <summary>
        /// Allocated in the constructor for EnumWindows and freed first in Window_Closed.
        /// </summary>
        private GCHandle gch;


        /// <summary>
        /// Teardown order: release the handle, stop the annotation, stop both timers, detach the
        /// toolbar callbacks added in Window_Loaded, then remove the keyboard hook.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            gch.Free();
            StopAnnotation();
            managerBarTimer.Stop();
            checkMouseTimer.Stop();

            uc_toolbar.MouseEnterCB -= new ToolBarUC.Delegate_MouseEnterCB(this.ManagerBar_MouseEnter);
            uc_toolbar.MouseLeaveCB -= new ToolBarUC.Delegate_MouseLeaveCB(this.ManagerBar_MouseLeave);


            FreeHook();
        }

        private void StopAnnotation()
        {
            // Puts the pause button back before the annotation for the current call index is
            // stopped.
            this.ShowPauseButton(true);

            AnnotationService.GetService().StopAnnotation(CallService.GetService().CallIndex);


        }

        public void ToolbarDisplayAnotation(bool flag)
        {
            if (uc_toolbar != null)
            {
                uc_toolbar.DisplayAnotation(flag);
            }
        }

        private void BtnAnnotationBoard_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Minimizing, moving to the rectangle's corner and then maximizing makes the window fill
        /// the monitor containing that point.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            System.Drawing.Rectangle rect = AnnotationService.GetService().Rect;
            log.Info($"--Window_Loaded-- rect- left:{rect.Left},top:{rect.Top},width:{rect.Width},height:{rect.Height}");
            this.WindowState = System.Windows.WindowState.Minimized;
            this.Left = rect.Left;
            this.Top = rect.Top;

            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }

            WindowInteropHelper helper = new WindowInteropHelper(this);
            // Passes this window's native handle with true to the sharing service, if one exists.
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(helper.Handle,true);

            SetWindowStyle();

            // Subscribed after load and unsubscribed in Window_Closed.
            uc_toolbar.MouseEnterCB += new ToolBarUC.Delegate_MouseEnterCB(this.ManagerBar_MouseEnter);
            uc_toolbar.MouseLeaveCB += new ToolBarUC.Delegate_MouseLeaveCB(this.ManagerBar_MouseLeave);
        }

        private void SetWindowStyle()
        {

            WindowInteropHelper wndHelper = new WindowInteropHelper(this);

            int exStyle = (int)GetWindowLong(wndHelper.Handle, GWL_EXSTYLE);
            // WS_EX_TOOLWINDOW keeps the window out of the taskbar and the Alt+Tab list.
            exStyle |= WS_EX_TOOLWINDOW;
            SetWindowLong(wndHelper.Handle, GWL_EXSTYLE, (IntPtr)exStyle);
        }

        /// <summary>
        /// Same minimize, move and maximize sequence as Window_Loaded; before load it does nothing,
        /// and Window_Loaded reads the rectangle itself.
        /// </summary>
        public void SetLocation(System.Drawing.Rectangle mRect)
        {
            if (this.IsLoaded == true)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
                this.Left = mRect.Left;
                this.Top = mRect.Top;
                log.Info($"--SetLocation-- rect- left:{mRect.Left},top:{mRect.Top},width:{mRect.Width},height:{mRect.Height}");

                if (this.WindowState != System.Windows.WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// Runs next to the manager-bar timer and is stopped in Window_Closed.
        /// </summary>
        private void StartMouseCheckTimer()
        {
            checkMouseTimer = new System.Timers.Timer();
            checkMouseTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.onMouselocate);  // 到达时间的时候执行事件 
            checkMouseTimer.Interval = (100);     // 设置间隔时间 
            checkMouseTimer.AutoReset = (true);   // 设置是执行一次（false）还是一直执行(true)
            checkMouseTimer.Enabled = (true);     // 是否执行System.Timers.Timer.Elapsed事件
            checkMouseTimer.Start();
        }

        private void onMouselocate(object source, System.Timers.ElapsedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                System.Drawing.Point p = System.Windows.Forms.Cursor.Position;
                Screen s = Screen.FromPoint(p);
                int sy = s.Bounds.Y;
                // A pointer within 5 pixels of the top of its own screen opens the bar: for a
                // screen at Y=0, a cursor at y=3 qualifies; for a screen above at Y=-1080, only y
                // below -1075 does.
                if (p.Y < sy + 5)
                {
                    managerBarMouseIn = true;
                }
            }
            ));
        }


        /// <summary>
        /// Categories 0, 4 and 5 show the pause button and a 4-pixel border; 1, 2, 3 and any other
        /// value hide both, and 1 also hides annotation on the toolbar.
        /// </summary>
        public void SetShareCategory(int category)
        {
            uc_toolbar.shareCategory = category;
            switch (category)
            {
                case 0: // APP_SHARE
                case 4: // DOC_POINT
                case 5: // VIBIDEO_SHARE
                    this.ShowPauseButton(true);
                    this.BorderThickness = new Thickness(4);
                    break;
                case 1: // APP_TEST 展示板
                case 2: // APP_SHARE_STOP
                case 3: // APP_CHANGED
                    if (category == 1)
                    {
                        ToolbarDisplayAnotation(false);
                    }
                    this.ShowPauseButton(false);
                    this.BorderThickness = new Thickness(0);
                    break;
                default:
                    this.ShowPauseButton(false);
                    this.BorderThickness = new Thickness(0);
                    break;
            }
        }

        public void ShowPauseButton(bool isShow = true)
        {
            uc_toolbar.NeedPauseButton(isShow);
        }



        //Reference：https://msdn.microsoft.com/en-us/library/ms633573(VS.85).aspx
        const int GWL_EXSTYLE = -20;
        const int WS_EX_TOOLWINDOW = 0x00000080;

        /// <summary>
        /// Kept in a field so the delegate stays alive for as long as the native hook calls it.
        /// </summary>
        private HookHandlerDelegate proc;

        /// <summary>
        /// Zero when installing the hook failed; FreeHook passes it on unchanged.
        /// </summary>
        private IntPtr hookID = IntPtr.Zero;
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        //Alt key
        private const int VK_MENU = 0x12;
        private const int VK_ALT = 0xA4;
        private const int VK_ALT2 = 0xA5;
        //Tab key
        private const int VK_TAB = 0x09;

        private void KeyboardHook()
        {
            proc = HookCallback;
            using (Process curProcess = Process.GetCurrentProcess())
            {
                try
                {
                    using (ProcessModule module = curProcess.MainModule)
                    {
                        // A hook with thread id 0 sees keyboard input for every thread on the
                        // desktop; failure is logged with the native error code.
                        hookID = UICommons.Base.Win32.NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL,
                            proc, UICommons.Base.Win32.NativeMethods.GetModuleHandle(module.ModuleName), 0);
                        if (hookID == IntPtr.Zero)
                        {
                            uint lastError = UICommons.Base.Win32.NativeMethods.GetLastError();
                            log.Error(string.Format("SetWindowsHookEx return error code:{0} ", lastError));
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error("exception in KeyboardHook is:" + e.ToString());
                    // If reading the main module throws, the hook is installed again with a zero
                    // module handle.
                    hookID = UICommons.Base.Win32.NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL,
                    proc, IntPtr.Zero, 0);
                }
                log.Info(string.Format("set hook SetWindowsHookEx,hookID: {0}", hookID));

            }

        }
        private int HookCallback(int nCode, int wParam, IntPtr lParam)
        {
            // The struct is copied out of lParam before queuing, since the pointer is only valid
            // during this callback.
            KBDLLHOOKSTRUCT kbdll = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                if (nCode >= 0 && (wParam == WM_KEYUP
                    || wParam == WM_SYSKEYUP))
                {
                    CheckModifiersUp(kbdll);
                }
                if (nCode >= 0 && (wParam == WM_KEYDOWN
                    || wParam == WM_SYSKEYDOWN))
                {
                    CheckModifiersDown(kbdll);
                }
            }
            ));
            // The event is always passed on, so the hook never swallows keys.
            return UICommons.Base.Win32.NativeMethods.CallNextHookEx(hookID, nCode, wParam, lParam);
        }

        private void CheckModifiersUp(KBDLLHOOKSTRUCT lParam)
        {
            if (lParam.vkCode == VK_ALT || lParam.vkCode == VK_ALT2)//Alt key up
            {
            }
        }
        private void CheckModifiersDown(KBDLLHOOKSTRUCT lParam)
        {
            // The high bit 0x8000 of GetKeyState is set while the key is held down.
            if ((UICommons.Base.Win32.NativeMethods.GetKeyState(VK_MENU) & 0x8000) != 0)
            {
                if (lParam.vkCode == VK_TAB)
                {
                }
            }
            else if ((UICommons.Base.Win32.NativeMethods.GetKeyState(VK_ALT) & 0x8000) != 0
                    || (UICommons.Base.Win32.NativeMethods.GetKeyState(VK_ALT2) & 0x8000) != 0)
            {
                if (lParam.vkCode == VK_TAB)
                {
                }
            }
        }
        private void FreeHook()
        {
            UICommons.Base.Win32.NativeMethods.UnhookWindowsHookEx(hookID);
            log.Info(string.Format("Free hook hookid: {0}", hookID));
        }



        public void SwitchContentOnlyLayout()
        {
            uc_toolbar.SwitchContentOnlyLayout();
        }

        public void SwitchCallLayout()
        {
            uc_toolbar.SwitchCallLayout();
        }

        /// <summary>
        /// The interface members forward directly to the matching Window members and events.
        /// </summary>
        void IBaseWindowView.Hide() => Hide();
        bool IBaseWindowView.IsClosed => IsClosed;
        bool IBaseWindowView.IsShowing => IsShowing;
        event EventHandler IBaseWindowView.SourceInitialized { add => SourceInitialized += value; remove => SourceInitialized -= value; }
        event RoutedEventHandler IBaseWindowView.Loaded { add => Loaded += value; remove => Loaded -= value; }
        event EventHandler IBaseWindowView.Activated { add => Activated += value; remove => Activated -= value; }
        event EventHandler IBaseWindowView.Deactivated { add => Deactivated += value; remove => Deactivated -= value; }
        event CancelEventHandler IBaseWindowView.Closing { add => Closing += value; remove => Closing -= value; }
        event EventHandler IBaseWindowView.Closed { add => Closed += value; remove => Closed -= value; }
        event RoutedEventHandler IBaseWindowView.Unloaded { add => Unloaded += value; remove => Unloaded -= value; }
    }
}
