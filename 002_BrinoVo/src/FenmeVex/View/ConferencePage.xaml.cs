/*
 * Code-behind for the conference tab. A click or SwitchTo navigates PageFrame to one of the cached
 * sub-pages and stores the choice in AppUIState.ConfPageLabel, which Init() reads to restore the
 * last sub-page. Native pages hide the browser overlay before navigating. H5 pages navigate to
 * their page and then, if the overlay exists, have that page open its browser in it; the overlay
 * exists only after Init(MainWindow) has run. The public methods let the main window rebuild or
 * reopen the selected sub-page when data or window position changes.
 */
using log4net;
using FenmeVex.View.MainWindows;
using FenmeVex.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// 主窗口“会议”页：左侧是加入会议、主持会议、共享屏幕、预约会议、我的日程、直播，右侧是所选的子页面；
    /// H5 子页面（预约、日程、直播）显示在盖在右侧 Frame 上的 WebBrowserOverlay 里
    /// </summary>
    public partial class ConferencePage : Page
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConferencePage).Name);

        /// <summary>
        /// Called with false when the upgrade tip is clicked; when it is null, nothing happens.
        /// </summary>
        public MainWindow.UpdateUpgradeTip updateTip;

        /// <summary>
        /// Each sub-page is created once with this page and reused on every switch, so its state
        /// survives tab changes; only mHostMeetingPage is ever replaced, in InitNativeConfPage.
        /// </summary>
        private WebBrowserJoinConference mJoinPage = new WebBrowserJoinConference();
        private WebBrowserHostMeeting mHostMeetingPage = new WebBrowserHostMeeting();
        public WebBrowserShareScreen mlauchShareScreen = new WebBrowserShareScreen();
        private WebBrowserAppointmentPage mAppointmentPage = new WebBrowserAppointmentPage();
        private WebBrowserMySchedulePage mMySchedulePage = new WebBrowserMySchedulePage();
        private WebBrowserCreateLivePage mCreateLivePage = new WebBrowserCreateLivePage();

        /// <summary>
        /// Null until Init(MainWindow) runs and again after ClosePage; every use checks for null
        /// first.
        /// </summary>
        private WebBrowserOverlay mWebBrowserOverlay = null;
        private MainViewModel mViewModel;

        public ConferencePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the join and host pages receive the view model as DataContext; the other sub-pages
        /// keep their own.
        /// </summary>
        public void SetPageViewModel(MainViewModel viewModel)
        {
            mViewModel = viewModel;
            DataContext = viewModel;
            mJoinPage.DataContext = viewModel;
            mHostMeetingPage.DataContext = viewModel;
        }

        /// <summary>
        /// 主窗口建好后调用一次：建放 H5 页面的浮层，打开主窗口首次显示的子页面
        /// </summary>
        public void Init(MainWindow mainWindow)
        {
            // The overlay sits over PageFrame and is tied to the main window; it is created before
            // Init() so that a restored H5 route can open in it.
            mWebBrowserOverlay = new WebBrowserOverlay(PageFrame, mainWindow, "ConfPageWebBrowser");
            Init();
        }

        /// <summary>
        /// 每次切到会议页：打开上次所在的子页面
        /// </summary>
        public void Init()
        {
            SwitchTo(AppUIState.getIntance().ConfPageLabel);
        }

        /// <summary>
        /// Maps a route to its click handler, so restoring a route and clicking a button update
        /// ConfPageLabel the same way. ConfLaunchPage shares the host page, and any unlisted route,
        /// including ConfAddPage, falls through to the join page.
        /// </summary>
        private void SwitchTo(ConfPageRoute route)
        {
            switch (route)
            {
                case ConfPageRoute.ConfHostPage:
                case ConfPageRoute.ConfLaunchPage:
                    HostMeetingBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfShareScreen:
                    ShareScreenBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfMeetingPage:
                    AppointmentBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfMySchedulePage:
                    MyScheduleBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfLivePage:
                    CreateLiveBtn_Click(null, null);
                    break;
                default:
                    JoinMeetingBtn_Click(null, null);
                    break;
            }
        }

        private void ShowNativePage(ConfPageRoute route, Page page)
        {
            // Recorded before navigating, so Init() comes back here on the next visit.
            AppUIState.getIntance().ConfPageLabel = route;
            // Hidden so that an H5 page opened earlier does not cover the native page.
            mWebBrowserOverlay?.Hide();
            PageFrame.NavigationService.Navigate(page);
        }

        private void ShowH5Page(ConfPageRoute route, Page page)
        {
            AppUIState.getIntance().ConfPageLabel = route;
            // Leaves the overlay alone; the caller then opens its own content in it.
            PageFrame.NavigationService.Navigate(page);
        }

        private void JoinMeetingBtn_Click(object sender, RoutedEventArgs e)
        {
            // Stores ConfAddPage, which SwitchTo handles through its default branch.
            ShowNativePage(ConfPageRoute.ConfAddPage, mJoinPage);
        }

        private void HostMeetingBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowNativePage(ConfPageRoute.ConfHostPage, mHostMeetingPage);
        }

        private void ShareScreenBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowNativePage(ConfPageRoute.ConfShareScreen, mlauchShareScreen);
            // Runs after navigation on every selection, so the share-screen page is re-initialised
            // each time it is chosen.
            mlauchShareScreen.Init();
        }

        private void AppointmentBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowH5Page(ConfPageRoute.ConfMeetingPage, mAppointmentPage);
            // Before Init(MainWindow) there is no overlay, so only the route and the navigation
            // take effect; the browser opens when Init() later replays the stored route.
            if (mWebBrowserOverlay != null)
            {
                mAppointmentPage.OpenWebBrowser(mWebBrowserOverlay);
            }
        }

        private void MyScheduleBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowH5Page(ConfPageRoute.ConfMySchedulePage, mMySchedulePage);
            if (mWebBrowserOverlay != null)
            {
                mMySchedulePage.OpenWebBrowser(mWebBrowserOverlay);
            }
        }

        private void CreateLiveBtn_Click(object sender, RoutedEventArgs e)
        {
            ShowH5Page(ConfPageRoute.ConfLivePage, mCreateLivePage);
            if (mWebBrowserOverlay != null)
            {
                mCreateLivePage.OpenWebBrowser(mWebBrowserOverlay);
            }
        }

        /// <summary>
        /// 预约会议页里点了会议详情：在“我的日程”里打开详情地址
        /// </summary>
        public void ToMeetingDetail(string url)
        {
            // Selects the schedule route first, so the detail URL opens under that tab and the
            // choice is remembered.
            ShowH5Page(ConfPageRoute.ConfMySchedulePage, mMySchedulePage);
            if (mWebBrowserOverlay != null)
            {
                mMySchedulePage.OpenWebBrowser(mWebBrowserOverlay, url);
            }
        }

        /// <summary>
        /// 发起会议（Outlook 插件“开始会议”）：切到主持会议页
        /// </summary>
        public void LaunchConference(bool launch)
        {
            // With false, nothing changes and the current sub-page stays.
            if (launch)
            {
                HostMeetingBtn_Click(null, null);
            }
        }

        /// <summary>
        /// 我的云会议室（permanent）已取到：重建主持会议页，使其显示会议室名称和号码
        /// </summary>
        public void InitNativeConfPage()
        {
            // The new instance replaces the old field, but PageFrame keeps showing the old
            // instance until the next navigation; OnLocationChanged now goes to the new one.
            mHostMeetingPage = new WebBrowserHostMeeting();
            mHostMeetingPage.DataContext = mViewModel;
            // Navigates to the new instance only when the host sub-page is what the user is
            // viewing; otherwise it is picked up on the next switch.
            if (AppUIState.getIntance().ConfPageLabel == ConfPageRoute.ConfHostPage
                && AppUIState.getIntance().MainWindowLabel == MainWindowRoute.ConferencesPage)
            {
                HostMeetingBtn_Click(null, null);
            }
        }

        /// <summary>
        /// H5 地址已更新：刷新加入会议页，正在显示的 H5 子页面按新地址重开
        /// </summary>
        public void OpenConferenceJoinWebBrowser()
        {
            // Runs even when another main tab is showing, so the join page is current when the
            // user comes back.
            refreshConferenceJoinWebBrowser();
            if (AppUIState.getIntance().MainWindowLabel != MainWindowRoute.ConferencesPage)
            {
                return;
            }
            // Only the three H5 routes are reopened; native sub-pages are left untouched.
            switch (AppUIState.getIntance().ConfPageLabel)
            {
                case ConfPageRoute.ConfMeetingPage:
                    AppointmentBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfMySchedulePage:
                    MyScheduleBtn_Click(null, null);
                    break;
                case ConfPageRoute.ConfLivePage:
                    CreateLiveBtn_Click(null, null);
                    break;
            }
        }

        public void refreshConferenceJoinWebBrowser()
        {
            mJoinPage.refreshWebBrowser();
        }

        /// <summary>
        /// Forwards window movement to the host and share-screen pages and to the overlay.
        /// </summary>
        public void OnLocationChanged()
        {
            mHostMeetingPage.OnLocationChanged();
            mlauchShareScreen.OnLocationChanged();
            mWebBrowserOverlay?.OnSizeLocationChanged();
        }

        /// <summary>
        /// Sets the status row to a fixed height in device-independent units; a value of 0
        /// collapses it.
        /// </summary>
        public void SetGridHeight(int v)
        {
            GridRowStatusHeight.Height = new GridLength(v);
        }

        /// <summary>
        /// 主窗口关闭：释放浮层和各 H5 子页面的浏览器
        /// </summary>
        public void ClosePage()
        {
            // A single try covers every step, so an exception in one step skips the rest and is
            // only logged.
            try
            {
                if (mWebBrowserOverlay != null)
                {
                    // The browser is disposed before its host overlay is closed, and the field is
                    // cleared so later calls skip the overlay.
                    mWebBrowserOverlay._wb.Dispose();
                    mWebBrowserOverlay.Close();
                    mWebBrowserOverlay = null;
                }
                mAppointmentPage.CleanWebCache();
                mMySchedulePage.CleanWebCache();
                mCreateLivePage.CleanWebCache();
            }
            catch (Exception ex)
            {
                log.Error("ConferencePage ClosePage error", ex);
            }
        }

        private void UpgradeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (updateTip != null)
            {
                updateTip(false);
            }
        }
    }
}
