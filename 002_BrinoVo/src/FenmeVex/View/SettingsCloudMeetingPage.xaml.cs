/*
 * Code-behind that creates its own CloudMeetingViewModel, makes it the DataContext, and forwards
 * control events to the view-model commands with a null parameter. Text boxes commit on lost
 * focus, check boxes on click, and the two combo boxes on selection change.
 */
using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// 设置-我的云会议室：名称、入会/主持人密码、入会静音、入会权限、录制、水印；
    /// 各控件把修改交给 CloudMeetingViewModel 的命令（→ AccountService.ModifyCloudMeetingRoom / ModifyConferenceConfig）
    /// </summary>
    public partial class SettingsCloudMeetingPage : Page
    {
        private CloudMeetingViewModel mViewModel;

        public SettingsCloudMeetingPage()
        {
            InitializeComponent();
            mViewModel = new CloudMeetingViewModel();
            DataContext = mViewModel;
        }

        private void CloudMeetingNameTb_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.CloudMeetingNameLostFocusCmd.Execute(null);
        }

        private void CallPwdTb_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.CallPwdLostFocusCmd.Execute(null);
        }

        private void HostPwdTb_LostFocus(object sender, RoutedEventArgs e)
        {
            mViewModel.HostPwdLostFocusCmd.Execute(null);
        }

        private void OnlyAllowAppointmentsCb_Click(object sender, RoutedEventArgs e)
        {
            mViewModel.OnlyAllowAppointmentsCbClickCmd.Execute(null);
        }

        private void MuteModeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when a binding or code sets the selection. Acting only
            // while the drop-down is open or the box has keyboard focus limits the command to
            // changes the user makes.
            if (MuteModeCb.IsDropDownOpen || MuteModeCb.IsKeyboardFocusWithin)
            {
                mViewModel.MuteModeSelectedChanged.Execute(null);
            }
        }

        private void AllowCallModeCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This is the same user-only check as for the mute mode box.
            if (AllowCallModeCb.IsDropDownOpen || AllowCallModeCb.IsKeyboardFocusWithin)
            {
                mViewModel.AllowCallModeSelectedChanged.Execute(null);
            }
        }

        private void ConfigCb_Click(object sender, RoutedEventArgs e)
        {
            mViewModel.SetCloudMeetingConfigCmd.Execute(null);
        }
    }
}
