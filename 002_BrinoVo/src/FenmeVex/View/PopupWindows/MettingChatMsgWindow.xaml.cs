/*
 * Chat-message popup that sits just above a toolbar of its owner window. The three-argument
 * constructor makes it owned by the given window, keeps the toolbar border, and subscribes to the
 * owner's move, resize, visibility and state events. Each of these events reruns updatePosition,
 * which computes the owner's rectangle and places the popup above the toolbar, 38 units to the
 * right of the toolbar's left edge. Clicking the message border raises OnMouseLeftButtonDown and
 * then hides the popup rather than closing it, so the same instance can be shown again.
 */
using FenmeVex.ViewModel.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// MettingChatMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MettingChatMsgWindow
    {
        

        /// <summary>
        /// Raised before the popup hides itself after a click on the message border.
        /// </summary>
        public Action OnMouseLeftButtonDown;

        private UIElement mPlacementTarget = null;
        private Window mParent = null;

        /// <summary>
        /// For a maximized owner, false measures the screen's working area and true its full
        /// bounds.
        /// </summary>
        private bool mIsParentFullScreen = false;

        /// <summary>
        /// Offsets from the owner rectangle's top-left corner, recomputed on every updatePosition
        /// call.
        /// </summary>
        private int mOffsetX = 0;
        private int mOffsetY = 0;

        private Border mCallSessionGToolBar = null;

        public MettingChatMsgWindow()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Chains to the parameterless constructor, so the XAML is loaded before SetOwner positions
        /// the window using its Height.
        /// </summary>
        public MettingChatMsgWindow(Window mParent, System.Windows.Controls.Border callSessionGToolBar, System.ComponentModel.INotifyPropertyChanged viewModel) : this()
        {
            SetOwner(mParent, callSessionGToolBar);
            DataContext = viewModel;
        }

        private void SetOwner(Window owner, Border callSessionGToolBar)
        {
            // A null toolbar keeps any earlier reference; with none at all, the toolbar point used
            // for placement stays at (0,0).
            if (null != callSessionGToolBar)
            {
                mCallSessionGToolBar = callSessionGToolBar;
            }

            if (null != owner)
            {
                Owner = owner;

                mParent = Owner;

                mParent.LocationChanged += mParent_LocationChanged;
                mParent.SizeChanged += mParent_SizeChanged;
                mParent.IsVisibleChanged += mParent_IsVisibleChanged;
                mParent.StateChanged += mParent_StateChanged;

                // Places the popup immediately instead of waiting for the owner's first event.
                updatePosition(mParent);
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
            // Mirrors the owner's visibility only after this window has loaded.
            if(IsLoaded)
                Visibility = mParent.Visibility;
        }

        private void mParent_StateChanged(object sender, EventArgs e)
        {
            // No repositioning while minimized; restoring or maximizing raises StateChanged again
            // and realigns it.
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
                // Start from the owner's own bounds in device-independent units, truncated to int.
                System.Drawing.Rectangle parentRc = new System.Drawing.Rectangle((int)win.Left, (int)win.Top, (int)win.Width, (int)win.Height);

                // For a maximized owner, the rectangle comes from the monitor holding the window
                // instead.
                if (win.WindowState == WindowState.Maximized)
                {
                    System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(win);

                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(helper.Handle);

                    if (!mIsParentFullScreen)
                    {
                        // Screen rectangles are in device pixels, hence the conversion below.
                        parentRc = screen.WorkingArea;
                    }
                    else
                    {
                        parentRc = screen.Bounds;
                    }

                    System.Windows.Media.Matrix m;

                    System.Windows.PresentationSource source = System.Windows.PresentationSource.FromVisual(win);
                    if (null != source)
                    {
                        // Converts pixels to device-independent units. At 150% scaling, a working
                        // area of 1920x1040 becomes 1280x693, because 1040/1.5 = 693.33,
                        // truncated.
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

                Point point1 = new Point(0, 0);
                // The toolbar's top-left corner in owner coordinates. If there is no toolbar, the
                // call is skipped and point1 stays (0,0).
                mCallSessionGToolBar?.TransformToVisual(mParent).TryTransform(new Point(0, 0), out point1);
                // Puts the popup's bottom edge on the toolbar's top. A toolbar at y=600 with a
                // Height of 40 gives an offset of 560.
                mOffsetY = (int)point1.Y - (int)Height;
                mOffsetX = (int)(point1.X) + 38;

                double windowLeft = parentRc.Left;
                double windowTop = parentRc.Top;

                // With the owner at Left 100 and the toolbar at x=20, Left becomes 100 + 20 + 38 =
                // 158.
                Left = windowLeft + mOffsetX;
                Top = windowTop + mOffsetY;
            }
        }



        #endregion

        private void Border_ChatMsg_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnMouseLeftButtonDown?.Invoke();

            // Hide keeps the window and its owner subscriptions for reuse.
            this.Hide();
        }
    }
}
