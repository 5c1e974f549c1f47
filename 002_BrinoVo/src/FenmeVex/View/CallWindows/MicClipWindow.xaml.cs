/*
 * Small owned dialog with two buttons: one just closes it, the other closes it and then runs the
 * OpenSettingWin callback if the caller assigned one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// MicClipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MicClipWindow : UICommons.Base.OWindow
    {
        public System.Action OpenSettingWin;

        public MicClipWindow(Window owner) : base(nameof(MicClipWindow), false)
        {
            InitializeComponent();

            this.Owner = owner;
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btn_Set_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is closed before the callback runs.
            this.Close();
            OpenSettingWin?.Invoke();
        }
    }
}
