/*
 * Code-behind for a small WPF dialog that can be dragged by its title bar and closed from its
 * close or confirm button, or closed after asking the login window's view model to log in again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.Service;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// KickoutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class KickoutDialog : Window
    {
        public KickoutDialog()
        {
            InitializeComponent();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is only valid while the left button is down, so the check keeps mouse moves
            // without a press from calling it.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 重连
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Relogin_Button_Click(object sender, RoutedEventArgs e)
        {
            ((LoginViewModel)AppUIState.getIntance().LoginWindow.DataContext).reLogin();
            // The cast needs AppUIState's LoginWindow to hold a LoginViewModel as its DataContext;
            // any other type throws before Close is reached.
            Close();
        }
    }
}
