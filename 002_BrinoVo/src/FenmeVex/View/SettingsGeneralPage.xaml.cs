/*
 * Backs a WPF settings page: it copies current values from the account, config, call and AI
 * services into checkboxes and text fields, and writes each toggle back to its service, in several
 * cases also sending a small JSON device config through the nemo service. Email binding is a chain
 * of four steps: a modify or verify click calls restCheckRegisterFormat,
 * onRestCheckRegisterFormatResult then calls restBindEmail, onRestBindEmailResult opens the
 * verification window, and onAccessServerValidateMailSuccessed marks the address verified. The
 * page never calls these public callbacks itself, and mUserProfile and mIsModifyEmail carry state
 * between them. Saving or restoring the server address persists it through DatabaseService and
 * then raises LogoutClicked, as do several dialog confirmations.
 */
using System;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using FenmeVex.Service;
using VellaLix.Module.RestAPI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FenmeVex.View.Utils;
using System.Windows.Input;
using System.Text.RegularExpressions;
using FenmeVex.Common;
using System.Collections.Generic;
using VellaLix.Utils;
using FenmeVex.Locator;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using log4net;
using UICommons.Base;
using WinXYSDK;

namespace FenmeVex.View
{
    /// <summary>
    /// SettingsGeneralPage.xaml 的交互逻辑
    /// </summary>
    public partial class SettingsGeneralPage : Page 
    {
        //事件
        public delegate void delLogoutClicked();
        /// <summary>
        /// Raised whenever a change on this page ends the session: after the server address is
        /// saved or restored, and when the logout dialog, the proxy dialog or the server panel's
        /// view model confirms.
        /// </summary>
        public event delLogoutClicked LogoutClicked;

        //变量
        private UserProfile userProfile = new UserProfile();
        /// <summary>
        /// Empty until InitAppSettingsInfo loads the service's login info; cbAutoLogin_Click edits
        /// it and writes it back, and PasswordModifyBtn_Click reads its Name, so before that load
        /// the password flow returns early.
        /// </summary>
        private UICommons.Model.UserLoginInfo mLoginUserInfo = new UICommons.Model.UserLoginInfo();
        /// <summary>
        /// Email state shared across the binding steps: email is set when binding succeeds and
        /// validate when the server confirms.
        /// </summary>
        private UserProfile mUserProfile = new UserProfile();
        /// <summary>
        /// True when the flow started from modifyEmail_Click and false from verifyEmail_Click; it
        /// is passed to EmailVerifyWindow once binding succeeds.
        /// </summary>
        private bool mIsModifyEmail = false;
        /// <summary>
        /// Counts mouse-ups on the server text; OnLoaded resets it, and every fifth one reveals the
        /// hidden route panel.
        /// </summary>
        private int mServerTextBlockMouseUpCount = 0;

        //值保存
        private string oldServerAddress = string.Empty;
        private string pretbDisplayName_text = string.Empty;
        /// <summary>
        /// Last route record read by UpdateServerRouteSelected.
        /// </summary>
        private DBServerRouteConfig dbConfig = null;

        /// <summary>
        /// View model bound to ServerInfoStkp; InitAppSettingsInfo replaces it with a fresh one and
        /// subscribes LogoutDlgYesClicked to each new instance.
        /// </summary>
        private ServerViewModel ServerInfoStkpDatacontext;
        //获取日志实例
        private static readonly ILog log = LogManager.GetLogger(typeof(SettingsGeneralPage).Name);

        public SettingsGeneralPage()
        {
            InitializeComponent();

            // Created here as well so the server panel has a data context before
            // InitAppSettingsInfo runs.
            ServerInfoStkpDatacontext = new ServerViewModel();
            ServerInfoStkpDatacontext.LogoutClicked += LogoutDlgYesClicked;
            ServerInfoStkp.DataContext = ServerInfoStkpDatacontext;

            // For two customization keys the password-change button is hidden entirely.
            if (VersionUtil.CustomerizedKey.Equals("mitaro")||VersionUtil.CustomerizedKey.Equals("valsaza"))
            {
                ModifyPasswdBtn.Visibility = Visibility.Collapsed;
            }
            // The "private" version spec hides the reset button and the route panel;
            // ServerTextBlockMouseUp checks only the visibility, so five clicks can still show the
            // panel.
            if (AppUtils.getVersionSpec().Equals("private"))
            {
                btn_reset_default.Visibility = Visibility.Collapsed;
                RouteStack.Visibility = Visibility.Collapsed;               
            }
            this.Loaded += OnLoaded;
            this.Unloaded += SettingsGeneralPage_Unloaded;
        }

