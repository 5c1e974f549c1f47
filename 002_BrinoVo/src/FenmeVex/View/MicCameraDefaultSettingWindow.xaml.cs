/*
 * Pre-join prompt. The two check boxes start from CallService's current in-call mute states. On
 * confirmation the chosen values and the shown flag are written into the local settings of the
 * signed-in account, then the window closes and Action receives the values.
 */
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Service.Types;
using System;
using System.Windows;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 第一次带着“静音/关摄像头”入会前的提示：确认入会时的默认麦克风、摄像头状态，记为默认设置（只提示一次），再入会
    /// </summary>
    public partial class MicCameraDefaultSettingWindow : OWindow
    {
        /// <summary>
        /// 确认后：(麦克风静音, 摄像头关闭)
        /// </summary>
        public event Action<bool, bool> Action;

        public MicCameraDefaultSettingWindow()
        {
            InitializeComponent();
            cbMicMute.IsChecked = CallService.GetService().InCallMicMute;
            cbCameraMute.IsChecked = CallService.GetService().InCallVideoMute;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate check box counts as false.
            bool isMicMute = cbMicMute.IsChecked.GetValueOrDefault();
            bool isCameraMute = cbCameraMute.IsChecked.GetValueOrDefault();

            string userAccountId = AccountService.GetService().LoginResponse?.indentity;
            LocalAppSetting localAppSetting = StringDbManager.GetInstance().GetLocalAppSetting(userAccountId);
            localAppSetting.DefaultMicCameraConfig.IsShownSetDefaultBeforeMeeting = true;
            localAppSetting.DefaultMicCameraConfig.IsSettingDisableMic = isMicMute;
            localAppSetting.DefaultMicCameraConfig.IsSettingDisableCamera = isCameraMute;
            // The whole settings object is written back under the same account id it was read
            // with.
            StringDbManager.GetInstance().UpdateLocalAppSetting(userAccountId, localAppSetting);

            Close();
            // Raised after Close, so subscribers act once the prompt is gone.
            Action?.Invoke(isMicMute, isCameraMute);
        }
    }
}
