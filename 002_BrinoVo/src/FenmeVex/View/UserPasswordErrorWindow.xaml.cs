/*
 * Error dialog for a wrong password, owned by the login window through its handle. Unlike the hint
 * dialog it does not show itself, so the caller must call Show or ShowDialog.
 */
using System.Windows;

using System.Windows.Controls;

using UICommons;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// UserPasswordErrorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserPasswordErrorWindow : Window
    {
        public UserPasswordErrorWindow()
        {
            InitializeComponent();

            //Define the Owner of the windon
            var helper = new System.Windows.Interop.WindowInteropHelper(this);
            // The handle is read from AppUIState's login window at construction time, so that
            // window must be created first.
            helper.Owner = new System.Windows.Interop.WindowInteropHelper(AppUIState.getIntance().LoginWindow).Handle;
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