        private void SettingsGeneralPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 获取App设置信息
        /// </summary>
        public void InitAppSettingsInfo()
        {
            // Each call overwrites every control with the values the services hold now, so it can
            // be called again to refresh the page.
            cbAutoAnswer.IsChecked = AccountService.GetService().ClientConfigs.enableAutoAnswer;
            cbCallNoDisturbance.IsChecked = AccountService.GetService().ClientConfigs.enableNotDisturbIncall;
            cbHostNoDisturbance.IsChecked = AccountService.GetService().ClientConfigs.enableNotDisturbInHosting;
            cbCallRecovery.IsChecked = AccountService.GetService().ClientConfigs.enableCallRecovery;
            mLoginUserInfo = AccountService.GetService().LoginUserInfo;
            cbShareAudio.IsChecked = ConfigService.GetService().EnableContentAudio;
            cbAutoLogin.IsChecked = mLoginUserInfo.AutoLogin;
            // Outside production the hint carries the active address, built as hint text + "(" +
            // mServerAddress + ")"; in production the text is not touched here.
            if (!ServerManager.GetManager().IsPrdEnv)
            {
                ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + DatabaseService.GetService().AddressInfo.mServerAddress + ")";
            }
            // Replaces the view model set in the constructor; LogoutDlgYesClicked is attached to
            // the new instance.
            ServerInfoStkpDatacontext = new ServerViewModel();
            ServerInfoStkpDatacontext.LogoutClicked += LogoutDlgYesClicked;
            ServerInfoStkp.DataContext = ServerInfoStkpDatacontext;
            DisplayNameTB.Text = AccountService.GetService().DisplayName;
            DisplayNameInputErrorHint.Visibility = Visibility.Collapsed;
            cbEnteringTone.IsChecked = CallService.GetService().IsEnableEnteringTone();

            cbShowToolbarIncall.IsChecked = ConfigService.GetService().EnableShowToolbarIncall;
            cb_broadcast_local_badge.IsChecked = AiService.GetService().GetFaceDetectBroadcastBadge();

            mUserProfile = AccountService.GetService().UserProfile;
            tbEmail.Text = mUserProfile.email;
            // A null or zero-length email counts as not set; the two branches below differ by
            // whether this is a public build.
            if (mUserProfile.email == null || mUserProfile.email.Length <= 0)
            {
                //调试使用
                if (!AppUtils.s_IsPub)
                {
                    // In a non-public build the email box is disabled and widened to match the
                    // name box, and all three email buttons are hidden whatever the email state.
                    tbEmail.Width = DisplayNameTB.Width;
                    tbEmail.IsEnabled = false;
                    verifiedStatusTB.Visibility = Visibility.Visible;
                    verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
                    emailSetBtn.Visibility = Visibility.Collapsed;
                    emailVerifyBtn.Visibility = Visibility.Collapsed;
                    emailModifyBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // Public build with no email: only the Set button is offered.
                    verifiedStatusTB.Visibility = Visibility.Visible;
                    verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
                    emailSetBtn.Visibility = Visibility.Visible;
                    emailVerifyBtn.Visibility = Visibility.Collapsed;
                    emailModifyBtn.Visibility = Visibility.Collapsed;
                }


            }
            else
            {
                //调试使用
                if (!AppUtils.s_IsPub)
                {
                    // Non-public build with an email: the status text and every email button are
                    // hidden.
                    tbEmail.Width = DisplayNameTB.Width;
                    tbEmail.IsEnabled = false;
                    verifiedStatusTB.Visibility = Visibility.Collapsed;
                    emailModifyBtn.Visibility = Visibility.Collapsed;
                    emailSetBtn.Visibility = Visibility.Collapsed;
                    emailVerifyBtn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // With an email on record, an unvalidated profile offers Verify and a
                    // validated one offers Modify.
                    if (mUserProfile.validate == false)
                    {
                        verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                        emailModifyBtn.Visibility = Visibility.Collapsed;
                        emailSetBtn.Visibility = Visibility.Collapsed;
                        emailVerifyBtn.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
                        emailModifyBtn.Visibility = Visibility.Visible;
                        emailSetBtn.Visibility = Visibility.Collapsed;
                        emailVerifyBtn.Visibility = Visibility.Collapsed;
                    }
                }

            }
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            if (result == RestAPIResults.RestAPIResults_Returned_OK)
            {
                // Second step of the binding chain: once the format check passes, the plain
                // address from the box (not the Base64 form used for the check) is sent for
                // binding, and the page switches to the not-verified state.
                NemoServiceFactory.getNemoService()?.restBindEmail(tbEmail.Text);
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                emailModifyBtn.Visibility = Visibility.Collapsed;
                emailSetBtn.Visibility = Visibility.Collapsed;
                emailVerifyBtn.Visibility = Visibility.Visible;
            }
            else
            {
                // Any result other than OK is shown as a format error.
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }

        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            if (result == RestAPIResults.RestAPIResults_Returned_OK)
            {
                // Third step: the address is stored in the profile and pushed to the account
                // service before the verification window opens.
                mUserProfile.email = tbEmail.Text;
                AccountService.GetService().UserProfile = mUserProfile;
                // The main window is shaded to 0.3 and the verification window opens non-modal,
                // owned by the main window, with the modify/verify flag from the click that
                // started the chain.
                AppUIState.getIntance().SetMainWindowShadow(0.3);
                EmailVerifyWindow mEmailVerifyWindow = new EmailVerifyWindow(mIsModifyEmail);
                mEmailVerifyWindow.Owner = AppUIState.getIntance().MainControlWindow;
                mEmailVerifyWindow.Show();
            }
            else if (result == RestAPIResults.RestAPIResults_specific_email_exists)
            {
                // A duplicate address gets its own hint; any other failure leaves the page
                // unchanged.
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailExistErrorHint");
            }
        }
        public void onAccessServerValidateMailSuccessed()
        {
            // Final step: marks the profile validated, saves it, and switches the controls to the
            // verified state with only Modify available.
            mUserProfile.validate = true;
            AccountService.GetService().UserProfile = mUserProfile;
            verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
            emailModifyBtn.Visibility = Visibility.Visible;
            emailVerifyBtn.Visibility = Visibility.Collapsed;
            emailSetBtn.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 响应获取用户资料回调，用于处理显示
        /// </summary>
        /// <param name="profile"></param>
        public void onUserProfileChanged(UserProfile profile)
        {
            // The stored profile is the fallback name source for setDeskDisplayName; anonymous
            // logins keep their current name and skip that call.
            this.userProfile = profile;
            //获取用户资料之后，如果不是游客，则设置显示名称
            if (!AccountService.GetService().AnonymousLogin)
                setDeskDisplayName();
        }

        /// <summary>
        /// Resolves the name to show and apply: the service's name, or the profile's name when the
        /// service name is exactly string.Empty (a null name does not compare equal and is kept).
        /// </summary>
        private void setDeskDisplayName(bool isManualSet = false)
        {
            if (AccountService.GetService().DisplayName == string.Empty)
            {
                AccountService.GetService().DisplayName = userProfile.displayName;
            }
            DisplayNameTB.Text = AccountService.GetService().DisplayName;
            if (isManualSet)
            {
                // Only a manual edit is sent to the server; in every case the name is then applied
                // locally through SetDisplayName.
                NemoServiceFactory.getNemoService()?.restSetDisplayName(AccountService.GetService().DisplayName, true);
            }
            AccountService.GetService().SetDisplayName(AccountService.GetService().DisplayName);
        }

        private void DisplayNameTB_LostFocus(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the box differs from the stored name, so leaving the field
            // unchanged sends no request.
            if (!DisplayNameTB.Text.Equals(AccountService.GetService().DisplayName))
            {
                // Validation runs on the trimmed text: the first pattern flags any of ; : , = ( )
                // @ # * \ CR LF TAB ] [ } {, for example "Bob(1)" is rejected because of the "(".
                string contentText = DisplayNameTB.Text.Trim();//去除空格

                //";:,=()@#*\\\r\n\t]}["
                bool hasIllegalChars = Regex.IsMatch(contentText, @"[\;\:\,\=\(\)\@\#\*\\\r\n\t\]\[\}\{]+");

                // Also requires at least one non-space character, so text that trims to "" fails
                // this match and is flagged as illegal.
                string regexInChinese = @"[^ ]{1,}";
                hasIllegalChars |= !Regex.IsMatch(contentText, regexInChinese);

                if (hasIllegalChars)
                {
                    DisplayNameInputErrorHint.Visibility = Visibility.Visible;
                }
                else
                {
                    DisplayNameInputErrorHint.Visibility = Visibility.Collapsed;
                    // The previous name is kept as HistoryDisplayname before it is overwritten.
                    AccountService.GetService().HistoryDisplayname = AccountService.GetService().DisplayName;
                    AccountService.GetService().DisplayName = contentText;
                    // Passing true makes setDeskDisplayName push the new name to the server.
                    setDeskDisplayName(true);
                }


            }
        }
        
        private void cloudServer_Click(object sender, RoutedEventArgs e)
        {
            // An empty address falls back to the business host, and unparsable ports fall back to
            // 80 and 443; for example a port box holding "abc" gives 80.
            string addr = tbServerAddress.Text;
            if (string.IsNullOrEmpty(addr))
                addr = ServerManager.GetManager().GetBusinessHost();

            int httpport;
            if (!int.TryParse(tbHTTPport.Text, out httpport))
            {
                httpport = 80;
            }

            int httpsport;
            if (!int.TryParse(tbHTTPsport.Text, out httpsport))
            {
                httpsport = 443;
            }

            // Comparison is case-insensitive, so the business host typed in any case takes this
            // branch rather than being treated as a custom address.
            if (addr.ToLower().Equals(ServerManager.GetManager().GetBusinessHost().ToLower()))
            {
                // Two specific development hosts are stored as typed and flagged as user-assigned;
                // any other match stores the business host with the flag cleared. Both show the
                // business host as the display address.
                if (addr.ToLower().Equals("testdev.torrera.com")
                    || addr.ToLower().Equals("dev.torrera.com"))
                {
                    DatabaseService.GetService().AddressInfo.isUserAssignDomain = true;
                    DatabaseService.GetService().AddressInfo.mServerAddress = addr;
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
                //地址通常为ip，不含http://
                DatabaseService.GetService().AddressInfo.mServerAddress = addr;
                // A custom address is used for both the server and the display address and is
                // flagged as user-assigned.
                DatabaseService.GetService().AddressInfo.mDisplayAddress = addr;
                DatabaseService.GetService().AddressInfo.isUserAssignDomain = true;
            }

            DatabaseService.GetService().AddressInfo.mHttpPort = httpport;
            DatabaseService.GetService().AddressInfo.mHttpsPort = httpsport;

            // The same AddressInfo object is logged, persisted through UpdateServerAddress and
            // then applied through SetServerAddressInfo, in that order.
            log.Info("cloudServer_Click: " + JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
            DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);

            // Subscribers log out first; the login window is then reinitialised so it starts
            // against the new address.
            LogoutClicked?.Invoke();
            AppUIState.getIntance().LoginWindow.InitLoginWindow();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The face-detect badge rows are only ever made visible here, never hidden.
            if (FaceDetectService.GetService().ShowFaceDetect)
            {
                tb_broadcast_local_badge.Visibility = Visibility.Visible;
                sp_broadcast_local_badge.Visibility = Visibility.Visible;
            }
            // Resetting the counter makes the five-click count start fresh on every load.
            mServerTextBlockMouseUpCount = 0;
            ServerRouteList.ItemsSource = AppUIState.getIntance().RouteItemList;
            //获取语言列表
            //目前这些操作放在主界面，设置里面的值放在为系列页里面获取更好管理
            if (LanguageSelectList.ItemsSource == null)
            {
                // The language list is filled only on the first load; its selection is taken from
                // the language service's current index.
                LanguageSelectList.ItemsSource = LanguageService.GetService().GetLanguageCollection();
                LanguageSelectList.SelectedIndex = LanguageService.GetService().GetCurrentLanguageIndex();
            }
            // Route options are requested again on every load; the page does not handle their
            // arrival here.
            NemoServiceFactory.getNemoService()?.restGetRouteOptions();
        }

        public void UpdateServerRouteSelected()
        {            
            // Reads the stored route record, then picks which route row to select.
            dbConfig = NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
            string selectedItem = null;

            try
            {
                // When a stored selection exists and a user is logged in, the record is deleted
                // and the site code is then read from the copy already held in dbConfig, keyed by
                // the login Name.
                if (dbConfig != null && dbConfig.mUserSelectedSiteCode.Count > 0 && AccountService.GetService().LoginUserInfo != null)
                {
                    NemoServiceFactory.getNemoService()?.dbDeleteServerRouteInfo();
                    selectedItem = dbConfig.mUserSelectedSiteCode[(AccountService.GetService().LoginUserInfo.Name)];
                }
                else
                {
                    //selectItem缺少登录接口判断再次尝试查找
                    if (!string.IsNullOrEmpty(NetworkService.GetService().RouteOptions.currentSitePathId))
                    {
                        // Without a stored selection, the network service's current site path id
                        // is used if it matches an item in the route list.
                        foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                        {
                            if (item.currentSitePathId.Equals(NetworkService.GetService().RouteOptions.currentSitePathId))
                            {
                                selectedItem = item.currentSitePathId;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the lookups, such as a missing key, leaves an empty
                // selection, which falls through to the first row.
                selectedItem = "";
            }

            if (string.IsNullOrEmpty(selectedItem))
            {
                // Index 0 is the default route, the row RouteChangedEventHandle maps to
                // restSetDefaultRouteOption.
                ServerRouteList.SelectedIndex = 0;
            }
            else
            {
                bool foundLastUserSelectedItem = false;
                int selectIndex = 0;
                // Linear search by site path id: an id matching the third item selects index 2,
                // and no match falls back to index 0.
                foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                {
                    if (selectedItem.Equals(item.currentSitePathId))
                    {
                        ServerRouteList.SelectedIndex = selectIndex;
                        foundLastUserSelectedItem = true;
                        break;
                    }
                    selectIndex++;
                }

                if (!foundLastUserSelectedItem)
                {
                    ServerRouteList.SelectedIndex = 0;
                }
            }
        }

        private void ServerTextBlockMouseUp(object sender, MouseButtonEventArgs e)
        {
            mServerTextBlockMouseUpCount++;
            // Only the fifth, tenth and later multiples count, and only while the panel is hidden:
            // a count of 5 gives 5 % 5 == 0 and shows RouteStack, after which further clicks
            // change nothing.
            if (mServerTextBlockMouseUpCount%5 == 0 && RouteStack.Visibility != Visibility.Visible)
            {
                var readConfig = NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
                RouteStack.Visibility = Visibility.Visible;
            }
        }

        private void RouteChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {
            // Reacts to a change of route row; an index of -1 or past the end is ignored.
            var readConfig = NemoServiceFactory.getNemoService()?.dbGetServerRouteInfo();
            log.Info(String.Format("RouteChangedEventHandle, selectedIndex: {0}", this.ServerRouteList.SelectedIndex));

            if ((this.ServerRouteList.SelectedIndex >= 0) && (this.ServerRouteList.SelectedIndex < ServerRouteList.Items.Count))
            {
                string currentSelectedItem = "";
                // A stored selection for this user, keyed as country code + "-" + name, makes the
                // list select the item with the same site code as the chosen row, and the stored
                // record is then deleted.
                if (readConfig!=null && readConfig.mUserSelectedSiteCode.Count > 0)
                {
                    try
                    {
                        if (readConfig.mUserSelectedSiteCode != null && AccountService.GetService().LoginUserInfo != null)
                        {
                            currentSelectedItem = readConfig.mUserSelectedSiteCode[(AccountService.GetService().LoginUserInfo.CountryCode + "-" + AccountService.GetService().LoginUserInfo.Name)];
                            foreach (RouteItem item in AppUIState.getIntance().RouteItemList)
                            {
                                if (item.locationOfSiteCode.Equals(AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].locationOfSiteCode))
                                {
                                    this.ServerRouteList.SelectedItem = item;
                                    break;
                                }
                            }
                            
                            NemoServiceFactory.getNemoService()?.dbDeleteServerRouteInfo();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures in the stored-selection step are only logged; the chosen route
                        // is still applied below.
                        log.Error(ex);
                    }
                    finally
                    {
                    }
                }
                // The forced site is cleared before the new route is set.
                ConfigService.GetService().SetJsonConfig("{\"forceSite\":\"\"}");
                
                // Row 0 restores the default route; any other row sends that item's site path id
                // as the selected route.
                if (ServerRouteList.SelectedIndex == 0) {
                    NemoServiceFactory.getNemoService()?.restSetDefaultRouteOption();
                } else {
                    string selectedRouteDisplay = AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].currentSitePathId;

                    log.Info("selected site: " + selectedRouteDisplay);    

                    NemoServiceFactory.getNemoService()?.restSetRouteSelectedOption(AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].currentSitePathId);
                }

                // The chosen route's display name is recorded for the network test.
                NetTestData.GetInstance().CurrentServerRoute = AppUIState.getIntance().RouteItemList[ServerRouteList.SelectedIndex].displayName;
            }
        }

        private void RestoreBtn_Click(object sender, RoutedEventArgs e)
        {
            // Builds a fresh address record from the business host and its default ports; only
            // hadReplaceDomain is carried over from the current record.
            DBAddressInfo addrinfo = new DBAddressInfo();

            string mserver = ServerManager.GetManager().GetBusinessHost();

            addrinfo.mHttpPort = ServerManager.GetManager().GetHttpPort();
            addrinfo.mHttpsPort = ServerManager.GetManager().GetHttpsPort();
            //http server
            addrinfo.mDisplayAddress = mserver;

            addrinfo.isUserAssignDomain = false;

            addrinfo.hadReplaceDomain = DatabaseService.GetService().AddressInfo.hadReplaceDomain;
            // && binds tighter than ||, so the third condition is a single test: a custom app with
            // a custom server whose host is not the zone host. The two development hosts pass on
            // their own.
            if (mserver.Equals("dev.torrera.com")
                || mserver.Equals("testdev.torrera.com")
                || ServerManager.IsCustomApp() && ServerManager.GetManager().IsCustomServer && !mserver.Equals("zone.torrera.com"))
            {
                addrinfo.mServerAddress = mserver;
            }
            else
            {
                // Otherwise mServerAddress is left unset in the new record and GetRestZoneDomain
                // is called with the login view model's user name.
                AppUIState.getIntance()
                    .GetRestZoneDomain(ViewModelLocator.Instance.LoginVM.UserName, false);
            }

            // The record becomes the active AddressInfo before the hint is rebuilt, so the hint
            // shows the restored address.
            DatabaseService.GetService().AddressInfo = addrinfo;
            if (!ServerManager.GetManager().IsPrdEnv)
            {
                ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + DatabaseService.GetService().AddressInfo.mServerAddress + ")";
            }
            // The edit boxes are refilled so they match the restored values.
            tbServerAddress.Text = addrinfo.mDisplayAddress;
            tbHTTPport.Text = addrinfo.mHttpPort.ToString();
            tbHTTPsport.Text = addrinfo.mHttpsPort.ToString();
            log.Info("RestoreBtn_Click set server : " + JsonUtil.toJson(addrinfo));
            // Persisted and applied as in cloudServer_Click; unlike that handler, this one does
            // not reinitialise the login window after raising LogoutClicked.
            DatabaseService.GetService().UpdateServerAddress(addrinfo);
            DatabaseService.GetService().SetServerAddressInfo(addrinfo);

            LogoutClicked?.Invoke();
        }
        private void cbBroadcastLocalBadge(object sender, RoutedEventArgs e) {
            ConfigService.GetService().EnableContentAudio = cb_broadcast_local_badge.IsChecked.Value;
        }

        private void cbShareAudio_Click(object sender, RoutedEventArgs e)
        {
            ConfigService.GetService().EnableContentAudio = cbShareAudio.IsChecked.Value;
        }
        private void cbAutoLogin_Click(object sender, RoutedEventArgs e)
        {
            // Turning auto-login on also turns on password storage; turning it off leaves
            // StorePassword as it was.
            mLoginUserInfo.AutoLogin = cbAutoLogin.IsChecked.Value;
            //Automatically store pwd if select auto login
            if (mLoginUserInfo.AutoLogin)
            {
                mLoginUserInfo.StorePassword = true;
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = true;
            }
            else
            {
                ViewModelLocator.Instance.LoginVM.IsAutoLogin = false;
            }
            // The updated info goes back to the account service, and a database record is then
            // built from it.
            AccountService.GetService().LoginUserInfo = mLoginUserInfo;

            VellaLix.Service.Types.DBLoginUserInfo dbui = new VellaLix.Service.Types.DBLoginUserInfo();
            dbui.userID = mLoginUserInfo.Name;
            dbui.storePassword = mLoginUserInfo.StorePassword;
            dbui.autoLogin = mLoginUserInfo.AutoLogin;
            dbui.date = mLoginUserInfo.LoginDate;
            // The password is stored only when StorePassword is set, passed through
            // PasswordProtection.protect; otherwise an empty string is saved.
            if (mLoginUserInfo.StorePassword)
            {
                dbui.password = VellaLix.Utils.Common.PasswordProtection.protect(AccountService.GetService().LoginPassword);
            }
            else
            {
                dbui.password = string.Empty;
            }
            NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(dbui);
        }
        private void PasswordModifyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Without a login name there is no account to change, so the click is only logged.
            if (string.IsNullOrEmpty(mLoginUserInfo.Name))
            {
                log.Info("PasswordModifyBtn_Click, name is null");
                return;
            }
            // The source is recorded before the password flow starts.
            AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.SettingPage;
            AccountService.GetService().EnhancePasswordConfig(mLoginUserInfo.Name);
        }
        private void SwitchAccountBtn_Click(object sender, RoutedEventArgs e)
        {
            // The main window is shaded and a non-modal logout dialog opens; its Yes raises
            // LogoutClicked.
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            LogoutWindow mLogoutWindow = new LogoutWindow();
            mLogoutWindow.YesClicked += LogoutDlgYesClicked;
            // The owner is set only when the main window is loaded.
            if (AppUIState.getIntance().MainControlWindow.IsLoaded)
            {
                mLogoutWindow.Owner = AppUIState.getIntance().MainControlWindow;
            }
            mLogoutWindow.Show();
        }

        /// <summary>
        /// Shared handler that forwards every confirmation to LogoutClicked.
        /// </summary>
        private void LogoutDlgYesClicked()
        {
            LogoutClicked?.Invoke();
        }

        private void ProxyBtn_Click(object sender, RoutedEventArgs e)
        {
            // Uses the single ProxySetWindow held by AppUIState rather than creating a new one;
            // its Yes is forwarded to LogoutClicked.
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            ProxySetWindow mProxySetWindow = AppUIState.getIntance().ProxySetWindow;
            mProxySetWindow.Owner = AppUIState.getIntance().MainControlWindow;
            mProxySetWindow.YesClicked += LogoutDlgYesClicked;
            AppUIState.getIntance().OpenProxySetWindow();
        }
        private void NetTestBtn_Click(object sender, RoutedEventArgs e)
        {
            // A new network test window opens on each click, shaded and owned by the main window.
            AppUIState.getIntance().SetMainWindowShadow(0.3);
            NetTestWindow mPingWindow = new NetTestWindow();
            mPingWindow.Owner = AppUIState.getIntance().MainControlWindow;
            mPingWindow.Show();

        }

        private void modifyEmail_Click(object sender, RoutedEventArgs e)
        {
            String tbEmailText = tbEmail.Text;
            // Only a minimal check is made: non-empty and containing "@", so "a@b" passes and "ab"
            // fails.
            if (tbEmailText.Length <= 0 || tbEmailText.IndexOf("@") == -1)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                emailInputErrorHint.Text = "";
                //邮箱如果变动就进行发送
                if (mUserProfile.email == null || !(mUserProfile.email.Equals(tbEmailText)))
                {
                    // A request is sent only when the address differs from the stored one; the
                    // text is encoded with the system default code page and Base64 before the
                    // format check.
                    byte[] bytesEncode = System.Text.Encoding.Default.GetBytes(tbEmailText);
                    string encodeString = Convert.ToBase64String(bytesEncode);
                    mIsModifyEmail = true;
                    NemoServiceFactory.getNemoService()?.restCheckRegisterFormat(0, encodeString);
                }

            }
        }
        private void verifyEmail_Click(object sender, RoutedEventArgs e)
        {
            // Same check as modifyEmail_Click, but the request is always sent and the flow is
            // marked as a verification rather than a modification.
            String tbEmailText = tbEmail.Text;
            if (tbEmailText.Length <= 0 || tbEmailText.IndexOf("@") == -1)
            {
                emailInputErrorHint.Text = (string)Application.Current.FindResource("TBEmailInputErrorHint");
            }
            else
            {
                emailInputErrorHint.Text = "";
                byte[] bytesEncode = System.Text.Encoding.Default.GetBytes(tbEmailText);
                string encodeString = Convert.ToBase64String(bytesEncode);
                mIsModifyEmail = false;
                NemoServiceFactory.getNemoService()?.restCheckRegisterFormat(0, encodeString);
            }
        }

        private void cbAutoAnswer_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = cbAutoAnswer.IsChecked.Value;
            // This toggle sends "1" or "0" where the other call toggles send "true" or "false":
            // checked gives {"autoAnswer":"1"}. The local config is updated before the device
            // config is sent.
            string str = "{\"autoAnswer\":\"" + (isChecked ? "1" : "0") + "\"}";
            AccountService.GetService().ClientConfigs.enableAutoAnswer = isChecked;

            //发送SDK配置
            NemoServiceFactory.getNemoService()?.restSetDeviceConfig(str);
        }

        private void cbCallNoDisturbance_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = cbCallNoDisturbance.IsChecked.Value;
            // Checked gives {"noDisturbIncall":"true"}; the local flag is set before the request.
            string str = "{\"noDisturbIncall\":\"" + (isChecked ? "true" : "false") + "\"}";

            AccountService.GetService().ClientConfigs.enableNotDisturbIncall = isChecked;
            //发送SDK配置
            NemoServiceFactory.getNemoService()?.restSetDeviceConfig(str);
        }
        private void cbCallRecovery_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = cbCallRecovery.IsChecked.Value;
            // Checked gives {"enableCallRecovery":"true"}; the local flag is set before the
            // request.
            string str = "{\"enableCallRecovery\":\"" + (isChecked ? "true" : "false") + "\"}";

