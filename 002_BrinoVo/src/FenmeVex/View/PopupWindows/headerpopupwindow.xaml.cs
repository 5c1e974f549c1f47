/*
 * A profile popup placed beside the avatar that shows the user's name, phone and enterprise
 * options from the AccountService login data. Its link buttons close the popup and then either
 * switch the main window to the contact page or start a link with Process.Start. Losing focus
 * closes it and reopens the main control window, except once after the avatar button has opened
 * ChangeHeaderWindow.
 */
using System;
using System.Diagnostics;
using System.Windows;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using UICommons.Base;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Interaction logic for HeaderPopupWindow.xaml
    /// </summary>
    public partial class HeaderPopupWindow : OWindow
    {
        private bool mIsClickChangeHeader = false;
        public HeaderPopupWindow(Point point)
        {
            InitializeComponent();
            DataContext = MainViewModel.GetInstance();
            SetLocation(point);
            LoadData();
            DownloadPhoneApp.Visibility = AppUIManager.GetManager().DownloadPhoneAppVisible;
            UserGuide.Visibility = AppUIManager.GetManager().UserGuideVisible;
            // Visibility values are Visible 0, Hidden 1 and Collapsed 2, so the OR is Visible only
            // when both items are; Visible | Collapsed gives 2, Collapsed.
            sperateLine.Visibility = UserGuide.Visibility | DownloadPhoneApp.Visibility;
        }

        public void SetLocation(Point point)
        {
            // Divides the screen point by the system scale, then moves 50 units right and 2 down;
            // for example (100, 40) at scale 2 gives Left 100 and Top 22.
            Left = point.X / AppUtils.GetSystemScale() + 50;
            Top = point.Y / AppUtils.GetSystemScale() + 2;
        }
        private void LoadData()
        {
            var profile = AccountService.GetService().UserProfile;
            this.UserName.Text = profile?.displayName;
            this.PhoneNumber.Text = profile?.cellPhone;
            var isForceAddEnterprise = AccountService.GetService().LoginResponse?.userInEnterprise;
            // A null LoginResponse or a null flag falls to the else branch, so the unguarded
            // LoginResponse read below runs only when the ?. found it non-null.
            if (isForceAddEnterprise == true)
            {
                CreateEnterprise.Visibility = Visibility.Collapsed;
                var isAdmin = AccountService.GetService().LoginResponse.admin;
                if (isAdmin)
                {
                    UserTypeBorder.Visibility = Visibility.Visible;
                    ManagerPlatform.Visibility = Visibility.Visible;
                }
                else
                {
                    ManagerPlatform.Visibility = Visibility.Collapsed;
                    UserTypeBorder.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                CreateEnterprise.Visibility =  Visibility.Visible;
                ManagerPlatform.Visibility = Visibility.Collapsed;
                // Users outside an enterprise see a resource text in place of an enterprise name.
                EnterpriseName.Text = (string)Application.Current.FindResource("NotBelongEnterprise");
            }
            // The name gets 102 units when UserType is shown and 152 otherwise.
            this.UserName.MaxWidth = UserType.Visibility == Visibility.Visible ? 102 : 152;
        }

        private void CreateEnterprise_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            AppUIState.getIntance().MainControlWindow.GotoContactPage();
        }

        private void DownloadPhoneApp_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            Process.Start(AppUIManager.GetManager().DownloadUrl);
        }

        private void UserGuide_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            Process.Start("https://www.vendor.example/support/tutorial#PC-client");
        }

        private void ManagerPlatform_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            Process.Start("https://vip.vendor.example/console/login");
        }

        private void HeaderPopupWindow_OnDeactivated(object sender, EventArgs e)
        {
            // A set flag lets exactly one deactivation pass without closing and is then cleared.
            if(mIsClickChangeHeader == false)
            {
                this.Close();
                AppUIState.getIntance().OpenMainControlWindow();
            }
            else
            {
                mIsClickChangeHeader = false;
            }
            
        }

        private void HeaderIconButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Set first so the deactivation caused by showing ChangeHeaderWindow skips the
            // close-and-reopen path.
            mIsClickChangeHeader = true;
            var headerButtonLocation = HeaderIconButton.PointToScreen(new Point(0, 0));
            // The button's top-left in screen coordinates is passed on, and ChangeHeaderWindow
            // places itself 20 units up and left of it.
            ChangeHeaderWindow window = new ChangeHeaderWindow(headerButtonLocation);
            this.LocationChanged += (o, args) =>
            {
                var location2 = HeaderIconButton.PointToScreen(new Point(0, 0));
                // Calls SetLocation again with the button's new screen point whenever this popup
                // moves.
                window.SetLocation(location2);
            };
            window.Show();

            this.Close();
        }
    }
}
