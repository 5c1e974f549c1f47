/*
 * Code-behind for a movable request list window, with close and minimise buttons in its title bar.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// RequestSpeakWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RequestSpeakWindow : OWindow
    {
        public RequestSpeakWindow()
        {
            InitializeComponent();
        }

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Hide keeps the instance alive, so the same window can be shown again later.
            this.Hide();
        }

        private void BtnMainMin_OnClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void RequestListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears every selection at once, so rows never stay highlighted. The re-raised
            // SelectionChanged sets -1 again, which changes nothing and stops there.
            RequestListView.SelectedIndex = -1;
        }
      
        private void TitleGird_OnMouseMove(object sender, MouseEventArgs e)
        {
            // DragMove requires the left button to be held down, so this check keeps it from
            // throwing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
