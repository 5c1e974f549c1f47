/*
 * Hosts the settings about page in a frame inside its own window; the close button handler only
 * closes the window.
 */
using System.Windows;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 登录窗口菜单里的“关于”：显示设置里的关于页（版本、检查更新、下载、服务条款）
    /// </summary>
    public partial class AboutWindow : OWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
            AboutFrame.Navigate(new SettingsAboutPage());
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
