/*
 * A borderless, transparent popup that ignores input and draws a face frame image plus a name and
 * position label over a video cell, placed from face coordinates. UpdateFaceAreaPosition stores
 * new coordinates and runs the same layout routine that the LayoutUpdated event runs.
 * UpdateUserInfo fills the label, and ResetParentCellLayout moves the popup to another cell. The
 * layout routine works only while expire is above zero; UpdateUserInfo and ResetParentCellLayout
 * reset it to 3, and nothing in this class lowers it. Show does nothing while callUri is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UICommons.Base;
using WinXYSDK;
using System;
using log4net;

namespace FenmeVex.View.Utils
{
    public class AiDisplayPopWin : OLayoutCellPopWindow
    {
        /// <summary>
        /// 人脸坐标（获取到的原始坐标数据）
        /// </summary>
        public FacePositionInfo FaceAreaPostion { get; set; }

        #region Private Members

        private Image mFaceArea;
        private TextBlock mUserNameInfoTB = null;
        private Border mBdInfo = new Border();
        private TextBlock positionTb;

        private static readonly ILog log = log4net.LogManager.GetLogger(nameof(AiDisplayPopWin));

        // resource
        private static ImageBrush imgbrSmall = new ImageBrush() { ImageSource = (BitmapImage)System.Windows.Application.Current.FindResource("imgAIInfoSmall") };
        /// <summary>
        /// The three label backgrounds are loaded from application resources when the type is first
        /// used, so those resources must already be in Application.Current. The layout routine
        /// picks one by frame width.
        /// </summary>
        private static ImageBrush imgbrMedium = new ImageBrush() { ImageSource = (BitmapImage)System.Windows.Application.Current.FindResource("imgAIInfoMedium") };
        private static ImageBrush imgbrLarge = new ImageBrush() { ImageSource = (BitmapImage)System.Windows.Application.Current.FindResource("imgAIInfoLarge") };

        #endregion
        /// <summary>
        /// While this is empty, Show does nothing and any visibility change hides the window.
        /// </summary>
        public string callUri = "";
        public int sessionId = 0;
        /// <summary>
        /// Gate for the layout routine: the popup is positioned only while this is above zero.
        /// </summary>
        public int expire = 3;
        /// <summary>
        /// These window flags make the popup see-through, keep it from taking activation or focus,
        /// and leave mouse hits to what lies beneath, so it overlays the video without interfering.
        /// </summary>
        public AiDisplayPopWin(string name, string calluri, OLayoutCell cell, Boolean defaultDisplay = true)
            : base(name, cell, defaultDisplay)
        {
            callUri = calluri;

            BorderThickness = new Thickness(0, 0, 0, 0);
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            Background = Brushes.Transparent;
            SizeToContent = SizeToContent.WidthAndHeight;
            AllowsTransparency = true;
            ShowActivated = false;
            IsHitTestVisible = false;
            Focusable = false;
            LayoutUpdated += AiDisplayPopWin_LayoutUpdated;
            Activated += AiDisplayPopWin_Activated;
            StateChanged += (sender, args) =>
            {
                log.Info(string.Format("state:{0}", this.WindowState));
            };
            // Hides again on any visibility change while callUri is empty, including changes that
            // do not go through Show.
            this.IsVisibleChanged += (sender, args) => {
                if (String.IsNullOrEmpty(callUri))
                {
                    this.Hide();
                }
            };
        }

        public override void Show()
        {
            if (!String.IsNullOrEmpty(callUri))
            {
                base.Show();
            }
        }

        private void AiDisplayPopWin_Activated(object sender, EventArgs e)
        {
            log.Info(string.Format("callUri:{0}, sessionId:{1}, expire:{2}", callUri, sessionId, expire));
        }

        /// <summary>
        /// Points the popup at a new parent cell and restores expire, so the next layout pass
        /// places it over that cell.
        /// </summary>
        public void ResetParentCellLayout(LayoutCell cell)
        {
            expire = 3;
            mParentFe = cell;
        }

        /// <summary>
        /// Builds a vertical stack with the label border on top and the face frame image 10 units
        /// below it, at the image's pixel size to start. The layout routine relies on the frame
        /// being the bottom element.
        /// </summary>
        protected override FrameworkElement CreatePopWinContent()
        {
            StackPanel panel = new StackPanel() { Orientation = Orientation.Vertical };

            mBdInfo = new Border();
            mBdInfo.Opacity = 0.8;
            StackPanel nameAndPosition = new StackPanel() {
                VerticalAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Vertical,
                Margin = new Thickness(0)
            };

            mUserNameInfoTB = new TextBlock()
            {
                Text = string.Empty,
                Foreground = Brushes.White,
                FontSize = 20,
                Opacity = 0.9,
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.NoWrap,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            nameAndPosition.Children.Add(mUserNameInfoTB);

            positionTb = new TextBlock()
            {
                Text = string.Empty,
                Foreground = Brushes.White,
                FontSize = mUserNameInfoTB.FontSize * 0.7,
                Opacity = 0.9,
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.NoWrap,
                Margin = new Thickness(0, 5, 0, 0),

                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            nameAndPosition.Children.Add(positionTb);

            mBdInfo.Child = nameAndPosition;

            BitmapImage faceImage = (BitmapImage)System.Windows.Application.Current.FindResource("imgAIFace");
            mFaceArea = new Image()
            {
                Source = faceImage,
                Width = faceImage.PixelWidth,
                Height = faceImage.PixelHeight,
            };

            mFaceArea.Stretch = Stretch.Fill;
            mFaceArea.VerticalAlignment = VerticalAlignment.Top;
            mFaceArea.Margin = new System.Windows.Thickness(0,10,0,0);
            mFaceArea.HorizontalAlignment = HorizontalAlignment.Center;

            panel.Children.Add(mBdInfo);
            panel.Children.Add(mFaceArea);

            return panel;
        }

        /// <summary>
        /// 更新人脸识别框显示指定的所有坐标信息
        /// </summary>
        /// <param name="posInfo">人脸坐标信息</param>
        public void UpdateFaceAreaPosition(FacePositionInfo posInfo)
        {
            // Only a non-null position that differs from the stored one in at least one of its
            // four edges is kept. An identical update does not rerun the layout routine.
            if (posInfo != null 
                && !(FaceAreaPostion != null 
                && posInfo.left == FaceAreaPostion.left 
                && posInfo.top == FaceAreaPostion.top 
                && posInfo.right == FaceAreaPostion.right 
                && posInfo.bottom == FaceAreaPostion.bottom))
            {
                this.FaceAreaPostion = posInfo;
                AiDisplayPopWin_LayoutUpdated(this, new EventArgs());
            }
        }

        /// <summary>
        /// 更新人名信息
        /// </summary>
        /// <param name="userInfoText">人名信息</param>
        /// <param name="position">职位信息</param>
        public void UpdateUserInfo(string userInfoText, string position)
        {
            log.Info("UpdateUserInfo, name:" + userInfoText + ", position:" + position);
            // Relies on CreatePopWinContent having built the text blocks, which are null before
            // then. A new name also restores expire to 3.
            expire = 3;
            mUserNameInfoTB.Text = userInfoText;
            positionTb.Text = position;
            mUserNameInfoTB.Visibility = string.IsNullOrEmpty(userInfoText) ? Visibility.Collapsed : Visibility.Visible; 
            positionTb.Visibility = string.IsNullOrEmpty(position) ? Visibility.Collapsed : Visibility.Visible;
            // The label border follows only the name, so a position without a name stays hidden.
            mBdInfo.Visibility = string.IsNullOrEmpty(userInfoText) ? Visibility.Collapsed : Visibility.Visible;
        }


        /// <summary>
        /// 业务布局发生变化之后，识别框随之变化位置
        /// </summary>
        private void AiDisplayPopWin_LayoutUpdated(object sender, EventArgs e)
        {
            // Layout needs an owner, face coordinates, a parent cell and expire above zero, plus
            // visible video. The cell named borderIndex0 is checked against the local video mute
            // bit of the call session's AV state. Any other cell is checked against the
            // isVideoMute flag of its LayoutCell info.
            if (this.Owner != null
                && this.FaceAreaPostion != null
                && mParentFe != null
                && expire > 0
                && mParentFe != null && ((mParentFe.Name == "borderIndex0" && (Locator.ViewModelLocator.Instance.CallSessionVM.GetAV_state() & (int)AvState.AVS_LOCAL_VIDEO_MUTE) == 0)
                ||(mParentFe as LayoutCell)?.info != null && (! (mParentFe as LayoutCell).info.isVideoMute)))
            {
                var info = (mParentFe as LayoutCell).info;
                var videoWidth = mParentFe.ActualWidth;
                var vidoeHeight = mParentFe.ActualHeight;

                if (info != null)
                {
                    uint infoVideoHeight = info.videoHeight;
                    uint infoVideoWidth = info.videoWidth;
                    // Aspect ratio of the stream from info. A zero height or width gives 0, and
                    // then the popup hides because no frame can be placed.
                    double ratio = infoVideoHeight != 0 ? infoVideoWidth * 1.0 / infoVideoHeight : 0;
                    if (ratio == 0)
                    {
                        this.Hide();
                        return;
                    }

                    // 按16:9比例适配视频实际显示区域
                    if (ratio < 16.0 / 9)
                        videoWidth = mParentFe.ActualHeight * ratio;
                    else if (ratio > 16.0 / 9)
                        vidoeHeight = mParentFe.ActualWidth / ratio;
                }

                // Face coordinates are in ten-thousandths of the video picture, shifted by half
                // the letterbox gap. The picture is narrowed when the stream ratio is below 16:9
                // and shortened when above; the comparison is with 16:9, not the cell's own ratio.
                // Example: a 1280x720 cell showing a 4:3 stream gives videoWidth 960 and an offset
                // of 160, so left 2500 lands at 960*0.25+160 = 400.
                var faceLeft = videoWidth * FaceAreaPostion.left / 10000.0 + (mParentFe.ActualWidth - videoWidth) / 2;
                var faceRight = videoWidth * FaceAreaPostion.right / 10000.0 + (mParentFe.ActualWidth - videoWidth) / 2;
                var faceTop = vidoeHeight * FaceAreaPostion.top / 10000.0 + (mParentFe.ActualHeight - vidoeHeight) / 2;
                var faceBottom = vidoeHeight * FaceAreaPostion.bottom / 10000.0 + (mParentFe.ActualHeight - vidoeHeight) / 2;

                //计算识别框宽高
                var faceWith = faceRight - faceLeft;
                var faceHeight = faceBottom - faceTop;

                // A zero or negative size keeps the previous frame size, which starts as the face
                // image's pixel size.
                if (faceWith > 0 && faceHeight > 0)
                {
                    this.mFaceArea.Width = faceWith;
                    this.mFaceArea.Height = faceHeight;
                }

                // 动态设置label大小
                if (mFaceArea.Width >= 300)
                {
                    // Tier by frame width: 300 or more takes the large label, 200 or more the
                    // medium one, and anything smaller the small one. Each tier has its own
                    // background, size and padding.
                    mUserNameInfoTB.FontSize = 32;
                    mBdInfo.Background = imgbrLarge;
                    mBdInfo.MaxWidth = 330;
                    mBdInfo.Width = 341;
                    mBdInfo.Height = 156;
                    mBdInfo.Padding = new Thickness(20, 0, 20, 0);
                }
                else if (mFaceArea.Width >= 200)
                {
                    mUserNameInfoTB.FontSize = 18;
                    mBdInfo.Background = imgbrMedium;
                    mBdInfo.MaxWidth = 182;
                    mBdInfo.Width = 182;
                    mBdInfo.Height = 87;
                    mBdInfo.Padding = new Thickness(10, 0, 10, 0);
                }
                else
                {
                    mUserNameInfoTB.FontSize = 14;
                    mBdInfo.Background = imgbrSmall;
                    mBdInfo.MaxWidth = 127;
                    mBdInfo.Width = 127;
                    mBdInfo.Height = 62;
                    mBdInfo.Padding = new Thickness(6, 0, 6, 0);
                }
                // The position text stays at 70% of the name size, for example 22.4 in the large
                // tier.
                positionTb.FontSize = mUserNameInfoTB.FontSize * 0.7;

                // Without a host window or a composition target there is no DPI scale, so this
                // pass skips positioning.
                var win = Window.GetWindow(mParentFe);
                if (win == null)
                {
                    log.Info("window is null");
                    return;
                }

                var source = PresentationSource.FromVisual(win);

                if (source?.CompositionTarget == null)
                {
                    log.Info("CompositionTarget is null");
                    return;
                }

                // TransformToDevice maps device-independent units to pixels, so M11 and M22 are
                // the horizontal and vertical DPI scales, for example 1.5 at 150%.
                Matrix matrix = source.CompositionTarget.TransformToDevice;

                double scaleConfigX = matrix.M11; //系统缩放比例，x方向
                double scaleConfigy = matrix.M22; //系统缩放比例，y方向

                double windowLeft, windowTop;
                // When the call window is maximized, the cell origin comes from PointToScreen in
                // device pixels and is divided by the scale. Otherwise it is the cell's offset
                // inside the owner plus the owner's Left and Top, which are already
                // device-independent.
                if (Locator.ViewModelLocator.Instance.CallSessionVM.WinState == System.Windows.WindowState.Maximized)
                {
                    Point lefttop = mParentFe.PointToScreen(new Point(0, 0));
                    windowLeft = lefttop.X / scaleConfigX + faceRight + (this.ActualWidth - faceWith) / 2;
                    windowTop = lefttop.Y / scaleConfigy + faceBottom;
                }
                else
                {
                    var lefttop = mParentFe.TranslatePoint(new Point(0, 0), this.Owner);
                    windowLeft = this.Owner.Left + lefttop.X + faceRight + (this.ActualWidth - faceWith) / 2;
                    windowTop = this.Owner.Top + lefttop.Y + faceBottom;
                }
                // Net effect: the popup's bottom meets the face bottom and its centre lines up
                // with the face centre. Example: a face from 400 to 600 with a popup 300 wide
                // gives Left = origin + 600 + 50 - 300 = origin + 350, which is centred at 500.
                this.Left = windowLeft - this.ActualWidth;
                this.Top = windowTop - this.ActualHeight;
                // Show goes through the override, so it still does nothing while callUri is empty.
                if (!this.IsShowing)
                    Show();
            }
        }
    }
}
