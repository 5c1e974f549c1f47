/*
 * Share popup based on OShareWindow and bound to MainViewModel, which receives the QR code from
 * the base class's load handler.
 */
using FenmeVex;
using FenmeVex.Controls;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// WeChatShare.xaml 的交互逻辑
    /// </summary>
    public partial class WeChatShare : OShareWindow
    {
        public WeChatShare()
        {
            InitializeComponent();
            // The base load handler skips setting its own DataContext for this type, so this
            // binding stays in place.
            this.DataContext = MainViewModel.GetInstance();
            
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {

            // This resolves to OShareWindow.Close, so the main window's shadow is restored before
            // the window closes.
            this.Close();
        }

       
    }
}
