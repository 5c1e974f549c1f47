/*
 * Dialog for ending a call. Each button writes one EndCallWindowResult into the public Result
 * field and closes, and the caller reads Result once the window is gone. The End option is shown
 * only when CallService reports the user as meeting owner.
 */
using System.Windows;
using FenmeVex.ViewModel.Data;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// EndCallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EndCallWindow
    {
        /// <summary>
        /// Starts as CANCEL, so a close that bypasses the buttons still reads as cancel.
        /// </summary>
        public EndCallWindowResult Result = EndCallWindowResult.CANCEL;

        public EndCallWindow()
        {
            InitializeComponent();
        }

        private void EndBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.END;
            Close();
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.CANCEL;
            Close();
        }

        private void LeaveBtn_OnClick(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.LEAVE;
            Close();
        }

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            Result = EndCallWindowResult.CANCEL;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Ownership is read once on load; a later change does not update the button.
            if (CallService.GetService().IsMeetingOwner)
            {
                EndBtn.Visibility = Visibility.Visible;
            }
            else
            {
                EndBtn.Visibility = Visibility.Collapsed;
            }
        }
    }
}
