/*
 * Confirmation dialog for logging out. Yes raises YesClicked and closes, while Cancel or the
 * title-bar button just close. The Closed handler reads mIsLogout to tell a handled Yes apart from
 * any other way the dialog was closed.
 */
using System;
using System.Windows;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// LogoutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogoutWindow : Window
    {
        public LogoutWindow()
        {
            InitializeComponent();
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // DragMove throws unless the left button is held, so moves without it are ignored.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close(); // 关闭当前界面
        }

        public delegate void delYesClicked();

        public event delYesClicked YesClicked;

        private bool mIsLogout = false;

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            if (YesClicked != null)
            {
                // Set before the event fires, and only when someone listens, so Yes with no
                // subscriber closes the same way as Cancel.
                this.mIsLogout = true;
                YesClicked();
            }
            Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Any close without a handled Yes passes 1 to SetMainWindowShadow on the shared UI
            // state.
            if (!this.mIsLogout) AppUIState.getIntance().SetMainWindowShadow(1);
        }
    }
}
