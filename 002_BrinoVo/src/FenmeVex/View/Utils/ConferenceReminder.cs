/*
 * Displays join and leave notices for a call in a borderless, transparent window owned by the
 * parent window, with a toggle button above a vertical list of notices. Each join or leave call
 * queues a UserReminder and places it in the list while fewer than four are shown. A 200 ms
 * dispatcher timer then swaps the oldest shown notice for a waiting one once it has been up for
 * three seconds. The timer also clears and hides everything after ten seconds with no new notice.
 * Parent move, resize and state events re-run UpdatePosition with the geometry stored by
 * SetPosition. An optional margin animation changes how width and left are set.
 */
using log4net;
using FenmeVex.Common;
using FenmeVex.Util;
using FenmeVex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Documents;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// The window itself stays shown for its whole life; the Show and Hide declared here only
    /// toggle its children's visibility.
    /// </summary>
    public class ConferenceReminder : Window
    {
        ILog log = LogManager.GetLogger(typeof(ConferenceReminder).Name);
        Image reminderButtonimage = null;
        private Border bdNotify = null;
        StackPanel spReminder = null;
        DispatcherTimer timer = null;
        private Dictionary<string, UserReminder> reminderNowDic = new Dictionary<string, UserReminder>();
        /// <summary>
        /// Text shown after a person's name, read from application resources; the constructor
        /// prefixes it with a space in English.
        /// </summary>
        private string leaveTip = (string)Application.Current.TryFindResource("leaveReminder");
        string InTip = (string)Application.Current.TryFindResource("inReminder");
        /// <summary>
        /// Creation time of the most recently displayed notice; the timer measures the ten-second
        /// idle period from it.
        /// </summary>
        private DateTime lastReminderTime = DateTime.Now;
        /// <summary>
        /// Notices waiting for a slot in the list; every new notice passes through this queue
        /// first.
        /// </summary>
        private Queue<UserReminder> reminderQueue = new Queue<UserReminder>();
        /// <summary>
        /// Notices currently displayed, oldest first, so the timer knows which border to remove
        /// next.
        /// </summary>
        Queue<UserReminder> reminderBorderQueue = new Queue<UserReminder>();
        /// <summary>
        /// True while the user has collapsed the notice list with the toggle button; Show keeps the
        /// list collapsed while it is set.
        /// </summary>
        bool hideFlag = false;
        /// <summary>
        /// UpdatePosition overwrites this value, so the vertical offset given to SetPosition is not
        /// what places the window.
        /// </summary>
        private int mOffsetY = 0;
        private int mOffsetX = 0;
        private int mW = 100;
        private int mH = 100;
        private VerticalAlignment mVerticalAlignment = VerticalAlignment.Top;
        private HorizontalAlignment mHorizontalAlignment = HorizontalAlignment.Left;
        private UIElement mPlacementTarget = null;
        private bool mIsParentClosed = false;
        private Window mParent = null;
        /// <summary>
        /// Chooses between screen bounds and the working area when the parent is maximized.
        /// </summary>
        private bool mIsParentFullScreen = false;
        private bool mIsClosed = false;
        /// <summary>
        /// Non-null while an external margin animation runs; UpdatePosition then keeps the window
        /// width tied to the parent and restarts the animation.
        /// </summary>
        private ThicknessAnimation mAction = null;
        private Grid mContent = new Grid();

        /// <summary>
        /// Hooks the parent's close, move, resize and state events before anything else, so later
        /// parent changes reposition this window. Setting Owner keeps it above the parent. WPF
        /// requires WindowStyle None when AllowsTransparency is true.
        /// </summary>
        public ConferenceReminder(Window parent)
        {
            mAction = null;
            Closed += new EventHandler(OnClosed);
            mParent = parent;
            mParent.Closed += new EventHandler(OnParentWinClose);
            mParent.LocationChanged += new EventHandler(ParentWindow_LocationChanged);
            mParent.SizeChanged += new SizeChangedEventHandler(ParentWindow_SizeChanged);
            mParent.StateChanged += new EventHandler(ParentWindowStateChanged);
            Focusable = true;
            ShowActivated = false;
            IsEnabled = true;
            BorderThickness = new Thickness(0, 0, 0, 0);
            WindowStyle = System.Windows.WindowStyle.None;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            Owner = parent;
            ShowInTaskbar = false;
            AllowsTransparency = true;
            Background = System.Windows.Media.Brushes.Transparent;
            hideFlag = false;

            // Row 0 is a fixed 32 units high and holds the toggle button; row 1 takes the rest and
            // holds the notice list.
            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(32);
            mContent.RowDefinitions.Add(row1);

            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(1, GridUnitType.Star);
            mContent.RowDefinitions.Add(row2);

            bdNotify = new Border();
            bdNotify.Background = (Brush)Application.Current.TryFindResource("confMuteBroundBrush");
            bdNotify.CornerRadius = new CornerRadius(3, 16, 16, 3);
            bdNotify.BorderThickness = new Thickness(0, 0, 0, 0);
            bdNotify.Margin = new Thickness(6, 0, 0, 0);
            bdNotify.Width = 66;
            bdNotify.Height = 32;
            bdNotify.Opacity = 0.7;
            bdNotify.VerticalAlignment = VerticalAlignment.Center;
            bdNotify.HorizontalAlignment = HorizontalAlignment.Left;
            // Passing true as handledEventsToo means the toggle still runs if a child such as the
            // image already handled the click.
            bdNotify.AddHandler(Grid.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnChildPreviewMouseLeftButtonDown), true);
            bdNotify.AddHandler(Grid.MouseEnterEvent, new MouseEventHandler(OnMouseIn), true);
            bdNotify.AddHandler(Grid.MouseLeaveEvent, new MouseEventHandler(OnMouseOut), true);



            reminderButtonimage = new Image();
            BitmapImage image = GetReminderExpandImage();
            reminderButtonimage.VerticalAlignment = VerticalAlignment.Center;
            reminderButtonimage.HorizontalAlignment = HorizontalAlignment.Center;
            reminderButtonimage.Stretch = System.Windows.Media.Stretch.UniformToFill;
            reminderButtonimage.Source = image;
            bdNotify.Child = reminderButtonimage;

            mContent.Children.Add(bdNotify);
            Grid.SetRow(bdNotify, 0);


            spReminder = new StackPanel();
            spReminder.Orientation = System.Windows.Controls.Orientation.Vertical;
            spReminder.VerticalAlignment = VerticalAlignment.Top;
            spReminder.HorizontalAlignment = HorizontalAlignment.Left;
            spReminder.Margin = new Thickness(6, 0, 0, 0);
            mContent.Children.Add(spReminder);
            Grid.SetRow(spReminder, 1);

            Content = mContent;
            Top = 0;
            Left = 0;
            Width = 0;
            Height = 0;

            // In English a leading space keeps the name and the tip text from running together.
            if (LanguageService.GetService().IsEnglish())
            {
                InTip = InTip.PadLeft(InTip.Length + 1);
                leaveTip = leaveTip.PadLeft(leaveTip.Length + 1);
            }
            // Collapses the children, then calls the base Window.Show. The window is displayed and
            // owned but empty, and later Show calls only reveal its content.
            Hide();
            base.Show();
        }
        /// <summary>
        /// Hides Window.Show with new, so calls made through a Window reference still reach the
        /// base method instead.
        /// </summary>
        public new void Show()
        {
            foreach (UIElement element in (Content as Grid).Children)
            {
                (element as FrameworkElement).Visibility = Visibility.Visible;
            }
            if (hideFlag)
                spReminder.Visibility = Visibility.Collapsed;
        }

        public void Hide()
        {
            foreach (UIElement element in (Content as Grid).Children)
            {
                (element as FrameworkElement).Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Falls back to the ReminderExpand resource for any language code other than the two
        /// handled below.
        /// </summary>
        private BitmapImage GetReminderExpandImage()
        {
            BitmapImage image = (BitmapImage)Application.Current.TryFindResource("ReminderExpand");
            switch (LanguageService.GetService().CurrentLanguageCode)
            {
                case "zh-EN":
                    image = (BitmapImage)Application.Current.TryFindResource("ReminderExpandEN");
                    break;
                case "zh-TW":
                    image = (BitmapImage)Application.Current.TryFindResource("ReminderExpandTW");
                    break;
                default:
                    break;
            }
            return image;
        }
        public void LeaveConference(string name)
        {
            ReminderWait(name, leaveTip);
        }

        public void AddConference(string name)
        {
            ReminderWait(name, InTip);
        }
        /// <summary>
        /// Measures the string in the TextBlock's font family, style, weight, stretch and size. The
        /// truncation logic compares these widths against its fixed budget.
        /// </summary>
        private Size MeasureTextLength(string candidate, TextBlock textBlock)
        {
            var formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                TextFormattingMode.Display);

            return new Size(formattedText.Width, formattedText.Height);
        }
        /// <summary>
        /// Sets lastReminderTime from the notice, which restarts the ten-second idle window. Builds
        /// a border holding a light-blue name run followed by a white tip run. It names the border
        /// after borderName so the timer can find it again. The Where check keeps a borderName from
        /// entering the shown queue twice.
        /// </summary>
        private void InsertBorderReminder(UserReminder user)
        {
            lastReminderTime = user.date;
            string name = user.name;
            string borderName = user.borderName;
            string reminderType = user.reminderType;
            Border bd = new Border();
            bd.Background = (Brush)Application.Current.TryFindResource("confMuteBroundBrush");
            bd.CornerRadius = new CornerRadius(3);
            bd.Padding = new Thickness(12, 3, 12, 3);
            
            TextBlock tbReminderContent = new TextBlock();
            Run rName = new Run();
            rName.Foreground = new SolidColorBrush((Color)(System.Windows.Media.ColorConverter.ConvertFromString("#92BFFF")));
            rName.Text = name;
            rName.FontSize = 12;

            Run rReminder = new Run();
            rReminder.Foreground = new SolidColorBrush((Color)(System.Windows.Media.ColorConverter.ConvertFromString("#FFFFFF")));
            rReminder.Text = reminderType;
            rReminder.FontSize = 12;
            tbReminderContent.Inlines.Add(rName);
            tbReminderContent.Inlines.Add(rReminder);
            VerifyReminderNameLength(user, tbReminderContent, rName);
            bd.Opacity = 0.7;
            bd.Child = tbReminderContent;
            bd.Margin = new Thickness(0,6,0,0);
            bd.HorizontalAlignment = HorizontalAlignment.Left;
            bd.Name = borderName;            
            spReminder.Children.Add(bd);
            var x = reminderBorderQueue.Where(r => r?.borderName == borderName).FirstOrDefault<UserReminder>();
            if (x == null)
            {
                reminderBorderQueue.Enqueue(user);
            }
        }

        /// <summary>
        /// Keeps the name plus the tip within 252 units. Example: tip 60 wide and name 220 wide.
        /// Since 220 &gt; 192, the "..." width (say 10) shrinks the budget to 182. Trailing
        /// characters are then dropped until the name is at most 182, and "..." is appended. A name
        /// that already fits is left unchanged.
        /// </summary>
        private void VerifyReminderNameLength(UserReminder user, TextBlock tbReminderContent,Run rName)
        {
            string name = user.name;
            double w = MeasureTextLength(user.reminderType, tbReminderContent).Width;
            if (MeasureTextLength(name, tbReminderContent).Width > 252 - w)
            {
                w += MeasureTextLength("...", tbReminderContent).Width;
            }
            if (MeasureTextLength(name, tbReminderContent).Width > 252 - w)
            {
                while (MeasureTextLength(name, tbReminderContent).Width > 252 - w)
                {
                    name = name.Substring(0, name.Length - 1);
                }
                rName.Text = name + "...";
            }
        }
        private void ReminderWait(string name, string reminderType)
        {
            UserReminder user = new UserReminder();
            // The "A" prefix and the removed hyphens make the GUID a valid WPF element name. Such
            // a name cannot start with a digit or contain hyphens.
            user.borderName = "A" + Guid.NewGuid().ToString().Replace("-", "");
            user.name = name;
            user.date = DateTime.Now;
            user.reminderType = reminderType;
            reminderQueue.Enqueue(user);
            InsertReminderBorder();
        }
        public void ShowReminderBar()
        {
        }
        public void HideReminderBar()
        {
            if (hideFlag && IsLoaded)
            {
                Hide();
            }
        }
        /// <summary>
        /// Reveals the children only when the parent is visible and the call view is in
        /// normal-window mode. While fewer than four notices are shown, it moves the head of the
        /// waiting queue into the list; otherwise the timer does it later. The timer is created
        /// once and restarted whenever it has stopped.
        /// </summary>
        private void InsertReminderBorder()
        {
            log.Info($"Parent.IsVisible:{mParent.IsVisible};parent windowState:{BaseCallViewModel<ICallSessionView>.WindowShowMode};" + $"spRemindes Count {spReminder.Children.Count}");
            if (mParent.IsVisible && BaseCallViewModel<ICallSessionView>.WindowShowMode == ViewModel.WindowMode.NormalWindow)
            {
                Show();
            }

            if (spReminder.Children.Count < 4)
            {
                var user = reminderQueue.Dequeue();
                InsertBorderReminder(user);

            }
            if (timer == null)
            {
                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(200);
                timer.Tick += ReminderTimer;
            }
            if (!timer.IsEnabled)
            {
                timer.Start();
            }


        }
        /// <summary>
        /// Runs every 200 ms. Swapping happens only when notices are waiting and four are already
        /// displayed. If the oldest shown notice has been up for three seconds, its border is
        /// removed and the next waiting notice takes its place. Example: shown at 10:00:00.0 and
        /// checked at 10:00:03.1 gives 3 seconds, so it is replaced.
        /// </summary>
        private void ReminderTimer(object sender, EventArgs args)
        {

            if (reminderQueue.Count > 0 && spReminder.Children.Count >= 4)
            {
                for (int i = 0; i < reminderBorderQueue.Count && i < reminderQueue.Count; i++)
                {
                    UserReminder u = reminderBorderQueue.Peek();
                    DateTime d = u?.date ?? DateTime.Now;
                    DateTime sd = DateTime.Now;
                    TimeSpan ts = sd - d;
                    if (ts.Seconds >= 3)
                    {
                        reminderBorderQueue.Dequeue();
                        // Finds the border by the Name assigned in InsertBorderReminder. If no
                        // border is found, the notice has already left the shown queue and nothing
                        // else changes.
                        Border qBorder = AppUtils.FindChild<Border>(spReminder, u?.borderName)?.FirstOrDefault<Border>();
                        if (qBorder != null)
                        {
                            spReminder.Children.Remove(qBorder);
                            var ur = reminderQueue.Dequeue();
                            InsertBorderReminder(ur);
                        }
                    }
                    else
                    {
                        // While the oldest shown notice is still younger than three seconds, the
                        // oldest waiting notices are dropped from the front of the waiting queue.
                        if (reminderQueue.Count >= 4)
                        {
                            for (int j = 0; j < reminderQueue.Count - 4; j++)
                            {
                                reminderQueue.Dequeue();
                            }
                        }
                    }
                }
            }
            // Ten seconds after the last displayed notice, both queues and the list are cleared
            // and the children hidden. The timer stops until the next notice restarts it.
            DateTime s = lastReminderTime;
            DateTime nowTime = DateTime.Now;
            if ((nowTime - s).Seconds >= 10)
            {
                HideReminderWindow();
                timer.Stop();
            }
        }
        private void HideReminderWindow()
        {
            reminderBorderQueue.Clear();
            reminderQueue.Clear();
            spReminder.Children.Clear();
            Hide();
        }
        /// <summary>
        /// Same clearing as HideReminderWindow, but leaves the children's visibility and the timer
        /// as they are.
        /// </summary>
        public void ClearAllReminder()
        {
            reminderBorderQueue.Clear();
            reminderQueue.Clear();
            spReminder.Children.Clear();
        }

        private void OnMouseIn(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }

        private void OnMouseOut(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Toggles between the collapsed and expanded layouts and swaps the button image each time.
        /// hideFlag records the resulting state.
        /// </summary>
        private void OnChildPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            log.Info($"--OnChildPreviewMouseLeftButtonDown-- hideFlag:{hideFlag}");
            BitmapImage image;
            if (!hideFlag)
            {
                image = HideReminder();
            }
            else
            {
                image = ShowReminder();
            }
            reminderButtonimage.Source = image;
            reminderButtonimage.Stretch = System.Windows.Media.Stretch.UniformToFill;

        }

        /// <summary>
        /// Restores the 66-wide button with its 6-unit left margin and shows the list. It loads the
        /// ReminderExpand resource.
        /// </summary>
        private BitmapImage ShowReminder()
        {
            BitmapImage image = (BitmapImage)Application.Current.TryFindResource("ReminderExpand");
            bdNotify.CornerRadius = new CornerRadius(3, 16, 16, 3);
            bdNotify.Margin = new Thickness(6, 0, 0, 0);
            bdNotify.Width = 66;
            bdNotify.Height = 32;
            spReminder.Visibility = Visibility.Visible;
            hideFlag = false;
            return image;
        }
        /// <summary>
        /// Narrows the button to 26 units flush against the left edge with square left corners, and
        /// collapses the list.
        /// </summary>
        public BitmapImage HideReminder()
        {
            BitmapImage image = (BitmapImage)Application.Current.TryFindResource("ReminderHide");
            bdNotify.CornerRadius = new CornerRadius(0, 16, 16, 0);
            bdNotify.Margin = new Thickness(0, 0, 0, 0);
            bdNotify.Width = 26;
            bdNotify.Height = 32;
            spReminder.Visibility = Visibility.Collapsed;
            hideFlag = true;
            return image;
        }


        public void SetParentFullScreenState(bool isFullScreen)
        {
            mIsParentFullScreen = isFullScreen;
        }

        /// <summary>
        /// Stores the geometry used by every later UpdatePosition. doNotUpdate lets a caller set
        /// values now and position the window later.
        /// </summary>
        public void SetPosition(int x_offset, int y_offset, int w, int h,
            HorizontalAlignment ha, VerticalAlignment va, UIElement placementTarget = null,
            bool doNotUpdate = false)
        {
            mOffsetX = x_offset;
            mOffsetY = y_offset;
            mW = w;
            mH = h;
            mVerticalAlignment = va;
            mHorizontalAlignment = ha;
            mPlacementTarget = placementTarget;
            if (!doNotUpdate)
            {
                UpdatePosition();
            }
        }

        /// <summary>
        /// Applies width and height before the early returns. Width is left alone while an
        /// animation is active. Stops if the window is closed or either size is zero. A minimized
        /// parent hides the children; otherwise content that has notices is shown again.
        /// </summary>
        public void UpdatePosition()
        {
            if (mAction == null)
            {
                Width = mW;
            }
            Height = mH;

            if (mIsClosed)
                return;

            if (mW == 0 || mH == 0)
                return;
            // 主窗口最小化，此窗口隐藏
            if (mParent.WindowState == WindowState.Minimized)
            {
                Hide();
                return;
            }
            else
            {
                if (IsVisible == false && mContent.Children.Count > 0 && spReminder?.Children?.Count > 0)
                {
                    Show();
                }
            }
            System.Drawing.Rectangle parentRect = new System.Drawing.Rectangle((int)mParent.Left, (int)mParent.Top, (int)mParent.Width, (int)mParent.Height);
            // 如果父窗口最大化，按屏幕的位置
            if (mParent.WindowState == WindowState.Maximized)
            {
                // For a maximized parent, the screen containing it supplies the rectangle: the
                // full bounds in full screen, or the working area otherwise. Both are in device
                // pixels.
                var interopHelper = new System.Windows.Interop.WindowInteropHelper(mParent);
                var parentScreen = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle);
                if (mIsParentFullScreen == false)
                {
                    parentRect = parentScreen.WorkingArea;
                }
                else
                {
                    parentRect = parentScreen.Bounds;
                }
                // 修正左上角为负值时坐标的计算不正确的问题

                Matrix transformToDevice;
                PresentationSource source = PresentationSource.FromVisual(mParent);
                if (source != null)
                {
                    // Converts device pixels into WPF units. Example: at 150% scaling, a 1920x1040
                    // working area becomes 1280x693.
                    transformToDevice = source.CompositionTarget.TransformFromDevice;

                    System.Windows.Point topLeft = new System.Windows.Point(parentRect.Left, parentRect.Top);
                    System.Windows.Point bottomRight = new System.Windows.Point(parentRect.Right, parentRect.Bottom);
                    System.Windows.Point topLeft2 = transformToDevice.Transform(topLeft);
                    System.Windows.Point bottomRight2 = transformToDevice.Transform(bottomRight);
                    parentRect.X = (int)topLeft2.X;
                    parentRect.Y = (int)topLeft2.Y;
                    parentRect.Width = (int)(bottomRight2.X - topLeft2.X);
                    parentRect.Height = (int)(bottomRight2.Y - topLeft2.Y);
                }
            }
            // Places the window's top 206 units above the parent's bottom. Example: a parent
            // height of 800 gives an offset of 594.
            mOffsetY = parentRect.Height - 206;
            double newLeft = parentRect.Left;
            double newTop = parentRect.Top;
            double alignX = 0;
            double alignY = 0;

            // 坐标重新定位
            if (mPlacementTarget != null)
            {
                // The target's origin is taken relative to the parent. Because w and h stay zero,
                // the target's size enters only through alignX and alignY.
                System.Windows.Point pointGrid = mPlacementTarget.TranslatePoint(new System.Windows.Point(0, 0), mParent);
                double w = 0;
                double h = 0;

                var ownerContent = mParent.Content as UIElement;
                newLeft = parentRect.Left + pointGrid.X + w / 2;
                newTop = parentRect.Top + pointGrid.Y + h;
                switch (mHorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        break;
                    case HorizontalAlignment.Center:
                    case HorizontalAlignment.Stretch:
                        // 窗体宽度与此窗体宽度一样，居中对齐
                        alignX = (mPlacementTarget.RenderSize.Width - mW) / 2;
                        break;
                    case HorizontalAlignment.Right:
                        alignX = mPlacementTarget.RenderSize.Width - mW;
                        break;
                }
                switch (mVerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        break;
                    case VerticalAlignment.Center:
                    case VerticalAlignment.Stretch:
                        alignY = (mPlacementTarget.RenderSize.Height - mH) / 2;
                        break;
                    case VerticalAlignment.Bottom:
                        alignY = mPlacementTarget.RenderSize.Height - mH;
                        break;
                }
            }
            // While an animation runs, horizontal alignment is ignored and only the offset is
            // added.
            Left = mAction != null ? newLeft + mOffsetX : newLeft + alignX + mOffsetX;
            Top = newTop + alignY + mOffsetY;
            // With an active animation, the window width follows the parent's actual width
            // whenever they differ and mW fits. Clearing the property with null before restarting
            // makes the animation start again from the new width.
            if (mAction != null && (Width != mParent.ActualWidth && mW <= mParent.ActualWidth))
            {
                Width = mParent.ActualWidth;
                mContent.BeginAnimation(Grid.MarginProperty, null);
                mAction.From = new Thickness(Width, 0, 0, 0);
                mContent.BeginAnimation(Grid.MarginProperty, mAction);
            }
        }

        private void OnParentWinClose(object sender, EventArgs e)
        {
            mIsParentClosed = true;
        }

        private void ParentWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!mIsParentClosed)
                UpdatePosition();
        }

        private void ParentWindow_LocationChanged(object sender, EventArgs e)
        {
            if (!mIsParentClosed)
                UpdatePosition();
        }

        /// <summary>
        /// Repositions only when the sender is a CallSessionWindow; other parent types are ignored
        /// here.
        /// </summary>
        private void ParentWindowStateChanged(object sender, EventArgs e)
        {
            CallSessionWindow window = sender as CallSessionWindow;
            if (window != null)
                UpdatePosition();
        }
        /// <summary>
        /// Marks the window closed so UpdatePosition returns early, and stops the timer if one was
        /// created.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            mAction = null;
            mIsClosed = true;
            timer?.Stop();
        }
        /// <summary>
        /// Starts the given margin animation on the content grid and remembers it, which switches
        /// UpdatePosition into its animated layout.
        /// </summary>
        public void RunGridThicknessAnimation(ThicknessAnimation action)
        {
            if (mContent != null)
            {
                mContent.BeginAnimation(Grid.MarginProperty, action);
                mAction = action;
            }
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the running margin animation and returns the grid
        /// to its base margin.
        /// </summary>
        public void EndThicknessScroll()
        {
            mAction = null; // 执行了关闭之前的滑出动画
            if (mContent != null)
            {
                mContent.BeginAnimation(Grid.MarginProperty, mAction);
            }
        }

        /// <summary>
        /// One notice. borderName doubles as the WPF Name of the border that displays it.
        /// </summary>
        private class UserReminder
        {
            public string borderName { get; set; }
            public string name { get; set; }
            public DateTime date { get; set; }
            public string reminderType { get; set; }
        }


    }
}
