/*
 * A settings page whose one action opens the management console address in the system's default
 * handler through Process.Start. Any failure to launch is logged and swallowed, so the click never
 * throws out of the page.
 */
using log4net;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View.MainWindows
{
    /// <summary>
    /// SettingManagePage.xaml 的交互类
    /// </summary>
    public partial class SettingManagePage : Page
    {
        private static ILog log = LogManager.GetLogger(typeof(SettingManagePage).Name);
        public SettingManagePage()
        {
            InitializeComponent();
        }

        private void EnterBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("https://vip.torrera.com/console/login");
            }
            catch (System.Exception ex)
            {
                // The exception text, including its type and stack, goes into the message, and the
                // page carries on.
                log.Error(string.Format("fail to start manage platform with exception:{0}", ex));
            }
        }

        public void Init()
        {
        }
    }
}
