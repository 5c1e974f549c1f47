/*
 * Email-verification dialog that shows a general hint text when opened for a change, closes from
 * either button, and restores the main window's shadow when it closes.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using log4net.Core;
using FenmeVex.Util;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// EmailVerifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EmailVerifyWindow : Window
    {
        public EmailVerifyWindow(bool isModify)
        {
            this.InitializeComponent();

            if(isModify)
                tbEmailVerifyContext.Text = (string)Application.Current.FindResource("generalEmailVerifyHint");
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove only works while the left button is down, so this check keeps a plain hover
            // over the title bar from throwing.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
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

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs however the window was closed, so the shadow is always reset.
            AppUIState.getIntance().SetMainWindowShadow(1);
            Close();
        }
    }
}
