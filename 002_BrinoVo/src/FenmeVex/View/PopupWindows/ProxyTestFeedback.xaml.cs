/*
 * Small window that shows the message passed to its constructor in tbErrorInfo; either button
 * closes it, and dragging the title bar moves it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// ProxyTestFeedback.xaml 的交互逻辑
    /// </summary>
    public partial class ProxyTestFeedBack:Window
    {
        public ProxyTestFeedBack(string msg)
        {
            
            InitializeComponent();
            tbErrorInfo.Text = msg;
        }

        private void Break_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            

        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is held, which this check ensures.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
