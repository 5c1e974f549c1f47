/*
 * Manages the client's top-level windows, the system tray icon and the entry points that turn a
 * login link or call link into a login or a prepared call. The close methods share one pattern:
 * check the window field, close the window, then clear the field so a later open builds a new
 * window. init runs the startup steps and builds the tray icon, whose menu and left double-click
 * lead to NotifyIconShow and NotifyIconClose. LinkTokenLoginStart, SchemeCall and
 * AnonymousCallNotify queue their work on the WPF dispatcher. They may end a visible meeting after
 * the user confirms, and they store server settings in DatabaseService.AddressInfo before handing
 * them to AccountService. Most shared state lives in the AccountService, CallService and
 * DatabaseService singletons and in this class's window fields.
 */
using FenmeVex.Common;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Common;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using GalaSoft.MvvmLight.Ioc;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using WinXYSDK;
using Forms=System.Windows.Forms;
using Drawing=System.Drawing;
using UICommons.Base;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using System.Threading.Tasks;
using AppIdManaged = WinXYSDK.AppIdManaged;

namespace FenmeVex
{
    partial class AppUIState:INemoServiceObserver
        , INativeMediaCallbacks
        , ILogUploaderCallbacks
        , IRestAPICallBacks
        , IDatabaseMgrCallbacks
        , IAccessMgrCallbacks
        , IWinXYSDKCallbacks
        , IWhiteboardMgrCallbacks,IAnnotationMgrCallbacks
    {
        //窗口还原显示
        private const int SwRestore = 9;

        /// <summary>
        /// 关闭共享页面
        /// </summary>
        public void CloseShareCenterPlayWindow()
        {
            // If no share window is open, nothing happens, so calling this twice is a no-op.
            if (mShareCenterPlayWindow != null)
            {
                mShareCenterPlayWindow.Close();
                mShareCenterPlayWindow = null;
                if (mMainCtlWindow != null)
                {
                    // Setting Topmost to true and then back to false brings the main control
                    // window to the front without leaving it pinned above other windows.
                    mMainCtlWindow.Topmost = true;
                    mMainCtlWindow.Topmost = false;
                }
            }
        }
        /// <summary>
        /// 关闭直播或观看音视频
        /// </summary>
        public void CloseHostLiveWindow()
        {
            log.Info("CloseHostLiveWindow");
            if (mHostLiveWindow != null)
            {
                // The hosted web content is closed first, while the window still exists, and only
                // then is the window closed and its field cleared.
                mHostLiveWindow.CloseHostLiveWeb();
                mHostLiveWindow.Close();
                mHostLiveWindow = null;
            }
        }
        /// <summary>
        /// 关闭会议窗口
        /// </summary>
        public void CloseCallSessionWindow()
        {
            try
            {
                if (CallSessionWindow != null)
                {
                    // Layout cleanup runs before Close. Both P2P popups below are closed and
                    // released only when a session window existed; with no session window they are
                    // left as they are.
                    CallSessionWindow?.InitClearLayout();

                    CallSessionWindow?.Close();

                    //关闭P2P通知
                    if (confnotifyPop != null)
                    {
                        confnotifyPop.IsOpen= false;
                        confnotifyPop = null;
                    }

                    if (reminderCallStatePop != null)
                    {
                        reminderCallStatePop.IsOpen = false;
                        reminderCallStatePop = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception from the layout cleanup, from Close or from the popups is logged
                // and swallowed, so steps after the one that threw are skipped and callers see no
                // error.
                log.Error(string.Format("CloseCallSessionWindow error:{0}", e));

            }
        }

        /// <summary>
        /// 关闭统计页面
        /// </summary>
        public void CloseCallStatisticWindow()
        {
            if (mCallStatisticWindow != null)
            {
                mCallStatisticWindow.Close();
                mCallStatisticWindow = null;
            }
        }

        /// <summary>
        /// 关闭内容共享页面
        /// </summary>
        public void CloseContentRecvWindow()
        {
            // With the null-conditional call this does nothing when no content window exists; no
            // field is cleared here.
            ContentOnlyWindow?.Close();
        }

        /// <summary>
        /// 关闭升级窗口
        /// </summary>
        public void CloseUpgradeWindow(bool closeAndShutdown = false)
        {
            if (mUpgradeWindow != null)
            {
                // The shutdown flag is set before Close so the window already carries it while it
                // is closing.
                mUpgradeWindow.CloseAndShutdown = closeAndShutdown;
                mUpgradeWindow.Close();
                mUpgradeWindow = null;
            }
        }
        public void CloseScheduleMeetingWindow()
        {
            // The close is queued with BeginInvoke, so this can be called from any thread, but it
            // returns before the window is actually closed.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mScheduleMeetingWindow != null)
                {
                    mScheduleMeetingWindow.Close();
                    mScheduleMeetingWindow = null;
                }
            }));
        }

