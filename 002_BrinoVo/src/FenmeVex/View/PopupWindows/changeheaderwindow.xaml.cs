/*
 * A popup for choosing a new profile picture, panning and scaling it in a large preview, and
 * uploading a 272×272 JPEG crop of it. Picking a file loads it into the shared ProfileViewModel,
 * resets the image's translate and scale transforms, and unlocks drag, wheel and slider input.
 * Dragging shifts the TranslateTransform at child 0 of the image's TransformGroup. Slider changes,
 * which the mouse wheel also drives, step the ScaleTransform at child 1, and each change
 * re-renders the preview thumbnail. Save, Cancel and loss of focus all end in CloseAndResetData,
 * which clears the shared state and reopens the main control window.
 */
using log4net;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using VellaLix.Module;
using VellaLix.Service;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FenmeVex.View.PopupWindows;
using WinForm = System.Windows.Forms;
using UICommons.CustomControl;

using FenmeVex.Service.Data;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for ChangeHeaderWindow.xaml
    /// </summary>
    public partial class ChangeHeaderWindow : OWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ChangeHeaderWindow).Name);

        /// <summary>
        /// True from a left-button press on BigHeaderControl until its release; mouse moves pan the
        /// image only while it is set.
        /// </summary>
        private bool IsDownInBigImage;
        /// <summary>
        /// Last mouse position relative to BigHeaderControl; each move pans by the distance from
        /// here and then replaces it, so panning adds up in small steps.
        /// </summary>
        private Point StartPoint;
        /// <summary>
        /// Path picked in the dialog; while it is null or empty, Save skips the upload and only
        /// closes.
        /// </summary>
        private string selectHeaderFilePath;
        /// <summary>
        /// Gates every mouse and zoom handler; it is set only after a file is picked and cleared by
        /// ResetData.
        /// </summary>
        private bool isTranslateOrScaleEnable = false;
        private bool isUserClickButton = false;
        /// <summary>
        /// Set while the file dialog is open so the Deactivated event the dialog causes returns
        /// early instead of closing this window.
        /// </summary>
        private bool isSelectPic = false;
        /// <summary>
        /// Set by Save and Cancel before closing so that a later Deactivated event returns early
        /// instead of closing and resetting a second time.
        /// </summary>
        private bool isUserColseWindow = false;
        public ChangeHeaderWindow(Point point)
        {
            InitializeComponent();
            // The view model is a shared singleton, so the images and zoom-button state written
            // here outlive this window, which is why ResetData clears them.
            DataContext = ProfileViewModel.GetInstance();
            HeaderSlider.ValueChanged += HeaderSlider_ValueChanged;
            SetLocation(point);
        }

        public void SetLocation(Point point)
        {
            // Divides the screen point by the system scale and moves 20 units up and left; for
            // example (400, 300) at scale 1.5 gives Left 246.67 and Top 180.
            Left = point.X / AppUtils.GetSystemScale() - 20;
            Top = point.Y / AppUtils.GetSystemScale() - 20;
        }

        private void HeaderSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A set flag swallows exactly one slider change and clears itself.
            if (isUserClickButton)
            {
                isUserClickButton = false;
                return;
            }
            // Each change applies one 0.1 scale step whatever its size, so a slider jump from 3 to
            // 7 still adds only 0.1.
            if (e.NewValue > e.OldValue && e.NewValue < 10)
            {
                ZoomOutImage();
                GetSmallPreviewThumb();
            }

            if (e.NewValue < e.OldValue && e.OldValue > 0)
            {
                ZoomInImage();
                GetSmallPreviewThumb();
            }
        }


        private void ReUploadBtn_OnClick(object sender, RoutedEventArgs e)
        {
            // Set before the modal dialog opens, because the dialog takes focus and raises
            // Deactivated on this window.
            isSelectPic = true;
            var dialog = new WinForm.OpenFileDialog();
            dialog.Filter = (string)FindResource("ImageFilter");
            var dialogResult = dialog.ShowDialog();
            switch (dialogResult)
            {
                case WinForm.DialogResult.Cancel:
                    // Other dialog results leave the flag set until the Activated handler clears
                    // it.
                    isSelectPic = false;
                    return;
                case WinForm.DialogResult.OK:
                    selectHeaderFilePath = dialog.FileName;
                    ProfileViewModel.GetInstance().UserHeaderImage = new BitmapImage(new Uri(selectHeaderFilePath));
                    ResetImageTransform();
                    // A null thumbnail makes Save render one if the user saves without panning or
                    // zooming.
                    ProfileViewModel.GetInstance().SmallPreviewImage = null;
                    isTranslateOrScaleEnable = true;
                    ProfileViewModel.GetInstance().IsZoomButtonEnable = true;
                    break;
                default:
                    break;
            }
        }

        private void SaveBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(selectHeaderFilePath))
            {
                // Covers a save made right after picking, before any drag or zoom has rendered a
                // thumbnail.
                if (ProfileViewModel.GetInstance().SmallPreviewImage == null)
                    GetSmallPreviewThumb();

                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(ProfileViewModel.GetInstance().SmallPreviewImage));
                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    byte[] photo = stream.ToArray();

                    INemoService service = NemoServiceFactory.getNemoService();
                    // With no service the upload is skipped, but the window still closes below.
                    service?.restUploadProfilePicture(photo);
                }

            }
            isUserColseWindow = true;
            CloseAndResetData();
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            isUserColseWindow = true;
            CloseAndResetData();
        }

        private void BigHeaderControl_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isTranslateOrScaleEnable)
                return;
            IsDownInBigImage = true;
            StartPoint = e.GetPosition(BigHeaderControl);
        }

        private void BigHeaderControl_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isTranslateOrScaleEnable)
                return;
            IsDownInBigImage = false;
        }

        private void ZoomInImage()
        {
            if (BigHeaderImage.RenderTransform is TransformGroup tg)
            {
                if (tg.Children[1] is ScaleTransform st)
                {
                    // A centred origin keeps the image's middle fixed while it scales.
                    BigHeaderImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    // Steps the scale down by 0.1 while it lies in (1, 2]; anything else snaps to
                    // 1, so 1.3 becomes 1.2 and 1 stays 1.
                    if (st.ScaleX > 1 && st.ScaleX <= 2)
                    {
                        st.ScaleX -= 0.1;
                        st.ScaleY -= 0.1;
                    }
                    else
                    {
                        st.ScaleX = 1;
                        st.ScaleY = 1;
                    }

                }
            }
        }
        private void ZoomOutImage()
        {
            if (BigHeaderImage.RenderTransform is TransformGroup tg)
            {
                if (tg.Children[1] is ScaleTransform st)
                {
                    BigHeaderImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    // Steps the scale up by 0.1 while it lies in [1, 2); anything else snaps to 2,
                    // so 1.5 becomes 1.6 and 2 stays 2.
                    if (st.ScaleX >= 1 && st.ScaleX < 2)
                    {
                        st.ScaleX += 0.1;
                        st.ScaleY += 0.1;
                    }
                    else
                    {
                        st.ScaleX = 2;
                        st.ScaleY = 2;
                    }

                }
            }
        }
        private void TranslateImage(Point startPoint, Point endPoint)
        {
            Log.Debug($"StartPoint00:({startPoint.X}, {startPoint.Y}), EndPoint:({endPoint.X}, {endPoint.Y})");
            if (BigHeaderImage.RenderTransform is TransformGroup tg)
            {
                if (tg.Children[0] is TranslateTransform tt)
                {
                    // The offset is endPoint minus the StartPoint field; for example, from (10,
                    // 10) to (15, 8) moves the image 5 right and 2 up.
                    var distanceX = endPoint.X - StartPoint.X;
                    var distanceY = endPoint.Y - StartPoint.Y;
                    tt.X += distanceX;
                    tt.Y += distanceY;
                }
            }
        }

        private void GetSmallPreviewThumb()
        {
            // Renders BigHeaderImage at 272×272 with its current pan and scale into the shared
            // SmallPreviewImage, which Save encodes.
            ProfileViewModel.GetInstance().SmallPreviewImage = CreateBitmapSourceFromVisual(272, 272, BigHeaderImage, false);
        }

        public static BitmapImage CreateBitmapSourceFromVisual(
            double width, double height, Visual visual, bool undoTransformation)
        {
            // A null visual yields a null image.
            if (visual == null)
                return null;
            // Sizes are rounded up to whole pixels at 96 DPI, so a width of 272.3 gives 273
            // pixels.
            RenderTargetBitmap renderTargetBitmap =
                new RenderTargetBitmap(
                    (int)Math.Ceiling(width), (int)Math.Ceiling(height), 96, 96, PixelFormats.Pbgra32);

            if (undoTransformation)
            {
                // Draws the visual through a VisualBrush into a rectangle of the target size, so
                // its content is stretched to fill the bitmap.
                DrawingVisual dv = new DrawingVisual();
                using (DrawingContext dc = dv.RenderOpen())
                {
                    VisualBrush vb = new VisualBrush(visual);
                    dc.DrawRectangle(vb, null, new Rect(new Point(), new Size(width, height)));
                }
                renderTargetBitmap.Render(dv);
            }
            else
            {
                renderTargetBitmap.Render(visual);
            }


            // The rendered bitmap is round-tripped through JPEG into a BitmapImage.
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
            BitmapImage result = new BitmapImage();

            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                stream.Seek(0, SeekOrigin.Begin);
                result.BeginInit();
                // OnLoad makes the decoder read the whole stream during EndInit, so the image
                // stays usable after the using block disposes the stream.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.StreamSource = stream;
                result.EndInit();
            }
            return result;
        }

        /// <summary>
        /// 重置原图的变换参数
        /// </summary>
        private void ResetImageTransform()
        {
            // Leaves the image unpanned at scale 1 so a newly picked picture starts from the
            // default view.
            if (BigHeaderImage.RenderTransform is TransformGroup tg)
            {
                if (tg.Children[0] is TranslateTransform tt)
                {
                    tt.X = 0;
                    tt.Y = 0;
                }
                if (tg.Children[1] is ScaleTransform st)
                {
                    st.ScaleX = 1;
                    st.ScaleY = 1;
                }
            }
        }

        private void BigHeaderControl_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!isTranslateOrScaleEnable)
                return;
            if (IsDownInBigImage)
            {
                // The button state is checked again because a release outside the control never
                // clears IsDownInBigImage.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    Point c = e.GetPosition(BigHeaderControl);
                    TranslateImage(StartPoint, c);
                    StartPoint = c;

                    // The thumbnail is re-rendered on every move so the preview follows the drag.
                    GetSmallPreviewThumb();
                }
            }
        }

        #region Zoom Btn
        private void ZoomOutBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (!isTranslateOrScaleEnable)
            {
                return;
            }
           
        }

        public ICommand ZoomOutBtnCommand
        {
            get
            {
                // The command depends on the flag at the moment this getter runs; while no picture
                // is loaded it returns null.
                if (isTranslateOrScaleEnable)
                {
                    // IncreaseLarge raises the slider Value by its LargeChange, and
                    // HeaderSlider_ValueChanged turns that into one scale step.
                    return Slider.IncreaseLarge;
                }
                return null;
            }
        }

        public ICommand zoomInBtnCommand
        {
            get
            {
                if (isTranslateOrScaleEnable)
                {
                    // DecreaseLarge lowers the slider Value by its LargeChange, which goes through
                    // the same ValueChanged path.
                    return Slider.DecreaseLarge;
                }
                return null;
            }
        }

        private void ZoomInBtn_OnClick(object sender, RoutedEventArgs e)
        {
            if (!isTranslateOrScaleEnable)
            {
                return;
            }
           
        }

        private double GetCurrentScaleX()
        {
            // Returns the current horizontal scale, or 1 when the transform is not a group with a
            // ScaleTransform at index 1.
            TransformGroup tg = BigHeaderImage.RenderTransform as TransformGroup;
            ScaleTransform st = tg?.Children[1] as ScaleTransform;
            if (st != null)
            {
                return st.ScaleX;
            }
            return 1;
        }
        #endregion

        private void BigHeaderControl_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!isTranslateOrScaleEnable)
                return;
            // The wheel only moves the slider one unit within 0 to 10; the actual scaling happens
            // in HeaderSlider_ValueChanged.
            if (e.Delta > 0) //鼠标滚轮放大
            {
                if (HeaderSlider.Value < 10)
                {
                    HeaderSlider.Value++;
                }
            }
            else //鼠标滚轮缩小
            {
                if (HeaderSlider.Value > 0)
                {
                    HeaderSlider.Value--;
                }
            }
        }

        private void ChangeHeaderWindow_OnDeactivated(object sender, EventArgs e)
        {
            // Focus leaving the window closes it, unless the file dialog is open or a button has
            // already closed it.
            if(isSelectPic || isUserColseWindow)
                return;
            CloseAndResetData();
        }

        private void CloseAndResetData()
        {
           
            // ResetData runs after Close because it touches only fields and the shared view model,
            // not the window's visuals.
            Close();
            ResetData();
            AppUIState.getIntance().OpenMainControlWindow();
        }

        private void ResetData()
        {
            // Clearing the singleton's images makes the next ChangeHeaderWindow start empty.
            ProfileViewModel.GetInstance().SmallPreviewImage = null;
            ProfileViewModel.GetInstance().UserHeaderImage = null;
            isTranslateOrScaleEnable = false;
            ProfileViewModel.GetInstance().IsZoomButtonEnable = false;
            //缩放相关
            IsDownInBigImage = false;
            StartPoint = new Point();
           
            //选择的文件
            selectHeaderFilePath = string.Empty;
        }

        private void ChangeHeaderWindow_OnActivated(object sender, EventArgs e)
        {
            // Focus coming back after the dialog clears the flag, so a later loss of focus closes
            // the window again.
            isSelectPic = false;
        }
    }
}
