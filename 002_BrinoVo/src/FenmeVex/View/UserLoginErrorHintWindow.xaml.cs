/*
 * Modal error dialog that shows a message over the login window. The constructor fills in the
 * text, makes the login window its Win32 owner, centres the dialog on it and shows it. Yes or the
 * close button dismiss it.
 */
using System;
using System.Windows;

using System.Windows.Controls;

using UICommons;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// UserLoginErrorHintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserLoginErrorHintWindow : Window
    {
        public UserLoginErrorHintWindow(string errorInfo)
        {
            InitializeComponent();
            // SetHintInfo ends in ShowDialog, so the constructor returns only after the dialog has
            // closed.
            SetHintInfo(errorInfo);
        }

        private void SetHintInfo(String errorInfo)
        {
            this.tbErrorInfo.Text = errorInfo;

            //Define the Owner of the windon
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            // The owner is set through the login window's handle, so that window must already
            // exist in AppUIState. CenterOwner below uses this owner.
            helper.Owner = new System.Windows.Interop.WindowInteropHelper(AppUIState.getIntance().LoginWindow).Handle;

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.ShowDialog();
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove throws unless the left button is held.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); // 关闭当前界面
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
