// Stands in for the window classes of the maker's WPF control library UICommons (not served by any registry):
// OWindow (the program's window base), WindowResizer (resize/drag of borderless windows), VideoTipWin (the
// transparent top window that carries the video cells' tips above the native video) and OLayoutCellPopWindow.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace UICommons.Base
{
    // UICommons.Window 是个命名空间，这里的 Window 指 WPF 的窗口类
    using Window = global::System.Windows.Window;

    public class OWindow : Window
    {
        public OWindow()
        {
            Loaded += OnLoaded;
            Closed += (s, e) => IsClosed = true;
            Closed += OnClosed;
        }

        // isSave：原库用来记住窗口位置；程序只传 false
        public OWindow(string name, bool isSave) : this()
        {
            Name = name;
        }

        public bool IsClosed { get; private set; }

        public bool IsShowing => !IsClosed && IsVisible;

        public new virtual void Show()
        {
            base.Show();
        }

        public new virtual void Close()
        {
            base.Close();
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnClosed(object sender, EventArgs e)
        {
        }
    }

    /// <summary>
    /// 无边框窗口的拖动与缩放：边缘元素以名字（left, topRight, ...）表示方向
    /// </summary>
    public class WindowResizer
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_SIZE = 0xF000;

        private readonly Window mWindow;

        public WindowResizer(Window window)
        {
            mWindow = window;
        }

        public void resizeWindow(object sender)
        {
            int direction = GetDirection(sender);
            if (direction == 0 || Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            IntPtr hwnd = new WindowInteropHelper(mWindow).Handle;
            Win32.ReleaseCapture();
            Win32.SendMessage(hwnd, WM_SYSCOMMAND, SC_SIZE + direction, 0);
        }

        public void displayResizeCursor(object sender)
        {
            switch (GetDirection(sender))
            {
                case 1:
                case 2:
                    mWindow.Cursor = Cursors.SizeWE;
                    break;
                case 3:
                case 6:
                    mWindow.Cursor = Cursors.SizeNS;
                    break;
                case 4:
                case 8:
                    mWindow.Cursor = Cursors.SizeNWSE;
                    break;
                case 5:
                case 7:
                    mWindow.Cursor = Cursors.SizeNESW;
                    break;
            }
        }

        public void resetCursor()
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                mWindow.Cursor = Cursors.Arrow;
            }
        }

        public void dragWindow()
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                mWindow.DragMove();
            }
        }

        // WMSZ_LEFT .. WMSZ_BOTTOMRIGHT
        private static int GetDirection(object sender)
        {
            switch ((sender as FrameworkElement)?.Name)
            {
                case "left": return 1;
                case "right": return 2;
                case "top": return 3;
                case "topLeft": return 4;
                case "topRight": return 5;
                case "bottom": return 6;
                case "bottomLeft": return 7;
                case "bottomRight": return 8;
                default: return 0;
            }
        }
    }

    /// <summary>
    /// 视频区上方的透明顶层窗口（原生视频窗口会盖住 WPF 内容，提示文字放在这里）。
    /// 跟随父元素的位置与大小，按 InitGrid 的倍数划分网格，各单元格把提示放进对应格子。
    /// </summary>
    public class VideoTipWin : OWindow
    {
        private readonly FrameworkElement mParentFe;
        private readonly Grid mGrid = new Grid();

        public VideoTipWin(string name, FrameworkElement parentFe)
        {
            Name = name;
            mParentFe = parentFe;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            Content = mGrid;
            Owner = Window.GetWindow(parentFe);
            if (Owner != null)
            {
                Owner.LocationChanged += (s, e) => FollowParent();
                Owner.SizeChanged += (s, e) => FollowParent();
                Owner.StateChanged += (s, e) => FollowParent();
            }
            parentFe.SizeChanged += (s, e) => FollowParent();
            ContentRendered += (s, e) => FollowParent();
        }

        public void InitGrid(int multiple)
        {
            mGrid.RowDefinitions.Clear();
            mGrid.ColumnDefinitions.Clear();
            for (int i = 0; i < multiple; i++)
            {
                mGrid.RowDefinitions.Add(new RowDefinition());
                mGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        internal void AddTip(UIElement tip)
        {
            if (!mGrid.Children.Contains(tip))
            {
                mGrid.Children.Add(tip);
            }
        }

        internal void RemoveTip(UIElement tip)
        {
            mGrid.Children.Remove(tip);
        }

        private void FollowParent()
        {
            if (IsClosed || !mParentFe.IsVisible || PresentationSource.FromVisual(mParentFe) == null)
            {
                return;
            }
            Point topLeft = mParentFe.PointToScreen(new Point(0, 0));
            Matrix toDevice = PresentationSource.FromVisual(mParentFe).CompositionTarget.TransformToDevice;
            Left = topLeft.X / toDevice.M11;
            Top = topLeft.Y / toDevice.M22;
            Width = mParentFe.ActualWidth;
            Height = mParentFe.ActualHeight;
        }
    }

    /// <summary>
    /// 贴在某个视频单元格上的弹出窗口，内容由子类 CreatePopWinContent 给出
    /// </summary>
    public abstract class OLayoutCellPopWindow : OWindow
    {
        protected FrameworkElement mParentFe;

        protected OLayoutCellPopWindow(string name, OLayoutCell cell, bool defaultDisplay)
        {
            Name = name;
            mParentFe = cell;
            ShowInTaskbar = false;
            Owner = Window.GetWindow(cell);
            Content = CreatePopWinContent();
            if (defaultDisplay)
            {
                Show();
            }
        }

        protected abstract FrameworkElement CreatePopWinContent();
    }
}
