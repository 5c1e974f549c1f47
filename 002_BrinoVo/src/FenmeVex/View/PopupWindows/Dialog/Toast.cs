/*
 * Borderless, transparent window that does not take focus and shows one wrapped white message on a
 * dark rounded background, then closes itself when a timer fires. CreateToast builds it and
 * attaches an owner if that owner is loaded. PlaceOn then positions it against the owner or the
 * work area; it needs the toast's real size, so it is called after Show.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace FenmeVex.View.PopupWindows.Dialog
{
    /// <summary>
    /// 窗口内的短暂提示：无边框小窗口（RootBorder 里一行文字 HintTb），显示 time 毫秒后自己关闭
    /// </summary>
    public class Toast : Window
    {
        public Border RootBorder { get; private set; }
        public TextBlock HintTb { get; private set; }
        /// <summary>
        /// Chooses the anchor in PlaceOn; ScreenCenter ignores the owner.
        /// </summary>
        public ToastLocation Location { get; private set; }
        /// <summary>
        /// 离所属窗口边缘的距离（Top/Bottom 时）
        /// </summary>
        public double EdgeMargin { get; private set; }

        private readonly DispatcherTimer mTimer = new DispatcherTimer();

        private Toast(string message, ToastLocation location, long time, double edgeMargin)
        {
            Location = location;
            EdgeMargin = edgeMargin;
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            // Shown without activation, so the user's current window keeps keyboard input.
            ShowActivated = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            HintTb = new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White };
            RootBorder = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0xCC, 0x33, 0x33, 0x33)),
                CornerRadius = new CornerRadius(4),
                Padding = new Thickness(16, 8, 16, 8),
                Child = HintTb
            };
            Content = RootBorder;
            // time is in milliseconds; for example, 2000 gives the two-second toast of ShowShort.
            mTimer.Interval = TimeSpan.FromMilliseconds(time);
            mTimer.Tick += (sender, e) =>
            {
                mTimer.Stop();
                Close();
            };
            // The countdown starts on Loaded rather than at construction, so a toast that is built
            // but never shown does not close by timer; Tick stops the timer before closing, so it
            // fires once.
            Loaded += (sender, e) => mTimer.Start();
        }

        public static Toast CreateToast(Window owner, string message, ToastLocation location, long time, double edgeMargin)
        {
            Toast toast = new Toast(message, location, time, edgeMargin);
            // An owner that is not loaded is skipped, because WPF rejects an owner window that has
            // not been shown.
            if (owner != null && owner.IsLoaded)
            {
                toast.Owner = owner;
            }
            return toast;
        }

        /// <summary>
        /// 在 owner 上显示 2 秒的提示
        /// </summary>
        public static void ShowShort(Window owner, string message, ToastLocation location)
        {
            Toast toast = CreateToast(owner, message, location, 2000, 32);
            toast.Show();
            // Placed after Show, so ActualWidth and ActualHeight reflect the measured text.
            toast.PlaceOn(owner);
        }

        /// <summary>
        /// 按 Location 摆到 owner（或屏幕）上
        /// </summary>
        public void PlaceOn(Window owner)
        {
            // Forces a layout pass, so the size read next is current.
            UpdateLayout();
            double width = ActualWidth;
            double height = ActualHeight;
            // Falls back to centring on the work area; for example, a 200×40 toast on a 1920×1040
            // work area lands at Left 860 and Top 500.
            if (owner == null || Location == ToastLocation.ScreenCenter || owner.WindowState == WindowState.Minimized)
            {
                Left = (SystemParameters.WorkArea.Width - width) / 2;
                Top = (SystemParameters.WorkArea.Height - height) / 2;
                return;
            }
            // A maximized window's Left and Top keep their restored values, so 0 is used in their
            // place as the screen origin.
            double ownerLeft = owner.WindowState == WindowState.Maximized ? 0 : owner.Left;
            double ownerTop = owner.WindowState == WindowState.Maximized ? 0 : owner.Top;
            Left = ownerLeft + (owner.ActualWidth - width) / 2;
            switch (Location)
            {
                case ToastLocation.Top:
                    Top = ownerTop + EdgeMargin;
                    break;
                case ToastLocation.Bottom:
                    // Example: an owner at Top 100 with height 600, a toast 40 high and EdgeMargin
                    // 32 give Top = 100 + 600 − 40 − 32 = 628.
                    Top = ownerTop + owner.ActualHeight - height - EdgeMargin;
                    break;
                default:
                    Top = ownerTop + (owner.ActualHeight - height) / 2;
                    break;
            }
        }
    }
}
