/*
 * Implements a floating whiteboard toolbar window. It keeps one drawing tool toggle checked at a
 * time (pencil, highlighter or eraser) and tracks a selected pen colour. Tool choices and the
 * clear command are reported through ButtonClicked, and colour picks through ColorChanged.
 * Hovering the colour button opens an owned colour picker window just below the toolbar. A 500 ms
 * timer runs only while that picker is visible and hides it once the mouse is over neither the
 * button nor the picker. CurrentColor combines the checked tool and the selected colour into one
 * WhiteboardColorType value.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VellaLix.Utils;

namespace FenmeVex.View
{
    public partial class WhiteboardToolbar
    {
        /// <summary>
        /// Created in InitializeTimer, and started or stopped only by visibility changes of the
        /// colour picker.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mHideColorSelectWindowTimer;

        public WhiteboardToolbar()
        {
            InitializeComponent();

            // Selecting the default tool on Loaded instead of in the constructor means handlers
            // attached after construction still receive the initial Pencil event.
            Loaded += OnLoaded;
            mColorSelectWindow.ColorSelected += OnColorSelected;
            mColorSelectWindow.IsVisibleChanged += OnColorSelectWindowVisibleChanged;

            // Must run before the picker can become visible, because the visibility handler calls
            // Start on this timer.
            InitializeTimer();
        }

        public event EventHandler<ButtonClickEventArgs> ButtonClicked;
        public event EventHandler<ColorEventArgs> ColorChanged;

        #region Properties

        /// <summary>
        ///     当前选中的颜色
        /// </summary>
        public WhiteboardColorType CurrentColor
        {
            // Pencil maps to the full colours, highlighter to the Light variants and eraser to
            // White; for example, highlighter checked with Blue selected gives LightBlue. Pencil
            // is tested first. It throws when the colour is none of the four or when no toggle is
            // checked.
            get
            {
                if (pencilBtn.IsChecked == true)
                {
                    if (mSelectedColor == Colors.Yellow)
                        return WhiteboardColorType.Yellow;
                    if (mSelectedColor == Colors.Black)
                        return WhiteboardColorType.Black;
                    if (mSelectedColor == Colors.Blue)
                        return WhiteboardColorType.Blue;
                    if (mSelectedColor == Colors.Red)
                        return WhiteboardColorType.Red;
                    throw new Exception($"Parameter mSelectedColor = {mSelectedColor} has invalid value.");
                }
                if (highlighterBtn.IsChecked == true)
                {
                    if (mSelectedColor == Colors.Yellow)
                        return WhiteboardColorType.LightYellow;
                    if (mSelectedColor == Colors.Black)
                        return WhiteboardColorType.LightBlack;
                    if (mSelectedColor == Colors.Blue)
                        return WhiteboardColorType.LightBlue;
                    if (mSelectedColor == Colors.Red)
                        return WhiteboardColorType.LightRed;
                    throw new Exception($"Parameter mSelectedColor = {mSelectedColor} has invalid value.");
                }
                if (eraserBtn.IsChecked == true)
                    return WhiteboardColorType.White;
                throw new Exception("Toggle button checked status error!");
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Starts as Blue, so with the pencil checked CurrentColor reports Blue until a colour is
        /// picked.
        /// </summary>
        private Color mSelectedColor = Colors.Blue;

        /// <summary>
        /// A single picker instance is reused for every hover; it is only hidden, never closed, so
        /// Show can be called on it again.
        /// </summary>
        private readonly ColorSelectWindow mColorSelectWindow = new ColorSelectWindow();

        #endregion

        #region Methods

        private void InitializeTimer()
        {
            mHideColorSelectWindowTimer = new System.Windows.Threading.DispatcherTimer();
            // Half a second: the picker is checked twice per second for whether the mouse has
            // left.
            mHideColorSelectWindowTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            mHideColorSelectWindowTimer.Tick += OnHideColorSelectWindowTimerTick;
        }

        private void OnColorSelectWindowVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the hidden-to-visible and visible-to-hidden transitions matter, so the timer
            // never ticks while the picker is hidden.
            if (!(bool) e.OldValue && (bool) e.NewValue)
            {
                mHideColorSelectWindowTimer.Start();
            }
            else if ((bool) e.OldValue && !(bool) e.NewValue)
            {
                mHideColorSelectWindowTimer.Stop();
            }
        }

        private void OnHideColorSelectWindowTimerTick(object sender, EventArgs e)
        {
            if (mColorSelectWindow.Visibility == Visibility.Visible)
            {
                // Staying open while the mouse is over either element lets the user cross the
                // 4-unit gap from the button into the picker.
                if (colorBtn.IsMouseOver || mColorSelectWindow.IsMouseOver)
                    return;
                mColorSelectWindow.Hide();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The arguments are passed as null because ToggleButton_OnClick only reads the sender.
            ToggleButton_OnClick(pencilBtn, null);
        }

        private void OnColorSelected(object sender, ColorEventArgs e)
        {
            mSelectedColor = e.Color;
            // Hiding the picker also stops the hide timer through the visibility handler.
            mColorSelectWindow.Hide();
            #region Color Change
            // Swaps the colour button's normal, hover and click images to match the pick. A colour
            // other than these four is still stored but changes no images.
            if (e.Color == Colors.Yellow)
            {
                ImageSource yellowImageSource =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/yellow_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, yellowImageSource);
                ImageSource yellowHoverImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/yellow_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, yellowHoverImageSouce);
                ImageSource yellowClickImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/yellow_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, yellowClickImageSouce);
            }
            else if (e.Color == Colors.Black)
            {
                ImageSource blackImageSource =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/black_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, blackImageSource);
                ImageSource blackHoverImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/black_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, blackHoverImageSouce);
                ImageSource blackClickImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/black_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, blackClickImageSouce);
            }
            else if (e.Color == Colors.Blue)
            {
                ImageSource blueImageSource =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/blue_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, blueImageSource);
                ImageSource blueHoverImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/blue_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, blueHoverImageSouce);
                ImageSource blueClickImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/blue_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, blueClickImageSouce);
            }
            else if (e.Color == Colors.Red)
            {
                ImageSource redImageSource =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/red_normal.png"));
                ButtonImageDependencyObject.SetNormalImage(colorBtn, redImageSource);
                ImageSource redHoverImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/red_hover.png"));
                ButtonImageDependencyObject.SetHoverImage(colorBtn, redHoverImageSouce);
                ImageSource redClickImageSouce =
                    new BitmapImage(new Uri("pack://application:,,,/Resources/Images/Whiteboard/red_click.png"));
                ButtonImageDependencyObject.SetClickImage(colorBtn, redClickImageSouce);
            }
            #endregion
            // Raised after the button images are updated, passing on the picker's own arguments.
            ColorChanged?.Invoke(this, e);
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void colorBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            mColorSelectWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            mColorSelectWindow.ShowInTaskbar = false;
            mColorSelectWindow.Owner = this;
            // Places the picker 4 units below the toolbar's bottom edge and 190 units right of its
            // left edge; owning it keeps it tied to the toolbar window.
            mColorSelectWindow.Top = Top + Height + 4;
            mColorSelectWindow.Left = Left + 190;
            mColorSelectWindow.Show();
        }

        private void BoderEffect_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove requires the left button to be down, so plain mouse movement over the
            // border is ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Every toggle is cleared first and then only the sender is re-checked. Clicking an
            // already checked tool therefore leaves it checked instead of toggling it off, and a
            // sender matching no toggle leaves none checked.
            pencilBtn.IsChecked = false;
            highlighterBtn.IsChecked = false;
            eraserBtn.IsChecked = false;
            // Unselected tool labels are dimmed to 0.4 opacity, and the selected one is raised to
            // 0.9 below.
            pencilText.Opacity = 0.4;
            highlighterText.Opacity = 0.4;
            eraserText.Opacity = 0.4;
            var button = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (button == pencilBtn)
            {
                pencilBtn.IsChecked = true;
                pencilText.Opacity = 0.9;
                RaiseButtonClickEvent(CommandType.Pencil);
            }
            else if (button == highlighterBtn)
            {
                highlighterBtn.IsChecked = true;
                highlighterText.Opacity = 0.9;
                RaiseButtonClickEvent(CommandType.Highlighter);
            }
            else if (button == eraserBtn)
            {
                eraserBtn.IsChecked = true;
                eraserText.Opacity = 0.9;
                RaiseButtonClickEvent(CommandType.Eraser);
            }
        }

        private void clearBtn_Click(object sender, RoutedEventArgs e)
        {
            // Clear leaves the current tool and colour untouched.
            RaiseButtonClickEvent(CommandType.Clear);
        }

        private void RaiseButtonClickEvent(CommandType command)
        {
            // With no subscribers, raising the event does nothing.
            ButtonClicked?.Invoke(this, new ButtonClickEventArgs(command));
        }

        #endregion
    }
}
