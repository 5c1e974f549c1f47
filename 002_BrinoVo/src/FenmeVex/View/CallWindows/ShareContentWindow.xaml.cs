/*
 * Shows a paged grid of up to twelve live window previews taken from the view model's AppList and
 * lets the user pick one to share, along with checkboxes for share audio, forbidding others'
 * annotation, hiding the mini window and fluent mode. When the canvas loads, InitPageItems calls
 * CheckPreNextPage, which fills the static SelectedHandles with the current page's visible apps.
 * HandleRefreshAll then draws a rectangle, hover rectangle and caption per slot and registers a
 * DWM thumbnail into the static Handle, and SetSelectRect highlights the current selection. A
 * SystemProcessHook reports window creation and destruction, which raises UpdataApplistEvent so
 * subscribers rebuild the list, and then repaginates. The DataContext must be a
 * ContentOnlyViewModel when IsContentOnly is true and a CallSessionViewModel otherwise, because
 * several methods cast it directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using log4net;
using FenmeVex.Controls;
using FenmeVex.ViewModel;
using FenmeVex.View.Utils;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using Rectangle = System.Windows.Shapes.Rectangle;
using Win32 = UICommons.Base.Win32;
using ListBox = System.Windows.Controls.ListBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace FenmeVex.View.CallWindows
{
    using System.Windows.Controls;
    using FenmeVex.Service;
    using VellaLix.Service;
    using VellaLix.Service.Types;
    using VellaLix.Utils.Common;

    /// <summary>
    /// ShareContentWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShareContentWindow : UICommons.Base.OWindow
    {
        /// <summary>
        /// Chooses which view model type DataContext is cast to in PageCount, SetSelectRect,
        /// CheckPreNextPage and SelectToShareWindow; if it does not match the real DataContext,
        /// those casts throw InvalidCastException.
        /// </summary>
        private bool IsContentOnly = false;
        /// <summary>
        /// HWND that receives the DWM thumbnails. It is static, so every instance shares it, and it
        /// is reread from WindowInteropHelper in several places because it stays IntPtr.Zero until
        /// the window's native source exists.
        /// </summary>
        public static IntPtr Handle = IntPtr.Zero;
        /// <summary>
        /// Bit flags for DWM_THUMBNAIL_PROPERTIES.dwFlags that tell DWM which property fields to
        /// apply. They are ORed together when HandleRefreshAll builds the thumbnail properties.
        /// </summary>
        public const int DWM_TNP_RECTDESTINATION = 0x00000001;
        public const int DWM_TNP_RECTSOURCE = 0x00000002;
        public const int DWM_TNP_OPACITY = 0x00000004;
        public const int DWM_TNP_VISIBLE = 0x00000008;
        public const int DWM_TNP_SOURCECLIENTAREAONLY = 0x00000010;
        /// <summary>
        /// Win32 window style bits; TARGETWINDOW is their bitwise OR, 0x10800000.
        /// </summary>
        public const ulong WS_VISIBLE = 0x10000000L;
        public const ulong WS_BORDER = 0x00800000L;
        public const ulong TARGETWINDOW = WS_BORDER | WS_VISIBLE;
        /// <summary>
        /// Win32 WM_KEYDOWN message id and the virtual key code of F5.
        /// </summary>
        public const uint WM_KEYDOWN = 0x0100;
        public const int VK_F5 = 0x74;
        /// <summary>
        /// Logger named after the window; every page calculation and thumbnail failure below is
        /// written through it.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("ShareContentWindow");

        public static readonly string ParentWindTagCall = "call";
        public static readonly string ParentWindTagContent = "content";

        /// <summary>
        /// The InitializeComponent call comes first because every named control used below
        /// (WindowToolBar, the checkboxes, canvas, borderThumb) only exists after it runs.
        /// </summary>
        public ShareContentWindow(INotifyPropertyChanged viewModel, bool mIsContentOnly = false)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            // 标题栏按钮作用于本窗口，而不是通话的 view model
            WindowToolBar.DataContext = null;
            // Minimize and close are wired by hand because the toolbar's DataContext was just
            // cleared, so it has no bindings to the view model.
            WindowToolBar.MinBtn.Click += (s, e) => WindowState = WindowState.Minimized;
            WindowToolBar.CloseBtn.Click += BtnMainClose_Click;
            // getNemoService may return null, and the null-conditional call then gives null.
            // Whenever the deserialized result is not a DbAnnotateInfo, the 'as' cast yields null
            // and the default below applies.
            var dbAnnotateInfoStr = NemoServiceFactory.getNemoService()?.getDbAnnotateInfo();
            var annotateInfo = JsonUtil.toObject(dbAnnotateInfoStr, typeof(DbAnnotateInfo)) as DbAnnotateInfo;
            Log.Info("ShareContentWindow:annotateInfo" + dbAnnotateInfoStr);
            if (annotateInfo == null)
            {
                // Default when nothing usable was stored: others may annotate.
                annotateInfo = new DbAnnotateInfo
                {
                    ForbidOthersAnnotate = false
                };
            }
            // The stored flag is pushed into AnnotationService first and the checkbox then reads
            // it back, so the checkbox always mirrors the service state that Window_Closed writes
            // back to the database.
            AnnotationService.GetService().ForbidOthersAnnotateEnable = annotateInfo.ForbidOthersAnnotate;
            this.cbShareAudio.IsChecked = ConfigService.GetService().EnableContentAudio;
            this.cbForbidOtherAnnotate.IsChecked =
                AnnotationService.GetService().ForbidOthersAnnotateEnable;
            // The two LocalSetting flags are edited in place by cbHideMiniWindow_Click and
            // cbFluentMode_Click.
            this.cbHideMiniWindow.IsChecked = ConfigService.GetService().LocalSetting.hideMiniWindowInSharing;
            this.cbFluentMode.IsChecked = ConfigService.GetService().LocalSetting.EnableFluentMode;
            IsContentOnly = mIsContentOnly;
            // Window creation and destruction anywhere on the system refresh the app list and
            // repaginate; the hook is disposed in Window_Closed.
            systemHook.WindowCreated += WindowRefeashed;
            systemHook.WindowDistroyed += WindowClosed;
            DataContextChanged += ShareContentWindow_DataContextChanged;
            // Runs before the window has a native handle, so Handle becomes IntPtr.Zero here. It
            // also guarantees SelectedHandles is non-null before any later method iterates it.
            InitThumbnail();
        }

        public string ParentWin { get; set; }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove may only be called while the left button is down, otherwise WPF throws, so
            // the check guards each mouse-move call.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            //开启共享声音
            ConfigService.GetService().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }

        /// <summary>
        /// Raised by HandleListBoxItem_MouseDoubleClick with the original sender and arguments.
        /// </summary>
        public event RoutedEventHandler OnAppListItemMouseDoubleClick;

        private void HandleListBoxItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Chain the event
            var temp = OnAppListItemMouseDoubleClick;
            if (temp != null)
                temp(sender, e);
        }


        /// <summary>
        /// Subscribers are expected to rebuild the view model's AppList, which PageCount and
        /// CheckPreNextPage read right afterwards.
        /// </summary>
        public event Action UpdataApplistEvent;

        /// <summary>
        /// Has the Timer Elapsed signature, but every caller here passes null for both arguments.
        /// </summary>
        private void UpdataApplist(object sender, ElapsedEventArgs e)
        {
            var temp = UpdataApplistEvent;
            if (temp != null)
                temp();
        }

        /// <summary>
        /// Source of the WindowCreated and WindowDistroyed events subscribed in the constructor.
        /// </summary>
        private SystemProcessHook systemHook = new SystemProcessHook();

        private void Window_Closed(object sender, EventArgs e)
        {
            // Disposing first stops further create and destroy callbacks from touching a closed
            // window.
            systemHook.Dispose();
            // Persists the current forbid-annotation flag as JSON. The write is skipped when
            // getNemoService returns null.
            var annotateInfo = new DbAnnotateInfo();
            annotateInfo.ForbidOthersAnnotate = AnnotationService.GetService().ForbidOthersAnnotateEnable;
            var json = JsonUtil.toJson(annotateInfo);
            NemoServiceFactory.getNemoService()?.dbUpdateAnnotateInfo(json);
            // Runs after all checkbox handlers have changed ConfigService.LocalSetting during the
            // window's lifetime.
            StringDbManager.GetInstance().UpdateLocalSetting();
        }

        private void WindowRefeashed(object sender, WindowEventArg e)
        {
            Log.Info(string.Format("Handle:{0},WindowTitle:{1},ExeName:{2},Operating:Create", e.WindowHandle, e.WindowTitle, e.ExeName));

            string str = e.WindowTitle;

            // Windows whose title contains "word" in any letter case get the list update delayed
            // by 2 seconds. The timer stops itself on its first tick, so it fires only once.
            if (str.ToLower().Contains("word"))
            {
                DispatcherTimer timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromSeconds(2);
                timer.Start();
                timer.Tick += (s, args) =>
                {

                    timer.Stop();
                    UpdataApplist(null, null);
                };
            }
            else
            {
                UpdataApplist(null, null);
            }

            // Runs at once even on the delayed path, so it paginates the list as it stands before
            // the delayed update.
            CheckPreNextPage();
        }

        private void WindowClosed(object sender, WindowEventArg e)
        {
            // Closes reported for the TorreRaClient.exe process are ignored entirely, with no log,
            // refresh or repagination.
            if (e.ExeName.Contains("TorreRaClient.exe"))
            {
                return;
            }
            Log.Info(string.Format("window handle:{0}, WindowTitle:{1},ExeName:{2},Operating:Close", e.WindowHandle, e.WindowTitle, e.ExeName));

            UpdataApplist(null, null);

            // The list may have shrunk by a page. For example, 13 visible apps give 2 pages; after
            // one closes, 12 give 1 page, so page 2 is pulled back to 1.
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }

            CheckPreNextPage();
        }

        private void FilteSomeApp()
        {
            // Only works when ItemsSource is an ObservableCollection<AppInfoManagedWrapped>; for
            // any other type the 'as' cast yields null.
            if (ListofApp.ItemsSource != null)
            {
                ObservableCollection<AppInfoManagedWrapped> lstInitSource = ListofApp.ItemsSource as ObservableCollection<AppInfoManagedWrapped>;
                // Walks backwards so removing an item never shifts the indices still to be
                // visited.
                for (int i = lstInitSource.Count - 1; i >= 0; i--)
                {
                    AppInfoManagedWrapped model = lstInitSource[i];
                    StringBuilder strClassName = new StringBuilder(256);
                    Win32.GetClassName(model.HAppMainWnd, strClassName, strClassName.Capacity);


                    int windowtextlength = Win32.GetWindowTextLength(model.HAppMainWnd);
                    // The buffer is the title length plus one so GetWindowText has room for the
                    // terminating null.
                    StringBuilder Buff = new StringBuilder(windowtextlength + 1);
                    Win32.GetWindowText(model.HAppMainWnd, Buff, Buff.Capacity);

                    // Drops windows whose class name contains ApplicationFrameWindow or whose
                    // title contains "speedball" in any letter case.
                    if (strClassName.ToString().Contains("ApplicationFrameWindow") || Buff.ToString().ToLower().Contains("speedball"))
                    {
                        lstInitSource.Remove(lstInitSource[i]);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Static map shared by all instances; LoadWindows only ever clears it.
        /// </summary>
        public static Dictionary<IntPtr, string> AllHandles = new Dictionary<IntPtr, string>();

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Enables the controls only if the window is already visible, which is the condition
            // SwitchEnableState checks.
            SwitchEnableState(true);
            GiveWindowHandleToViewModel();
            Handle = new WindowInteropHelper(this).Handle;
        }

        private void ShareContentWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hands the HWND to the new view model, since the one that got it in Window_Loaded may
            // have been replaced.
            GiveWindowHandleToViewModel();
        }

        public event Action<IntPtr> OnWindowHandleAvailable;

        private void GiveWindowHandleToViewModel()
        {
            // Register window state to ViewModel too
            var hwnd = GetWindowHandle();
            // Before the window has a native source the handle is zero and no one is notified.
            if (hwnd == IntPtr.Zero) { return; }
            var temp = OnWindowHandleAvailable;
            if (temp != null)
                temp(hwnd);
        }

        private IntPtr GetWindowHandle()
        {
            // Window.GetWindow on a window returns that window itself; the null check covers the
            // case where no window is found.
            var window = GetWindow(this);
            if (window == null) { return IntPtr.Zero; }
            return new WindowInteropHelper(window).Handle;
        }

        //仅用于直接控制控制"本窗口"的 "可用状态"
        public void SwitchEnableState(bool isEnable)
        {
            // Does nothing while the window is not visible. Both grids are hidden first, and then
            // exactly one is shown: gridList when enabling, gridTip when disabling.
            if (this.Visibility == Visibility.Visible)
            {
                this.gridList.Visibility = Visibility.Hidden;
                this.gridTip.Visibility = Visibility.Hidden;
                if (isEnable)
                {
                    cbShareAudio.IsEnabled = true;
                    btnShareStart.IsEnabled = true;
                    cbForbidOtherAnnotate.IsEnabled = true;

                    // Looks up the element named "border" in the button's template. The Background
                    // is only recolored if the template contains it.
                    var btnShareStartBorder = (Border)btnShareStart.Template.FindName("border", btnShareStart);
                    if (btnShareStartBorder != null)
                    {
                        btnShareStartBorder.Background = (SolidColorBrush)FindResource("loginButtonBG");
                    }
                    // The voice tip is dimmed less when enabled (0.5) than when disabled (0.3).
                    tbUseVoiceTip.Opacity = 0.5;
                    this.gridList.Visibility = Visibility.Visible;
                }
                else
                {
                    cbShareAudio.IsEnabled = false;
                    btnShareStart.IsEnabled = false;
                    cbForbidOtherAnnotate.IsEnabled = false;

                    var btnShareStartBorder = (Border)btnShareStart.Template.FindName("border", btnShareStart);
                    if (btnShareStartBorder != null)
                    {
                        btnShareStartBorder.Background = (SolidColorBrush)FindResource("disableButtonBG");
                    }
                    tbUseVoiceTip.Opacity = 0.3;
                    this.gridTip.Visibility = Visibility.Visible;
                }


            }
        }

        private void canvas_Loaded(object sender, RoutedEventArgs e)
        {
            // By the time the canvas has loaded, the window has a native handle, so Handle now
            // holds the real HWND that DWM thumbnails are drawn into.
            Handle = new WindowInteropHelper(this).Handle;
            gridList.Visibility = Visibility.Hidden;
            //对页面规则的处理
            InitPageItems();
            //更新所有的预览窗口
            HandleRefreshAll();
            SetSelectRect();

        }

        public void RefreashAppPermit()
        {
            // Before the canvas has loaded, the layout sizes used by CreatePreset are not
            // available, so the refresh is skipped.
            if (!this.canvas.IsLoaded) { return; }
            //重新加载/更新全局，随即更新页面
            InitThumbnail();
            InitPageItems();
            HandleRefreshAll();
            SetSelectRect();
        }

        #region 初始化缩略图，并处理缩略图相关方法。
        /// <summary>
        /// The slots of the current page, at most 12. Each item's Id is its slot index and selects
        /// both its preset cell and its entry in lstParentRectangle. The collection is static and
        /// shared.
        /// </summary>
        public static ObservableCollection<ListItemTemplate> SelectedHandles { get; set; }

        /// <summary>
        /// Outer selectable rectangles and inner hover rectangles, one each per slot and in slot
        /// order. The mouse handlers find a slot's outer rectangle by comparing its Tag with a slot
        /// Id.
        /// </summary>
        private List<Rectangle> lstParentRectangle = new List<Rectangle>();
        private List<Rectangle> lstHoverRectangle = new List<Rectangle>();

        /// <summary>
        /// Clears AllHandles, trims SelectedHandles to twelve entries, and keeps the list grid
        /// hidden until SwitchEnableState shows it.
        /// </summary>
        private void InitThumbnail()
        {
            Handle = new WindowInteropHelper(this).Handle;
            LoadWindows();
            ReloadBoxes();
            gridList.Visibility = Visibility.Hidden;
        }

        private List<Win32.RectThumbnail> CreatePreset(int i)
        {
            // Grid origin inside the canvas: 28 from the left and 32 from the top.
            int nLeftMargin = 28; //起始X
            int nTopMargin = 32; //起始Y
            int width = (int)this.borderThumb.ActualWidth - 28;
            int height = (int)this.borderThumb.ActualHeight + 32;

            List<Win32.RectThumbnail> rects = new List<Win32.RectThumbnail>();
            // spawn out rects
            Win32.RectThumbnail fullRect = new Win32.RectThumbnail(nLeftMargin, nTopMargin, width, height);

            // The full area is split into 4 horizontally and then into 3 vertically by RectUtils,
            // and the pieces are sorted. HandleRefreshAll indexes the result with slot Ids 0 to
            // 11, so it must hold at least twelve cells.
            rects = RectUtils.SortRects(RectUtils.SplitVertically(RectUtils.SplitHorizontaly(fullRect.AsList(), 4), 3));


            return rects;
        }
        public static void LoadWindows()
        {
            // Only resets the static AllHandles map.
            AllHandles.Clear();
        }

        private void ReloadBoxes()
        {
            // Twelve is the page size used throughout: PageCount divides by 12 and
            // CheckPreNextPage adds at most 12 items.
            int nLimit = 12;
            if (SelectedHandles == null)
            {
                SelectedHandles = new System.Collections.ObjectModel.ObservableCollection<ListItemTemplate>();
            }
            // Removes items from the end until only twelve remain, unregistering each non-zero DWM
            // thumbnail first. For example, 14 items lose indices 13 and 12.
            while (nLimit < SelectedHandles.Count)
            {
                int index = SelectedHandles.Count - 1;
                var ahandle = SelectedHandles?[index].ThumbnailHandle;
                var oriHandle = SelectedHandles?[index].ThumbnailHandle;
                if (oriHandle != null && oriHandle != IntPtr.Zero)
                {
                    Win32.DwmUnregisterThumbnail((IntPtr)ahandle);
                }
                SelectedHandles.RemoveAt(index);
            }
        }
        #endregion

        #region 处理页码统计;统计当前页,/总页数
        //获取当前页总数
        public int PageCount
        {
            // Counts the apps whose IsVisible is not "hide", divides by 12 and rounds up. For
            // example, 25 visible apps give 25/12.0 ≈ 2.08, so 3 pages; 12 give 1; 0 give 0.
            get
            {
                ObservableCollection<AppInfoManagedWrapped> appList;
                if (IsContentOnly)
                {
                    ContentOnlyViewModel dc = (ContentOnlyViewModel)this.DataContext;
                    appList = dc.CallToolBarModel.AppList;
                }
                else
                {
                    CallSessionViewModel dc = (CallSessionViewModel)this.DataContext;
                    appList = dc.CallToolBarModel.AppList;
                }
                double totle = appList.Where(r => r.IsVisible != "hide").ToList().Count / 12.0;
                return (int)Math.Ceiling(totle);
            }
        }

        //获取当前页数
        int currentPage = 1;
        /// <summary>
        /// Values above PageCount are accepted here, so callers clamp them. Non-positive values
        /// become 1, or 0 when there are no pages.
        /// </summary>
        public int CurrentPage
        {
            get
            {
                // Repairs a stored non-positive page on every read, so a valid page count always
                // reads as at least page 1.
                if (currentPage <= 0)
                {
                    currentPage = PageCount > 0 ? 1 : 0;
                }
                return currentPage;
            }
            set
            {
                // For example, PreviousClick on page 1 assigns 0, which is stored as 1 while any
                // page exists.
                if (value <= 0)
                {
                    this.currentPage = PageCount == 0 ? 0 : 1;
                }
                else
                {
                    currentPage = value;
                }
            }
        }
        //总页码1以及后续改变总页码的时候
        public void InitPageItems()
        {
            // Updates the page buttons, unregisters every current thumbnail so none stays painted,
            // then lets CheckPreNextPage rebuild the slots and redraw.
            CheckBtnEnable();
            foreach (ListItemTemplate model in SelectedHandles)
            {
                Win32.DwmUnregisterThumbnail(model.ThumbnailHandle);
            }
            CheckPreNextPage(); //此处会发生刷新
        }

        //用来设置选中后矩形框的颜色
        private void SetSelectRect()
        {
            // Outlines the first canvas rectangle whose AppInfo matches the view model's selection
            // by AppName, main window handle and process id. Only the outer slot rectangles carry
            // an AppInfo as DataContext. Other strokes are not reset here, because
            // HandleRefreshAll has just recreated them white.
            if (IsContentOnly)
            {
                var dc = (ContentOnlyViewModel)this.DataContext;
                if (dc.ShareAppSelectedItem != null)
                {
                    foreach (var item in canvas.Children)
                    {
                        if (item is Rectangle)
                        {
                            Rectangle rectangle = item as Rectangle;
                            AppInfoManagedWrapped rectAppInfo = rectangle.DataContext as AppInfoManagedWrapped;
                            if (rectAppInfo != null)
                            {
                                if (rectAppInfo.AppName == dc.ShareAppSelectedItem.AppName
                                    && rectAppInfo.HAppMainWnd == dc.ShareAppSelectedItem.HAppMainWnd
                                    && rectAppInfo.ProcessId == dc.ShareAppSelectedItem.ProcessId)
                                {
                                    rectangle.Stroke = (SolidColorBrush)FindResource("ThumbSelect");
                                    break;
                                }
                            }


                        }
                    }
                }
            }
            else
            {
                var dc = (CallSessionViewModel)this.DataContext;
                if (dc.ShareAppSelectedItem != null)
                {
                    foreach (var item in canvas.Children)
                    {
                        if (item is Rectangle)
                        {
                            Rectangle rectangle = item as Rectangle;
                            AppInfoManagedWrapped rectAppInfo = rectangle.DataContext as AppInfoManagedWrapped;
                            if (rectAppInfo != null)
                            {
                                if (rectAppInfo.AppName == dc.ShareAppSelectedItem.AppName
                                      && rectAppInfo.HAppMainWnd == dc.ShareAppSelectedItem.HAppMainWnd
                                      && rectAppInfo.ProcessId == dc.ShareAppSelectedItem.ProcessId)
                                {
                                    rectangle.Stroke = (SolidColorBrush)FindResource("ThumbSelect");
                                    break;
                                }
                            }


                        }
                    }
                }
            }

        }

        /// <summary>
        ///获取当前系统的缩放比例
        /// </summary>
        /// <returns></returns>
        public double GetSystemScale()
        {
            // Reads the horizontal DPI of the screen device context. For example, 144 DPI gives
            // 1.5. HandleRefreshAll uses this to turn WPF canvas units into the physical pixels
            // DWM expects.
            double scale = 1;
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = g.DpiX / 96d;
            }
            return scale;
        }

        /// <summary>
        /// 对所有窗口重绘
        /// </summary>
        private void HandleRefreshAll()
        {
            {
                // Handle is refreshed here because DwmRegisterThumbnail below draws into it.
                Handle = new WindowInteropHelper(this).Handle;
                List<Win32.RectThumbnail> preset = CreatePreset(12);
                double scale = GetSystemScale();
                // Clears the canvas and both rectangle lists so that slot Ids once more equal the
                // list indices used by lstParentRectangle[win.Id].
                canvas.Children.Clear();
                lstParentRectangle.Clear();
                lstHoverRectangle.Clear();
                lstParentRectangle = new List<Rectangle>();
                Log.Info(string.Format("HandleRefreshAll SelectedHandles count:{0}", SelectedHandles.Count));
                foreach (ListItemTemplate win in SelectedHandles)
                {
                    // Outer slot rectangle: 200x135 with a white 3-pixel stroke. Its Tag is the
                    // slot Id and its DataContext is the app, which the selection and hover
                    // lookups rely on.
                    Rectangle rect = new Rectangle();
                    rect.Width = 200;
                    rect.Height = 135;
                    rect.Stroke = Brushes.White;
                    rect.StrokeThickness = 3;
                    rect.Tag = win.Id;
                    rect.IsHitTestVisible = true;
                    rect.Fill = Brushes.White;
                    rect.DataContext = win.selectedAppinfo;
                    rect.MouseDown += SelectToShareWindow;
                    rect.AddHandler(Rectangle.MouseEnterEvent, new System.Windows.Input.MouseEventHandler(handleMouseEnter), true);
                    rect.AddHandler(Rectangle.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler(handleMouseLeave), true);

                    canvas.Children.Add(rect);
                    Canvas.SetTop(rect, preset[win.Id].Top);
                    Canvas.SetLeft(rect, preset[win.Id].Left);
                    lstParentRectangle.Add(rect);
                    // Inner hover rectangle, inset 8 on each side, named "HoverRect" plus the slot
                    // Id; for example, "HoverRect4" belongs to slot 4. Its DataContext is null, so
                    // clicks on it find the app through the outer rectangle.
                    Rectangle hoverRect = new Rectangle();
                    hoverRect.Width = 184;
                    hoverRect.Height = 119;
                    hoverRect.IsHitTestVisible = true;
                    hoverRect.Fill = Brushes.White;
                    hoverRect.Name = "HoverRect" + win.Id.ToString();
                    hoverRect.MouseDown += SelectToShareWindow;
                    hoverRect.DataContext = null;
                    hoverRect.AddHandler(Rectangle.MouseEnterEvent, new System.Windows.Input.MouseEventHandler(handleMouseEnterWhite), true);
                    hoverRect.AddHandler(Rectangle.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler(handleMouseLeaveWhite), true);
                    canvas.Children.Add(hoverRect);
                    Canvas.SetTop(hoverRect, preset[win.Id].Top + 8);
                    Canvas.SetLeft(hoverRect, preset[win.Id].Left + 8);
                    lstHoverRectangle.Add(hoverRect);
                    TextBlock txt = new TextBlock();
                    txt.Text = win.WindowName;
                    txt.TextWrapping = TextWrapping.Wrap;
                    txt.FontSize = 12;
                    txt.Opacity = 0.8;
                    txt.Foreground = (SolidColorBrush)FindResource("AppnameBrush");
                    txt.HorizontalAlignment = HorizontalAlignment.Center;
                    txt.VerticalAlignment = VerticalAlignment.Center;
                    txt.TextTrimming = TextTrimming.CharacterEllipsis;
                    txt.TextAlignment = TextAlignment.Center;
                    txt.MaxHeight = 18;
                    txt.Width = 160;
                    double top = Canvas.GetTop(rect);
                    double left = Canvas.GetLeft(rect);
                    double txtWidth = txt.Width;
                    // Centers the 160-wide caption under the 200-wide rectangle (left + 100 − 80 =
                    // left + 20) and places it 14 below the rectangle's bottom edge.
                    double left1 = left + (rect.Width / 2 - txtWidth / 2);
                    canvas.Children.Add(txt);
                    Canvas.SetLeft(txt, left1);
                    Canvas.SetTop(txt, top + rect.Height + 14);
                    // Any thumbnail left from an earlier drawing is released before a new one is
                    // registered for the slot.
                    if (win.ThumbnailHandle != IntPtr.Zero)
                    {
                        Win32.DwmUnregisterThumbnail(win.ThumbnailHandle);
                    }
                    // A window without a handle cannot be previewed live, so its stored Thumbnail
                    // image is drawn instead.
                    if (win.Handle == IntPtr.Zero)
                    {
                        SetThumbnailZeroHandle(rect, win, preset);
                    }
                    else
                    {
                        IntPtr ThumbnailHandle;

                        // Returns an HRESULT where 0 means success. The thumbnail handle is kept
                        // even on failure, and the slot then shows only its white rectangle and
                        // caption.
                        int value = Win32.DwmRegisterThumbnail(
                            ShareContentWindow.Handle,
                            win.Handle,
                            out ThumbnailHandle);
                        win.ThumbnailHandle = ThumbnailHandle;

                        if (value == 0)
                        {

                            Win32.PSIZE size;

                            int value1 = Win32.DwmQueryThumbnailSourceSize(win.ThumbnailHandle, out size);

                            if (value1 == 0)
                            {
                                Win32.RectThumbnail targetRect = new Win32.RectThumbnail();

                                // A zero width or height skips the slot. Otherwise the integer
                                // divisions by size.x and size.y below would throw
                                // DivideByZeroException.
                                if (size.x == 0 || size.y == 0)
                                {
                                    Log.Error("After DwmQueryThumbnailSourceSize the value size.x or size.y is zero");
                                    continue;
                                }

                                /*基于每个不同矩形的起始位置计算总的位移   cavans的top不受窗口缩放*/
                                targetRect.Top = (int)(((preset[win.Id].Top + 32) * scale)) + 15;
                                targetRect.Left = (int)((Canvas.GetLeft(lstParentRectangle[win.Id])) * scale) + 15;
                                targetRect.Bottom = (int)(((Canvas.GetTop(lstParentRectangle[win.Id]) + (rect.Height) + 32) * scale)) - 15;
                                targetRect.Right = (int)(((Canvas.GetLeft(lstParentRectangle[win.Id])) + (rect.Width)) * scale) - 15;
                                //根据当前的图片比例动态调整四个点 
                                int width = targetRect.Right - targetRect.Left;
                                int Height = targetRect.Bottom - targetRect.Top;

                                // The two aspect ratios decide which axis is letterboxed so the
                                // preview keeps its shape.
                                double aspectRatioSource = size.x / (double)size.y;
                                double aspectRatioTarget = width / (double)Height;

                                //实际的图片比较宽
                                if (aspectRatioSource > aspectRatioTarget)
                                {
                                    //按目标比例绘制的高度
                                    int newheight = width * size.y / size.x;
                                    int nMargin = (Height - newheight) / 2;
                                    targetRect.Top = targetRect.Top + nMargin;
                                    targetRect.Bottom = targetRect.Bottom - nMargin;
                                }
                                else//实际图片比较高
                                {
                                    //按目标比例绘制的宽度
                                    int newwidth = size.x * Height / size.y;
                                    int nRemain = (width - newwidth) / 2;
                                    targetRect.Left = targetRect.Left + nRemain;
                                    targetRect.Right = targetRect.Right - nRemain;
                                }

                                // set the info for the thumbnails
                                Win32.DWM_THUMBNAIL_PROPERTIES dskThumbProps = new Win32.DWM_THUMBNAIL_PROPERTIES
                                {
                                    dwFlags = DWM_TNP_RECTDESTINATION | DWM_TNP_SOURCECLIENTAREAONLY | DWM_TNP_VISIBLE | DWM_TNP_OPACITY,
                                    fSourceClientAreaOnly = false,
                                    fVisible = true,
                                    opacity = (byte)(255),
                                    rcDestination = targetRect
                                };

                                Win32.DwmUpdateThumbnailProperties(win.ThumbnailHandle, ref dskThumbProps);
                            }
                            else
                            {
                                Log.Error(string.Format("DwmQueryThumbnailSourceSize return error code:{0}", value1));
                                // Falls back to the static image with no stroke and Stretch.None.
                                SetThumbnailZeroHandle(rect, win, preset, true);
                            }
                        }
                    }


                }

               
            }
        }

        private void SetThumbnailZeroHandle(Rectangle rect, ListItemTemplate win, List<Win32.RectThumbnail> preset, bool zeroThickness = false)
        {
            // Draws a 180x105 image tile inset 10 into the cell. The top inset is multiplied by
            // the system scale while the left inset is not.
            Rectangle rect1 = new Rectangle();
            rect1.Width = 180;
            rect1.Height = 105; ;
            rect1.Stroke = Brushes.White;
            rect1.IsHitTestVisible = true;
            rect1.StrokeThickness = zeroThickness ? 0 : 3;
            rect1.Fill = new ImageBrush()
            {
                ImageSource = win.Thumbnail,
                Stretch = zeroThickness ? Stretch.None : Stretch.Uniform
            };
            rect.DataContext = win.selectedAppinfo;
            rect1.MouseDown += SelectToShareWindow;
            rect1.AddHandler(Rectangle.MouseEnterEvent, new System.Windows.Input.MouseEventHandler(handleMouseEnter), true);
            rect1.AddHandler(Rectangle.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler(handleMouseLeave), true);
            // The tag "<Id>ThumbnailTag", for example "3ThumbnailTag", lets the mouse and
            // selection handlers find the slot's outer rectangle, since this tile has no
            // DataContext.
            rect1.Tag = win.Id.ToString() + "ThumbnailTag";
            Canvas.SetTop(rect1, preset[win.Id].Top + (10 * GetSystemScale()));
            Canvas.SetLeft(rect1, preset[win.Id].Left + 10);
            canvas.Children.Add(rect1);
        }

        private void handleMouseLeaveWhite(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            if (!string.IsNullOrEmpty(rect.Name))
            {
                // Strips the "HoverRect" prefix to get the slot Id and matches it against the
                // outer rectangles' Tag text. The Tag holds the integer Id, so ToString gives for
                // example "4".
                string tagString = rect.Name.Replace("HoverRect", "");
                Rectangle findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == tagString);
                if (findRect != null)
                {
                    findRect.Fill = new SolidColorBrush(Colors.White);
                }
            }
        }

        private void handleMouseEnterWhite(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Rectangle rect = sender as Rectangle;
            if (!string.IsNullOrEmpty(rect.Name))
            {
                // Same lookup as handleMouseLeaveWhite, but it applies the ThumbMouseon highlight.
                string nameNumber = rect.Name.Replace("HoverRect", "");
                Rectangle findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == nameNumber);
                if (findRect != null)
                {
                    findRect.Fill = (SolidColorBrush)FindResource("ThumbMouseon");
                }
            }
        }

        private void ThumbnailZero(Rectangle rect, ListItemTemplate win, List<Win32.RectThumbnail> preset, bool zeroThickness = false)
        {
            // Builds the same 180x105 image tile as SetThumbnailZeroHandle, with unscaled insets.
            Rectangle rect1 = new Rectangle();
            rect1.Width = 180;
            rect1.Height = 105; ;
            rect1.Stroke = Brushes.White;
            rect1.IsHitTestVisible = true;
            rect1.StrokeThickness = zeroThickness ? 0 : 3;
            rect1.Fill = new ImageBrush()
            {
                ImageSource = win.Thumbnail,
                Stretch = zeroThickness ? Stretch.None : Stretch.Uniform
            };
            rect.DataContext = win.selectedAppinfo;
            rect1.MouseDown += SelectToShareWindow;
            rect1.AddHandler(Rectangle.MouseEnterEvent, new System.Windows.Input.MouseEventHandler(handleMouseEnter), true);
            rect1.AddHandler(Rectangle.MouseLeaveEvent, new System.Windows.Input.MouseEventHandler(handleMouseLeave), true);
            // This tag does not contain "ThumbnailTag", so the mouse handlers treat the tile as an
            // ordinary rectangle and recolor its own Fill.
            rect1.Tag = win.Id.ToString() + "Notchange";
            canvas.Children.Add(rect1);
            Canvas.SetTop(rect1, preset[win.Id].Top + 10);
            Canvas.SetLeft(rect1, preset[win.Id].Left + 10);
        }

        private void handleMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var rect = (Rectangle)sender;
            // Three cases are handled. An image tile tagged "<Id>ThumbnailTag" resets its outer
            // rectangle. A named hover rectangle resets its outer rectangle. Anything else resets
            // its own fill to white.
            string tag = rect.Tag.ToString();
            if (tag.Contains("ThumbnailTag"))
            {
                int index = tag.LastIndexOf("ThumbnailTag");
                // Requires at least one character before the suffix. For example, "7ThumbnailTag"
                // gives index 1 and slot "7".
                if (index > 0)
                {
                    string winID = tag.Substring(0, index);
                    var findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == winID);
                    if (findRect != null)
                    {
                        findRect.Fill = new SolidColorBrush(Colors.White);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(rect.Name))
                {
                    string nameNumber = rect.Name.Replace("HoverRect", "");
                    var findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == nameNumber);
                    if (findRect != null)
                    {
                        findRect.Fill = new SolidColorBrush(Colors.White);
                    }
                }
                else
                {
                    rect.Fill = new SolidColorBrush(Colors.White);
                }
            }
        }

        private void handleMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var rect = (Rectangle)sender;
            // Mirrors handleMouseLeave but applies the ThumbMouseon brush.
            string tag = rect.Tag.ToString();
            if (tag.Contains("ThumbnailTag"))
            {
                int index = tag.LastIndexOf("ThumbnailTag");
                if (index > 0)
                {
                    string winID = tag.Substring(0, index);
                    var findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == winID);
                    if (findRect != null)
                    {
                        findRect.Fill = (SolidColorBrush)FindResource("ThumbMouseon");
                    }
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(rect.Name))
                {
                    string nameNumber = rect.Name.Replace("HoverRect", "");
                    var findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == nameNumber);
                    if (findRect != null)
                    {
                        findRect.Fill = (SolidColorBrush)FindResource("ThumbMouseon");
                    }
                }
                else
                {
                    rect.Fill = (SolidColorBrush)FindResource("ThumbMouseon");
                }
            }
        }

        private void SelectToShareWindow(object sender, MouseButtonEventArgs e)
        {
            // Starts from an empty AppInfoManagedWrapped, which becomes the selection if no slot
            // rectangle is matched below.
            AppInfoManagedWrapped appinfo = new AppInfoManagedWrapped();
            // Resets every rectangle's stroke to white so that only the clicked slot ends up
            // outlined.
            foreach (var item in canvas.Children)
            {
                if (item is Rectangle)
                {
                    Rectangle rectangle = item as Rectangle;
                    rectangle.Stroke = new SolidColorBrush(Colors.White);
                }
            }

            Rectangle rect = sender as Rectangle;
            string tag;
            if (rect.Tag != null)
            {
                tag = rect.Tag.ToString();
            }
            else
            {
                tag = string.Empty;
            }
            // An image tile is resolved through its tag to the outer rectangle, which holds the
            // app and gets the highlight.
            if (tag.Contains("ThumbnailTag"))
            {
                int index = tag.LastIndexOf("ThumbnailTag");
                if (index > 0)
                {
                    string winID = tag.Substring(0, index);
                    var findRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == winID);
                    if (findRect != null)
                    {
                        if (findRect.DataContext != null)
                        {
                            appinfo = (AppInfoManagedWrapped)findRect.DataContext;
                        }
                        findRect.Stroke = new SolidColorBrush(Colors.White);
                        findRect.Stroke = (SolidColorBrush)FindResource("ThumbSelect");
                    }
                }
            }
            else
            {
                // A click on an outer rectangle reads its own app. A click on a hover rectangle,
                // whose DataContext is null, is resolved through its "HoverRect<Id>" name.
                if (rect.DataContext != null)
                {
                    appinfo = (AppInfoManagedWrapped)rect.DataContext;
                    rect.Stroke = new SolidColorBrush(Colors.White);
                    rect.Stroke = (SolidColorBrush)FindResource("ThumbSelect");
                }
                else
                {
                    Rectangle matchedRect = lstParentRectangle.FirstOrDefault(r => r.Tag.ToString() == rect.Name.Replace("HoverRect", ""));
                    if (matchedRect != null)
                    {
                        appinfo = (AppInfoManagedWrapped)matchedRect.DataContext;
                        matchedRect.Stroke = (SolidColorBrush)FindResource("ThumbSelect");
                    }
                }
            }
            // A single click only records the selection. A second click (ClickCount 2) also asks
            // the view model to share that app. Marking the event handled stops it from routing
            // further.
            if (IsContentOnly)
            {
                var dc = (ContentOnlyViewModel)this.DataContext;
                dc.ShareAppSelectedItem = appinfo;
                if (e.ClickCount == 2)
                {
                    dc.Action_SelectAppToShare(appinfo);
                }
                e.Handled = true;
            }
            else
            {
                var dc = (CallSessionViewModel)this.DataContext;
                dc.ShareAppSelectedItem = appinfo;
                if (e.ClickCount == 2)
                {
                    dc.Action_SelectAppToShare(appinfo);
                }
                e.Handled = true;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Releases every registered thumbnail so DWM stops drawing into the window being
            // closed. SelectedHandles itself is static and keeps its items.
            foreach (ListItemTemplate model in SelectedHandles)
            {
                Win32.DwmUnregisterThumbnail(model.ThumbnailHandle);
            }
        }

        #endregion

        #region 处理上下页按钮

        /// <summary>
        /// 检查上一页与下一页是否需要显示
        /// </summary>
        private void CheckBtnEnable()
        {
            Log.Info(string.Format("CheckBtnEnable: The current page is {0},and Pagecount is {1}.", CurrentPage, PageCount));
            //先检查按键是否需要反灰
            bool enablePre = true;
            bool enableNext = true;
            // Clamps the page first, then picks the buttons. For example, with 3 pages, page 1
            // shows only Next, page 2 shows both and the spacer label, and page 3 shows only
            // Previous.
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }
            if (CurrentPage == PageCount)
            {
                //当前页为总页数
                enableNext = false;
                if (CurrentPage == 1)
                {
                    enablePre = false;
                }
                else
                {
                    enablePre = true;
                }
            }
            else if (CurrentPage < PageCount)
            {
                if (CurrentPage == 1)
                {
                    //当前页为第一页
                    enablePre = false;
                    enableNext = true;
                }
                else
                {
                    //其他页
                    enablePre = true;
                    enableNext = true;
                }
            }

            //处理单页，双页，多页


            //全部不可见
            if ((enablePre == false && enableNext == false))
            {
                // With one page, both buttons are hidden; nulllabel is left as it was.
                BtnPrevious.Visibility = Visibility.Hidden;
                BtnNext.Visibility = Visibility.Hidden;
            }
            else if (enablePre && enableNext)
            {
                BtnPrevious.Visibility = Visibility.Visible;
                BtnNext.Visibility = Visibility.Visible;
                nulllabel.Visibility = Visibility.Visible;
            }
            else if (enablePre && !enableNext)
            {
                BtnPrevious.Visibility = Visibility.Visible;
                BtnNext.Visibility = Visibility.Hidden;
                nulllabel.Visibility = Visibility.Hidden;
            }
            else if (enableNext && !enablePre)
            {
                BtnPrevious.Visibility = Visibility.Hidden;
                BtnNext.Visibility = Visibility.Visible;
                nulllabel.Visibility = Visibility.Hidden;
            }
        }

        //上下页
        private void CheckPreNextPage()
        {
            Log.Info(string.Format("CheckPreNextPage CurrentPage: {0},PageCount: {1}", CurrentPage, PageCount));
            // With no pages, SelectedHandles and the canvas are left untouched.
            if (CurrentPage <= 0)
            {
                return;
            }
            CheckBtnEnable();
            foreach (ListItemTemplate model in SelectedHandles)
            {
                Win32.DwmUnregisterThumbnail(model.ThumbnailHandle);
            }
            SelectedHandles.Clear();
            int startIndex = 1;
            // First one-based position among the visible apps on this page. For example, page 2
            // starts at (2−1)*12+1 = 13.
            startIndex = ((CurrentPage - 1) * 12) + 1;  // the start index of current page
            int countNumber = 0;
            int countIndex = 0;
            ObservableCollection<AppInfoManagedWrapped> appList;
            if (IsContentOnly)
            {
                ContentOnlyViewModel dc = (ContentOnlyViewModel)this.DataContext;
                appList = dc.CallToolBarModel.AppList;
            }
            else
            {
                CallSessionViewModel dc = (CallSessionViewModel)this.DataContext;
                appList = dc.CallToolBarModel.AppList;
            }
            // countNumber counts only visible apps, because hidden ones are counted and then taken
            // back. The apps from startIndex onward fill slots 0 to 11 through countIndex, which
            // is passed to ListItemTemplate, and the loop stops at twelve. For example, page 2 of
            // 30 visible apps takes the 13th to the 24th.
            foreach (AppInfoManagedWrapped model in appList)
            {
                countNumber++;
                if (model.IsVisible.Equals("hide"))
                {
                    countNumber--;
                    continue;
                }
                if (countNumber >= startIndex)
                {
                    if (SelectedHandles.Count < 12)
                    {
                        SelectedHandles.Add(new ListItemTemplate(countIndex, model.HAppMainWnd, model.AppName, model.Thumbnail, model));
                        countIndex++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            Log.Info(string.Format("CheckPreNextPage after calc, countnumber is {0},Applist count is{1}", countNumber, appList?.Count));
            // Draws the new slots and then reapplies the selection outline, which depends on the
            // freshly created rectangles.
            HandleRefreshAll();
            SetSelectRect();
        }
        /// <summary>
        /// 上一页按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreviousClick(object sender, RoutedEventArgs e)
        {
            // The CurrentPage setter already turns 0 into 1 while pages exist, so the page does
            // not go below 1 from here.
            CurrentPage--;
            if (CurrentPage < 0)
            {
                CurrentPage = 1;
            }
            CheckPreNextPage();
        }

        /// <summary>
        /// 下一页按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NextClick(object sender, RoutedEventArgs e)
        {
            CurrentPage++;
            // On the last page, the increment is pulled back to PageCount, so the same page is
            // redrawn.
            if (CurrentPage > PageCount)
            {
                CurrentPage = PageCount;
            }
            CheckPreNextPage();
        }
        #endregion

        #region 设置批注

        private void cbForbidOtherAnnotate_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as false. The value is written to the database in
            // Window_Closed.
            AnnotationService.GetService().ForbidOthersAnnotateEnable =
                this.cbForbidOtherAnnotate.IsChecked.GetValueOrDefault();
        }

        #region 共享窗口隐藏选项

        private void cbHideMiniWindow_Click(object sender, RoutedEventArgs e)
        {
            // Edits ConfigService.LocalSetting in place; a null checkbox or null IsChecked gives
            // false.
            ConfigService.GetService().LocalSetting.hideMiniWindowInSharing = cbHideMiniWindow?.IsChecked ?? false;
        }

        #endregion

        #region 趁窗口隐藏选项

        private void cbFluentMode_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as cbHideMiniWindow_Click, for the fluent mode flag.
            ConfigService.GetService().LocalSetting.EnableFluentMode = cbFluentMode?.IsChecked ?? false;
        }
        #endregion
        #endregion

        #region Windws窗口句柄设置
        /// <summary>
        /// Win32 index for reading or setting a window's style with GetWindowLong or SetWindowLong.
        /// </summary>
        public static readonly int GWL_STYLE = (-16);
        #endregion
    }
}