            AccountService.GetService().ClientConfigs.enableCallRecovery = isChecked;
            //发送SDK配置
            NemoServiceFactory.getNemoService()?.restSetDeviceConfig(str);
        }


        private void border_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight for bordered rows: the brush swaps to the hover resource here and
            // back to the default brush on leave.
            Border border = sender as Border;
            border.BorderBrush = (System.Windows.Media.Brush)this.FindResource("DefaultBorderOverColor");
        }

        private void border_MouseLeave(object sender, MouseEventArgs e)
        {
            Border border = sender as Border;
            border.BorderBrush = (System.Windows.Media.Brush)this.FindResource("defaultBorderBrush");
        }

        //updated methods for language selection
        private void LanguageSelectList_OnSelectionChangedChangedEventHandle(object sender, SelectionChangedEventArgs e)
        {
            //update by language
            if (LanguageSelectList.SelectedIndex == -1)
            {
                // -1 means nothing is selected, so there is no language to switch to.
                return;
            }
            // After switching, strings that were copied from resources in code do not update by
            // themselves, so the QR text and the page texts are read again.
            LanguageService.GetService().SwitchLanguage(LanguageSelectList.SelectedIndex);
            MainViewModel.GetInstance().QRString = (string)Application.Current.TryFindResource("QRjoinMeeting");
            UpdateLangByManuel();
        }

        /// <summary>
        /// 手动切换语言方式 
        /// </summary>
        private void UpdateLangByManuel()
        {
            // Route options are requested again, and text that was set from resources in code is
            // rebuilt in the new language.
            NemoServiceFactory.getNemoService()?.restGetRouteOptions();

            mUserProfile = AccountService.GetService().UserProfile;
            // The email status follows the same three states as InitAppSettingsInfo: not set, not
            // verified, verified.
            if (mUserProfile.email == null || mUserProfile.email.Length <= 0) {
                verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotSet");
            }
            else
            {
                if (mUserProfile.validate == false)
                {                    
                    verifiedStatusTB.Text = (string)Application.Current.FindResource("generalNotVerified");
                }
                else
                {
                    verifiedStatusTB.Text = (string)Application.Current.FindResource("generalVerified");
                }
            }

            // Unlike InitAppSettingsInfo, production also gets the plain hint here so it is
            // translated.
            if (!ServerManager.GetManager().IsPrdEnv)
            {
                ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + DatabaseService.GetService().AddressInfo.mServerAddress + ")";
            }
            else
            {
                ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint");
            }
            // The business name is refreshed for the new language.
            MainViewModel.GetInstance().GetBusunessName();
        }

        private void cbHostNoDisturbance_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = cbHostNoDisturbance.IsChecked.Value;
            string str = "{\"noDisturbInHosting\":\"" + (isChecked ? "true" : "false") + "\"}";
            AccountService.GetService().ClientConfigs.enableNotDisturbInHosting = isChecked;

            //发送SDK配置
            NemoServiceFactory.getNemoService()?.restSetDeviceConfig(str);
        }

        private void tbServerAddress_GotFocus(object sender, RoutedEventArgs e)
        {
            // Remembers the text as it was on entry and hides any earlier validation message.
            oldServerAddress = tbServerAddress.Text;
            tbServerValidate.Visibility = Visibility.Collapsed;
        }

        private void tbServerAddress_LostFocus(object sender, RoutedEventArgs e)
        {
            // When the text is not a valid domain, the message is shown, the hint is refreshed and
            // the text entered on focus is put back.
            if (!UICommons.Base.Utils.IsDomain(tbServerAddress.Text))
            {
                tbServerValidate.Visibility = Visibility.Visible;
                //恢复默认配置
                if (!ServerManager.GetManager().IsPrdEnv)
                {
                    ServerAddrTb.Text = (string)Application.Current.FindResource("setServerAddressHint") + "(" + DatabaseService.GetService().AddressInfo.mServerAddress + ")";
                }
                tbServerAddress.Text = oldServerAddress;
            }
        }
        
        public void ReloadDisplayname(string name)
        {
            // Updates only the box; the account service is not changed.
            DisplayNameTB.Text = name;
        }
        
        public void ResetText()
        {
            emailInputErrorHint.Text = "";
        }

        private void cbEnteringTone_Click(object sender, RoutedEventArgs e)
        {
            // Entering-tone and in-call toolbar switches go straight to their services with no
            // device config request.
            bool isChecked = cbEnteringTone.IsChecked.Value;
            CallService.GetService().UpdateEnteringTone(isChecked);
        }

        private void cbShowToolbarIncall_Click(object sender, RoutedEventArgs e)
        {
            bool isChecked = cbShowToolbarIncall.IsChecked.Value;
            ConfigService.GetService().EnableShowToolbarIncall = isChecked;
        }


        private void DisplayNameTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The current error state is passed as allLegal, and the hint shows whenever
            // CheckTextBoxInput returns false.
            bool allLegal = (Visibility.Visible != DisplayNameInputErrorHint.Visibility);
            bool bRes = AppUIState.getIntance().CheckTextBoxInput(DisplayNameTB, e, allLegal);
            DisplayNameInputErrorHint.Visibility = (bRes ? Visibility.Collapsed : Visibility.Visible);
        }

        private void cbBroadcastLocalBadge_Click(object sender, RoutedEventArgs e) {
            // A null checkbox state counts as unchecked.
            bool isChecked = cb_broadcast_local_badge.IsChecked.GetValueOrDefault();
            AiService.GetService().SetFaceDetectBroadcastBadge(isChecked);
            // When broadcasting is turned off, a badge record carrying only sourceId =
            // GlobalDefs.LocalStr is sent to the AI service.
            if (!isChecked) {
                BadgeInfoManaged info = new BadgeInfoManaged();
                info.sourceId = GlobalDefs.LocalStr;
                AiService.GetService().UpdateBadgeInfo(info);
            }
            log.Info(String.Format("[fd] {0} set broadcast local badge : {1}", "SettingsGeneralPage", isChecked));
        }
    }
}
