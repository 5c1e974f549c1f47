/*
 * Translator-channel popup kept centered near the bottom of its owner window. SetOwner makes the
 * given window the owner, subscribes to its move, resize, visibility and state events, and places
 * the popup at once; each of those events reruns updatePosition. SetFullScreen only records
 * whether a maximized owner is measured by the full screen or the working area, and the choice
 * takes effect on the next reposition. Closing unsubscribes those events, drops the owner
 * reference and clears DataContext.
 */
using FenmeVex.View;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Drawing;
using UICommons.Base;
using PresentationSource = System.Windows.PresentationSource;
using Point = System.Windows.Point;
using Screen = System.Windows.Forms.Screen;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// TranlatorChannelPopWin.xaml 的交互逻辑
    /// </summary>
    public partial class TranlatorChannelPopWin : OWindow
    {
        private int oriWidth = 194;
        private int oriHeight = 36;

        private UIElement mPlacementTarget = null;
        private Window mParent = null;

        private bool mIsParentFullScreen = false;

        private int mOffsetX = 0;
        private int mOffsetY = 0;
        /// <summary>
        /// No owner is attached here; the popup follows a window only after SetOwner is called.
        /// </summary>
        public TranlatorChannelPopWin(System.ComponentModel.INotifyPropertyChanged viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OWindow_Closed(object sender, EventArgs e)
        {
            if (null != mParent)
            {
                // Detaches from the owner so its later moves and resizes no longer reach this
                // closed popup.
                mParent.LocationChanged -= mParent_LocationChanged;
                mParent.SizeChanged -= mParent_SizeChanged;
                mParent.IsVisibleChanged -= mParent_IsVisibleChanged;
                mParent.StateChanged -= mParent_StateChanged;
                mParent = null;
                // Cleared only when an owner had been set, since it sits inside the null check.
                this.DataContext = null;
            }
        }

        public void SetOwner(Window owner)
        {
            if (null != owner)
            {
                Owner = owner;

                mParent = Owner;

                mParent.LocationChanged += mParent_LocationChanged;
                mParent.SizeChanged += mParent_SizeChanged;
                mParent.IsVisibleChanged += mParent_IsVisibleChanged;
                mParent.StateChanged += mParent_StateChanged;

                // Places the popup immediately rather than on the owner's first event.
                updatePosition(owner);
            }
        }

        private void mParent_LocationChanged(object sender, EventArgs e)
        {
            updatePosition(mParent);
        }

        private void mParent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            updatePosition(mParent);
        }

        private void mParent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Mirrors the owner's visibility only once this window has loaded.
            if(IsLoaded)
                Visibility = mParent.Visibility;
        }

        private void mParent_StateChanged(object sender, EventArgs e)
        {
            // Skipped while minimized; the next state change out of minimized repositions.
            if (mParent.WindowState != WindowState.Minimized)
            {
                updatePosition(mParent);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        #region 跟随主窗体移动

        private void updatePosition(Window win)
        {
            if (null != win)
            {
                // Owner bounds in device-independent units, truncated to int.
                Rectangle parentRc = new Rectangle((int)win.Left, (int)win.Top, (int)win.Width, (int)win.Height);

                if (win.WindowState == WindowState.Maximized)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(win);

                    // When maximized, measure the monitor holding the owner; its rectangles are in
                    // device pixels.
                    Screen screen = Screen.FromHandle(helper.Handle);

                    if (!mIsParentFullScreen)
                    {
                        parentRc = screen.WorkingArea;
                    }
                    else
                    {
                        parentRc = screen.Bounds;
                    }

                    System.Windows.Media.Matrix m;

                    PresentationSource source = PresentationSource.FromVisual(win);
                    if (null != source)
                    {
                        // Pixel-to-DIP conversion, for example 1920 pixels at 150% becomes 1280
                        // units.
                        m = source.CompositionTarget.TransformFromDevice;

                        Point corner = new Point(parentRc.Left, parentRc.Top);
                        Point corner1 = new Point(parentRc.Right, parentRc.Bottom);

                        Point transformedDpi = m.Transform(corner);
                        Point transformedDpi1 = m.Transform(corner1);

                        parentRc.X = (int)transformedDpi.X;
                        parentRc.Y = (int)transformedDpi.Y;
                        parentRc.Width = (int)(transformedDpi1.X - transformedDpi.X);
                        parentRc.Height = (int)(transformedDpi1.Y - transformedDpi.Y);
                    }
                }

                // Fixed offsets from the owner's bottom and horizontal center. For an owner at
                // (100,50) sized 1000x700, this gives Left = 100 + 500 - 89 = 511 and Top = 50 +
                // 700 - 124 = 626.
                mOffsetY = parentRc.Height - 124;
                mOffsetX = parentRc.Width / 2 - 89;

                double windowLeft = parentRc.Left;
                double windowTop = parentRc.Top;

                Left = windowLeft + mOffsetX;
                Top = windowTop + mOffsetY;
            }
        }

        public void SetFullScreen(bool fullScreen)
        {
            // Only stores the flag; the position changes on the next owner event that calls
            // updatePosition.
            mIsParentFullScreen = fullScreen;
        }
        #endregion
    }
}
