/*
 * Hosts the signed-in user's main WPF window: a page frame for conferences, contacts, shared
 * folders and settings, plus the child windows for calls, meeting management, re-login and a
 * floating QR-code window. The constructor builds a shared MainViewModel, hands it to the
 * conference and settings pages, wires a web-browser overlay over the frame, and subscribes to
 * upgrade and account-status events. Each menu click sets AppUIState's MainWindowLabel first, then
 * reset_status and SetTipBarVisible read that label to pick which tip-bar properties to copy and
 * how tall the status rows are. The QR window is owned by this window and is re-placed or hidden
 * after navigation, moves, minimise and hide. Window_Closed either shuts the application down or
 * logs out, depending on exitAppOnClosed and the kickout flag.
 */
using System;
using System.ComponentModel;
using System.Web.Script.Serialization;
using log4net;
using Newtonsoft.Json;
using FenmeVex.Controls;
using FenmeVex.Model;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Threading;
using VellaLix.Module.Log;
using UICommons.Base;
using UICommons.Chat;
using UICommons.Controls;
using WinXYSDK;
using Point = System.Windows.Point;
using Res = FenmeVex.View.Utils.Res;

namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : OWindow, IMainView
    {
        private static readonly ILog log = LogManager.GetLogger("MainWindow");
        /// <summary>
        /// Minimum gap between checks, shared by CheckMultiConfig and CheckAndUpdateTimingConfig;
        /// it is compared against differences of DateTimeUtil.CurrentTimeStamp() values.
        /// </summary>
        private const long CheckAccountStatusTimeUnit = 82800000;//23 * 60 * 60 * 1000

        private System.Windows.Forms.NotifyIcon notifyIcon;

        private DispatcherTimer timer;

        /// <summary>
        /// Reset to the current time whenever FoundNewVersionTip hides the upgrade bar, so the
        /// timer tick can measure days since then.
        /// </summary>
        private DateTime notifyTime;

        private QRTipWindow qrTipWindow;

        private ScanQrCodeWindow ScanqrcodeWindow;

        private HeaderPopupWindow headerPopupWindow;

        private EnterpriseInfo mEnterpriseInfo;

        /// <summary>
        /// Created once in the constructor; ShowToast passes every error toast through it.
        /// </summary>
        private readonly WindowToastManager mToastManager;
        private readonly ChildWindowManager mChildWindowManager;
        private ReLoginWindow mReLoginWindow;

        private MeetingManagerWindow mMeetingManagerWindow;

        private ContentOnlyWindow mContentOnlyWindow;

        private IncomingCallWindow mInComingCallWin;

        /// <summary>
        /// The four page instances live as long as the window and are reused on every navigation,
        /// so their state persists across menu switches.
        /// </summary>
        public ConferencePage conferencePage = new ConferencePage();
        private ContactsH5Page contactsH5Page = new ContactsH5Page();
        private ShareCenterPage shareCenterPage = new ShareCenterPage();
        private SettingPage settingPage = new SettingPage();

        private object pageObj = null;
        /// <summary>
        /// Read by Window_Closed: true shuts the whole application down, false takes the logout
        /// path instead; LogoutDlgYesClicked clears it before closing.
        /// </summary>
        public bool exitAppOnClosed = true;
        /// <summary>
        /// Set through SetKitoutFlag; when true, Window_Closed logs out instead of shutting down,
        /// even if exitAppOnClosed is true.
        /// </summary>
        private bool mBKickout = false;
        public bool mIsShow = false;
        /// <summary>
        /// Set in Window_Closing and Window_Closed; ShowReLoginWindow, ShowPasswordWillExpireWindow
        /// and the account-status handler check it so no dialog is opened for a window that is
        /// closing.
        /// </summary>
        public bool mIsClosed = false;

        public delegate void UpdateUpgradeTip(bool show);

        private WebBrowserOverlay mWebBrowserOverlay = null;
        /// <summary>
        /// Set by the overlay's PreviewKeyDown when the key is Back and consumed by the next
        /// Navigating event, which it cancels once.
        /// </summary>
        private bool backCalled = false;

        private CallSessionWindow mCallSessionWindow = null;


        public MainWindow()
        {
            InitializeComponent();

            MainViewModel dataModel = new MainViewModel(this);
            this.DataContext = dataModel;

            this.conferencePage.SetPageViewModel(dataModel);
            this.settingPage.SetViewModel(dataModel);

            // The conference page is shown first, before any menu button is clicked, so the frame
            // is never empty.
            this.PageFrame.NavigationService.Navigate(conferencePage);

            this.settingPage.LogoutClicked += LogoutDlgYesClicked;

            // The title is chosen from the build's customization key; keys not matched here leave
            // the title defined in XAML unchanged.
            if (!VersionUtil.CustomerizedKey.Equals("torrera"))
            {
                //update windows title bar
                if (VersionUtil.CustomerizedKey.Equals("lanvonor"))
                {
                    this.Title = FenmeVex.View.Utils.Res.GetString("CUSTOM_YSX_TITLE");
                }
                else if (VersionUtil.CustomerizedKey.Equals("lorlelia"))
                {
                    this.Title = FenmeVex.View.Utils.Res.GetString("CUSTOM_LORLELIA_TITLE");
                }
                else if (VersionUtil.CustomerizedKey.Equals("valsaza"))
                {
                    this.Title = FenmeVex.View.Utils.Res.GetString("CUSTOM_VALSAZA_TITLE");
                }
                else if (VersionUtil.CustomerizedKey.Equals("mitaro"))
                {
                    this.Title = FenmeVex.View.Utils.Res.GetString("CUSTOM_MITARO_TITLE");
                }
            }

            // Static event: the installer path it reports is stored in UpgradeService by
            // NotifyInstall.
            UpgradeViewModel.InstallApp += new UpgradeViewModel.EventWithStringPar(NotifyInstall);

            mWebBrowserOverlay = new WebBrowserOverlay(this.PageFrame, this, "MainPagWebBrowser");

            // Together with the PreviewKeyDown handler below, this blocks one navigation right
            // after a Back key press, so pressing that key inside the embedded page does not
            // navigate the page away.
            mWebBrowserOverlay.DelegateNavigating += delegate (NavigatingCancelEventArgs e)
            {
                if (backCalled)
                {
                    e.Cancel = true;
                    backCalled = false;
                }
            };
            // Any other key clears the flag again, so only a navigation that directly follows Back
            // is cancelled.
            mWebBrowserOverlay.PreviewKeyDown += delegate (object sender, KeyEventArgs e)
            {
                backCalled = e.Key == Key.Back;
            };
            mWebBrowserOverlay.DelegateWbLoadCompleted += delegate (NavigationEventArgs e)
                {
                    SetTipBarVisible();
                };
            mWebBrowserOverlay.Name = "MainBrowserOverlay";
            // Failed loads paint the menus with the plain background; successful loads re-run
            // SetTipBarVisible.
            mWebBrowserOverlay.WebPageLoadResult += WebPageLoadResult;

            conferencePage.Init(this);

            conferencePage.updateTip += new UpdateUpgradeTip(UpgradeNotify);
            settingPage.updateTip += new UpdateUpgradeTip(UpgradeNotify);
            // AccountStatusChangedEvent is the reply path for the multi-config request started by
            // CheckMultiConfig.
            MainViewModel.GetInstance().AccountStatusChangedEvent += MainWindow_AccountStatusChangedEvent;

            // Both managers take this window as owner; they are readonly and so exist for the
            // window's whole life.
            mToastManager = new WindowToastManager(this, 16);
            mChildWindowManager = new ChildWindowManager(this);
        }

        /// <summary>
        /// Clears IsMainWindowCheck, which CheckMultiConfig set before sending its request; a null
        /// status does nothing else, retryLogin opens re-login, otherwise error code 201 opens the
        /// password-expiry prompt.
        /// </summary>
        private void MainWindow_AccountStatusChangedEvent(AccountStatus status)
        {
            //remove checking
            MainViewModel.GetInstance().IsMainWindowCheck = false;

            // Any other error code with retryLogin false produces no window.
            if (status != null)
            {
                if (status.retryLogin)
                {
                    if (!this.mIsClosed)
                    {
                        ShowReLoginWindow();
                    }
                }
                else
                {
                    //pwdWillExpire
                    if (status.errorCode == 201)
                    {
                        if (!this.mIsClosed) ShowPasswordWillExpireWindow();
                    }
                }
            }
        }

        /// <summary>
        /// The overlay and QR window are separate native windows, so they must be told when the
        /// main window's visibility changes.
        /// </summary>
        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            mWebBrowserOverlay.VisibleChanged();
            ScanqrcodeWindow?.VisibleChanged();
        }

        /// <summary>
        /// Brings the QR window in line with the main window; nothing happens if it was never
        /// created, and the show argument is not read.
        /// </summary>
        public void ShowQRcodewhenReload(bool show = false)
        {
            if (ScanqrcodeWindow != null)
            {
                // The QR window is hidden when the main window is hidden, minimised, or the
                // address info is not in the default partition.
                if (!IsVisible || WindowState == WindowState.Minimized
                    || !DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                {
                    ScanqrcodeWindow.Hide();
                }
                else
                {
                    // Otherwise a loaded QR window is hidden, and one that is not loaded is
                    // recreated through ShowQRcodeWindow.
                    if (ScanqrcodeWindow.IsLoaded)
                    {
                        ScanqrcodeWindow.Hide();
                    }
                    else
                    {
                        ShowQRcodeWindow();
                    }
                }
            }
        }

        /// <summary>
        /// The conference page repositions its own floating content when the window moves.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            this.conferencePage.OnLocationChanged();
        }

        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            this.settingPage.onRestCheckRegisterFormatResult(result);
        }

        public void onRestBindEmailResult(RestAPIResults result)
        {
            this.settingPage.onRestBindEmailResult(result);
        }

        public void onRestUploadProfilePictureResult(RestAPIResults result, string headerURL)
        {
            log.Info(string.Format("onRestUploadProfilePictureResult:{0}", result));
        }

        public void onAccessServerValidateMailSuccessed()
        {
            this.settingPage.onAccessServerValidateMailSuccessed();
        }

        public void ReleaseLocalCamera()
        {
            this.settingPage.ReleaseLocalCamera();
        }

        public void CleanFolersWeb()
        {
            shareCenterPage.CleanWebCache();
        }

        /// <summary>
        /// Runs once the window is loaded: replays a pending scheme-call URL, opens the first-use
        /// guide if needed, creates the QR window, then starts the two periodic config checks.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is cleared before replaying, so the retry happens at most once per flag
            // set; otherwise the URL is replayed only when it caused an automatic login.
            if (AccountService.GetService().IsCmrNotSupportAnonymousCall)
            {
                AccountService.GetService().IsCmrNotSupportAnonymousCall = false;

                //again to make schemecall
                AppUIState.getIntance().SchemeCall(FenmeVex.ViewModel.Data.CallService.GetService().SchemeCallURLStr, AppUtils.s_IsPub, false);
            }
            else
            {
                if (AccountService.GetService().IsSchemeCallAutoLogin)
                {
                    AppUIState.getIntance().SchemeCall(FenmeVex.ViewModel.Data.CallService.GetService().SchemeCallURLStr, AppUtils.s_IsPub, false);
                }
            }

            if (AppUIManager.IsShowFirstUseGuide())
            {
                AppUIState.getIntance().OpenFirstExperienceGuideWindow();
            }

            // The QR window is created here rather than in the constructor because it is placed
            // using the screen position of ImageBtn, which needs a laid-out window.
            this.ShowQRcodeWindow();

            // A visible mask means a dialog is shading the window; the label is then forced back
            // to the conference page.
            if (Maskeffect.Visibility == Visibility.Visible)
                AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ConferencesPage;

            CheckMultiConfig();
            CheckAndUpdateTimingConfig();
        }

        /// <summary>
        /// Replaces any existing QR window with a new one anchored at ImageBtn's top-left screen
        /// point and owned by this window.
        /// </summary>
        public void ShowQRcodeWindow()
        {
            Point relativePoint = this.ImageBtn.PointToScreen(new Point(0, 0));
            ScanqrcodeWindow?.Close();
            ScanqrcodeWindow = new ScanQrCodeWindow(relativePoint);
            ScanqrcodeWindow.Topmost = true;
            ScanqrcodeWindow.Owner = this;
            // Removing before adding keeps exactly one LocationChanged subscription no matter how
            // many times the QR window is recreated.
            this.LocationChanged -= ScanqrcodeWindow_OwnerLocationChanged;
            this.LocationChanged += ScanqrcodeWindow_OwnerLocationChanged;
            // When the address info is in the default partition, the new window is hidden right
            // away.
            if (DatabaseService.GetService().AddressInfo.isInDefaultPartition) ScanqrcodeWindow.Hide();
        }

        /// <summary>
        /// Re-anchors the QR window to ImageBtn each time the main window moves.
        /// </summary>
        private void ScanqrcodeWindow_OwnerLocationChanged(object sender, EventArgs e)
        {
            Point relativePoint1 = this.ImageBtn.PointToScreen(new Point(0, 0));
            ScanqrcodeWindow?.SetWindowLocation(relativePoint1);
        }

        /// <summary>
        /// Hides Window.Show with new, so only calls made through a MainWindow reference reach it;
        /// toggling Topmost on and back off pushes the window to the front without leaving it
        /// always on top.
        /// </summary>
        public new void Show()
        {
            mIsShow = true;

            Topmost = true;//force to move to top.
            this.Focus();

            base.Show();

            Topmost = false;
        }

        /// <summary>
        /// Also hides every owned window before hiding itself; exceptions are logged and swallowed,
        /// so a failed hide leaves the window as it was.
        /// </summary>
        public new void Hide()
        {
            try
            {
                // Opacity and IsEnabled are reset inside the loop, so they are touched only when
                // at least one owned window exists.
                foreach (Window win in this.OwnedWindows)
                {
                    win?.Hide();
                    this.Opacity = 1;
                    this.IsEnabled = true;
                }
                base.Hide();
            }
            catch (Exception ex)
            {
                log.Error("ex: ", ex);
            }
        }

        /// <summary>
        /// The hook needs the native handle, which exists once SourceInitialized fires.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr viewhandle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            System.Windows.Interop.HwndSource.FromHwnd(viewhandle).AddHook(new System.Windows.Interop.HwndSourceHook(WindowProc));
        }
        /// <summary>
        /// Forwards messages with id 0x24 to WmGetMinMaxInfo; handled is never set, so WPF still
        /// processes every message.
        /// </summary>
        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
        {
            switch (msg)
            {
                case 0x24:
                    WmGetMinMaxInfo(hwnd, lParam);
                    break;
            }

            // Returning zero with handled left false lets the default window procedure's result
            // stand.
            return (IntPtr)0;
        }
