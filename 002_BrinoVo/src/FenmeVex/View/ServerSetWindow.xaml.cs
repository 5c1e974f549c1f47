/*
 * Code-behind for the server settings window, which edits the address and ports held in
 * DatabaseService's shared AddressInfo object. The confirm handler reads the three text boxes,
 * chooses the server and display addresses by comparing the typed host with ServerManager's
 * business host, then saves the result and reinitialises the login window. The restore handler
 * rebuilds the settings from ServerManager defaults, writes them back into the text boxes and
 * saves them without closing. Focus changes on the address box and confirm button are passed on to
 * commands of the ServerViewModel set as DataContext in the constructor.
 */
using log4net;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// ServerSetWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServerSetWindow : OWindow, IBaseWindowView
    {
        private static readonly ILog Log = LogManager.GetLogger("ServerSetWindow");
        /// <summary>
        /// Set to the address box text each time that box gains focus.
        /// </summary>
        private string oldServerAddress = string.Empty;
        /// <summary>
        /// Decides whether confirming closes the window: while true, as initialised, the click
        /// closes it; if false, the click only sets it back to true.
        /// </summary>
        private bool userHasSeeClearlyHit = true;//用户是否看清弹出框提示

        public ServerSetWindow()
        {
            InitializeComponent();
            DataContext = new ServerViewModel(this);
        }

        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void EnsureBtn_click(object sender, RoutedEventArgs e)
        {
            string serverAddress = tbServerAddress.Text.Trim();
            string newServerAddress = ServerManager.GetManager().GetBusinessHost();

            // Seeds an empty stored server address with the business host when AppUtils.s_IsPub is
            // set, otherwise with the DefaultServerUrl app setting.
            if (string.IsNullOrEmpty(DatabaseService.GetService().AddressInfo.mServerAddress))
            {
                DatabaseService.GetService().AddressInfo.mServerAddress = AppUtils.s_IsPub ? newServerAddress : ConfigurationManager.AppSettings["DefaultServerUrl"];
            }

            // A port box that does not parse falls back to the standard port, so "abc" or an empty
            // box gives 80 here, while "8080" is kept.
            int httpPort;
            if (!int.TryParse(tbHTTPport.Text, out httpPort))
            {
                httpPort = 80;
            }
            int httpsPort;
            if (!int.TryParse(tbHTTPsport.Text, out httpsPort))
            {
                httpsPort = 443;
            }

            // The comparison ignores case, so typing the business host in capitals still takes
            // this branch.
            if (serverAddress.ToLower().Equals(newServerAddress.ToLower()))
            {
                // The two dev hosts keep the typed value and stay flagged as user-assigned; any
                // other match stores the business host with the flag cleared.
                if (serverAddress.ToLower().Equals("testdev.conference.example") ||
                    serverAddress.ToLower().Equals("dev.conference.example"))
                {
                    DatabaseService.GetService().AddressInfo.isUserAssignDomain = true;
                    DatabaseService.GetService().AddressInfo.mServerAddress = serverAddress;
                }
                else
                {
                    DatabaseService.GetService().AddressInfo.isUserAssignDomain = false;
                    DatabaseService.GetService().AddressInfo.mServerAddress = newServerAddress;
                }

                // In both cases the display address is the business host, not the typed text.
                DatabaseService.GetService().AddressInfo.mDisplayAddress = newServerAddress;
            }
            else
            {
                // A host other than the business host is used as typed for both addresses and
                // marked user-assigned.
                DatabaseService.GetService().AddressInfo.mServerAddress = serverAddress;
                DatabaseService.GetService().AddressInfo.mDisplayAddress = serverAddress;
                DatabaseService.GetService().AddressInfo.isUserAssignDomain = true;
            }

            DatabaseService.GetService().AddressInfo.mHttpPort = httpPort;
            DatabaseService.GetService().AddressInfo.mHttpsPort = httpsPort;

            //更新当前选中的server
            Log.Info($"EnsureBtn_click set server: {JsonUtil.toJson(DatabaseService.GetService().AddressInfo)}");
            // Both save calls get the same shared AddressInfo object just edited, and the login
            // window is reinitialised only after them.
            DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            AppUIState.getIntance().LoginWindow.InitLoginWindow();

            if (!userHasSeeClearlyHit)
            {
                userHasSeeClearlyHit = true;
            }
            else Close();
        }

        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new object replaces the settings outright; only hadReplaceDomain is copied over
            // from the current ones.
            DBAddressInfo dBAddressInfo = new DBAddressInfo();

            string address = ServerManager.GetManager().GetBusinessHost();

            dBAddressInfo.mHttpPort = ServerManager.GetManager().GetHttpPort();
            dBAddressInfo.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
            dBAddressInfo.mDisplayAddress = address;
            dBAddressInfo.isUserAssignDomain = false;
            dBAddressInfo.hadReplaceDomain = DatabaseService.GetService().AddressInfo.hadReplaceDomain;

            // The dev hosts, and a custom app on a custom server other than the zone host, use the
            // business host directly as the server address.
            if (address.Equals("dev.conference.example") || address.Equals("testdev.conference.example") || (ServerManager.IsCustomApp() && ServerManager.GetManager().IsCustomServer && address != "zone.conference.example"))  //dev环境 不重新获取domain
            {
                dBAddressInfo.mServerAddress = address;
            }
            else
            {  //医疗定制版 采用兼容方式 取域名方式修改
                // This call runs before the new object is assigned, so anything it reads from
                // DatabaseService's AddressInfo is still the previous settings.
                AppUIState.getIntance().GetRestZoneDomain(ViewModelLocator.Instance.LoginVM.UserName, false);
            }

            DatabaseService.GetService().AddressInfo = dBAddressInfo;
            // The text boxes are refreshed from the restored values, so a later confirm saves them
            // again.
            tbServerAddress.Text = dBAddressInfo.mDisplayAddress;
            tbHTTPport.Text = dBAddressInfo.mHttpPort.ToString();
            tbHTTPsport.Text = dBAddressInfo.mHttpsPort.ToString();

            //更新当前选中的server
            Log.Info($"RestoreBtn_Click set server :{JsonUtil.toJson(DatabaseService.GetService().AddressInfo)}");
            // Unlike confirm, restore saves without reinitialising the login window or closing
            // this one.
            DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void bg_MouseEnter(object sender, MouseEventArgs e)
        {
            // The `as` cast makes the hover colour change apply only when the sender is a Border;
            // other senders are ignored.
            Border bd = sender as Border;
            if (bd != null)
                bd.BorderBrush = Res.GetBrush("DefaultBorderOverColor");

        }

        private void bd_server_MouseLeave(object sender, MouseEventArgs e)
        {
            Border bd = sender as Border;
            if (bd != null)
                bd.BorderBrush = Res.GetBrush("defaultBorderBrush");
        }


        /// <summary>
        /// Focus handlers run ServerViewModel commands with a null parameter.
        /// </summary>
        private void tbServerAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ServerViewModel).ServerAddressLostFocus.Execute(null);
        }

        private void tbServerAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            oldServerAddress = tbServerAddress.Text;
            (DataContext as ServerViewModel).ServerAddressGetFocusCmd.Execute(null);
        }

        private void Button_GotFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ServerViewModel).EnsureBtnGetFocusCmd.Execute(null);
        }

        private void Button_LostFocus(object sender, RoutedEventArgs e)
        {
            (DataContext as ServerViewModel).EnsureBtnLostFocusCmd.Execute(null);
        }
    }
}
