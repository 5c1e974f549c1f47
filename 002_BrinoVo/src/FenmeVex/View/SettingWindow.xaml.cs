/*
 * Settings dialog whose bindings come from an AudioSettingViewModel, plus a code-behind checkbox
 * for mirroring the local video preview. The saved flip flag is read from the per-account local
 * app setting when the window is built. Each click on the checkbox sends the new value to the
 * video service, the stored setting and the media SDK's primary capture, so all three stay in
 * step.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using FenmeVex.Service;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service;
using VellaLix.Service.Types;
using System;
using System.Windows;
using System.Windows.Controls;
using UICommons.Base;
using UICommons.ViewBase;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : OWindow, IBaseWindowView
    {
        private string mUserId = string.Empty;
        private LocalAppSetting localAppSetting;

        private static readonly ILog log = LogManager.GetLogger("SettingWindow");

        public SettingWindow()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as soon as they are created.
            DataContext = new AudioSettingViewModel(this);

            InitializeComponent();

            // The setting is keyed by the login identity, and with no login response the key
            // passed is null. VideoImageCB_Click later changes this same object and writes it
            // back.
            localAppSetting = StringDbManager.GetInstance().GetLocalAppSetting(AccountService.GetService().LoginResponse?.indentity);
            VideoImageCB.IsChecked = localAppSetting.DefaultMicCameraConfig.LocalVideoPreviewFlipping;
        }

        /// <summary>
        /// 取消设置，并关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only logs the new value; the volume itself is not applied in this handler.
        /// </summary>
        private void VolumeSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider slider = sender as Slider;
            if (slider != null)
            {
                log.Info($"VolumeSlider_OnValueChanged,value:{slider.Value}");
            }
        }

        private void VideoImageCB_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox (null) counts as not flipped in all three updates below.
            VideoService.GetService().IsLocalPreviewFlip = VideoImageCB.IsChecked ?? false;
            localAppSetting.DefaultMicCameraConfig.LocalVideoPreviewFlipping = VideoImageCB.IsChecked ?? false;
            StringDbManager.GetInstance().UpdateLocalAppSetting(AccountService.GetService().LoginResponse?.indentity, localAppSetting);
            NemoServiceFactory.getNemoService()?.SetLocalPreviewFlipping(WinXYSDK.VideoCaptureOrdinalManaged.vidCapPrimary, VideoImageCB.IsChecked??false);
        }
    }
}
