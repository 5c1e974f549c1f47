/*
 * Code-behind for a draggable WPF dialog closed by its close or confirm button, whose native owner
 * is set to the login window when it is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using FenmeVex.ViewModel.Main.Account;

namespace FenmeVex.View
{
    /// <summary>
    /// PasswordExpireWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordExpireWindow : Window
    {
        public PasswordExpireWindow()
        {
            InitializeComponent();
            // Sets the Win32 owner from the login window's handle so the dialog stays tied to that
            // window; if the login window has no native handle yet, Handle is zero.
            new WindowInteropHelper(this).Owner = new WindowInteropHelper(AppUIState.getIntance().LoginWindow).Handle;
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

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
