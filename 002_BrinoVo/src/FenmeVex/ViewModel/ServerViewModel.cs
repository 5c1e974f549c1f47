/*
 * Edits and saves the server address the client connects to, for a login-time dialog and a
 * settings page. The constructor picks one of two layouts: a drop-down of custom servers when
 * custom servers are enabled and more than one exists, otherwise free-text host and port fields
 * filled from the stored address. The confirm, settings and restore commands all write
 * DatabaseService's AddressInfo, log it and pass it to UpdateServerAddress and then
 * SetServerAddressInfo. The settings and login-restore variants also raise LogoutClicked. Focus
 * commands validate the host text and put back the value captured when the field gained focus.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Locator;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using UICommons.Base;

namespace FenmeVex.ViewModel
{
    public class ServerViewModel : XyBaseViewModel
    {
        public ServerModel ServerInfo { get; private set; } = new ServerModel();
        private ILog log = LogManager.GetLogger("ServerViewModel");
        private IBaseWindowView view;
        private RelayCommand mEnsureCommand;
        /// <summary>
        /// Holds the host text captured when the host field gains focus; CheckServerAddress puts it
        /// back on invalid input. It starts empty, so a check that runs before any focus resets the
        /// host to an empty string.
        /// </summary>
        private string oldServerAddress = string.Empty;

        public ServerViewModel()
        {
            InitServerHint();
            // The current state is copied before subscribing, so the flag is correct even if no
            // change event ever fires.
            ServerInfo.IsServerConnected = AccessServerService.GetService().IsServerConnected;
            AccessServerService.GetService().OnAccessServerWsConChanged += OnServerConnectedChanged;
            // With one custom server or none, the editable layout is used instead.
            if (ServerManager.GetManager().IsCustomServer && ServerManager.GetManager().CustomServers.Count > 1)
            {
                ServerInfo.EditableHostVisibility = Visibility.Collapsed;
                ServerInfo.SelectHostVisibility = Visibility.Visible;

                ObservableCollection<CustomServer> availableServers = new ObservableCollection<CustomServer>();
                foreach (CustomServer server in ServerManager.GetManager().CustomServers)
                {
                    availableServers.Add(server);
                }
                ServerInfo.ServersDisplayPath = ServerManager.GetManager().IsShowCustomServerName ? "Name" : "Host";
                ServerInfo.AvailableServers = availableServers;

                foreach (CustomServer server in ServerInfo.AvailableServers)
                {
                    // Matching is an exact, case-sensitive comparison with the stored server
                    // address; the first match fills every field and ends the loop.
                    if (server.Host == DatabaseService.GetService().AddressInfo.mServerAddress)
                    {
                        ServerInfo.SelectedCustomServer = server;
                        ServerInfo.ServerHost = server.Host;
                        ServerInfo.ServerHttpPort = server.HttpPort.ToString();
                        ServerInfo.ServerHttpsPort = server.HttpsPort.ToString();
                        ServerInfo.ServerName = server.Name;
                        break;
                    }
                }

                if (ServerInfo.SelectedCustomServer == null)
                {
                    // With no stored match the first server is preselected, but this fallback does
                    // not fill the host, port and name fields. The index is valid because this
                    // branch requires more than one server.
                    ServerInfo.SelectedCustomServer = ServerInfo.AvailableServers[0];
                }

                ServerInfo.IsServerPortReadOnly = !ServerManager.GetManager().ServerPortEditable;
            }
            else
            {
                ServerInfo.EditableHostVisibility = Visibility.Visible;
                ServerInfo.SelectHostVisibility = Visibility.Collapsed;
                // The editable field shows the display address, which can differ from the real
                // server address, for example after the business-host branch of
                // ChangeServerAddress.
                ServerInfo.ServerHost = DatabaseService.GetService().AddressInfo.mDisplayAddress;
                ServerInfo.ServerHttpPort = DatabaseService.GetService().AddressInfo.mHttpPort.ToString();
                ServerInfo.ServerHttpsPort = DatabaseService.GetService().AddressInfo.mHttpsPort.ToString();
                ServerInfo.IsServerPortReadOnly = false;
            }
        }

        public ServerViewModel(IBaseWindowView viewPara)
            : this()
        {
            if (viewPara != null)
            {
                this.view = viewPara;
                // Closing the window runs Cleanup, which detaches the connection handler.
                this.view.Closed += View_Closed;
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            AccessServerService.GetService().OnAccessServerWsConChanged -= OnServerConnectedChanged;
        }

        private void View_Closed(object sender, EventArgs e)
        {
            this.Cleanup();
        }

        private void OnServerConnectedChanged(bool connect)
        {
            ServerInfo.IsServerConnected = connect;
        }

        private void InitServerHint()
        {
            // The private version spec hides the reset button and leaves the hint empty; every
            // other spec shows the business host as the hint.
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                ServerInfo.ServerHint = "";
                ServerInfo.ResetBtnVisibility = Visibility.Collapsed;
            }
            else
            {
                ServerInfo.ServerHint = ServerManager.GetManager().GetBusinessHost();
            }
        }

        public RelayCommand EnsureCommand
        {
            get
            {
                if (mEnsureCommand == null)
                {
                    mEnsureCommand = new RelayCommand(EnsureBtn_click);
                }
                return mEnsureCommand;
            }
        }

        private void EnsureBtn_click()
        {

            // The address is saved before validation. A host that fails IsDomain is still stored
            // and the login window is still refreshed; only the close is skipped, so the dialog
            // stays open.
            string serverAddress = ChangeServerAddress();

            //change server address refresh login window
            AppUIState.getIntance().LoginWindow.InitLoginWindow();

            if (!Utils.IsDomain(serverAddress))
            {
                return;
            }
            view?.Close();
        }

        private string ChangeServerAddress()
        {
            string serverAddress = ServerInfo.ServerHost;
            // A blank host falls back to the business host, so clearing the field and confirming
            // goes through the business-host branch below.
            if (string.IsNullOrEmpty(serverAddress)) serverAddress = ServerManager.GetManager().GetBusinessHost();

            int httpport = 0;
            // Text that does not parse falls back to the standard port: for example "abc" becomes
            // 80 here and 443 for HTTPS.
            if (!Int32.TryParse(ServerInfo.ServerHttpPort, out httpport))
            {
                httpport = 80;
            }

            int httpsport = 0;
            if (!Int32.TryParse(ServerInfo.ServerHttpsPort, out httpsport))
            {
                httpsport = 443;
            }

            // The comparison ignores case. Typing the business host stores the business host as
            // the real address and marks it as not user-assigned, unless it is one of the two
            // development hosts, which are stored as typed and flagged user-assigned. In both
            // cases the display address becomes the business host.
            if (serverAddress.ToLower().Equals(ServerManager.GetManager().GetBusinessHost().ToLower()))
            {
                if (serverAddress.ToLower().Equals("testdev.vendor.example") || serverAddress.ToLower().Equals("dev.vendor.example"))
                {
                    DatabaseService.GetService().AddressInfo.isUserAssignDomain = true;
                    DatabaseService.GetService().AddressInfo.mServerAddress = serverAddress;
                }
                else
                {
                    DatabaseService.GetService().AddressInfo.mServerAddress = ServerManager.GetManager().GetBusinessHost();
                    DatabaseService.GetService().AddressInfo.isUserAssignDomain = false;
                }
                DatabaseService.GetService().AddressInfo.mDisplayAddress = ServerManager.GetManager().GetBusinessHost();
            }
            else
            {
                // Any other host is stored as both the real and the display address and is marked
                // user-assigned.
                DatabaseService.GetService().AddressInfo.mServerAddress = serverAddress;
                DatabaseService.GetService().AddressInfo.mDisplayAddress = serverAddress;
                DatabaseService.GetService().AddressInfo.isUserAssignDomain = true;
            }
            DatabaseService.GetService().AddressInfo.mHttpPort = httpport;
            DatabaseService.GetService().AddressInfo.mHttpsPort = httpsport;
            log.Info("change server address: " + JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
            // Both calls receive the same AddressInfo object after the ports are written, so both
            // see the final values.
            DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            // Returns the host actually used, which is the business host when the field was blank.
            return serverAddress;
        }

        private RelayCommand mSettingChangeServerAddressCmd;
        public RelayCommand SettingChangeServerAddressCmd
        {
            get
            {
                if (mSettingChangeServerAddressCmd == null)
                {
                    mSettingChangeServerAddressCmd = new RelayCommand(SeetingChangeServerAddress);
                }
                return mSettingChangeServerAddressCmd;
            }
        }

        /// <summary>
        /// Raised after the address changes in settings and after the login-time restore; the
        /// delegate type comes from SettingsGeneralPage.
        /// </summary>
        public event SettingsGeneralPage.delLogoutClicked LogoutClicked;

        //登录之后，设置里修改服务地址
        private void SeetingChangeServerAddress()
        {
            // Unlike EnsureBtn_click, this path has no IsDomain check and closes no window. The
            // address is saved, LogoutClicked is raised, and then the login window is
            // re-initialised.
            ChangeServerAddress();
            LogoutClicked?.Invoke();
            //change server address refresh login window
            AppUIState.getIntance().LoginWindow.InitLoginWindow();
        }

        private RelayCommand mRestoreCommand;

        public RelayCommand RestoreCommand
        {
            get
            {
                if (mRestoreCommand == null)
                {
                    mRestoreCommand = new RelayCommand(RestoreBtn_Click);
                }
                return mRestoreCommand;
            }
        }

        private void RestoreBtn_Click()
        {
            // A new object replaces AddressInfo, so only the fields set here survive.
            // hadReplaceDomain is the only value carried over from the current info.
            DBAddressInfo dBAddressInfo = new DBAddressInfo();
            string newhost = ServerManager.GetManager().GetBusinessHost();
            dBAddressInfo.mHttpPort = ServerManager.GetManager().GetHttpPort();
            dBAddressInfo.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
            dBAddressInfo.mDisplayAddress = newhost;
            dBAddressInfo.isUserAssignDomain = false;
            dBAddressInfo.hadReplaceDomain = DatabaseService.GetService().AddressInfo.hadReplaceDomain;
            // The real address is set directly only for the development hosts, or for a custom app
            // with custom servers whose host is not the zone host.
            if (newhost.Equals("dev.vendor.example") ||
                newhost.Equals("testdev.vendor.example") ||
                (ServerManager.IsCustomApp() && ServerManager.GetManager().IsCustomServer && newhost != "zone.vendor.example"))
            {
                dBAddressInfo.mServerAddress = newhost;
            }
            else
            {
                // This branch does not set mServerAddress on the new object. GetRestZoneDomain is
                // called with the login user name while the old AddressInfo is still in place,
                // because the replacement happens afterwards.
                AppUIState.getIntance().GetRestZoneDomain(ViewModelLocator.Instance.LoginVM.UserName, false);
            }
            DatabaseService.GetService().AddressInfo = dBAddressInfo;
            ServerInfo.ServerHost = dBAddressInfo.mDisplayAddress;
            ServerInfo.ServerHttpPort = dBAddressInfo.mHttpPort.ToString();
            ServerInfo.ServerHttpsPort = dBAddressInfo.mHttpsPort.ToString();

            // Outside production, the hint shows the real address now held in AddressInfo.
            if (!ServerManager.GetManager().IsPrdEnv)
            {
                ServerInfo.ServerAddressHint = Res.GetString("setServerAddressHint") + "(" + DatabaseService.GetService().AddressInfo.mServerAddress + ")";
            }
            log.Info("RestoreBtn_Click set server :" + JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
            DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
        }

        private RelayCommand mLoginRestoreServerCmd;
        public RelayCommand LoginRestoreServerCmd
        {
            get
            {
                if (mLoginRestoreServerCmd == null)
                {
                    mLoginRestoreServerCmd = new RelayCommand(() =>
                    {
                        // Defaults are restored first and LogoutClicked is raised after, so
                        // subscribers see the restored address.
                        RestoreBtn_Click();
                        LogoutClicked?.Invoke();
                    });
                }
                return mLoginRestoreServerCmd;
            }
        }

        private RelayCommand mServerAddressLostFocus;
        public RelayCommand ServerAddressLostFocus
        {
            get
            {
                if (mServerAddressLostFocus == null)
                {
                    mServerAddressLostFocus = new RelayCommand(CheckServerAddress);
                }
                return mServerAddressLostFocus;
            }
        }

        private void CheckServerAddress()
        {
            // Runs when the host field loses focus and when the confirm button gains focus.
            if (!Utils.IsDomain(ServerInfo.ServerHost))
            {
                ServerInfo.ServerValidateVisibility = Visibility.Visible;
                if (!ServerManager.GetManager().IsPrdEnv)
                {
                    ServerInfo.ServerAddressHint = Res.GetString("setServerAddressHint") + "(" +
                        DatabaseService.GetService().AddressInfo.mServerAddress + ")";
                }
                // After a failed check the field shows the host captured on focus, not the
                // rejected text.
                ServerInfo.ServerHost = oldServerAddress;
                return;
            }
            ServerInfo.ServerValidateVisibility = Visibility.Collapsed;
            // A valid host hides the error and resets the hint without the address suffix.
            ServerInfo.ServerAddressHint = Res.GetString("setServerAddressHint");
        }

        private RelayCommand mServerAddressGetFocusCmd;
        public RelayCommand ServerAddressGetFocusCmd
        {
            get
            {
                if (mServerAddressGetFocusCmd == null)
                {
                    mServerAddressGetFocusCmd = new RelayCommand(() =>
                    {
                        // This is the value CheckServerAddress puts back when the new text fails
                        // validation.
                        oldServerAddress = ServerInfo.ServerHost;
                        ServerInfo.ServerValidateVisibility = Visibility.Collapsed;
                    });
                }
                return mServerAddressGetFocusCmd;
            }
        }

        private RelayCommand mEnsureBtnGetFocusCmd;
        public RelayCommand EnsureBtnGetFocusCmd
        {
            get
            {
                if (mEnsureBtnGetFocusCmd == null)
                {
                    // Focusing the confirm button validates the host before the click, and an
                    // invalid host is reverted at that point.
                    mEnsureBtnGetFocusCmd = new RelayCommand(CheckServerAddress);
                }
                return mEnsureBtnGetFocusCmd;
            }
        }

        private RelayCommand mEnsureBtnLostFocusCmd;
        public RelayCommand EnsureBtnLostFocusCmd
        {
            get
            {
                if (mEnsureBtnLostFocusCmd == null)
                {
                    mEnsureBtnLostFocusCmd = new RelayCommand(() =>
                    {
                        // Only hides the error; the host text is left as it is.
                        ServerInfo.ServerValidateVisibility = Visibility.Collapsed;
                    });
                }
                return mEnsureBtnLostFocusCmd;
            }
        }
    }
}
