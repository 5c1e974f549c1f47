/*
 * Places a borderless, non-resizable black window over a target element and keeps it there. The
 * constructor subscribes to three events: the owner's moves, the target's size changes and the
 * target's visibility changes. Moves and resizes call OnSizeLocationChanged, and visibility
 * changes show or hide the overlay. The Closed handler detaches all three.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenmeVex.View
{
    /// <summary>
    /// 盖在某个界面元素（placementTarget）上方的无边框窗口，里面的 CameraBorder 放本地摄像头预览（原生窗口元素，
    /// 放在 WPF 界面里会盖住其它元素），窗口跟随目标的位置和大小
    /// </summary>
    public class WindowOverlay : Window
    {
        private FrameworkElement mPlacementTarget;

        public Border CameraBorder { get; private set; } = new Border();

        public WindowOverlay(FrameworkElement placementTarget, Window owner)
        {
            mPlacementTarget = placementTarget;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            Background = Brushes.Black;
            Content = CameraBorder;
            // The handlers are kept in locals so that the Closed handler can unsubscribe the same
            // delegate instances.
            EventHandler ownerMoved = (sender, e) => OnSizeLocationChanged();
            SizeChangedEventHandler targetSized = (sender, e) => OnSizeLocationChanged();
            DependencyPropertyChangedEventHandler targetVisibleChanged = (sender, e) =>
            {
                if (mPlacementTarget.IsVisible)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            };
            if (owner != null)
            {
                if (owner.IsLoaded)
                {
                    Owner = owner;
                }
                owner.LocationChanged += ownerMoved;
            }
            mPlacementTarget.SizeChanged += targetSized;
            mPlacementTarget.IsVisibleChanged += targetVisibleChanged;
            // 关闭后不再跟随目标：页面再次显示时（再次进入视频设置）不能 Show 已关闭的窗口
            Closed += (sender, e) =>
            {
                if (owner != null)
                {
                    owner.LocationChanged -= ownerMoved;
                }
                mPlacementTarget.SizeChanged -= targetSized;
                mPlacementTarget.IsVisibleChanged -= targetVisibleChanged;
            };
        }

        /// <summary>
        /// Hides Window.Show, so it only runs when called through a WindowOverlay reference, such
        /// as from the visibility handler; it positions the window before it appears.
        /// </summary>
        public new void Show()
        {
            OnSizeLocationChanged();
            base.Show();
        }

        public void OnSizeLocationChanged()
        {
            PresentationSource source = PresentationSource.FromVisual(mPlacementTarget);
            // When the target is not connected to a displayed window there is no presentation
            // source, and the previous bounds are kept.
            if (source == null)
            {
                return;
            }
            // PointToScreen gives device pixels, while Left, Top, Width and Height are in
            // device-independent units; at 150% scaling, the screen point (300, 150) becomes (200,
            // 100).
            Matrix toDevice = source.CompositionTarget.TransformFromDevice;
            Point topLeft = toDevice.Transform(mPlacementTarget.PointToScreen(new Point(0, 0)));
            Point bottomRight = toDevice.Transform(mPlacementTarget.PointToScreen(new Point(mPlacementTarget.ActualWidth, mPlacementTarget.ActualHeight)));
            Left = topLeft.X;
            Top = topLeft.Y;
            // Clamped at zero so a collapsed or inverted target never yields a negative size.
            Width = Math.Max(0, bottomRight.X - topLeft.X);
            Height = Math.Max(0, bottomRight.Y - topLeft.Y);
        }
    }
}
