/*
 * Partial UI-state class that drives logout, a queue of popup tips, version-check handling with
 * upgrade and privacy windows, a timed ringtone, device-config intake, the re-login prompt, REST
 * login results and the saving of auto-recall data. Popup tips share the mNotify list: only its
 * head is open, and each close hands the display to the next entry with a shortened timeout.
 * updateVersionInfo runs from startup and from Logout, and ends by either triggering auto login or
 * calling ShowPrivacyWindow, which invokes the stored auto-login action when the privacy window is
 * skipped. Windows such as privacyWindow, mUpgradeWindow, mStatistics and ringTimer are created
 * lazily and then reused.
 */
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.View.PopupWindows;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Threading;
using WinXYSDK;

#pragma warning disable 1591

namespace FenmeVex
{
    /// <summary>
    /// 浜や簰閫昏緫鍜岀晫闈㈢晫鍙互鐩戝惉鐨勬帴鍙?
    /// </summary>
    internal partial class AppUIState
        : INemoServiceObserver
        , INativeMediaCallbacks
        , ILogUploaderCallbacks
        , IRestAPICallBacks
        , IDatabaseMgrCallbacks
        , IAccessMgrCallbacks
        , IWinXYSDKCallbacks
        , IWhiteboardMgrCallbacks
        , IAnnotationMgrCallbacks
    {
        #region 鐧诲綍鐣岄潰杩愯浜や簰
        /// <summary>
        /// Undoes a successful login: clears account flags, tears down either the anonymous session
        /// or the main windows, resets the login view model and stored auto-login data, and routes
        /// back to the conferences page. It then replays the cached version check so the login
        /// screen gets the same upgrade and privacy handling as at startup.
        /// </summary>
        public void Logout()
        {
            log.Info($"---===---: logout, mAnonymousLogin: {AccountService.GetService().AnonymousLogin.ToString()}");
            // A second call, or a call before login, returns here, so the teardown below runs once
            // per successful login.
            if (!AccountService.GetService().IsLoginSuccessed) return;
            //update account login
            StringDbManager.GetInstance().UpdateAccountStatus(AccountService.GetService().LoginResponse?.indentity, null);
            AccountService.GetService().IsLoginSuccessed = false;
            //鍦ㄧ嚎璁よ瘉鐧诲綍
            AccountService.GetService().IsThirdAuth = false;
            AccountService.GetService().MyCloudMeetingRoom = null;
            // Anonymous sessions end through AnonymousLogout and leave the main windows open.
            // Named accounts close the main control and meeting manager windows and reset the
            // About data instead.
            if (AccountService.GetService().AnonymousLogin)
            {
                AccountService.GetService().AnonymousLogout();
            }
            else
            {
                AccountService.GetService().IsSchemeCallAutoLogin = false;
                //鍏抽棴涓荤晫闈?
                this.CloseMainControlWindow();
                this.CloseMeetingManagerWindow();
                ViewModelLocator.Instance.AboutVM.ResetData();
            }
            AccountService.GetService().IsLxLogin = false;
            DatabaseService.GetService().InitPrefixService();

            // The login window's DataContext must be a LoginViewModel; any other type makes this
            // cast throw.
            var lvm = (LoginViewModel)this.LoginWindow.DataContext;
            // History entry 0 is deleted only for users whose AccountType is 1.
            if (lvm.CurrentUsersInfo?.AccountType == 1)
            {
                lvm.DeleteHistory(0);
            }
            lvm.RealLoginMode = LoginType.AccountPasswordLogin;
            // The haveLogout flag is set before UpdateQRloginConfig so the stored QR login config
            // records the logout.
            lvm.QRscanloginConfig.haveLogout = true;
            AccountService.GetService().UpdateQRloginConfig(lvm.QRscanloginConfig);
            AccountService.GetService().AnonymousLogin = false;
            ConfigService.GetService().UpdatePwdWillExpireHintForExit();
            // Clearing the login path and every saved auto-login entry stops the next start from
            // signing in on its own.
            AccountService.GetService().SetLoginPath(string.Empty, string.Empty, false);
            AccountService.GetService().DelteAllUserLoginAutoInfo();
            MainWindowLabel = MainWindowRoute.ConferencesPage;
            NemoServiceFactory.getNemoService()?.ResetData();
            ConfigService.GetService().LocalSetting = null;

            // Runs only when no upgrade window exists or it is hidden. It feeds the last cached
            // response and result back into updateVersionInfo, which can open the upgrade window
            // or, when UpgradeCheckAuto is set, the privacy window.
            if (mUpgradeWindow == null || mUpgradeWindow.Visibility == Visibility.Hidden)
            {
                var v = UpgradeService.GetService().LastVersionResponse;
                var e = UpgradeService.GetService().LastVersionResult;
                getIntance().updateVersionInfo(v, e);
            }
        }
        #region Notify

        /// <summary>
        /// On the detach-screen and share-screen pages the tip is anchored to ctl, either passed in
        /// or looked up, and nothing is shown if that is null. On other pages it is anchored to
        /// MainControlWindow. When needShowTimeout is false, OnPrepareMakeCallTimeOut becomes the
        /// timeout callback; when true, no callback is attached. For example, a default call shows
        /// the text and, when it times out, a 3000 ms timeout tip follows with needShowTimeout
        /// true, which ends the chain.
        /// </summary>
        public void ShowNotfiytip(string c, int winWidth = 250, int timeout = 6000, bool needShowTimeout = false, System.Windows.Controls.Control ctl = null)
        {
            if (ctl == null)
            {
                // GetShowTipControl returns a control only on the share-screen and add pages. On
                // DetachScreenPage without an explicit ctl, the tip is dropped.
                ctl = GetShowTipControl();
            }
            if (this.ConfPageLabel == ConfPageRoute.DetachScreenPage || this.ConfPageLabel == ConfPageRoute.ConfShareScreen)
            {
                if (ctl != null)
                {
                    if (needShowTimeout)
                    {
                        popupNotify(c, ctl, winWidth, timeout, null, disableParentWin: true);
                    }
                    else
                    {
                        popupNotify(c, ctl, winWidth, timeout, OnPrepareMakeCallTimeOut, disableParentWin: true);
                    }
                }
            }
            else
            {
                if (needShowTimeout)
                {
                    popupNotify(c, MainControlWindow, winWidth, timeout, null, disableParentWin: true);
                }
                else
                {
                    popupNotify(c, MainControlWindow, winWidth, timeout, OnPrepareMakeCallTimeOut, disableParentWin: true);
                }
            }
        }

        /// <summary>
        /// 鑾峰彇鏄剧ず鎻愮ず淇℃伅鐨剆elf,鐩墠缁熶竴鏀惧湪绗竴涓狅紝鍦ㄦ柊send weback鐨勬欢鍔ㄦ們鐩樺悗浼氳繘鍏ュ叾绗簩涓?
        /// </summary>
        public System.Windows.Controls.Control GetShowTipControl()
        {
            // FindChild searches MainControlWindow for a named child element; FirstOrDefault
            // yields null when none is found, and the caller must handle that.
            System.Windows.Controls.Control beLocatedPopupNotifyInControlWindow = null;
            if (this.ConfPageLabel == ConfPageRoute.ConfShareScreen)
            {
                var child = AppUtils.FindChild<System.Windows.Controls.ComboBox>(MainControlWindow, "comboCallHistory");
                var comboCallHistory = child?.FirstOrDefault();
                beLocatedPopupNotifyInControlWindow = comboCallHistory;
            }
            else if (this.ConfPageLabel == ConfPageRoute.ConfAddPage)
            {
                var child = AppUtils.FindChild<System.Windows.Controls.ListBox>(MainControlWindow, "ListBoxHistory");
                var listBoxHistory = child?.FirstOrDefault();
                beLocatedPopupNotifyInControlWindow = listBoxHistory;
            }
            return beLocatedPopupNotifyInControlWindow;
        }

        private void OnPrepareMakeCallTimeOut()
        {
            // FindResource throws if the resource key is missing from the application resources.
            var content = (string)System.Windows.Application.Current.FindResource("PrepareMakecallTimeOut");
            // Passing true for needShowTimeout attaches no callback, so this follow-up tip cannot
            // trigger itself again.
            ShowNotfiytip(content, 250, 3000, true);
        }

        /// <summary>
        /// 褰揚opupNotify鍏抽棴鏃舵鏌ユ槸鍚︽湁缁х画灞曠幇鐨勶紱
        /// 姣忔鑷冲皯鍙睍绀?000ms;
        /// </summary>
        private void OnPopupNotifyUnloaded(object sender, EventArgs e)
        {
            // The queue work is posted asynchronously to the UI dispatcher, and all access to
            // mNotify happens under its lock.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                lock (mNotify)
                {
                    // The list may already have been cleared by popupNotify, so an empty list
                    // means there is nothing to advance.
                    if (mNotify.Count == 0)
                    {
                        return;
                    }
                    // Index 0 is the notify that just closed. The loop shortens each remaining
                    // notify to at most 2000 ms and opens them in order, stopping at the first one
                    // that reports IsOpen. For example, with [A 6000, B 6000, C 3000], closing A
                    // removes it, trims B to 2000 and opens B; C keeps 3000 until B closes.
                    mNotify.RemoveAt(0);
                    foreach (var tmp in mNotify)
                    {
                        if (tmp.Timeout > 2000)
                        {
                            tmp.UpdateTimeout(2000);
                        }

                        tmp.Open();
                        if (tmp.IsOpen)
                        {
                            break;
                        }
                    }
                }

            }));
        }
        /// <summary>
        /// 褰揚opupNotify杞藉叆鍚庤Е鍙戯紱
        /// 濡傛灉妯＄硦娑堟伅闅愯棌锛屾煡鐪嬫槸鍚﹂渶瑕佷慨鏀圭獥鍙ｆ樉绀烘浣嶇疆
        /// </summary>
        public void OnPopupNotifyloaded()
        {
            if (CallSessionWindow == null || CallSessionWindow.IsActive)
            {
                return;
            }
            return;
        }

        /// <summary>
        /// Builds one PopupNotify and queues it in mNotify. Nothing is shown or queued when
        /// parentWin is null or the call window mode is not NormalWindow. A new notify opens
        /// immediately only if it is the sole entry; otherwise it waits and the currently shown
        /// head is cut to at most 2000 ms so the backlog drains.
        /// </summary>
        public void popupNotify(string content, FrameworkElement parentWin, int winWidth = 250, int timeout = 6000,
            PopupNotify.OnTimeOutCallBack cb = null, int fontSize = 14, double opacity = 0.8,
            bool disableParentWin = false, bool showImg = false,
            string imgSource = "", int mSpecialOffsetY = -1)
        {
            PopupNotify notify = new PopupNotify();
            // The Closed handler is attached before queueing so every notify advances the queue
            // when it closes.
            notify.Closed += OnPopupNotifyUnloaded;
            notify.IsTopmost = false;
            if (parentWin != null)
            {
                if (BaseCallViewModel<ICallSessionView>.WindowShowMode != WindowMode.NormalWindow)
                {
                    log.Warn($"popupNotify: WindowShowMode is Not normalWindow");
                    return;
                }

                // Only the showImg overload passes imgSource and mSpecialOffsetY; otherwise the
                // shorter SetParameter overload supplies its own defaults for those.
                if (showImg)
                {
                    notify.SetParameter(content, parentWin, winWidth, timeout, cb, fontSize, opacity,
                        disableParentWin, showImg, imgSource, mSpecialOffsetY);
                }
                else
                {
                    notify.SetParameter(content, parentWin, winWidth, timeout, cb, fontSize, opacity,
                        disableParentWin);
                }

                lock (mNotify)
                {
                    // A head that is not open marks the list as stale, so the whole list is
                    // dropped and the new notify becomes the only entry and opens. For example, [A
                    // closed] plus new N gives [N], and N opens at once.
                    if (mNotify.Count > 0 && !mNotify[0].IsOpen)
                        mNotify.Clear();
                    mNotify.Add(notify);
                    if (mNotify.Count == 1)
                    {
                        notify.Open();
                    }
                    else
                    {
                        // For example, if head A has 6000 ms left and B arrives, A is trimmed to
                        // 2000 ms and B opens when A's Closed handler runs.
                        if (mNotify[0].Timeout > 2000)
                        {
                            mNotify[0].UpdateTimeout(2000);
                        }
                    }
                }
            }
        }

        #endregion Notify

        /// <summary>
        /// 鏇存柊鐗堟湰淇℃伅
        /// </summary>
        public void updateVersionInfo(VersionResponse version, RestAPIResults err)
        {
            // 绛夊緟鐧诲綍涓柇
            if (CallService.GetService().EndCallForLinkJoinMeeting)
                return;
            // The upgrade handling runs only when the debug config enables it; the auto-login and
            // privacy step below runs either way.
            if (ConfigService.GetService().DebugConfig.upgradeEnable)
            {
                // A null response or an empty versionName counts as a failed check: the REST error
                // is logged and the NotifyIconClose handler is called directly with null sender
                // and args.
                if (version == null || string.IsNullOrEmpty(version.versionName))
                {
                    log.Error($"updateVersionInfo version is null, error: {err.ToString()}");
                    getIntance().NotifyIconClose(null, null);
                }
                else if (UpgradeService.GetService().CheckNewVersionExists(version?.versionName))
                {
                    // The URL and name are stored before the mandatory check so the upgrade window
                    // reads the newest values.
                    UpgradeService.GetService().LatestVersionUrl = version.appUrl;
                    UpgradeService.GetService().LatestVersionName = version.versionName;
                    log.Info($"updateVersionInfo latest version url is {UpgradeService.GetService().LatestVersionUrl} version name is {UpgradeService.GetService().LatestVersionName}");

                    // When CheckMiniSupportVersion reports the running build below
                    // minSupportVersion, MandatoryUpgrade is set and the upgrade dialog is shown
                    // modally.
                    if (UpgradeService.GetService().CheckMiniSupportVersion(version.minSupportVersion))
                    {
                        UpgradeService.GetService().MandatoryUpgrade = true;
                        log.Info("mandatory upgrade found. logout");
                        // The upgrade window is rebuilt when it is not loaded or is owned by a
                        // window other than mMainCtlWindow, closing any old instance first.
                        if (mUpgradeWindow?.IsLoaded != true || mUpgradeWindow?.Owner != mMainCtlWindow)
                        {
                            CloseUpgradeWindow(false);
                            UpgradeWindow.Init();
                        }

                        if (mUpgradeWindow != null)
                        {
                            ((UpgradeViewModel)UpgradeWindow.DataContext).State = UpgradeState.E_MANDATORY_UPGRADE;
                            mUpgradeWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                            // ShowDialog blocks this method until the dialog closes; only after
                            // that do the release note and OpenUpgradeWindow run.
                            mUpgradeWindow.ShowDialog();
                        }
                    }

                    UpgradeService.GetService().ReleaseNote = version.releaseNote;
                    OpenUpgradeWindow(false);
                }
                else
                {
                    log.Error($"updateVersionInfo checkNewVersionExists failure, Rest result: {err.ToString()}");
                }
            }

            log.Info($"mUpgradeCkeckAuto value:{UpgradeService.GetService().UpgradeCheckAuto}");
            // If triggerAutoLogin reports that auto login started, the privacy window is skipped.
            if (UpgradeService.GetService().UpgradeCheckAuto)
            {
                //鑻ヨЕ鍙戜簡鑷姩鐧诲綍锛屼笉寮瑰嚭闅愮澹版槑绐椾綋
                if (!((LoginViewModel)this.LoginWindow.DataContext).triggerAutoLogin())
                {
                    ShowPrivacyWindow(null, null);
                }
            }
            // The flag is cleared on every call, so the auto-login and privacy step runs at most
            // once per automatic check.
            UpgradeService.GetService().UpgradeCheckAuto = false;
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher. If the privacy policy was already shown, the
        /// user is logged in, this is a private-cloud build, or the manager disables the protocol
        /// window, any open privacy window is cancelled and closed. The action is then stored in
        /// mActionAutoLogin and invoked with para at once. Otherwise the agreement window opens,
        /// and the action is not invoked here.
        /// </summary>
        public void ShowPrivacyWindow(Action<string> actionAfterShowPrivacy, string para)
        {
            // 涓嶇鐧诲綍鐣岄潰鏄惁宸茬┛閫忥紝鏄惁鑳藉脊鍑洪殣绉佺獥鍙?dispatcher鍒ら敊锛屾妸閫昏緫灏佽涓€涓嬮兘鍒ゆ柇
            Application.Current.Dispatcher.Invoke(() =>
            {
                //灏忓崕鍙帾鎴浘锛宲olicy绠＄悊鍏抽棴鍚庵€愯瘞灞曠ず鐨勬槸瀹界増鏈€戯紝鏀规垚鐀庣増鏈紝浣跨敤浜品sWindow1,杩欓噷淇濇寔濮旀墭涓伙紝浣跨敤IsVisibleChanged鏋氫妇鍑嗙‘
                if (//已经弹过隐私窗口，不再弹窗
                    DatabaseService.GetService().CustomConfig?.haveShowedPrivacyPolicy == true ||

                    //已经自动登录&重连.不再弹窗
                    AccountService.GetService().IsLoginSuccessed ||

                    //鑾峰彇鐗堟湰閿欒鍚堢害鐗堟湰锛屼笉璇诲彇璁剧疆鏄惁鍚姩涓虹┛閫忕獥鍙?
                    VersionUtil.IsPrivateCloudVersion() ||

                    !FenmeVex.View.Utils.AppUIManager.GetManager().IsShowProtocolPrivacyWindow
                )
                {
                    if (privacyWindow != null)
                    {
                        privacyWindow.Cancel();
                        privacyWindow.Close();
                    }
                    mActionAutoLogin = actionAfterShowPrivacy;
                    mActionAutoLogin?.Invoke(para);
                    return;
                }

                OpenPrivacyServiceAgreementWindow(para);
            });
        }

        /// <summary>
        /// A single PrivacyServiceAgreementWindow is created once and reused, but actionPara is
        /// refreshed on every call.
        /// </summary>
        private void OpenPrivacyServiceAgreementWindow(string para)
        {
            if (privacyWindow == null)
            {
                privacyWindow = new PrivacyServiceAgreementWindow(para);
            }
            privacyWindow.actionPara = para;

            //绉佹湁鍖栦笉寮瑰嚭闅愮澹版槑
            if (LoginWindow?.IsLoaded == true && privacyWindow.Owner == null)
            {
                privacyWindow.Owner = LoginWindow;
            }
            else
            {
                log.Error($"LoginWindow is not loaded");
                privacyWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // LoginWindow_VisibilityChanged鍥犳椿鍔ㄥ璁よ瘉閲嶆柊瑙﹀彂鍚庨噸澶嶆墭绠″脊绐楋紙涓嶅簲璇ュ紓姝ュ脊鍑猴級銆傛垜鍐嶅垽鏂竴涓?
            if (privacyWindow.Visibility != Visibility.Visible)
            {
                privacyWindow.ShowDialog();
            }
        }

        #region ring to insert meeting
        /// <summary>
        /// Plays ring.wav and starts a 60-second DispatcherTimer, created on first use. Its Tick
        /// calls StopPlayRing, so a ring lasts at most 60 seconds unless stopped sooner.
        /// </summary>
        public void StartPlayRing()
        {
            AudioService.GetService().StartPlayRing("ring.wav");

            if (ringTimer == null)
            {
                ringTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(60) };
            }
            ringTimer.Start();
            ringTimer.Tick += (object sender, EventArgs args) =>
            {
                this.StopPlayRing();
            };
        }

        /// <summary>
        /// Requires that StartPlayRing has already created ringTimer; otherwise ringTimer is null
        /// here and Stop throws.
        /// </summary>
        public void StopPlayRing()
        {
            ringTimer.Stop();
            AudioService.GetService().StopPlayRing();
        }
        #endregion
        #endregion

        public void ShowStatisticsWindow()
        {
            // One WindowStatistics instance is created on first use and shown again on later
            // calls.
            if (mStatistics == null)
            {
                mStatistics = new WindowStatistics();
            }
            mStatistics.Show();
        }

        public void AnswerCall(CallSession callSession, bool isIncomingcall = false)
        {
        }

        public void RejectCall(string reason, int callIndex, string callUrl, string number = "", bool isIncoming = false, bool isEndMeeting = false)
        {
        }

        private void DefaultDeviceChangedIncall(MediaDevEventParamManaged evtParam)
        {
        }

        #region 杩滅珯鐗瑰緛

        /// <summary>
        /// Copies server-sent device settings into ClientConfigs, MainViewModel and LayoutService,
        /// then stores the whole object through SetDeviceConfig. This happens even when
        /// devConfig.config is null; only a null devConfig is ignored.
        /// </summary>
        private void onDeviceConfig_priv(DeviceConfigs devConfig)
        {
            if (devConfig != null)
            {
                if (devConfig.config != null)
                {
                    AccountService.GetService().ClientConfigs.enableNotDisturbIncall = devConfig.config.noDisturbIncall;
                    AccountService.GetService().ClientConfigs.enableNotDisturbInHosting = devConfig.config.noDisturbInHosting;
                    AccountService.GetService().ClientConfigs.enableCallRecovery = devConfig.config.enableCallRecovery;
                    AccountService.GetService().ClientConfigs.showCallRecovery = devConfig.config.showCallRecovery;
                    if (devConfig.config.autoAnswer != null)
                    {
                        // autoAnswer "0" disables and "1" enables auto answer; "2" and any other
                        // value leave the current setting unchanged.
                        if (devConfig.config.autoAnswer == "0")
                        {
                            AccountService.GetService().ClientConfigs.enableAutoAnswer = false;
                        }
                        else if (devConfig.config.autoAnswer == "1")
                        {
                            AccountService.GetService().ClientConfigs.enableAutoAnswer = true;
                        }
                        else if (devConfig.config.autoAnswer == "2")
                        {
                        }
                    }
                    if (devConfig.config.allowNemoNumberCall != null)
                    {
                        devConfig.config.allowNemoNumberCall.Replace(" ", "");
                        if (!string.IsNullOrEmpty(devConfig.config.allowNemoNumberCall))
                        {
                            try
                            {
                                // int.Parse throws on non-numeric or out-of-range text, and the
                                // catch logs it. For example, "3" sets CanBeCalledIndex to 3, "-1"
                                // leaves it unchanged, and "abc" is only logged.
                                int index = int.Parse(devConfig.config.allowNemoNumberCall);
                                if (index >= 0)
                                {
                                    MainViewModel.GetInstance().CanBeCalledIndex = index;
                                }
                            }
                            catch
                            {
                                log.Error("allowNemoNumberCall: " + devConfig.config.allowNemoNumberCall + " is invalid.");
                            }
                        }
                    }
                    AccountService.GetService().ClientConfigs.enableWhiteboard = devConfig.config.enableWhiteboard;
                    // mediaConfig is a JSON string; when it does not deserialize to MediaConfigs,
                    // only the receive-resolution cap is reset to P720.
                    MediaConfigs mediaConfig = JsonUtil.toObject(devConfig.config.mediaConfig, typeof(MediaConfigs)) as MediaConfigs;
                    if (mediaConfig != null)
                    {
                        // Trim makes whitespace-only values count as empty, so both resolutions
                        // fall back to 1280_720.
                        if (string.IsNullOrEmpty(mediaConfig.pvtxResolution?.Trim()))
                            mediaConfig.pvtxResolution = "1280_720";
                        if (string.IsNullOrEmpty(mediaConfig.pvrxResolution?.Trim()))
                            mediaConfig.pvrxResolution = "1280_720";
                        LayoutService.GetService().UpdateMaxRecvReslution(mediaConfig.pvrxResolution);
                        LayoutService.GetService().UpdateMaxRecvCount(mediaConfig.pvrxMaxRecvStream);
                        // The normalized object is serialized back, so the stored config carries
                        // the filled-in default resolutions.
                        devConfig.config.mediaConfig = JsonUtil.toJson(mediaConfig);
                    }
                    else
                    {
                        LayoutService.GetService().MaxRecvReslution = VideoResolution.P720;
                    }
                }
                ConfigService.GetService().SetDeviceConfig(devConfig);
            }
        }

        /// <summary>
        /// Treats d as milliseconds after 1970-01-01, which TimeZone.CurrentTimeZone first shifts
        /// to local time. For example, d = 60000 gives one minute after that shifted epoch. The
        /// MinValue start is always overwritten.
        /// </summary>
        private DateTime ConvertIntDateTime(double d)
        {
            DateTime time = DateTime.MinValue;
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            time = startTime.AddMilliseconds(d);
            return time;
        }
        #endregion

        public void ShowReloginForInvalidSk()
        {
            // Builds a new ReLoginWindow on the UI thread each time; it is owned and centred on
            // MainControlWindow only while that window is open.
            RunOnUIThread(() =>
            {
                var window = new ReLoginWindow();
                if (MainControlWindow != null && !MainControlWindow.IsClosed)
                {
                    window.Owner = MainControlWindow;
                    window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                else
                {
                    window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                var viewModel = (ReloginViewModel)window.DataContext;
                viewModel.LeftBtnVisible = Visibility.Visible;
                viewModel.HintTitle = Res.GetString("OfflineTitle");
                viewModel.Message = Res.GetString("OfflineMessage");
                viewModel.LeftBtnText = Res.GetString("CommonTextOk");
                viewModel.RightBtnText = Res.GetString("PasswordPolicyReLogin");
                // Both buttons close the main control window and this prompt before opening the
                // login window. The right button additionally passes true as OpenLoginWindow's
                // second argument.
                window.LeftBtnClickedEvent += () =>
                {
                    CloseMainControlWindow();
                    window.Close();
                    OpenLoginWindow();
                };
                window.RightClickedEvent += () =>
                {
                    CloseMainControlWindow();
                    window.Close();
                    OpenLoginWindow(null, true);
                };
                window.Show();
            });
        }

        #region IRestAPICallBacks
        [System.Obsolete("更新为AccessServerService.AccessServerWsConnChanged")]
        private void onAccessServerConnChanged_priv(WSConnectionStatus status)
        {

        }

        /// <summary>
        /// On success, the login window is hidden only when a response object came with the result.
        /// The anonymous-phone flag moves into AnonymousNeedCall and is reset. Per-identity mic,
        /// camera and local settings are loaded. Whatever the result, both the login view model and
        /// the window receive it.
        /// </summary>
        private void onRestLoginResult_priv(RestAPIResults result, Object resp = null)
        {
            if (result == RestAPIResults.Success)
            {
                if (resp != null) mLoginWindow.Hide();
                // 匿名入会（短信验证码）登录后：推送连上时拨打输入的会议号，同匿名登录
                AccountService.GetService().AnonymousNeedCall = AnonymousPhoneCall;
                AnonymousPhoneCall = false;
                var canOpenMainWindow = false;
                UpdateMicCameraState(AccountService.GetService().LoginResponse?.indentity);
                ConfigService.GetService().LocalSetting = StringDbManager.GetInstance().GetLocalSetting(AccountService.GetService().LoginResponse?.indentity);

                // An active upgrade window, such as the mandatory dialog, stops the main window
                // from opening and meetings from resuming.
                if (mUpgradeWindow != null)
                    canOpenMainWindow = mUpgradeWindow.IsActive;

                if (!canOpenMainWindow && AccountService.GetService().IsLoginSuccessed)
                {
                    OpenMainControlWindow();
                    meetingResume();
                }
            }

            var loginntity = (LoginViewModel)mLoginWindow.DataContext;
            loginntity.onLoginResult(result, resp);
            mLoginWindow.onLoginResult(result);
        }

        /// <summary>
        /// Reads the stored LocalAppSetting for the identity and applies its preview flip to the
        /// normal capture device; the lookup must return a non-null setting.
        /// </summary>
        private void UpdateMicCameraState(string identity)
        {
            LocalAppSetting localAppSetting = StringDbManager.GetInstance().GetLocalAppSetting(identity);

            VideoService.GetService().IsLocalPreviewFlip = localAppSetting.DefaultMicCameraConfig.LocalVideoPreviewFlipping;

            VideoService.GetService().SetLocalPreviewFlipping(VideoCaptureOrdinalManaged.Normal, VideoService.GetService().IsLocalPreviewFlip);

            //鐧诲綍缂栧彿lower is  higher
            if (string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("autoVideoMute")))
                CallService.GetService().InCallVideoMute = localAppSetting.DefaultMicCameraConfig.IsSettingDisableCamera;
            if (string.IsNullOrEmpty(AccountService.GetService().NameValueCollection.Get("autoAudioMute")))
                CallService.GetService().InCallMicMute = localAppSetting.DefaultMicCameraConfig.IsSettingDisableMic;

        }

        /// <summary>
        /// On success, AnonymousNeedCall is set to true, but the main window and login callbacks
        /// run only when IsLxLogin is set. Mic and camera state load only when an identity is
        /// present. On failure, the error hint shows, loading stops, and only the view model
        /// receives the result.
        /// </summary>
        private void onRestAnonLoginResult_priv(RestAPIResults result)
        {
            if (result == RestAPIResults.Success)
            {
                mLoginWindow.Hide();
                AccountService.GetService().AnonymousNeedCall = true;
                if (AccountService.GetService().IsLxLogin)
                {
                    this.OpenMainControlWindow();
                    var loginntity = (LoginViewModel)mLoginWindow.DataContext;
                    loginntity.onLoginResult(result, null);
                    mLoginWindow.onLoginResult(result);
                }
                if (!string.IsNullOrEmpty(AccountService.GetService().LoginResponse?.indentity))
                {
                    UpdateMicCameraState(AccountService.GetService().LoginResponse?.indentity);
                }
                ConfigService.GetService().LocalSetting = StringDbManager.GetInstance().GetLocalSetting(AccountService.GetService().LoginResponse?.indentity);
            }
            else
            {
                SetAnonymousCallErrorHint(true);
                mLoginWindow.HideLoading();
                var loginntity = (LoginViewModel)mLoginWindow.DataContext;
                loginntity.onLoginResult(result, null);
            }
        }

        private void ParseCommonStr(string commonStr)
        {
        }
        #endregion

        private void Action_Camera()
        {
            // Video mute on the active call and the normal camera follow InCallVideoMute together;
            // ActiveCallSession must be non-null here.
            if (CallService.GetService().InCallVideoMute)
            {
                VideoService.GetService().SetVideoMute(CallService.GetService().ActiveCallSession.mCallIndex, true);
                VideoService.GetService().StopCamera(VideoCaptureOrdinalManaged.Normal);
            }
            else
            {
                VideoService.GetService().SetVideoMute(CallService.GetService().ActiveCallSession.mCallIndex, false);
                VideoService.GetService().StartCamera(VideoCaptureOrdinalManaged.Normal);
            }
        }

        #region IWinXYSDKCallbacks

        /// <summary>
        /// 鎽勫儚澶村紑鍏崇姸鎬佹敼鍙樼洃鍚摼璺畬鍠?
        /// </summary>
        public bool getLoginVideoConfig()
        {
            // Without a login window, camera-disabled is reported as false.
            return mLoginWindow?.DisableCameraChecked() ?? false;
        }
        /// <summary>
        /// 楹﹀厠椋庡紑鍏崇姸鎬佹敼鍙樼洃鍚摼璺畬鍠?
        /// </summary>
        public bool getLoginMicConfig()
        {
            // Without a login window, mic-disabled is reported as false.
            return mLoginWindow?.DisableMicChecked() ?? false;
        }

        public void onWhiteboardStateChanged()
        {
        }
        #endregion

        #region ILogUploaderCallbacks
        public void onContentSendLargeDelayDetected(long sendDelay)
        {
            log.Info("onContentSendLargeDelayDetected " + sendDelay);
        }
        #endregion

        #region dualstream state chage
        private void onDualStreamStateChanged_priv(int callIndex, DualStreamStateManaged state,
            DualStreamModeManaged mode, String reason)
        {
        }
        #endregion

        /// <summary>
        /// Records the current call in the shared AutoRecallInfo and persists it. Nothing is
        /// recorded when call recovery is disabled or when the selected device number equals either
        /// literal below.
        /// </summary>
        private void updateDBAutoRecallInfo(CallInfoPureManaged callInfo)
        {
            if (!AccountService.GetService().ClientConfigs.enableCallRecovery)
            {
                return;
            }
            if (CallService.GetService().SelectedDevice?.Number == "188188" || CallService.GetService().SelectedDevice?.Number == "288288")
            {
                return;
            }
            // The lock on the shared AutoRecallInfo object keeps all field writes and the database
            // update together as one step.
            lock (DatabaseService.GetService().AutoRecallInfo)
            {
                DatabaseService.GetService().AutoRecallInfo.mCurrentUser = AccountService.GetService().LoginUserInfo.Name;
                DatabaseService.GetService().AutoRecallInfo.mLastIncallTime = DateTime.Now.Ticks;
                // The live id is stored only in NemoLive mode; other modes store an empty string.
                DatabaseService.GetService().AutoRecallInfo.mLiveInfoJson = CallService.GetService().CallSessionMode == UICallSessionMode.NemoLive ? LiveService.GetService().NemoLiveId : string.Empty;
                DatabaseService.GetService().AutoRecallInfo.mVcNumber = callInfo.vcNumber;
                DatabaseService.GetService().AutoRecallInfo.mDisconnectReason = callInfo.disconnectReason;
                // mRecoveryingCall is reset on every update.
                DatabaseService.GetService().AutoRecallInfo.mRecoveryingCall = false;
                DatabaseService.GetService().AutoRecallInfo.mCallType = (int)CallService.GetService().DialType;
                CallInfoManaged info = callInfo;
                // callState is read from the converted CallInfoManaged form of callInfo.
                if (callInfo != null)
                {
                    info = callInfo.Converter();
                }
                DatabaseService.GetService().AutoRecallInfo.mCallState = info.callState;
                log.Info("update auto recall info for call state change:" + JsonUtil.toJson(callInfo));
                DatabaseService.GetService().UpdateAutoRecallInfo(DatabaseService.GetService().AutoRecallInfo);
            }
        }
    }
}