#region drag
        void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {

        }
        /// <summary>
        /// Dragging anywhere on the title bar with the left button held moves the window.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
#endregion

        /// <summary>
        /// The close button only hides the window; the application keeps running.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.HideWindow();
        }

        /// <summary>
        /// Records the hidden state in AppService, removes the taskbar entry and hides the QR
        /// window with it.
        /// </summary>
        public void HideWindow()
        {
            AppService.GetService().ClientWindowStatus = ClientWindowState.MainwindowHide;

            ShowInTaskbar = false;
            this.Visibility = Visibility.Hidden;
            this.ScanqrcodeWindow?.HideWindow();
        }

        /// <summary>
        /// The QR window is topmost and separate, so it is hidden explicitly when the main window
        /// is minimised.
        /// </summary>
        private void BtnMainMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            ScanqrcodeWindow?.HideWindow();
        }

        /// <summary>
        /// Swaps the image inside a button's control template; it does nothing when the template
        /// has no element of that name, and the cast throws if the resource is not a BitmapImage.
        /// </summary>
        private void changeButtonImageSource(Button button, String imageName, String sourceName)
        {
            Image image = button.Template.FindName(imageName, button) as Image;
            if (image != null)
            {
                image.Source = (BitmapImage)System.Windows.Application.Current.FindResource(sourceName);
            }
        }
        public void InitNativeConfPage()
        {
            this.conferencePage.InitNativeConfPage();
        }

        private void Conference_Click(object sender, RoutedEventArgs e)
        {
            this.Switch2ConferencePage();
        }

        /// <summary>
        /// The overlay is hidden because the conference page is native rather than a web page; Init
        /// runs after navigation on each switch.
        /// </summary>
        public void Switch2ConferencePage(bool switch2LaunchConference = false)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ConferencesPage;
            this.reset_status();
            mWebBrowserOverlay?.Hide();
            this.Conference.Visibility = Visibility.Hidden;
            this.ConferenceOn.Visibility = Visibility.Visible;

            this.pageObj = this.conferencePage;
            this.PageFrame.NavigationService.Navigate(this.conferencePage);
            conferencePage.Init();

            // When asked to launch a conference while a meeting already has a session window, that
            // window is activated instead of starting a new conference.
            if (switch2LaunchConference)
            {
                if (FenmeVex.ViewModel.Data.CallService.GetService().IsMeeting && AppUIState.getIntance().CallSessionWindow != null)
                {
                    AppUIState.getIntance().CallSessionWindow.Activate();
                }
                else
                {
                    conferencePage.LaunchConference(switch2LaunchConference);
                }
            }
            // After each menu switch the QR window is re-checked, because its visibility rules
            // depend on the page just selected.
            ScanCodeWindowPos();
        }

        public ContactsH5Page ContactsH5Page
        {
            get
            {
                return this.contactsH5Page;
            }
        }
        /// <summary>
        /// Opens the contacts web content in the shared overlay before navigating, and clears the
        /// create-business notification flag.
        /// </summary>
        public void GotoContactPage()
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ContactsPage;
            this.reset_status();

            this.Contact.Visibility = Visibility.Hidden;
            this.ContactOn.Visibility = Visibility.Visible;
            this.pageObj = contactsH5Page;
            contactsH5Page.OpenContactsH5WebBrowser(mWebBrowserOverlay);
            this.PageFrame.NavigationService.Navigate(contactsH5Page);
            MainViewModel.GetInstance().NotifyCreateBusiness = false;
            ScanCodeWindowPos();
        }

        private void Contact_Click(object sender, RoutedEventArgs e)
        {
            GotoContactPage();
        }

        /// <summary>
        /// Same menu pattern for shared folders; it also requests folder info, whose reply reaches
        /// onRestVodFolderInfoResult.
        /// </summary>
        private void ShareCenter_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.FoldersPage;
            this.reset_status();

            this.ShareCenter.Visibility = Visibility.Hidden;
            this.ShareCenterOn.Visibility = Visibility.Visible;
            this.pageObj = shareCenterPage;
            shareCenterPage.OpenShareCenterWebBrowser(mWebBrowserOverlay);
            this.PageFrame.NavigationService.Navigate(shareCenterPage);
            NemoServiceFactory.getNemoService()?.restGetVodFolderInfo();
            ScanCodeWindowPos();
        }

        /// <summary>
        /// SetPageLabel is updated for every route except GotoSetGereralPage, so the settings page
        /// keeps whatever sub-page was set last in that case.
        /// </summary>
        public void SwitchToSettingPage(SetPageRoute route)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.SettingsPage;
            this.reset_status();
            mWebBrowserOverlay?.Hide();

            this.Setting.Visibility = Visibility.Hidden;
            this.SettingOn.Visibility = Visibility.Visible;
            this.pageObj = this.settingPage;
            this.PageFrame.NavigationService.Navigate(this.settingPage);
            if (route != SetPageRoute.GotoSetGereralPage) AppUIState.getIntance().SetPageLabel = route;
            settingPage.Init();
            ScanCodeWindowPos();
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            this.SwitchToSettingPage(SetPageRoute.SetGereralPage);
        }
        /// <summary>
        /// Resets all four menu buttons to their unselected images; each caller then shows the
        /// selected image for its own page.
        /// </summary>
        private void reset_status()
        {
            this.Conference.Visibility = Visibility.Visible;
            this.ConferenceOn.Visibility = Visibility.Hidden;

            this.Contact.Visibility = Visibility.Visible;
            this.ContactOn.Visibility = Visibility.Hidden;

            this.ShareCenter.Visibility = Visibility.Visible;
            this.ShareCenterOn.Visibility = Visibility.Hidden;

            this.Setting.Visibility = Visibility.Visible;
            this.SettingOn.Visibility = Visibility.Hidden;

            // Clears ScheduledData on every menu switch and refreshes the QR window and tip bars.
            ShowQRcodewhenReload();
            MainViewModel.GetInstance().ScheduledData = null;
            SetTipBarVisible();
        }

        /// <summary>
        /// Copies the global network and upgrade tip visibilities into the pair of properties used
        /// by the current page level, then resizes the status rows.
        /// </summary>
        private void SetTipBarVisible()
        {
            // Default menu brushes are restored first, undoing any load-failure colours set by
            // WebPageLoadResult.
            RecoveryPartTipBar();
            switch (AppUIState.getIntance().MainWindowLabel)
            {
                case MainWindowRoute.ConferencesPage:
                case MainWindowRoute.SettingsPage:
                    // Conference and settings pages use the secondary-page properties; when the
                    // network tip is visible, the upgrade property is left unchanged, so the
                    // network tip takes precedence.
                    MainViewModel.GetInstance().SecondaryPageNetserverStatus =
                        MainViewModel.GetInstance().ShowNetserverconnectedTip;
                    if (MainViewModel.GetInstance().ShowNetserverconnectedTip == Visibility.Visible)
                        break;
                    MainViewModel.GetInstance().SecondaryPageShowUpgradeTip =
                        MainViewModel.GetInstance().ShowUpgradeTip;
                    break;
                case MainWindowRoute.ContactsPage:
                case MainWindowRoute.FoldersPage:
                    // Contacts and folders use the first-level properties, and a user outside an
                    // enterprise gets the plain background on these pages.
                    SetColorWithoutEnterprise();
                    MainViewModel.GetInstance().FirstLevelPageNetserverStatus =
                        MainViewModel.GetInstance().ShowNetserverconnectedTip;
                    if (MainViewModel.GetInstance().ShowNetserverconnectedTip == Visibility.Visible)
                        break;
                    MainViewModel.GetInstance().FirstLevelPageShowUpgradeTip =
                        MainViewModel.GetInstance().ShowUpgradeTip;
                    break;
            }
            // Runs for every label, including ones that match no case.
            SetStatusBarHeight();
        }

        public void OpenConferenceJoinWebBrowser()
        {
            this.conferencePage.OpenConferenceJoinWebBrowser();
        }

        public void refreshConferenceJoinMeeting()
        {
            this.conferencePage.refreshConferenceJoinWebBrowser();
        }

        public void onEnterContactsEvent(EntContResponse enterpriseContacts, RestAPIResults err)
        {
        }

        /// <summary>
        /// Updates the view model's connection flag, when the data context is a MainViewModel, and
        /// on connect requests the user's share code.
        /// </summary>
        public void setServerConnected(bool bConnected)
        {
            MainViewModel dataModel = this.DataContext as MainViewModel;
            if (dataModel != null)
            {
                dataModel.ServerConnected = bConnected;
            }

            if (bConnected)
            {
                NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(MainViewModel.GetInstance().UserNumber);
            }
            SetStatusBarHeight();
        }

        /// <summary>
        /// Stores the upgrade-tip state and resizes the status rows; it returns early when no
        /// MainViewModel instance exists.
        /// </summary>
        public void FoundNewVersionTip(bool showNewVersionTipBar)
        {
            if (MainViewModel.GetInstance() == null)
            {
                log.Info("--FoundNewVersionTip-- mainwindow not exist");
                return;
            }
            MainViewModel.GetInstance().NeedShowUpgradeTip = showNewVersionTipBar;
            MainViewModel.GetInstance().ShowUpgradeTip = showNewVersionTipBar ? Visibility.Visible : Visibility.Collapsed;
            SetStatusBarHeight();

            //start timer
            if (showNewVersionTipBar == false)
            {
                // The timer is created once and reused with a five-minute interval.
                notifyTime = DateTime.Now;
                if (this.timer == null)
                {
                    this.timer = new DispatcherTimer();
                    timer.Interval = TimeSpan.FromMinutes(5);
                }
                timer.Start();
                timer.Tick += new EventHandler((s, arg) =>
                {
                    var value = (DateTime.Now - this.notifyTime).TotalDays;
                    if (value >= 7)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// First-level row: 30 when a first-level tip is visible and the user is in an enterprise,
        /// 0 when no tip is visible; a visible tip for a user outside an enterprise only logs and
        /// leaves the height as it was.
        /// </summary>
        private void SetStatusBarHeight()
        {
            if (MainViewModel.GetInstance().FirstLevelPageShowUpgradeTip == Visibility.Visible ||
                MainViewModel.GetInstance().FirstLevelPageNetserverStatus == Visibility.Visible)
            {
                if (AccountService.GetService().UserInEnterprise)
                {
                    this.WebSocketStatusHeight.Height = new GridLength(30);
                }
                else
                {
                    log.Info(string.Format("UserInEnterprise?,{0}", AccountService.GetService().UserInEnterprise));
                }
            }
            else
            {
                this.WebSocketStatusHeight.Height = new GridLength(0);
            }

            // Secondary tips use 30 on the settings page and 50 on the conference page, and both
            // drop to 0 when no secondary tip is visible.
            if (MainViewModel.GetInstance().SecondaryPageShowUpgradeTip == Visibility.Visible ||
                MainViewModel.GetInstance().SecondaryPageNetserverStatus == Visibility.Visible
                )
            {
                settingPage.SetGridHeight(30);
                this.conferencePage.SetGridHeight(50);
            }
            else
            {
                settingPage.SetGridHeight(0);
                this.conferencePage.SetGridHeight(0);
            }
        }

        /// <summary>
        /// Shows the upgrade dialog modally; its updateTip callback is FoundNewVersionTip, so
        /// closing the dialog can hide the bar and restart the timer.
        /// </summary>
        private void UpgradeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is also opened by UpgradeNotify, which the conference and settings
                // pages raise; exceptions are logged.
                var updateTip = new UpgradeTip(false) { Owner = this, updateTip = FoundNewVersionTip };
                updateTip.ShowDialog();
            }
            catch (Exception err)
            {
                log.Error(string.Format("UpgradeMouseLeftButtonUp error:{0}", err));
            }
        }

        public void NotifyInstall(string par)
        {
            UpgradeService.GetService().InstallAPPPath = par;
        }

        public void onUserProfileChanged(UserProfile userProfile)
        {
            MainViewModel.GetInstance().onUserProfileChanged(userProfile);
            settingPage.onUserProfileChanged(userProfile);
        }

        public void onMediaDeviceChanged(MediaDevTypeManaged type, MediaDevEventManaged evt)
        {
            settingPage.onMediaDeviceChanged(type, evt);
        }

        /// <summary>
        /// Read only by Window_Closed to choose logout over shutdown.
        /// </summary>
        public void SetKitoutFlag(bool isKickout)
        {
            this.mBKickout = isKickout;
        }

        /// <summary>
        /// Also called directly by LogoutDlgYesClicked with null arguments, so every step here must
        /// work outside a real Closed event.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.conferencePage.ClosePage();
            // App settings are saved and the upgrade and re-login windows closed before the
            // shutdown-or-logout decision.
            if (timer != null)
            {
                timer.Stop();
            }
            this.mIsShow = false;
            this.mIsClosed = true;

            NemoServiceFactory.getNemoService()?.dbUpdateAppSettings(
                DatabaseService.GetService().AppSettingsInfo);

            AppUIState.getIntance().CloseUpgradeWindow();

            if (mReLoginWindow != null && mReLoginWindow.IsShowing)
                mReLoginWindow.Close();

            // With exitAppOnClosed true and no kickout the whole application exits; otherwise the
            // window closes, non-anonymous users are logged out in the view model, and AppUIState
            // logs out.
            if (exitAppOnClosed && !this.mBKickout)
            {
                System.Windows.Application.Current.Shutdown();
            }
            else
            {
                Close();
                if (AccountService.GetService().AnonymousLogin == false)
                {
                    MainViewModel mainVM = (MainViewModel)this.DataContext;
                    mainVM?.logout();
                }

                AppUIState.getIntance().Logout();
            }
            // Owned windows and the meeting manager window are closed on both paths.
            CloseAllChildWin();
        }

        /// <summary>
        /// The meeting manager window is closed separately because it is not made an owned window
        /// here.
        /// </summary>
        private void CloseAllChildWin()
        {
            foreach (Window win in this.OwnedWindows)
            {
                win?.Close();
            }

            CloseMeetingMgrWindow();
        }

        /// <summary>
        /// Shared by the settings page and the re-login window's right-button event: clearing
        /// exitAppOnClosed makes Window_Closed take the logout path, then the login window is
        /// opened.
        /// </summary>
        private void LogoutDlgYesClicked()
        {
            this.exitAppOnClosed = false;
            this.Window_Closed(null, null);
            AppUIState.getIntance().OpenLoginWindow();
        }

        /// <summary>
        /// Double right-click on the title bar opens the statistics window.
        /// </summary>
        private void TitleBar_MouseRightBtnDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                AppUIState.getIntance().ShowStatisticsWindow();
            }
        }

        /// <summary>
        /// Logs the result and posts a popup to the UI thread, since the callback may arrive on
        /// another thread; _NO_ERROR shows the first message and any other result the second, each
        /// for 3000 ms.
        /// </summary>
        public void onRestChangedPasswordResult(RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result.ToString());

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                PopupNotify popup = new PopupNotify();
                if (result == RestAPIResults._NO_ERROR)
                {
                    popup.SetParameter("修改密码成功!", this, 120, 3000, null);
                }
                else popup.SetParameter("修改密码失败!", this, 120, 3000, null);
            }));
        }


        /// <summary>
        /// Triple left-click on the title bar opens the echo-cancellation debug window.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 3)
            {
                AppUIState.getIntance().OpenAecDebugWindow();
            }
        }

        /// <summary>
        /// Runs before Window_Closed: setting mIsClosed here stops late account events from opening
        /// dialogs during shutdown.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            this.mIsClosed = true;
            // The overlay's browser is disposed before the overlay window is closed.
            this.mWebBrowserOverlay._wb.Dispose();
            this.mWebBrowserOverlay.Close();
        }

        public void UpdateServerRouteSelected()
        {
            settingPage.UpdateServerRouteSelected();
        }

        /// <summary>
        /// Same as GotoContactPage, except that it neither clears NotifyCreateBusiness nor
        /// re-checks the QR window.
        /// </summary>
        private void ContactOn_Click(object sender, RoutedEventArgs e)
        {
            AppUIState.getIntance().MainWindowLabel = MainWindowRoute.ContactsPage;
            this.reset_status();

            this.Contact.Visibility = Visibility.Hidden;
            this.ContactOn.Visibility = Visibility.Visible;
            this.pageObj = contactsH5Page;
            contactsH5Page.OpenContactsH5WebBrowser(mWebBrowserOverlay);
            this.PageFrame.NavigationService.Navigate(contactsH5Page);

        }

        public void callHistoryUpdate(object resp)
        {
            this.conferencePage.mlauchShareScreen.onUpdateCallhistory(resp);
        }

        public void ReloadDisplayname(string name)
        {
            settingPage?.reloadDisplayname(name);
        }

        /// <summary>
        /// On hover, refreshes the share code when its stored age has passed its lifetime less a
        /// 60-second margin, and closes an open QR tip window.
        /// </summary>
        private void ImageQR_MouseEnter(object sender, MouseEventArgs e)
        {
            // Age in seconds since the share code was stored; null when there is no share code.
            double? refreshCDMS = (DateTime.Now - MainViewModel.GetInstance().ShareCode?.storedTime)?.TotalSeconds;
            // Durations above 60 lose 60 seconds, smaller ones are used as they are: a duration of
            // 300 gives 240, a duration of 40 gives 40.
            long? storeTimeOut = MainViewModel.GetInstance()?.ShareCode?.storeDuration > 60 ?
                                 MainViewModel.GetInstance()?.ShareCode?.storeDuration - 60
                                 : MainViewModel.GetInstance()?.ShareCode?.storeDuration;

            // Example: stored 250 s ago with duration 300 gives 250 - 240 = 10 > 0, so a refresh
            // is requested; with no share code both sides are 0 and nothing is requested.
            if ((refreshCDMS ?? 0) - (storeTimeOut ?? 0) > 0)
            {
                NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(MainViewModel.GetInstance().UserNumber);
            }

            // Calling the tip window's button handler with null arguments reuses its close
            // behaviour.
            if (this.qrTipWindow != null && this.qrTipWindow.IsVisible)
            {
                this.qrTipWindow.Button_Click(null, null);
            }
        }

        /// <summary>
        /// Handles the folder-info reply requested by ShareCenter_Click; only a successful,
        /// non-null, parseable response with data can hide the QR window.
        /// </summary>
        public void onRestVodFolderInfoResult(Object response, RestAPIResults result)
        {
            log.Info("onRestVodFolderInfoResult:Data:" + VellaLix.Utils.LogUtil.Base64Log((string)response) +
                ",result" + result.ToString());
            if (result == RestAPIResults._NO_ERROR)
            {
                if (response != null)
                {
                    // The response string is parsed as JSON into VodFolderData; a null result
                    // skips the rest.
                    VodFolderData resultData = (VodFolderData)JsonUtil.toObject((String)response,
                                                                                typeof(VodFolderData));
                    if (resultData != null)
                    {
                        VodFolderinfo infoData = resultData?.data;
                        if (infoData != null)
                        {
                            // A missing nemos list counts as 0; six or more entries hide the QR
                            // window, five or fewer leave it as it is.
                            int localCount = (int)(infoData.nemos?.Count ?? 0);
                            if (localCount >= 6)
                            {
                                // Hiding is posted to the UI dispatcher because this reply may
                                // arrive on another thread.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                  {
                                      ScanqrcodeWindow.Hide();
                                  }
                                ));
                            }
                        }
                    }
                }
            }
        }

        public void HideQRcodeWindow()
        {
            ScanqrcodeWindow?.HideWindow();
        }

        /// <summary>
        /// Any value from the pages opens the upgrade dialog; the argument is ignored.
        /// </summary>
        private void UpgradeNotify(bool v)
        {
            this.UpgradeMouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// A value of exactly 1 hides the mask; any other value shows it at that opacity, so the
        /// window appears dimmed behind a dialog.
        /// </summary>
        public void SetOpacity(double value)
        {
            if (value != 1)
            {
                this.Maskeffect.Visibility = Visibility.Visible;
                this.Maskeffect.Opacity = value;
            }
            else
            {
                this.Maskeffect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// For users outside an enterprise, the secondary menu and its border get the plain window
        /// background.
        /// </summary>
        internal void SetColorWithoutEnterprise()
        {
            if (!AccountService.GetService().UserInEnterprise)
            {
                SecondaryMenu.Background = (Brush)Application.Current.TryFindResource("mainWindowBG");
                BorderInSecondaryThirdMenu.Background = (Brush)Application.Current.TryFindResource("mainWindowBG");
            }
        }

        /// <summary>
        /// Runs only when the QR window exists and is visible; it caches the native handles of the
        /// overlay and the QR window before applying the visibility rules.
        /// </summary>
        public void ScanCodeWindowPos()
        {
            var scanCodeWindow = ScanqrcodeWindow;
            if (scanCodeWindow != null && ScanqrcodeWindow.IsVisible == true)
            {
                // A handle of zero means none was cached yet; it is read from the visual's
                // HwndSource, and the method stops with a log entry if no source exists yet.
                if (this.mWebBrowserOverlay?.Handle == IntPtr.Zero)
                {
                    var hwndSource = PresentationSource.FromVisual(this.mWebBrowserOverlay) as System.Windows.Interop.HwndSource;
                    if (hwndSource == null)
                    {
                        log.Error("Find mWebBrowserOverlay hwndSource error:hwndSource==null");
                        return;
                    }
                    this.mWebBrowserOverlay.Handle = hwndSource.Handle;
                }
                // The same lazy handle lookup for the QR window; both handles must be known before
                // SetCodeWindowTop runs.
                if (ScanqrcodeWindow?.Handle == IntPtr.Zero)
                {
                    var hwndSource = PresentationSource.FromVisual(ScanqrcodeWindow) as System.Windows.Interop.HwndSource;
                    if (hwndSource == null)
                    {
                        log.Error("Find ScanCodeWindow hwndSource error:hwndSource==null");
                        return;
                    }
                    ScanqrcodeWindow.Handle = hwndSource.Handle;
                }
                // Only reached when both handles are set.
                SetCodeWindowTop();
            }
        }

        /// <summary>
        /// Hides the QR window outside the default partition, and also on the contacts and folders
        /// pages for users outside an enterprise.
        /// </summary>
        private void SetCodeWindowTop()
        {
            if (!DatabaseService.GetService().AddressInfo.isInDefaultPartition)
            {
                ScanqrcodeWindow.HideWindow();
            }

            // Conference and settings pages return without further change.
            switch (AppUIState.getIntance().MainWindowLabel)
            {
                case MainWindowRoute.ContactsPage:
                case MainWindowRoute.FoldersPage:
                    if (!AccountService.GetService().UserInEnterprise) ScanqrcodeWindow.HideWindow();
                    break;
                default:
                    return;
            }
        }


        /// <summary>
        /// Toggles the header popup: a first click creates and shows it at ImageBtnNew's screen
        /// point, the next click closes it.
        /// </summary>
        private void ImageBtnNew_OnClick(object sender, RoutedEventArgs e)
        {
            if (headerPopupWindow == null)
            {
                Point point = ImageBtnNew.PointToScreen(new Point(0, 0));
                headerPopupWindow = new HeaderPopupWindow(point)
                {
                    Owner = this
                };
                // A new handler is added on each creation; it reads the field, so once Closed has
                // reset the field to null these handlers move nothing.
                LocationChanged += (o, args) =>
                {
                    Point oPoint = ImageBtnNew.PointToScreen(new Point(0, 0));
                    headerPopupWindow?.SetLocation(oPoint);
                };
                // Clearing the field on close is what lets the next click create a fresh popup.
                headerPopupWindow.Closed += (o, args) => headerPopupWindow = null;
                if (mEnterpriseInfo != null && !string.IsNullOrEmpty(mEnterpriseInfo.enterpriseName))
                {
                    headerPopupWindow.EnterpriseName.Text = mEnterpriseInfo?.enterpriseName;
                }
                headerPopupWindow.Show();
            }
            else
            {
                // IsClosed guards against closing a popup that is already closing.
                if (!headerPopupWindow.IsClosed)
                     headerPopupWindow.Close();
            }
        }

        /// <summary>
        /// Stores the info for future popups and updates an open popup's name; empty or null names
        /// leave the popup text unchanged.
        /// </summary>
        public void UpdateEnterpriseInfo(EnterpriseInfo info)
        {
            mEnterpriseInfo = info;
            if (headerPopupWindow != null && mEnterpriseInfo != null && !string.IsNullOrEmpty(mEnterpriseInfo.enterpriseName))
            {
                headerPopupWindow.EnterpriseName.Text = mEnterpriseInfo?.enterpriseName;
            }
        }


        /// <summary>
        /// Reuses one re-login window; it is not shown when one is already showing, the login has
        /// not succeeded, or this window is closed.
        /// </summary>
        public void ShowReLoginWindow()
        {
            // IsWindowShowing is static, so a re-login window from anywhere blocks a second one.
            if (ReLoginWindow.IsWindowShowing || !AccountService.GetService().IsLoginSuccessed || mIsClosed)
            {
                return;
            }
            // The logout handler is wired only when the window is created, so it is never
            // subscribed twice.
            if (mReLoginWindow == null)
            {
                mReLoginWindow = new ReLoginWindow();
                mReLoginWindow.RightClickedEvent += LogoutDlgYesClicked;
                mReLoginWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mReLoginWindow.Owner = this;
            }
            mReLoginWindow.Show();
        }

        /// <summary>
        /// Skipped when the user chose not to be reminded, login has not succeeded, or the window
        /// is closed.
        /// </summary>
        private void ShowPasswordWillExpireWindow()
        {
            if (ConfigService.GetService().LocalSetting.isNotHintPwdWillExpireChecked ||
                !AccountService.GetService().IsLoginSuccessed || mIsClosed) return;

            var windowPassStaleDays = new PasswordExpiredCountDownWindow();
            // Dims the main window behind the prompt.
            AppUIState.getIntance().SetMainWindowShadow(0.3);

            windowPassStaleDays.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            windowPassStaleDays.Owner = this;

            // Records that the hint has been shown, keeping the current "don't remind" choice.
            ConfigService.GetService().UpdatePwdWillExpireHintConfig(true,
                ConfigService.GetService().LocalSetting.isNotHintPwdWillExpireChecked);

            windowPassStaleDays.Show();
        }

        /// <summary>
        /// Asks the server for account config, which can report password expiry; it runs only if
        /// expiry handling is on, reminders are not turned off, and a login identity exists.
        /// </summary>
        private void CheckMultiConfig()
        {
            if (ConfigService.GetService().LocalSetting.isNotHintPwdWillExpireChecked
            || !ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire) return;

            // An empty or missing identity skips the request.
            var identity = AccountService.GetService().LoginResponse?.indentity;
            if (string.IsNullOrEmpty(identity)) return;

            // Holds the previous check time; it is sent with the request after the stored value is
            // updated.
            long timeDiff = ConfigService.GetService().LocalSetting.lastCheckPwdWillExpireTime;
            // Example: with the last check 24 hours ago the difference exceeds the 23-hour
            // constant and a request is made; at 2 hours it is made only if the hint has never
            // been shown.
            if ((DateTimeUtil.CurrentTimeStamp() - timeDiff > CheckAccountStatusTimeUnit)
            || !ConfigService.GetService().LocalSetting.isPasswordWillExpireHinted)
            {
                MainViewModel.GetInstance().IsMainWindowCheck = true;
                ConfigService.GetService().LocalSetting.lastCheckPwdWillExpireTime = DateTimeUtil.CurrentTimeStamp();
                StringDbManager.GetInstance().UpdateLocalSetting();
                // Timestamp is saved and IsMainWindowCheck set before the request; the reply
                // arrives through AccountStatusChangedEvent.
                ConfigService.GetService().RestGetMultiConfig(identity, timeDiff, "all");
            }
        }

        /// <summary>
        /// Requests base call info when the last stored update is older than the shared 23-hour
        /// constant; the stored time is not changed here.
        /// </summary>
        private void CheckAndUpdateTimingConfig()
        {
            if (DateTimeUtil.CurrentTimeStamp() -
                ConfigService.GetService().LocalSetting.LastUpdateMakeCallBaseInfoTime > CheckAccountStatusTimeUnit)
            {
                NemoServiceFactory.getNemoService()?.restMakeCallBaseInfo();
            }
        }

        /// <summary>
        /// Load failure paints all four menu areas with the plain background; success re-applies
        /// the tip bars, which restore the normal brushes first.
        /// </summary>
        private void WebPageLoadResult(bool res, NavigationEventArgs e)
        {
            if (!res)
            {
                Brush brush = (Brush)Application.Current.TryFindResource("mainWindowBG");
                this.SecondaryMenu.Background = brush;
                this.BorderInSecondaryThirdMenu.Background = brush;
                twoLevelMenu_grid.Background = brush;
                twoLevelMenuSplit_border.Background = brush;
            }
            else
            {
                SetTipBarVisible();
            }
        }

        /// <summary>
        /// Restores the default brushes for the menu backgrounds and split lines, undoing
        /// WebPageLoadResult's failure colours.
        /// </summary>
        private void RecoveryPartTipBar()
        {
            this.SecondaryMenu.Background = (Brush)Application.Current.TryFindResource("TwoLevelMenuBG");
            this.BorderInSecondaryThirdMenu.Background = (Brush)Application.Current.TryFindResource("borderLineBack");
            twoLevelMenu_grid.Background = (Brush)Application.Current.TryFindResource("TwoLevelMenuBG");
            twoLevelMenuSplit_border.Background = (Brush)Application.Current.TryFindResource("borderLineBack");
        }

        public void ShowPrepareMakeCallNotify()
        {
        }

        /// <summary>
        /// Builds an error-styled toast and queues it through the window's toast manager; the
        /// default duration is 3000.
        /// </summary>
        public void ShowToast(string message, ToastLocation location = ToastLocation.Center, long time = 3000)
        {
            var toast = Toast.CreateToast(this, message, location, time, 32);
            toast.RootBorder.Background = Utils.Res.GetBrush("errorHintBg");
            toast.HintTb.Foreground = Brushes.White;
            mToastManager.ShowToast(toast);
        }

        /// <summary>
        /// topmost selects a modal dialog through the child window manager; otherwise the dialog is
        /// shown modeless; both are centred on this window.
        /// </summary>
        public void ShowDialog(OWindow dialog, bool topmost)
        {
            if (topmost)
            {
                mChildWindowManager.ShowDialog(dialog, WindowStartupLocation.CenterOwner);
            }
            else
            {
                mChildWindowManager.Show(dialog, WindowStartupLocation.CenterOwner);
            }
        }

        /// <summary>
        /// Reuses the meeting manager window while it is open and recreates it once closed, then
        /// opens its web view.
        /// </summary>
        public void OpenMeetingMgrWindow(bool isHostMyMeeting)
        {
            if (mMeetingManagerWindow == null || mMeetingManagerWindow.IsClosed)
            {
                mMeetingManagerWindow = new MeetingManagerWindow();
            }
            mMeetingManagerWindow.Show();
            mMeetingManagerWindow.OpenMeetingMgrWebBrowser(false, isHostMyMeeting);
        }

        /// <summary>
        /// Dropping the reference makes the next OpenMeetingMgrWindow create a new window.
        /// </summary>
        public void CloseMeetingMgrWindow()
        {
            mMeetingManagerWindow?.Close();
            mMeetingManagerWindow = null;

        }

        public bool CheckMeetingMgrWinExist()
        {
            return WindowHelper.CheckWindowExist<MeetingManagerWindow>(mMeetingManagerWindow);
        }

        /// <summary>
        /// Shows the device-change notice on the meeting manager window when it is open and this
        /// window is not active, otherwise on this window.
        /// </summary>
        public void onAudioInDevChanged(MediaDevInfoManaged devInfo)
        {
            Window window = this;
            // The same target choice is made in onAudioOutDevChanged.
            if (mMeetingManagerWindow != null && !mMeetingManagerWindow.IsClosed && !IsActive)
            {
                window = mMeetingManagerWindow;
            }
            AppUIState.getIntance().popupNotify(
                Res.GetString("audioInDefaultDevHasChanged") + devInfo.devFriendlyName, window, 400, 6000, null, 14, 0.8);
        }

        public void onAudioOutDevChanged(MediaDevInfoManaged devInfo)
        {
            Window window = this;
            if (mMeetingManagerWindow != null && !mMeetingManagerWindow.IsClosed && !IsActive)
            {
                window = mMeetingManagerWindow;
            }
            AppUIState.getIntance().popupNotify(
                Res.GetString("audioOutDefaultDevHasChanged") + devInfo.devFriendlyName, window, 400, 6000, null, 14, 0.8);
        }

        /// <summary>
        /// Closes the host live window, records the in-call state, and reuses or creates the call
        /// session window.
        /// </summary>
        public void OpenCallSessionWindow()
        {
            AppUIState.getIntance().CloseHostLiveWindow();
            AppService.GetService().ClientWindowStatus = ClientWindowState.InVideoCall;
            // The Closed handler is attached only when a new window is created, so it runs once
            // per session window.
            if (!WindowHelper.CheckWindowExist<CallSessionWindow>(mCallSessionWindow))
            {
                mCallSessionWindow = new CallSessionWindow();
                // When the call window closes, the main window is shown again if it still exists.
                mCallSessionWindow.Closed += (s, e) =>
                {
                    if (WindowHelper.CheckWindowExist<MainWindow>(this))
                    {
                        this.ShowWindow();
                    }
                };
            }
            mCallSessionWindow.Show();
        }

        /// <summary>
        /// Restores the main window after a call; anonymous logins never get it.
        /// </summary>
        private void ShowWindow()
        {
            log.Info("OpenMainControlWindow");
            if (AccountService.GetService().AnonymousLogin == true)
            {
                log.Info("anonymous login can not show main window");
                return;
            }

            try
            {
                AppService.GetService().ClientWindowStatus = ClientWindowState.MainwindowShow;

                // A minimised window is restored to normal; any other state is kept.
                this.WindowState = (this.WindowState == WindowState.Minimized) ? WindowState.Normal : this.WindowState;

                Show();
                // A missing HwndSource yields IntPtr.Zero, which is still passed to
                // SetWindowToForeground.
                IntPtr handle = ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this))?.Handle ?? IntPtr.Zero;
                AppUtils.SetWindowToForeground(handle, (int)WindowsNCHitTest.HTCLIENT);
                ShowQRcodewhenReload();
                ScanCodeWindowPos();
            }
            catch (Exception e)
            {
                log.Error("OpenMainControlWindow, ex:", e);
            }
        }

        public CallSessionWindow GetCallSessionWindow()
        {
            return mCallSessionWindow;
        }

        /// <summary>
        /// Forwards the incoming-call URL info to the call session window when there is one.
        /// </summary>
        public void TransferIncomingCallurlInfo2Callsessionwin(CallUrlInfoResponse urlinfo, RestAPIResults result)
        {
            mCallSessionWindow?.HandleIncomingCallurlInfo(urlinfo, result);
        }

        /// <summary>
        /// Routes the offering state to the session view model; nothing happens without a session
        /// window or a matching data context.
        /// </summary>
        public void CallSessionWinCallStateOffering(CallStateEventArgs args)
        {
            var vm = mCallSessionWindow?.DataContext as CallSessionViewModel;
            vm?.OnCalling(args);
        }

        /// <summary>
        /// Records the content-only state and reuses or creates the content-only window.
        /// </summary>
        public void OpenContentOnlyWindow()
        {
            AppService.GetService().ClientWindowStatus = ClientWindowState.InContentOnly;
            if (!WindowHelper.CheckWindowExist<ContentOnlyWindow>(mContentOnlyWindow))
            {
                mContentOnlyWindow = new ContentOnlyWindow();
            }
            mContentOnlyWindow.Show();
        }

        public ContentOnlyWindow GetContentOnlyWindow()
        {
            return mContentOnlyWindow;
        }

        public void ContOnlyWinCallStateOffering(CallStateEventArgs args)
        {
            var vm = mContentOnlyWindow?.DataContext as ContentOnlyViewModel;
            vm?.OnCalling(args);
        }

        /// <summary>
        /// A call session window takes priority over a content-only window; with neither, nothing
        /// happens.
        /// </summary>
        public void OnValidatPassword(DeviceInfo target, string callUrl, CallUrlInfoResponse info)
        {
            FenmeVex.View.CallWindows.BaseCallWindow callWindow = null;
            if (WindowHelper.CheckWindowExist<CallSessionWindow>(mCallSessionWindow))
            {
                callWindow = mCallSessionWindow;
            }
            else if (WindowHelper.CheckWindowExist<ContentOnlyWindow>(mContentOnlyWindow))
            {
                callWindow = mContentOnlyWindow;
            }
            callWindow?.OnValidatPassword(target, callUrl, info);
        }

        /// <summary>
        /// Creates the incoming-call window only if none exists, links it to the call session
        /// window if one is open, then shows it.
        /// </summary>
        public void OpenIncomingCallWindow(bool isCenter, CallUrlInfoResponse urlInfo)
        {
            if (!WindowHelper.CheckWindowExist<IncomingCallWindow>(mInComingCallWin))
            {
                mInComingCallWin = new IncomingCallWindow(urlInfo);
                if (WindowHelper.CheckWindowExist<CallSessionWindow>(mCallSessionWindow))
                {
                    mInComingCallWin.CallResultEvent += mCallSessionWindow.HandleIncomingCallResult;
                }
                if (isCenter)
                {
                    mInComingCallWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
                else
                {
                    mInComingCallWin.WindowStartupLocation = WindowStartupLocation.Manual;
                    // Places it near the bottom-right of the work area: a 1920 x 1040 work area
                    // gives Top 840 and Left 1540.
                    mInComingCallWin.Top = System.Windows.SystemParameters.WorkArea.Height - 200;
                    mInComingCallWin.Left = System.Windows.SystemParameters.WorkArea.Size.Width - 380;
                }
            }
            mInComingCallWin.Show();
        }

        /// <summary>
        /// Dropping the reference lets the next OpenIncomingCallWindow build a new window with
        /// fresh URL info.
        /// </summary>
        public void CloseIncomingCallWindow()
        {
            mInComingCallWin?.Close();
            mInComingCallWin = null;
        }

        public bool CheckIncomingCallWinExist()
        {
            return WindowHelper.CheckWindowExist<IncomingCallWindow>(mInComingCallWin);
        }
    }
}
