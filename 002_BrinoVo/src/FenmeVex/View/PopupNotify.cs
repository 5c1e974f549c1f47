/*
 * Shows a transient notification as a WPF Popup attached to a parent element, in three layouts: a
 * plain message with an optional icon, a compact conference banner, and a text-plus-button bar.
 * One of the SetParameter-style methods must run first. It builds Child, chooses the placement and
 * the placement callback, and hooks the parent window's Closed, LocationChanged and SizeChanged
 * events. Open then starts the countdown timer and shows the popup, and Close hides it. A
 * System.Timers.Timer ticks every 100 ms and marshals to the dispatcher, which counts mTimeout
 * down, fades opacity in the last second and then closes and invokes the timeout callback.
 * Separately, whenever the parent window is activated or deactivated or the content is clicked,
 * the popup's native window is reordered through SetWindowPos.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Interop;
using UICommons.Base;
using System.Timers;
using log4net;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using GalaSoft.MvvmLight.Command;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
namespace FenmeVex.View
{
    public class PopupNotify : Popup
    {
        /// <summary>
        /// Backs IsTopmost. It defaults to false, and any change goes through OnIsTopmostChanged,
        /// which pushes the new value to the native window at once instead of waiting for the next
        /// open.
        /// </summary>
        public static readonly DependencyProperty IsTopmostProperty =
            DependencyProperty.Register("IsTopmost", typeof(bool), typeof(PopupNotify),
            new FrameworkPropertyMetadata(false, OnIsTopmostChanged));


        /// <summary>
        /// Holds the last value passed to SetTopmostState that actually reached SetWindowPos. It
        /// stays null while the popup has no native window.
        /// </summary>
        private bool? _appliedTopMost;
        /// <summary>
        /// Makes the one-time hook-up in OnPopupLoaded run only on the first Opened event. Nothing
        /// in the class resets it.
        /// </summary>
        private bool _alreadyLoaded;
        /// <summary>
        /// Standard insert-after handles for SetWindowPos: -1 and -2 set or clear the topmost band,
        /// and 0 and 1 move the window to the top or bottom of the z-order.
        /// </summary>
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        static readonly IntPtr HWND_TOP = new IntPtr(0);
        static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        private Window _parentWindow;
        /// <summary>
        /// Milliseconds of fade appended to a caller's timeout. During the last WIN_FADEOUT_TIME of
        /// the countdown, TimeoutHandle lowers opacity on each tick.
        /// </summary>
        const int WIN_FADEOUT_TIME = 1000;
        /// <summary>
        /// Tick length of mMsgShowTimer in milliseconds. TimeoutHandle subtracts exactly this much
        /// per tick, so mTimeout is consumed in 100 ms steps.
        /// </summary>
        const int MSG_TIMER_INTERVAL = 100;

        /// <summary>
        /// Layout parts of the text-and-button bar. They are rebuilt on every call of
        /// SetParameterRequestSpeak or of the SetParameter overload that takes a button action.
        /// </summary>
        Grid rsGrid;
        TextBlock rsTitleTb;
        Button rsDetailBtn;

        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_NOZORDER = 0x0004;
        const uint SWP_NOREDRAW = 0x0008;
        const uint SWP_NOACTIVATE = 0x0010;
        const uint SWP_FRAMECHANGED = 0x0020;  /* The frame changed: send WM_NCCALCSIZE */
        const uint SWP_SHOWWINDOW = 0x0040;
        const uint SWP_HIDEWINDOW = 0x0080;
        const uint SWP_NOCOPYBITS = 0x0100;
        const uint SWP_NOOWNERZORDER = 0x0200;  /* Don't do owner Z ordering */
        const uint SWP_NOSENDCHANGING = 0x0400;  /* Don't send WM_WINDOWPOSCHANGING */

        /// <summary>
        /// Every SetWindowPos call in SetTopmostState uses these flags, so only the z-order
        /// changes. SWP_NOSIZE and SWP_NOMOVE make the position and size arguments ignored,
        /// SWP_NOACTIVATE leaves focus where it is, and the owner's z-order is not touched.
        /// </summary>
        const uint TOPMOST_FLAGS = SWP_NOACTIVATE | SWP_NOOWNERZORDER | SWP_NOSIZE | SWP_NOMOVE | SWP_NOREDRAW | SWP_NOSENDCHANGING;
        public bool IsTopmost
        {
            get
            {
                return (bool)GetValue(IsTopmostProperty);
            }
            set
            {
                SetValue(IsTopmostProperty, value);
            }
        }

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(PopupNotify).Name);
        /// <summary>
        /// Only subscribes to the popup's own Opened and Closed events. Content, placement and
        /// timeout are all supplied later by a SetParameter method.
        /// </summary>
        public PopupNotify()
        {
            Opened += OnPopupLoaded;
            Closed += OnPopupUnloaded;
        }

        /// <summary>
        /// Runs on every Opened event. It reports to AppUIState each time, but the handler and
        /// window hook-up below happens once per instance.
        /// </summary>
        private void OnPopupLoaded(object sender, EventArgs e)
        {
            AppUIState.getIntance().OnPopupNotifyloaded();
            if (_alreadyLoaded) return;
            _alreadyLoaded = true;

            if (Child != null)
            {
                // handledEventsToo is true, so clicks on child controls that mark the event
                // handled, such as buttons, still reach OnChildPreviewMouseLeftButtonDown.
                Child.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnChildPreviewMouseLeftButtonDown), true);
            }
            // Keeps a window already recorded by SetParameter when GetWindow finds none. If there
            // is still no window, activation tracking is skipped.
            _parentWindow = Window.GetWindow(this) ?? _parentWindow;
            if (_parentWindow == null) return;
            _parentWindow.Activated += OnParentWindowActivated;
            _parentWindow.Deactivated += OnParentWindowDeactivated;
        }

        /// <summary>
        /// Detaches the activation handlers when the popup closes, so a closed popup no longer
        /// reorders its window. The Closed, LocationChanged and SizeChanged handlers added by the
        /// SetParameter methods stay attached.
        /// </summary>
        private void OnPopupUnloaded(object sender, EventArgs e)
        {
            if (_parentWindow == null) return;
            _parentWindow.Activated -= OnParentWindowActivated;
            _parentWindow.Deactivated -= OnParentWindowDeactivated;
        }

        /// <summary>
        /// When the parent window becomes active, the popup leaves the topmost band. It then sits
        /// in the normal z-order near its parent instead of above every application.
        /// </summary>
        private void OnParentWindowActivated(object sender, EventArgs e)
        {
            SetTopmostState(false);
        }

        private void OnParentWindowDeactivated(object sender, EventArgs e)
        {
            // Acts only when IsTopmost is false, and then clears the topmost state again. A popup
            // with IsTopmost true keeps whatever state it had.
            if (!IsTopmost)
            {
                SetTopmostState(IsTopmost);
            }
        }

        /// <summary>
        /// A click inside the popup clears the topmost state. For a non-topmost popup whose parent
        /// is inactive, it also activates the parent so both come forward. The click itself is not
        /// marked handled and continues to the content.
        /// </summary>
        private void OnChildPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetTopmostState(false);
            if (_parentWindow != null && !(_parentWindow.IsActive) && !IsTopmost)
            {
                _parentWindow.Activate();
            }
        }

        /// <summary>
        /// Property-changed callback for IsTopmostProperty. It reapplies the state from the current
        /// property value, which matters when IsTopmost changes while the popup is already open.
        /// </summary>
        private static void OnIsTopmostChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var param = (PopupNotify)obj;
            param.SetTopmostState(param.IsTopmost);
        }

        /// <summary>
        /// Applies the topmost state before base.OnOpened raises Opened, so OnPopupLoaded and other
        /// Opened handlers run with the window already ordered.
        /// </summary>
        protected override void OnOpened(EventArgs e)
        {
            SetTopmostState(IsTopmost);
            base.OnOpened(e);
        }

        /// <summary>
        /// Changes only the z-order of the popup's own native window, found through the HwndSource
        /// that hosts Child. It returns without effect when Child is null, Child is not yet in a
        /// window, or GetWindowRect fails.
        /// </summary>
        public void SetTopmostState(bool isTop)
        {
            if (Child == null) return;
            // IsTopmost: true -> HwndTopMost; false -> HwndBottom -> HwndTop -> HwndNoTopMost

            var source = PresentationSource.FromVisual(Child) as HwndSource;
            if (source == null) return;
            var handle = source.Handle;

            Win32.RECT rect;
            // GetWindowRect succeeds only for a live window handle. Its rectangle is passed on,
            // but TOPMOST_FLAGS make SetWindowPos ignore it, along with Width and Height.
            if (!Win32.GetWindowRect(handle, out rect)) return;

            if (isTop)
            {
                Win32.SetWindowPos(handle, HWND_TOPMOST, rect.Left, rect.Top, (int)Width, (int)Height,
                       TOPMOST_FLAGS);
            }
            else
            {
                // HWND_BOTTOM drops a topmost window out of the topmost band to the bottom.
                // HWND_TOP then lifts it to the top of the ordinary windows. HWND_NOTOPMOST
                // finally ensures the topmost flag is clear, so the popup ends visible but no
                // longer above other applications.
                Win32.SetWindowPos(handle, HWND_BOTTOM, rect.Left, rect.Top, (int)Width, (int)Height,
                       TOPMOST_FLAGS);
                Win32.SetWindowPos(handle, HWND_TOP, rect.Left, rect.Top, (int)Width, (int)Height,
                       TOPMOST_FLAGS);
                Win32.SetWindowPos(handle, HWND_NOTOPMOST, rect.Left, rect.Top, (int)Width, (int)Height,
                       TOPMOST_FLAGS);
            }

            // Recorded only after the SetWindowPos calls; any early return above leaves the
            // previous value in place.
            _appliedTopMost = isTop;
        }


        /// <summary>
        /// Signature of the callback kept in mTimeoutCb. It is invoked after the popup closes on
        /// timeout or after a press on the plain message border.
        /// </summary>
        public delegate void OnTimeOutCallBack();
        /// <summary>
        /// Created by Open only when mTimeout is positive, and stopped and disposed by Close. It
        /// raises Elapsed on a pool thread, which is why OnTimeoutEvent hands the work to the
        /// dispatcher.
        /// </summary>
        private Timer mMsgShowTimer = null;
        /// <summary>
        /// Remaining countdown in milliseconds, fade time included where the setup adds it. Zero or
        /// negative means Open starts no timer and the popup stays until closed.
        /// </summary>
        private int mTimeout = 0;
        private bool mIsClosed = false;
        private FrameworkElement mParentWin = null;
        /// <summary>
        /// Opacity removed per fade tick from the popup, its border and the message text.
        /// </summary>
        private double mOpacityStep = 0.1;
        private Border mBorder = null;
        private TextBlock mTxtBlock = null;
        /// <summary>
        /// Remembers whether setup disabled the parent, so Close knows to re-enable it.
        /// </summary>
        private bool mDisableParentWin = false;
        private RoutedEventHandler mCloseCb = null;
        private StackPanel mStackpanel = null;
        private Image mimage = null;
        private OnTimeOutCallBack mTimeoutCb = null;
        private bool popisQuitRequestSpeak = false;
        //true  只影响弹出位置
        private bool popisQuit = false;
        /// <summary>
        /// When positive, replaces 44 as the vertical offset in placePopup. Only the first
        /// SetParameter sets it, and only for a positive argument, so otherwise an earlier value is
        /// kept.
        /// </summary>
        private int specialOffsetY = -1;
        /// <summary>
        /// Selects the smaller width allowance (32 instead of 54) when placePopupConf centres the
        /// text.
        /// </summary>
        private bool isQuitMuteSpeaker = false;
        /// <summary>
        /// Reads false from Open until Close. Because it starts false, it also reads false before
        /// the first Open. The parent move and resize handlers check it before repositioning.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return mIsClosed;
            }
        }
        /// <summary>
        /// The placement callbacks measure this text, together with notifyFontsize, to centre the
        /// popup. The visual layout takes its text and size straight from the setup arguments.
        /// </summary>
        public string NotifyContent { get; set; }
        public int notifyFontsize { get; set; }
        /// <summary>
        /// Builds the plain message: a rounded, shadowed border holding an optional icon and
        /// wrapping text. A positive timeout gets 1000 added; 6000 becomes 7000, giving 60
        /// full-opacity ticks and then at most ten fade ticks. A zero or negative timeout leaves
        /// mTimeout unchanged, which is zero on a fresh instance, so there is no auto-close.
        /// </summary>
        public void SetParameter(string content, FrameworkElement parentWin, int winWidth = 250, int timeout = 6000, OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.9, bool disableParentWin = false, bool showImg = false, string imgSource = "", int mSpecialOffsetY = -1)
        {
            NotifyContent = content;
            mParentWin = parentWin;
            mTimeoutCb = cb;
            notifyFontsize = fontSize;
            if (timeout > 0)
            {
                mTimeout = timeout + WIN_FADEOUT_TIME;
            }

            // Content, parent and callback are stored before this check. Without a parent nothing
            // is built, and Child keeps whatever it had.
            if (parentWin == null)
            {
                log.Error("parentWin is Null");
                return;
            }

            // The parent stays disabled until Close, which re-enables it only because
            // mDisableParentWin records this choice.
            mDisableParentWin = disableParentWin;
            if ((disableParentWin) && (mParentWin != null))
            {
                mParentWin.IsEnabled = false;
            }

            PlacementTarget = mParentWin;
            //添加 获取主入口 iscallinmeeting  的属性 若参加会议 Placement = PlacementMode.Custom
            Placement = FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting ? PlacementMode.Custom : PlacementMode.Center;
            CustomPopupPlacementCallback = new CustomPopupPlacementCallback(placePopup);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            AllowsTransparency = true;

            this.Opacity = opacity;
            mBorder = new Border();
            mBorder.Background = FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting ? Brushes.White : (Brush)Application.Current.FindResource("errorHintBg");
            mBorder.CornerRadius = new CornerRadius(5);
            DropShadowEffect aNewDropShadowEffect = new DropShadowEffect();
            aNewDropShadowEffect.BlurRadius = 12;
            aNewDropShadowEffect.ShadowDepth = 0;
            aNewDropShadowEffect.Color = Colors.Black;
            aNewDropShadowEffect.Opacity = 0.24;
            mBorder.Effect = aNewDropShadowEffect;
            mBorder.VerticalAlignment = VerticalAlignment.Center;
            mBorder.HorizontalAlignment = HorizontalAlignment.Center;
            // Any mouse press on the message closes it and runs the timeout callback. This is
            // queued on the dispatcher, so the press finishes routing first.
            mBorder.PreviewMouseDown += MBorder_PreviewMouseDown;
            mBorder.Margin = new Thickness(5);
            mStackpanel = new StackPanel();
            mBorder.Child = mStackpanel;
            mStackpanel.Orientation = Orientation.Horizontal;

            mimage = new Image();
            mimage.Margin = new Thickness(20, 0, 0, 0);
            mimage.HorizontalAlignment = HorizontalAlignment.Left;
            mimage.VerticalAlignment = VerticalAlignment.Center;
            mimage.Height = 15;
            mimage.Width = 15;
            mimage.Stretch = Stretch.Fill;
            BitmapImage bmg = null;
            // The icon is added only when requested with a non-blank resource key. A key that
            // finds nothing still adds the image, with a null source. A resource of another type
            // makes the cast throw, which is logged and leaves the image empty.
            if (showImg && !string.IsNullOrWhiteSpace(imgSource))
            {
                try
                {
                    bmg = (BitmapImage)Application.Current.TryFindResource(imgSource);
                }
                catch (Exception)
                {
                    log.Error("find img source " + imgSource + " error");
                }

                mimage.Source = bmg;
                mStackpanel.Children.Add(mimage);
            }
            // Only a positive argument overrides the stored offset, so the default of -1 keeps
            // whatever specialOffsetY already holds.
            if(mSpecialOffsetY>0) specialOffsetY = mSpecialOffsetY;
            mTxtBlock = new TextBlock();
            mTxtBlock.Text = content;
            mTxtBlock.VerticalAlignment = VerticalAlignment.Center;
            mTxtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            mTxtBlock.Foreground = FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting ? (Brush)Application.Current.FindResource("notifyBg") : Brushes.White;
            mTxtBlock.TextWrapping = TextWrapping.Wrap;
            mTxtBlock.FontSize = fontSize;
            mTxtBlock.LineHeight = 20;
            mTxtBlock.FontWeight = FontWeight.FromOpenTypeWeight(10);
            // With an icon, the text's left margin is smaller because the image already carries a
            // 20-unit left margin.
            if (showImg)
                mTxtBlock.Margin = new Thickness(8.5, 10, 20, 10);
            else
                mTxtBlock.Margin = new Thickness(20, 10, 20, 10);
            
            // Together with Wrap, MaxWidth makes long messages break into lines at 774 units
            // instead of growing wider.
            mTxtBlock.MaxWidth = 774;
            mTxtBlock.Opacity = 0.9;
            mStackpanel.Children.Add(mTxtBlock);

            Child = mBorder;

            // The steps below need a Window. A non-window parent still gets a built popup, but no
            // close, move, resize or activation tracking.
            Window win = parentWin as Window;
            if (win == null)
            {
                log.Warn("SetParameter _parentWindow is Null");
                return;
            }

            _parentWindow = win;
            _parentWindow.Closed += OnParentWinClose;
            _parentWindow.LocationChanged += ParentWindow_LocationChanged;
            _parentWindow.SizeChanged += ParentWindow_SizeChanged;
            // Removing before adding keeps exactly one activation subscription of each kind when
            // SetParameter runs again for the same window.
            _parentWindow.Activated -= OnParentWindowActivated;
            _parentWindow.Deactivated -= OnParentWindowDeactivated;
            _parentWindow.Activated += OnParentWindowActivated;
            _parentWindow.Deactivated += OnParentWindowDeactivated;
            AppUtils.ChangedZorder(_parentWindow, this);
        }

        /// <summary>
        /// Builds the compact conference banner: a 32-unit-high border with an optional speaker
        /// icon and single-line text. The timeout is stored as given, without fade time. The
        /// default -1 starts no timer, while 3000 gives 20 full ticks before fading begins at 1000.
        /// Placement uses placePopupConf, or placePopup when isRevised.
        /// </summary>
        public void SetParameterConf(string content, FrameworkElement parentWin, int timeout = -1, OnTimeOutCallBack cb = null, bool isQuit = false, double opacity = 0.6, int fontSize = 14,
            Brush backgrd = null, Brush forgrd = null, bool isRevised = false, bool chairManMode = false, bool disableParentWin = false, bool customPlacement = false)
        {
            // isQuit sets both isQuitMuteSpeaker and popisQuit, which together change the X
            // position computed in placePopupConf.
            isQuitMuteSpeaker = isQuit;
            log.Debug(string.Format("SetParameterConf isQuit:{0},timeout:{1}", isQuit, timeout));
            NotifyContent = content;
            mParentWin = parentWin;
            mTimeoutCb = cb;
            notifyFontsize = fontSize;
            mTimeout = timeout;
            popisQuit = isQuit;
            if (parentWin == null)
            {
                return;
            }

            PlacementTarget = mParentWin;
            //添加 获取主入口 iscallinmeeting  的属性 若参加会议 Placement = PlacementMode.Custom
            Placement = FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting || customPlacement ? PlacementMode.Custom : PlacementMode.Center;
            CustomPopupPlacementCallback = isRevised ? new CustomPopupPlacementCallback(placePopup) : new CustomPopupPlacementCallback(placePopupConf);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            AllowsTransparency = true;
            mBorder = new Border();
            mBorder.CornerRadius = new CornerRadius(3);
            mBorder.VerticalAlignment = VerticalAlignment.Center;
            mBorder.HorizontalAlignment = HorizontalAlignment.Center;
            mBorder.Margin = isRevised ? new Thickness(20, 0, 20, 0) : new Thickness(5, 0, 5, 0);
            mBorder.Height = 32;
            // An explicit backgrd always wins. Otherwise quit banners are white and the rest use
            // the confMuteBroundBrush resource; the text brushes below mirror this so the text
            // blends into the border.
            mBorder.Background = backgrd == null ? (isQuit ? Brushes.White : (Brush)Application.Current.FindResource("confMuteBroundBrush")) : backgrd;
            mBorder.Opacity = opacity;
            mStackpanel = new StackPanel();
            mBorder.Child = mStackpanel;
            mDisableParentWin = disableParentWin;
            if ((disableParentWin) && (mParentWin != null))
            {
                mParentWin.IsEnabled = false;
            }

            if (isRevised)
            {
                mBorder.BorderThickness = new Thickness(3);
                mBorder.CornerRadius = new CornerRadius(3);
                mBorder.Effect = new DropShadowEffect
                {
                    Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#000000"),
                    ShadowDepth = 0,
                    Opacity = 0.24,
                    BlurRadius = 8
                };
            }
            mStackpanel.Orientation = Orientation.Horizontal;
            mimage = new Image();
            mimage.Margin = isRevised ? new Thickness(15, 0, 0, 0) : new Thickness(12, 8, 0, 8);
            mimage.HorizontalAlignment = HorizontalAlignment.Left;
            mimage.VerticalAlignment = VerticalAlignment.Center;
            // The revised style swaps the speaker icon for a different image resource. A missing
            // resource leaves the source null.
            BitmapImage bmg = (BitmapImage)Application.Current.TryFindResource("confMuteSpeaker");
            if (isRevised)
            {
                bmg = (BitmapImage)Application.Current.TryFindResource("imgInitiateMeetingright");
            }
            mimage.Source = bmg;
            mimage.Width = 16;
            mimage.Height = 16;
            mimage.Stretch = Stretch.Fill;

            // Unrevised quit banners show no icon, which is why the text margin below starts at 12
            // instead of 6 in that case.
            if (isRevised)
            {
                mStackpanel.Children.Add(mimage);
            }
            else
            {
                if (!isQuit)
                {
                    mStackpanel.Children.Add(mimage);
                }
            }

            // Chairman mode hides the icon but leaves it in the panel, and switches to Custom
            // placement regardless of meeting state.
            if (chairManMode)
            {
                mimage.Visibility = Visibility.Collapsed;
                Placement = PlacementMode.Custom;
            }
            mTxtBlock = new TextBlock();
            mTxtBlock.Text = content;
            mTxtBlock.VerticalAlignment = VerticalAlignment.Center;
            mTxtBlock.HorizontalAlignment = HorizontalAlignment.Center;
            mTxtBlock.Foreground = forgrd == null ? (isQuit ? ((SolidColorBrush)Application.Current.FindResource("confMuteBroundBrush")) : ((SolidColorBrush)Application.Current.FindResource("WindowContentFontColorffffff"))) : forgrd;
            mTxtBlock.Background = backgrd == null ? (isQuit ? new SolidColorBrush(Colors.White) : (SolidColorBrush)Application.Current.FindResource("confMuteBroundBrush")) : backgrd;
            // NoWrap keeps the text on one line within the fixed 32-unit border height.
            mTxtBlock.TextWrapping = TextWrapping.NoWrap;
            if (!isRevised)
            {
                mTxtBlock.LineHeight = 20;
                mTxtBlock.FontWeight = FontWeight.FromOpenTypeWeight(200);
            }
            mTxtBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            mTxtBlock.Margin = isRevised ? new Thickness(7, 0, 20, 0) : (isQuit ? new Thickness(12, 9, 12, 9) : new Thickness(6, 9, 12, 9));
            mTxtBlock.FontSize = fontSize;
            mStackpanel.Children.Add(mTxtBlock);

            Child = mBorder;

            // Unlike the first SetParameter, this records no _parentWindow and adds no activation
            // handlers. Topmost tracking then depends on the window that OnPopupLoaded finds.
            Window win = parentWin as Window;
            if (win == null)
            {
                return;
            }

            win.Closed += OnParentWinClose;
            win.LocationChanged += ParentWindow_LocationChanged;
            win.SizeChanged += ParentWindow_SizeChanged;
        }

        /// <summary>
        /// Builds the request-speak bar: the text on the left and a detail button bound to
        /// btnAction on the right, on a black background. The timeout is taken as given, so -1
        /// means no auto-close. The text is always 14 points, while fontSize is stored only for the
        /// placement measurement.
        /// </summary>
        public void SetParameterRequestSpeak(string content, FrameworkElement parentWin, Action btnAction, int timeout = -1, OnTimeOutCallBack cb = null, bool isQuit = false, double opacity = 0.6, int fontSize = 14,
            Brush backgrd = null, Brush forgrd = null, bool isRevised = false, bool chairManMode = false)
        {
            isQuitMuteSpeaker = isQuit;
            log.Debug(string.Format("SetParameterConf isQuit:{0},timeout:{1}", isQuit, timeout));
            NotifyContent = content;
            mParentWin = parentWin;
            mTimeoutCb = cb;
            notifyFontsize = fontSize;
            mTimeout = timeout;
            popisQuitRequestSpeak = isQuit;
            if (parentWin == null)
            {
                return;
            }

            PlacementTarget = mParentWin;
            //添加 获取主入口 iscallinmeeting  的属性 若参加会议 Placement = PlacementMode.Custom
            Placement = FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting ? PlacementMode.Custom : PlacementMode.Center;
            CustomPopupPlacementCallback = isRevised ? new CustomPopupPlacementCallback(placePopup) : new CustomPopupPlacementCallback(placePopupConf);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            AllowsTransparency = true;
            // IsTopmost's callback runs only when the value actually changes. Before the popup has
            // a native window it returns early, and OnOpened applies the state later.
            IsTopmost = false;
            mBorder = new Border();
            mBorder.CornerRadius = new CornerRadius(3);
            mBorder.VerticalAlignment = VerticalAlignment.Center;
            mBorder.HorizontalAlignment = HorizontalAlignment.Center;
            mBorder.Margin = isRevised ? new Thickness(20, 0, 20, 0) : new Thickness(5, 0, 5, 0);
            mBorder.Height = 32;
            // The opacity is on the brush, not the element, so only the black background is
            // translucent while the text and button stay fully opaque.
            var sb4 = new SolidColorBrush(Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)0)) { Opacity = opacity };
            mBorder.Background = sb4;
            Border rsBorder = new Border()
            {
                Margin = new Thickness(12, 6, 12, 6)
            };
            rsGrid = new Grid();
            ColumnDefinition rsTextColumn = new ColumnDefinition()
            {
                Width = GridLength.Auto
            };
            ColumnDefinition rsBtnColumn = new ColumnDefinition()
            {
                Width = GridLength.Auto
            };
            rsGrid.ColumnDefinitions.Add(rsTextColumn);
            rsGrid.ColumnDefinitions.Add(rsBtnColumn);
            rsTitleTb = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 14,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Text = content
            };
            rsGrid.Children.Add(rsTitleTb);
            Grid.SetColumn(rsTitleTb, 0);
            ResourceDictionary dict = new ResourceDictionary();
            // The button style is loaded from a relative URI on every call. If the key is absent,
            // the indexer yields null and the button keeps its default style.
            dict.Source = new Uri("Resources\\DefaultStyle.xaml", UriKind.Relative);
            Style style = dict["RequestSpeakButtonStyle"] as Style;
            rsDetailBtn = new Button()
            {
                Style = style,
                Command = new RelayCommand(btnAction),
                Margin = new Thickness(12, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Content = Res.GetString("custom_Mee_Detail")
            };
            rsGrid.Children.Add(rsDetailBtn);
            Grid.SetColumn(rsDetailBtn, 1);

            rsBorder.Child = rsGrid;
            mBorder.Child = rsBorder;

            Child = mBorder;

            Window win = parentWin as Window;
            if (win == null)
            {
                return;
            }

            win.Closed += OnParentWinClose;
            win.LocationChanged += ParentWindow_LocationChanged;
            win.SizeChanged += ParentWindow_SizeChanged;
        }

        /// <summary>
        /// Places the conference banner below the top of the target. X is (targetWidth / scale -
        /// (textWidth + 54 or 32)) / 2, and Y is 44 * scale. For example, a 1200-wide target at
        /// scale 1.5, a 100-wide text and a quit banner give (800 - 132) / 2 = 334, then 334 * 1.5
        /// = 501, with Y = 66. Non-quit banners use X = 6.
        /// </summary>
        public CustomPopupPlacement[] placePopupConf(Size popupSize, Size targetSize, Point offset)
        {
            // The lock only serialises callers that lock this same instance.
            lock (this)
            {
                String language = string.IsNullOrEmpty(AppUtils.sH5Locale) ? "zh-CN" : AppUtils.sH5Locale;
                // Measures the content in the system default UI font at notifyFontsize with en-us
                // culture. This measured width, not the rendered TextBlock, drives the centring,
                // so the layout's own margins and icon are covered only by the fixed allowance.
                FormattedText formatText = new FormattedText(
                    this.NotifyContent,
                    System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface(System.Drawing.SystemFonts.DefaultFont.SystemFontName),
                    this.notifyFontsize,
                    Brushes.Black);
                double isQuitMuteSpeakerOffSetX = isQuitMuteSpeaker ? 32 : 54;
                double adjustmentValue = formatText.Width + isQuitMuteSpeakerOffSetX;
                Point location = new Point((
                  targetSize.Width / GetSystemScale() - adjustmentValue) / 2, 44 * GetSystemScale());
                // Outside the quit style the computed X is replaced by a fixed 6, so only quit
                // banners are centred horizontally.
                location.X = popisQuit ? location.X * GetSystemScale() : 6;
                CustomPopupPlacement verticalPlacement = new CustomPopupPlacement(location, PopupPrimaryAxis.Vertical);
                CustomPopupPlacement horizontalPlacement = new CustomPopupPlacement(location, PopupPrimaryAxis.Horizontal);
                CustomPopupPlacement[] ttplaces = new[] { verticalPlacement, horizontalPlacement };
                return ttplaces;
            }
        }

        /// <summary>
        /// Builds a text bar with an optional button labelled btnContent in PopButtonStyle, always
        /// placed by placePopupConf. It sets popisQuitRequestSpeak rather than popisQuit, so X
        /// comes out as 6 unless SetParameterConf set popisQuit earlier on this instance.
        /// </summary>
        public void SetParameter(string content, FrameworkElement parentWin, Action btnAction, bool showBtn, string btnContent, int timeout = -1, OnTimeOutCallBack cb = null, bool isQuit = false, double opacity = 0.6, int fontSize = 14)
        {
            isQuitMuteSpeaker = isQuit;
            log.Debug(string.Format("SetParameter isQuit:{0},timeout:{1}", isQuit, timeout));
            NotifyContent = content;
            mParentWin = parentWin;
            mTimeoutCb = cb;
            notifyFontsize = fontSize;
            mTimeout = timeout;
            popisQuitRequestSpeak = isQuit;
            if (parentWin == null)
            {
                return;
            }
            PlacementTarget = mParentWin;
            Placement = PlacementMode.Custom;
            CustomPopupPlacementCallback = new CustomPopupPlacementCallback(placePopupConf);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;
            AllowsTransparency = true;
            IsTopmost = false;
            mBorder = new Border();
            mBorder.CornerRadius = new CornerRadius(3);
            mBorder.VerticalAlignment = VerticalAlignment.Center;
            mBorder.HorizontalAlignment = HorizontalAlignment.Center;
            mBorder.Margin = new Thickness(5, 0, 5, 0);
            mBorder.Height = 32;
            var sb4 = new SolidColorBrush(Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)0)) { Opacity = opacity };
            mBorder.Background = sb4;
            Border rsBorder = new Border()
            {
                Margin = new Thickness(12, 6, 12, 6)
            };
            rsGrid = new Grid();
            ColumnDefinition rsTextColumn = new ColumnDefinition()
            {
                Width = GridLength.Auto
            };
            ColumnDefinition rsBtnColumn = new ColumnDefinition()
            {
                Width = GridLength.Auto
            };
            rsGrid.ColumnDefinitions.Add(rsTextColumn);
            rsGrid.ColumnDefinitions.Add(rsBtnColumn);
            rsTitleTb = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 14,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Text = content
            };
            rsGrid.Children.Add(rsTitleTb);
            Grid.SetColumn(rsTitleTb, 0);
            if (showBtn)
            {
                ResourceDictionary dict = new ResourceDictionary();
                dict.Source = new Uri("Resources\\DefaultStyle.xaml", UriKind.Relative);
                Style style = dict["PopButtonStyle"] as Style;
                rsDetailBtn = new Button()
                {
                    Style = style,
                    Command = new RelayCommand(btnAction),
                    Margin = new Thickness(12, 0, 0, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                    Content = btnContent
                };
                rsGrid.Children.Add(rsDetailBtn);
                Grid.SetColumn(rsDetailBtn, 1);
            }            
            rsBorder.Child = rsGrid;
            mBorder.Child = rsBorder;

            Child = mBorder;

            Window win = parentWin as Window;
            if (win == null)
            {
                return;
            }

            // Like the first SetParameter, this records the window and re-subscribes the
            // activation handlers exactly once.
            _parentWindow = win;
            _parentWindow.Closed += OnParentWinClose;
            _parentWindow.LocationChanged += ParentWindow_LocationChanged;
            _parentWindow.SizeChanged += ParentWindow_SizeChanged;

            _parentWindow.Activated -= OnParentWindowActivated;
            _parentWindow.Deactivated -= OnParentWindowDeactivated;
            _parentWindow.Activated += OnParentWindowActivated;
            _parentWindow.Deactivated += OnParentWindowDeactivated;
        }

        /// <summary>
        /// Replaces the remaining countdown rather than extending it, and adds the fade time. A
        /// running timer sees the new value on its next tick; if Open started no timer, the value
        /// matters only at the next Open.
        /// </summary>
        public void UpdateTimeout(int timeout)
        {
            mTimeout = timeout + WIN_FADEOUT_TIME;
        }

        /// <summary>
        /// Reports the countdown without fade time, so 7000 internally reads as 6000. Zero is
        /// returned unchanged.
        /// </summary>
        public int Timeout
        {
            get
            {
                return (mTimeout == 0) ? mTimeout : (mTimeout - WIN_FADEOUT_TIME);
            }
        }

        /// <summary>
        /// Requires a SetParameter call that stored a parent. If that parent is not loaded, the
        /// popup is silently not shown and IsClosed keeps its previous value.
        /// </summary>
        public void Open()
        {
            if (mParentWin.IsLoaded == false)
            {
                return;
            }

            if (mTimeout > 0)
            {
                mMsgShowTimer = new Timer();
                mMsgShowTimer.Elapsed += OnTimeoutEvent;
                mMsgShowTimer.Interval = MSG_TIMER_INTERVAL;
                mMsgShowTimer.AutoReset = true;
                mMsgShowTimer.Enabled = true;
                mMsgShowTimer.Start();
            }
            // Clearing the flag lets a later Close run again and lets the move and resize handlers
            // reposition the popup.
            mIsClosed = false;
            IsOpen = true;
        }

        /// <summary>
        /// Places the plain message: X = (targetWidth / scale - (textWidth + 50)) / 2 - 5, then
        /// multiplied by scale. For example, an 800-wide target at scale 1 with a 200-wide text
        /// gives (800 - 250) / 2 = 275, then 270. Y is 44 * scale, or specialOffsetY * scale when
        /// that is positive.
        /// </summary>
        public CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            String language = string.IsNullOrEmpty(AppUtils.sH5Locale) ? "zh-CN" : AppUtils.sH5Locale;
            FormattedText formatText = new FormattedText(
                this.NotifyContent,
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                new Typeface(System.Drawing.SystemFonts.DefaultFont.SystemFontName),
                this.notifyFontsize,
                Brushes.Black);

            double adjustmentValue = formatText.Width + 50;
            Point location = new Point((
                targetSize.Width / GetSystemScale() - adjustmentValue) / 2, 44 * GetSystemScale());
            if (specialOffsetY > 0) location = new Point((
               targetSize.Width / GetSystemScale() - adjustmentValue) / 2, specialOffsetY * GetSystemScale());
            location.Offset(-5, 0);
            location.X = location.X * GetSystemScale();

            // Both entries share one point and differ only in primary axis, which WPF uses when
            // the popup has to be shifted to stay on screen.
            CustomPopupPlacement verticalPlacement = new CustomPopupPlacement(location, PopupPrimaryAxis.Vertical);
            CustomPopupPlacement horizontalPlacement = new CustomPopupPlacement(location, PopupPrimaryAxis.Horizontal);
            CustomPopupPlacement[] ttplaces = new[] { verticalPlacement, horizontalPlacement };
            return ttplaces;
        }

        private void MBorder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Close();
                mTimeoutCb?.Invoke();
            }));
        }

        /// <summary>
        /// Repeated calls do nothing after the first. It stops and disposes the timer, re-enables a
        /// parent disabled during setup and hides the popup. The timeout callback is not invoked
        /// here; the click and timeout paths invoke it themselves after Close.
        /// </summary>
        public void Close()
        {
            if (mIsClosed)
            {
                return;
            }
            if (mMsgShowTimer != null)
            {
                mMsgShowTimer.Stop();
                mMsgShowTimer.Close();
                mMsgShowTimer = null;
            }
            if ((mDisableParentWin) && (mParentWin != null))
            {
                mParentWin.IsEnabled = true;
            }
            mIsClosed = true;
            IsOpen = false;
        }

        /// <summary>
        /// Closing the parent window closes the popup too, queued on the application dispatcher,
        /// which also disposes the timer.
        /// </summary>
        private void OnParentWinClose(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Close();
            }));
        }

        /// <summary>
        /// A Popup is not moved along with its window automatically. This invokes Popup's
        /// non-public UpdatePosition through reflection, which reruns placement including the
        /// custom callbacks. It is queued so it runs after the current size change is processed.
        /// </summary>
        private void ParentWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsClosed == false)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
                    mi.Invoke(this, null);
                }));
            }
        }

        /// <summary>
        /// Same repositioning as ParentWindow_SizeChanged, triggered when the parent window moves.
        /// </summary>
        private void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            if (IsClosed == false)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MethodInfo mi = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.Instance | BindingFlags.NonPublic);
                    mi.Invoke(this, null);
                }));
            }
        }

        /// <summary>
        /// One countdown tick on the UI thread. For mTimeout 7000, ticks run 6900 down to 1000 at
        /// full opacity. From 1000 onward each tick either fades by one step or, once mTimeout
        /// reaches 0 or another step would drop the popup's opacity below zero, queues Close and
        /// then the callback.
        /// </summary>
        private void TimeoutHandle()
        {
            mTimeout -= MSG_TIMER_INTERVAL;
            log.Debug(string.Format("mTimeout: {0}", mTimeout));
            if (mTimeout <= WIN_FADEOUT_TIME)
            {
                if ((mTimeout <= 0) || (this.Opacity - mOpacityStep < 0))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Close();
                        mTimeoutCb?.Invoke();
                    }));
                }
                else
                {
                    // The stop check looks only at the popup's own Opacity. Border and text drop
                    // by the same step, and because nested opacities multiply, the visible fade is
                    // steeper than the step alone.
                    if (mTxtBlock != null)
                        mTxtBlock.Opacity -= mOpacityStep;
                    mBorder.Opacity -= mOpacityStep;
                    this.Opacity -= mOpacityStep;
                }
            }
        }


        /// <summary>
        /// Elapsed arrives on a pool thread, so the tick is queued to the popup's dispatcher before
        /// touching any UI state.
        /// </summary>
        private void OnTimeoutEvent(object source, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                TimeoutHandle();
            }));
        }

        /// <summary>
        /// 获取系统DPI缩放比例
        /// </summary>
        /// <returns>系统DPI缩放比例</returns>
        public static double GetSystemScale()
        {
            // Divides the horizontal DPI of a desktop Graphics by the 96 DPI baseline, so 120
            // gives 1.25 and 144 gives 1.5. A new Graphics is created and disposed on every call,
            // and each placement calls this several times.
            double scale = 1.0;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = (double)(g.DpiX / 96);
            }
            return scale;
        }
    }
}
