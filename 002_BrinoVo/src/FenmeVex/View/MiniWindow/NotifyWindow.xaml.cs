/*
 * Draggable notification dialog. The constructor stores the title and message, and they are copied
 * into the title and txt1 text blocks on Loaded, once the named elements exist. The confirm button
 * closes it.
 */
using VellaLix;
using System.Windows;
using System.Windows.Input;

namespace FenmeVex.View.MiniWindow
{
    /// <summary>
    /// NotifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NotifyWindow : Window
    {
        private string _title;
        private string _content;

        public NotifyWindow(string title,string content)
        {

            InitializeComponent();
            _title = title;
            _content = content;

        }
        /// <summary>
        /// 顶部区域鼠标左键按下并拖动处理
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs args)
        {
            // DragMove throws unless the left button is down, so it is called only while the
            // button is pressed.
            if (args.LeftButton == MouseButtonState.Pressed) DragMove();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.title.Text = _title;
            this.txt1.Text = _content;
        }

        private void btn_Confirm_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
