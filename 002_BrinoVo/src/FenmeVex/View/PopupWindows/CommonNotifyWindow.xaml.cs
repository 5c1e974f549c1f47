/*
 * Simple notice window: both the end button and the close button close it, and the title area
 * drags it while the left mouse button is held.
 */
using System.Windows;
using System.Windows.Input;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// CommonNotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CommonNotifyWindow : Window
    {
        public CommonNotifyWindow()
        {
            InitializeComponent();
        }

        private void EndBtn_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleGird_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