        /// <summary>
        /// This is fire-and-forget on the UI dispatcher; if the main control window is gone when
        /// the action runs, nothing is released.
        /// </summary>
        public void ReleaseLocalCamera()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null) mMainCtlWindow.ReleaseLocalCamera();
            }));
        }

        /// <summary>
        /// This is queued on the dispatcher like ReleaseLocalCamera and is skipped when the main
        /// control window is null at run time.
        /// </summary>
        public void CleanFolersWeb()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null) mMainCtlWindow.CleanFolersWeb();
            }));
        }

        /// <summary>
        /// 设置弹出页面时的阴影度
        /// </summary>
        /// <param name="value">0-1 0表示黑屏，1表示恢复原色</param>
        public void SetMainWindowShadow(double value)
        {
            // While the login window is the active window, the main window's dimming is left
            // unchanged.
            if (mLoginWindow != null && mLoginWindow.IsActive)
            {
                return ;
            }
            // The mIsClosed guard keeps opacity and state changes away from a main window that has
            // already closed.
            if (mMainCtlWindow != null && !mMainCtlWindow.mIsClosed) 
            {
                mMainCtlWindow.SetOpacity(value);
                // The comparison is exact: 0.5 dims the window and disables input, 1 restores it,
                // enables it, un-minimizes it and shows it, and a value such as 0.9999 still
                // counts as dimmed.
                if (value != 1)
                {
                    mMainCtlWindow.IsEnabled = false;
                }
                else
                {
                    mMainCtlWindow.IsEnabled = true;
                    mMainCtlWindow.WindowState = WindowState.Normal;
                    mMainCtlWindow.Show();
                }
            }
        }

        /// <summary>
        /// With no call session window this returns false; otherwise the result is whatever
        /// GetCameraStatus reports.
        /// </summary>
        public bool CameraMuteStatus()
        {
            if (CallSessionWindow != null)
            {
                return CallSessionWindow.GetCameraStatus();
            }
            return false;
        }
        /// <summary>
        /// 设置弹出页面时的阴影度
        /// </summary>
        /// <param name="value">0-1 0表示黑屏，1表示恢复原色</param>
        public void SetLoginWindowShadow(double value)
        {
            // This applies the same rule as SetMainWindowShadow, where any value other than
            // exactly 1 disables the window, but it never restores or shows the login window.
            if (mLoginWindow != null)
            {
                mLoginWindow.Opacity = value;
                if (value != 1)
                    mLoginWindow.IsEnabled = false;
                else
                    mLoginWindow.IsEnabled = true;
            }
        }

        /// <summary>
        /// This needs mLoginWindow to be non-null with a LoginViewModel as its DataContext;
        /// otherwise the cast or the member access throws. It then shows the login window again.
        /// </summary>
        public void SetAnonymousCallErrorHint(bool isLoginFailed)
        {
             ((LoginViewModel)mLoginWindow.DataContext).AnonCallFailed(false);
             mLoginWindow.Show();
        }

        public string GetStringFromResource(string stringId)
        {
            // Looks the string up by id in the view resource helper; callers pass ids such as
            // "JoinMeeting".
            return FenmeVex.View.Utils.Res.GetString(stringId);
        }

        private string CheckCustomerKey()
        {
            // The customized key is pushed into AccountService before the business name is read;
            // init then uses that name as the tray balloon and tooltip text.
            AccountService.GetService().SetCustomerKey(VersionUtil.CustomerizedKey);
            return AppUIManager.GetManager().BusinessName;

        }
        /// <summary>
        /// Startup sequence: error codes, customer key, proxy check, database prefix, login window,
        /// saved login history, debug config files, audio peak meter, and finally the tray icon and
        /// its handlers.
        /// </summary>
        public void init()
        {

            // The error code table is loaded from the app data path first, before any other
            // startup step.
            ErrorCode.GetInstance().Init(AppPathUtils.GetAppDataPath());
            string businessName = CheckCustomerKey();


            // The proxy configuration is checked before the login window is created and before any
            // login request can be made.
            NetworkService.GetService().CheckProxyConfig();
            DatabaseService.GetService().InitPrefixService();
            LoginWindow.InitLoginWindow();

            //初始化历史登录记录
            DatabaseService.GetService().GetLoginUserList();

            // The AEC debug config file is deleted at every start; only the common debug config is
            // checked and kept.
            ConfigService.DeleteAecDebugConfigFile();
            ConfigService.GetService().CheckCommonDebugConfigFile();
            AudioService.GetService().SetAudioPeakMeterEnabled(true);

            //带有图标的通知
            mNotifyIcon = new Forms.NotifyIcon();
            // Text and tooltip are set before the balloon is shown for 2000 ms, so the balloon
            // shows the business name.
            mNotifyIcon.BalloonTipText = businessName;
            mNotifyIcon.ShowBalloonTip(2000);
            mNotifyIcon.Text = businessName ;
            // The tray icon is the icon associated with the running executable.
            mNotifyIcon.Icon = Drawing.Icon.ExtractAssociatedIcon(Forms.Application.ExecutablePath);
            mNotifyIcon.Visible = true;
            // 托盘上的右键菜单
            Forms.MenuItem showMenu = new Forms.MenuItem((string)Application.Current.FindResource("NotifyIconOpenTxt"));
            // Menu captions come from WPF resources; FindResource throws if a key is missing. Open
            // goes to NotifyIconShow and Exit goes to NotifyIconClose.
            showMenu.Click += new EventHandler(NotifyIconShow);
            Forms.MenuItem exitMenu = new Forms.MenuItem((string)Application.Current.FindResource("NotifyIconExitTxt"));
            exitMenu.Click += new EventHandler(NotifyIconClose);
            Forms.MenuItem[] menus = new Forms.MenuItem[] { showMenu, exitMenu };
            // The tray menu uses the WinForms ContextMenu and MenuItem types, not the WPF ones.
            mNotifyIcon.ContextMenu = new Forms.ContextMenu(menus);

            // Only a left-button double-click restores a window; other buttons are ignored.
            mNotifyIcon.MouseDoubleClick += new Forms.MouseEventHandler((object o, Forms.MouseEventArgs e) =>
                {
                    if (e.Button == Forms.MouseButtons.Left)
                    {
                        NotifyIconShow(o, e);
                    }
                });
        }

        public void UpdataViewModelData(string slanguage)
        {
            //设置避错码提示
            string errorDefaultTip = FenmeVex.View.Utils.Res.GetString("DefaultErrorTip");
            // The error code language comes from LanguageService; the slanguage argument is not
            // read, and the localized default tip is passed along as the fallback text.
            ErrorCode.GetInstance().SetLanguage(LanguageService.GetService().GetErrorCodeLanguage(), errorDefaultTip);
        }




        /// <summary>
        /// Chooses which window to bring back, in priority order: the call or content window, then
        /// the main window for a non-anonymous, successful login, otherwise the login window unless
        /// the privacy dialog is pending.
        /// </summary>
        private void NotifyIconShow(object sender, EventArgs e)
        {
            Window win = null;

            // When a call or content window exists, the method always returns here. Only a
            // minimized, inactive call session window is restored, and a lone content window is
            // left untouched.
            if (CallSessionWindow != null || ContentOnlyWindow != null)
            {
                if (CallSessionWindow != null && !CallSessionWindow.IsActive)
                {
                    WindowInteropHelper wih = new WindowInteropHelper(CallSessionWindow);
                    IntPtr handle = wih.Handle;
                    // IsIconic tests whether the window is minimized, and ShowWindow with
                    // SwRestore un-minimizes it; an already restored window is not touched.
                    if (UICommons.Base.Win32.IsIconic(handle))
                    {
                        UICommons.Base.Win32.ShowWindow(handle, SwRestore);
                    }
                }
                log.Info("NotifyIconShow:mCallSessionWindow");
                return ;
            }
            else if (mMainCtlWindow != null && !AccountService.GetService().AnonymousLogin && AccountService.GetService().IsLoginSuccessed)
            {
                // The client state is recorded as showing the main window before that window is
                // made visible.
                AppService.GetService().ClientWindowStatus = ClientWindowState.MainwindowShow;
                win = MainControlWindow;
                log.Info("NotifyIconShow:mMainCtlWindow");
            }
            else
            {
                // While isPrivacing is set, win stays null, so a tray click only logs and shows
                // nothing.
                if (!isPrivacing)
                {
                    win = LoginWindow;
                }
                log.Info($"NotifyIconShow:mLoginWindow,isPrivacing:{isPrivacing}");
                
            }
            if (win != null)
            {
                try
                {
                    // The window is made visible and put back in the taskbar first, then restored
                    // only if it is minimized. Any failure is logged and ignored.
                    win.Visibility = Visibility.Visible;
                    win.ShowInTaskbar = true;

                    WindowInteropHelper wih = new WindowInteropHelper(win);
                    IntPtr handle = wih.Handle;
                    if (UICommons.Base.Win32.IsIconic(handle))
                    {
                        UICommons.Base.Win32.ShowWindow(handle, SwRestore);
                    }
                }
                catch (Exception ex1)
                {
                    log.Error("NotifyIconShow, window state is error!     " + ex1.Message);
                }
            }
        }

        /// <summary>
        /// Hiding the icon removes its tray entry; the reference is then dropped, so calling this
        /// again does nothing.
        /// </summary>
        public void NotifyIconDelete()
        {
            if (mNotifyIcon != null)
            {
                mNotifyIcon.Visible = false;
                mNotifyIcon = null;
            }
        }

        /// <summary>
        /// Both timers are stopped before shutdown so neither fires while the application exits;
        /// each is checked for null first.
        /// </summary>
        public void NotifyIconClose(object sender, EventArgs e)
        {
            if(downloadErrorCodeFileTimer != null)
            {
                downloadErrorCodeFileTimer.Stop();
            }          
            if (runSchedulerTimer != null)
            {
                runSchedulerTimer.Dispose();
            }

            // Shutdown ends the WPF application, whichever window is currently open.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 双击操作 tray
        /// </summary>
        public void ResponseDoubleClickIcon()
        {
            log.Info("ResponseDoubleClickIcon ");
            // The restore is queued on the dispatcher so it runs on the UI thread; NotifyIconShow
            // reads neither sender nor e, so both are passed as null.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                NotifyIconShow(null, null);
            }));
        }

        private void RunOnUIThread(Action action)
        {
            // Work is queued at Render priority and runs after this method returns, so callers
            // cannot see its result or its exceptions.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, action);
        }
        /// <summary>
        /// 在线预约-账号登录\密码登录跳转
        /// </summary>
        /// <param name="url"></param>
        public void LinkTokenLoginStart(string url)
        {
            // The URL is logged only in Base64-encoded form.
            log.Info("LinkTokenLoginStart, url:" + LogUtil.Base64Log(url));
            RunOnUIThread(new Action(() =>
            {
                log.Info("LinkTokenLoginStart start");
                // The login needs LinkTokenLoginParam with a non-empty path, type and token. If
                // any is missing, the parameters are logged and the request is dropped; loginType
                // is only checked, never used later.
                if (AccountService.GetService().LinkTokenLoginParam == null || string.IsNullOrEmpty(AccountService.GetService().LinkTokenLoginParam.loginPath) || string.IsNullOrEmpty(AccountService.GetService().LinkTokenLoginParam.loginType) || string.IsNullOrEmpty(AccountService.GetService().LinkTokenLoginParam.loginToken))
                {
                    log.Error("LinkTokenLoginStart params invalid:" + JsonUtil.toJson(AccountService.GetService().LinkTokenLoginParam));
                    return;
                }

                // During a meeting while logged in, a visible session window asks for confirmation
                // first. OK ends the call and closes the meeting chat, Cancel aborts the whole
                // link login, and a hidden window just clears IsMeeting.
                if (CallService.GetService().IsMeeting && AccountService.GetService().IsLoginSuccessed)
                {
                    if (CallSessionWindow != null && CallSessionWindow.IsVisible)
                    {
                        string txtStrTitle = GetStringFromResource("JoinMeeting");
                        string txtStrDetail = GetStringFromResource("confirmJoinMeetingHint");
                        if (MessageBoxResult.OK == View.CustomMessageBox.Show(txtStrTitle, txtStrDetail, CallSessionWindow))
                        {
                            endCallExecute();
                            ViewModelLocator.Instance.CallSessionVM?.CloseMeetingChatWindow();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        CallService.GetService().IsMeeting = false;
                    }                    
                }

                //初始化默认参数
                if (AccountService.GetService().IsLoginSuccessed)
                {
                    // exitAppOnClosed is cleared on the main window before Logout runs, and then
                    // the current account is logged out before the link account signs in.
                    if(mMainCtlWindow != null)
                    {
                        mMainCtlWindow.exitAppOnClosed = false;
                    }
                    //切换账户之前先登出
                    Logout();
                }
                // The server from the link replaces the stored address only when IsLoginSuccessed
                // is false at this point.
                if (!string.IsNullOrEmpty(AccountService.GetService().LinkTokenLoginParam.accessServer) && !AccountService.GetService().IsLoginSuccessed)
                {
                    DatabaseService.GetService().AddressInfo.mServerAddress = AccountService.GetService().LinkTokenLoginParam.accessServer;
                    DatabaseService.GetService().AddressInfo.mDisplayAddress = AccountService.GetService().LinkTokenLoginParam.accessServer;
                }

                log.Info("LinkTokenLoginStart set server " + LogUtil.Base64Log(JsonUtil.toJson(DatabaseService.GetService().AddressInfo)));
                // The address is handed to AccountService before SetLoginPath and LXLogin, so the
                // login request goes to that server.
                AccountService.GetService().SetServerAddress(DatabaseService.GetService().AddressInfo);
                AccountService.GetService().SetLoginPath(AccountService.GetService().LinkTokenLoginParam.loginPath , AccountService.GetService().LinkTokenLoginParam.loginToken, AccountService.GetService().LinkTokenLoginParam.withMcuDetect);
                AccountService.GetService().LXLogin(AccountService.GetService().LinkTokenLoginParam.loginToken, AccountService.GetService().LinkTokenLoginParam.loginPath);
            }));
        }
        /// <summary>
        /// 响应号码呼叫
        /// </summary>
        public void SchemeCall(string url, bool isPub = true, bool isAnono=false)
        {
            // ParseUrl writes baseUrl, but nothing later in this method reads it.
            string baseUrl = string.Empty;
            RunOnUIThread(new Action(() =>
            {
                log.Info("Scheme----------url:" + LogUtil.Base64Log(url));
                // Same confirmation rule as the link login, but EndCallForLinkJoinMeeting is set
                // first, and AnonymousLogin is saved and written back around endCallExecute so
                // ending the call does not change it.
                if (CallService.GetService().IsMeeting && AccountService.GetService().IsLoginSuccessed)
                {
                    if (CallSessionWindow != null && CallSessionWindow.IsVisible)
                    {
                        string txtStrTitle = FenmeVex.View.Utils.Res.GetString("JoinMeeting");
                        string txtStrDetail = FenmeVex.View.Utils.Res.GetString("confirmJoinMeetingHint");
                        if (MessageBoxResult.OK == View.CustomMessageBox.Show(txtStrTitle, txtStrDetail, CallSessionWindow))
                        {
                            bool bHave = AccountService.GetService().AnonymousLogin;
                            CallService.GetService().EndCallForLinkJoinMeeting = true;
                            endCallExecute();
                            ViewModelLocator.Instance.CallSessionVM?.CloseMeetingChatWindow();
                            AccountService.GetService().AnonymousLogin = bHave;
                        }
                        else
                        {
                            return;
                        }

                    }
                    else
                    {
                        CallService.GetService().IsMeeting = false;
                    }
                }


                try
                {
                    // The parsed query is stored on AccountService, and every later parameter read
                    // in this method goes through that collection.
                    AccountService.GetService().NameValueCollection = AppUtils.ParseUrl(url, out baseUrl);
                    if (AppService.GetService().IsWxWorkLink())
                    {
                        UTF8Encoding utf8 = new UTF8Encoding(false);
                        // For this link kind, Link.Param is Base64 text holding a JSON object, and
                        // each top-level key is appended to the collection.
                        // NameValueCollection.Add keeps duplicates, so Get returns them joined
                        // with commas.
                        var par = Convert.FromBase64String(AppService.GetService().Link.Param);
                        if (par != null)
                        {
                            var paramLink = JObject.Parse(utf8.GetString(par));
                            foreach (var item in paramLink)
                            {
                                AccountService.GetService().NameValueCollection.Add(item.Key?.ToString(), item.Value?.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If ParseUrl throws, NameValueCollection keeps its value from before this
                    // call; a failure in the JSON step keeps the pairs already added.
                    log.Error("Scheme---------- parseUrl error - url : " + LogUtil.Base64Log(url));
                }

                // myUri is used only for its Query string, which supplies the autoMute and
                // closeCamera flags below.
                Uri myUri = new Uri(url);
                string callNumber = "";
                string callPwd = "";
                string callServer = "";
                string CallName = "";
                bool micMute = false;
                bool cameraMute = false;

                //输入框
                if (!string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("number")))
                {
                    // The number is used as given; unlike topic and displayName, it is not
                    // URL-decoded.
                    callNumber = AccountService.GetService().NameValueCollection.Get("number");
                }
                //会议名
                if (!string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("topic")))
                {
                    // The topic is URL-decoded and stored on AccountService; no other step in this
                    // method reads it.
                    AccountService.GetService().Topic = AppUtils.UrlDecode2String(AccountService.GetService().NameValueCollection.Get("topic"));
                }

                //密碼
                if (!string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("pwd")))
                {
                    // The password is kept as received here and checked for Base64 format only
                    // later, inside the branch that has a number.
                    callPwd = AccountService.GetService().NameValueCollection.Get("pwd");
                }
                //昵称
                if (!string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("displayName")))
                {
                    // The display name is URL-decoded here and converted again with ConvertString
                    // before it is given to the login view model.
                    CallName = AppUtils.UrlDecode2String(AccountService.GetService().NameValueCollection.Get("displayName"));
                }

                // A missing autoAudioMute falls back to the user's default mic setting. A present
                // value goes through bool.TryParse, so "True" gives true, while "1" fails to
                // parse, is logged and becomes false.
                string sAutoMute = AccountService.GetService().NameValueCollection.Get("autoAudioMute");
                log.Info("schemeCall ---> autoAudioMute:" + sAutoMute + " ");
                string userName = "";
                // Settings are looked up for the identity from the login response when there is
                // one, else for the user name typed in the login view model.
                if (AccountService.GetService().LoginResponse != null)
                {
                    userName = AccountService.GetService().LoginResponse.indentity;
                }
                else
                {
                    userName = ViewModelLocator.Instance.LoginVM.UserName;
                }
                LocalAppSetting appSetting = StringDbManager.GetInstance().GetLocalAppSetting(userName);
                if (sAutoMute == null)
                {
                    micMute = appSetting.DefaultMicCameraConfig.IsSettingDisableMic;
                }
                else
                {
                    if (!bool.TryParse(sAutoMute, out micMute))
                    {                 
                        log.Error("EXCEPTION schemeCall ---> autoAudioMute:" + sAutoMute + " ");
                        micMute = false;
                    }
                }
                
                // autoVideoMute follows the same rule: a missing value uses the user's default
                // camera setting, and an unparsable value is logged and becomes false.
                string sAutoVideoMute = AccountService.GetService().NameValueCollection.Get("autoVideoMute");
                log.Info("schemeCall ---> autoVideoMute:" + sAutoVideoMute + " ");
                if (sAutoVideoMute == null)
                {
                    cameraMute = appSetting.DefaultMicCameraConfig.IsSettingDisableCamera;
                }
                else
                {
                    if (!bool.TryParse(sAutoVideoMute, out cameraMute))
                    {                      
                        log.Error("EXCEPTION schemeCall ---> autoVideoMute" + sAutoVideoMute + " ");
                        cameraMute = false;
                    }
                }

                //服务器
                callServer = AccountService.GetService().NameValueCollection.Get("accessServer");
                // The link's server replaces the stored address only when not logged in; a
                // logged-in user keeps the current server.
                if (!string.IsNullOrEmpty(callServer) && !AccountService.GetService().IsLoginSuccessed)
                {
                    DatabaseService.GetService().AddressInfo.mServerAddress = callServer;
                    DatabaseService.GetService().AddressInfo.mDisplayAddress = callServer;
                }
                //httpPort
                string httpPort = AccountService.GetService().NameValueCollection.Get("httpPort");
                int nhttpPort;
                // A port changes only when the value parses as an int: "8443" sets 8443, while
                // "abc" or an empty value keeps the stored port.
                DatabaseService.GetService().AddressInfo.mHttpPort = string.IsNullOrEmpty(httpPort) || !int.TryParse(httpPort, out nhttpPort) ? DatabaseService.GetService().AddressInfo.mHttpPort : nhttpPort;
                //httpsPort
                string httpsPort = AccountService.GetService().NameValueCollection.Get("httpsPort");
                int nhttpsPort;
                // The HTTPS port follows the same parse-or-keep rule as the HTTP port.
                DatabaseService.GetService().AddressInfo.mHttpsPort = string.IsNullOrEmpty(httpsPort) || !int.TryParse(httpsPort, out nhttpsPort) ? DatabaseService.GetService().AddressInfo.mHttpsPort : nhttpsPort;

                // A stored address that equals the zone host, or is empty, is replaced by the
                // fixed default host.
                if (DatabaseService.GetService().AddressInfo.mServerAddress.Equals(ServerManager.GetManager().ZoneHost) || string.IsNullOrEmpty(DatabaseService.GetService().AddressInfo.mServerAddress))
                {
                    DatabaseService.GetService().AddressInfo.mServerAddress = "cloud.meeting.example";
                }

                log.Info("SchemeCall,server address:" + JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
                // The address is set on AccountService and QuitWhenCallFinish is set for every
                // scheme call, even when no number is present.
                AccountService.GetService().SetServerAddress(DatabaseService.GetService().AddressInfo);
                CallService.GetService().QuitWhenCallFinish = true;
               

                // A second pair of mute flags is read from the raw query with the keys autoMute=
                // and closeCamera=. Only the exact, case-sensitive text "true" turns them on.
                string micMute2 = FenmeVex.View.Common.StringHandle.AnalysisCommon(myUri.Query, "autoMute=");
                string cameraMute2 = FenmeVex.View.Common.StringHandle.AnalysisCommon(myUri.Query, "closeCamera=");
                if (!string.IsNullOrEmpty(callNumber))
                {
                    CallService.GetService().DialNumber = callNumber;

                    // These in-call flags come from the raw query keys; the anonymous branch below
                    // overwrites them with the parsed autoAudioMute and autoVideoMute values.
                    CallService.GetService().InCallVideoMute = cameraMute2.Equals("true") ? true : false;
                    CallService.GetService().InCallMicMute = micMute2.Equals("true") ? true : false;


                    //处理密码
                    //2019-7-30 ARC-331 密码加密
                    if (!string.IsNullOrEmpty(callPwd))
                    {
                        // A password that is not Base64 ends the whole handler here, so no call is
                        // prepared and no login window is opened. A valid one is decoded as UTF-8
                        // text.
                        if (!StringHelper.IsBase64Encode(callPwd))
                        {
                            log.Error("Scheme call------------ password is not Base64 format");
                            return;
                        }
                        CallService.GetService().SchemeCallHasPwd = true;
                        UTF8Encoding utf8 = new UTF8Encoding(false);
                        var par = Convert.FromBase64String(callPwd);
                        CallService.GetService().SchemeCallPwd = utf8.GetString(par);
                    }

                    // Anonymous path: the full URL and the number are stored for the login window,
                    // which starts the call later through StartAnonymousCall_Click.
                    if (isAnono)
                    {
                        CallService.GetService().InCallMicMute = micMute;
                        CallService.GetService().InCallVideoMute = cameraMute;
                        //匿名呼叫处理分支
                        AccountService.GetService().AnonymousFulllStr = url;
                        AccountService.GetService().AnonymousCodeStr = callNumber;
                        AccountService.GetService().AnonymousLogin = true;
                        CallService.GetService().AnonymousCall = true;
                        ViewModelLocator.Instance.LoginVM.AnonymousNumber = callNumber;
                        

                        if (!string.IsNullOrEmpty(CallName))
                        {
                            // StraightJoinAnonMeeting is set in both branches; only the name
                            // differs, using the link's display name if given, otherwise the
                            // operating system user name.
                            CallService.GetService().StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = FenmeVex.View.Utils.AppUtils.ConvertString(CallName);
                            log.Info("Scheme call------------ anonymous ---have displayname");
                        }
                        else
                        {
                            //直接通过会议号进会
                            CallService.GetService().StraightJoinAnonMeeting = true;
                            ViewModelLocator.Instance.LoginVM.AnonymousName = System.Environment.UserName;
                            log.Info("Scheme call------------ anonymous ---have no displayname");
                        }

                        // After an LX login the straight join is turned off again, whichever name
                        // branch ran above.
                        if (AccountService.GetService().IsLxLogin)
                        {
                            CallService.GetService().StraightJoinAnonMeeting = false;
                        }

                      
                    }
                    else
                    {

                        // Normal path: a 3-second toast is shown, then the call is prepared at
                        // once from the link with the parsed mute settings and CallSource LinkUrl.
                        App.ShowToast(FenmeVex.View.Utils.Res.GetString("PrepareMakecall"), 3000);
                        UIPrepareMakeCallInfo uIPrepareMakeCallInfo = new UIPrepareMakeCallInfo()
                        {
                            DialNumber = callNumber,
                            DialType = UIDialType.AudioVideo,
                            IsScheduledMeetingControl = false,
                            CallSessionMode = UICallSessionMode.CallOnly,
                            AnonymousCall = false,
                            MuteMic = micMute,
                            MuteVideo = cameraMute,
                            CallSource = ParticipateMeetingEnum.LinkUrl,

                        };
                        CallService.GetService().StartPrepareToMakeCall(uIPrepareMakeCallInfo);
                        log.Info("Scheme call----------- normal");
                    }

                    //2019-07-25 ARC-346
                    //不管登录匿名还是正常登录进会，SDK层都要做镜像处理
                    VideoService.GetService().SetLocalPreviewFlipping(VideoCaptureOrdinalManaged.PRIMARY, VideoService.GetService().IsLocalPreviewFlip);

                    // The log shows the raw-query flags micMute2 and cameraMute2, not the parsed
                    // micMute and cameraMute values.
                    log.Info("Schemecall-------------callNumber: " + callNumber + "  micMute: " + micMute2 + "  videoMute: " + cameraMute2);
                }
                else
                {

                    log.Warn("Schemecall------------- number is null or empty");
                }

                log.Info($"SchemeCall,mIsLoginSuccessed:{AccountService.GetService().IsLoginSuccessed}");
                // If not logged in, a null config or an unshown privacy policy sets isPrivacing,
                // the login window opens and the privacy flow starts. If logged in, the anonymous
                // call is started directly.
                if (!AccountService.GetService().IsLoginSuccessed)
                {
                    if ((DatabaseService.GetService().CustomConfig?.haveShowedPrivacyPolicy ?? false) == false)
                    {
                        // While this flag is set, NotifyIconShow does not bring up the login
                        // window.
                        isPrivacing = true;
                    }
                    OpenLoginWindow(null,false);
                    ShowPrivacy();
                }
                else
                {
                    
                    mLoginWindow.StartAnonymousCall_Click();
                }

            }));

        }

        /// <summary>
        /// 匿名入会
        /// </summary>
        public async void ShowPrivacy()
        {
            // async void: polls every 100 ms with no time limit until the login window has loaded,
            // then opens the privacy window, whose callback starts the anonymous call.
            while (!(LoginWindow?.IsLoaded ?? false))
            {
                log.Info("wait for LoginWindow loaded");
                await Task.Delay(100);
            }
            ShowPrivacyWindow(s =>
            {
                mLoginWindow.StartAnonymousCall_Click();
            },null);
           
        }

        private void endCallExecute()
        {
            // Ends the current call through the session view model with fixed arguments;
            // CallSessionVM must be non-null here.
            ViewModelLocator.Instance.CallSessionVM.endCallExecute("STATE:200", false);
        }

        public void AnonymousCallNotify(string anonStr)
        {
            // Runs on the dispatcher. The anonymous link text is always stored; when not logged
            // in, the login window takes it from there.
            log.Info("AnonymousCallNotify anonStr: " + anonStr);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {

                //匿名登录
                AccountService.GetService().AnonymousFulllStr = anonStr;

                if (!AccountService.GetService().IsLoginSuccessed)
                {
                    mLoginWindow.AnonymousCallNotify();
                }
                else
                {
                    //服务器可能发多次过来，第一次保存值，第二次以及后面以忽略作为处理
                    if (ContentOnlyWindow == null && CallSessionWindow == null)
                    {
                        string anonymousCode = StringHandle.AnalysisCommon(anonStr, "code=");
                        // The call is prepared only when the code= value is not empty; otherwise
                        // the notification only updates AnonymousFulllStr.
                        if (anonymousCode != string.Empty)
                        {
                            AccountService.GetService().AnonymousCodeStr = anonymousCode;
                            //通过资源文件获取提示消息
                            App.ShowToast(FenmeVex.View.Utils.Res.GetString("PrepareMakecall"), 3000);
                            UIPrepareMakeCallInfo uIPrepareMakeCallInfo = new UIPrepareMakeCallInfo()
                            {
                                DialNumber = anonymousCode,
                                DialType = UIDialType.AudioVideo,
                                IsScheduledMeetingControl = false,
                                CallSessionMode = UICallSessionMode.CallOnly,
                                AnonymousCall = true,
                                CallSource = ParticipateMeetingEnum.LinkUrl,
                            };
                            CallService.GetService().StartPrepareToMakeCall(uIPrepareMakeCallInfo);
                        }
                    }
                }
            }));
        }

        public void onCallErrorClean()
        {
            // Logged in: the cached upgrade check result is shown through updateVersionInfo. It is
            // then reset to null and UNSPECIFIC_ERROR so the same result is shown once.
            log.Info("---===---: call error clean, mAnonymousLogin: " + AccountService.GetService().AnonymousLogin.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                //匿名登录下不弹出升级窗口
                if (!AccountService.GetService().IsLoginSuccessed)
                {
                    return;
                }
                VersionResponse vr = UpgradeService.GetService().LastVersionResponse;
                RestAPIResults result = UpgradeService.GetService().LastVersionResult;
                updateVersionInfo(vr, result);
                UpgradeService.GetService().LastVersionResponse = null;
                UpgradeService.GetService().LastVersionResult = RestAPIResults.UNSPECIFIC_ERROR;
            }));
        }
    }
}
