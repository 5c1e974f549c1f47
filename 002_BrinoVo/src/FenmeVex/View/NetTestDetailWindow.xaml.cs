/*
 * Shows the detailed results of the last network test, bound directly to the shared NetTestData
 * singleton, and sizes itself from the number of result rows held there. Dragging the title bar
 * moves the window and the close button closes it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using FenmeVex.ViewModel;

namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for NetTestDetailWindow.xaml
    /// </summary>
    public partial class NetTestDetailWindow : Window
    {
        public NetTestDetailWindow()
        {
            InitializeComponent();
  
            // Binding to the singleton means the window shows whatever the test window's
            // InitResult last wrote into NetTestData.
            this.DataContext = NetTestData.GetInstance();
            // Base height of 250 plus 32 per result row, so six rows give 250 + 6 × 32 = 442.
            this.Height = 250 + NetTestData.GetInstance().NetTestResultCount * 32;
          
        }

        /// <summary>
        /// 将TitleBar的鼠标事件传递至父窗体
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// 联网测试窗口关闭
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 联网测试点击关闭按钮
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
