/*
 * Frame page that shows one EnterpriseContacts page and passes server callbacks on to that page's
 * ContactPageViewModel. The constructor and Init both run the join-button handler, which navigates
 * the frame to the contacts page. That handler then shows cached or database contacts and asks the
 * service for a fresh list. Callbacks update profile, call URL, contact list and connection state
 * on the same view model.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using log4net.Core;
using FenmeVex.Model;
using FenmeVex.Util;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using FenmeVex.Service.Data;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View
{
    /// <summary>
    /// ContactsPage.xaml 的交互逻辑
    /// </summary>
    public partial class ContactsPage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ContactsPage).Name);

        /// <summary>
        /// The one contacts page instance; every method below casts its DataContext to
        /// ContactPageViewModel, so it must hold one or the casts throw.
        /// </summary>
        private EnterpriseContacts mEnterpriseContacts = new EnterpriseContacts();
        private Object pageObj = null;

        public ContactsPage()
        {
            this.InitializeComponent();
            this.DataContext = MainViewModel.GetInstance();
            // Calling the click handler with nulls shows the contacts list as soon as the page is
            // created.
            JoinConferenceBtn_Click(null, null);
        }

        public void Init() 
        {
            JoinConferenceBtn_Click(null, null);
        }

        public void onUserProfileChanged(UserProfile userProfile)
        {         
            ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).NoCallFunction = false;
            ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).onUserProfileChanged(userProfile);
        }

        public void onCallUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults err)
        {
            ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).onCallUrlInfo(urlInfo, CallService.GetService().DialType,err);
        }

        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults err)
        {
            // Queued onto the UI thread, because the work changes view-model state bound to the
            // UI.
            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                // updateContactInfo always runs first; the database copy is reloaded when it
                // returns true or when no devices are held, otherwise the current devices are
                // shown again.
                if (((ContactPageViewModel)this.mEnterpriseContacts.DataContext).updateContactInfo(enterpriseContacts, err) || ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).Devices.Count == 0)
                {
                    ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).getContactFromDatabase();
                }
                else
                {
                    ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).updateDisplayFromDevices();
                }

                //try to fix the contact status cache issue
                if (((ContactPageViewModel)this.mEnterpriseContacts.DataContext).Devices.Count == 0)
                {
                    // Per the log text, resetting the stored contact version to 0 when the list is
                    // still empty forces the next update to reload the whole list.
                    log.Warn("reset dbconnact version to 0, then force update contact list.");
                    ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).updataDBContactVersion2Zero();
                }
            }));
        }

        public void setServerConnected(bool bConnected)
        {
            ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).ServerConnected = bConnected;
        }

        private void reset_status()
        {
            JoinConferenceBtn.Visibility = Visibility.Visible;
            JoinConferenceOnBtn.Visibility = Visibility.Collapsed;
        }

        private void JoinConferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            // reset_status restores the default pair and the two lines below flip it, leaving
            // JoinConferenceOnBtn visible.
            reset_status();
            JoinConferenceBtn.Visibility = Visibility.Collapsed;
            JoinConferenceOnBtn.Visibility = Visibility.Visible;

            pageObj = this.mEnterpriseContacts;
            PageFrame.NavigationService.Navigate(mEnterpriseContacts);

            Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).GetContactListSta = 0;

                // Devices already held are redisplayed; with none, contacts are loaded from the
                // database, and a server request for enterprise contacts follows if a service
                // exists.
                if (((ContactPageViewModel)this.mEnterpriseContacts.DataContext).Devices.Count > 0)
                {              
                    ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).updateDisplayFromDevices();
                }
                else
                {
                    ((ContactPageViewModel)this.mEnterpriseContacts.DataContext).getContactFromDatabase();
                }

                //向服务器数据库更新在线联系人状态数据
                if (NemoServiceFactory.getNemoService() != null)
                {
                    NemoServiceFactory.getNemoService().restGetEnterpriseContacts();
                }
            }));
        }
    }
}
