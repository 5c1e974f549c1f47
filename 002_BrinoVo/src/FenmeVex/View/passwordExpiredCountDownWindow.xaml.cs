/*
 * Code-behind for a draggable window bound to a PasswordExpiredCountDownViewModel that receives
 * the window itself. The constructor places it near the bottom-right of the screen work area, and
 * closing it calls AppUIState's SetMainWindowShadow with 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.ViewModel.Main.Account;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// PasswordExpiredCountDownWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordExpiredCountDownWindow : OWindow, IBaseWindowView
    {
        public PasswordExpiredCountDownWindow()
        {
            InitializeComponent();
            DataContext = new PasswordExpiredCountDownViewModel(this);
            //屏幕右下方显示
            WindowStartupLocation = WindowStartupLocation.Manual;
            //获取工作区大小（去除任务栏后的屏幕区域）  
            Top = SystemParameters.WorkArea.Height - 200;
            // Offsets are taken from the work area's size, so a 1920×1040 work area puts the
            // window at Left 1540 and Top 840.
            Left = SystemParameters.WorkArea.Width - 380;
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on every close, including the close button, so the shadow call always follows the
        /// window being shut.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            AppUIState.getIntance().SetMainWindowShadow(1);
            Close();
        }
    }
}
