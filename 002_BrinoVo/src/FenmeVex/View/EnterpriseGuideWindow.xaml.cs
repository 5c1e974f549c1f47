/*
 * Guide dialog bound to the shared MainViewModel. It can be dragged by its title bar and restores
 * the main window's shadow when closed.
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
    /// EnterpriseGuideWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseGuideWindow : Window
    {
        public EnterpriseGuideWindow()
        {
            this.InitializeComponent();
            this.DataContext = MainViewModel.GetInstance();
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove only works while the left button is down, hence the check.
                DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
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
