/*
 * Movable, resizable frame that marks the screen region to share. Whenever the window resizes,
 * updateCaptureRec converts share_grid's on-screen area to device pixels, stores it on the
 * AnnotationService and passes it to the Nemo service. Dragging by the title bar pauses screen
 * capture during the move. On the next mouse move with the button up, it re-sends the region and
 * restarts capture, unless ContentService reports capture as paused.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace FenmeVex.View.CallWindows {  
    /// <summary>
	/// RegionCaptureWindows.xaml 的交互逻辑
	/// </summary>
	public partial class RegionCaptureWindows : Window {

        private static log4net.ILog log = log4net.LogManager.GetLogger("RegionCaptureWindows");

        /// <summary>
        /// Handles edge resizing and dragging for the Resize, cursor and Drag handlers below.
        /// </summary>
        public UICommons.Base.WindowResizer resizer;
        public RegionCaptureWindows(){
            InitializeComponent();
            resizer = new UICommons.Base.WindowResizer(this);
        }
        
        private void RegionCaptureWindows_MouseDown(object sender, MouseButtonEventArgs e){
            if (e.ChangedButton == MouseButton.Left && Mouse.LeftButton == MouseButtonState.Pressed){
                
                // Resizing is switched off while DragMove runs, which returns when the button is
                // released, and the previous mode is restored afterwards.
                ResizeMode temp = this.ResizeMode;
                if (this.ResizeMode != ResizeMode.NoResize){
                    this.ResizeMode = ResizeMode.NoResize;
                }
                this.UpdateLayout();
                DragMove();
                if (this.ResizeMode != temp){
                    this.ResizeMode = temp;
                }
                this.UpdateLayout();
            }
        }
        
        
        private IntPtr captureWinHandleIntPtr = IntPtr.Zero;

        public IntPtr CaptureWinHandleIntPtr
        {
            get
            {
                // The handle is zero until the window's native handle exists; because only a
                // non-zero value is kept, early reads query again instead of caching zero.
                if (captureWinHandleIntPtr == IntPtr.Zero)
                {
                    captureWinHandleIntPtr = new System.Windows.Interop.WindowInteropHelper(this).Handle;
                }
                return captureWinHandleIntPtr;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e){
            updateCaptureRec();
        }
        public void updateCaptureRec()
        {
            // Before the window loads, share_grid has no layout or screen position to measure.
            if (!this.IsLoaded) return;
            FenmeVex.Service.AnnotationService.GetService().RectAnotation = CaptureRegion();
            VellaLix.Service.NemoServiceFactory.getNemoService().UpdateRegionalCaptureArea(FenmeVex.Service.AnnotationService.GetService().RectAnotation);
        }

        public Rectangle CaptureRegion()
        {
            Rectangle rect = Screen.FromHandle(this.CaptureWinHandleIntPtr).Bounds;
            float dpiX = 1, dpiY = 1;
            using (Graphics gr = Graphics.FromHwnd(this.CaptureWinHandleIntPtr))
            {
                // Scales from device-independent units (96 per inch) to pixels; at 144 DPI the
                // factor is 1.5, so a 400x300 grid gives 600x450.
                dpiX = gr.DpiX / 96;
                dpiY = gr.DpiY / 96;
            }
            Rectangle rc = new Rectangle();
            rc.Width = (int)(share_grid.ActualWidth * dpiX);
            rc.Height = (int)(share_grid.ActualHeight * dpiY);
            // PointToScreen already returns device pixels, so the origin is used without scaling.
            Point p = share_grid.PointToScreen(new Point(0, 0));
            rc.X = (int)p.X;
            rc.Y = (int)p.Y;
            return rc;
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }
        
        private void Resize(object sender, MouseButtonEventArgs e){
            resizer.resizeWindow(sender);
        }

        private void DisplayResizeCursor(object sender, System.Windows.Input.MouseEventArgs e){
            resizer.displayResizeCursor(sender);
        }

        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e){
            resizer.resetCursor();
        }
        private void Drag(object sender, MouseButtonEventArgs e){
            resizer.dragWindow();
        }

        /// <summary>
        /// True while this window has paused capture for a title-bar drag, which limits each drag
        /// to one pause call and one restart call.
        /// </summary>
        private bool capturePause = false;

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (!capturePause)
                {
                    capturePause = true;
                    VellaLix.Service.NemoServiceFactory.getNemoService().pauseScreenCapture();
                }
                DragMove();
            }
            else
            {
                // If ContentService reports a pause, capturePause stays set, so the restart is
                // tried again on later moves.
                if (!FenmeVex.Service.ContentService.GetService().IsScreenCapturePaused)
                {
                    if (capturePause)
                    {
                        // The region is updated before restarting, so capture resumes at the
                        // window's new position.
                        updateCaptureRec();
                        VellaLix.Service.NemoServiceFactory.getNemoService().startScreenCapture();
                        capturePause = false;
                    }
                }
            }
        }
    }
}
