/*
 * Outgoing-call page that binds to a new OutCallViewModel and passes a click on its cancel button
 * to CancelCallEvent subscribers; if there are no subscribers, the click does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// OutCallPage.xaml 的交互逻辑
    /// </summary>
    public partial class OutCallPage : BaseCallPage
    {
        public event Action CancelCallEvent;
        public OutCallPage()
        {
            InitializeComponent();
            this.DataContext = new OutCallViewModel();
        }

        private void CancelBtn_OnClick(object sender, RoutedEventArgs e)
        {
            CancelCallEvent?.Invoke();
        }
    }
}
