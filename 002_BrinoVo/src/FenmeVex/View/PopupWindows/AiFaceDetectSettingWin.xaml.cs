/*
 * Dialog for face-detection options. When loaded, it reads the current values from AiService,
 * fills the check boxes and centres itself on its owner. Its height and third row switch between
 * an expanded and a compact layout, depending on whether remote face info is shown. The two
 * display-mode boxes work as a pair that keeps exactly one checked, and clicks on their label
 * areas toggle the related boxes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.Service;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// AiFaceDetectSettingWin.xaml 的交互逻辑
    /// </summary>
    public partial class AiFaceDetectSettingWin : OWindow
    {
        public AiFaceDetectSettingWin(INotifyPropertyChanged viewModel)
        {
            // DataContext is set before InitializeComponent, so bindings already see the view
            // model when the XAML is built.
            this.DataContext = viewModel;
            InitializeComponent();

            this.ShowInTaskbar = false;
            this.Loaded += AiFaceDetectSettingWin_Loaded;
        }

        private void AiFaceDetectSettingWin_Loaded(object sender, RoutedEventArgs e)
        {
            var isBroadcastBadge = AiService.GetService().GetFaceDetectBroadcastBadge();
            cb_broadcast_local_badge.IsChecked = isBroadcastBadge;
            var isShowRemoteFaceInfo = AiService.GetService().GetFaceDetectRemoteFaceInfo();
            if (isShowRemoteFaceInfo)
            {
                cb_display_remote_faceInfo.IsChecked = true;
                this.rootWindow.Height = 331;
                row_3.Height = new GridLength(150, GridUnitType.Pixel);
            }
            else
            {
                cb_display_remote_faceInfo.IsChecked = false;
                this.rootWindow.Height = 204;
                row_3.Height = new GridLength(57, GridUnitType.Pixel);
            }
            var mode = AiService.GetService().GetFaceDetectDisplayMode();
            if (mode == FaceInfoDisplayMode.BADGE)
            {
                cb_mode_badge.IsChecked = true;
                cb_mode_scan.IsChecked = false;
            }
            else
            {
                cb_mode_badge.IsChecked = false;
                cb_mode_scan.IsChecked = true;
            }
            // Also sets the visibility of the extra info panels, which the branch above does not
            // touch.
            adapteGrid();
            // Owner must be set before the window loads, since its position and size are read
            // here. With an owner at Left 100 and width 800 and a dialog width of 400, Left
            // becomes 300.
            var owner = this.Owner;
            var left = owner.Left;
            var top = owner.Top;
            var winHeight = owner.ActualHeight; //获取当前窗口高度
            var winWidth = owner.ActualWidth; //获取当前窗口宽度
            this.Top = top + (winHeight - this.Height) / 2;
            this.Left = left + (winWidth - this.Width) / 2;
        }


        private void HandleBroadcastLocalBadge_Click(object sender, RoutedEventArgs e)
        {

        }

        private void HandleShowRemoteFace_Click(object sender, RoutedEventArgs e)
        {
            adapteGrid();
        }

        void adapteGrid()
        {
            // Checked gives the expanded layout (height 331, row 150, extra panels visible);
            // unchecked or null gives the compact one (height 204, row 57, panels collapsed).
            if (cb_display_remote_faceInfo.IsChecked.GetValueOrDefault())
            {
                this.rootWindow.Height = 331;
                sp_ext_info1.Visibility = Visibility.Visible;
                sp_ext_info2.Visibility = Visibility.Visible;
                row_3.Height = new GridLength(150, GridUnitType.Pixel);
            }
            else
            {
                this.rootWindow.Height = 204;
                sp_ext_info1.Visibility = Visibility.Collapsed;
                sp_ext_info2.Visibility = Visibility.Collapsed;
                row_3.Height = new GridLength(57, GridUnitType.Pixel);
            }
        }
        private void Btn_cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Btn_confirm_OnClick(object sender, RoutedEventArgs e)
        {

        }

        private void UIElement_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Cb_mode_badge_OnClick(object sender, RoutedEventArgs e)
        {
            // When a click unchecks the badge box and leaves both boxes unchecked, the badge box
            // is checked again. Otherwise the scan box is cleared, so a click on an unchecked
            // badge box switches the mode.
            if (!cb_mode_badge.IsChecked.GetValueOrDefault() &&
                !cb_mode_scan.IsChecked.GetValueOrDefault())
            {
                cb_mode_badge.IsChecked = true;
            }
            else
                cb_mode_scan.IsChecked = false;
        }

        private void Cb_mode_scan_OnClick(object sender, RoutedEventArgs e)
        {
            // Mirror of the badge handler with the two boxes swapped.
            if (!cb_mode_scan.IsChecked.GetValueOrDefault() &&
                !cb_mode_badge.IsChecked.GetValueOrDefault())
            {
                cb_mode_scan.IsChecked = true;
            }
            else
                cb_mode_badge.IsChecked = false;
        }

        private void UIElement_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released)
            {
                // Releasing the left button over the label toggles the broadcast box; an
                // indeterminate (null) state stays null.
                cb_broadcast_local_badge.IsChecked = cb_broadcast_local_badge.IsChecked == null ? (bool?)null : !cb_broadcast_local_badge.IsChecked.GetValueOrDefault();
            }
        }

        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Toggles the remote-info box and then resizes the layout to match.
            cb_display_remote_faceInfo.IsChecked = cb_display_remote_faceInfo.IsChecked == null ? (bool?)null : !cb_display_remote_faceInfo.IsChecked.GetValueOrDefault();
            adapteGrid();
        }
    }
}
