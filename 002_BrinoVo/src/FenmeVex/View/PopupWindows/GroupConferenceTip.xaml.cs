/*
 * Dialog for leaving a group conference, bound to the given view model. One choice ends the whole
 * dynamic group through the Nemo service and then closes. That call passes the active call's
 * meeting id, the part of its remote URI before '@', and the logged-in account's call URI. The
 * other choice runs the caller's callback and does not close the window itself.
 */
using FenmeVex.View.PopupWindows;
using FenmeVex.ViewModel.Data;
using FenmeVex.Model;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;
using VellaLix.Service;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// GroupConferenceTip.xaml 的交互逻辑
    /// </summary>
    public partial class GroupConferenceTip : Window
    {
        /// <summary>
        /// Used only by the "leave alone" button; closing the window does not invoke it.
        /// </summary>
        Action ActionAfterClose = null;

        public GroupConferenceTip(Action action, System.ComponentModel.INotifyPropertyChanged viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
            ActionAfterClose = action;
        }

       
        private void GroupReturn_OnClick(object sender, RoutedEventArgs e)//总会议结束
        {
            string ownerSite=string.Empty;
            string ownerNumber=string.Empty;
            ownerSite = CallService.GetService().ActiveCallSession?.mCallInfoManaged?.remoteURI;
            // Keeps the text before the first '@', for example "1234@host" becomes "1234". A null
            // remote URI stays null.
            ownerSite = ownerSite?.Substring(0, ownerSite?.IndexOf("@") ?? 0);
            ownerNumber = AccountService.GetService().LoginResponse?.callUri;
            NemoServiceFactory.getNemoService()?.endDynamicGroup(CallService.GetService().ActiveCallSession?.mCallInfoManaged?.meetingId,ownerSite,ownerNumber);
            Close();
        }

        private void OnlyMeLeave_OnClick(object sender, RoutedEventArgs e)//仅自己退出会议
        {
            // The window stays open here; closing it is left to the callback's owner.
            ActionAfterClose?.Invoke();
        }
        

        private void BtnMainClose_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void TitleGird_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
