/*
 * Hosts OverlayChild in a separate borderless transparent window that is owned by the hosting
 * window and kept over this control's screen rectangle. Loaded attaches to the parent window once;
 * afterwards parent moves, parent state changes and layout passes reposition or show and hide the
 * overlay window, and closing the parent closes it. The overlay is shown only while this control
 * is visible and the parent is not minimised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FenmeVex.Controls
{
    /// <summary>
    /// 把 OverlayChild 放进一个透明的无边框窗口，盖在内容(如原生视频窗口)之上，绕开 WPF 与 Win32 的空域问题；
    /// 窗口跟随本控件的位置和大小
    /// </summary>
    public class AirspaceOverlay : ContentControl
    {
        /// <summary>
        /// Changing OverlayChild only swaps the overlay window's content.
        /// </summary>
        public static readonly DependencyProperty OverlayChildProperty = DependencyProperty.Register(
            "OverlayChild", typeof(UIElement), typeof(AirspaceOverlay), new PropertyMetadata(null, onOverlayChildChanged));

        /// <summary>
        /// Created in the constructor but shown only once attach has found a parent; ShowActivated
        /// false keeps focus in the parent when it appears.
        /// </summary>
        public readonly Window _transparentInputWindow;
        /// <summary>
        /// Null until attach succeeds; both update methods return early while it is null.
        /// </summary>
        private Window mParentWindow;

        public AirspaceOverlay()
        {
            _transparentInputWindow = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                ShowInTaskbar = false,
                ShowActivated = false
            };
            // Loaded can fire more than once, e.g. when the control is re-added to the tree;
            // attach ignores repeats for the same parent.
            Loaded += (s, e) => attach();
            // LayoutUpdated fires after any layout pass on the dispatcher, not just this
            // control's, so repositioning runs often and relies on the early checks inside.
            LayoutUpdated += (s, e) => updateOverlayPosition();
            IsVisibleChanged += (s, e) => updateOverlayVisibility();
        }

        public UIElement OverlayChild
        {
            get { return (UIElement)GetValue(OverlayChildProperty); }
            set { SetValue(OverlayChildProperty, value); }
        }

        private static void onOverlayChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AirspaceOverlay)d)._transparentInputWindow.Content = e.NewValue;
        }

        private void attach()
        {
            Window parent = Window.GetWindow(this);
            // The same parent again means its handlers are already hooked; returning avoids adding
            // them twice.
            if (parent == null || parent == mParentWindow)
            {
                return;
            }
            mParentWindow = parent;
            // As an owned window the overlay stays above the parent and is minimised with it.
            _transparentInputWindow.Owner = parent;
            parent.LocationChanged += (s, e) => updateOverlayPosition();
            parent.StateChanged += (s, e) => updateOverlayVisibility();
            parent.Closed += (s, e) => _transparentInputWindow.Close();
            updateOverlayVisibility();
        }

        private void updateOverlayVisibility()
        {
            if (mParentWindow == null)
            {
                return;
            }
            // E.g. parent minimised gives hidden; parent restored with the control visible gives
            // shown and repositioned.
            if (IsVisible && mParentWindow.WindowState != WindowState.Minimized)
            {
                _transparentInputWindow.Show();
                updateOverlayPosition();
            }
            else
            {
                _transparentInputWindow.Hide();
            }
        }

        private void updateOverlayPosition()
        {
            if (mParentWindow == null || !IsVisible || PresentationSource.FromVisual(this) == null)
            {
                return;
            }
            // PointToScreen yields device pixels while Window.Left and Top use device-independent
            // units, so the point is converted through TransformFromDevice; at 150% scaling a
            // device point (300, 150) becomes (200, 100).
            Point topLeft = PointToScreen(new Point(0, 0));
            Matrix fromDevice = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
            topLeft = fromDevice.Transform(topLeft);
            // Moving only when off by more than half a unit avoids re-setting Left and Top on
            // every layout pass for sub-pixel differences.
            if (Math.Abs(_transparentInputWindow.Left - topLeft.X) > 0.5 || Math.Abs(_transparentInputWindow.Top - topLeft.Y) > 0.5)
            {
                _transparentInputWindow.Left = topLeft.X;
                _transparentInputWindow.Top = topLeft.Y;
            }
            // ActualWidth and ActualHeight are already device-independent, so the size needs no
            // conversion and is copied on every call.
            _transparentInputWindow.Width = ActualWidth;
            _transparentInputWindow.Height = ActualHeight;
        }
    }
}
