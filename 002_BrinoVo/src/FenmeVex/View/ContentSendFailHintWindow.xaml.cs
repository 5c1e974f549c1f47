/*
 * Small dialog shown after a content send fails. It can be dragged by its title bar, and the close
 * and continue buttons just close it. The break button first calls the BreakLinkTryAgainEvent
 * callback, if one is set, and then closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace FenmeVex.View
{
    /// <summary>
    /// ContentSendFailHintWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ContentSendFailHintWindow : System.Windows.Window
    {
        /// <summary>
        /// Set by the caller; if it stays null, the break button only closes the window.
        /// </summary>
        public System.Action BreakLinkTryAgainEvent;


        public ContentSendFailHintWindow()
        {
            InitializeComponent();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is only valid while the left button is held, hence the check.
                this.DragMove();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Continue_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Break_Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.BreakLinkTryAgainEvent != null)
            {
                this.BreakLinkTryAgainEvent();
            }

            this.Close();
        }


    }
}
