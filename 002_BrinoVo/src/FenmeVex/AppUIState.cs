/*
 * Keeps the application-wide UI state for the WPF client: cached window instances, the current
 * page routes of the main window, and the network-test and route lists shown to the user. Most
 * window properties create their window on first access and then reuse it, and the Open and Close
 * methods below go through those properties, set owners and choose between modal and modeless
 * display. The class is a lazily created singleton reached through getIntance, and it also
 * implements several service callback interfaces, of which this part handles the host-role and
 * leave-enterprise notifications. The NetTestList and SiteItemList setters turn server site lists
 * into localized, numbered display entries and put a synthetic default entry at the top. The
 * page-route setters release the local camera or clean up the folders page when the user navigates
 * away.
 */
using GalaSoft.MvvmLight;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using FenmeVex.Controls;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.CallWindows;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using WinXYSDK;

namespace FenmeVex
{
    partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks
    {
        WindowStatistics mStatistics = null;
        /// <summary>
        /// Cached window instances; each is filled by the matching property below on first use, and
        /// only the close methods and the LoginWindow and MainControlWindow closed checks replace a
        /// cached instance.
        /// </summary>
        private LoginWindow mLoginWindow = null;
        private ProxySetWindow mProxySetWindow = null;
        private MainWindow mMainCtlWindow = null;
        private CallStatisticWindow mCallStatisticWindow = null;
        private UpgradeWindow mUpgradeWindow = null;
        private HostLiveWindow mHostLiveWindow = null;
        private ShareCenterPlayWindow mShareCenterPlayWindow = null;
        private SettingWindow mSettingWindow = null;
        private DTMFWindow mDTMFWindow = null;
        private InviteCallWindow mInviteCallWindow = null;
        private ScheduleMeetingWindow mScheduleMeetingWindow = null;
        private IncomingCallWindow mIncomingCallWindow = null;
        List<PopupNotify> mNotify = new List<PopupNotify>();
        public bool IsOutlookAddin { get; set; } = false;
        public bool isRegisteringBeforeLogin = false;
        /// <summary>
        /// Records whether the password window was last opened from the main window;
        /// OpenPasswordModifyWindow sets it.
        /// </summary>
        public bool mIsMainwindowOpen = true;
        /// <summary>
        /// Current routes; the MainWindowLabel and SetPageLabel setters compare against these
        /// values to decide which cleanup runs when the page changes.
        /// </summary>
        private MainWindowRoute mMainWindowRoute = MainWindowRoute.ConferencesPage;
        private ConfPageRoute mConfPageRoute = ConfPageRoute.ConfLaunchPage;
        private SetPageRoute mSetPageRoute = SetPageRoute.SetGereralPage;

        private System.Timers.Timer updateScreenTimer = null;

        public bool isInit { get; set; } = false;
        public void onRestGetPairDiskSpace(PairDiskSpaceInfo space, RestAPIResults result)
        {
        }

        #region for testResource 

        public void onRestStopListenerContent(VellaLix.Module.RestAPI.RestAPIResults result)
        {
        }
        #endregion
        public void onRestMeetingConflictInfo(Action action, string buf, RestAPIResults result)
        {
        }
        ScheduledEvent mScheduledEvent = new ScheduledEvent();
        #region MasterClassroom
        public void onRestCheckIfHost(string buf, RestAPIResults result)
        {
        }
        public void onAccessLeaveEnterprise()
        {
            // Leaving the enterprise is handled by passing the value "0" and a success result to
            // the face-detect ability handler, so that handler's logic for that value runs here.
            onRestFaceDetectAbility("0", RestAPIResults.KSuc);
        }
        public void onAccessServerCoChairInfo(CoChairInfo coChairInfo)
        {
        }
        public void onAccessServerHostRole(ConfenrenceHostRole hostRole)
        {
            log.Info("onAccessServerHostRole:" + hostRole?.host);
            // Host role is on only when host equals "on" in any letter case; a null role or null
            // host string yields false through the null-conditional chain and ?? false.
            CallService.GetService().IsHostRole = hostRole?.host?.ToLower().Equals("on") ?? false;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                
            }));
        }
        #endregion

        public void OnReconnectWsReq() { }
        public void onCurrentSpeakers(IList<SpeakersInfoPutManaged> csrcenergyList)
        {
        }
        public void onAccessContentSndControlNotify(string deviceList)
        {
        }
        public void onRestCurConferenceMettingIdResult(Byte[] data, RestAPIResults result)
        {
        }
        public void onRestGetSearchMember(object resp, RestAPIResults result)
        {
        }

        /// <summary>
        /// Not cached: each read asks WindowHelper for the window, so the result reflects whatever
        /// window exists at that moment and can be null.
        /// </summary>
        public CallSessionWindow CallSessionWindow
        {
            get
            {
                return WindowHelper.FindWindow<CallSessionWindow>();
            }
        }

        public ContentOnlyWindow ContentOnlyWindow
        {
            get
            {
                return WindowHelper.FindWindow<ContentOnlyWindow>();
            }
        }

        internal void popupNotify(object msgString, MediaFileShareViewModel mediaFileShareViewModel, int v1, int v2, object p)
        {
        }

        public ScheduledEvent ScheduledEvent { get => mScheduledEvent; set => mScheduledEvent = value; }
        public string ShowResourcePlatformUrl { get; set; } = string.Empty;
        public EnhancePwdConfigSource EnhancePwdConfigSource { get; set; } = EnhancePwdConfigSource.None;

        #region MainMenu
        /// <summary>
        /// A closed WPF window cannot be shown again, so a closed login window is replaced by a new
        /// instance instead of being reused.
        /// </summary>
        public LoginWindow LoginWindow
        {
            get
            {
                if (mLoginWindow == null || mLoginWindow.IsClosed)
                {
                    mLoginWindow = new LoginWindow();
                }
                return mLoginWindow;
            }
        }

        /// <summary>
        /// Created on first access and kept until CloseProxySetWindow clears the field.
        /// </summary>
        public ProxySetWindow ProxySetWindow
        {
            get
            {
                if (mProxySetWindow == null)
                {
                    mProxySetWindow = new ProxySetWindow();
                }
                return mProxySetWindow;
            }
        }

        /// <summary>
        /// Recreated when the cached main window is null or its mIsClosed flag is set;
        /// CloseMainControlWindow also clears the field so the next access builds a new one.
        /// </summary>
        public MainWindow MainControlWindow
        {
            get
            {
                if (mMainCtlWindow == null || mMainCtlWindow.mIsClosed)
                {
                    mMainCtlWindow = new MainWindow();
                }
                return mMainCtlWindow;
            }
        }

        /// <summary>
        /// Uses WindowHelper to check the cached instance without going through the getter, so
        /// calling this never creates a main window.
        /// </summary>
        public bool CheckMainControlWindowExist()
        {
            return WindowHelper.CheckWindowExist<MainWindow>(mMainCtlWindow);
        }
        public PopupUpload PopUploadUC
        {
            get
            {
                // The upload popup follows the same rule as the login window: a closed instance is
                // replaced.
                if (mPopUpload == null || mPopUpload.IsClosed)
                {
                    mPopUpload = new PopupUpload();
                }
                return mPopUpload;
            }
        }
        /// <summary>
        /// This window and the next three are created on first access and then returned as long as
        /// their field is non-null.
        /// </summary>
        private CallStatisticWindow CallStatisticWindow
        {
            get
            {
                if (mCallStatisticWindow == null)
                {
                    mCallStatisticWindow = new CallStatisticWindow();
                }
                return mCallStatisticWindow;
            }
        }
        public UpgradeWindow UpgradeWindow
        {
            get
            {
                if (mUpgradeWindow == null)
                {
                    mUpgradeWindow = new UpgradeWindow();
                }
                return mUpgradeWindow;
            }
        }

        public ShareCenterPlayWindow ShareCenterPlayWindow
        {
            get
            {
                if (mShareCenterPlayWindow == null)
                {
                    mShareCenterPlayWindow = new ShareCenterPlayWindow();
                }
                return mShareCenterPlayWindow;
            }
        }

        public ScheduleMeetingWindow ScheduleMeetingWindow
        {
            get
            {
                if (mScheduleMeetingWindow == null)
                {
                    mScheduleMeetingWindow = new ScheduleMeetingWindow();
                }
                return mScheduleMeetingWindow;
            }
        }

        public bool issubscribeReminder { get; set; } = false;

        public PrivacyServiceAgreementWindow privacyWindow { get; set; } = null;

        private ObservableCollection<SitePath> mNetTestList = new ObservableCollection<SitePath>();
        /// <summary>
        /// Backing list for the network-test site picker; the setter adds display entries built
        /// from the server list and picks the test server for the logged-in user.
        /// </summary>
        public ObservableCollection<SitePath> NetTestList
        {
            get
            {
                return mNetTestList;
            }
            set
            {
                // A null or empty list is ignored and leaves the current entries and test server
                // unchanged.
                if (value == null || !(value.Count > 0))
                {
                    return;
                }
                // Numbers only the default-enterprise entries, starting at 1 and increasing once
                // per such entry in input order.
                int publicNetCnt = 1;
                foreach (var item in value)
                {
                    // Entries whose enterpriseid is not "default" are skipped here and handled by
                    // the second pass below.
                    if (!item.enterpriseid.Equals("default"))
                    {
                        continue;
                    }
                    // Known site codes get a localized region name; any other name is kept after
                    // the numbered prefix. For two default entries "CHN" then "XYZ", the results
                    // are prefix1:region and prefix2:XYZ.
                    if (item.displayName.Equals("CHN"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("中国");
                    }
                    else if (item.displayName.Equals("DEU"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("欧洲");
                    }
                    else if (item.displayName.Equals("ARE"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("中东");
                    }
                    else if (item.displayName.Equals("SGP"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("新加坡");
                    }
                    else if (item.displayName.Equals("北美"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("北美");
                    }
                    else if (item.displayName.Equals("USA"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("美国");
                    }
                    else
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + item.displayName;
                    }
                    // Each renamed default entry is flagged isAdded and appended after whatever
                    // mNetTestList already holds, since this setter does not clear the list.
                    item.isAdded = true;
                    mNetTestList.Add(item);
                    publicNetCnt++;
                }
                //server侧提供特殊中台业务，需要区分服务器侧下发的是否自有线路中的default，还是共有线路中的default
                List<SitePath> filterList = (new List<SitePath>(value)).FindAll(v => { return !v.enterpriseid.Equals("default"); });
                if (filterList != null && filterList.Count > 0)
                {
                    // The remaining entries are walked from last to first and each is inserted at
                    // index 0, so they keep their input order and end up before the default
                    // entries. For filtered [A, B], B is inserted first as 2:B, then A as 1:A,
                    // giving A, B.
                    int innerNetCnt = filterList.Count - 1;
                    while (innerNetCnt >= 0)
                    {
                        SitePath sitePath = filterList.ElementAt(innerNetCnt);
                        if (!sitePath.enterpriseid.Equals("default"))
                        {
                            sitePath.displayName = (string)System.Windows.Application.Current.FindResource("自有线路") + String.Format("{0}:", innerNetCnt + 1) + sitePath.displayName;
                            mNetTestList.Insert(0, sitePath);
                        }
                        innerNetCnt--;
                    }
                }
                // A synthetic default entry using the current NetTestServerIp is inserted last at
                // index 0, so it is always the first item shown.
                mNetTestList.Insert(0, new SitePath { displayName = (string)System.Windows.Application.Current.FindResource("default"), locationOfSitecode = "", nettoolserver = NetworkService.GetService().NetTestServerIp });
                // Route info is reloaded from the database before the lookup so the saved site
                // choice is current.
                DatabaseService.GetService().NetTestDBConfig = DatabaseService.GetService().GetServerRouteInfo();
                try
                {
                    foreach (var dv in value)
                    {
                        // Finds the first incoming entry whose site code matches the one saved for
                        // the logged-in user name; the synthetic default entry is not in value and
                        // so never matches.
                        if (dv.locationOfSitecode == DatabaseService.GetService().NetTestDBConfig.mUserSelectedSiteCode[AccountService.GetService().LoginUserInfo.Name])
                        {
                            string serverId = dv.nettoolserver;
                            string ip = serverId.Substring(0, serverId.IndexOf(":"));
                            string port = serverId.Substring(serverId.IndexOf(":") + 1);
                            NetworkService.GetService().NetTestServer.ip = ip;
                            NetworkService.GetService().NetTestServer.port = (ushort)Int32.Parse(port);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the saved-site lookup or the host:port parsing lands
                    // here; it is logged and the test server keeps its previous ip and port.
                    log.Error("cant find key  mNetTestServer" + ex?.ToString());
                }
            }
        }

        private ObservableCollection<RouteItem> mRouteItemList = new ObservableCollection<RouteItem>();
        /// <summary>
        /// The setter replaces the collection reference outright, unlike SiteItemList, which
        /// refills the existing one.
        /// </summary>
        public ObservableCollection<RouteItem> RouteItemList
        {
            get
            {
                return mRouteItemList;
            }
            set
            {
                mRouteItemList = value;
            }
        }

        private ObservableCollection<SiteItem> mSiteItemList = new ObservableCollection<SiteItem>();
        /// <summary>
        /// The getter returns mSiteItemList, which this setter does not assign; the setter instead
        /// rebuilds mRouteItemList from the incoming sites and rewrites the displayName of each
        /// default-enterprise SiteItem in place.
        /// </summary>
        public ObservableCollection<SiteItem> SiteItemList
        {
            get
            {
                return mSiteItemList;
            }
            set
            {
                // A null or empty list leaves mRouteItemList untouched; otherwise it is cleared
                // and fully rebuilt.
                if (value == null || !(value.Count > 0))
                {
                    return;
                }
                // Numbers default-enterprise sites in input order starting at 1, using the same
                // naming rules as NetTestList.
                int publicNetCnt = 1;
                string displayName = "";
                mRouteItemList.Clear();
                foreach (var item in value)
                {
                    if (!item.enterpriseId.Equals("default"))
                    {
                        continue;
                    }
                    if (item.displayName.Equals("CHN"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("中国");
                    }
                    else if (item.displayName.Equals("DEU"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("欧洲");
                    }
                    else if (item.displayName.Equals("ARE"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("中东");
                    }
                    else if (item.displayName.Equals("SGP"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("新加坡");
                    }
                    else if (item.displayName.Equals("北美"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("北美");
                    }
                    else if (item.displayName.Equals("USA"))
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + (string)System.Windows.Application.Current.FindResource("美国");
                    }
                    else
                    {
                        item.displayName = (string)System.Windows.Application.Current.FindResource("公共线路") + publicNetCnt.ToString() + ":" + item.displayName;
                    }
                    // A site with paths produces one route item per path, each carrying that
                    // path's sitePathId and the site's location code.
                    if (item.pathList.Count > 0)
                    {
                        displayName = item.displayName;
                        foreach (var path in item.pathList)
                        {
                            RouteItem routeItem = new RouteItem();
                            // networkType "0" takes one localized suffix resource and every other
                            // value takes the other one.
                            if (path.networkType.Equals("0"))
                            {
                                routeItem.displayName = displayName + (string)System.Windows.Application.Current.FindResource("内网");
                            }
                            else
                            {
                                routeItem.displayName = displayName + (string)System.Windows.Application.Current.FindResource("外网");
                            }
                            routeItem.currentSitePathId = path.sitePathId;
                            routeItem.locationOfSiteCode = item.locationOfSiteCode;
                            mRouteItemList.Add(routeItem);
                        }
                    }
                    else
                    {
                        // A site without paths still produces one route item, with no sitePathId
                        // set.
                        RouteItem routeItem = new RouteItem();
                        routeItem.displayName = item.displayName;
                        routeItem.locationOfSiteCode = item.locationOfSiteCode;
                        mRouteItemList.Add(routeItem);
                    }
                }
                //server侧提供特殊中台业务，需要区分服务器侧下发的是否自有线路中的default，还是共有线路中的default
                List<SiteItem> filterList = (new List<SiteItem>(value)).FindAll(v => { return !v.enterpriseId.Equals("default"); });
                if (filterList != null && filterList.Count > 0)
                {
                    // Non-default sites are walked from last to first and inserted at index 0, so
                    // sites keep input order ahead of the default ones. Within one site, each path
                    // is also inserted at index 0, so a site with paths p1, p2 shows p2 before p1.
                    int privateNetCnt = filterList.Count - 1;
                    while (privateNetCnt >= 0)
                    {
                        SiteItem siteItem = filterList.ElementAt(privateNetCnt);
                        if (!siteItem.enterpriseId.Equals("default"))
                        {
                            // The number is the site's position in the filtered list plus one, so
                            // the first non-default site is labelled 1.
                            displayName = (string)System.Windows.Application.Current.FindResource("自有线路") + String.Format("{0}:", privateNetCnt + 1) + siteItem.displayName;
                            if (siteItem.pathList.Count > 0)
                            {
                                foreach (var path in siteItem.pathList)
                                {
                                    RouteItem routeItem = new RouteItem();
                                    if (path.networkType.Equals("0"))
                                    {
                                        routeItem.displayName = displayName + (string)System.Windows.Application.Current.FindResource("内网");
                                    }
                                    else
                                    {
                                        routeItem.displayName = displayName + (string)System.Windows.Application.Current.FindResource("外网");
                                    }
                                    routeItem.currentSitePathId = path.sitePathId;
                                    routeItem.locationOfSiteCode = siteItem.locationOfSiteCode;
                                    mRouteItemList.Insert(0, routeItem);
                                }
                            }
                            else
                            {
                                RouteItem routeItem = new RouteItem();
                                routeItem.displayName = displayName;
                                routeItem.locationOfSiteCode = siteItem.locationOfSiteCode;
                                mRouteItemList.Insert(0, routeItem);
                            }
                        }
                        privateNetCnt--;
                    }
                   
                }
                // A default route item with empty path id and site code is inserted last at index
                // 0, so it always heads the list.
                mRouteItemList.Insert(0, new RouteItem { displayName = (string)System.Windows.Application.Current.FindResource("default"), currentSitePathId= "", locationOfSiteCode = "" });
            }
        }

        System.Timers.Timer callingTipTimer = null;
        bool isIncommingCall = false;
        #endregion

        System.Timers.Timer mSyncRemoteVolumeTimer = null;
        #region Call Window Methods


        #endregion

        bool alreadyShow = false;

        #region Call Route
        /// <summary>
        /// Current main-window page. The setter runs cleanup only when the value actually changes,
        /// and it does so before storing the new route, so the old page is still known at that
        /// point.
        /// </summary>
        public MainWindowRoute MainWindowLabel
        {
            get
            {
                return mMainWindowRoute;
            }
            set
            {
                if (value != mMainWindowRoute)
                {
                    // Leaving the settings page while its video subpage is active releases the
                    // local camera used for preview.
                    if (mMainWindowRoute == MainWindowRoute.SettingsPage && mSetPageRoute == SetPageRoute.SetVideoPage)
                    {
                        ReleaseLocalCamera();
                    }
                    // Leaving the folders page cleans up its web content.
                    if (mMainWindowRoute == MainWindowRoute.FoldersPage)
                    {
                        CleanFolersWeb();
                    }

                    mMainWindowRoute = value;
                }
            }
        }

        public ConfPageRoute ConfPageLabel
        {
            get
            {
                return mConfPageRoute;
            }
            set
            {
                if (value != mConfPageRoute)
                {
                    mConfPageRoute = value;
                }
            }
        }

        /// <summary>
        /// Settings subpage route; leaving the video subpage releases the local camera. Together
        /// with MainWindowLabel this covers leaving video settings by either route change.
        /// </summary>
        public SetPageRoute SetPageLabel
        {
            get
            {
                return mSetPageRoute;
            }
            set
            {
                if (value != mSetPageRoute)
                {
                    if (mSetPageRoute == SetPageRoute.SetVideoPage)
                    {
                        ReleaseLocalCamera();
                    }
                    mSetPageRoute = value;
                }
            }
        }
        #endregion

        /// <summary>
        /// Private constructor; the single instance comes from getIntance.
        /// </summary>
        AppUIState() { }

        /// <summary>
        /// Double-checked locking: the first null test skips the lock once the instance exists, and
        /// the second test inside the lock stops two threads that both passed the first test from
        /// each creating an instance.
        /// </summary>
        public static AppUIState getIntance()
        {
            if (gInstance == null)
            {
                lock (lockObj)
                {
                    if (gInstance == null)
                    {
                        gInstance = new AppUIState();
                    }
                }
            }
            return gInstance;
        }

        /// <summary>
        /// Dispatcher timers tick on the UI thread: 60 seconds for the ring timer and one day for
        /// the error-code file download. Neither is started here.
        /// </summary>
        DispatcherTimer ringTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(60) };
        DispatcherTimer downloadErrorCodeFileTimer = new DispatcherTimer { Interval = TimeSpan.FromDays(1) };

        #region window methods


        public PopupNotify reminderCallStatePop = null;

        /// <summary>
        /// Runs on the UI dispatcher so it can be called from any thread. The login model is
        /// initialised with the current user info before the window is shown, and auto-login is
        /// triggered only after Show when requested.
        /// </summary>
        public void OpenLoginWindow(CustomConfigs config = null, bool triggerAutoLogin = false)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Outside the default partition, the custom service visibility is set to Visible
                // before login.
                if (!DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                {
                    CustomService.GetService().CustomServiceNemoVisibility = Visibility.Visible;
                }
                AppService.GetService().ClientWindowStatus = ClientWindowState.Login;
                var loginModel = (LoginViewModel)LoginWindow.DataContext;                
                loginModel.InitLogin(AccountService.GetService().LoginUserInfo);
                LoginWindow.Show();
                if(triggerAutoLogin)
                    loginModel.triggerAutoLogin();
                
            }));
        }
        public bool withMcuDetect = false;
        private string displayNameSupportCharacters = string.Empty;
        public string FilterPattern = string.Empty;
        Regex reg = new Regex("");
        Regex reg2 = null;
        public Action<string> mActionAutoLogin = null;
        /// <summary>
        /// Shows the proxy settings as a modal dialog centred on whichever window matches the
        /// current client state. ClientWindowStatus holds one value, so at most one owner
        /// assignment takes effect.
        /// </summary>
        public void OpenProxySetWindow()
        {
            try
            {
                if (mLoginWindow != null && AppService.GetService().ClientWindowStatus == ClientWindowState.Login)
                {
                    ProxySetWindow.Owner = mLoginWindow;
                }
                if (mMainCtlWindow != null && AppService.GetService().ClientWindowStatus == ClientWindowState.MainwindowShow)
                {
                    ProxySetWindow.Owner = mMainCtlWindow;
                }
                ProxySetWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // ShowDialog blocks until the dialog closes; any exception from setting the owner
                // or showing is logged and not rethrown.
                ProxySetWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Closing and clearing the field makes the next ProxySetWindow access create a fresh
        /// window.
        /// </summary>
        public void CloseProxySetWindow()
        {
            if (mProxySetWindow != null)
            {
                mProxySetWindow.Close();
                mProxySetWindow = null;
            }
        }
        /// <summary>
        /// Brings the main window to the front and refreshes its QR code and scan-code position.
        /// Anonymous logins return early without changing the client state.
        /// </summary>
        public void OpenMainControlWindow()
        {
            log.Info("OpenMainControlWindow");
            if (AccountService.GetService().AnonymousLogin)
            {
                log.Info("anonymous login can not show main window");
                return;
            }
            try
            {
                AppService.GetService().ClientWindowStatus = ClientWindowState.MainwindowShow;
                // Restores a minimized window to Normal and keeps any other state, such as
                // Maximized.
                MainControlWindow.WindowState = MainControlWindow.WindowState == WindowState.Minimized ? WindowState.Normal : MainControlWindow.WindowState;
                MainControlWindow.Show();
                // The native handle is read after Show because the presentation source exists only
                // once the window is shown; if it is missing, IntPtr.Zero is passed on.
                IntPtr mainHandle = ((HwndSource)PresentationSource.FromVisual(MainControlWindow))?.Handle ?? IntPtr.Zero;
                AppUtils.SetWindowToForeground(mainHandle, 1);
                MainControlWindow.ShowQRcodewhenReload(false);
                MainControlWindow.ScanCodeWindowPos();
            }
            catch (Exception e)
            {
                log.Error("OpenMainControlWindow, ex:", e);
            }
        }

        public void RefreashConferenceJoinMeeting()
        {
            if (mMainCtlWindow != null)
            {
                mMainCtlWindow.refreshConferenceJoinMeeting();
            }
        }

        /// <summary>
        /// If the statistics window was already created, this only restores it from minimized and
        /// does not show it again. Otherwise, reading the property creates it, and its owner is the
        /// content-only window for ContentOnly dial types or the call session window for the rest.
        /// </summary>
        public void OpenCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                //如果对示弹出框最小化点击按钮，需还原
                if (mCallStatisticWindow.WindowState == System.Windows.WindowState.Minimized)
                {
                    mCallStatisticWindow.WindowState = System.Windows.WindowState.Normal;
                }
            }
            else
            {
                if (CallService.GetService().DialType == UIDialType.ContentOnly)
                {
                    CallStatisticWindow.Owner = ContentOnlyWindow;
                }
                else
                {
                    CallStatisticWindow.Owner = CallSessionWindow;
                }
                CallStatisticWindow.Show();
            }
        }

        /// <summary>
        /// needUpdate is only written to the log. The upgrade window is initialised on every call
        /// and then shown modally at screen centre, and any failure is logged.
        /// </summary>
        public void OpenUpgradeWindow(bool needUpdate = false)
        {
            try
            {
                bool isMainwindowShow = mMainCtlWindow != null && mMainCtlWindow.mIsShow;
                log.Info(String.Format("OpenUpgradeWindow,needNotUpdate:{0},UserRequestUpgrade:{1},mMainCtlWindowisShow:{2}", needUpdate, UpgradeService.GetService().IsUserRequestUpgrade, isMainwindowShow));
                UpgradeWindow.Init();
                UpgradeWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                UpgradeWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Error("UpgradeWindow Show error,reason: " + ex.ToString());
            }
        }

        /// <summary>
        /// A new live window is created, and its browser opened, only when no cached instance still
        /// exists. The window is then shown and the main window hidden; reading MainControlWindow
        /// here creates a main window if the cached one is closed.
        /// </summary>
        public void OpenHostLiveWindow()
        {
            if (!WindowHelper.CheckWindowExist<HostLiveWindow>(mHostLiveWindow))
            {
                mHostLiveWindow = new HostLiveWindow();
                mHostLiveWindow.OpenHostLiveWebBrowser();
            }
            mHostLiveWindow.Show();
            MainControlWindow.Hide();
        }

        /// <summary>
        /// The main window becomes the owner only while it is visible. A width of 0 keeps the
        /// window's current width.
        /// </summary>
        public void OpenShareCenterPlayWindow(int width = 0)
        {
            if (mMainCtlWindow != null && mMainCtlWindow.IsVisible)
            {
                ShareCenterPlayWindow.TheOwnerWindow = mMainCtlWindow;
            }
            if (width != 0)
            {
                ShareCenterPlayWindow.Width = width;
            }
            ShareCenterPlayWindow.OpenShareCenterPlayWebBrowser();
            ShareCenterPlayWindow.Show();
        }

        /// <summary>
        /// Creates a new guide window on every call, dims the main window and shows the guide
        /// topmost and centred on it, without blocking.
        /// </summary>
        public void OpenEnterpriseGuideWindow()
        {
            EnterpriseGuideWindow window = new EnterpriseGuideWindow();
            SetMainWindowShadow(0.1);
            window.Owner = mMainCtlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.Topmost = true;
            window.Show();
        }

        public void OpenPasswordExpiredCountDownWindow()
        {
            PasswordExpiredCountDownWindow window = new PasswordExpiredCountDownWindow();
            window.Show();
        }

        public void OpenScheduleMeetingWindow(NamedPipeProtocol msg)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ScheduleMeetingWindow.Init(msg);
                ScheduleMeetingWindow.Show();
            }));
        }

        /// <summary>
        /// Modal time-error dialog centred on the main window, which is dimmed before ShowDialog
        /// blocks.
        /// </summary>
        public void OpenTimeErrorWindow()
        {
            LocalTimeErrorWindow window = new LocalTimeErrorWindow();
            window.Owner = mMainCtlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetMainWindowShadow(0.1);
            window.ShowDialog();
        }

        /// <summary>
        /// Only when opened from the main window is the dialog owned by it, centred on it and shown
        /// with the main window dimmed; otherwise it appears unowned.
        /// </summary>
        public void OpenPasswordModifyWindow(bool isMainwindow)
        {
            mIsMainwindowOpen = isMainwindow;
            ChangePasswordWindow window = new ChangePasswordWindow();
            if (isMainwindow)
            {
                window.Owner = mMainCtlWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                SetMainWindowShadow(0.3);
            }
            window.Show();
        }


        /// <summary>
        /// The first call creates and configures the reminder. Later calls only Reset and Show the
        /// existing instance, keeping the owner and modality set at creation.
        /// </summary>
        public void OpenScheduledMeetingReminderWindow(bool IsBottomRight = false, bool OpenDetail = false)
        {
            if (mScheduledMeetingReminderWindow == null)
            {
                mScheduledMeetingReminderWindow = new ScheduledMeetingReminderWindow();
                mScheduledMeetingReminderWindow.Reset(IsBottomRight);
                mScheduledMeetingReminderWindow.Owner = mMainCtlWindow;
                mScheduledMeetingReminderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Centred mode dims the main window and shows the reminder modally; bottom-right
                // mode shows it modeless.
                if (!IsBottomRight)
                {
                    SetMainWindowShadow(0.1);
                    mScheduledMeetingReminderWindow.ShowDialog();
                    if (OpenDetail)
                    {
                        // Runs only after ShowDialog returns, that is, once the modal reminder has
                        // closed.
                        mScheduledMeetingReminderWindow.NotifyToClickDetailButton();
                    }
                }
                else
                {
                    mScheduledMeetingReminderWindow.Show();
                }
            }
            else
            {
                mScheduledMeetingReminderWindow.Reset(IsBottomRight);
                mScheduledMeetingReminderWindow.Show();
            }
        }

        #region test A/V sync.
        /// <summary>
        /// Debug dialog, shown modally and centred on the main window.
        /// </summary>
        public void OpenAecDebugWindow()
        {
            AecDebugWindow window = new AecDebugWindow();
            window.Owner = mMainCtlWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }
        #endregion

        public void OpenAnnotationWindow(int width, int height, bool isContentSending)
        {
        }

        /// <summary>
        /// Clearing the field after Close makes the next MainControlWindow access build a new
        /// window.
        /// </summary>
        public void CloseMainControlWindow()
        {
            if (mMainCtlWindow != null)
            {
                mMainCtlWindow.Close();
                mMainCtlWindow = null;
            }
        }

        public void CloseMeetingManagerWindow()
        {
            // Re-activates the main window only when neither call window is loaded and the main
            // window is loaded and visible, so it never jumps in front of an active call.
            if ((CallSessionWindow?.IsLoaded != true) && (ContentOnlyWindow?.IsLoaded != true) && (mMainCtlWindow?.IsLoaded == true))
            {
                if (mMainCtlWindow.Visibility == Visibility.Visible)
                {
                    OpenMainControlWindow();
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds the last named-pipe message from the Outlook side; this file only stores and
        /// returns it.
        /// </summary>
        public NamedPipeProtocol OutlookMsgCache { get => outlookMsgCache; set => outlookMsgCache = value; }

        private NamedPipeProtocol outlookMsgCache = null;
    }
}
