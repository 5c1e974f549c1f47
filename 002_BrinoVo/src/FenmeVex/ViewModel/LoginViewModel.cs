/*
 * Backs the login window as an MVVM view model. It holds the form state for password,
 * verification-code, two-step, QR-scan, third-party and enterprise-SSO login, and for registration
 * and password reset. It turns commands into requests on the service from
 * NemoServiceFactory.getNemoService(). Replies come back through public callbacks such as
 * onLoginResult, onLoginQRinfoResult, onGetLoginUserListResult and onEnterpriseDomainResponse,
 * which update bound properties and LoginState. LoginState drives a one-shot reset timer, and
 * UsersInfo is written back to the local database after each change. InitCountryCodeList must run
 * before any phone setter, because those setters read the selected country codes.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using log4net;
using FenmeVex.Common;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UICommons.Base;
using UICommons.Model;
using ELoginState = FenmeVex.ViewModel.ELoginState;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Every setter below raises its change notice by a string name, so renaming a property means
    /// changing that string as well.
    /// </summary>
    public class LoginViewModel : XyBaseWindowViewModel
    {
        /// <summary>
        /// One static logger named "LoginViewModel", shared by all instances.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger("LoginViewModel");
        /// <summary>
        /// Milliseconds the one-shot failure timer waits before LoginState falls back from
        /// E_LOGIN_FAIL_UNKNOWN to E_LOGIN_INIT, so such an error clears after five seconds.
        /// </summary>
        private const int FAILURE_CLEAN_INTERVAL = 5000;
        /// <summary>
        /// Cap on history entries kept by onGetLoginUserListResult; records sorted into the 33rd
        /// position or later, oldest by date, are deleted from the database.
        /// </summary>
        private const int MAX_USER_HISTORY_COUNT = 32;

        /// <summary>
        /// Set by RegisterExecute to record whether the last code request was for registration or
        /// for a forgotten password.
        /// </summary>
        public VerifyCodeSource RealVerifyCodeSource { get; set; }

        /// <summary>
        /// Matches a positive integer without a leading zero: "555" matches, "0555" and "55a" do
        /// not. UserName uses it to decide whether the name also fills the two-step phone.
        /// </summary>
        private Regex NumbeRegex = new Regex("^[1-9][0-9]*$");

        /// <summary>
        /// Splits a stored user ID of the form +code-number, allowing surrounding whitespace: for
        /// "+44-7000", group 1 is "+44" and group 2 is "7000".
        /// </summary>
        private Regex userNameRex = new Regex(@"^\s*(\+\d+)\-(\d+)\s*$");

        public const int ResetPwdSourceForgot = 0;
        public const int ResetPwdSourcePwdPolicy = 1;
        /// <summary>
        /// Says which flow started a password reset; it defaults to the forgot-password source, and
        /// VerityCodeExecute sets it back to that value before each reset.
        /// </summary>
        public int ResetPwdSource { get; set; } = ResetPwdSourceForgot;

        #region Command

        // Title Bar event handler
        private RelayCommand<System.Windows.Input.MouseEventArgs> titleBar_MouseMove;
        /// <summary>
        /// Created on first read and then cached; on a mouse move it drags the login window held in
        /// AppUIState.
        /// </summary>
        public RelayCommand<System.Windows.Input.MouseEventArgs> TitleBar_MouseMove
        {
            get
            {
                return titleBar_MouseMove ??
                    (titleBar_MouseMove = new RelayCommand<System.Windows.Input.MouseEventArgs>(e =>
                    {

                        // WPF's DragMove throws unless the left button is down, so this check
                        // guards the call and other moves are ignored.
                        if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                        {
                            ((System.Windows.Window)AppUIState.getIntance().LoginWindow).DragMove();
                        }
                    }));
            }
        }

        #endregion

        /// <summary>
        /// Builds the country list first, because setters reached later, such as UserName and
        /// AnonymousPhone, read TwoStepVerifyCountryCode and SelectCountryCode. It then copies
        /// branding and visibility flags from AppUIManager and subscribes to call failures.
        /// </summary>
        public LoginViewModel()
        {
            InitCountryCodeList();
            LoginBackgroungimage = Res.GetBitmapImage("imgLoginBackgroud");
            // Chooses the anonymous-button top margin: 52 when AppUtils.s_IsPub is set, 42
            // otherwise.
            mAnoBtnMargin = AppUtils.s_IsPub ? mPubBtnMargin : mPriBtnMargin;
            LoginLogo = AppUIManager.GetManager().LoginLogo;
            VendorSeiviceAggment = AppUIManager.GetManager().ServiceProtocolName;
            SplashBusinessLogo = AppUIManager.GetManager().SplashLogo;
            MenuSetServerVisible = AppUIManager.GetManager().LoginMenuSetServerVisible;
            MenuSetProxyVisible = AppUIManager.GetManager().LoginMenuSetProxyVisible;
            RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            PhoneVerifyLoginVisible = AppUIManager.GetManager().PhoneVerifyLoginVisible;
            ForgotPwdVisible = AppUIManager.GetManager().LoginForgotPwdVisible;
            OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
            JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;

            // The divider between the other-login and join-meeting entries shows only when both
            // are Visible; if either is Hidden or Collapsed, so is the divider.
            if(OtherLoginVisible == JoinMeetingVisible && OtherLoginVisible == Visibility.Visible)
            {
                OtherLoginJoinMeetingDividerVisible = Visibility.Visible;
            }
            else
            {
                OtherLoginJoinMeetingDividerVisible = Visibility.Collapsed;
            }

            if (VersionUtil.PasswordEnhancementMode)
            {
                mRegisterPasswordHint = Res.GetString("inputPasswordEnhancementHint2");
            }

            // Going through the CurrentLanguage setter also fills ReSendText with the send-code
            // text for that language.
            CurrentLanguage = LanguageService.GetService().currentErrorLanguage;

            // 呼叫失败
            CallService.GetService().CallExceptionEventObs.ObserveOnDispatcher().XySubscribe(args =>
            {
                // A call failure is ignored while a call session window is open. Only for an
                // anonymous login does it mark the login failed, show the call-failure hint and
                // bring back the login window. ObserveOnDispatcher keeps these UI updates on the
                // dispatcher thread.
                if (WindowHelper.GetCallSessionWindow() != null)
                {
                }
                else if (AccountService.GetService().AnonymousLogin)
                {
                    // false selects the call-failure text rather than the anonymous-login failure
                    // text, and also flags the verification code.
                    AnonCallFailed(false);
                    LoginWindow LoginWindow = WindowHelper.GetLoginWindow();
                    LoginWindow?.Show();
                }
            });
        }

        #region getter/setter
        /// <summary>
        /// Defaults to the imgLoginLogo resource; the setter ignores null, so a branding manager
        /// that returns null keeps this default.
        /// </summary>
        private BitmapImage mloginLogo = Res.GetBitmapImage("imgLoginLogo");

        public BitmapImage LoginLogo
        {
            get
            {
                return mloginLogo;
            }
            set
            {
                if (value != null)
                {
                    mloginLogo = value;
                    RaisePropertyChanged("LoginLogo");
                }

            }
        }

        //产品方配置参数供客户品牌化
        private BitmapImage splashLogo = Res.GetBitmapImage("imgLoginLogoSplash");

        public BitmapImage SplashBusinessLogo
        {
            get { return splashLogo; }
            // A null branding image leaves the default splash logo in place.
            set
            {
                if (value != null)
                {
                    splashLogo = value;
                    RaisePropertyChanged("SplashBusinessLogo");
                }
            }
        }

        //产品方配置参数供客户品牌化

        private BitmapImage loginbackimage;

        /// <summary>
        /// Has no default image; the constructor sets it from the imgLoginBackgroud resource, and a
        /// null value is ignored.
        /// </summary>
        public BitmapImage LoginBackgroungimage
        {

            get
            {
                return loginbackimage;
            }
            set
            {
                if (value != null)
                {
                    loginbackimage = value;
                    RaisePropertyChanged("LoginBackgroungimage");
                }
            }
        }

        /// <summary>
        /// Defaults to the torreraProtol string; the constructor overwrites it with
        /// ServiceProtocolName unless that is null.
        /// </summary>
        private string mVendorSeiviceAggment = Res.GetString("torreraProtol");

        public string VendorSeiviceAggment
        {
            get
            {
                return mVendorSeiviceAggment;
            }
            set
            {
                if (value != null)
                {
                    mVendorSeiviceAggment = value;
                    RaisePropertyChanged("VendorSeiviceAggment");
                }
            }
        }

        /// <summary>
        /// Starts at most one automatic login and returns whether a request was started. Order
        /// matters: a token account (AccountType 1) always goes through TokenAutoLogin. Otherwise a
        /// stored-password user logs in only when not anonymous, no upgrade URL is pending, no
        /// scheme-call login is running and no login has succeeded yet. Failing that, an auto-login
        /// flag falls back to QR-scan tickets.
        /// </summary>
        public bool triggerAutoLogin()
        {
            bool has_auto_login = false;
            // Clears any auto-login action pending on the shared UI state before deciding.
            AppUIState.getIntance().mActionAutoLogin = null;
            log.Info($"triggerAutoLogin----CurrentUsersInfo AutoLogin:{CurrentUsersInfo.AutoLogin}");
            if (CurrentUsersInfo.AccountType == 1)
            {
                // Counted as started even if TokenAutoLogin finds no cached response and so sends
                // nothing.
                has_auto_login = true;
                TokenAutoLogin();
            }
            else if (CurrentUsersInfo.AutoLogin &&
                CurrentUsersInfo.StorePassword &&
                CurrentUsersInfo.Name.Length > 0 &&
                !AccountService.GetService().AnonymousLogin &&
                UpgradeService.GetService().LatestVersionUrl.Length <= 0
                 && AccountService.GetService().IsSchemeCallAutoLogin == false
                  && !AccountService.GetService().IsLoginSuccessed)
            {
                log.Info($"auto login for user :{LogUtil.Base64Log(CurrentUsersInfo.Name)},pwd Length:{CurrentUsersInfo?.Password?.Length}");
                // Auto login also needs a non-empty stored password; with an empty one nothing is
                // sent and false is returned.
                if (CurrentUsersInfo.Password.Length > 0)
                {
                    // LoginExecute reads UserName and Password, which the CurrentUsersInfo setter
                    // filled from this entry; the customer config is written back only after the
                    // request is started.
                    LoginExecute();
                    has_auto_login = true;

                    // 回写数据库
                    DatabaseService.GetService().UpdateCustomerConfig();
                }
            }
            else if (CurrentUsersInfo.AutoLogin)
            {
                if (QRscanloginConfig == null)
                {
                    QRscanloginConfig = JsonUtil.toObject(NemoServiceFactory.getNemoService()?.dbGetQRloginConfig(), typeof(DBQRloginConfig)) as DBQRloginConfig;
                }
                // The property read just above loads qrAutoconfig if needed. That load forces
                // isScanLoginMode to false, so this branch passes only after updateQRloginConfig
                // has supplied a config with scan mode on.
                if (qrAutoconfig != null
                    && qrAutoconfig.isScanLoginMode
                    && qrAutoconfig.autoLogin
                    )
                {
                    log.Info("auto login for ScanLoginMode");
                    log.Info("auto scan login data:"+ JsonUtil.toJson(qrAutoconfig.tickets));
                    if (qrAutoconfig.tickets != null)
                    {
                        // Sends the stored tickets to check the scan login; this counts as started
                        // and the config is written back.
                        NemoServiceFactory.getNemoService()?.RestCheckAutoScanLogin(qrAutoconfig.tickets);
                        has_auto_login = true;
                        DatabaseService.GetService().UpdateCustomerConfig();
                    }
                    else
                    {
                        log.Error("triggerAutoLogin：config.tickets is null");
                    }

                }
                else
                {
                    // Reached whenever AutoLogin is set but scan-mode auto login is not
                    // configured; the config is logged as JSON.
                    log.Error("triggerAutoLogin Error----QRscanloginConfig:" + JsonUtil.toJson(QRscanloginConfig));
                }
            }

            return has_auto_login;
        }
        /// <summary>
        /// Static cache of the last proxy display name read; getDisplayName refreshes it on each
        /// call.
        /// </summary>
        private static string mDisplayName = string.Empty;
        /// <summary>
        /// Returns the proxy display name, or the current user's name from Environment.UserName
        /// when that is null or empty.
        /// </summary>
        private static string getDisplayName()
        {
            mDisplayName = NetworkService.GetService().ProxyInfo.displayName;
            return string.IsNullOrEmpty(mDisplayName) ? Environment.UserName : mDisplayName;
        }
        /// <summary>
        /// Initialized once per instance from getDisplayName; later edits go through AnonymousName,
        /// which also saves them.
        /// </summary>
        public string mAnonymousName = getDisplayName();
        public string mAnonymousNumber = string.Empty;

        public string AnonymousNumber
        {
            get { return mAnonymousNumber; }
            set
            {
                mAnonymousNumber = value;
                this.RaisePropertyChanged("AnonymousNumber");
            }
        }

        public string AnonymousName
        {
            get
            {
                return mAnonymousName;
            }
            // Only a non-null, changed name is taken. It is copied into the proxy info, and the
            // whole proxy info is saved as JSON through dbUpdateProxyInfo, so the next
            // getDisplayName call returns it.
            set
            {
                if (value != null && !value.Equals(mAnonymousName))
                {
                    mAnonymousName = value;
                    NetworkService.GetService().ProxyInfo.displayName = value;
                    NemoServiceFactory.getNemoService()?.dbUpdateProxyInfo(JsonUtil.toJson(NetworkService.GetService().ProxyInfo));
                    RaisePropertyChanged("AnonymousName");
                }
            }
        }
        /// <summary>
        /// Starts checked; the setter raises a change on every assignment, even for the same value.
        /// </summary>
        private bool isAnonymousNameChecked = true;

        public bool IsAnonymousNameChecked
        {
            get { return isAnonymousNameChecked; }
            set
            {
                isAnonymousNameChecked = value;
                RaisePropertyChanged("IsAnonymousNameChecked");
            }
        }

        private string mAnonyNameErrorHint = string.Empty;

        public string AnonyNameErrorHint
        {
            get { return mAnonyNameErrorHint; }
            set
            {
                mAnonyNameErrorHint = value;
                RaisePropertyChanged("AnonyNameErrorHint");
            }
        }

        private string userName = string.Empty;
        public string UserName
        {
            get
            {
                return userName;
            }
            // A non-null, changed name re-evaluates the login button and is mirrored into
            // TwoStepVerifyLoginAccount. A purely numeric name like "5550100" is also copied to
            // TwoStepVerifyPhone, which rebuilds TwoStepVerifyPhoneWithCountryCode. Null is
            // ignored.
            set
            {
                if (value != null && !value.Equals(userName))
                {
                    userName = value;
                    RaisePropertyChanged("UserName");
                    CheckLoginButtonEnable();

                    TwoStepVerifyLoginAccount = userName;
                    if (NumbeRegex.IsMatch(value))
                    {
                        TwoStepVerifyPhone = value;
                    }
                }
            }
        }

        //用户登陆的验证码输入值
        private string validCodeText = string.Empty;
        /// <summary>
        /// Cleared by InitLogin; null and unchanged values are ignored.
        /// </summary>
        public string ValidCodeText
        {
            get
            {
                return validCodeText;
            }
            set
            {
                if (value != null && !value.Equals(validCodeText))
                {
                    validCodeText = value;
                    RaisePropertyChanged("ValidCodeText");
                }
            }
        }

        private string password = string.Empty;
        public string Password
        {
            get
            {
                return password;
            }
            // A changed password re-evaluates the login button; null is ignored, so clearing must
            // use an empty string.
            set
            {
                if (value != null && !value.Equals(password))
                {
                    password = value;
                    RaisePropertyChanged("Password");
                    CheckLoginButtonEnable();
                }
            }
        }

        /// <summary>
        /// Filled from the stored server address by LoginExecute, and written back by
        /// SaveServerAddress when edited.
        /// </summary>
        private string mPrivateServerAddress = "";
        public string PrivateServerAddress
        {
            get { return mPrivateServerAddress; }
            set
            {
                mPrivateServerAddress = value;
                RaisePropertyChanged("PrivateServerAddress");
            }
        }

        private bool storePassword = false;
        public bool StorePassword
        {
            get
            {
                return storePassword;
            }
            // Turning StorePassword off also turns auto login off, but by writing mIsAutoLogin
            // directly, so no IsAutoLogin change notice is raised and the copies in qrAutoconfig
            // and currentUsersInfo are not touched.
            set
            {
                if (value != storePassword)
                {
                    storePassword = value;
                    RaisePropertyChanged("StorePassword");
                    if (!storePassword)
                    {
                        mIsAutoLogin = false;
                    }
                }
            }
        }

        private bool mIsAutoLogin = false;

        public bool IsAutoLogin
        {
            get { return mIsAutoLogin; }
            // Turning auto login on forces StorePassword on. Every change is copied into
            // qrAutoconfig, if it has been loaded, and into currentUsersInfo, so the next history
            // save keeps the choice.
            set
            {
                if (value != mIsAutoLogin)
                {
                    mIsAutoLogin = value;
                    RaisePropertyChanged("IsAutoLogin");
                    if (mIsAutoLogin)
                    {
                        StorePassword = true;
                    }
                    if (qrAutoconfig != null)
                    {
                        qrAutoconfig.autoLogin = mIsAutoLogin;
                    }
                    if(currentUsersInfo != null)
                    {
                        currentUsersInfo.AutoLogin = mIsAutoLogin;
                    }
                   
                }
            }
        }

        /// <summary>
        /// Set once in the constructor from one of the two margins below.
        /// </summary>
        private Thickness mAnoBtnMargin;
        private Thickness mPriBtnMargin = new Thickness(0, 42, 0, 0);
        private Thickness mPubBtnMargin = new Thickness(0, 52, 0, 0);

        public Thickness AnoBtnMargin
        {
            get { return mAnoBtnMargin; }
            set
            {
                mAnoBtnMargin = value;
                RaisePropertyChanged("AnoBtnMargin");
            }
        }

        private bool isLoginBottomServerAddressShow;
        public bool IsLoginBottomServerAddressShow
        {
            get
            {
                return isLoginBottomServerAddressShow;
            }
            set
            {
                isLoginBottomServerAddressShow = value;
                RaisePropertyChanged("IsLoginBottomServerAddressShow");
            }
        }

        private ICommand saveAddress = null;

        /// <summary>
        /// Cached command that runs SaveServerAddress.
        /// </summary>
        public ICommand SaveAddressInfo
        {
            get
            {
                return saveAddress ?? (saveAddress = new RelayCommand(SaveServerAddress));
            }
        }

        /// <summary>
        /// Read-only pass-through to the branding manager; no change notice is ever raised for it.
        /// </summary>
        public string BusinessName
        {
            get { return AppUIManager.GetManager().BusinessName; }
        }

        /// <summary>
        /// Saves only when the typed address differs from the stored one. The same text becomes
        /// both the server and display address, is saved with UpdateServerAddress and then made
        /// current with SetServerAddressInfo. The log line records the old address before it is
        /// overwritten.
        /// </summary>
        private void SaveServerAddress()
        {
            if (PrivateServerAddress != DatabaseService.GetService().AddressInfo.mServerAddress)
            {
                log.Info("SaveServerAddress set server " + JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
                DatabaseService.GetService().AddressInfo.mServerAddress = PrivateServerAddress;
                DatabaseService.GetService().AddressInfo.mDisplayAddress = PrivateServerAddress;
                DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
                DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            }
        }
        /// <summary>
        /// onLoginResult writes this for some failure codes and loginErrorTipText for others, so
        /// the two are separate outputs; null and unchanged values are ignored.
        /// </summary>
        private string mLoginErrorText = string.Empty;
        public string LoginErrorText
        {
            get
            {
                return mLoginErrorText;
            }
            set
            {
                if (value != null && !value.Equals(mLoginErrorText))
                {
                    mLoginErrorText = value;
                    RaisePropertyChanged("LoginErrorText");
                }
            }
        }

        /// <summary>
        /// Login history, newest first. onGetLoginUserListResult fills it from the database, and
        /// updateUserList and DeleteHistory keep it and the database in step.
        /// </summary>
        private ObservableCollection<UserLoginInfo> usersInfo = new ObservableCollection<UserLoginInfo>();
        public ObservableCollection<UserLoginInfo> UsersInfo
        {
            get
            {
                return usersInfo;
            }
            set
            {
                usersInfo = value;
                RaisePropertyChanged("UsersInfo");
            }
        }

        /// <summary>
        /// Starts as an empty entry, and the setter ignores null.
        /// </summary>
        private UserLoginInfo currentUsersInfo = new UserLoginInfo();

        public UserLoginInfo CurrentUsersInfo
        {
            get { return currentUsersInfo; }
            // Pushes the entry to AccountService and into the form. Order matters: IsAutoLogin is
            // set before StorePassword. An entry with AutoLogin true and StorePassword false first
            // forces StorePassword on, then StorePassword false turns auto login back off, leaving
            // both off. The password is copied only when stored, and reading QRscanloginConfig may
            // load that config from the database.
            set
            {
                if (value != null)
                {
                    currentUsersInfo = value;
                    AccountService.GetService().LoginUserInfo = value;
                    RaisePropertyChanged("CurrentUsersInfo");
                    UserName = currentUsersInfo.Name;
                    IsAutoLogin = currentUsersInfo.AutoLogin;
                    StorePassword = currentUsersInfo.StorePassword;
                    QRscanloginConfig.autoLogin = currentUsersInfo.AutoLogin;
                    if (StorePassword)
                    {
                        Password = currentUsersInfo.Password;
                    }
                    else
                    {
                        Password = "";
                    }
                }

            }
        }

        /// <summary>
        /// Selects the first history entry whose name exactly equals the given one, skipping null
        /// or empty names; when none matches it returns false and leaves the selection alone.
        /// </summary>
        public bool UpdateCurrentUsersInfo(string username)
        {
            foreach (UserLoginInfo info in UsersInfo)
            {
                if (!String.IsNullOrEmpty(info.Name))
                {
                    if (info.Name.Equals(username))
                    {
                        CurrentUsersInfo = info;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// When the dropdown closes with a typed name that differs from the selected entry,
        /// assigning the same entry again runs the setter and restores its name, flags and password
        /// into the form.
        /// </summary>
        public void onDropClosed()
        {
            if (!UserName.Equals(CurrentUsersInfo.Name)) CurrentUsersInfo = CurrentUsersInfo;
        }


        /// <summary>
        /// Starts at E_LOGIN_INIT.
        /// </summary>
        private ELoginState mLoginState = ELoginState.E_LOGIN_INIT;
        public ELoginState LoginState
        {
            get
            {
                return mLoginState;
            }
            // Only a real change reacts. E_LOGIN_FAIL_UNKNOWN starts the five-second reset timer,
            // while E_LOGIN_LOGING and E_LOGIN_INIT stop it. Other failure states, such as
            // E_LOGIN_FAIL_USER_PASSWORD, start no timer and stay until the next change.
            set
            {
                if (value != mLoginState)
                {
                    mLoginState = value;
                    RaisePropertyChanged("LoginState");

                    if (mLoginState == ELoginState.E_LOGIN_FAIL_UNKNOWN)
                    {
                        startFailureStartTimer();
                    }
                    else if (mLoginState == ELoginState.E_LOGIN_LOGING ||
                        mLoginState == ELoginState.E_LOGIN_INIT)
                    {
                        stopFailureStartTimer();
                    }
                }
            }
        }

        #endregion


        # region login verify

        /// <summary>
        /// Non-null only while a reset is pending; startFailureStartTimer creates it and
        /// stopFailureStartTimer closes and clears it.
        /// </summary>
        private System.Timers.Timer failureCleanTimer = null;

        /// <summary>
        /// Logs in a token account by replaying a cached login response. setLoginRep rebuilds
        /// LoginRep from the stored name and password, and the login is sent only if that succeeds.
        /// If there is no cached response, or it is older than 15 days, only an error is logged and
        /// LoginState is not changed.
        /// </summary>
        private void TokenAutoLogin()
        {
            log.Info("TokenAutoLogin start");
            setLoginRep(CurrentUsersInfo.Name, CurrentUsersInfo.Password);
            log.Info($"TokenAutoLogin, loginRep:{LoginRep == null}");
            if (LoginRep != null)
            {
                LoginState = ELoginState.E_LOGIN_LOGING;
                AccountService.GetService().AnonymousLogin = false;
                // Token logins turn off the password-expiry handling that LoginExecute turns on.
                ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = false;
                NemoServiceFactory.getNemoService()?.restLogin(CurrentUsersInfo.Name, CurrentUsersInfo.Password, LoginRep);
                return;
            }
            else
            {
                log.Error("TokenAutoLogin login response is null!");
            }
        }

        /// <summary>
        /// Logs in with the account just registered and the given password, through the
        /// account-password path.
        /// </summary>
        public void LoginByRegister(string passwd)
        {
            RealLoginMode = LoginType.AccountPasswordLogin;
            UserName = mRegisterAccount;
            Password = passwd;

            LoginExecute();
        }

        /// <summary>
        /// Same as the overload above, but uses the password typed during registration.
        /// </summary>
        public void LoginByRegister()
        {
            RealLoginMode = LoginType.AccountPasswordLogin;
            UserName = mRegisterAccount;
            Password = mRegisterPassword;

            LoginExecute();
        }

        /// <summary>
        /// Logs in after a password reset with the new password; LoginExecute picks the account
        /// from UserName or from the two-step phone, depending on the mode given.
        /// </summary>
        public void LoginByResetPwd(LoginType type, string pwd)
        {
            RealLoginMode = type;
            Password = pwd;

            LoginExecute();
        }

        /// <summary>
        /// Starts a password login after reloading the stored server address into the form and
        /// making it current. The account and password come from the form for AccountPasswordLogin,
        /// or from the two-step fields for TwoStepVerifyPasswordLogin; any other mode leaves both
        /// empty. In every case the chosen password ends in AccountService.LoginPassword.
        /// </summary>
        public void LoginExecute()
        {
            PrivateServerAddress = DatabaseService.GetService().AddressInfo.mServerAddress;
            DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            log.Info($"LoginExecute, RealLoginMode:{RealLoginMode}");
            string exeAccount = string.Empty;
            string exePassword = string.Empty;
            if (RealLoginMode == LoginType.AccountPasswordLogin)
            {
                exeAccount = UserName;
                exePassword = Password;
            }
            if (RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
            {
                exeAccount = TwoStepVerifyPhoneWithCountryCode;
                exePassword = TwoStepVerifyPassword;
            }
            log.Info("Login with " + LogUtil.Base64Log(exeAccount));
            log.Debug("exePassword length:" + exePassword?.Length + ",exeAccount:" + exeAccount);
            // Example: a 17-character password or an empty account fails locally with a modal
            // dialog. This is skipped during a scheme-call auto login, where nothing is shown or
            // sent. A 16-character password with a non-empty account goes on to the request.
            if (((exePassword?.Length > 16) ||
                (exeAccount?.Length <= 0)))
            {
                if (AccountService.GetService().IsSchemeCallAutoLogin == false)
                {

                    log.Warn("password length is error");
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    var userPwdErrorDialog = new UserPasswordErrorWindow();
                    userPwdErrorDialog.ShowDialog();
                }
            }
            else
            {
                log.Warn("---loginExecute normal---");
                LoginState = ELoginState.E_LOGIN_LOGING;
                AccountService.GetService().AnonymousLogin = false;
                // A cached response is looked up only for auto-login users. The replay check below
                // also needs IsAutoLogin, so a LoginRep left from before is not used otherwise.
                if (IsAutoLogin)
                {
                    setLoginRep(exeAccount, exePassword);
                }

                // Password logins turn on password-expiry handling, unlike token, third-party and
                // QR logins.
                ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = true;
                // login and reset login mode
                if (RealLoginMode == LoginType.AccountPasswordLogin && IsAutoLogin
                    && LoginRep != null && !QRscanloginConfig.haveLogout && !AccountService.GetService().IsLoginSuccessed)
                {
                    // The cached response is replayed only for an account-password auto login that
                    // has not logged out and has not already succeeded; every other case sends a
                    // fresh login.
                    log.Info("loginAuto with lastResponse!");
                    NemoServiceFactory.getNemoService()?.restLogin(exeAccount, exePassword, LoginRep);
                }
                else
                {
                    NemoServiceFactory.getNemoService()?.restLogin(exeAccount, exePassword);
                }
            }
            // Runs after the local failure path too, so AccountService then holds the rejected
            // password.
            AccountService.GetService().LoginPassword = exePassword;
        }

        /// <summary>
        /// Always returns true, so the command never disables itself; LoginButtonEnable is tracked
        /// separately.
        /// </summary>
        private bool CanLogin()
        {
            return true;
        }

        /// <summary>
        /// Returns a new command object on every read rather than a cached one.
        /// </summary>
        public ICommand Login
        {
            get
            {
                return new RelayCommand(LoginExecute, CanLogin);
            }
        }

        /// <summary>
        /// For a third-party session, logging in again means reopening the platform page in the
        /// default browser, and only for an absolute http or https URL; any other URL is logged and
        /// nothing starts. Otherwise the password login runs again.
        /// </summary>
        public void reLogin()
        {
            if (AccountService.GetService().IsThirdAuth)
            {
                if (IsWebUrl(CurrentPlatform.url))
                {
                    Process.Start(CurrentPlatform.url);
                }
                else
                {
                    log.Error("reLogin: platform url is not an http(s) address");
                }
            }
            else
                LoginExecute();
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Only issues the request for the current UserName's call records; it returns nothing
        /// itself.
        /// </summary>
        public void GetCallRecordInfoList()
        {
            NemoServiceFactory.getNemoService()?.dbGetCallRecordInfoList(UserName);
        }

        /// <summary>
        /// Cached login response used to resume an auto login; setLoginRep sets it to null first
        /// and refills it only from a stored record that is valid and recent.
        /// </summary>
        private VellaLix.Module.RestAPI.LoginResponse _loginRep = null;

        /// <summary>
        /// login rep for optimize
        /// </summary>
        /// 
        public VellaLix.Module.RestAPI.LoginResponse LoginRep
        {
            get { return _loginRep; }

            set { _loginRep = value; }
        }

        /// <summary>
        /// Looks up the stored auto-login record for this user, passing the password in
        /// PasswordProtection.protect form. The cache stays null when the name or password is
        /// blank, no record or response text exists, or the record is over 15 days old (more than
        /// 1,296,000 seconds since startTime). Otherwise the JSON is parsed into a LoginResponse.
        /// </summary>
        private void setLoginRep(string username, string pwd)
        {
            log.Info("loginAuto getUserAutoLoginInfo!");
            _loginRep = null;

            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(pwd))
            {
                return;
            }
            UserLoginAutoInfo autoInfo = NemoServiceFactory.getNemoService()?.getUserAutoLoginInfo(username,PasswordProtection.protect(pwd));
            if (autoInfo != null && !string.IsNullOrWhiteSpace(autoInfo.loginResponseInfo))
            {
                var loginResponsePass = DateTime.Now - autoInfo.startTime;
                // 大于15天过息时间，让用户重新输入短信。
                if (loginResponsePass.TotalSeconds > new TimeSpan(15, 0, 0, 0).TotalSeconds)
                {
                    return;
                }
                VellaLix.Module.RestAPI.LoginResponse loginRep = JsonUtil.toObject(autoInfo.loginResponseInfo, typeof(VellaLix.Module.RestAPI.LoginResponse)) as VellaLix.Module.RestAPI.LoginResponse;
                if (loginRep != null)
                {
                    // The security key is kept in protected form and is unprotected here before
                    // the response becomes LoginRep.
                    loginRep.securityKey = PasswordProtection.unprotect(loginRep.securityKey);
                    _loginRep = loginRep;
                }
            }
        }
        
        // 登录入口:设置登录函数
        public bool onLoginResult(RestAPIResults err, Object resp = null)
        {
            // Handles the result of any login request. On E_OK it marks success, builds a history
            // entry, saves it through updateUserList, requests call records and the database user,
            // resets the code countdown and returns true. Any other code is mapped to a state and
            // message, and false is returned.
            if (err == RestAPIResults.E_OK)
            {
                // After a two-step code login, the phone, code and account fields are cleared and
                // the country code returns to the first list entry.
                if (this.RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
                {
                    TwoStepVerifyPhone = String.Empty;
                    TwoStepVerifyLoginAccount = String.Empty;
                    TwoStepVerifyCountryCode = CountryCodeList.ElementAt(0);
                    TwoStepVerifyPhoneWithCountryCode = string.Empty;
                    TwoStepVerifyVerifyCode = string.Empty;
                }

                LoginState = ELoginState.E_LOGIN_SUCCUSS;
                AnonyMousVerifyCode = string.Empty;
                UserLoginInfo loginInfo = new UserLoginInfo();
                // A token login, or a selected token account, gives a type-1 entry with auto login
                // and stored password on. Its name and password come from the response profile's
                // displayName and userId. If resp is not a LoginResponse, the selected entry's
                // name and password are kept.
                if (AccountService.GetService().IsTokenLogin || CurrentUsersInfo != null && CurrentUsersInfo.AccountType == 1)
                {
                    LoginResponse loginResponse = resp as LoginResponse;
                    loginInfo.AccountType = 1;
                    loginInfo.Name = loginResponse == null ? CurrentUsersInfo.Name : loginResponse.userProfile?.displayName;
                    loginInfo.Password = loginResponse == null ? CurrentUsersInfo.Password : loginResponse.userProfile?.userId;
                    loginInfo.StorePassword = true;
                    loginInfo.AutoLogin = true;
                }
                else
                {
                    // Otherwise the entry is built from the form fields and checkboxes.
                    loginInfo.Name = UserName;
                    loginInfo.StorePassword = StorePassword;
                    loginInfo.AutoLogin = mIsAutoLogin;
                    loginInfo.Password = Password;
                }
                // LoginDate is DateTime.Now.Ticks; onGetLoginUserListResult sorts the history by
                // this value, newest first.
                loginInfo.LoginDate = DateTime.Now.Ticks;
                AccountService.GetService().LoginUserInfo = loginInfo;

                // Moves the user to the front of the history and writes it to the database; this
                // also sets UserName.
                updateUserList(loginInfo);
                
                // Clears the typed password after saving when the user chose not to store it.
                if (loginInfo.StorePassword == false)
                    Password = string.Empty;
                GetCallRecordInfoList();
                NemoServiceFactory.getNemoService()?.dbGetLoginUser(loginInfo.Name);
                // Stops any running code countdown and resets the send button.
                VerifyTimerInit();
                return true;
            }
            else  //登陆失败
            {
                // On failure the response body, if there is one, is decoded as UTF-8 JSON into
                // RestAPIExecptionResponse; only the two-step branch uses it.
                RestAPIExecptionResponse execptionResponse = null;
                HttpResponse execResponse = resp as HttpResponse;
                // Shown for every failure code, not only two-step ones.
                TwoStepVerifyTokenErrorHintVisible = Visibility.Visible;
                if (execResponse != null && execResponse.hasData())
                {
                    execptionResponse = JsonUtil.toObject<RestAPIExecptionResponse>(Encoding.UTF8.GetString(execResponse.Data));
                }
                // Where the message goes depends on the code: password, enterprise and timeout
                // problems set loginErrorTipText, while most other states ending in
                // E_LOGIN_FAIL_UNKNOWN set LoginErrorText. Any E_LOGIN_FAIL_UNKNOWN state is
                // cleared by the reset timer after five seconds.
                if (RestAPIResults.E_EXPECTATION_FAILED == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = (string)Application.Current.FindResource("PasswdExpiredTxt");
                }
                else if (RestAPIResults.E_LOGIN_ERROR_BADUSER == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = (string)Application.Current.FindResource("UserPasswordErrorTitle");
                }
                else if (RestAPIResults.E_LOGIN_ERROR_BAD_PASSWORD == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_USER_PASSWORD;
                    loginErrorTipText = (string)Application.Current.FindResource("UserPasswordErrorTitle");
                }
                else if (RestAPIResults.E_LOGIN_ERROR_RESTRICTED == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("LoginErrorRestricted");//"此账户已被锁定";
                }
                else if(RestAPIResults.E_LOGIN_ERROR_ENTERPRISE_NO_EXIST == err)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy2018"); //企业不存在.
                }
                else if (err == RestAPIResults.E_TIME_OUT)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    loginErrorTipText = Res.GetString("loginFailureBy1000004");
                }
                else if (err == RestAPIResults.E_NEDNIU_CLOUD_TOUR_GUIDANCE)
                {
                    // For the four listed customized keys, this code shows the user-password error
                    // dialog modally and leaves LoginState unchanged; other builds show the
                    // enterprise failure tip.
                    switch (VersionUtil.CustomerizedKey)
                    {
                        case "renledex":
                        case "Welratix":
                        case "melmerix":
                        case "ouc":
                              var userPwdErrorDialog = new UserPasswordErrorWindow();
                              userPwdErrorDialog.ShowDialog();
                              break;
                        default:
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy4103");
                        break;
                    } 
                }
                else if (err == RestAPIResults.E_NEDNIU_CLOUD_TOUR_TUTORIAL)
                {
                    // Same split by customized key as the case above, with its own tip resource.
                    switch (VersionUtil.CustomerizedKey)
                    {
                        case "renledex":
                        case "Welratix":
                        case "melmerix":
                        case "ouc":
                            var userPwdErrorDialog = new UserPasswordErrorWindow();
                            userPwdErrorDialog.ShowDialog();
                            break;
                        default:
                        LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                        loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy4104New");
                        break;
                    }
                }
                else if (err == RestAPIResults.E_NEDNIU_CLOUD_CS03_1)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_NOT_ENTERPRISE;
                    loginErrorTipText = (string)Application.Current.FindResource("loginFailureBy2009");
                }
                else if (err == RestAPIResults.E_LOGIN_ERROR_CLIENT_VERSION_TOO_LOW)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("versionTooLowTip"); //"客户端版本过低，请升级到最新版本来体验更多功能";
                }
                else if(err == RestAPIResults.E_NEDNIU_USER_ONLEAVE)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("loginFailureBy2024");
                }
                else if(err == RestAPIResults.E_LOGIN_REFRESH_TOKEN_EXPIRED)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("RefreshtokenExpired");
                }
                else if (err == RestAPIResults.E_LOGIN_ACCESS_TOKEN_EXPIRED)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string) Application.Current.FindResource("RefreshtokenExpired");
                }
                else if(err == RestAPIResults.E_SM_VERIFY_CODE_LOGIN_ERROR_CODE)
                {
                    // Verification-code errors change VerifyCodeStatus and its tip instead of
                    // LoginState, so the form keeps its login state.
                    VerifyCodeStatus = VerifyCodeStatus.Expired;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("verifycodeExpired");
                }
                else if (err == RestAPIResults.E_SM_VERIFY_CODE_LOGIN_ERROR_MAX_ERROR_TIME_FAILED)
                {
                    VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("verifycodeError");
                }
                else if(err == RestAPIResults.E_SM_VERIFY_CODE_LOGIN_ERROR_USER_CONFLICT)
                {
                    VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("TBCellphoneInputErrorHint");
                }
                else if (err == RestAPIResults.E_SENDCODE_EXCEED_24H_LIMIT)
                {
                    VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("VerifyCodeSendMaxPer24H");
                }
                else if(err == RestAPIResults.E_LOGIN_REPLACE_TOKEN_FAILED)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("RefreshtokenExpired");
                }
                else if (err == RestAPIResults.E_LOGIN_ERROR_VERIFY_CODE_C_FRIENDLY)
                {
                    // This code only logs; state and messages stay unchanged, as they do for
                    // E_LOGIN_ERROR_IGNORED below.
                    log.Info("Error Code :E_403_2035_MaxRequestTimes");
                }
                else if (err == RestAPIResults.E_LOGIN_ERROR_IGNORED)
                {
                }
                else if (err == RestAPIResults.E_LOGIN_TWO_STEP_VERIFY)
                {
                    // Two-step verification is required: HandleErrorCodeTwoStepVerify returns
                    // LoginState to E_LOGIN_INIT and fills the phone fields from the response
                    // detail, then the account is recorded.
                    log.Info($"onLoginResult, Error Code :{err}");
                    // Jump to two step login
                    HandleErrorCodeTwoStepVerify(execptionResponse);
                    TwoStepVerifyLoginAccount = UserName;
                }
                else if(err == RestAPIResults.E_HTTP_CANCELLED || err == RestAPIResults.E_LOGIN_CANCEL)
                {
                    // A cancelled request returns the form to its initial state without a message.
                    LoginState = ELoginState.E_LOGIN_INIT;
                    log.Info($"onLoginResult, Error Code :{err}");
                }
                else if (err == RestAPIResults.E_SM_VERIFY_CODE_USERNAME_ADMIN)
                {
                    VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("TBUserRegisterInLockedDays");
                }
                else if (err == RestAPIResults.E_DISABLE_REGISTER)
                {
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("registNotSupport");
                }
                else {
                    // Any code not listed falls back to the timeout message under
                    // E_LOGIN_FAIL_UNKNOWN.
                    LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                    LoginErrorText = (string)Application.Current.FindResource("loginFailureByTimeout");
                }
                return false;
            }
        }

        /// <summary>
        /// Fills the two-step form from detail.account when it contains a hyphen. For example,
        /// "+1-5550100" sets the combined number to it, selects the list entry whose Code is "+1"
        /// and sets the phone to "5550100". FindCountryCode throws if no entry matches. Without
        /// detail, or without a hyphen, only LoginState changes.
        /// </summary>
        private void HandleErrorCodeTwoStepVerify(RestAPIExecptionResponse execptionResponse)
        {
            LoginState = ELoginState.E_LOGIN_INIT;
            if (execptionResponse?.detail != null)
            {
                if (execptionResponse.detail.account.Contains('-'))
                {
                    TwoStepVerifyPhoneWithCountryCode = execptionResponse.detail.account;
                    var tmps = execptionResponse.detail.account.Split('-');
                    if (tmps.Length >= 2)
                    {
                        // The country code is set before the phone because the phone setter
                        // rebuilds the combined number from the current country code.
                        TwoStepVerifyCountryCode = FindCountryCode(tmps[0]);
                        TwoStepVerifyPhone = tmps[1];
                    }
                    else
                    {
                        TwoStepVerifyCountryCode = CountryCodeList[0];
                        TwoStepVerifyPhone = String.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the invalid-code message; E_LOGIN_FAIL_UNKNOWN also starts the five-second reset.
        /// </summary>
        public void ValidCodeError()
        {
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            LoginErrorText = (string)Application.Current.FindResource("LOGIN_VALID_CODE_ERROR");
        }

        /// <summary>
        /// true means the anonymous login itself failed; false means the call failed, which also
        /// marks the verification code as failed with the same hint.
        /// </summary>
        public void AnonCallFailed(bool isLoginFailed)
        {
            LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
            if (isLoginFailed)
                LoginErrorText = (string)Application.Current.FindResource("anonLoginFailHint"); //"匿名账户初始化失败";
            else
            {
                LoginErrorText = (string)Application.Current.FindResource("anonCallFailHint");//"呼叫失败";
                VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                VerifyCodeErrorTip = (string)Application.Current.TryFindResource("anonCallFailHint");
            }
        }

        /// <summary>
        /// Handles being kicked out: resets the login state, then shows a non-modal kickout dialog,
        /// made topmost and activated.
        /// </summary>
        public void onTickout()
        {
            LoginState = ELoginState.E_LOGIN_INIT;

            KickoutDialog kickoutDialog = new KickoutDialog();
            kickoutDialog.Show();
            kickoutDialog.Topmost = true;
            kickoutDialog.Activate();
        }

        # endregion


        /// <summary>
        /// Resets the form for a history entry: clears the code, returns to E_LOGIN_INIT and copies
        /// the store-password choice. Auto login is copied only when the password is stored, and
        /// straight into the field, so no change is raised. Name and trimmed password are filled
        /// only when a password is stored; otherwise the password is cleared and UserName keeps its
        /// value. The QR polling timer is then stopped and dropped, and the cached response rebuilt
        /// from the untrimmed password.
        /// </summary>
        public void InitLogin(UserLoginInfo info)
        {
            ValidCodeText = "";
            LoginState = ELoginState.E_LOGIN_INIT;

            StorePassword = info.StorePassword;

            if (StorePassword)
                mIsAutoLogin = info.AutoLogin;

            if (info.Password.Length > 0 && StorePassword)
            {
                UserName = info.Name;
                Password = info.Password.Trim();
            }
            else
            {
                Password = "";
            }

            LoginQRInfoQuerySuccessful = false;
            timer?.Stop();
            timer = null;
            // for optimize
            setLoginRep(info.Name, info.Password);
        }

        /// <summary>
        /// Static QR-status polling timer shared by all instances; onLoginQRinfoResult creates it,
        /// OnRestQRloginSuccessful stops it and InitLogin drops it.
        /// </summary>
        private static DispatcherTimer timer;
        //保存账户信息到本地文件
        public void updateUserList(UserLoginInfo current)
        {
            //首先检查该用户是否合格, 即用户名不为空
            if (current == null || string.IsNullOrEmpty(current.Name))
            {
                return;
            }

            //查找该用户现在是否与以往列表中有重复项，若有则需要删除
            ObservableCollection<UserLoginInfo> list = UsersInfo;
            // list and UsersInfo are the same collection, so removals apply directly, and walking
            // backward keeps the indexes valid. An entry is removed when its name equals the new
            // one, or when it holds a plus and a hyphen and the text after the first hyphen equals
            // it: "+1-5550100" is removed when "5550100" logs in.
            for (int i = UsersInfo.Count - 1; i >= 0; i--)
            {
                if (UsersInfo.ElementAt(i).Name.Equals(current.Name))
                {
                    list.RemoveAt(i);
                }
                else
                {
                    var index = UsersInfo.ElementAt(i).Name.IndexOf("-");
                    if (UsersInfo.ElementAt(i).Name.IndexOf("+") != -1 && index != -1)
                    {
                        if (UsersInfo.ElementAt(i).Name.Substring(index + 1).Equals(current.Name))
                        {
                            list.RemoveAt(i);
                        }
                    }
                }
            }

            // Assigning the same collection again raises a UsersInfo change notice.
            UsersInfo = list;

            //添加当前用户信息至以往历史列表里
            UsersInfo.Insert(0, current);

            //设置当前登录用户为界面UI中的当前用户（仅显示用户名），以备下一次登录的validation检查使用
            UserName = current.Name;
            // Copies the entry into a database record; the password is protected when stored and
            // left empty otherwise.
            DBLoginUserInfo info = new DBLoginUserInfo();
            info.userID = current.Name;
            info.storePassword = current.StorePassword;
            info.autoLogin = current.AutoLogin;
            info.date = current.LoginDate;
            info.accountType = current.AccountType;
            if (current.StorePassword)
            {
                info.password = PasswordProtection.protect(current.Password);
            }
            else
            {
                info.password = string.Empty;
            }

            NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(info);
        }

        /// <summary>
        /// Rebuilds the history from database records, except during an IsLxLogin session. A copy
        /// is sorted by date, newest first, so the caller's list is untouched. Each of the first 32
        /// positions is trimmed and, if it matches +code-number, cut to the number; a name already
        /// added from a newer record is skipped, yet still uses a position. Records past 32 are
        /// deleted. A record that throws while parsing is logged and skipped.
        /// </summary>
        public void onGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            if (AccountService.GetService().IsLxLogin) return;

            UsersInfo.Clear();
            List<DBLoginUserInfo> userSortedList = new List<DBLoginUserInfo>(userList);
            userSortedList.Sort((x, y) =>
            {
                return y.date.CompareTo(x.date);
            });

            for (int i = 0; i < userSortedList.Count; i++)
            {
                DBLoginUserInfo userDb = userSortedList.ElementAt(i);
                if (i < MAX_USER_HISTORY_COUNT)
                {
                    try
                    {
                        String uID = userDb.userID.Trim();
                        String uName = String.Empty;
                        Match match    =    userNameRex.Match(uID);
                        if ( match.Success ) uName = match.Groups[2].Value;
                        else uName = uID;

                        bool repeat = false;
                        foreach (UserLoginInfo info in UsersInfo)
                        {
                            if (info.Name.Equals(uName))
                            {
                                repeat = true;
                                break;
                            }
                        }

                        if (repeat) continue;

                        string pass = string.Empty;
                        if (userDb.storePassword)
                        {
                            // Stored passwords are unprotected back to plain text for the form.
                            pass = PasswordProtection.unprotect(userDb.password.Trim());
                        }
                        UserLoginInfo userInfo = new UserLoginInfo(uName, pass, userDb.storePassword, userDb.autoLogin, String.Empty, userDb.date);
                        userInfo.AccountType = userDb.accountType;

                        UsersInfo.Add(userInfo);
                    }
                    catch (Exception ex)
                    {
                        log.Warn("fail to parser user info " + ex.Message);
                    }
                }
                else
                {
                    log.Info("remove user history for " + userDb.userID);
                    NemoServiceFactory.getNemoService()?.dbDeleteLoginUser(userDb.userID);
                }
            }
            // Selecting the newest entry runs the CurrentUsersInfo setter, which fills the form;
            // an empty history selects a new empty entry.
            if (UsersInfo.Count > 0)
            {
                CurrentUsersInfo = usersInfo.ElementAt(0);
            }
            else
            {
                CurrentUsersInfo = new UserLoginInfo();
            }
        }

        /// <summary>
        /// Removes one history entry, then rewrites the whole database list. If it was selected,
        /// the selection moves to the entry now at the same index, or to the one before when the
        /// last was removed. With [A,B,C], deleting index 1 while B is selected selects C; deleting
        /// index 2 while C is selected selects B. Indexes out of range are logged and ignored.
        /// </summary>
        public void DeleteHistory(int index)
        {
            log.Warn("DeleteHistory to delete " + index);
            if (index < 0 || index >= usersInfo.Count)
            {
                log.Warn("DeleteHistory index out of size " + index);
                return;
            }

            bool delCurrentUser = index == UsersInfo.IndexOf(CurrentUsersInfo);
            UsersInfo.RemoveAt(index);

            if (delCurrentUser)
            {
                if (UsersInfo.Count == 0)
                {
                    CurrentUsersInfo = new UserLoginInfo();
                }
                else if (UsersInfo.Count > index)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index);
                }
                else if (index > 0)
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(index - 1);
                }
                else
                {
                    CurrentUsersInfo = UsersInfo.ElementAt(0);
                }
            }

            // The database list is cleared and each remaining entry written back in list order,
            // with passwords protected only when stored.
            NemoServiceFactory.getNemoService()?.dbClearAllLoginUser();
            foreach (UserLoginInfo info in UsersInfo)
            {
                DBLoginUserInfo userDb = new DBLoginUserInfo();
                userDb.userID = info.Name;
                userDb.autoLogin = info.AutoLogin;
                userDb.storePassword = info.StorePassword;
                userDb.date = info.LoginDate;
                userDb.accountType = info.AccountType;
                if (info.StorePassword)
                {
                    userDb.password = PasswordProtection.protect(info.Password);
                }
                else
                {
                    userDb.password = string.Empty;
                }

                NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(userDb);

            }

        }

        /// <summary>
        /// Creates and starts the timer only if none is pending, so repeated failures do not
        /// restart the five seconds. System.Timers.Timer raises Elapsed on a thread-pool thread.
        /// </summary>
        private void startFailureStartTimer()
        {
            if (failureCleanTimer == null)
            {
                failureCleanTimer = new System.Timers.Timer();
                failureCleanTimer.Elapsed +=
                    OnTimedFailureCleanEvent;
                failureCleanTimer.Interval = FAILURE_CLEAN_INTERVAL;
                // AutoReset false makes the timer fire only once.
                failureCleanTimer.AutoReset = false;
                failureCleanTimer.Enabled = true;
                failureCleanTimer.Start();
            }
        }

        // Specify what you want to happen when the Elapsed event is 
        // raised.
        private void OnTimedFailureCleanEvent(Object source, ElapsedEventArgs e)
        {
            // Setting E_LOGIN_INIT also calls stopFailureStartTimer through the LoginState setter,
            // which closes and clears the timer so the next failure can start a new one.
            LoginState = ELoginState.E_LOGIN_INIT;
        }

        /// <summary>
        /// Does nothing when no timer is pending; otherwise stops, closes and clears it.
        /// </summary>
        private void stopFailureStartTimer()
        {
            if (failureCleanTimer != null)
            {
                failureCleanTimer.Stop();
                failureCleanTimer.Close();
                failureCleanTimer = null;
            }
        }

        #region mvvm property source
        //--------------------------匿名账号注册相关-------------------------

        private Visibility mRegisterAccountVisible = Visibility.Visible;

        /// <summary>
        /// Its value comes from AppUIManager.RegisterVisible in the constructor; the other
        /// visibility flags below are set from the manager in the same way.
        /// </summary>
        public Visibility RegisterAccountVisible
        {
            get { return mRegisterAccountVisible; }
            set
            {
                mRegisterAccountVisible = value;
                RaisePropertyChanged("RegisterAccountVisible");
            }
        }

        private Visibility forgotPwdVisible = Visibility.Visible;

        public Visibility ForgotPwdVisible
        {
            get { return forgotPwdVisible; }
            set
            {
                forgotPwdVisible = value;
                RaisePropertyChanged("ForgotPwdVisible");
            }
        }

        private Visibility menuSetServerVisible = Visibility.Visible;

        public Visibility MenuSetServerVisible
        {
            get { return menuSetServerVisible; }
            set
            {
                menuSetServerVisible = value;
                RaisePropertyChanged("MenuSetServerVisible");
            }
        }

        private Visibility menuSetProxyVisible = Visibility.Visible;

        public Visibility MenuSetProxyVisible
        {
            get { return menuSetProxyVisible; }
            set
            {
                menuSetProxyVisible = value;
                RaisePropertyChanged("MenuSetProxyVisible");
            }
        }

        private Visibility phoneVerifyLoginVisible = Visibility.Visible;

        public Visibility PhoneVerifyLoginVisible
        {
            get { return phoneVerifyLoginVisible; }
            set
            {
                phoneVerifyLoginVisible = value;
                RaisePropertyChanged("PhoneVerifyLoginVisible");
            }
        }

        private Visibility otherLoginVisible = Visibility.Visible;

        public Visibility OtherLoginVisible
        {
            get { return otherLoginVisible; }
            set
            {
                otherLoginVisible = value;
                RaisePropertyChanged("OtherLoginVisible");
            }
        }

        /// <summary>
        /// Has no initializer; the constructor computes it from OtherLoginVisible and
        /// JoinMeetingVisible.
        /// </summary>
        private Visibility otherLoginJoinMeetingDividerVisible;

        public Visibility OtherLoginJoinMeetingDividerVisible
        {
            get { return otherLoginJoinMeetingDividerVisible; }
            set
            {
                otherLoginJoinMeetingDividerVisible = value;
                RaisePropertyChanged("OtherLoginJoinMeetingDividerVisible");
            }
        }

        private Visibility joinMeetingVisible = Visibility.Visible;

        public Visibility JoinMeetingVisible
        {
            get { return joinMeetingVisible; }
            set
            {
                joinMeetingVisible = value;
                RaisePropertyChanged("JoinMeetingVisible");
            }
        }

        /// <summary>
        /// Raw phone number typed for registration or password reset; RegisterExecute removes its
        /// whitespace before use.
        /// </summary>
        private string mRegisterCellphone = string.Empty;
        public string RegisterCellphone
        {
            get
            {
                return mRegisterCellphone;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterCellphone))
                {
                    mRegisterCellphone = value;
                    RaisePropertyChanged("RegisterCellphone");
                }
            }
        }

        /// <summary>
        /// New password typed in the forgot-password flow; VerityCodeExecute needs 6 to 16
        /// characters that also pass CheckPasswordRules.
        /// </summary>
        private string mForgotPassword = string.Empty;
        public string ForgotPassword
        {
            get
            {
                return mForgotPassword;
            }
            set
            {
                if (value != null && !value.Equals(mForgotPassword))
                {
                    mForgotPassword = value;
                    RaisePropertyChanged("ForgotPassword");
                }
            }
        }

        /// <summary>
        /// Together with ForgotPasswordTbVisible this switches between a password box while the
        /// text is hidden and a text box while it is shown; UpdateForgotPasswordShowStatus keeps
        /// exactly one of them visible.
        /// </summary>
        private Visibility mForgotPasswordPbVisible = Visibility.Visible;
        public Visibility ForgotPasswordPbVisible
        {
            get
            {
                return mForgotPasswordPbVisible;
            }
            set
            {
                mForgotPasswordPbVisible = value;
                RaisePropertyChanged("ForgotPasswordPbVisible");
            }
        }

        private Visibility mForgotPasswordTbVisible = Visibility.Collapsed;
        public Visibility ForgotPasswordTbVisible
        {
            get
            {
                return mForgotPasswordTbVisible;
            }
            set
            {
                mForgotPasswordTbVisible = value;
                RaisePropertyChanged("ForgotPasswordTbVisible");
            }
        }

        /// <summary>
        /// Starts with the hidden-content icon, matching isShowForgotPasswordContent being false.
        /// </summary>
        private ImageSource mForgotPasswordShowIcon = Res.GetBitmapImage("IconContentHide");
        public ImageSource ForgotPasswordShowIcon
        {
            get { return mForgotPasswordShowIcon; }
            set
            {
                mForgotPasswordShowIcon = value;
                RaisePropertyChanged("ForgotPasswordShowIcon");
            }
        }

        private bool isShowForgotPasswordContent = false;
        /// <summary>
        /// Toggles between hidden and shown: the first call shows the text box with the
        /// IconContentShow image, the next call restores the password box and the IconContentHide
        /// image.
        /// </summary>
        public void UpdateForgotPasswordShowStatus()
        {
            isShowForgotPasswordContent = !isShowForgotPasswordContent;
            ForgotPasswordPbVisible = isShowForgotPasswordContent ? Visibility.Collapsed : Visibility.Visible;
            ForgotPasswordTbVisible = isShowForgotPasswordContent ? Visibility.Visible : Visibility.Collapsed;
            ForgotPasswordShowIcon = isShowForgotPasswordContent ?
                            Res.GetBitmapImage("IconContentShow") : Res.GetBitmapImage("IconContentHide");
        }

        private string mRegisterName = string.Empty;
        public string RegisterName
        {
            get
            {
                return mRegisterName;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterName))
                {
                    mRegisterName = value;
                    RaisePropertyChanged("RegisterName");
                }
            }
        }

        private string mRegisterPassword = string.Empty;
        public string RegisterPassword
        {
            get
            {
                return mRegisterPassword;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterPassword))
                {
                    mRegisterPassword = value;
                    RaisePropertyChanged("RegisterPassword");
                }
            }
        }

        private string mRegisterPasswordHint = Res.GetString("inputPasswordEnhancementHint2");
        public string RegisterPasswordHint
        {
            get { return mRegisterPasswordHint; }
            set
            {
                if (value != null && !value.Equals(mRegisterPasswordHint))
                {
                    mRegisterPasswordHint = value;
                    RaisePropertyChanged("RegisterPasswordHint");
                }
            }
        }

        private string mRegisterAccount = string.Empty;
        public string RegisterAccount
        {
            get
            {
                return mRegisterAccount;
            }
            // A changed account also rebuilds the code hint as TextVerifyCodeHint1, the account
            // and TextVerifyCodeHint2. Setting it empty leaves the hint holding just the two
            // resource texts until the hint itself is cleared.
            set
            {
                if (value != null && !value.Equals(mRegisterAccount))
                {
                    mRegisterAccount = value;
                    RegisterVerificationCodeHint = (string)Application.Current.FindResource("TextVerifyCodeHint1") + value + (string)Application.Current.FindResource("TextVerifyCodeHint2");
                    RaisePropertyChanged("RegisterAccount");
                }
            }
        }

        private string mRegisterEmail = string.Empty;
        public string RegisterEmailInfo
        {
            get
            {
                return mRegisterEmail;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterEmail))
                {
                    mRegisterEmail = value;
                    RaisePropertyChanged("RegisterEmailInfo");
                }
            }
        }

        private string mRegisterVerificationCode = string.Empty;
        public string RegisterVerificationCode
        {
            get
            {
                return mRegisterVerificationCode;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCode))
                {
                    mRegisterVerificationCode = value;
                    RaisePropertyChanged("RegisterVerificationCode");
                }
            }
        }

        private string mRegisterVerificationCodeHint = string.Empty;
        public string RegisterVerificationCodeHint
        {
            get
            {
                return mRegisterVerificationCodeHint;
            }
            set
            {
                if (value != null && !value.Equals(mRegisterVerificationCodeHint))
                {
                    mRegisterVerificationCodeHint = value;
                    RaisePropertyChanged("RegisterVerificationCodeHint");
                }
            }
        }

        /// <summary>
        /// When true, RegisterExecute and VerityCodeExecute run the forgot-password flow instead of
        /// registration.
        /// </summary>
        public bool IsForgotStat = false;

        /// <summary>
        /// Countdown timer for the resend button; non-null only while it is counting.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mResendVertifyCodeTimer = null;

        private string mResendVerificationCodeTime = "(60s)";

        public string ResendVerificationCodeTime
        {
            get
            {
                return mResendVerificationCodeTime;
            }
            set
            {
                if (value != null && !value.Equals(mResendVerificationCodeTime))
                {
                    mResendVerificationCodeTime = value;
                    RaisePropertyChanged("ResendVerificationCodeTime");
                }
            }
        }

        /// <summary>
        /// Resend button state; StartResendTimer turns it off and the end of the countdown turns it
        /// back on.
        /// </summary>
        private bool mResendVerificationCodeBtnEnable;
        public bool ResendVerificationCodeBtnEnable
        {
            get { return mResendVerificationCodeBtnEnable; }
            set
            {
                if (!value.Equals(mResendVerificationCodeBtnEnable))
                {
                    mResendVerificationCodeBtnEnable = value;
                    RaisePropertyChanged("ResendVerificationCodeBtnEnable");
                }
            }
        }

        /// <summary>
        /// Filled once from the CountryCodes resource by InitCountryCodeList.
        /// </summary>
        private ObservableCollection<CountryCode> mCountryCodeList = new ObservableCollection<CountryCode>();
        public ObservableCollection<CountryCode> CountryCodeList
        {
            get { return mCountryCodeList; }
            set
            {
                if (value != null)
                {
                    mCountryCodeList = value;
                    RaisePropertyChanged("CountryCodeList");
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose Code equals code exactly; Enumerable.First throws
        /// InvalidOperationException when nothing matches.
        /// </summary>
        public CountryCode FindCountryCode(string code)
        {
            return CountryCodeList.First(tempCountry => tempCountry.Code.Equals(code));
        }

        private CountryCode mSelectedCountryCode = new CountryCode();
        public CountryCode SelectedCountryCode
        {
            get { return mSelectedCountryCode; }
            set
            {
                if (value != null)
                {
                    mSelectedCountryCode = value;
                    RaisePropertyChanged("SelectedCountryCode");
                }
            }
        }
        /// <summary>
        /// Each resource string holds two comma-separated fields, passed in order to CountryCode;
        /// the CountryCodes resource must be a string array. The index from
        /// GetSimplifiedChineseCountryCodeIndex picks the default for the login, registration and
        /// two-step pickers, and ElementAt throws if it is out of range. TwoStepVerifyCountryCode
        /// is set here because the TwoStepVerifyPhone setter dereferences it.
        /// </summary>
        private void InitCountryCodeList()
        {
            var stringArray = (string[])Application.Current.FindResource("CountryCodes");
            foreach (var temp in stringArray)
            {
                var countryCode = temp.Split(',');
                CountryCode tmpCountry = new CountryCode(countryCode[0], countryCode[1]);
                CountryCodeList.Add(tmpCountry);
            }
            var index = LanguageService.GetService().GetSimplifiedChineseCountryCodeIndex();
            log.Info($"SimplifiedChinese index:{index}");
            SelectCountryCode = CountryCodeList.ElementAt(index);
            SelectedCountryCode = CountryCodeList.ElementAt(index);
            TwoStepVerifyCountryCode = CountryCodeList.ElementAt(index);
        }

        /// <summary>
        /// Seconds left on the resend countdown.
        /// </summary>
        private int mCountdown = 60;

        /// <summary>
        /// Restarts the 60-second resend countdown: any running timer is stopped and dropped, the
        /// button is disabled, and a new DispatcherTimer ticks every 10,000,000 ticks of 100 ns,
        /// i.e. once a second.
        /// </summary>
        public void StartResendTimer()
        {
            if (mResendVertifyCodeTimer != null)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
            }

            ResendVerificationCodeBtnEnable = false;
            mCountdown = 60;
            ResendVerificationCodeTime = "(60s)";
            mResendVertifyCodeTimer = new System.Windows.Threading.DispatcherTimer();
            mResendVertifyCodeTimer.Interval = new TimeSpan(10000000);
            mResendVertifyCodeTimer.Tick += new EventHandler(ReGetVerificationCodeTimerEvent);
            mResendVertifyCodeTimer.Start();
        }

        /// <summary>
        /// Shows the current count, then decrements it: the first tick shows "(60s)" and leaves 59.
        /// The 60th tick shows "(1s)" and reaches 0, which stops the timer, clears the text and
        /// enables the button.
        /// </summary>
        private void ReGetVerificationCodeTimerEvent(object sender, EventArgs e)
        {
            ResendVerificationCodeTime = "(" + mCountdown-- + "s)";
            if (mCountdown <= 0)
            {
                mResendVertifyCodeTimer.Stop();
                mResendVertifyCodeTimer = null;
                ResendVerificationCodeTime = "";
                ResendVerificationCodeBtnEnable = true;
            }
        }

        /// <summary>
        /// Requests a verification code for registration or, in forgot state, for a password reset.
        /// Whitespace is removed from the phone, which must then be all digits. The account becomes
        /// country code, hyphen and number: "+1" and "555 0100" give "+1-5550100". A phone with any
        /// other character sends nothing.
        /// </summary>
        private void RegisterExecute()
        {
            log.Info("===register===: mRegisterCellphone: " + RegisterCellphone);
            RegisterCellphone = RegisterCellphone.RemoveWhiteSpace();
            if (Regex.IsMatch(RegisterCellphone, @"^[0-9]\d*$"))
            {
                if (RegisterCellphone.Length <= 0) return;
                var tempAccount = mSelectedCountryCode.Code + "-" + RegisterCellphone;
                RegisterAccount = tempAccount.RemoveWhiteSpace();
                if (IsForgotStat)
                {
                    RealVerifyCodeSource = VerifyCodeSource.ForgotPassword;
                    // The false argument is all that tells the reset request apart from the
                    // registration request below.
                    NemoServiceFactory.getNemoService()?.restVerficationCode(RegisterAccount, false);
                }
                else
                {
                    RealVerifyCodeSource = VerifyCodeSource.Register;
                    NemoServiceFactory.getNemoService()?.restVerficationCode(RegisterAccount);
                }
            }
        }

        private bool CanRegister()
        {
            return true;
        }

        public ICommand Register
        {
            get
            {
                return new RelayCommand(RegisterExecute, CanRegister);
            }
        }

        /// <summary>
        /// Submits the entered code. In forgot state it needs a non-empty code and a new password
        /// of 6 to 16 characters that passes CheckPasswordRules, then changes the password using
        /// the account and code. In register state it needs only a non-empty code and asks the
        /// service to verify it.
        /// </summary>
        private void VerityCodeExecute()
        {
            log.Info("===VerityCodeExecute===: verficationCode:" + mRegisterVerificationCode);
            if (IsForgotStat)
            {
                if (mRegisterVerificationCode.Length <= 0 || mForgotPassword?.Length < 6 || mForgotPassword.Length > 16) return;
                if (!Utils.CheckPasswordRules(mForgotPassword, AccountService.GetService().IsStrongPasswordMode))
                {
                    return;
                }
            }
            else
            {
                if (mRegisterVerificationCode.Length <= 0) return;
            }

            if (IsForgotStat)
            {
                // reset pwd app layer.
                ResetPwdSource = ResetPwdSourceForgot;

                AccountService.GetService().ChangePassword(String.Empty, mForgotPassword, mRegisterAccount, mRegisterVerificationCode)
                .XySubscribe(r =>
                    {
                        // On success the new password is stored in AccountService and its login
                        // info before the login window is told; a failed change does nothing in
                        // this handler.
                        bool success = r.IsNoError();
                        if (success)
                        {
                            AccountService.GetService().LoginPassword = mForgotPassword;
                            AccountService.GetService().LoginUserInfo.Password = mForgotPassword;
                            LoginWindow loginWindow = AppUIState.getIntance().LoginWindow;
                            loginWindow.onRestChangedPasswordResult(r.Code);
                        }
                    });
            }
            else
            {
                NemoServiceFactory.getNemoService()?.restVerifyVerficationCode(mRegisterAccount, mRegisterVerificationCode);
            }
        }

        private bool CanVerityCode()
        {
            return true;
        }

        public ICommand VerityCode
        {
            get
            {
                return new RelayCommand(VerityCodeExecute, CanVerityCode);
            }
        }

        /// <summary>
        /// Sends the full registration built from the register fields: account, name, password,
        /// email and code.
        /// </summary>
        public void RegisterAccountFuc()
        {
            NemoServiceFactory.getNemoService()?.restRegisterAccountCode(
                mRegisterAccount, mRegisterName, mRegisterPassword, mRegisterEmail, mRegisterVerificationCode);
        }

        private void RegisterUserInfoExecute()
        {
            log.Info("===RegisterUserInfoExecute===: mRegisterName: " + mRegisterName + ", Email:" + mRegisterEmail);
            bool regNameFormat = Regex.IsMatch(mRegisterName, @"[\;\:\,\=\-\(\)\@\#*\\\r\n\t\]\[\}\{]+");
            if (mRegisterName.Length <= 0 || mRegisterPassword.Length <= 0
                || mRegisterEmail.Length <= 0 || regNameFormat) return;

            if (!Utils.CheckPasswordRules(mRegisterPassword, AccountService.GetService().IsStrongPasswordMode))
            {
                return;
            }

            byte[] mEamilencode = Encoding.Default.GetBytes(mRegisterEmail);
            String emailbase64 = Convert.ToBase64String(mEamilencode);
            AppUIState.getIntance().isRegisteringBeforeLogin = true;
            NemoServiceFactory.getNemoService()?.restCheckRegisterFormat(0, emailbase64);
        }

        private bool CanRegisterUserInfo()
        {
            return true;
        }

        public ICommand RegisterUserInfo
        {
            get
            {
                return new RelayCommand(RegisterUserInfoExecute, CanRegisterUserInfo);
            }
        }

        /// <summary>
        /// Clears all registration and reset inputs; RegisterAccount goes first, so the hint it
        /// rebuilds is then cleared by the hint line.
        /// </summary>
        public void RegisterInfoClear()
        {
            RegisterAccount = string.Empty;
            RegisterCellphone = string.Empty;
            RegisterName = string.Empty;
            RegisterPassword = string.Empty;
            RegisterEmailInfo = string.Empty;
            RegisterVerificationCode = string.Empty;
            RegisterVerificationCodeHint = string.Empty;
            ForgotPassword = string.Empty;
        }

        private string platName;

        public string PlatformName
        {
            get
            {
                return platName;
            }
            set
            {
                if (value != null && !value.Equals(platName))
                {
                    platName = value;
                    RaisePropertyChanged("PlatformName");
                }
            }
        }

        private string thirdDisplayname;

        public string ThirdLoginDisplayname
        {
            get
            {
                return thirdDisplayname;
            }
            set
            {
                if (value != null && !value.Equals(thirdDisplayname))
                {
                    thirdDisplayname = value;
                    RaisePropertyChanged("ThirdLoginDisplayname");
                }
            }
        }

        //当前三方登录平台
        private ThirdPlatform currentPlat = new ThirdPlatform();
        public ThirdPlatform CurrentPlatform
        {
            get
            {
                return currentPlat;
            }
            // Only a non-null platform with a different platformName is taken; one with the same
            // name is ignored.
            set
            {
                if (value != null && !value.platformName.Equals(currentPlat.platformName))
                {
                    currentPlat = value;
                    RaisePropertyChanged("CurrentPlatform");
                }
            }
        }
        //所有登录平台集合
        private ObservableCollection<ThirdPlatform> thirdPlatCollection = new ObservableCollection<ThirdPlatform>();
        /// <summary>
        /// Replaced as a whole by GetThirdPlatform.
        /// </summary>
        public ObservableCollection<ThirdPlatform> ThirdPlatformCollection
        {
            get { return thirdPlatCollection; }
            set
            {
                thirdPlatCollection = value;
                RaisePropertyChanged("ThirdPlatformCollection");
            }
        }

        /// <summary>
        /// Selects the collection entry whose platformName equals the given one; if several match,
        /// the last match wins.
        /// </summary>
        internal void UpdateCurrentPlatformInfo(ThirdPlatform text)
        {
            foreach (ThirdPlatform info in ThirdPlatformCollection)
            {
                if (info.platformName.Equals(text.platformName))
                {
                    CurrentPlatform = info;
                }
            }
        }

        /// <summary>
        /// Fetches the third-party platforms on the task pool and handles the reply on the
        /// dispatcher. A successful reply fills the list from its data array, or leaves it empty if
        /// data is missing. A parse exception, or a failed or empty reply, gives one platform built
        /// from the platformCode, platformName and url app settings. The whole list is then
        /// replaced. With no service, nothing happens.
        /// </summary>
        public void GetThirdPlatform()
        {
            var phttp = NemoServiceFactory.getNemoService();
            if (phttp == null) return;
            phttp.InitAPI().GetThirdPlatform()
            .SubscribeOn(TaskPoolScheduler.Default)
            .ObserveOn(DispatcherScheduler.Current)
            .XySubscribe(result =>
            {
                ObservableCollection<ThirdPlatform> platformCollection = new ObservableCollection<ThirdPlatform>();
                if (result.IsNoError() && !string.IsNullOrEmpty(result.Data))
                {
                    try
                    {
                        ThirdPlatformResponse data = (ThirdPlatformResponse)JsonUtil.toObject(result.Data, typeof(ThirdPlatformResponse));
                        if (data?.data != null)
                        {
                            foreach (ThirdPlatform plat in data.data)
                            {
                                platformCollection.Add(plat);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Info($"error in ThirdPlatformResult:{ex}");
                        ThirdPlatform plat = new ThirdPlatform
                        {
                            platformCode = ConfigurationManager.AppSettings["platformCode"],
                            platformName = ConfigurationManager.AppSettings["platformName"],
                            url = ConfigurationManager.AppSettings["url"],
                        };
                        platformCollection.Add(plat);
                    }
                }
                else
                {   //如果获取三方登录平台失败，则预备高校邮箱默认存在
                    ThirdPlatform plat = new ThirdPlatform
                    {
                        platformCode = ConfigurationManager.AppSettings["platformCode"],
                        platformName = ConfigurationManager.AppSettings["platformName"],
                        url = ConfigurationManager.AppSettings["url"],
                    };
                    platformCollection.Add(plat);
                }
                ThirdPlatformCollection = platformCollection;
            });
        }

        /// <summary>
        /// Query values parsed from the last third-party callback URL.
        /// </summary>
        private NameValueCollection nvc;

        /// <summary>
        /// Completes a third-party login from a callback URL: marks the state as logging in, parses
        /// the URL into name-value pairs, reads type, code, personId and displayName, and sends
        /// restThirdLogin with password-expiry handling off.
        /// </summary>
        public void ThirdLogin(string url)
        {
            log.Warn("---loginExecute normal---");
            LoginState = ELoginState.E_LOGIN_LOGING;
            AccountService.GetService().AnonymousLogin = false;
            string scheme = string.Empty;
            try
            {
                nvc = AppUtils.ParseUrl(url, out scheme);
            }
            catch (Exception)
            {
                log.Error("ThirdLogin---------- parseUrl error - url : " + url);
            }

            string type = string.Empty;
            string code = string.Empty;
            string personId = string.Empty;
            type = nvc.Get("type");
            code = nvc.Get("code");
            personId = nvc.Get("personId");
            ThirdLoginDisplayname = nvc.Get("displayName");
            ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = false;
            NemoServiceFactory.getNemoService()?.restThirdLogin(type, code, personId);
        }

        /// <summary>
        /// Replaces the history with just the given user and selects it, which fills the form
        /// through the CurrentUsersInfo setter.
        /// </summary>
        public void onLoginUserResult(UserLoginInfo UsersInfolx)
        {
            ObservableCollection<UserLoginInfo> usersInfo2 = new ObservableCollection<UserLoginInfo>();
            usersInfo2.Add(UsersInfolx);
            UsersInfo = usersInfo2;
            log.Info("set CurrentUsersInfo:" + JsonUtil.toJson(UsersInfo));
            CurrentUsersInfo = UsersInfolx;
        }

        #region scan login

        private ImageSource qrloginImage;

        public ImageSource QRLoginImage
        {
            get
            {
                return qrloginImage;
            }
            set
            {
                qrloginImage = value;
                RaisePropertyChanged("QRLoginImage");
            }
        }

        private bool querySuccess = false;

        public bool LoginQRInfoQuerySuccessful
        {
            get
            {
                return querySuccess;
            }
            set
            {
                querySuccess = value;
                RaisePropertyChanged("LoginQRInfoQuerySuccessful");
            }
        }

        /// <summary>
        /// Last QR login info received; no change notice is raised for it.
        /// </summary>
        private LoginQRInfo qrCodeInfo;

        public LoginQRInfo LoginQRCodeInfo
        {
            get
            {
                return qrCodeInfo;
            }
            set
            {
                qrCodeInfo = value;
            }
        }

        /// <summary>
        /// On success it stores the QR info, stamps storedTime with now and storeDuration with its
        /// expires value, and draws the QR image from content. It then polls getLoginQRcodeStatus
        /// every 2000 ms; the static timer is created once, so later successes only start it again
        /// if it is stopped. On failure it draws a placeholder code and shows the network error
        /// under E_LOGIN_FAIL_UNKNOWN.
        /// </summary>
        public void onLoginQRinfoResult(LoginQRInfo buf, RestAPIResults result)
        {
            if (buf != null && result == RestAPIResults.E_OK)
            {
                LoginQRCodeInfo = buf;
                LoginQRCodeInfo.storedTime = DateTime.Now;
                LoginQRCodeInfo.storeDuration = LoginQRCodeInfo.expires;
                LoginQRInfoQuerySuccessful = true;
                log.Info($"onLoginQRinfoResult:{buf}");
                QRLoginImage = QRUtil.CreateQrCode(LoginQRCodeInfo.content, false);
                //start timer to query the status.
                if (timer == null)
                {
                    timer = new System.Windows.Threading.DispatcherTimer();
                    timer.Interval = TimeSpan.FromMilliseconds(2000);
                    timer.Tick += delegate (object s, EventArgs arg)
                    {
                        NemoServiceFactory.getNemoService()?.getLoginQRcodeStatus();
                    };
                }
                if (!timer.IsEnabled)
                {
                    timer.Start();
                }
            }
            else
            {
                LoginQRInfoQuerySuccessful = false;
                QRLoginImage = QRUtil.CreateQrCode("qrcode error");
                LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                LoginErrorText = (string)Application.Current.TryFindResource("networkconnectionError");
            }
        }

        /// <summary>
        /// Acts on two status codes only. 203 marks the QR query failed and stops polling. 204 logs
        /// in with the scanned code, with password-expiry handling off, stops polling and requests
        /// a new QR code, whose reply starts the timer again. 201, 202, 205, other codes, a null
        /// status and failed results change nothing, so polling continues.
        /// </summary>
        public void onLoginQRCodeStatus(LoginQRstatus lqr, RestAPIResults result)
        {
            if (result == RestAPIResults.E_OK)
            {
                if (lqr != null)
                {
                    switch (lqr.code)
                    {
                        case 201:
                            break;
                        case 202:
                            break;
                        case 203:
                            LoginQRInfoQuerySuccessful = false;
                            OnRestQRloginSuccessful();
                            break;
                        case 204:
                            ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = false;
                            NemoServiceFactory.getNemoService()?.QRLogin();
                            OnRestQRloginSuccessful();
                            // 重新获取登录二维码
                            NemoServiceFactory.getNemoService()?.getLoginQRInfo();
                            break;
                        case 205:
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Stops polling if the timer is running; the timer object is kept so a later QR reply can
        /// start it again.
        /// </summary>
        public void OnRestQRloginSuccessful()
        {
            if (timer != null && timer.IsEnabled)
            {
                timer.Stop();
            }
        }
        #endregion

        private bool scanMode = false;

        public bool isScanMode
        {
            get {
                return scanMode;
            }
            set
            {
                scanMode = value;
                RaisePropertyChanged("isScanMode");
            }
        }

        /// <summary>
        /// Backing field for QRscanloginConfig; triggerAutoLogin and IsAutoLogin read it directly,
        /// so there it is null until the property has been read or set.
        /// </summary>
        private DBQRloginConfig qrAutoconfig;

        public DBQRloginConfig QRscanloginConfig
        {
            // The first read loads the config from its database JSON, or creates a default when
            // that yields null, and turns isScanLoginMode off; later reads return the same object.
            get
            {
                if (qrAutoconfig == null)
                {
                    qrAutoconfig = JsonUtil.toObject(NemoServiceFactory.getNemoService()?.dbGetQRloginConfig(), typeof(DBQRloginConfig)) as DBQRloginConfig;
                    if (qrAutoconfig == null)
                    {
                        qrAutoconfig = new DBQRloginConfig();
                    }
                    qrAutoconfig.isScanLoginMode = false;
                }
                return qrAutoconfig;
            }
            // A non-null config replaces the cached one and pushes its autoLogin flag into
            // mIsAutoLogin and the selected entry, without raising IsAutoLogin.
            set
            {
                if (value != null)
                {
                    qrAutoconfig = value;
                    mIsAutoLogin = qrAutoconfig.autoLogin;
                    currentUsersInfo.AutoLogin = qrAutoconfig.autoLogin;
                }

            }
        }

        # region border controller

        private RelayCommand<MouseEventArgs> borderBar_MouseMove;
        /// <summary>
        /// Marks left-button moves on the border as handled, so they travel no further along the
        /// routed event's path.
        /// </summary>
        public RelayCommand<MouseEventArgs> BorderBar_MouseMove
        {
            get
            {
                return borderBar_MouseMove ??
                    (borderBar_MouseMove = new RelayCommand<MouseEventArgs>(e =>
                    {

                        if (e.LeftButton == MouseButtonState.Pressed)
                        {
                            e.Handled = true;
                        }
                    }));
            }
        }
        #endregion

        # region login button controller

        /// <summary>
        /// Off until CheckLoginButtonEnable finds the required fields filled.
        /// </summary>
        private bool enableLoginButton = false;
        public bool LoginButtonEnable
        {
            set
            {
                enableLoginButton = value;
                RaisePropertyChanged("LoginButtonEnable");
            }
            get
            {
                return enableLoginButton;
            }
        }

        /// <summary>
        /// Enables the button by mode. Account-password needs both userName and password, so a name
        /// with an empty password disables it. Account verify-code needs both the code and the
        /// phone. In any other mode the last value stays as it was.
        /// </summary>
        private void CheckLoginButtonEnable()
        {
            if (loginMode == LoginType.AccountPasswordLogin)
            {
                if (String.IsNullOrEmpty(userName) || String.IsNullOrEmpty(password))
                {
                    LoginButtonEnable = false;
                }
                if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
                {
                    LoginButtonEnable = true;
                }
                return;
            }
            if (loginMode == LoginType.AccountVerifyCodeLogin)
            {
                if (String.IsNullOrEmpty(anonymousVerify) || String.IsNullOrEmpty(anonyPhone))
                {
                    LoginButtonEnable = false;
                }
                if (!String.IsNullOrEmpty(anonymousVerify) && !String.IsNullOrEmpty(anonyPhone))
                {
                    LoginButtonEnable = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Tip text for password, enterprise and timeout failures; null and unchanged values are
        /// ignored.
        /// </summary>
        private string mLoginErrorTip;
        public string loginErrorTipText
        {
            set { if (value != null && !value.Equals(mLoginErrorTip)) { mLoginErrorTip = value; RaisePropertyChanged("loginErrorTipText"); }; }
            get { return mLoginErrorTip; }
        }

        /// <summary>
        /// Starts true; UpdateNetworkState overwrites it.
        /// </summary>
        private bool connect = true;
        public bool isNetWorkConnected
        {
            set
            {
                connect = value;
                RaisePropertyChanged("isNetWorkConnected");
            }
            get
            {
                return connect;
            }
        }

        public void UpdateNetworkState(bool connected)
        {
            isNetWorkConnected = connected;
        }

        /// <summary>
        /// Saves the selected history entry to the database only when both its name and password
        /// are non-blank; the password is protected when stored and empty otherwise.
        /// </summary>
        public void SaveDBLoginUserInfo()
        {
            DBLoginUserInfo info = new DBLoginUserInfo();

            info.userID = CurrentUsersInfo.Name;
            info.storePassword = CurrentUsersInfo.StorePassword;
            info.autoLogin = CurrentUsersInfo.AutoLogin;
            info.date = CurrentUsersInfo.LoginDate;
            info.accountType = CurrentUsersInfo.AccountType;
            if (String.IsNullOrWhiteSpace(info.userID) || String.IsNullOrWhiteSpace(CurrentUsersInfo.Password))
            {
                return;
            }
            if (CurrentUsersInfo.StorePassword)
            {
                info.password = PasswordProtection.protect(CurrentUsersInfo.Password);
            }
            else
            {
                info.password = string.Empty;
            }

            NemoServiceFactory.getNemoService()?.dbUpdateLoginUser(info);
        }

        /// <summary>
        /// Reading QRscanloginConfig first loads the config if needed; its setter then ignores a
        /// null argument and otherwise takes over the given config's autoLogin flag.
        /// </summary>
        public void updateQRloginConfig(DBQRloginConfig config)
        {
            if (QRscanloginConfig != null)
            {
                QRscanloginConfig = config;
            }

        }

        //  企业域名.
        private string enterpriseDomain = string.Empty;
        public string EnterpriseDomain
        {
            get
            {
                return enterpriseDomain;
            }
            // A non-null domain updates the Continue button: a non-empty one enables it at opacity
            // 1, an empty one disables it at 0.3.
            set
            {
                if (value != null)
                {
                    enterpriseDomain = value;
                    if (enterpriseDomain.Length > 0)
                    {
                        BtnContinueEnable = true;
                        BtnContinueOpacity = 1;
                    }
                    else
                    {
                        BtnContinueEnable = false;
                        BtnContinueOpacity = 0.3;
                    }
                    RaisePropertyChanged("EnterpriseDomain");
                }
            }
        }

        private bool remeberDomain = false;

        /// <summary>
        /// 是否记住域名
        /// </summary>
        public bool RemeberDomain
        {
            get
            {
                return remeberDomain;
            }
            set
            {
                remeberDomain = value;
                RaisePropertyChanged("remeberDomain");
            }
        }

        private bool btnContinueEnable = false;

        /// <summary>
        /// 继续按钮是否可以
        /// </summary>
        public bool BtnContinueEnable
        {
            get
            {
                return btnContinueEnable;
            }
            set
            {
                btnContinueEnable = value;
                RaisePropertyChanged("BtnContinueEnable");
            }
        }

        private double btnContinueOpacity = 1;
        /// <summary>
        /// 继续按钮透光度
        /// </summary>
        public double BtnContinueOpacity
        {
            get
            {
                return btnContinueOpacity;
            }
            set
            {
                btnContinueOpacity = value;
                RaisePropertyChanged("BtnContinueOpacity");
            }
        }

        private Visibility errorHintvisible = Visibility.Collapsed;

        public Visibility ErrorHintvisible
        {
            get
            {
                return errorHintvisible;
            }
            set
            {
                errorHintvisible = value;
                RaisePropertyChanged("ErrorHintvisible");
            }
        }



        /// <summary>
        /// Saves the typed domain together with the remember flag.
        /// </summary>
        public void SaveEnterpriseDomain()
        {
            DBEnterpriseDomain info = new DBEnterpriseDomain(enterpriseDomain, remeberDomain);
            NemoServiceFactory.getNemoService()?.dbUpdateEnterpriseDomain(info);
        }

        // SSO.
        private ICommand continueSSO = null;
        /// <summary>
        /// Cached command that looks up the SSO address for EnterpriseDomain.
        /// </summary>
        public ICommand ContinueSSO
        {
            get
            {
                return continueSSO ?? (continueSSO = new RelayCommand(ContinueServerSSO));
            }
        }

        private void ContinueServerSSO()
        {
            NemoServiceFactory.getNemoService()?.getLdapEnterpriseDomain(EnterpriseDomain);
        }

        /// <summary>
        /// A failed call, a null body or missing data shows the error hint. In SSO step 2 it opens
        /// data.returnUrl in the default browser, only for an http or https URL, then saves the
        /// domain; otherwise the hint shows. In step 3 it moves the window to step 2 and fills the
        /// domain from data.domain, which also updates the Continue button.
        /// </summary>
        public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
        {
            if (buf == null || result != RestAPIResults.E_OK)
            {
                ErrorHintvisible = Visibility.Visible;
            }
            else
            {
                LDAPResponse ldapResponse = JsonUtil.toObject(buf, typeof(LDAPResponse)) as LDAPResponse;
                if (ldapResponse == null || ldapResponse.data == null)
                {
                    ErrorHintvisible = Visibility.Visible;
                }
                else
                {
                    ErrorHintvisible = Visibility.Collapsed;
                    // 登录.
                    if (AppUIState.getIntance().LoginWindow.CurrentSSOStep == LoginWindow.SSOLoginStep.step2)
                    {
                        if (IsWebUrl(ldapResponse.data.returnUrl))
                        {
                            Process.Start(ldapResponse.data.returnUrl);
                            SaveEnterpriseDomain();
                        }
                        else
                        {
                            log.Error("onEnterpriseDomainResponse: returnUrl is not an http(s) address");
                            ErrorHintvisible = Visibility.Visible;
                        }
                    }
                    // 验证企业域名
                    else if (AppUIState.getIntance().LoginWindow.CurrentSSOStep == LoginWindow.SSOLoginStep.step3)
                    {
                        // 切换到输出域名界面.
                        AppUIState.getIntance().LoginWindow.CurrentSSOStep = LoginWindow.SSOLoginStep.step2;
                        //3.更新域名.
                        EnterpriseDomain = ldapResponse.data.domain;
                    }
                }
            }
        }

        private CountryCode mTwoStepVerifyCountryCode;
        public CountryCode TwoStepVerifyCountryCode
        {
            get { return mTwoStepVerifyCountryCode; }
            // Rebuilds the combined number only when a phone is already set: code "+44" with phone
            // "7000" gives "+44-7000".
            set
            {
                mTwoStepVerifyCountryCode = value;
                if (!string.IsNullOrEmpty(mTwoStepVerifyPhone))
                {
                    TwoStepVerifyPhoneWithCountryCode = value?.Code + "-" + mTwoStepVerifyPhone;
                }
                RaisePropertyChanged("TwoStepVerifyCountryCode");
            }
        }

        private string mTwoStepVerifyLoginAccount;
        public string TwoStepVerifyLoginAccount
        {
            get { return mTwoStepVerifyLoginAccount; }
            set
            {
                mTwoStepVerifyLoginAccount = value;
                RaisePropertyChanged("TwoStepVerifyLoginAccount");
            }
        }

        private string mTwoStepVerifyPhone;
        public string TwoStepVerifyPhone
        {
            get { return mTwoStepVerifyPhone; }
            // Always rebuilds the combined number from the current country code, so
            // TwoStepVerifyCountryCode must already be set; an empty phone with code "+1" gives
            // "+1-".
            set
            {
                mTwoStepVerifyPhone = value;
                TwoStepVerifyPhoneWithCountryCode = TwoStepVerifyCountryCode.Code + "-" + value;
                RaisePropertyChanged("TwoStepVerifyPhone");
            }
        }

        /// <summary>
        /// Account sent by two-step logins; the country-code and phone setters keep it in step,
        /// HandleErrorCodeTwoStepVerify sets it straight from the server reply, and no change
        /// notice is raised for it.
        /// </summary>
        public string TwoStepVerifyPhoneWithCountryCode { get; set; }

        private string mTwoStepVerifyPassword;
        public string TwoStepVerifyPassword
        {
            get { return mTwoStepVerifyPassword; }
            set
            {
                mTwoStepVerifyPassword = value;
                RaisePropertyChanged("TwoStepVerifyPassword");
            }
        }

        private string mTwoStepVerifyVerifyCode;
        public string TwoStepVerifyVerifyCode
        {
            get { return mTwoStepVerifyVerifyCode; }
            set
            {
                mTwoStepVerifyVerifyCode = value;
                RaisePropertyChanged("TwoStepVerifyVerifyCode");
            }
        }

        /// <summary>
        /// Collapsed until a login fails; onLoginResult shows it for every failure.
        /// </summary>
        private Visibility mTwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;
        public Visibility TwoStepVerifyTokenErrorHintVisible
        {
            get { return mTwoStepVerifyTokenErrorHintVisible; }
            set
            {
                mTwoStepVerifyTokenErrorHintVisible = value;
                RaisePropertyChanged("TwoStepVerifyTokenErrorHintVisible");
            }
        }

        private string mTwoStepVerifyTokenErrorHint = Res.GetString("TBVerificationCodeInputErrorHint");
        public string TwoStepVerifyTokenErrorHint
        {
            get { return mTwoStepVerifyTokenErrorHint; }
            set
            {
                mTwoStepVerifyTokenErrorHint = value;
                RaisePropertyChanged("TwoStepVerifyTokenErrorHint");
            }
        }

        private CountryCode countryCode;
        public CountryCode SelectCountryCode
        {
            get
            {
                return countryCode;
            }
            // Also sets LoginCountryCodeCode and, when a phone has been entered, rebuilds
            // AnonymousPhoneWithCountryCode.
            set
            {
                countryCode = value;
                LoginCountryCodeCode = value?.Code;
                if (!string.IsNullOrEmpty(anonyPhone))
                {
                    AnonymousPhoneWithCountryCode = value?.Code + "-" + anonyPhone;
                }
                RaisePropertyChanged("SelectCountryCode");
            }
        }

        private string loginCountryCodeCode;

        public string LoginCountryCodeCode
        {
            get
            {
                return loginCountryCodeCode;
            }
            set
            {
                loginCountryCodeCode = value;
                RaisePropertyChanged("LoginCountryCodeCode");
            }
        }

        private string anonyPhone = string.Empty;

        public string AnonymousPhone
        {
            // A non-null, changed phone rebuilds the combined number with SelectCountryCode,
            // copies the raw value to TwoStepVerifyPhone and rechecks the button;
            // SelectCountryCode must already be set.
            set
            {
                if (value != null && !value.Equals(anonyPhone))
                {
                    anonyPhone = value;
                    RaisePropertyChanged("AnonymousPhone");

                    AnonymousPhoneWithCountryCode = SelectCountryCode.Code + "-" + anonyPhone;
                    TwoStepVerifyPhone = value;
                    CheckLoginButtonEnable();
                }

            }
            get
            {
                return anonyPhone;
            }
        }

        /// <summary>
        /// Phone with country code sent by verify-code logins that are not two-step; no change
        /// notice is raised for it.
        /// </summary>
        public string AnonymousPhoneWithCountryCode { get; set; }

        private string anonymousVerify = string.Empty;

        /// <summary>
        /// A changed code rechecks the login button; onLoginResult clears it after a success.
        /// </summary>
        public string AnonyMousVerifyCode
        {
            set
            {
                if (value != null && !value.Equals(anonymousVerify))
                {
                    anonymousVerify = value;
                    RaisePropertyChanged("AnonyMousVerifyCode");
                    CheckLoginButtonEnable();
                }
            }
            get
            {
                return anonymousVerify;
            }
        }

        /// <summary>
        /// 发送验证码标志
        /// </summary>
        private bool sendedCode = false;

        /// <summary>
        /// Switching to false restores the plain send-code text; true leaves ReSendText to the
        /// countdown.
        /// </summary>
        public bool HaveSendedVerifyCode
        {
            set
            {
                if (!value.Equals(sendedCode))
                {
                    sendedCode = value;
                    RaisePropertyChanged("HaveSendedVerifyCode");
                    if(sendedCode == false)
                    {
                        ReSendText = (string)Application.Current.TryFindResource("sendVerifycode");
                    }
                    
                }
            }
            get
            {
                return sendedCode;
            }
        }

        private VerifyCodeStatus codeStatus = VerifyCodeStatus.InitStatus;
        public VerifyCodeStatus VerifyCodeStatus
        {
            // Only changes react. StartSending makes a new one-second DispatcherTimer when none
            // exists or the old one is stopped, sets the count to 60, shows the label, starts the
            // timer and adds a Tick handler. That handler counts down each second and resets
            // everything through VerifyTimerInit at zero. Other statuses only raise the change.
            set
            {
                if(value != codeStatus)
                {
                    codeStatus = value;
                    RaisePropertyChanged("VerifyCodeStatus");
                   
                    if (codeStatus == VerifyCodeStatus.StartSending)
                    {
                        if ((verifyCodetimer == null) || (!verifyCodetimer.IsEnabled))
                        {
                            verifyCodetimer = new DispatcherTimer();
                            verifyCodetimer.Interval = TimeSpan.FromSeconds(1); //计数为1的计时器
                        }
                        VerifyCodeTimerCount = 60;
                        // 计时
                        GainString();
                        verifyCodetimer.Start();
                        verifyCodetimer.Tick += delegate (object sender, EventArgs args)
                        {
                            VerifyCodeTimerCount--;
                            GainString();
                            if (VerifyCodeTimerCount <= 0)
                            {
                                VerifyTimerInit();
                            }
                        };
                    }

                }
               
            }
            get
            {
                return codeStatus;
            }
        }

        public DispatcherTimer verifyCodetimer = null;

        /// <summary>
        /// Stops the countdown and returns to the initial status, a count of 60 and the send-code
        /// text; runs when the count reaches zero and after a successful login.
        /// </summary>
        private void VerifyTimerInit()
        {
            verifyCodetimer?.Stop();
            this.VerifyCodeStatus = VerifyCodeStatus.InitStatus;
            VerifyCodeTimerCount = 60;
            HaveSendedVerifyCode = false;
        }

        /// <summary>
        /// Used when switching login mode; returns LoginState and VerifyCodeStatus to their initial
        /// values.
        /// </summary>
        public void InitCodeStatus()
        {
            LoginState = ELoginState.E_LOGIN_INIT;
            this.VerifyCodeStatus = VerifyCodeStatus.InitStatus;
           
        }

        /// <summary>
        /// Builds the countdown label from the reSendVerifycode resource: with a count of 42 and
        /// resource text R, the label is "42s" followed by R, or R followed by "42s" in English.
        /// </summary>
        private void GainString()
        {
            string Second = (string)Application.Current.TryFindResource("reSendVerifycode");
            ReSendText = VerifyCodeTimerCount.ToString() + "s" + Second;
            if (LanguageService.GetService().IsEnglish())
            {
                ReSendText = Second + VerifyCodeTimerCount.ToString() + "s";
            }
        }

        private int count;

        public int VerifyCodeTimerCount
        {
            set
            {
                if(value != count)
                {
                    count = value;
                    RaisePropertyChanged("VerifyCodeTimerCount");
                }

                
            }
            get
            {
                return count;
            }
        }

        /// <summary>
        /// Initial button text, from the sendVerifycode resource.
        /// </summary>
        private string sendingText = (string)Application.Current.TryFindResource("sendVerifycode");
        public string ReSendText
        {

            set
            {
                if (!value.Equals(sendingText))
                {
                    sendingText = value;
                    RaisePropertyChanged("ReSendText");
                }
            }
            get
            {
                return sendingText;
            }

        }

       
        private ICommand verifyCode = null;

        /// <summary>
        /// Cached command whose parameter is the LoginType to use.
        /// </summary>
        public ICommand VerifyCodeLogin
        {
            get
            {
                return verifyCode ?? (verifyCode = new RelayCommand<LoginType>(ExecuteVerifyCodeLogin));
            }
        }

        /// <summary>
        /// Sends a verification-code login for three modes and returns for any other. The account
        /// name is AnonymousName, or "PC-Anony" when that is blank, for anonymous logins, and empty
        /// otherwise. Two-step logins use the two-step phone and code; the other two use the
        /// anonymous ones. Both must be non-empty to send; otherwise only an account verify-code
        /// login with a code but no phone shows the input hint.
        /// </summary>
        private void ExecuteVerifyCodeLogin(LoginType ltype)
        {
            // The mode is switched first, which also rechecks the button, even when the type is
            // then rejected by the default case.
            RealLoginMode = ltype;
            string exeAccount = string.Empty;
            switch (ltype)
            {
                case LoginType.AnonymousVerifyCodeLogin:
                    exeAccount = string.IsNullOrWhiteSpace(AnonymousName) ? "PC-Anony" : AnonymousName;
                    break;
                case LoginType.TwoStepVerifyVerifyCodeLogin:
                case LoginType.AccountVerifyCodeLogin:
                    exeAccount = "";
                    break;
                default :
                    return;
            }
            log.Info($"call ExecuteVerifyCodeLogin  para:AnonymousPhone:{AnonymousPhoneWithCountryCode},AnonyMousVerifyCode:{AnonyMousVerifyCode},type:{ltype},name:{exeAccount}");
            string exePhone = string.Empty;
            string exeVerifyCode = string.Empty;
            if (RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
            {
                exePhone = TwoStepVerifyPhoneWithCountryCode;
                exeVerifyCode = TwoStepVerifyVerifyCode;
            }
            else
            {
                exePhone = AnonymousPhoneWithCountryCode;
                exeVerifyCode = AnonyMousVerifyCode;
            }
            if (!string.IsNullOrEmpty(exePhone) && !string.IsNullOrEmpty(exeVerifyCode))
            {
                AccountService.GetService().AnonymousLogin = false;
                ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = true;
                NemoServiceFactory.getNemoService()?.restVerifyCodeLogin(exePhone, exeVerifyCode, exeAccount);
            }
            else
            {
                if (RealLoginMode == LoginType.AccountVerifyCodeLogin && !string.IsNullOrEmpty(AnonyMousVerifyCode))
                {
                    VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                    VerifyCodeErrorTip = (string)Application.Current.TryFindResource("inputVerifyCodeHint");
                }
                
            }
        }
        /// <summary>
        /// Default tip is the generic verification-code error text.
        /// </summary>
        private string verifyCodeTip = (string)Application.Current.TryFindResource("TBVerificationCodeInputErrorHint");
        public string VerifyCodeErrorTip
        {
            get
            {
                return verifyCodeTip;
            }
            set
            {
                if (value != null && !value.Equals(verifyCodeTip))
                {
                    verifyCodeTip = value;
                    RaisePropertyChanged("VerifyCodeErrorTip");
                }
            }
        }

        //切换登录方式.

        private ICommand updateAccountLoginMode = null;

        /// <summary>
        /// Cached command; its bool parameter is true for account-password login and false for
        /// account verify-code login.
        /// </summary>
        public ICommand AccountLoginMode
        {

            get
            {
                return updateAccountLoginMode ?? (updateAccountLoginMode = new RelayCommand<bool>(ActionAccountLoginModeCmd));
            }
        }

        /// <summary>
        /// Only a real switch acts: it resets login and code status, sets the new mode and rechecks
        /// the button; asking for the current mode does nothing.
        /// </summary>
        private void ActionAccountLoginModeCmd(bool isAccountPsw)
        {
            log.Info($"ActionAccountLoginModeCmd,RealLoginMode:{RealLoginMode}");
            if (isAccountPsw != (LoginType.AccountPasswordLogin == RealLoginMode))
            {
                InitCodeStatus();
                RealLoginMode = isAccountPsw ? LoginType.AccountPasswordLogin : LoginType.AccountVerifyCodeLogin;
                CheckLoginButtonEnable();
            }
        }

        private LoginType loginMode;
        public LoginType RealLoginMode
        {
            get
            {
                return loginMode;
            }
            // Current login mode; each change rechecks the login button.
            set
            {
                if (value != loginMode)
                {
                    loginMode = value;
                    RaisePropertyChanged("RealLoginMode");
                    CheckLoginButtonEnable();
                }

            }
        }
        private string lauguage;

        public string CurrentLanguage
        {
            get
            {
                return lauguage;
            }
            // Changing the language refreshes the button text: the plain send-code text when no
            // code has been sent, otherwise the countdown label rebuilt by GainString.
            set
            {
                if (value != null && !value.Equals(lauguage))
                {
                    lauguage = value;
                    RaisePropertyChanged("CurrentLanguage");
                    if (!sendedCode)
                    {
                        ReSendText = (string)Application.Current.TryFindResource("sendVerifycode");
                    }
                    else
                    {
                        GainString();
                    }
                }
            }
        }

        public string mAnonymousNewUserDisplayname = string.Empty;
        public string AnonymousNewUserDisplayname
        {
            set
            {
                mAnonymousNewUserDisplayname = value;
                RaisePropertyChanged("AnonymousNewUserDisplayname");
            }
            get
            {
                return mAnonymousNewUserDisplayname;
            }
        }

        private string mAnonymousNewUserPassword = string.Empty;
        public string AnonymousNewUserPassword
        {
            set
            {
                mAnonymousNewUserPassword = value;
                RaisePropertyChanged("AnonymousNewUserPassword");
            }
            get
            {
                return mAnonymousNewUserPassword;
            }
        }

        /// <summary>
        /// Cached command that runs RegisterLogin.
        /// </summary>
        private ICommand RegisterAndLogin = null;
        public ICommand RegisterAndLoginDone
        {
            get { return RegisterAndLogin ?? (RegisterAndLogin = new RelayCommand(RegisterLogin)); }
        }

        /// <summary>
        /// Finishes registration and login together. In anonymous verify-code mode the new display
        /// name and password are cleared first, so empty values are sent; in other modes the typed
        /// values are sent along with AnonymousName. Password-expiry handling is turned on.
        /// </summary>
        private void RegisterLogin()
        {
            if(RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
            {
                AnonymousNewUserDisplayname = string.Empty;
                AnonymousNewUserPassword = string.Empty;
            }
            ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire = true;
            NemoServiceFactory.getNemoService()?.RestRegisterAndLoginSetInfo(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword, AnonymousName);
        }

    }
    #endregion
}
