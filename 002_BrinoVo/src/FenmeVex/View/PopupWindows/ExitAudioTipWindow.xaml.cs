/*
 * Tip window whose single button closes it; it keeps no state and reports no result.
 */
using System.Windows;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// ExitAudioTipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExitAudioTipWindow
    {
        public ExitAudioTipWindow()
        {
            InitializeComponent();
        }

        private void EndBtn_OnClick(object sender, RoutedEventArgs e)
        {            
            Close();
        }
       
    }
}
