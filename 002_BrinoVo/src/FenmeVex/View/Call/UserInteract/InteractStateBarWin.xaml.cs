/*
 * Keeps interaction prompt bars stacked in the container_stkp panel and places this window
 * relative to an owner window. Callers add or re-show a bar, remove it either by instance or by
 * its Tag string, look it up by Tag, or clear the whole panel. Any bar that already belongs to a
 * different parent is rejected. UpdatePositinByOwner puts the window at the owner's top-left plus
 * the given offsets. For a maximized owner it uses the screen rectangle instead, converted from
 * device pixels to DIPs.
 */
using FenmeVex.Controls;
using VellaLix;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using UICommons.Base;

namespace FenmeVex.View.Call.UserInteract
{
    /// <summary>
    /// InteractStateBarWin.xaml 的交互逻辑
    /// </summary>
    public partial class InteractStateBarWin : OWindow
    {
        public InteractStateBarWin()
        {
            InitializeComponent();
        }

        #region 对外公布方法

        /// <summary>
        /// 添加一个交互提示到StackPanel中
        /// </summary>
        /// <param name="bar">要添加的交互提示</param>
        /// <returns>是否添加成功</returns>
        public bool AddOrShowInteractStateBar(InteractStateBar bar)
        {
            //参数不合法
            if (bar == null || (bar.Parent != null && bar.Parent != container_stkp))
            {
                // A WPF element can have only one parent, so adding a bar owned by another
                // container would throw; returning false avoids that.
                return false;
            }
            //容器中已存在，仅显示提示,不会重复添加
            if (container_stkp.Children.Contains(bar))
            {
                // Adding an existing child again would throw, so an already present bar is only
                // made visible, possibly after being hidden.
                bar.Visibility = Visibility.Visible;
                return true;
            }
            //添加并显示提示
            bar.Margin = new Thickness(0, 3, 0, 3);
            // The margin gives 3 DIP of space above and below each stacked bar.
            container_stkp.Children.Add(bar);
            return true;
        }

        /// <summary>
        /// 从StackPanal移除一个交互提示
        /// </summary>
        /// <param name="bar">要移除的交互提示</param>
        /// <returns>是否移除成功</returns>
        public bool RemoveInteractStateBar(InteractStateBar bar)
        {
            //参数不合法或者提示条控件不在容器内
            if (bar == null || (bar.Parent != null && bar.Parent != container_stkp) ||
                container_stkp.Children?.Contains(bar) != true)
            {
                // The `?.` together with `!= true` treats a null Children collection the same as a
                // bar that is not found.
                return false;
            }
            container_stkp.Children.Remove(bar);
            return true;
        }

        /// <summary>
        /// 根据控件的Tag从StackPanal移除一个交互提示
        /// </summary>
        /// <param name="tagName"></param>
        /// <returns></returns>
        public bool RemoveInteractStateBar(string tagName)
        {
            // The Tag lookup can return null when no bar has that tag, and then the method returns
            // false.
            var bar = FindChildBarByTagName(tagName);
            //参数不合法或者提示条控件不在容器内
            if (bar == null || (bar.Parent != null && bar.Parent != container_stkp) ||
                container_stkp.Children?.Contains(bar) != true)
            {
                return false;
            }
            container_stkp.Children.Remove(bar);
            return true;
        }

        /// <summary>
        /// 根据红Tag查找指定交互提示
        /// </summary>
        /// <param name="tagName">Tag值</param>
        /// <returns>查找结果</returns>
        public InteractStateBar FindChildBarByTagName(string tagName)
        {
            foreach (var item in container_stkp.Children)
            {
                // Only the tagName argument is trimmed, not the Tag, and the first matching bar in
                // child order is returned. Bars whose Tag is null never match.
                if (item is InteractStateBar bar && bar.Tag?.ToString() == tagName.Trim())
                {
                    return bar;
                }
            }
            return null;
        }

        /// <summary>
        /// 移除容器里面的所有交互提示
        /// </summary>
        public void ClearAllInteractStateBar()
        {
            // Removes every bar at once, including hidden ones.
            container_stkp.Children?.Clear();
        }

        /// <summary>
        /// 根据父窗口位置和要偏移的大小设置交互提示的位置
        /// </summary>
        /// <param name="win"></param>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public void UpdatePositinByOwner(Window win,int offsetX,int offsetY)
        {
            if (win == null)
            {
                // With no owner the window keeps its current position.
                return;
            }
            // In the normal state the owner's own Left/Top, which are DIPs, are cut to whole
            // numbers.
            var rect = new System.Drawing.Rectangle((int)win.Left, (int)win.Top, (int)win.Width, (int)win.Height);
            //处理最大化的情况，最大化需要获取相应的宽高
            if (win.WindowState == WindowState.Maximized)
            {
                var handle = new WindowInteropHelper(win);
                var screen = System.Windows.Forms.Screen.FromHandle(handle.Handle);
                //考虑FullScreenWindow
                if (!mIsParentFullScreen)
                {
                    // For a maximized window, WPF reports the restore position in Left/Top. The
                    // screen's working area, which excludes the taskbar, is used instead.
                    rect = screen.WorkingArea;
                }
                else//FullScreenWindow为全屏不考虑任务栏
                {
                    // In full-screen mode the taskbar is ignored, so the whole screen bounds are
                    // used.
                    rect = screen.Bounds;
                }
                //坐标进行dip映射
                Matrix matrix;
                // Screen rectangles are in device pixels. At 150% DPI a 1920x1040 working area
                // becomes 1280x693 DIPs. Without a presentation source the pixel values are kept.
                var source = PresentationSource.FromVisual(win);
                if (source != null)
                {
                    matrix = source.CompositionTarget.TransformFromDevice;
                    Point p1 = new Point(rect.Left, rect.Top);
                    Point p2 = new Point(rect.Right, rect.Bottom);
                    var nP1 = matrix.Transform(p1);
                    var nP2 = matrix.Transform(p2);
                    rect.X = (int)nP1.X;
                    rect.Y = (int)nP1.Y;
                    rect.Width = (int)(nP2.X - nP1.X);
                    rect.Height = (int)(nP2.Y - nP1.Y);
                }
            }
            //需要一个偏移量
            var left = rect.Left;
            var top = rect.Top;
            // Example: an owner left edge of 100 with offsetX 20 puts this window at Left 120.
            Left = left + offsetX;
            Top = top + offsetY;
        } 
        #endregion

        #region 私有属性

        /// <summary>
        /// Picks screen bounds over working area for maximized owners. It starts as false.
        /// </summary>
        private bool mIsParentFullScreen = false;
        private int mOffsetX = 0;
        private int mOffsetY = 0; 

        #endregion
    }
}
