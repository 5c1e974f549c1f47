/*
 * List page for enterprise contacts. Its bound ContactPageViewModel does the work for each action:
 * showing a group, going back to the top level, and starting a call to a clicked entry.
 */
using log4net;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View
{
    /// <summary>
    /// EnterpriseContacts.xaml 的交互逻辑
    /// </summary>
    public partial class EnterpriseContacts : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EnterpriseContacts).Name);       
        public EnterpriseContacts()
        {
            this.InitializeComponent();
        }
        private void BackBtn_Click(object sender, RoutedEventArgs e)
        {
            ((ContactPageViewModel)this.DataContext).SeletedGroupName = string.Empty;
            ((ContactPageViewModel)this.DataContext).updateDisplayFromDevices();
        }

        private void listItem_Click(object sender, RoutedEventArgs e)
        {
            Button sButton = sender as Button;
            // The index is looked up from the clicked button's bound item and is -1 if that item
            // is not in deviceListBox.Items.
            int index = this.deviceListBox.Items.IndexOf(sButton.DataContext);
            // Call-only mode is set on the call service before startCall.
            CallService.GetService().CallSessionMode = UICallSessionMode.CallOnly;
            ((ContactPageViewModel)this.DataContext).startCall(index);
        }

        private void ListBoxItem_OnLoaded(object sender, RoutedEventArgs e)
        {
            ListBoxItem lib = sender as ListBoxItem;
            if (lib != null)
            {
                //no function for selected
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lib = sender as ListBox;
            // The guard matters because setting SelectedIndex back to -1 below raises
            // SelectionChanged again; the reset also lets the same group be chosen twice in a row.
            if (lib.SelectedIndex == -1) return;
            ((ContactPageViewModel)this.DataContext).updateGroupShowList(lib.SelectedIndex);
            lib.SelectedIndex = -1;
        }

        private void Window_MouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            log.Info("sender " + sender + " event " + e);
            // Clicking the page background moves keyboard focus to defaultFocusElement, away from
            // the list and buttons.
            this.defaultFocusElement.Focus();
        }
    }

}
