/*
 * Code-behind for a draggable WPF dialog whose close, cancel and confirm buttons each just close
 * it. Whichever button is used, closing runs the Closed handler, which calls AppUIState's
 * SetMainWindowShadow with 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenmeVex.Service;

namespace FenmeVex.View
{
    /// <summary>
    /// LocalTimeErrorWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalTimeErrorWindow : Window
    {
        public LocalTimeErrorWindow()
        {
            InitializeComponent();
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
            this.Close();
        }

        /// <summary>
        /// 关闭窗口后恢复蒙版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The Closed event fires however the window ends, so this shadow call happens after
            // every one of the three buttons and after any other close.
            AppUIState.getIntance().SetMainWindowShadow(1);
            Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
