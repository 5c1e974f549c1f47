/*
 * A transparent, non-activating window that floats a child element over video. It is placed
 * against a target element, the maximized screen area or the parent window's bounds. SetPosition
 * stores offsets, size and alignment, and UpdatePosition applies them; the parent's move, resize
 * and state events run the placement again, and the label closes with the parent. Width and height
 * stay zero until a non-zero size is given.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// 浮在会中视频上的标签小窗(如字幕)：按 SetPosition 给的偏移、大小和对齐，贴在目标元素(或父窗口)上，随父窗口移动
    /// </summary>
    public class VideoLabel : Window
    {
        private readonly Window mParent;
        private readonly Grid mContent = new Grid();
        private int mOffsetX = 0;
        private int mOffsetY = 0;
        private int mW = 0;
        private int mH = 0;
        private HorizontalAlignment mHorizontalAlignment = HorizontalAlignment.Center;
        private VerticalAlignment mVerticalAlignment = VerticalAlignment.Center;
        private UIElement mPlacementTarget = null;
        private bool mIsParentFullScreen = false;
        private bool mIsClosed = false;
        private ThicknessAnimation mAction = null;

        public VideoLabel(Window owner, Window parent)
        {
            mParent = parent;
            // The owner can differ from the parent being tracked; without one, the parent also
            // becomes the owner.
            Owner = owner ?? parent;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            Content = mContent;
            Width = 0;
            Height = 0;
            // Marking the window closed stops later parent events from repositioning it.
            Closed += (s, e) => { mIsClosed = true; mAction = null; };
            mParent.LocationChanged += (s, e) => UpdatePosition();
            mParent.SizeChanged += (s, e) => UpdatePosition();
            mParent.StateChanged += (s, e) => UpdatePosition();
            mParent.Closed += (s, e) => Close();
        }

        public void SetChild(UIElement child)
        {
            mContent.Children.Clear();
            if (child != null)
            {
                mContent.Children.Add(child);
            }
        }

        /// <summary>
        /// This only stores the flag; it takes effect on the next UpdatePosition, whereas the
        /// page-turn windows reposition at once.
        /// </summary>
        public void SetParentFullScreenState(bool isFullScreen)
        {
            mIsParentFullScreen = isFullScreen;
        }

        public void SetPosition(int x_offset, int y_offset, int w, int h,
            HorizontalAlignment ha, VerticalAlignment va, UIElement placementTarget = null,
            bool doNotUpdate = false)
        {
            mOffsetX = x_offset;
            mOffsetY = y_offset;
            mW = w;
            mH = h;
            mHorizontalAlignment = ha;
            mVerticalAlignment = va;
            mPlacementTarget = placementTarget;
            // With doNotUpdate, placement waits for a later UpdatePosition call or parent event.
            if (!doNotUpdate)
            {
                UpdatePosition();
            }
        }

        public void UpdatePosition()
        {
            if (mIsClosed || mW == 0 || mH == 0)
            {
                return;
            }
            // While a scroll animation is set, the width is kept; a new mW applies only after
            // EndThicknessScroll and another update.
            if (mAction == null)
            {
                Width = mW;
            }
            Height = mH;

            Rect area;
            FrameworkElement target = mPlacementTarget as FrameworkElement;
            // A target is used only while it has a presentation source, because PointToScreen
            // would throw otherwise. Without one, placement falls back to the parent.
            if (target != null && PresentationSource.FromVisual(target) != null)
            {
                Point topLeft = target.PointToScreen(new Point(0, 0));
                Matrix fromDevice = PresentationSource.FromVisual(target).CompositionTarget.TransformFromDevice;
                // PointToScreen returns device pixels; TransformFromDevice converts them to the
                // units used by Left and Top, so at 150% scaling 300 becomes 200.
                topLeft = fromDevice.Transform(topLeft);
                area = new Rect(topLeft.X, topLeft.Y, target.ActualWidth, target.ActualHeight);
            }
            else if (mParent.WindowState == WindowState.Maximized)
            {
                area = mIsParentFullScreen
                    ? new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight)
                    : SystemParameters.WorkArea;
            }
            else
            {
                area = new Rect(mParent.Left, mParent.Top, mParent.ActualWidth, mParent.ActualHeight);
            }

            // Left, Top and Stretch alignment keep the area's edge. Centre example: an area at
            // left 0 with width 1000 and a 400-wide label gives left 300, and the x offset is
            // added after that.
            double left = area.Left;
            if (mHorizontalAlignment == HorizontalAlignment.Center)
            {
                left = area.Left + (area.Width - Width) / 2;
            }
            else if (mHorizontalAlignment == HorizontalAlignment.Right)
            {
                left = area.Right - Width;
            }
            double top = area.Top;
            if (mVerticalAlignment == VerticalAlignment.Center)
            {
                top = area.Top + (area.Height - Height) / 2;
            }
            else if (mVerticalAlignment == VerticalAlignment.Bottom)
            {
                top = area.Bottom - Height;
            }
            Left = left + mOffsetX;
            Top = top + mOffsetY;
        }

        /// <summary>
        /// 只改大小和放置目标，位置规则不变
        /// </summary>
        public void SetSize(int w, int h, UIElement placementTarget)
        {
            mW = w;
            mH = h;
            mPlacementTarget = placementTarget;
            UpdatePosition();
        }

        /// <summary>
        /// 字幕滚动
        /// </summary>
        public void RunGridThicknessAnimation(ThicknessAnimation action)
        {
            // The animation is recorded so that UpdatePosition stops resetting the window width
            // while the content scrolls.
            mContent.BeginAnimation(Grid.MarginProperty, action);
            mAction = action;
        }

        public void EndThicknessScroll()
        {
            mAction = null;
            // Passing null removes the animation, and the margin returns to its base value.
            mContent.BeginAnimation(Grid.MarginProperty, null);
        }
    }
}
