/*
 * Bridges the network and media SDK callbacks into UI and service state for the application's
 * shared AppUIState object. Most callbacks arrive off the UI thread, so they log first and then
 * marshal their work onto the WPF dispatcher before they touch view models, windows or service
 * singletons. The login path runs in stages: the REST login result fills AccountService and
 * persists auto-login data, the user-profile callback fills profile and settings state, and
 * server-config changes reconnect the access server and schedule a daily error-code download.
 * Audio callbacks reset capture or render devices and report log-upload progress to the upload
 * popup.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using log4net;
using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using FenmeVex.Common;
using FenmeVex.Controls;
using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using UICommons.Model;
using WindowConstants = FenmeVex.Common.WindowConstants;

// ReSharper disable all

#endregion

namespace FenmeVex
{
    /// <summary>
    ///     Class handle all the callback from network SDK, in this callback, it will call function in UI
    ///     Class handle all the click event on UI, in this function, it will call network SDK to do some action
    /// </summary>
    internal partial class AppUIState : INemoServiceObserver,
        WinXYSDK.INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks,
        IDatabaseMgrCallbacks, IAccessMgrCallbacks, WinXYSDK.IWinXYSDKCallbacks, IWhiteboardMgrCallbacks,
        IAnnotationMgrCallbacks
    {
        /* define the action delegate by UI adjust the audio */
        public Action<WinXYSDK.AudioDeviceTypeManaged> OnAudioVolumeChanged;

        /* tray icon */
        private System.Windows.Forms.NotifyIcon mNotifyIcon;

        /// <summary>
        /// Upload popup field; the upload callbacks below reach the popup through PopUploadUC.
        /// </summary>
        private PopupUpload mPopUpload;
        public ScheduledMeetingReminderWindow mScheduledMeetingReminderWindow = null;
        #region Variables

        // reference this object
        private static AppUIState gInstance;

        /* config change notify */
        public PopupNotify confnotifyPop;

        /// <summary>
        /// Holds the most recent one-shot scheduler timer created by SetUpTimer. Each call replaces
        /// it, and keeping the reference here stops the pending timer from being collected before
        /// it fires.
        /// </summary>
        private Timer runSchedulerTimer;

        /// <summary>
        /// Popup field; the callbacks in this file never read or assign it.
        /// </summary>
        private PopupNotify signAnswerPop;
        /// <summary>
        /// Public user login info field; the callbacks in this file never read or assign it.
        /// </summary>
        public UserLoginInfo netSniffUserinfo;

        #endregion

        #region WinXYSDK.INativeMediaCallbacks

        /// <summary>
        /// Marked obsolete; it only logs the three capture flags at warning level.
        /// </summary>
        [Obsolete]
        public void OnAppWindowCaptureState(bool isClosed, bool isOccluded, bool isPaused)
        {
            log.Warn("OnAppWindowCaptureState: isClosed=" + isClosed + ",isOccluded=" + isOccluded + ",isPaused="
                     + isPaused);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }), null);

        }

        public void onAudioDeviceReset(WinXYSDK.AudioDeviceTypeManaged devType, WinXYSDK.AudioDeviceParamManaged devParam)
        {
        }

        /// <summary>
        /// Called when an audio device's volume changes. Changes the app made itself (bySelf) are
        /// dropped, so the UI is only told about changes that came from outside the app.
        /// </summary>
        public void onAudioVolumeChanged(WinXYSDK.AudioDeviceTypeManaged devType, bool bySelf)
        {
                if (bySelf)
                {
                    return;
                }

                // Raised on the dispatcher because OnAudioVolumeChanged subscribers update WPF
                // controls. The null-conditional call makes it a no-op when nobody has subscribed.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    OnAudioVolumeChanged?.Invoke(devType);
                }), null);
        }

        public void onCameraCardHasContent(bool hasContent)
        {
        }

        public void onMediaDeviceChanged(WinXYSDK.MediaDevEventParamManaged evtParam)
        {
        }

        /// <summary>
        /// Handles low-level audio client events. Only a device becoming active or an endpoint
        /// format change leads to action; every other event is just logged.
        /// </summary>
        public void onAudioClientEvent(WinXYSDK.AudioClientEventManaged evt,
            WinXYSDK.AudioDeviceTypeManaged audioDevtype, WinXYSDK.AudioEndpointOrdinalManaged ordinal,
            bool isLoopbackCap)
        {
            log.Info("onAudioClientEvent evt: " + evt + ", ordinal: " + ordinal);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                WinXYSDK.AudioClientEventManaged x = evt;
                switch (x)
                {
                    case WinXYSDK.AudioClientEventManaged.AUDIO_CLIENT_EVENT_DEVICE_STATE_CHANGED_ACTIVE:
                    case WinXYSDK.AudioClientEventManaged.AUDIO_CLIENT_EVENT_ENDPOINT_FORMAT_CHANGED:
                        // Runs on the thread pool so the two-second wait does not block the UI
                        // thread. The wait gives the device time to settle before it is reopened.
                        Task.Run(() =>
                        {
                            Thread.Sleep(2000);
                            // Only a real capture device (not a loopback capture) resets the
                            // capture path. Render devices and loopback captures both reset the
                            // render path for the same ordinal.
                            if (audioDevtype == WinXYSDK.AudioDeviceTypeManaged.AUDIO_DEV_TYPE_CAP && !isLoopbackCap)
                            {
                                AudioService.GetService().ResetAudioCapture(ordinal);
                            }
                            else
                            {
                                AudioService.GetService().ResetAudioRender(ordinal);
                            }
                        });
                        break;
                }
            }));
        }

        public void onMediaDeviceError(WinXYSDK.MediaDevErrorParamManaged errParam)
        {
        }

        public void onMicConnectionStatusChanged(WinXYSDK.MicConnectionStatusManaged statusParam)
        {
            log.Info("onMicConnectionStatusChanged channel: " + statusParam.channel + ", status: " + statusParam.status);
        }

        public void onVideoCaptureEvent(
            WinXYSDK.VideoCaptureDevEventManaged evt,
            WinXYSDK.VideoCaptureDevEventParamManaged param)
        {
        }

        /// <summary>
        /// Reports the end of a log upload. Only audio-engine uploads change the UI: a failed one
        /// is retried, and a successful one marks the upload popup finished. Any exception is
        /// logged and swallowed, so a callback error never reaches the SDK caller.
        /// </summary>
        public void onLogUploadResult(LogType type, bool result, int errorCode)
        {
            try
            {
                log.Info("onLogUploadResult RestAPIResults: " + result + ", errorCode: " + errorCode);
                if (!result && LogType.LOGTYPE_AUDIO_ENGINE == type)
                {
                    // The retry only happens when the AEDumperUpload folder under the app data
                    // path still exists. It is queued at ApplicationIdle priority, so it runs
                    // after pending UI work.
                    if (Directory.Exists(AppPathUtils.GetAppDataPath() + "//AEDumperUpload"))
                    {
                        Application.Current.Dispatcher.BeginInvoke(
                            DispatcherPriority.ApplicationIdle,
                            new Action(()=>
                            {
                                LogService.GetService().UploadAELog(
                                AudioService.GetService().AEDumperUploadPath,
                                LogType.LOGTYPE_AUDIO_ENGINE.ToString());
                            }));
                    }
                }
                if (result && LogType.LOGTYPE_AUDIO_ENGINE == type)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Repeats the outer type check inside the lambda. The captured type is the
                        // same value, so the branch always runs here.
                        if (LogType.LOGTYPE_AUDIO_ENGINE == type)
                        {
                            PopupUpload popUpload = PopUploadUC;
                            popUpload.setFinished();
                        }
                    }), null);
                }
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Forwards upload progress to the popup on the UI thread. Progress for log types other
        /// than the audio engine is logged but not shown.
        /// </summary>
        public void onLogUploadProgress(LogType type, int progress)
        {
            log.Info("onLogUploadProgress: type: " + type + ", progress: " + progress);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (LogType.LOGTYPE_AUDIO_ENGINE == type)
                {
                    PopupUpload popUpload = PopUploadUC;
                    popUpload.setProgress(progress);
                }
                return;
            }), null);
        }

        #endregion

        #region VellaLix.Module.RestAPI.IRestAPICallBack

        /// <summary>
        /// Receives the zone domain. On success with a non-empty domain, the stored server address
        /// is replaced and persisted, unless the user has assigned a domain themselves. The address
        /// info is then applied in both cases.
        /// </summary>
        public void onRestGetZoneDomain(string buf, RestAPIResults result)
        {
            if (result == RestAPIResults.RESTAPI_OK && !string.IsNullOrEmpty(buf))
            {
                if (!DatabaseService.GetService().AddressInfo.isUserAssignDomain)
                {
                    DatabaseService.GetService().AddressInfo.mServerAddress = buf;
                    DatabaseService.GetService().UpdateServerAddress(DatabaseService.GetService().AddressInfo);
                }
                log.Info("onRestGetZoneDomain:" + VellaLix.Utils.Common.JsonUtil.toJson(DatabaseService.GetService().AddressInfo));
                DatabaseService.GetService().SetServerAddressInfo(DatabaseService.GetService().AddressInfo);
            }
            else
            {
                // On failure, production environments treat the missing domain as a login failure.
                // The private login handler is called with a null response, so the login UI reacts
                // as it would to a failed login.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // with sliceb,prd failed no longer login like before
                    if (VellaLix.Utils.ServerManager.GetManager().IsPrdEnv)
                    {
                        // Fire RestLogin failed event
                        onRestLoginResult_priv(result, null);
                    }
                }), null);
            }

            // Runs once, on the first zone-domain reply, whatever its result. The isInit flag is
            // cleared first, so later replies do not repeat the custom-config fetch and the WSS
            // time check.
            if (isInit)
            {
                isInit = false;
                CustomService.GetService().RestGetCustomConfig();
                NetworkService.GetService().RestCheckWssTime();
            }
        }

        /// <summary>
        /// Stores the cloud meeting resource on the UI thread. A response that is not a
        /// CloudMeetingResource (including null) is logged and ignored, and the result code is not
        /// checked.
        /// </summary>
        public void onRestGetMeetingNum(object resp, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var response = resp as CloudMeetingResource;
                if (response == null)
                {
                    log.Warn("onRestGetMeetingNum: resp is null!");
                    return;
                }
                AccountService.GetService().MyCloudMettingResource = response;
            }), null);
        }

        /// <summary>
        /// Applies the default net-test site. When NetTestList has entries, only the first entry is
        /// changed: its site code is cleared and its server set. The server IP is stored on
        /// NetworkService in either case.
        /// </summary>
        public void onRestGetDefaultSite(object resp, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var response = resp as AutonetTestServer;
                if (response == null)
                {
                    log.Warn("onRestGetDefaultSite: resp is null!");
                    return;
                }
                if (NetTestList != null&& NetTestList.Count>0)
                {
                    NetTestList[0].locationOfSitecode = "";
                    NetTestList[0].nettoolserver = response.netTestServer;
                }
                NetworkService.GetService().NetTestServerIp = response.netTestServer;
            }), null);
        }

        /// <summary>
        /// Normalises the login response, then completes login on the UI thread. A plain
        /// LoginResponse is used as is; a ThirdLoginResponse is copied field by field into a new
        /// LoginResponse, with serverUrl and kickedOutPrompt left empty. Any other type leaves
        /// LoginResponse null.
        /// </summary>
        public void onRestLoginResult(object resp, RestAPIResults result)
        {
            AccountService.GetService().LoginResponse = resp as LoginResponse;
            if (AccountService.GetService().LoginResponse == null && resp != null)
            {
                var loginResponse = resp as ThirdLoginResponse;
                if (loginResponse != null)
                {
                    AccountService.GetService().LoginResponse = new LoginResponse
                    {
                        frameRate = loginResponse.data.framerate,
                        userProfile = loginResponse.data.userProfile,
                        userDevice = loginResponse.data.userDevice,
                        id = loginResponse.data.userProfile.id,
                        indentity = loginResponse.data.indentity,
                        nemoNumber = loginResponse.data.nemoNumber,
                        resolution = loginResponse.data.resolution,
                        rxFrameRate = loginResponse.data.rxFramerate,
                        rxResolution = loginResponse.data.rxResolution,
                        userInEnterprise = loginResponse.data.userInEnterprise,
                        securityKey = loginResponse.data.securityKey,
                        serverUrl = "",
                        kickedOutPrompt = ""
                    };
                }
            }

            // With any usable response, the QR-login config is marked as not logged out and
            // persisted, taking new tickets only when the server sent some. The account status is
            // then refreshed before the result code is even checked.
            if (AccountService.GetService().LoginResponse != null)
            {
                DBQRloginConfig config = ViewModelLocator.Instance.LoginVM.QRscanloginConfig;
                config.haveLogout = false;
                if(AccountService.GetService().LoginResponse.tickets != null)
                {
                    config.tickets = AccountService.GetService().LoginResponse.tickets;
                }
                DatabaseService.GetService().UpdateQRCodeConfig(config);
                UpdateAccountStatus();
            }

            log.Info($"---onLoginResult--- RestAPIResults: {result}, mAnonymousLogin:{AccountService.GetService().AnonymousLogin}");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result == RestAPIResults.RESTAPI_OK)
                {
                    AccountService.GetService().IsLoginSuccessed = true;
                    var lres = AccountService.GetService().LoginResponse;
                    // Builds the default-site user ID by adding "@DESK" to the profile id; for
                    // example, id 1234 gives "1234@DESK". With a null response this is just
                    // "@DESK".
                    var userID = lres?.userProfile.id + "@DESK";
                    AccountService.GetService().RestGetDefaultSite(userID);

                    if (AccountService.GetService().LoginResponse != null)
                    {
                        var enterpriseId = AccountService.GetService().LoginResponse.userProfile.enterpriseId;
                        log.Info("---UI--- init face detect ai count : " + enterpriseId);
                        if (!string.IsNullOrEmpty(enterpriseId))
                        {
                            FaceDetectService.GetService().RestGetFaceDetectAbility(enterpriseId);
                        }
                        
                    }

                    // Reads whether this user has logged in before from the database, keyed by the
                    // UserProfile userId. The profile-changed callback sets UserProfile.
                    AccountService.GetService().IsUserLogined = DatabaseService.GetService().GetUserFirstExperience(AccountService.GetService().UserProfile.userId);
                    var loginVm = ViewModelLocator.Instance.LoginVM;
                    // Auto-login data is saved only for normal, two-step verification or token
                    // logins, and never for a login started by a scheme call.
                    if (loginVm != null
                        && AccountService.GetService().LoginResponse != null
                        && (loginVm.RealLoginMode == LoginType.Normal
                            || loginVm.RealLoginMode == LoginType.TwoStepVerifyVerifyCodeLogin || AccountService.GetService().IsTokenLogin) && !AccountService.GetService().IsSchemeCallAutoLogin)
                    {
                        //save to database
                        log.Info("updateOrAddUserAutoLoginInfo");
                        
                        // Protects securityKey only while the response is serialised, so the
                        // stored JSON never holds the raw key. The original is restored below,
                        // which keeps the in-memory response usable.
                        string origin = AccountService.GetService().LoginResponse.securityKey;
                        AccountService.GetService().LoginResponse.securityKey = VellaLix.Utils.Common.PasswordProtection.protect(origin);
                        string jsongstr = VellaLix.Utils.Common.JsonUtil.toJson(AccountService.GetService().LoginResponse);
                        var userName = loginVm.UserName;
                        // Token logins have no typed username, so the display name is used,
                        // falling back to userId when it is empty. The userId also stands in as
                        // the protected password.
                        if(AccountService.GetService().IsTokenLogin)
                        {
                            userName = AccountService.GetService().LoginResponse.userProfile?.displayName;
                            if(string.IsNullOrEmpty(userName))
                            {
                                userName = AccountService.GetService().LoginResponse.userProfile?.userId;
                            }
                        }
                        var psw = AccountService.GetService().IsTokenLogin ? AccountService.GetService().LoginResponse.userProfile?.userId : loginVm.Password;

                        DatabaseService.GetService().UpdateOrAddUserAutoLoginInfo(userName,VellaLix.Utils.Common.PasswordProtection.protect(psw),  DateTime.Now,jsongstr);
                        AccountService.GetService().LoginResponse.securityKey = origin;
                        ViewModelLocator.Instance.LoginVM.LoginRep = AccountService.GetService().LoginResponse;
                    }
                }

                // The anonymous flag decides which private handler finishes the login flow. It
                // receives the result whether or not it was RESTAPI_OK.
                if (AccountService.GetService().AnonymousLogin)
                {
                    onRestAnonLoginResult_priv(result);
                }
                else
                {
                    onRestLoginResult_priv(result,resp);
                }
            }), null);
        }

        /// <summary>
        /// Keeps a per-identity AccountStatus in StringDbManager, creating one if none is stored.
        /// Its updateTimeMillis is stamped with the enterprise security config time from the login
        /// response. It returns early when there is no response or no identity.
        /// </summary>
        private void UpdateAccountStatus()
        {
            if (AccountService.GetService().LoginResponse == null ||
                AccountService.GetService().LoginResponse.indentity == null)
                return;

            AccountStatus status = StringDbManager.GetInstance().GetAccountStatus(AccountService.GetService().LoginResponse?.indentity);
            status = status ?? new AccountStatus();

            status.updateTimeMillis = AccountService.GetService().LoginResponse.enterpriseSecurityConfigTimeMillis;
            StringDbManager.GetInstance()
            .UpdateAccountStatus(AccountService.GetService().LoginResponse?.indentity, status);
        }

      

        public void onRestLogoutResult(RestAPIResults result)
        {
        }

        public void onRestLicenseActiveResult(object resp, RestAPIResults result)
        {
        }
        public void onRestLoginAssistantResult(object resp, RestAPIResults result)
        {
           
        }

        public void onRestGetEduClassesResult(object resp, RestAPIResults result)
        {
        }

        public void onRestDeviceStateResponse(RestAPIResults result)
        {
        }

        /// <summary>
        /// Sets or clears the main view model's share code on the UI thread. A null response or any
        /// non-OK result clears it. Otherwise the direct cast requires the response to be a
        /// ShareCodeVO.
        /// </summary>
        public void onRestShareCodeInfo(object response, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (response == null || result != RestAPIResults.RESTAPI_OK)
                {
                    MainViewModel.GetInstance().ShareCode = null;
                    return;
                }
                MainViewModel.GetInstance().ShareCode = (ShareCodeVO)response;
            }), null);
        }

        public void onRestGetEduRoleResult(object resp, RestAPIResults result)
        {
        }

        public void onRestGetEduHYCloudRoomNoResult(object resp, RestAPIResults result)
        {
        }

        public void onRestGetEduDeviceIpByDNResult(object resp, RestAPIResults result)
        {
        }

        public void onRestClearHandsResult(object resp, RestAPIResults result)
        {
        }

        /// <summary>
        /// Forwards the enterprise info to the main control window through App.RunOnUIThread. The
        /// result code is not checked.
        /// </summary>
        public void onRestEnterpriseInfo(EnterpriseInfo info, RestAPIResults result)
        {
            App.RunOnUIThread(() => MainControlWindow.UpdateEnterpriseInfo(info));
        }

        [Obsolete]
        public void onRestCallUrlInfo(CallInfoType type, CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
        }

        public void onRestNemoNumberChanged(string number, RestAPIResults result)
        {
        }

        /// <summary>
        /// Logs the device-list result and returns early on failure. On success it only queues an
        /// empty dispatcher action, so the device list itself is not stored here.
        /// </summary>
        public void onRestUserDeviceListChanged(List<UserDevice> devices, RestAPIResults result)
        {
            log.Info(string.Format("onRestUserDeviceListChanged RestAPIResults: {0}", result));
            if (result != RestAPIResults.RESTAPI_OK)
            {
                return;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }), null);
        }

        /// <summary>
        /// Stores the room list, then logs it with password fields protected. A second pass
        /// unprotects them again, because the logged list is the same instance kept in CallService.
        /// </summary>
        [Obsolete]
        public void onRestCloudMeetingListChanged(List<CloudMeetingRoom> rooms, RestAPIResults result)
        {

            if (rooms == null)
            {
                log.Error("onRestCloudMeetingListChanged rooms is null!");
                return;
            }
            CallService.GetService().CloudMeetingRooms = rooms;
            rooms.ForEach(item =>
            {
                if (!string.IsNullOrEmpty(item.password))
                    item.password = VellaLix.Utils.Common.PasswordProtection.protect(item.password);
                if (!string.IsNullOrEmpty(item.meetingControlPassword))
                    item.meetingControlPassword = VellaLix.Utils.Common.PasswordProtection.protect(item.meetingControlPassword);
            });
            log.Info("onCloudMeetingListChanged:" +
                      $" RestAPIResults: {result},rooms:"+VellaLix.Utils.LogUtil.Base64Log(rooms == null ? "null" :VellaLix.Utils.Common.JsonUtil.toJson(rooms)));
            rooms.ForEach(item =>
            {
                if (!string.IsNullOrEmpty(item.password))
                    item.password = VellaLix.Utils.Common.PasswordProtection.unprotect(item.password);
                if (!string.IsNullOrEmpty(item.meetingControlPassword))
                    item.meetingControlPassword = VellaLix.Utils.Common.PasswordProtection.unprotect(item.meetingControlPassword);
            });

            // Any permanent rooms
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Uses the first permanent room as the user's own cloud meeting room and rebuilds
                // the native conference page. Without a permanent room the previous
                // MyCloudMeetingRoom stays as it was.
                var room = rooms?.Where(r => r.permanent == true).FirstOrDefault();
                if (room!=null)
                {
                    AccountService.GetService().MyCloudMeetingRoom = room;

                    MainControlWindow.InitNativeConfPage();
                }

            }), null);
        }

        public void onRestCloudMeetingConfigResult(CloudMeetingRoom config, RestAPIResults result)
        {
        }

        /// <summary>
        /// Stores the HTML5 URLs and opens the conference-join browser once the main window exists.
        /// This work is queued at Render priority, ahead of normal-priority dispatcher work.
        /// </summary>
        public void onRestHtml5UrlChanged(Html5Urls h5Urls)
        {
            log.Info("onRestHtml5UrlChanged");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CallService.GetService().Html5Urls = h5Urls;
                if (mMainCtlWindow != null)
                {
                    // Here comes everytime of the request 
                    mMainCtlWindow.OpenConferenceJoinWebBrowser();
                }
            }), DispatcherPriority.Render);
        }

        /// <summary>
        /// Applies a new server config on the UI thread. A failed result or a null config is logged
        /// and nothing changes.
        /// </summary>
        public void onRestServerConfigChanged(ServerConfigResponse serverConfig, RestAPIResults result)
        {
            if (result != RestAPIResults.RESTAPI_OK || serverConfig == null)
            {
                log.Error($"--onRestServerConfigChanged-- serverConfig:{VellaLix.Utils.Common.JsonUtil.toJson(serverConfig)}:result:{result}");
                return;
            }
            log.Info("onRestServerConfigChanged");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConfigService.GetService().ServerConfig = serverConfig;

                if (serverConfig.netTestServer != null)
                {
                    NetworkService.GetService().NetTestServer = serverConfig.netTestServer;
                }

                ViewModelLocator.Instance.AboutVM.ClientDownloadUrl = serverConfig.clientDownloadUrl;
                // Re-logon to the AccessServer
                AccessServerService.GetService().AccessServerDisconnect();
                // Disconnects and then reconnects so the access server session picks up the new
                // config. The log server and the whiteboard URL prefix are refreshed from the same
                // config.
                AccessServerService.GetService().AccessServerConnect();

                //Update the LogService
                LogService.GetService().LogMgrUpdateLogServer();

                // Update whiteboard server URL prefix.
                WhiteboardService.GetService().SetWhiteBordUrlPrefix(serverConfig.whiteBoard);

                DisplayNameSupportCharacters = serverConfig?.displayNameSupportCharacters;

                // The one-day DispatcherTimer is created only once, and the first download is
                // scheduled for 03:00 when it is created. Each time the timer ticks, the next
                // one-shot download is scheduled at 03:00 plus a random 0 to 59 minutes, which
                // spreads clients across that hour.
                if (downloadErrorCodeFileTimer == null)
                {
                    downloadErrorCodeFileTimer = new DispatcherTimer();
                    downloadErrorCodeFileTimer.Interval = TimeSpan.FromDays(1);
                    SetUpTimer(new TimeSpan(3, 0, 0));
                }

                downloadErrorCodeFileTimer.Start();
                downloadErrorCodeFileTimer.Tick += (sender, args) =>
                {
                    Random ran = new Random();
                    int RandKey = ran.Next(0, 60);
                    SetUpTimer(new TimeSpan(3, RandKey, 0));
                };
            }), null);
        }

        /// <summary>
        /// Computes the delay to alertTime on the next day: alertTime plus 24 hours minus the
        /// current time of day. For example, at 14:00 with a 3:00 alert this gives 27h − 14h = 13h,
        /// firing at 03:00 tomorrow; at 02:00 it gives 25h, so it also skips today's 03:00.
        /// </summary>
        private void SetUpTimer(TimeSpan alertTime)
        {
            DateTime current = DateTime.Now;
            TimeSpan timeToGo = alertTime.Add(new TimeSpan(24, 0, 0)) - current.TimeOfDay;
            if (timeToGo < TimeSpan.Zero)
            {
                // A negative delay leaves runSchedulerTimer unchanged and schedules nothing.
                return;
            }

            // Timeout.InfiniteTimeSpan as the period means to fire only once
            runSchedulerTimer = new Timer(x => { this.RunScheduler(); }, null, timeToGo, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs on a thread-pool timer thread. It downloads the error-code file using the link and
        /// version from the current server config, and skips the download when the config or its
        /// errorCode section is null.
        /// </summary>
        private void RunScheduler()
        {
            log.Info("DownloadErrorCodeFile:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            var serverConfig = ConfigService.GetService().ServerConfig;
            if (serverConfig?.errorCode != null )
            {
                VellaLix.Utils.Common.ErrorCode.GetInstance().DownloadErrorCodeFile(serverConfig.errorCode.link, serverConfig.errorCode.version);
            }
        }

        /// <summary>
        /// Stores the route options and, when they carry a site list, rebuilds SiteItemList from it
        /// and refreshes the route selection in the main window. Exceptions are logged and
        /// swallowed inside the dispatcher action.
        /// </summary>
        public void onRestGetRouteOptions(RouteOptionsResponse _routeOptions)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    log.Debug("onRestGetRouteOptions:");
                    NetworkService.GetService().RouteOptions = _routeOptions;
                    if (NetworkService.GetService().RouteOptions?.siteList != null)
                    {
                        // Empties the old collection before replacing it, so anything still bound
                        // to the old instance shows no sites rather than stale ones.
                        SiteItemList.Clear();

                        SiteItemList = new ObservableCollection<SiteItem>(_routeOptions?.siteList);
                        mMainCtlWindow?.UpdateServerRouteSelected();
                    }
                }
                catch (Exception e)
                {
                    log.Error(e.ToString());
                }
            }), null);
        }

        /// <summary>
        /// Records the selected site path on the stored route options. It does nothing if no route
        /// options have been received yet.
        /// </summary>
        public void onRestSetRouteSelectedOption(string _sitePathId)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (NetworkService.GetService().RouteOptions != null)
                {
                    NetworkService.GetService().RouteOptions.currentSitePathId = _sitePathId;
                }
            }), null);
        }

        /// <summary>
        /// Expects the server as "host:port". With fewer than two colon-separated parts the reply
        /// is ignored. The port part must parse as a ushort (0 to 65535), or ushort.Parse throws.
        /// </summary>
        public void onRestGetNetTestServer(NetToolServerResponse netTestServerResp)
        {
            if (!string.IsNullOrEmpty(netTestServerResp.netTestServer))
            {
                string[] ipPort = netTestServerResp.netTestServer.Split(':');
                if (ipPort.Length < 2)
                {
                    return;
                }

                NetworkService.GetService().NetTestServer_auto.name = "nettest";
                NetworkService.GetService().NetTestServer_auto.ip = ipPort[0];
                NetworkService.GetService().NetTestServer_auto.port = ushort.Parse(ipPort[1]);
            }
        }

        /// <summary>
        /// Stores the version reply and result even when the version is null, so later upgrade
        /// checks see the latest outcome. What happens next depends on whether this was the
        /// automatic startup check.
        /// </summary>
        public void onRestUpgradeEvent(VersionResponse version, RestAPIResults result)
        {
            if (version == null)
            {
                log.Error("onRestUpgradeEvent version is null, RestAPIResults: " + result);
            }
            else
            {
                log.Info("onRestUpgradeEvent: version " + version.versionName + ".appUrl: " +
                          VellaLix.Utils.LogUtil.Base64Log(version.appUrl) + ",RestAPIResults: " + result);
            }
            UpgradeService.GetService().LastVersionResponse = version;
            UpgradeService.GetService().LastVersionResult = result;
            // 启动时的版本检查: 提示升级, 之后自动登录或弹隐私声明
            if (UpgradeService.GetService().UpgradeCheckAuto)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => updateVersionInfo(version, result)));
            }
            // 启动之后发现的新版本（如服务器推送的升级通知）：主窗口显示升级提示条，点开后按此版本升级
            else if (ConfigService.GetService().DebugConfig.upgradeEnable && !string.IsNullOrEmpty(version?.versionName)
                && UpgradeService.GetService().CheckNewVersionExists(version.versionName))
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpgradeService.GetService().LatestVersionUrl = version.appUrl;
                    UpgradeService.GetService().LatestVersionName = version.versionName;
                    UpgradeService.GetService().ReleaseNote = version.releaseNote;
                    mMainCtlWindow?.FoundNewVersionTip(true);
                }));
            }
        }

        /// <summary>
        /// Logs the new profile and device, then copies the profile, device, security key and
        /// enterprise flag into the services on the UI thread. Profile fields are read before any
        /// null check, so userProfile must not be null.
        /// </summary>
        public void onRestUserProfileChanged(UserProfile userProfile, bool isEnterprise, UserDevice userDevice,
            string secureKey, bool isAdmin = false , bool isThirdLogin = false)
        {
            // The logged timestamp is the number of milliseconds from 1970-01-01 to now, both
            // measured in local time.
            log.Info("onRestUserProfileChanged: id: " + userProfile.id + ", profilePicture: " +
                      VellaLix.Utils.LogUtil.Base64Log(userProfile.profilePicture)
                      + ", TotalMilliseconds: " + (DateTime.Now.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds)
                      + ", passwordExpireTime: " + userProfile.passwordExpireTime
                      + ", roundPicture: " + VellaLix.Utils.LogUtil.Base64Log(userProfile.roundPicture));
            log.Info("onRestUserProfileChanged,UserProfile\r\n:" + VellaLix.Utils.LogUtil.Base64Log(VellaLix.Utils.Common.JsonUtil.toJson(userProfile))+ "\r\n userDevice:\r\n "
                     + VellaLix.Utils.LogUtil.Base64Log(VellaLix.Utils.Common.JsonUtil.toJson(userDevice)));

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                CallService.GetService().SecurityKey = secureKey;
                AccountService.GetService().UserProfile = userProfile;
                AccountService.GetService().UserDevice = userDevice;
                AccountService.GetService().UserInEnterprise = isEnterprise;
                UICustomConfigService.GetService().RecordSettingVisible = AccountService.GetService().UserInEnterprise;
                AccountService.GetService().DisplayName = userProfile?.displayName;
                // Removes the localized default display-name text from the display name, and
                // records the result as the history display name as well.
                AccountService.GetService().DisplayName = AccountService.GetService().DisplayName?.Replace(FenmeVex.View.Utils.Res.GetString("defaultDisplayName"), "");
                AccountService.GetService().HistoryDisplayname = AccountService.GetService().DisplayName;

                // Third-party authentication is set when the profile's userFlag equals "nmgjyyun"
                // or the caller passed isThirdLogin; otherwise it is cleared.
                if ((userProfile.userFlag?.Equals("nmgjyyun") ?? false) || isThirdLogin)
                {
                    AccountService.GetService().IsThirdAuth = true;
                }
                else
                {
                    AccountService.GetService().IsThirdAuth = false;
                }
                if (mLoginWindow != null && mLoginWindow.IsVisible)
                {
                    mLoginWindow.HideLoading();
                }

                // Reloads both app-settings records, "0" and "1", from the database, then forces
                // the active record's userId to "0".
                DatabaseService.GetService().AppSettingsInfo = DatabaseService.GetService().GetAppSettings("0");
                DatabaseService.GetService().AppsettingsHistory = DatabaseService.GetService().GetAppSettings("1");

                DatabaseService.GetService().AppSettingsInfo.userId = "0";

                MainControlWindow.onUserProfileChanged(userProfile);

                log.Info("onRestUserProfileChanged:"+VellaLix.Utils.LogUtil.Base64Log(string.Format(
                             "PasswordEnhancementMode:{0}, PasswordExpiredDays: {1}",
                             VersionUtil.PasswordEnhancementMode
                             , AccountService.GetService().PasswordExpiredDays)));
                // The password-expiry countdown window opens only in password-enhancement mode and
                // only when the account reports an expired password.
                if (VersionUtil.PasswordEnhancementMode && AccountService.GetService().IsPassworExpired())
                {
                    OpenPasswordExpiredCountDownWindow();
                }
            }), null);
        }

        #endregion
    }
}
