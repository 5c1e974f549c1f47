/*
 * Floating annotation toolbar that lets the user choose pencil, highlighter, eraser or mouse mode
 * and a colour, and reports these choices through the ButtonClicked and ColorChanged events. The
 * four tool toggles act as one radio group through ToggleButton_OnClick, and CurrentColor combines
 * the checked tool with mSelectedColor. Showing and hiding the toolbar also switches tools: shown
 * selects pencil (or restores the last tool after a save), hidden selects mouse. A pop-up colour
 * window opens on hover and is closed by a polling timer. Save hides the toolbar, captures the
 * rectangle given to SetAnnotationWinPosition from the screen and writes it as a PNG.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using log4net;
using FenmeVex.View;
using VellaLix.Service;

namespace FenmeVex.View
{
    public partial class AnnotationToolbar
    {
        /// <summary>
        /// 当前白板颜色
        /// </summary>
        public WhiteboardColorType CurrentColor
        {
            // Pencil gives the solid colours, highlighter the Light variants of the same four
            // colours, and eraser always White whatever colour is selected.
            get
            {
                if (pencilBtn.IsChecked == true)
                {
                    if (mSelectedColor == Colors.Yellow)
                    {
                        return WhiteboardColorType.Yellow;
                    }
                    if (mSelectedColor == Colors.Black)
                    {
                        return WhiteboardColorType.Black;
                    }
                    if (mSelectedColor == Colors.Blue)
                    {
                        return WhiteboardColorType.Blue;
                    }
                    if (mSelectedColor == Colors.Red)
                    {
                        return WhiteboardColorType.Red;
                    }
                    // Only Yellow, Black, Blue and Red are mapped; any other stored colour makes
                    // the getter throw.
                    throw new Exception(string.Format("Parameter mSelectedColor = {0} has invalid value.", mSelectedColor));
                }
                if (highlighterBtn.IsChecked == true)
                {
                    if (mSelectedColor == Colors.Yellow)
                    {
                        return WhiteboardColorType.LightYellow;
                    }
                    if (mSelectedColor == Colors.Black)
                    {
                        return WhiteboardColorType.LightBlack;
                    }
                    if (mSelectedColor == Colors.Blue)
                    {
                        return WhiteboardColorType.LightBlue;
                    }
                    if (mSelectedColor == Colors.Red)
                    {
                        return WhiteboardColorType.LightRed;
                    }
                    throw new Exception(string.Format("Parameter mSelectedColor = {0} has invalid value.", mSelectedColor));
                }
                if (eraserBtn.IsChecked == true)
                {
                    return WhiteboardColorType.White;
                }
                // Reached when no drawing tool is checked, for example in mouse mode, so callers
                // must not read this then.
                throw new Exception("Toggle button checked status error!");
            }
        }


        /// <summary>
        /// Polls every 500 ms while the colour window is visible and hides it once the mouse has
        /// left both the colour button and the window.
        /// </summary>
        private DispatcherTimer mHideColorSelectWindowTimer;

        private static readonly ILog log = LogManager.GetLogger("AnnotationToolbar");
        public event EventHandler<ButtonClickEventArgs> ButtonClicked;

        public event EventHandler<ColorEventArgs> ColorChanged;

        /// <summary> 用于通知外层显示内容共享窗口--停止按钮 </summary>
        public Action<bool> ShowContentSendWinPauseBtn;

        /// <summary>
        /// Starts as red, the colour a fresh toolbar draws with.
        /// </summary>
        private Color mSelectedColor = Colors.Red;

        private ColorSelectWindow mColorSelectWindow = new ColorSelectWindow();

        /// <summary> 是否保存流程中关闭了工具栏 </summary>
        private bool bSaveProc = false;

        /// <summary>
        /// Updated on every ToggleButton_OnClick, including the calls made by the visibility
        /// handler and OnLoaded.
        /// </summary>
        private ToggleButton btnPrevious = null;

        public AnnotationToolbar()
        {
            InitializeComponent();

            this.mColorSelectWindow.ColorSelected += mColorSelectWindow_ColorSelected;
            this.mColorSelectWindow.IsVisibleChanged += mColorSelectWindow_IsVisibleChanged;

            this.IsVisibleChanged += AnnotationBoardToolbar_IsVisibleChanged;

            InitializeTimer();
        }

        private void AnnotationBoardToolbar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hidden-to-visible: restores the tool used before a save when one is recorded,
            // otherwise selects pencil; either path raises ButtonClicked.
            if (!(bool)e.OldValue && (bool)e.NewValue)
            {
                if (bSaveProc && btnPrevious != null)
                {
                    // Cleared here, so only the first show after a save restores the previous
                    // tool.
                    bSaveProc = false;
                    ToggleButton_OnClick(btnPrevious, new RoutedEventArgs());;
                }
                else
                {


                    ToggleButton_OnClick(this.pencilBtn, new RoutedEventArgs());
                }
            }
            else if ((bool)e.OldValue && !(bool)e.NewValue)
            {
                // Hiding outside a save drops back to mouse mode, so a closed toolbar leaves no
                // drawing tool active.
                if (!bSaveProc)
                    ToggleButton_OnClick(this.mouseBtn, new RoutedEventArgs());
            }
        }

        private void InitializeTimer()
        {
            this.mHideColorSelectWindowTimer = new DispatcherTimer();
            this.mHideColorSelectWindowTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            this.mHideColorSelectWindowTimer.Tick += this.mHideColorSelectWindowTimer_Tick;
        }

        private void mColorSelectWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The timer runs only while the colour window is shown, so the polling costs nothing
            // when it is closed.
            if (!(bool)e.OldValue && (bool)e.NewValue)
            {
                this.mHideColorSelectWindowTimer.Start();
            }
            else if ((bool)e.OldValue && !(bool)e.NewValue)
            {
                this.mHideColorSelectWindowTimer.Stop();
            }
        }

        private void mHideColorSelectWindowTimer_Tick(object sender, EventArgs e)
        {
            if (this.mColorSelectWindow.Visibility == Visibility.Visible)
            {
                // The window stays open while the pointer rests on either the button or the window
                // itself.
                if (this.colorBtn.IsMouseOver || this.mColorSelectWindow.IsMouseOver)
                {
                    return;
                }

                this.mColorSelectWindow.Hide();
            }
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // The native window handle exists only after loading, which is why it is passed to the
            // sharing service here with true; a null service is skipped.
            NemoServiceFactory.getNemoService()?.AppSharingIgnoreCoveredWindow(helper.Handle, true);

            // The event args are not read by the handler, so null is passed.
            ToggleButton_OnClick(this.pencilBtn, null);

            Point position = this.PointToScreen(new Point(0, 0));
            log.Info(string.Format("AnnotationToolbar position:top:{0};left:{1};px{2};py{3}", this.Top, this.Left, position.X, position.Y));
        }

        private void mColorSelectWindow_ColorSelected(object sender, ColorEventArgs e)
        {
            // The colour is stored even when eraser or mouse is active, and it takes effect on the
            // next switch to pencil or highlighter.
            this.mSelectedColor = e.Color;
            this.mColorSelectWindow.Hide();

            // 设置当前颜色按钮图片
            if (e.Color == Colors.Yellow)
            {
                ImageSource normalImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/yellow.png"));
                ButtonImageDependencyObject.SetNormalImage(this.colorBtn, normalImageSource);
                ImageSource hoverImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/yellow_selected.png"));
                ButtonImageDependencyObject.SetHoverImage(this.colorBtn, hoverImageSource);
            }
            else if (e.Color == Colors.Black)
            {
                ImageSource normalImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/black.png"));
                ButtonImageDependencyObject.SetNormalImage(this.colorBtn, normalImageSource);
                ImageSource hoverImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/black_selected.png"));
                ButtonImageDependencyObject.SetHoverImage(this.colorBtn, hoverImageSource);
            }
            else if (e.Color == Colors.Blue)
            {
                ImageSource normalImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/blue.png"));
                ButtonImageDependencyObject.SetNormalImage(this.colorBtn, normalImageSource);
                ImageSource hoverImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/blue_selected.png"));
                ButtonImageDependencyObject.SetHoverImage(this.colorBtn, hoverImageSource);
            }
            else if (e.Color == Colors.Red)
            {
                ImageSource normalImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/red.png"));
                ButtonImageDependencyObject.SetNormalImage(this.colorBtn, normalImageSource);
                ImageSource hoverImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/Images/AnnotationBoard/red_selected.png"));
                ButtonImageDependencyObject.SetHoverImage(this.colorBtn, hoverImageSource);
            }

            // Listeners hear of the new colour only in pencil or highlighter mode, matching the
            // modes in which CurrentColor uses it.
            if (this.ColorChanged != null && (this.pencilBtn.IsChecked == true || this.highlighterBtn.IsChecked == true))
            {
                this.ColorChanged(this, e);
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            CloseBar();
        }

        public void CloseBar()
        {
            // Collapsing triggers the visibility handler, which switches to mouse mode unless a
            // save is in progress.
            log.Info(string.Format("CloseBar visibility:{0}", this.Visibility));
            this.Visibility = Visibility.Collapsed;
            // Runs after the toolbar is collapsed, passing true to whoever listens.
            ShowContentSendWinPauseBtn?.Invoke(true);
        }

        public void ShowBar()
        {
            this.Visibility = Visibility.Visible;
        }

        private void colorBtn_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Placed 4 units below the toolbar's bottom edge and 250 to the right of its left
            // edge; setting Owner keeps it above the toolbar.
            this.mColorSelectWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            this.mColorSelectWindow.ShowInTaskbar = false;
            this.mColorSelectWindow.Owner = this;
            this.mColorSelectWindow.Top = this.Top + this.Height + 4;
            this.mColorSelectWindow.Left = this.Left + 250;
            this.mColorSelectWindow.Show();
        }

        private void BoderEffect_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 按钮组共同点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // 先把所有按钮设为未选中
            this.pencilBtn.IsChecked = false;
            this.highlighterBtn.IsChecked = false;
            this.eraserBtn.IsChecked = false;
            this.mouseBtn.IsChecked = false;

            // 设置未选中文字
            this.pencilText.Foreground = System.Windows.Media.Brushes.White;
            this.highlighterText.Foreground = System.Windows.Media.Brushes.White;
            this.eraserText.Foreground = System.Windows.Media.Brushes.White;
            this.mouseText.Foreground = System.Windows.Media.Brushes.White;

            // Accent colour given to the label of the selected tool.
            Color selectedColor = (Color)ColorConverter.ConvertFromString("#44b5ff");

            ToggleButton currentBtn = sender as ToggleButton;

            // Recorded before the match so that a save can later restore whatever tool was last
            // chosen.
            btnPrevious = currentBtn;

            if (currentBtn == this.pencilBtn)
            {

                this.pencilBtn.IsChecked = true;
                this.pencilText.Foreground = new SolidColorBrush(selectedColor);
                this.pencilText.Opacity = 0.9;
               
                RaiseButtonClickEvent(CommandType.Pencil);


            }
            else if (currentBtn == this.highlighterBtn)
            {
                this.highlighterBtn.IsChecked = true;

                this.highlighterText.Opacity = 0.9;

                this.highlighterText.Foreground = new SolidColorBrush(selectedColor);

                RaiseButtonClickEvent(CommandType.Highlighter);
            }
            else if (currentBtn == this.eraserBtn)
            {
                this.eraserBtn.IsChecked = true; // 修改按钮选中状态

                // 修改文字选中状态
                this.eraserText.Opacity = 0.9;

                this.eraserText.Foreground = new SolidColorBrush(selectedColor); // 修改文字颜色状态

                RaiseButtonClickEvent(CommandType.Eraser);
            }
            else if (currentBtn == this.mouseBtn)
            {
                this.mouseBtn.IsChecked = true; // 修改按钮选中状态

                // 修改文字选中状态
                this.mouseText.Opacity = 0.9;

                this.mouseText.Foreground = new SolidColorBrush(selectedColor); // 修改文字颜色状态

                RaiseButtonClickEvent(CommandType.Mouse);
            }
        }

        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clear leaves the selected tool as it is and only forwards the command.
            RaiseButtonClickEvent(CommandType.Clear);
              
        }

        private void RaiseButtonClickEvent(CommandType command)
        {
            // Without subscribers a command is dropped silently.
            if (this.ButtonClicked != null)
            {
                this.ButtonClicked(this, new ButtonClickEventArgs(command));
            }
        }



        /// <summary>
        /// Rectangle of the annotation area in device-independent units, set by
        /// SetAnnotationWinPosition and read only by the save handler as the capture region.
        /// </summary>
        private double AnnoWinWidth;
        private double AnnoWinHeight;
        private double AnnoWinLeft;
        private double AnnoWinTop;

        public void SetAnnotationWinPosition(double left, double top, double width, double height)
        {
            this.AnnoWinLeft = left;
            this.AnnoWinTop = top;
            this.AnnoWinWidth = width;
            this.AnnoWinHeight = height;
        }

        private void saveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag must be set before collapsing, or the visibility handler would switch
                // to mouse mode and forget the tool.
                bSaveProc = true;
                // The toolbar is hidden before the dialog opens so that it does not appear in the
                // captured image.
                this.Visibility = Visibility.Collapsed;
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.DefaultExt = "png";
                dlg.Filter = "Png Files|*.png";
                System.Windows.Forms.DialogResult result = dlg.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK) // Test result.
                {
                    // 延时1秒保存，等待toolbar of whiteboard.saveBtn完成回收
                    System.Threading.Thread.Sleep(1000);

                    // 保存屏幕内容为png
                    Window mainWindow = System.Windows.Application.Current.MainWindow;
                    PresentationSource presentationSource = PresentationSource.FromVisual(mainWindow);
                    // The main window's device transform supplies the DPI scale: at 150% a left of
                    // 100 units becomes 150 pixels, and the int casts truncate fractions.
                    Matrix m = presentationSource.CompositionTarget.TransformToDevice;
                    double zoomX = m.M11;
                    double zoomY = m.M22;

                    int sourceLeft = (int)(this.AnnoWinLeft * zoomX);
                    int sourceTop = (int)(this.AnnoWinTop * zoomY);
                    int sourceWidth = (int)(this.AnnoWinWidth * zoomX);
                    int sourceHight = (int)(this.AnnoWinHeight * zoomY);
                    using (System.Drawing.Bitmap src = new System.Drawing.Bitmap(sourceWidth, sourceHight))  // the bitmap containing scaled up image
                    {
                        using (System.Drawing.Graphics snapper = System.Drawing.Graphics.FromImage(src))   // to snap screenshot
                        {
                            // Copies the on-screen rectangle at that moment, so anything still
                            // covering the annotation area is saved too.
                            snapper.CopyFromScreen(sourceLeft, sourceTop, 0, 0, new System.Drawing.Size(sourceWidth, sourceHight), System.Drawing.CopyPixelOperation.SourceCopy);
                            src.Save(dlg.FileName, System.Drawing.Imaging.ImageFormat.Png); // save as png 
                        }
                    }
                }

                // Making the toolbar visible again fires the visibility handler, which restores
                // btnPrevious and clears bSaveProc; a cancelled dialog takes the same path. If an
                // exception is thrown, it is logged and the toolbar stays collapsed with the flag
                // still set.
                this.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }


    }
}
