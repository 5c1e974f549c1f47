/*
 * Drives the login window by switching which panel is visible. The panels cover account/password
 * and phone-code login, QR scan login, anonymous meeting join with phone verification,
 * registration and forgotten password, third-party and SSO login, and the two-step verification
 * pages. Data and commands live in the LoginViewModel set as DataContext. The code-behind changes
 * the Visibility of named grids, runs view-model commands, or sends requests through the Nemo
 * service, whose results return through the public on... callbacks that choose the next panel or
 * error hint. State is shared with the AccountService, CallService and AppUIState singletons
 * (anonymous join string, mute flags, login flags), with a static QR expiry timer, and with the
 * current SSO step. The constructor applies branding, OnLoaded handles anonymous and automatic
 * login and then calls InitLoginPage, and Show repeats the start-panel choice each time the window
 * appears.
 */
using log4net;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using FenmeVex;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.View.Login;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using UICommons.Base;
using UICommons.CustomControl;
using static UICommons.Base.Utils;
using Image = System.Windows.Controls.Image;

namespace FenmeVex.View
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : OWindow
    {
        /// <summary>
        /// When true, the next AnonymousPhoneCalll_Click skips phone verification and joins
        /// directly. A triple right-click on the join button sets it, that click or hiding the
        /// anonymous panel clears it, and Show clears it before forcing the verify step.
        /// </summary>
        public bool JumpOverVerify { get; set; } = false;

        /// <summary>
        /// Logger named after this window and shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("LoginWindow");
        /// <summary>
        /// Local four-letter picture code. It is rebuilt in the constructor, after every login
        /// result, on a click on its image and after a mismatch, and is compared only in
        /// NormalAccountPasswordLogin.
        /// </summary>
        ValidCode mValidCode;
        private string RegisterWebsiteLorlelia = "http://new.evtazo.example/home/register.html";
        private string FindpswWebsiteLorlelia = "http://c.evtazo.example/findpwd.html";
        private string ServiceAgreementLorlelia = "http://www.evtazo.example/videoagreement.html";
        /// <summary>
        /// SSO navigation depth, in increasing order: step0 account login, step1 choosing another
        /// login mode, step2 entering an enterprise domain, step3 searching a domain by email. The
        /// CurrentSSOStep setter compares these values with &gt;, so their order is significant.
        /// </summary>
        public enum SSOLoginStep
        {
            step0,
            step1,
            step2,
            step3
        }

        /// <summary>
        /// Backing field. ChangeCurrentSSOStep and tbSearchMyEntDomain_MouseLeftButtonUp write it
        /// directly so the setter's back-navigation logic does not run again.
        /// </summary>
        private SSOLoginStep currentSSOStep = SSOLoginStep.step0;
        /// <summary>
        /// Written as the System.AppUserModel.ID property of the Start Menu shortcut made by
        /// InstallShortcut.
        /// </summary>
        private const string APP_ID = "www.torrera.example";
        /// <summary>
        /// Set to true just before the reset-password dialog is shown and to false when the dialog
        /// reports ResetAction 0; IsResetPwdWindowShow exposes it.
        /// </summary>
        private bool mIsResetPwdWindowShow = false;

        //临时保存
        private string preDisplayNameTB_Text = string.Empty;
        private string pretbRegisterName_text = string.Empty;
        private string preAnnoDisplayNameTB_text = string.Empty;


        /// <summary>
        /// Static, so one QR expiry timer is shared by all LoginWindow instances. CheckQRcodeInfo
        /// creates it, with ticks every 5 seconds that call po, and Button_Click starts or stops
        /// it.
        /// </summary>
        private static DispatcherTimer timer;
        /// <summary>
        /// Dropdown popup found by name on each window move; see LoginWindow_LocationChanged.
        /// </summary>
        private System.Windows.Controls.Primitives.Popup myPopup;

        private NameValueCollection nvc;

        /// <summary>
        /// Last reset-password dialog created by ShowResetPasswordWindow;
        /// onRestChangedPasswordResult closes it after a successful reset if it is still open.
        /// </summary>
        private PopupWindows.ResetPasswordWindow mResetPasswordWindow;

        /// <summary>
        /// Assigning a lower step than the current one first calls ChangeCurrentSSOStep, which
        /// undoes the panels of the current step, and then stores the new value. Example: at step2,
        /// ThirdLoginCancelBtn_Click assigns step1; since 2 &gt; 1, the step2 case hides the domain
        /// panel and shows mode selection, then step1 is stored. Assigning a higher or equal step
        /// only stores it.
        /// </summary>
        public SSOLoginStep CurrentSSOStep {

            get { return currentSSOStep; }
            set {
                // Relies on the declared enum order: step0 < step1 < step2 < step3.
                if (currentSSOStep > value)
                    ChangeCurrentSSOStep();
                
                // Runs after ChangeCurrentSSOStep, so the requested value replaces whatever that
                // method wrote to the field.
                currentSSOStep = value;
                }


        }


        #region "UI Part"
        /// <summary>
        /// Builds the window, binds the shared LoginViewModel, applies per-customization branding
        /// and the password-enhancement layout, and draws the first picture code.
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();

            // Must come before the branding block, because several branches read LoginLogo or
            // SplashBusinessLogo from this view model.
            DataContext = ViewModelLocator.Instance.LoginVM;

            Loaded += OnLoaded;

            // The title row starts empty; register, forgot-password and anonymous flows set their
            // own text later.
            this.tbTitle.Text = "";

            // Branding runs only when CustomerizedKey is not the value tested here. Each known key
            // sets the window title from a resource, some choose whether the QR grid or the main
            // grid shows first, and some replace the protocol text. An unknown key still reaches
            // the two hides at the end of this block.
            if (!VersionUtil.CustomerizedKey.Equals("torrera")) {

                if (VersionUtil.CustomerizedKey.Equals("evnolinmobile"))
                    {
                    // FindResource throws when the key is missing, so every title resource named
                    // below must exist for its key.
                    this.Title = (string)System.Windows.Application.Current.FindResource("CUSTOM_YSX_TITLE");
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                }
                else if (VersionUtil.CustomerizedKey.Equals("lorlelia"))
                {
                    this.Title = (string)System.Windows.Application.Current.FindResource("CUSTOM_LORLELIA_TITLE");
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_LORLELIA_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    this.Title = (string)System.Windows.Application.Current.FindResource("CUSTOM_VALSAZA_TITLE");
                    ServiceAgreementSP.Visibility = Visibility.Hidden;
                    // This key starts on the QR login grid and also hides the service agreement
                    // and the register link.
                    grid_qrcodeLogin.Visibility = Visibility.Visible;
                    gridMain.Visibility = Visibility.Collapsed;
                    RegisterTextBlock.Visibility = Visibility.Collapsed;
                    // The logo comes from the view model object and is cast to ImageSource.
                    Img_splash_logo.Source = (ImageSource)(DataContext as LoginViewModel).LoginLogo;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_VALSAZA_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("mitaro"))
                {
                    this.Title = (string)System.Windows.Application.Current.FindResource("CUSTOM_MITARO_TITLE");
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_MITARO_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("synoto"))
                {
                    this.Title = (string)System.Windows.Application.Current.FindResource("CUSTOM_FENROBEX_TITILE");
                    grid_qrcodeLogin.Visibility = Visibility.Visible;
                    gridMain.Visibility = Visibility.Collapsed;
                    // This logo is a resource that must be a BitmapImage, or the cast throws.
                    Img_splash_logo.Source = (System.Windows.Media.Imaging.BitmapImage)System.Windows.Application.Current.FindResource("imgPriteToLogoBig");
                    tbx_Protocol.SetResourceReference(TextBlock.TextProperty, "CUSTOM_FENROBEX_PROTOCOL");
                }
                else if (VersionUtil.CustomerizedKey.Equals("renledex"))
                {
                    this.Title = (string)System.Windows.Application.Current.FindResource("custom_MeltaToOnline_titile");
                    Img_splash_logo.Source = (ImageSource)(DataContext as LoginViewModel).SplashBusinessLogo;
                } else if (VersionUtil.CustomerizedKey.Equals("Welratix")) {
                    Title = (string)System.Windows.Application.Current.FindResource("custom_WelraTix_hlj_titile");
                    Img_splash_logo.Source = (ImageSource)(DataContext as LoginViewModel).SplashBusinessLogo;
                }
                else if (VersionUtil.CustomerizedKey.Equals("melmerix"))
                {
                    Title = (string)System.Windows.Application.Current.FindResource("custom_melmerix");
                    Img_splash_logo.Source = (ImageSource)(DataContext as LoginViewModel).SplashBusinessLogo;
                }
                else if (VersionUtil.CustomerizedKey.Equals("ouc"))
                {
                    Title = (string)System.Windows.Application.Current.FindResource("custom_ouc");
                    Img_splash_logo.Source = (ImageSource)(DataContext as LoginViewModel).SplashBusinessLogo;
                }

                // For every non-matching key the join-meeting link and the about entry are hidden,
                // whichever branch ran above.
                tbJoinMeeting.Visibility = Visibility.Collapsed;        
                tbAbout1.Visibility = Visibility.Collapsed;

            }

            // Password-enhancement mode shows the picture-code row and the password hints, and
            // puts 10 units of space above the login button to make room.
            if(VersionUtil.PasswordEnhancementMode)
            {
                ValidCodeGrid.Visibility = Visibility.Visible;
                this.NormalLoginButton.Margin = new Thickness(0, 10, 0, 0);
                tbRegisterPasswordEnhansmentHint.Visibility = Visibility.Visible;
                tbResetPasswordEnhansmentHint.Visibility = Visibility.Visible;
            }

            // Four alphabetic characters; CreateCheckCodeImage draws them and BitmapFrame.Create
            // turns the result into the image source. ValidCodeImage_MouseLeftButtonUp repeats
            // these two steps.
            mValidCode = new ValidCode(4, ValidCode.CodeType.Alphas);
            
            ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
        }

        /// <summary>
        /// Order on load: disable IME on the account box, handle an anonymous launch, trigger
        /// automatic login, hide registration for private cloud, choose the start panel, follow
        /// window moves, and fetch the allowed display-name characters.
        /// </summary>
        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            log.Info(string.Format("loginWindow loaded...isPrivacing,{0}", AppUIState.isPrivacing));
            var cbStyle = comboUserHistory.Template;
            // The editable text box is a template part of the combo box, so it is found by the
            // name PART_EditableTextBox. When the template has no such part the lookup gives null
            // and the IME step is skipped.
            TextBox tb = cbStyle.FindName("PART_EditableTextBox", comboUserHistory) as TextBox;
            if (tb != null)
            {
                tb.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
            }


            //匿名入会需要展示匿名界面 判定匿名入会透传参数变量
            if (AccountService.GetService().AnonymousLogin)
            {
                ToAnonymousLoginFirstStep();
                log.Info(string.Format("loginWindow loaded...InCallMicMute,{0}", CallService.GetService().InCallMicMute));
                log.Info(string.Format("loginWindow loaded...InCallVideoMute,{0}", CallService.GetService().InCallVideoMute));
                cbMicControl.IsChecked = CallService.GetService().InCallMicMute;
                cbCameraControl.IsChecked = CallService.GetService().InCallVideoMute;
                // 如果没有通知打匿名电话的提示弹框，则直接入会
                if (AppUIState.isPrivacing == false)
                {
                    // The && short-circuits, so AnonymousCallNotify runs only when
                    // StraightJoinAnonMeeting is set. It fills the number and name from the join
                    // string, starts the join itself, and returns true when it finishes, so this
                    // direct AnonymousCall_Click is reached only on a false return.
                    if (CallService.GetService().StraightJoinAnonMeeting && !this.AnonymousCallNotify())
                    {
                        AnonymousCall_Click(null, null);
                    }
                }
            }

            // An Outlook add-in start or a scheme-triggered automatic login runs the normal login
            // at once with null arguments, unless the privacy state is active.
            if ((AppUIState.getIntance().IsOutlookAddin || AccountService.GetService().IsSchemeCallAutoLogin) && 
                !AppUIState.isPrivacing)
            {
                NormalLogin_Click(null, null);
            }

            // 私有化产品不展示注册
            if (VersionUtil.IsPrivateCloudVersion())
            {
                RegisterTextBlock.Visibility = Visibility.Collapsed;
            }

            // Chooses the QR or the account panel; see InitLoginPage.
            InitLoginPage();

            // Subscribed on load rather than in the constructor, so the popup fix-up only runs
            // once the visual tree exists.
            LocationChanged += LoginWindow_LocationChanged;

            var key = "displayNameSupportCharacters";
            // The config request is subscribed on the task pool and observed on the dispatcher, so
            // the AppUIState update below runs on the UI thread.
            NemoServiceFactory.getNemoService().InitAPI().GetDefaultServerConfig(key).SubscribeOn(TaskPoolScheduler.Default)
                .ObserveOn(DispatcherScheduler.Current)
                .XySubscribe(result => {

                    //异步获取 hack 通过结果回调直接设置
                    if (result.Code == RestAPIResults.RequestOK &&
                    result?.Data?.displayNameSupportCharacters != null)
                    {
                        // Updated only when the code is RequestOK and the field is present; any
                        // other result keeps the earlier DisplayNameSupportCharacters value.
                        AppUIState.getIntance().DisplayNameSupportCharacters = result.Data.displayNameSupportCharacters;

                    }

                });
        }

        //初始化登录页面
        private void InitLoginPage()
        {
            // QR mode is used only when a saved QR config exists and has isScanLoginMode set; it
            // starts a new expiry timer through CheckQRcodeInfo and shows the QR grid. Otherwise
            // the account panel is shown, except while a third-party authorization is in progress
            // (IsThirdAuth), when the panels are left unchanged.
            var loginConfig = (DataContext as LoginViewModel).QRscanloginConfig;
            if(loginConfig != null && loginConfig.isScanLoginMode == true)
            {
                CheckQRcodeInfo();
                ScanQRCodeLoginInit();
            }else if (!AccountService.GetService().IsThirdAuth)
            {
                AccountloginInit();
            }
        }


        /// <summary>
        /// A WPF Popup does not follow its window when the window moves. Moving HorizontalOffset by
        /// 1 and back makes the popup recompute its position next to the account combo box. If no
        /// child named Popup is found, or the combo box has no window, nothing happens.
        /// </summary>
        private void LoginWindow_LocationChanged(object sender, EventArgs e)
        {
            var dependencyObject = comboUserHistory;
            myPopup = AppUtils.FindChild<System.Windows.Controls.Primitives.Popup>(this, "Popup").FirstOrDefault();
            var window = Window.GetWindow(dependencyObject);
            if (window != null)
            {
                if (myPopup != null)
                {
                    var offset = myPopup.HorizontalOffset;
                    myPopup.HorizontalOffset = offset + 1;
                    myPopup.HorizontalOffset = offset;
                }
            }
        }

        /// <summary>
        /// Returns true only when the shortcut did not exist and was created now; an existing file
        /// is left alone and gives false. The path is under the per-user Roaming application data
        /// Start Menu Programs folder.
        /// </summary>
        private bool TryCreateShortcut()
        {
            String shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Windows\Start Menu\Programs\TORRERA.lnk";
            if (!System.IO.File.Exists(shortcutPath))
            {
                InstallShortcut(shortcutPath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a shell link through COM, points it at the running executable with no arguments,
        /// writes APP_ID as its AppUserModel ID, and saves it to the given path. Each COM call's
        /// result goes through ErrorHelper.VerifySucceeded.
        /// </summary>
        private void InstallShortcut(String shortcutPath)
        {
            //Find the path to the current executable
            String exePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            FenmeVex.View.Utils.ShellHelpers.IShellLinkW newShortcut = (FenmeVex.View.Utils.ShellHelpers.IShellLinkW)new FenmeVex.View.Utils.ShellHelpers.CShellLink();

            // Create a shortcut to the exe
            FenmeVex.View.Utils.ShellHelpers.ErrorHelper.VerifySucceeded(newShortcut.SetPath(exePath));
            FenmeVex.View.Utils.ShellHelpers.ErrorHelper.VerifySucceeded(newShortcut.SetArguments(""));

            // Open the shortcut property store, set the AppUserModelId property
            FenmeVex.View.Utils.ShellHelpers.IPropertyStore newShortcutProperties = (FenmeVex.View.Utils.ShellHelpers.IPropertyStore)newShortcut;

            // The property store must be committed before the link is saved below, or the ID would
            // not be in the saved file. The PropVariant is disposed when the using block ends.
            using (MS.WindowsAPICodePack.Internal.PropVariant appId = new MS.WindowsAPICodePack.Internal.PropVariant(APP_ID))
            {
                Microsoft.WindowsAPICodePack.Shell.PropertySystem.PropertyKey appUserModelIdKey = Microsoft.WindowsAPICodePack.Shell.PropertySystem.SystemProperties.System.AppUserModel.ID;
                FenmeVex.View.Utils.ShellHelpers.ErrorHelper.VerifySucceeded(newShortcutProperties.SetValue(ref appUserModelIdKey, appId));
                FenmeVex.View.Utils.ShellHelpers.ErrorHelper.VerifySucceeded(newShortcutProperties.Commit());
            }

            // Commit the shortcut to disk
            FenmeVex.View.Utils.ShellHelpers.IPersistFile newShortcutSave = (FenmeVex.View.Utils.ShellHelpers.IPersistFile)newShortcut;

            // Saves the link through its IPersistFile interface to the given path; true is passed
            // as the remember argument.
            FenmeVex.View.Utils.ShellHelpers.ErrorHelper.VerifySucceeded(newShortcutSave.Save(shortcutPath, true));
        }

        //有登录界面情况下
        public void unLoginAnonymousCall(string url)
        {
            // Logs the URL and passes it to AppUIState.SchemeCall with the public-cloud flag and
            // true.
            log.Info("unLoginAnonymousCall called with Parameters:" + url);
            AppUIState.getIntance().SchemeCall(url, AppUtils.s_IsPub, true);
        }


        //点击匿名入会后 发起入会请求
        public void StartAnonymousCall_Click()
         {
            // Clears AppUIState.mActionAutoLogin first, on every call, whether or not a join code
            // is present.
            AppUIState.getIntance().mActionAutoLogin = null;

            log.Debug("StartAnonymousCall_Click :" + AccountService.GetService().AnonymousCodeStr);
               // Runs only when a join code has already been stored in AnonymousCodeStr; with an
               // empty code nothing else happens.
               if (!string.IsNullOrEmpty(AccountService.GetService().AnonymousCodeStr))
            {

                var cbStyle = comboUserHistory.Template;
                TextBox tb = cbStyle.FindName("PART_EditableTextBox", comboUserHistory) as TextBox;
                if (tb != null)
                {
                    tb.SetValue(InputMethod.IsInputMethodEnabledProperty, false);
                }

                // Shows the main grid, loads the mute checkboxes and runs AnonymousCallNotify,
                // which fills the fields from the join string and starts the join.
                if (AccountService.GetService().AnonymousLogin)
                {
                    grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                    gridMain.Visibility = Visibility.Visible;
                    cbMicControl.IsChecked = CallService.GetService().InCallMicMute;
                    cbCameraControl.IsChecked = CallService.GetService().InCallVideoMute;
                    AnonymousCallNotify();
                }
                }
            }


        /// <summary>
        /// This method hides Window.Show rather than overriding it, so the setup below runs only
        /// when it is called through a LoginWindow reference. It reapplies the start panel, the
        /// anonymous view and the forced verification step, then shows the window.
        /// </summary>
        public void Show()
        {
            Visibility = Visibility.Visible;
            // While PageFrame holds a two-step verification page, the more-menu and minimize
            // button stay hidden; the back handlers on those pages show them again.
            MoreMenuSp.Visibility = ((Visibility)(PageFrame.Visibility) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);
            BtnMainMin1.Visibility = ((Visibility)(PageFrame.Visibility) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible);

            log.Debug("Show Login window");
            this.InitLoginPage();
            if (AccountService.GetService().AnonymousLogin)
            {
                log.Debug(string.Format("Show Login window,AccountService.GetService().AnonymousLogin:{0}", AccountService.GetService().AnonymousLogin));
                this.ToAnonymousLoginFirstStep();
            }
            log.Info($"IsCmrNotSupportAnonymousCall:{AccountService.GetService().IsCmrNotSupportAnonymousCall}");
            // When IsCmrNotSupportAnonymousCall is set, any earlier bypass is cancelled and the
            // join runs through AnonymousPhoneCalll_Click, which goes to the phone-verification
            // panel unless the build is private cloud.
            if (AccountService.GetService().IsCmrNotSupportAnonymousCall)
            {
                JumpOverVerify = false;
                AnonymousPhoneCalll_Click(null, null);
            }
            // The base Show runs last, so the window appears with its panels already set.
            base.Show();
        }

        #region "Action"

        //登录结果回调
        public void onLoginResult(RestAPIResults err = RestAPIResults.RequestOK)
        {
            // Routes a login result to the next view. OK resets the start panel.
            // AccountNotBindPhone leads to binding info or a direct register-and-login.
            // TwoStepVerifyNeedInfo opens the page for the second factor. An expired password or a
            // password-policy result requests the password config for the account. Every call ends
            // by drawing a new picture code.
            LoginViewModel vmodel = DataContext as LoginViewModel;

            if (err == RestAPIResults.RequestOK)
            {
                InitLoginPage();
            }
            // This is a separate if, so after the OK branch above the chain below is still
            // checked, and an OK result matches none of it.
            if (err == RestAPIResults.AccountNotBindPhone)
            { // 账号设置密码登录，如果没有电话号，需要绑定电话号。
                // In phone-code login the bind-info panel is shown. In anonymous phone-code join
                // the view model's RegisterAndLoginDone command runs at once if it can execute.
                if (vmodel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
                {
                    ToSetRegisterAndLoginInfo();
                }
                else if (vmodel.RealLoginMode == LoginType.AnonymousVerifyCodeLogin)
                {
                    // 匿名入会绑定用户名和密码处理
                    if (vmodel.RegisterAndLoginDone.CanExecute(null)) vmodel.RegisterAndLoginDone.Execute(null);
                }
            }
            else if (err == RestAPIResults.TwoStepVerifyNeedInfo)
            {
                // 两步验证需要输入验证码和密码
                if (vmodel.RealLoginMode == LoginType.AccountPasswordLogin)
                {
                    vmodel.TwoStepVerifyLoginAccount = vmodel.UserName;
                    ToTwoStepPhoneCodeVerifyPage();
                }
                else if (vmodel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
                {
                    vmodel.TwoStepVerifyPhone = vmodel.AnonymousPhone;
                    vmodel.TwoStepVerifyCountryCode = vmodel.SelectCountryCode;
                    ToTwoStepPasswordVerifyPage();
                }
                else
                {
                    log.Info(string.Format("onLoginResult, current RealLoginMode:{0}, error:{1}", vmodel.RealLoginMode, err));
                }
            }
            else if (err == RestAPIResults.UserPasswordExpired ||
                err == RestAPIResults.PasswordPolicyDetail)
            {
                // The account sent with the config request is UserName for password and
                // two-step-code login, or the phone with country code for phone-code and
                // two-step-password login. For any other mode it stays empty and no request is
                // made.
                string phone = string.Empty;
                // 使用匿名号+登录密码 登录，账号密码过期重置
                if (vmodel.RealLoginMode == LoginType.AccountPasswordLogin || vmodel.RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin)
                {
                    phone = vmodel.UserName;
                }
                // 匿名号+验证码登录时，账号被禁用重置，两步验证密码登录
                if (vmodel.RealLoginMode == LoginType.AccountVerifyCodeLogin || vmodel.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
                {
                    phone = vmodel.AnonymousPhoneWithCountryCode;
                }
                if (!string.IsNullOrEmpty(phone))
                {
                    // The reason is stored in AppUIState.EnhancePwdConfigSource before the request
                    // is sent.
                    if (err == RestAPIResults.PasswordPolicyDetail)
                    {
                        AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordPolicy;
                    }
                    if (err == RestAPIResults.UserPasswordExpired)
                    {
                        AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.PasswordExpired;
                    }
                    NemoServiceFactory.getNemoService()?.restEnhancePasswordConfig(phone);
                }

            }
            // Called after every result, success or failure, so a picture code typed for one
            // attempt does not carry over to the next.
            ValidCodeImage_MouseLeftButtonUp(null,null);
        }
        //验证码点击生成
        private void ValidCodeImage_MouseLeftButtonUp(object sender, EventArgs e)
        {
            // Replaces the code and its image; text already typed in ValidCodeTB no longer
            // matches.
            mValidCode = new ValidCode(4, ValidCode.CodeType.Alphas);
            ValidCodeImage.Source = BitmapFrame.Create(mValidCode.CreateCheckCodeImage());
        }
        //匿名入会
        public bool AnonymousCallNotify()
        {
            // Parses AccountService.AnonymousFulllStr. The addr= value is Base64-decoded as UTF-8
            // and saved as the server address, code= fills the number box, and displayName= is
            // decoded and placed in the name box. It then shows the anonymous panel, starts the
            // join, closes the upgrade window, and returns true.
            bool aRet = false;

            log.Info("---jdoe---: AnonymousCallNotify");
            //增加服务器地址Base64
            string addressStr = Common.StringHandle.AnalysisCommon(AccountService.GetService().AnonymousFulllStr, "addr=");
            // Only a non-empty addr value is used. Only FormatException from bad Base64 is caught
            // and logged, so the server address is left unchanged in that case.
            if (addressStr != null && addressStr.Length > 0)
            {
                try
                {
                    byte[] base64Data = Convert.FromBase64String(addressStr);
                    UTF8Encoding converter = new UTF8Encoding(false);
                    string serverAddr = converter.GetString(base64Data);

                    // Changes the cached AddressInfo in place and then saves that same object
                    // through SetServerAddressInfo.
                    DatabaseService.GetService().AddressInfo.mServerAddress = serverAddr;
                    DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
                }
                catch (FormatException ex)
                {
                    log.Info("AnonymousCallNotify addr exception: " + ex.ToString());
                }
            }
            //获取入会号
            if (AccountService.GetService().AnonymousFulllStr.IndexOf("code=") > -1)
            {
                string aCallNumber = Common.StringHandle.AnalysisCommon(AccountService.GetService().AnonymousFulllStr, "code=");
                CallNumberTB.Text = aCallNumber;

            }
            (DataContext as LoginViewModel).AnonymousNumber = CallNumberTB.Text;
            (DataContext as LoginViewModel).AnonymousName = DisplayNameTB.Text;
            // At this point the view model has the number and the typed name; the decoded display
            // name below may replace the name.
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridMain.Visibility = Visibility.Collapsed;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            string aDisplayName = Common.StringHandle.AnalysisCommon(AccountService.GetService().AnonymousFulllStr, "displayName=");
            // The display name is checked as Base64 first, then as URL encoding, and otherwise
            // used as is. Any exception from decoding is logged and the name stays as set above.
            if (aDisplayName != null && aDisplayName.Length > 0)
            {
                try
                {
                    if (Util.StringHelper.IsBase64Encode(aDisplayName))
                    {
                        (DataContext as LoginViewModel).AnonymousName = AppUtils.Base64ToString(aDisplayName);
                    }
                    else if (AppUtils.IsUrlEncode(aDisplayName))
                    {
                        (DataContext as LoginViewModel).AnonymousName = AppUtils.UrlDecode2String(aDisplayName);
                    }
                    else
                    {
                        (DataContext as LoginViewModel).AnonymousName = aDisplayName;
                    }
                    log.Info("AnonymousCallNotify name: " + aDisplayName + ", base64:" + DisplayNameTB.Text + "===");
                }
                catch (Exception e)
                {
                    log.Info("AnonymousCallNotify exception: " + e.ToString());
                }
            }
            // Copies the final name back into the box, because AnonymousCall_Click reads the text
            // boxes and not the view model.
            DisplayNameTB.Text = (DataContext as LoginViewModel).AnonymousName;

            // The join starts here with the filled boxes; if the number or name is empty,
            // AnonymousCall_Click shows an error instead.
            AnonymousCall_Click(null, null);
            aRet = true;

            AppUIState.getIntance().CloseUpgradeWindow(false);

            return aRet;
        }
        //初始化登录窗口
        public void InitLoginWindow()
        {
            // Loads the saved server address into the view model and sets the forgot-password and
            // register links, the bottom server-address row and the button margin from the server
            // type and customization key. Finally it restores the enterprise domain and its
            // remember flag when the service returns one.
            var dataContext = DataContext as LoginViewModel;
            dataContext.PrivateServerAddress = DatabaseService.GetService().AddressInfo.mServerAddress;
            //公有云 上默认是服务器地址  需要根据服务器地址配置做判断
            if (ServerManager.GetManager().GetBusinessHost().Equals(DatabaseService.GetService().AddressInfo)
                && !VersionUtil.CustomerizedKey.Equals("mitaro") && !VersionUtil.CustomerizedKey.Equals("valsaza"))
            {
                tbForgetPassword.Visibility = Visibility.Visible;
                RegisterTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                tbForgetPassword.Visibility = Visibility.Collapsed;
                RegisterTextBlock.Visibility = Visibility.Collapsed;
            }

            //私有云 
            if (!AppUtils.s_IsPub)
            {
                dataContext.IsLoginBottomServerAddressShow = true;
                NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
                tbForgetPassword.Visibility = Visibility.Collapsed;
                RegisterTextBlock.Visibility = Visibility.Collapsed;
            }
            else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
            {
                dataContext.IsLoginBottomServerAddressShow = false;
                NormalLoginButton.Margin = new Thickness(0, 20, 0, 0);
                tbForgetPassword.Visibility = Visibility.Collapsed;
                RegisterTextBlock.Visibility = Visibility.Collapsed;
            }
            else  {
                dataContext.IsLoginBottomServerAddressShow = false;
                tbForgetPassword.Visibility = Visibility.Visible;
                RegisterTextBlock.Visibility = Visibility.Visible;
            }
            // When getEnterpriseDomain returns null, the view model's domain fields are left as
            // they were.
            var EnterpriseDomain = NemoServiceFactory.getNemoService()?.getEnterpriseDomain();
            if (EnterpriseDomain != null)
            {
                dataContext.EnterpriseDomain = EnterpriseDomain.Domain;
                dataContext.RemeberDomain = EnterpriseDomain.RememberDomain;
            }
        }
        //登录关闭窗体
        private void Window_Closed(object sender, EventArgs e)
        {
            (DataContext as LoginViewModel).SaveDBLoginUserInfo();
            (DataContext as LoginViewModel).SaveEnterpriseDomain();
            // Saves the login history, enterprise domain and QR-mode config to the database before
            // the window is hidden.
            DatabaseService.GetService().UpdateQRCodeConfig((this.DataContext as LoginViewModel).QRscanloginConfig);
            ShowInTaskbar = false;
            Visibility = Visibility.Hidden;
        }
        //登录窗口头部图像拖动
        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Drags only while the left button is down and the pointer's Y, taken relative to the
            // element under it, is less than Top + 80. Example: with Top at 100, Y must be below
            // 180.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && e.GetPosition((e.OriginalSource as FrameworkElement)).Y < Top + 80)
            {
                this.DragMove();
            }
        }
        //登录窗体关闭按钮事件
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window and removes it from the taskbar instead of closing it, so this
            // instance and its state stay alive.
            ShowInTaskbar = false;
            Visibility = Visibility.Hidden;
        }
        //登录窗体最小化按钮事件
        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }


        //下拉框列表关闭图标
        private void listItem_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's DataContext is the history entry. Its index in the combo items
            // is passed to DeleteHistory, and it is -1 when the entry is not found.
            Button item = sender as Button;
            int pos = comboUserHistory.Items.IndexOf(item.DataContext);
            (DataContext as LoginViewModel).DeleteHistory(pos);
        }

        private void comboUserHistory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void cbCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void tbAbout_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Unchecks the menu toggle, then shows About as a modal child of this window.
            tbMenu.IsChecked = false;
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }

        private void tbServer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Server settings open modally, centred over this window.
            tbMenu.IsChecked = false;
            ServerSetWindow serverWindow = new ServerSetWindow();

            serverWindow.Owner = this;
            serverWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            serverWindow.ShowDialog();
        }

        private void tbProxy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            AppUIState.getIntance().OpenProxySetWindow();
        }

        //注册账号
        private void register_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same entry point as NormalLoginregister_Click and anRegister_MouseLeftButtonUp.
            RegisterAccount();
        }
        //找回密码
        private void forgetPassword_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ignored while a login is running. Otherwise the register panel is reused in
            // forgot-password mode, and the QR grid, mode buttons, anonymous panels, bottom bar
            // and two-step page are hidden. The password-verify page also attaches this handler to
            // its forgot-password link.
            if((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
                return;
            tbMenu.IsChecked = false;
            //更改为重置密码
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Visible;
            PageFrame.Visibility = Visibility.Collapsed;
            SetRegisterStatus(true);

            this.QRcodeModeButton.Visibility = Visibility.Collapsed;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.gridAnonymousConference.Visibility = Visibility.Collapsed;
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            this.LoginBottomFunctionGrid.Visibility = Visibility.Collapsed;
            //获取登录焦点丢失
            Keyboard.ClearFocus();
        }
        //下拉列表关闭
        private void comboUserHistory_DropDownClosed(object sender, EventArgs e)
        {
            (DataContext as LoginViewModel).onDropClosed();

        }

        /// <summary>
        /// Chooses the login path from RealLoginMode: phone-code mode runs the VerifyCodeLogin
        /// command, and every other mode, including QR and two-step modes, is switched to
        /// AccountPasswordLogin. Called by the login button, the Enter key and automatic login.
        /// </summary>
        public void NormalLogin_Click(object sender, RoutedEventArgs e)
        {
            LoginViewModel viewModel = (DataContext as LoginViewModel);
            LoginType currentMode = viewModel.RealLoginMode;
            if (currentMode == LoginType.AccountVerifyCodeLogin)
            {
                viewModel.RealLoginMode = LoginType.AccountVerifyCodeLogin;
                PhoneVerifyCodeLogin();
            }
            else
            {
                viewModel.RealLoginMode = LoginType.AccountPasswordLogin;
                NormalAccountPasswordLogin();
            }

        }

        private void PhoneVerifyCodeLogin()
        {
            LoginViewModel viewModel = (DataContext as LoginViewModel);
            // CanExecute is checked with null, but Execute receives the current RealLoginMode.
            // PhoneCodeVerifyPage also calls this through its LoginBtnClickedEvent.
            if (viewModel.VerifyCodeLogin.CanExecute(null))
            {
                viewModel.VerifyCodeLogin.Execute(viewModel.RealLoginMode);
            }
        }

        private void NormalAccountPasswordLogin()
        {
            // Steps in order: reset the error state, clear third-party auth, check the picture
            // code for one customization key, clear anonymous join data, then call reLogin. A
            // picture-code mismatch returns before the anonymous data is cleared.
            LoginViewModel viewModel = (DataContext as LoginViewModel);
            InitErrorCodeStatus();
            ResetThirdAuthData();

            log.Info("---jdoe---:　NormalLogin_Click ValidCodeTB: " + ValidCodeTB.Text + ", mValidCode:" + mValidCode.CheckCode);
            // The comparison ignores case, so "abcd" typed against "ABCD" passes. On a mismatch a
            // new code is drawn and ValidCodeError shows the error.
            if (VersionUtil.CustomerizedKey.Equals("evnolinmobile")
                && ValidCodeTB.Text.ToUpper() != mValidCode.CheckCode.ToUpper())
            {
                this.ValidCodeImage_MouseLeftButtonUp(null, null);
                (this.DataContext as LoginViewModel).ValidCodeError();
                return;
            }

            // Clears the anonymous join string, code and names so they are not left set when the
            // account login starts.
            this.ResetAnnoymousData(viewModel);

            // Uses the same method as PasswordVerifyPage's LoginBtnClickedEvent, so the
            // password-verify page also goes through these checks.
            viewModel.reLogin();
        }

        /// <summary>
        /// With IsThirdAuth false, InitLoginPage shows the account panel again when QR mode is off.
        /// </summary>
        private void ResetThirdAuthData()
        {

            // 登录设置账户密码 清空第三方接入标记
            AccountService.GetService().IsThirdAuth = false;
        }

        /// <summary>
        /// Clears the anonymous-call flag in AppUIState, the join string and code in
        /// AccountService, and the number and name in the view model. ThirdAuthLoginCall clears the
        /// same fields except AnonymousPhoneCall.
        /// </summary>
        private void ResetAnnoymousData(LoginViewModel viewModel)
        {
            //清空匿名入会标记
            AppUIState.getIntance().AnonymousPhoneCall = false;

            //清空解析出来的匿名入会编码、显示名、用户编码
            AccountService.GetService().AnonymousFulllStr = string.Empty;
            AccountService.GetService().AnonymousCodeStr = string.Empty;
            viewModel.AnonymousNumber = string.Empty;
            viewModel.AnonymousName = string.Empty;
        }

        //匿名入会点击
        private void AnonymousLogin_MouseLeftButtonUp(object sender, EventArgs e)
        {
            // Ignored while a login is running. Otherwise it focuses the number box, sets the
            // anonymous title and shows only the anonymous panel.
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
                return;
            CallNumberTB.Focus();
            tbTitle.Text = (string)System.Windows.Application.Current.FindResource("anonymousCall");
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 登录显示等待
        /// </summary>
        public void ShowLoaing()
        {
            // The spinner is shown only when the window is loaded and visible, so a hidden login
            // window never shows it.
            if (IsLoaded && Visibility == Visibility.Visible)
            {
                uc_loading.Loading((string)System.Windows.Application.Current.FindResource("JoinMeeting"));
                uc_loading.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 登录隐藏
        /// </summary>
        public void HideLoading()
        {
            // Public so that the code that receives the join result can remove the spinner started
            // by AnonymousCall_Click.
            uc_loading.Visibility = Visibility.Collapsed;
        }

        //匿名界面点击
        private void AnonymousCall_Click(object sender, EventArgs e)
        {

            // Checks the meeting number and display name in the text boxes, then stores the mute
            // and anonymous flags in the services and starts one of three login requests. Many
            // callers pass null arguments.
            log.Info("AnonymousCall_Click begin ");
            string aCallNumber = CallNumberTB.Text;
            string aDisplayName = DisplayNameTB.Text;
            // When a field is empty, the message depends only on the number: a non-empty number
            // gives the name-missing text, and an empty number gives the number-missing text even
            // if the name is also empty. Example: number "123" with name "" gives
            // anonCallNameIsNull.
            if (aDisplayName.Length <= 0 || aCallNumber.Length <= 0)
            {
                log.Info("AnonymousCall_Click, displayname or callNumber is null ");
                (DataContext as LoginViewModel).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                
                if(aCallNumber.Length > 0)
                    (DataContext as LoginViewModel).LoginErrorText = (string)System.Windows.Application.Current.FindResource("anonCallNameIsNull");
                else
                    (DataContext as LoginViewModel).LoginErrorText = (string)System.Windows.Application.Current.FindResource("anonCallNumberIsNull");
                
                return;
            }

            // The name is rejected if it contains any of ; : , = - ( ) @ # * \ [ ] { } or a CR, LF
            // or tab. Inside a character class * is literal. Example: "Bob-1" is rejected because
            // of the hyphen.
            var isContainsSpecialCharacters = System.Text.RegularExpressions.Regex.IsMatch(aDisplayName, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+");

            // The number uses the same set without *, so "12*3" passes this check.
            isContainsSpecialCharacters |= System.Text.RegularExpressions.Regex.IsMatch(aCallNumber, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#\\\\\\r\\n\\t\\]\\[\\}\\{]+");

            if (isContainsSpecialCharacters)
            {
                log.Info("AnonymousCall_Click, displayname or callNumber is not valid ");
                (DataContext as LoginViewModel).LoginState = ELoginState.E_LOGIN_FAIL_UNKNOWN;
                (DataContext as LoginViewModel).LoginErrorText = (string)System.Windows.Application.Current.FindResource("displayIllegalCharHint");
                return;
            }


            // The checkbox states are copied before the request so the call starts with the chosen
            // camera and mic settings.
            CallService.GetService().InCallVideoMute = (bool)cbCameraControl.IsChecked;
            CallService.GetService().InCallMicMute = (bool)cbMicControl.IsChecked;
            AccountService.GetService().AnonymousLogin = true;
            CallService.GetService().AnonymousCall = true;

            // The typed number becomes the join code that StartAnonymousCall_Click and later steps
            // read.
            AccountService.GetService().AnonymousCodeStr = aCallNumber;
            // Three request paths. IsLxLogin uses loginToken and loginPath from the launch
            // parameters. A non-empty token parameter URL-decodes token and uid and calls the
            // WXwork login with number and name. With no token, restAnonymousLogin is called with
            // the name only.
            if (AccountService.GetService().IsLxLogin)
            {
                NemoServiceFactory.getNemoService()?.LXLogin(AccountService.GetService().NameValueCollection.Get("loginToken"), AccountService.GetService().NameValueCollection.Get("loginPath"));

            } else
            {
                // 匿名登录加入企业微信登录的方式
                if (!string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("token")))
                {
                    var token = AppUtils.UrlDecode2String(AccountService.GetService().NameValueCollection.Get("token"));

                    var uid = AppUtils.UrlDecode2String(AccountService.GetService().NameValueCollection.Get("uid"));

                    NemoServiceFactory.getNemoService()?.restAnonymousWXworkLogin(aCallNumber, token, uid, aDisplayName);

                }
                else
                {
                    log.Warn("AnonymousCall_Click, param-token is empty! Use restAnonymousLogin to login");
                    NemoServiceFactory.getNemoService()?.restAnonymousLogin(aDisplayName);
                }
            }
            // Shows the join spinner only if the window is loaded and visible; see ShowLoaing.
            ShowLoaing();
        }


        //显示注册界面
        public void SetRegisterStatus(bool isForgot = false)
        {
            (DataContext as LoginViewModel).IsForgotStat = isForgot;
            // Sets the login error row to height 0 while the register or forgot panel is open;
            // Step1PrevBtn_Click puts it back to 24.
            this.rowLoginErrorHintGrid.Height = new System.Windows.GridLength(0);
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridRegister.Visibility = Visibility.Visible;

            // Forgot mode shows the reset button and the new-password input and hides the
            // agreement. Register mode does the opposite and shows the register button.
            if (isForgot)
            {
                tbTitle.Text = (string)System.Windows.Application.Current.FindResource("forgotPasswdTitle");
                ServiceAgreementSP.Visibility = Visibility.Collapsed;
                ForgotPasswordVerifyBtn.Visibility = Visibility.Visible;
                ForgotPasswordInput.Visibility = Visibility.Visible;
                RegisterVerifyBtn.Visibility = Visibility.Collapsed;
            }
            else 
            {
                tbTitle.Text = (string)System.Windows.Application.Current.FindResource("registerTitle");
                ServiceAgreementSP.Visibility = Visibility.Visible;
                ForgotPasswordVerifyBtn.Visibility = Visibility.Collapsed;
                ForgotPasswordInput.Visibility = Visibility.Collapsed;
                RegisterVerifyBtn.Visibility = Visibility.Visible;
            }
        }




        //重置密码回调
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            // ResetPwdSource is 1 when the reset dialog reported ResetAction 1 (see
            // ShowResetPasswordWindow). In that case a success closes the dialog if still open and
            // logs in with the new password from AccountService. Two-step password mode keeps its
            // mode and stores the password, and other modes use AccountPasswordLogin. Failures
            // from the dialog path are not handled here.
            LoginViewModel model = DataContext as LoginViewModel;
            if (model.ResetPwdSource == 1)
            {
                if (result == RestAPIResults.RequestOK)
                {
                    if (mResetPasswordWindow != null && !mResetPasswordWindow.IsClosed)
                    {
                        mResetPasswordWindow.Close();
                    }

                    if (model.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
                    {
                        model.TwoStepVerifyPassword = AccountService.GetService().LoginPassword;
                        model.LoginByResetPwd(model.RealLoginMode, AccountService.GetService().LoginPassword);
                    }
                    else
                    {
                        model.LoginByResetPwd(LoginType.AccountPasswordLogin, AccountService.GetService().LoginPassword);
                    }

                }
            }
            else
            {
                // Any other source is the forgot-password panel: success logs in through
                // LoginByRegister and returns to the login panel. NewPasswordSameWithOld shows the
                // verification-code hint and stops, and any other error shows the reset-password
                // hint.
                if (result == RestAPIResults.RequestOK)
                {
                    model.LoginByRegister(AccountService.GetService().LoginPassword);
                    Step1PrevBtn_Click(null, null);
                }
                else
                {
                    if (result == RestAPIResults.NewPasswordSameWithOld)
                    {
                        tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                        return;
                    }
                    else
                    {
                        tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
                            tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        //忘记密码获取验证码成功后显示输入新密码
        public void ShowForgotPwdInputNewPwdView(bool enhance)
        {
            // Acts only for a ForgotPassword code request. It chooses the strong or normal
            // password hint, moves from step 1 to step 2 and starts the resend countdown. In that
            // flow onRestGetVerificationCodeResult requests the password config instead of
            // changing steps itself.
            LoginViewModel viewModel = DataContext as LoginViewModel;
            if (viewModel.RealVerifyCodeSource == VerifyCodeSource.ForgotPassword)
            {
                viewModel.RegisterPasswordHint = enhance ? Res.GetString("StrongPwdRuleHintForChangePwd") :
                    Res.GetString("inputPasswordEnhancementHint2");
                RegisterStep1.Visibility = Visibility.Collapsed;
                RegisterStep2.Visibility = Visibility.Visible;
                viewModel.StartResendTimer();
            }
        }

        //获取验证码返回
        public void onRestGetVerificationCodeResult(RestAPIResults result)
        {
            LoginViewModel viewModel = DataContext as LoginViewModel;

            if (result == RestAPIResults.RequestOK)
            {
                // While the register panel is visible, forgot mode stores ForgotPwd as the config
                // source and requests the password config for RegisterAccount. Register mode moves
                // straight to step 2 and starts the resend countdown. Outside that panel a
                // VerifyCodeLogin result is only logged.
                if (gridRegister.Visibility == Visibility.Visible)
                {
                    //忘记密码页面
                    if (viewModel.RealVerifyCodeSource == VerifyCodeSource.ForgotPassword)
                    {
                        AppUIState.getIntance().EnhancePwdConfigSource = EnhancePwdConfigSource.ForgotPwd;
                        NemoServiceFactory.getNemoService()?.restEnhancePasswordConfig(viewModel.RegisterAccount);
                    }
                    else
                    {
                        RegisterStep1.Visibility = Visibility.Collapsed;
                        RegisterStep2.Visibility = Visibility.Visible;

                        (DataContext as LoginViewModel).StartResendTimer();
                    }
                }
                else
                {
                    if (viewModel.RealVerifyCodeSource == VerifyCodeSource.VerifyCodeLogin)
                    {
                        log.Warn("onRestGetVerificationCodeResult, not handle this code!");
                    }
                }
            }
            else
            {
                // Each known failure code sets its own text; an unknown code keeps the previous
                // text, but the hint is still made visible at the end.
                if (result == RestAPIResults.NumAlreadyExists)
                    tbCellphoneInputErrorHint.Text = ((string)System.Windows.Application.Current.FindResource("TBCellphoneInputErrorHint"));
                else if (result == RestAPIResults.NumberAlreadyRegistered)
                    tbCellphoneInputErrorHint.Text = ((string)System.Windows.Application.Current.FindResource("TBVerificationCodeErrorAlreadyExistedHint"));
                else if (result == RestAPIResults.NumNotExists)
                    tbCellphoneInputErrorHint.Text = ((string)System.Windows.Application.Current.FindResource("TBVerificationCodeErrorNumberNullHint"));
                else if (result == RestAPIResults.VerifyCodeNotExist)
                {
                    tbCellphoneInputErrorHint.Text = ((string)System.Windows.Application.Current.FindResource("TBVerificationCodeErrorNotRegisteredHint"));
                }
                else if (result == RestAPIResults.VerifySendMaxTimes || result == RestAPIResults.ValidCodeCountOverLimit)
                {
                    tbCellphoneInputErrorHint.Text = ((string)System.Windows.Application.Current.FindResource("TBVerificationCodeErrorMaxTimesHint"));

                }
               else if (result == RestAPIResults.AccountLocked)
                {
                    tbCellphoneInputErrorHint.Text = Res.GetString("TBUserRegisterInLockedDays");
                }
                else
                if (result == RestAPIResults.CellPhoneRegisterErrorForTaiwan)
                {
                    tbCellphoneInputErrorHint.Text = Res.GetString("TBCellPhoneRegisterErrorForTaiwan");
                } else if (result == RestAPIResults.RegisterRestrictedAccountName)
                {
                    tbCellphoneInputErrorHint.Text = Res.GetString("registNotSupport");
                } else if (result == RestAPIResults.getVerificationCodeFations24H)
                {
                    tbCellphoneInputErrorHint.Text = Res.GetString("VerifyCodeSendMaxPer24H");
                }


                // NetError matches none of the codes above, so this separate check is the only one
                // that sets its text.
                if (result == RestAPIResults.NetError)
                {
                    tbCellphoneInputErrorHint.Text = ((string)System.Windows.Application.Current.FindResource("NetworkTestErrorDefault"));
                }

                tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
            }
        }
        //验证验证码返回
        public void onRestVerifyVerificationCodeResult(RestAPIResults result)
        {
            // Success moves from step 2 to step 3; any failure shows the code error and stays on
            // step 2.
            if (result == RestAPIResults.RequestOK)
            {
                RegisterStep2.Visibility = Visibility.Collapsed;
                RegisterStep3.Visibility = Visibility.Visible;
            }
            else
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
            }
        }

        //注册回调
        public void onRestRegisterResult(RestAPIResults result)
        {
            // Success logs in with the registered account and returns to the login panel. Any
            // failure not listed below falls back to the generic email hint.
            if (result == RestAPIResults.RequestOK)
            {
                (DataContext as LoginViewModel).LoginByRegister();
                Step1PrevBtn_Click(null, null);
            }
            else
            {
                if (result == RestAPIResults.PasswordInvalid)
                {
                    tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
                }
                else if (result == RestAPIResults.EmailNumAlreadyExists)
                {
                    tbEmailInputErrorHint.Text = (string)System.Windows.Application.Current.FindResource("TBEmailExistErrorHint");
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
                else if (result == RestAPIResults.UserRegisterInLockedDays)
                {
                    tbEmailInputErrorHint.Text = Res.GetString("TBUserRegisterInLockedDays");
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
                else if (result == RestAPIResults.RegisterRestrictedAccountName)
                {
                    tbEmailInputErrorHint.Text = Res.GetString("registNotSupport");
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
                else
                {
                    tbEmailInputErrorHint.Text = (string)System.Windows.Application.Current.FindResource("TBEmailInputErrorHint");
                    tbEmailInputErrorHint.Visibility = Visibility.Visible;
                }
                
            }
        }
        //校验注册格式返回
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            // Only a RequestOK format check goes on to RegisterAccountFuc; every failure shows the
            // generic email hint.
            if (result == RestAPIResults.RequestOK)
            {
                (DataContext as LoginViewModel).RegisterAccountFuc();
            }
            else
            {
                tbEmailInputErrorHint.Text = (string)System.Windows.Application.Current.FindResource("TBEmailInputErrorHint");
                tbEmailInputErrorHint.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region Register
        /// <summary>
        /// 注册界面 下一步能点击后的操作
        /// </summary>
        private void Step1NextBtn_Click(object sender, RoutedEventArgs e)
        {
            bool matchPhone = false;
            // The pattern needs one or more digits and nothing else. \d also accepts non-ASCII
            // Unicode digits. Example: "138a" and "" both fail, "138" passes. This handler only
            // shows or hides the hint.
            matchPhone = Regex.IsMatch(tbRegisterCellphone.Text, @"^[0-9]\d*$");
            if (!matchPhone)
            {
                tbCellphoneInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
                tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
        }
        //注册显示上个界面信息
        private void Step1PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the register or forgot panel to login. It resets to step 1, hides every
            // register hint, restores the error row to 24, and recomputes the join-meeting,
            // other-login and divider visibility from AppUIManager. It clears the register fields
            // and shows the QR or account grid according to the saved scan mode. Also called after
            // a successful register or reset.
            tbTitle.Text = string.Empty ;
            RegisterStep1.Visibility = Visibility.Visible;
            RegisterStep2.Visibility = Visibility.Collapsed;
            RegisterStep3.Visibility = Visibility.Collapsed;
            this.rowLoginErrorHintGrid.Height = new System.Windows.GridLength(24);
            gridNormalLogin.Visibility = Visibility.Visible;
            gridRegister.Visibility = Visibility.Collapsed;

            tbCellphoneInputErrorHint.Visibility = Visibility.Collapsed;
            tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
            tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
            tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
            tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
            tbEmailInputErrorHint.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
            (DataContext as LoginViewModel).OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;

            (DataContext as LoginViewModel).OtherLoginJoinMeetingDividerVisible 
                = ((DataContext as LoginViewModel).JoinMeetingVisible == Visibility.Collapsed
                || (DataContext as LoginViewModel).OtherLoginVisible == Visibility.Collapsed) ? Visibility.Collapsed : Visibility.Visible;


            (DataContext as LoginViewModel).RegisterInfoClear();
            // QRscanloginConfig is read here without a null check.
            bool visible = (DataContext as LoginViewModel).QRscanloginConfig.isScanLoginMode;
            this.grid_qrcodeLogin.Visibility = visible?Visibility.Visible:Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            this.gridAccountlogin.Visibility = visible ? Visibility.Collapsed : Visibility.Visible;
            LoginBottomFunctionGrid.Visibility = Visibility.Visible;

            // While a login is running the account grid is shown, whatever the saved scan mode.
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
            {
                grid_qrcodeLogin.Visibility = Visibility.Collapsed;
                gridAccountlogin.Visibility = Visibility.Visible;

            }
        }
        //注册步骤二点击下一步按钮
        private void Step2NextBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same digits-only rule as the phone number. Example: "0421" passes and "42a" fails.
            // Only the hint changes here.
            bool matchCode = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !matchCode)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
        }
        //注册步骤二点击上一步按钮
        private void Step2PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Goes back one register step; hints set on step 2 are not reset.
            RegisterStep1.Visibility = Visibility.Visible;
            RegisterStep2.Visibility = Visibility.Collapsed;
        }

        //注册步骤三点击完成按钮
        private void Step3CompleteBtn_Click(object sender, RoutedEventArgs e)
        {
            tbRegisterNameErrorHint.Text = tbRegisterNameErrorHint.Text.Trim();

            // Checks run in order: name (same forbidden set as the anonymous display name, and not
            // empty), then CheckPasswordRules in strong or normal mode, then a non-empty email.
            // Only the first failing check updates its hint; hints for later checks keep their
            // previous state.
            if (Regex.IsMatch(tbRegisterName.Text, "[\\;\\:\\,\\=\\-\\(\\)\\@\\#*\\\\\\r\\n\\t\\]\\[\\}\\{]+") || tbRegisterName.Text.Length <= 0)
            {
                tbRegisterNameErrorHint.Text = Application.Current.FindResource("TBRegisterNameInputErrorHint").ToString();
                tbRegisterNameErrorHint.Visibility = Visibility.Visible;
            }
            else
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
                if (!CheckPasswordRules(tbRegisterPassword.Text, AccountService.GetService().IsStrongPasswordMode))
                {
                    tbRegisterPasswordErrorHint.Visibility = Visibility.Visible;
                }
                else
                {
                    tbRegisterPasswordErrorHint.Visibility = Visibility.Collapsed;
                    if (tbRegisterEmail.Text.Length <= 0)
                    {
                        tbEmailInputErrorHint.Visibility = Visibility.Visible;
                    }
                    else
                        tbEmailInputErrorHint.Visibility = Visibility.Collapsed;
                }
            }
        }
        //注册步骤三点击上一步按钮
        private void Step3PrevBtn_Click(object sender, RoutedEventArgs e)
        {
            // Goes back from step 3 to step 2; step 3's field values are kept.
            RegisterStep2.Visibility = Visibility.Visible;
            RegisterStep3.Visibility = Visibility.Collapsed;
        }

        private void ResetPasswordBtn_Click(object sender, RoutedEventArgs e)
        {
            // Checks the code with the digits-only rule first, then the new password in
            // ForgotPwdPb against the password rules. Both hints are cleared only when both pass.
            bool matchCode = Regex.IsMatch(tbRegisterVerificationCode.Text, @"^[0-9]\d*$");
            if (tbRegisterVerificationCode.Text.Length <= 0 || !matchCode)
            {
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else if (!CheckPasswordRules(ForgotPwdPb.Password, AccountService.GetService().IsStrongPasswordMode))
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Visible;
                return;
            }
            else
            {
                tbResetPasswdInputErrorHint.Visibility = Visibility.Collapsed;
                tbVerificationCodeInputErrorHint.Visibility = Visibility.Collapsed;
            }
        }

        private void TorreraProtocol_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens ServiceProtocolUrl with the default shell handler; any exception is logged as
            // a warning and the window keeps running.
            try
            {
                System.Diagnostics.Process.Start(AppUIManager.GetManager().ServiceProtocolUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open service agreement url " + ex.Message);
            }
        }

        private void TorreraPrivacy_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            try
            {
                // Same as the agreement link but for PrivacyPolicyUrl, with the same log text.
                System.Diagnostics.Process.Start(AppUIManager.GetManager().PrivacyPolicyUrl);
            }
            catch (Exception ex)
            {
                log.Warn("fail to open service agreement url " + ex.Message);
            }
        }

        #endregion


        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws if the left button is not down, so the button state is checked
            // first.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void tbRegisterCellphone_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any text input that contains a non-digit character. Example: typing "a" is
            // blocked, "5" is let through.
            Regex re = new Regex(@"[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void comboUserHistory_OnTextChanged(object sender, TextChangedEventArgs e)
        {

            // With stored passwords on, any change to the account text clears the password box, so
            // a saved password is not sent with a different account.
            if ((DataContext as LoginViewModel).StorePassword)
            {
                passwordBox.Password = "";
            }

            // UpdateCurrentUsersInfo looks up the typed account; when it returns false,
            // IsAutoLogin is set to true.
            bool ret = (DataContext as LoginViewModel).UpdateCurrentUsersInfo(comboUserHistory.Text);
            if (!ret)
            {
                (DataContext as LoginViewModel).IsAutoLogin = true;
            }
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each change is
        /// copied into the view model by hand.
        /// </summary>
        private void passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel).Password = passwordBox.Password;
        }

        /// <summary>
        /// Same manual copy for the forgot-password box.
        /// </summary>
        private void ForgotPwdPb_PasswordChanged(object sender, RoutedEventArgs e)
        {
            (DataContext as LoginViewModel).ForgotPassword = ForgotPwdPb.Password;
        }

        private void passwordBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter moves focus to the login button, as a mouse click would, and then runs the
            // same login handler.
            if (e.Key == Key.Return)
            {
                NormalLoginBtn.Focus();
                NormalLogin_Click(sender, e);
            }
        }

        private void tbMenu_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 鼠标右键快速点击2下
            if (e.ClickCount == 2)
            {
                var dataContext = DataContext as LoginViewModel;
                if (dataContext.MenuSetServerVisible == Visibility.Visible)
                {
                    dataContext.MenuSetServerVisible = Visibility.Collapsed;
                }
                else
                {
                    dataContext.MenuSetServerVisible = Visibility.Visible;
                }
            }
        }

        public void ThirdAuthLoginCall()
        {
            // Reads the launch link from AppService and clears the anonymous join string, code,
            // number and name before passing the link to the view model's ThirdLogin.
            // AnonymousPhoneCall is not cleared here.
            string url = AppService.GetService().LinkUrl;

            log.Info("---ThirdAuthLoginCall---" + url);
            //匿名入会参数清空
            AccountService.GetService().AnonymousFulllStr = string.Empty;
            AccountService.GetService().AnonymousCodeStr = string.Empty;
            (DataContext as LoginViewModel).AnonymousNumber = string.Empty;
            (DataContext as LoginViewModel).AnonymousName = string.Empty;

            (DataContext as LoginViewModel).ThirdLogin(url);
        }

        private void ThirdLoginContinueBtn_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the selected platform is null or has no URL. Otherwise the URL
            // opens in the default handler and the spinner shows pleasewait.
            if (!string.IsNullOrEmpty((DataContext as LoginViewModel).CurrentPlatform?.url))
            {
                System.Diagnostics.Process.Start((DataContext as LoginViewModel).CurrentPlatform.url);
                uc_loading.Loading((string)System.Windows.Application.Current.FindResource("pleasewait"));
            }

        }

        /// <summary>
        /// Hides the third-party login panel and returns to mode selection. Setting step1 runs the
        /// back logic only when the current step is higher.
        /// </summary>
        private void ThirdLoginCancelBtn_Click(object sender, RoutedEventArgs e)
        {
            gridThirdLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridOtherLoginMode.Visibility = Visibility.Visible;
            stkpSelectLoginMode.Visibility = Visibility.Visible;
            CurrentSSOStep = SSOLoginStep.step1;
        }

        private void tbThirdLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens other-account mode selection and sets step1; from step0 this is a forward
            // move, so the setter only stores it.
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).RegisterAccountVisible = Visibility.Collapsed;
            gridAnonymousConference.Visibility = Visibility.Collapsed;

            gridOthoerAccount.Visibility = Visibility.Visible;
            stkpSelectLoginMode.Visibility = Visibility.Visible;
            CurrentSSOStep = SSOLoginStep.step1;
            Keyboard.ClearFocus();
        }

        private void comboPlatformName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Uses the first newly selected item. A non-ThirdPlatform item becomes null through as
            // and is still passed to UpdateCurrentPlatformInfo.
            if (e != null && e.AddedItems.Count > 0)
            {
                ThirdPlatform platform = e.AddedItems[0] as ThirdPlatform;

                (DataContext as LoginViewModel).UpdateCurrentPlatformInfo(platform);

            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Chooses the mode from which mode button is visible. With the QR button shown, it
            // switches to account login and stops the expiry timer.
            if (QRcodeModeButton.Visibility == Visibility.Visible)
            {
                ToAccountModeLogin();
                timer?.Stop();
            }
            else
            {
                // A missing timer is created and started by CheckQRcodeInfo; a stopped one is
                // restarted. The QR info is fetched again only when the last query is marked
                // unsuccessful.
                if (timer == null) {
                    CheckQRcodeInfo();
                }
                if (timer.IsEnabled == false)
                {
                    timer.Start();
                }
                ToQRModeLogin();
                LoginViewModel viemodel = (DataContext as LoginViewModel);
                if (viemodel?.LoginQRInfoQuerySuccessful == false)
                {
                    NemoServiceFactory.getNemoService()?.getLoginQRInfo();
                }
            }
            (DataContext as LoginViewModel).QRscanloginConfig.isScanLoginMode = (DataContext as LoginViewModel).isScanMode;
            // Whichever mode was chosen is saved to the QR config and the database, so the next
            // InitLoginPage opens in that mode.
            DatabaseService.GetService().UpdateQRCodeConfig((this.DataContext as LoginViewModel).QRscanloginConfig);
        }

        private void tbJoinMeeting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Switches to the anonymous join panel, hides the mode buttons, the join and
            // other-login links and their divider, shows the register link according to
            // AppUIManager, and resets error codes.
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Collapsed;
            gridNormalLogin.Visibility = Visibility.Collapsed;
            log.Info("gridAnonymousConference Visible GoToAnonymousWindow");
            this.gridAnonymousConference.Visibility = Visibility.Visible;

            AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed;

            LoginViewModel viemodel = (DataContext as LoginViewModel);
            viemodel.JoinMeetingVisible = Visibility.Collapsed;
            viemodel.OtherLoginVisible = Visibility.Collapsed;
            viemodel.OtherLoginJoinMeetingDividerVisible = Visibility.Collapsed;
            viemodel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            Keyboard.ClearFocus();

            // 匿名入会重置错误提示
            this.InitErrorCodeStatus();
        }

        private void NormalLoginregister_Click(object sender, RoutedEventArgs e)
        {
            this.RegisterAccount();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Asks the service for fresh login QR info.
            NemoServiceFactory.getNemoService()?.getLoginQRInfo();
        }
        private void CheckQRcodeInfo()
        {
            // Replaces the static timer with a new 5 s timer. Attaching Tick after Start is
            // enough, because ticks are delivered later on the dispatcher.
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(5000); //5秒执行一次
            timer.Start();
            timer.Tick += po;

        }
        #endregion

        //二维码过期检查
        private void po(object s, EventArgs arg)
        {
            // Marks the QR code stale when it is older than storeDuration minus a 5 s margin;
            // durations of 5 s or less get no margin. Example: storeDuration 60 and 56 s elapsed
            // gives 56 - 55 > 0, so LoginQRInfoQuerySuccessful becomes false. A null storedTime
            // makes the comparison false and nothing changes.
            LoginViewModel viewModel = DataContext as LoginViewModel;
            var qrInfo = viewModel?.LoginQRCodeInfo;
            if (qrInfo != null)
            {
                double? elapsedSeconds = (DateTime.Now - qrInfo?.storedTime)?.TotalSeconds;
                long? validSeconds = qrInfo.storeDuration - 5 > 0 ? qrInfo.storeDuration - 5 : qrInfo.storeDuration;
                if (elapsedSeconds - validSeconds > 0)
                {
                    viewModel.LoginQRInfoQuerySuccessful = false;
                }
            }
        }

        private void buttonCertifiBodyLogin_Click(object sender, RoutedEventArgs e)
        {
            // Shows the third-party platform panel inside the main grid, loads the platform list,
            // and hides the mode buttons and the register link.
            gridNormalLogin.Visibility = Visibility.Collapsed;
            gridOtherLoginMode.Visibility = Visibility.Collapsed;
            stkpSelectLoginMode.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Visible;
            gridRegister.Visibility = Visibility.Collapsed;
            gridThirdLogin.Visibility = Visibility.Visible;
            (DataContext as LoginViewModel).GetThirdPlatform();
            QRcodeModeButton.Visibility = Visibility.Collapsed;
            AccountModeButton.Visibility = Visibility.Collapsed;

            (DataContext as LoginViewModel).RegisterAccountVisible = Visibility.Collapsed;
        }




        private void buttonSSOLogin_Click(object sender, RoutedEventArgs e)
        {
            // Opens the domain input and sets step2; coming from step1 this is a forward move, so
            // the setter only stores it.
            stkpSelectLoginMode.Visibility = Visibility.Collapsed;
            stkpSSOLoginWidthDomain.Visibility = Visibility.Visible;
            tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SSOLoginHint");
            CurrentSSOStep = SSOLoginStep.step2;
        }

        private void tbEnterpriseDomain_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Continue is enabled only when the domain box has text; disabled, it is shown at 0.3
            // opacity.
            if (tbEnterpriseDomain.Text.Length > 0)
            {
                btnContinue.IsEnabled = true;
                btnContinue.Opacity = 1;
            }
            else
            {
                btnContinue.IsEnabled = false;
                btnContinue.Opacity = 0.3;
            }
        }

        private void borderGetBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Focus moves to the border before going back one SSO step.
            borderGetBack.Focus();
            ChangeCurrentSSOStep();
        }

        private void ChangeCurrentSSOStep()
        {
            // Goes back one SSO step from the current one. It writes the field directly, because
            // using the setter with a lower value would call this method again. step0 has nothing
            // to undo.
            switch (CurrentSSOStep)
            {
                // From mode selection back to account login, with the register, join and
                // other-login links and the divider recomputed from AppUIManager.
                case SSOLoginStep.step1:
                    gridOthoerAccount.Visibility = Visibility.Collapsed;
                    stkpSelectLoginMode.Visibility = Visibility.Collapsed;
                    gridAccountlogin.Visibility = Visibility.Visible;
                    gridNormalLogin.Visibility = Visibility.Visible;
                    LoginBottomFunctionGrid.Visibility = Visibility.Visible;

                    (DataContext as LoginViewModel).RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
                    (DataContext as LoginViewModel).JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
                    (DataContext as LoginViewModel).OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
                    (DataContext as LoginViewModel).OtherLoginJoinMeetingDividerVisible 
                        = ((DataContext as LoginViewModel).JoinMeetingVisible == Visibility.Collapsed ||
                        (DataContext as LoginViewModel).OtherLoginVisible == Visibility.Collapsed) ? Visibility.Collapsed : Visibility.Visible;

                    currentSSOStep = SSOLoginStep.step0;
                    break;
                // From domain input back to mode selection; the domain is cleared unless the user
                // chose to remember it.
                case SSOLoginStep.step2:
                    stkpSSOLoginWidthDomain.Visibility = Visibility.Collapsed;
                    stkpSelectLoginMode.Visibility = Visibility.Visible;
                    tbLoginHint.SetResourceReference(TextBlock.TextProperty, "OtherAccoutLoginHint");
                    currentSSOStep = SSOLoginStep.step1;
                    if (!(DataContext as LoginViewModel).RemeberDomain)
                    {
                        (DataContext as LoginViewModel).EnterpriseDomain = string.Empty;
                    }

                    break;
                // From search-by-email back to domain input: the manage-domain grid, hint and
                // placeholder come back and the domain and its error hint are cleared.
                case SSOLoginStep.step3:
                    gridManageEntDomain.Visibility = Visibility.Visible;
                    tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SSOLoginHint");
                    tbPlaceHolder.SetResourceReference(TextBlock.TextProperty, "EntDomainPlaceHolder");
                    (DataContext as LoginViewModel).EnterpriseDomain = string.Empty;
                    tbEntInfoInputErrorHint.SetResourceReference(TextBlock.TextProperty, "SearchEntDomainErrorHint");
                    tbEntInfoInputErrorHint.Visibility = Visibility.Collapsed;
                    currentSSOStep = SSOLoginStep.step2;
                    break;
                default:
                    break;
            }
        }

        private void btnGetBack_Click(object sender, RoutedEventArgs e)
        {
            // Same back step as the back border.
            ChangeCurrentSSOStep();
        }

        private void tbSearchMyEntDomain_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Enters step3 (search by email). It sets the field directly since this is a forward
            // move, changes the hint, placeholder and error text, and clears the domain.
            virtualBtn.Focus();
            gridManageEntDomain.Visibility = Visibility.Collapsed;
            tbLoginHint.SetResourceReference(TextBlock.TextProperty, "SearchEntDomainLoginHint");
            tbPlaceHolder.SetResourceReference(TextBlock.TextProperty, "EntEmailPlaceHolder");
            tbEntInfoInputErrorHint.SetResourceReference(TextBlock.TextProperty, "NotFoundMatchDomainErrorHint");
            tbEntInfoInputErrorHint.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).EnterpriseDomain = string.Empty;
            currentSSOStep = SSOLoginStep.step3;
        }

        public void onEnterpriseDomainResponse(String buf, RestAPIResults result)
        {
            (DataContext as LoginViewModel).onEnterpriseDomainResponse(buf, result);
        }

        private void stkpSSOLoginWidthDomain_MouseMove(object sender, MouseEventArgs e)
        {
            // Marking the move handled stops ancestor MouseMove handlers from running while the
            // pointer is over this panel.
            e.Handled = true;
        }

        private void tbgoBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Returns to account login and clears AnonymousPhoneCall.
            this.AccountloginInit(true);
        }

        private void anRegister_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.RegisterAccount();
        }
        /// <summary>
        /// 匿名入会账户登录点击完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnonymousPhoneCalll_Click(object sender, RoutedEventArgs e)
        {

            // The name is checked with CheckString. On a failed check, IsAnonymousNameChecked is
            // set false and the out text goes into AnonymousName. The method stops only when that
            // text is blank; otherwise the join continues.
            string showWarning = string.Empty;
            // 检测显示名是否合法
            if (!AppUIState.getIntance().CheckString(DisplayNameTB.Text, out showWarning))
            {
                ViewModelLocator.Instance.LoginVM.IsAnonymousNameChecked = false;
                ViewModelLocator.Instance.LoginVM.AnonymousName = showWarning;
                if (string.IsNullOrWhiteSpace(showWarning))
                {
                    return;
                }
            }
            CallService.GetService().CallSource = ParticipateMeetingEnum.LoginJoinMeeting;
            // With the bypass flag or a private-cloud build, the flag is consumed,
            // AnonymousPhoneCall is cleared and the join starts at once.
            if (JumpOverVerify || VersionUtil.IsPrivateCloudVersion())
            {
                JumpOverVerify = false;
                AppUIState.getIntance().AnonymousPhoneCall = false;
                this.AnonymousCall_Click(null, null);
            }
            else
            {
                //匿名登录需要保存“关闭摄像头”和“静音”设置
                CallService.GetService().InCallVideoMute = (bool)cbCameraControl.IsChecked;
                // Otherwise the mute settings and join code are saved, AnonymousPhoneCall is set
                // unless IsCmrNotSupportAnonymousCall, and the phone-verification panel opens.
                CallService.GetService().InCallMicMute = (bool)cbMicControl.IsChecked;
                // 进入获取验证码界面
                AppUIState.getIntance().AnonymousPhoneCall = !AccountService.GetService().IsCmrNotSupportAnonymousCall;
                AccountService.GetService().AnonymousCodeStr = CallNumberTB.Text;

                AnonymousVerifyPhoneStep();
            }
        }
        /// <summary>
        /// 国家地区下拉菜单改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboCountryCode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection leaves the view model's country code as it was.
            if (comboCountryCode.SelectedItem != null)
            {
                (DataContext as LoginViewModel).SelectCountryCode = comboCountryCode.SelectedItem as CountryCode;
            }
        }

        private void tbSendVerifyCdode_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sends a verification code to the anonymous phone with country code. An empty phone
            // shows PhoneNumberEmpty. A send already in progress, or a code already sent, is
            // ignored so no duplicate request goes out.
            LoginViewModel viewModel = DataContext as LoginViewModel;
            string phoneNumber = viewModel.AnonymousPhoneWithCountryCode;

            if (string.IsNullOrEmpty(phoneNumber))
            {
                viewModel.VerifyCodeStatus = VerifyCodeStatus.VerifyCodeError;
                viewModel.VerifyCodeErrorTip = (string)Application.Current.TryFindResource("PhoneNumberEmpty");
                return;
            }

            if (viewModel.VerifyCodeStatus == VerifyCodeStatus.StartSending ||
                viewModel.HaveSendedVerifyCode)
            {
                return;
            }

            // The source tells later callbacks whether this is an anonymous join or a normal join.
            viewModel.RealVerifyCodeSource = AppUIState.getIntance().AnonymousPhoneCall ?
                VerifyCodeSource.AnonymousJoinMeeting : VerifyCodeSource.NormalJoinMeeting;
            NemoServiceFactory.getNemoService()?.restAnonymousVerficationCode(phoneNumber);
        }

        private void VerifyCodeBtn_Click(object sender, RoutedEventArgs e)
        {
            LoginViewModel viewModel = DataContext as LoginViewModel;
            // Runs the phone-code login command with AnonymousVerifyCodeLogin as its parameter, if
            // the command allows it.
            if (viewModel.VerifyCodeLogin.CanExecute(LoginType.AnonymousVerifyCodeLogin))
            {
                viewModel.VerifyCodeLogin.Execute(LoginType.AnonymousVerifyCodeLogin);
            }
        }

        private void VerifyCodeBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A triple right-click skips verification: AnonymousPhoneCall is cleared and the join
            // starts directly.
            if (e.ClickCount == 3)
            {
                AppUIState.getIntance().AnonymousPhoneCall = false;
                AnonymousCall_Click(null, null);
            }
        }

        private void LoginanonyVerifyPhone_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Returns to account login and clears AnonymousPhoneCall.
            this.AccountloginInit(true);
        }

        private void tbgoBackVerifyPhone_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clears IsCmrNotSupportAnonymousCall and returns from phone verification to the
            // anonymous panel, resetting error codes.
            AccountService.GetService().IsCmrNotSupportAnonymousCall = false;
            gridAnonymousConference.Visibility = Visibility.Visible;
            gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;

            this.InitErrorCodeStatus();
        }

        /// <summary>
        /// 初始化错误码状态
        /// </summary>
        private void InitErrorCodeStatus()
        {
            // Error state lives in the view model; this delegates to InitCodeStatus.
            LoginViewModel viewModel = DataContext as LoginViewModel;
            viewModel.InitCodeStatus();
        }

        //获取验证码结果回调
        public void onRestGetAnonymousVerficationCodeResult(RestAPIResults result)
        {
            // On success the code is marked sent and the status set to StartSending, which
            // tbSendVerifyCdode checks to block resends. A toast is anchored to a control chosen
            // by source: PageFrame for two-step, the account-login code box for code login, and
            // VerificationcodeTB otherwise. If no control is found, no toast is shown. Failures go
            // to the view model's onLoginResult.
            LoginViewModel viewModel = DataContext as LoginViewModel;
            if (result == RestAPIResults.RequestOK)
            {
                (DataContext as LoginViewModel).HaveSendedVerifyCode = true;
                (DataContext as LoginViewModel).VerifyCodeStatus = VerifyCodeStatus.StartSending;
                string tip = (string)System.Windows.Application.Current.TryFindResource("verifycodeSendSuccessful");
                FrameworkElement toastControl = null;
                if (viewModel.RealVerifyCodeSource == VerifyCodeSource.TwoStepVerify)
                {
                    toastControl = PageFrame;
                }
                else if (viewModel.RealVerifyCodeSource == VerifyCodeSource.VerifyCodeLogin)
                {
                    toastControl = AppUtils.FindChild<TextBox>(this, "VerificationcodeTBAccountLogin")?.FirstOrDefault();
                }
                else
                {
                    toastControl = AppUtils.FindChild<TextBox>(this, "VerificationcodeTB")?.FirstOrDefault();
                }
                if (toastControl != null)
                {
                    AppUIState.getIntance().popupNotify(tip, toastControl);
                }
            }
            else
            {
                (DataContext as LoginViewModel).onLoginResult(result);
            }

        }

        private void comboCountryCodeAccountLogin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same as comboCountryCode_SelectionChanged, for the account-login country list.
            if (comboCountryCodeAccountLogin.SelectedItem != null)
            {
                (DataContext as LoginViewModel).SelectCountryCode = comboCountryCodeAccountLogin.SelectedItem as CountryCode;
            }
        }

        private void AnonymousPhoneCalll_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 鼠标右键快速点击3下
            if (e.ClickCount == 3)
            {
                JumpOverVerify = true;
                FrameworkElement toastControl = null;
                toastControl = AppUtils.FindChild<TextBox>(this, "DisplayNameTB")?.FirstOrDefault();
                if (toastControl != null)
                {
                    AppUIState.getIntance().popupNotify("点击立即加入会议", toastControl);
                }

            }
        }

        private void gridAnonymousConference_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the anonymous panel clears the bypass, so it applies only while that panel
            // stays open.
            if (!(bool)e.NewValue)
            {
                JumpOverVerify = false;
            }
        }

        private void tbgoBackPersonalInfo_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Returns from the personal-info panel to phone verification and resets error codes.
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAnonymousVerifyPhone.Visibility = Visibility.Visible;

            this.InitErrorCodeStatus();
        }

        #region "Watch step"

        private void AnonymousVerifyPhoneStep()
        {
            // Shows only the phone-verification panel, sets the register link from AppUIManager
            // and resets error codes.
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Visible;
            this.grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            this.gridAccountlogin.Visibility = Visibility.Collapsed;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed;
            this.gridAnonymousConference.Visibility = Visibility.Collapsed;

            this.gridNormalLogin.Visibility = Visibility.Collapsed;
            this.gridMain.Visibility = Visibility.Collapsed;

            LoginViewModel viemodel = (DataContext as LoginViewModel);
            viemodel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;

            InitErrorCodeStatus();
        }

        private void ToAnonymousLoginFirstStep()
        {
            // Shows only the anonymous join panel; the verify-phone panel is also hidden so the
            // join starts from its first step.
            this.grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            this.gridAccountlogin.Visibility = Visibility.Collapsed;
            this.gridNormalLogin.Visibility = Visibility.Collapsed;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed;
            this.gridMain.Visibility = Visibility.Collapsed;
            log.Info("gridAnonymousConference Visible ToAnonymousLoginFirstStep");
            this.gridAnonymousConference.Visibility = Visibility.Visible;
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
        }

        private void ScanQRCodeLoginInit()
        {
            // Shows the QR grid and hides the account, anonymous-verify, main, two-step and
            // personal-info views. gridAnonymousConference and gridNormalLogin are not changed
            // here.
            this.grid_qrcodeLogin.Visibility = Visibility.Visible;
            this.gridAccountlogin.Visibility = Visibility.Collapsed;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed; 
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            this.gridMain.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 回到账户登录界面
        /// </summary>
        private void AccountloginInit(bool needNotCall = false)
        {
            // Shows the account login panel and hides every other view, then sets the register,
            // join and other-login links from AppUIManager. The divider shows only when both the
            // join and other-login links are visible. Error codes are reset, and
            // AnonymousPhoneCall is cleared only when needNotCall is true.
            this.grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            this.gridAccountlogin.Visibility = Visibility.Visible;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed; 
            gridMain.Visibility = Visibility.Collapsed;
            this.gridOthoerAccount.Visibility = Visibility.Collapsed;
            this.gridAnonymousConference.Visibility = Visibility.Collapsed;

            this.gridNormalLogin.Visibility = Visibility.Visible;
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;

            LoginViewModel viemodel = (DataContext as LoginViewModel);
            viemodel.RegisterAccountVisible = AppUIManager.GetManager().RegisterVisible;
            viemodel.JoinMeetingVisible = AppUIManager.GetManager().LoginJoinMeetingVisible;
            viemodel.OtherLoginVisible = AppUIManager.GetManager().OtherLoginVisible;
            viemodel.OtherLoginJoinMeetingDividerVisible 
                = (viemodel.JoinMeetingVisible == Visibility.Collapsed
                || viemodel.OtherLoginVisible == Visibility.Collapsed) ? Visibility.Collapsed : Visibility.Visible;
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;

            this.InitErrorCodeStatus();

            if (needNotCall)
            {
                AppUIState.getIntance().AnonymousPhoneCall = false;
            }
        }

        private void RegisterAccount()
        {
            // Ignored while a login is running. Otherwise it opens the register panel in register
            // mode (SetRegisterStatus with isForgot false) and hides the QR, account, anonymous,
            // personal-info and two-step views.
            if ((DataContext as LoginViewModel).LoginState == ELoginState.E_LOGIN_LOGING)
                return;
            tbMenu.IsChecked = false;
            grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            gridMain.Visibility = Visibility.Visible;
            SetRegisterStatus();
            this.QRcodeModeButton.Visibility = Visibility.Collapsed;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            this.gridAnonymousConference.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
        }

        private void ToQRModeLogin()
        {
            // Shows the QR grid and sets isScanMode and RealLoginMode to QR; Button_Click then
            // saves isScanMode into the QR config.
            this.grid_qrcodeLogin.Visibility = Visibility.Visible;
            this.gridMain.Visibility = Visibility.Collapsed;
            this.gridAccountlogin.Visibility = Visibility.Collapsed;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed; 
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).isScanMode = true;
            (DataContext as LoginViewModel).RealLoginMode = LoginType.ScanQRCodeLogin;
        }

        private void ToAccountModeLogin()
        {
            // Shows the account grid, sets password login mode, clears scan mode and resets error
            // codes.
            this.grid_qrcodeLogin.Visibility = Visibility.Collapsed;
            this.gridMain.Visibility = Visibility.Collapsed;
            this.gridAccountlogin.Visibility = Visibility.Visible;
            this.AccountModeButton.Visibility = Visibility.Collapsed;
            this.QRcodeModeButton.Visibility = Visibility.Collapsed;
            (DataContext as LoginViewModel).isScanMode = false;
            (DataContext as LoginViewModel).RealLoginMode = LoginType.AccountPasswordLogin;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            this.InitErrorCodeStatus();
            PageFrame.Visibility = Visibility.Collapsed;
        }

        private void ToSetRegisterAndLoginInfo()
        {
            // Shows the panel where an account without a bound phone enters its details, hiding
            // verification, account and two-step views.
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Visible;
            this.gridAccountlogin.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Collapsed;
        }

        private void ToTwoStepPhoneCodeVerifyPage()
        {
            // A new PhoneCodeVerifyPage is created on every call, and its back and login handlers
            // are attached to that instance before PageFrame navigates to it. The menu and
            // minimize button stay hidden until the back handler restores them.
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Visible;

            PhoneCodeVerifyPage page = new PhoneCodeVerifyPage();
            MoreMenuSp.Visibility = Visibility.Collapsed;
            BtnMainMin1.Visibility = Visibility.Collapsed;
            page.BackTb.MouseLeftButtonDown += TwoStepVerifySmsCodeBackTb_MouseLeftButtonDown;
            page.LoginBtnClickedEvent += PhoneVerifyCodeLogin;
            this.PageFrame.NavigationService.Navigate(page);
        }

        private void TwoStepVerifySmsCodeBackTb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Restores the menu and minimize button and returns to the account grid;
            // ToAccountModeLogin already sets AccountPasswordLogin, and the mode is set again
            // here.
            MoreMenuSp.Visibility = Visibility.Visible;
            BtnMainMin1.Visibility = Visibility.Visible;

            //返回账号登录界面
            this.ToAccountModeLogin();
            (DataContext as LoginViewModel).RealLoginMode = LoginType.AccountPasswordLogin;
        }

        private void ToTwoStepPasswordVerifyPage()
        {
            // Same setup as the SMS-code page, with a new PasswordVerifyPage per call. Its forgot
            // link reuses forgetPassword_MouseLeftButtonUp, and its login button runs
            // NormalAccountPasswordLogin without changing RealLoginMode.
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Collapsed;
            PageFrame.Visibility = Visibility.Visible;

            MoreMenuSp.Visibility = Visibility.Collapsed;
            BtnMainMin1.Visibility = Visibility.Collapsed;

            PasswordVerifyPage page = new PasswordVerifyPage();
            page.BackTb.MouseLeftButtonDown += TwoStepVerifyPwdBackTb_MouseLeftButtonDown;
            MoreMenuSp.Visibility = Visibility.Collapsed;
            page.ForgetPasswordTb.MouseLeftButtonDown += forgetPassword_MouseLeftButtonUp;
            page.LoginBtnClickedEvent += NormalAccountPasswordLogin;
            this.PageFrame.NavigationService.Navigate(page);
        }

        private void TwoStepVerifyPwdBackTb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Returns to the account grid in phone-code mode, restores the menu and minimize
            // button, hides the two-step token error and resets error codes.
            this.gridAnonymousVerifyPhone.Visibility = Visibility.Collapsed;
            gridRegisterAndLoginInfo.Visibility = Visibility.Collapsed;
            gridAccountlogin.Visibility = Visibility.Visible;
            MoreMenuSp.Visibility = Visibility.Visible;
            BtnMainMin1.Visibility = Visibility.Visible;
            LoginViewModel viewModel = (DataContext as LoginViewModel);
            viewModel.TwoStepVerifyTokenErrorHintVisible = Visibility.Collapsed;

            this.InitErrorCodeStatus();
            viewModel.RealLoginMode = LoginType.AccountVerifyCodeLogin;

            // 返回账号登录界面(验证码登录方式)
            PageFrame.Visibility = Visibility.Collapsed;
        }
        #endregion

        public void ShowResetPasswordWindow(int resetPwdSource, bool enhacnePwd, bool isPwdExpired)
        {
            // The user name and old credential passed to the dialog depend on the login mode.
            // Password login sends UserName and Password. Phone-code login sends the phone with
            // country code and the code. Two-step password login sends the two-step phone and
            // password. Any other mode sends UserName with an empty old value.
            LoginViewModel viewModel = ViewModelLocator.Instance.LoginVM;

            string oldPwd = string.Empty;
            string userName = viewModel.UserName;
            if (viewModel.RealLoginMode == LoginType.AccountPasswordLogin)
            {
                oldPwd = viewModel.Password;
            }

            if (viewModel.RealLoginMode == LoginType.AccountVerifyCodeLogin)
            {
                oldPwd = viewModel.AnonyMousVerifyCode;
                userName = viewModel.AnonymousPhoneWithCountryCode;
            }
            if (viewModel.RealLoginMode == LoginType.TwoStepVerifyPasswordLogin)
            {
                oldPwd = viewModel.TwoStepVerifyPassword;
                userName = viewModel.TwoStepVerifyPhoneWithCountryCode;
            }

            PopupWindows.ResetPasswordMode mode = enhacnePwd ? PopupWindows.ResetPasswordMode.Strong : PopupWindows.ResetPasswordMode.Normal;
            mResetPasswordWindow = new PopupWindows.ResetPasswordWindow(mode, viewModel.RealLoginMode, userName, oldPwd, isPwdExpired)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // ResetAction 1 records resetPwdSource in the view model, where
            // onRestChangedPasswordResult reads it; ResetAction 0 clears the showing flag.
            mResetPasswordWindow.ResetAction += (actionType) =>
            {
                if (actionType == 1)
                {
                    viewModel.ResetPwdSource = resetPwdSource;
                }
                if (actionType == 0)
                {
                    mIsResetPwdWindowShow = false;
                }
            };
            // Set before ShowDialog because that call blocks until the dialog closes. The flag
            // stays true afterwards unless the dialog reported ResetAction 0.
            mIsResetPwdWindowShow = true;
            mResetPasswordWindow.ShowDialog();
        }
        public bool IsResetPwdWindowShow
        {
            // Read-only view of the reset-dialog flag; only ShowResetPasswordWindow and its
            // ResetAction handler change it.
            get { return mIsResetPwdWindowShow; }
        }
        private void ShowForgotPwdBtn_OnClick(object sender, RoutedEventArgs e)
        {
            LoginViewModel viewModel = DataContext as LoginViewModel;
            // The view model decides whether the forgot-password link is shown.
            viewModel.UpdateForgotPasswordShowStatus();
        }

        public bool DisableCameraChecked()
        {
            // Returns false when the checkbox is missing or its IsChecked is null.
            return cbCameraControl?.IsChecked ?? false;
        }

        public bool DisableMicChecked()
        {
            // Same rule for the mic checkbox.
            return cbMicControl?.IsChecked ?? false;
        }

        private void DisplayNameTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Passes the previous check result to CheckTextBoxInput and stores the new result in
            // IsAnonymousNameChecked.
            var preIsChecked = ViewModelLocator.Instance.LoginVM.IsAnonymousNameChecked;
            ViewModelLocator.Instance.LoginVM.IsAnonymousNameChecked = AppUIState.getIntance().CheckTextBoxInput(DisplayNameTB, e, preIsChecked);
        }

        private void tbRegisterName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The previous state is taken from the hint: a visible hint means the last check
            // failed. A failed check shows the hint with the emoticons-and-symbols message.
            var preIsChecked = tbRegisterNameErrorHint.Visibility != Visibility.Visible;

            var ret = AppUIState.getIntance().CheckTextBoxInput(tbRegisterName, e, preIsChecked);

            if (ret)
                tbRegisterNameErrorHint.Visibility = Visibility.Collapsed;
            else
            {
                tbRegisterNameErrorHint.Visibility = Visibility.Visible;
                tbRegisterNameErrorHint.Text = Application.Current.FindResource("NotSupportEmoticonsAndSpecialSymbols").ToString();
            }
        }

        private void AnnoDisplayNameTB_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same pattern as the register name, with the anonymous display-name hint shown only
            // when the check fails.
            var preIsChecked = tbAnnoDisplayNameErrorHint.Visibility != Visibility.Visible;

            var ret = AppUIState.getIntance().CheckTextBoxInput(AnnoDisplayNameTB, e, preIsChecked);

            tbAnnoDisplayNameErrorHint.Visibility = ret ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
