/*
 * Receives callbacks from the native media engine, the REST client, the access server and the
 * whiteboard and annotation managers, and turns the few that matter into application state. Most
 * media, drawing and REST handlers have empty bodies and ignore the event. Non-empty handlers
 * usually log, then use Dispatcher.BeginInvoke so that window and view-model changes run on the UI
 * thread. Results go into shared singletons such as ConfigService, AccountService,
 * UICustomConfigService and MainViewModel, or to the login or main window when one exists. The
 * multi-config reply fans out into UI flags, the entrance URL, enterprise and account settings,
 * and a saved display name either rolls back or refreshes the stored auto-login record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FenmeVex.View.Utils;
using VellaLix.Module.Log;
using VellaLix.Utils;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using FenmeVex.ViewModel;
using FenmeVex.Service;
using FenmeVex.Locator;
using Newtonsoft.Json;
using VellaLix.Service.Types;
using VellaLix.Module.DataCenter;
using VellaLix.Service;
using VellaLix.Module.WebSocket;
using WinXYSDK;

namespace FenmeVex
{
	partial class AppUIState : INemoServiceObserver, INativeMediaCallbacks, ILogUploaderCallbacks, IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks, IWinXYSDKCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks
    {
        #region Native Media
        /// <summary>
        /// These obsolete members have empty bodies: the class keeps the interface signatures, and
        /// the events are accepted and dropped.
        /// </summary>
        [Obsolete]
        public void onMicArrayBestMicChanged(MicArrayBestMicInfoManaged info) { }

        [Obsolete]
        public void onMicClippingDetected() { }
        /// <summary>
        /// Not marked obsolete, but motion events are still ignored here.
        /// </summary>
        public void onMotionDetected() { }

        [Obsolete]
        public void onNetworkIndicatorLevel(int level) { }

        [Obsolete]
        public void onRecordExpired() { }

        [Obsolete]
        public void onRecordingStateChanged(RecordStateChangedManaged info) { }

        [Obsolete]
        public void onOperateRecordAck(string ackData) { }

        /// <summary>
        /// Recording notifications arrive but change no state in this class.
        /// </summary>
        public void onRecordingStateNotification(RecordStateNotifyManaged info) { }

        [Obsolete]
        public void onRelayInfoChanged() { }

        [Obsolete]
        public void onRosterChanged(RosterInfoManaged rosterInfo) { }

        [Obsolete]
        public void onSetMicVolumeRequest(MicVolumeInfoManaged info) { }
        /// <summary>
        /// Maps the proxy test result code to user feedback. "Ok" matches in any letter case, while
        /// every other code must match exactly, including case. A code that matches no branch, such
        /// as "SOCK_ERROR_FOO", gets the unknown-error message.
        /// </summary>
        public void onSocksProxyValidateCompleted(string errorCode)
        {
            string msg;
            if (errorCode.Equals("Ok", StringComparison.OrdinalIgnoreCase) || errorCode.Equals("SOCKS_ERROR_OK")) {
                // On success the proxy window shows its success state at once, and its loading
                // indicator ends three seconds later. The feedback window is not opened on this
                // path.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    msg = (String)System.Windows.Application.Current.FindResource("proxySettingSuccces");
                    ProxySetWindow.TestSuccess();
					// System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler
					// dispatches back to the UI thread before touching ProxySetWindow.
					System.Timers.Timer timer = new System.Timers.Timer();
					timer.Elapsed += (s,e) =>
					{
						Application.Current.Dispatcher.BeginInvoke(new Action(() =>
						{
							ProxySetWindow.EndLoading();
						}));
					};
					// With AutoReset false the timer fires a single time, 3000 ms after it starts,
					// rather than every 3000 ms.
					timer.AutoReset = false;
					timer.Interval = 3000;
					timer.Enabled = true;
					timer.Start();
                }));
                // Returning here keeps the success path from reaching the failure feedback call at
                // the end of the method.
                return;
            }else if (errorCode.Equals("SOCK_ERROR_NETWORK")){
                // Each known failure code selects its own localized string resource. All of them
                // share the "proxySetting_" key prefix.
                msg = (String)System.Windows.Application.Current.FindResource("proxySetting_ERROR_NETWORK");
            }else if(errorCode.Equals("SOCK_ERROR_AUTH_METHOD")) {
                msg = (String)System.Windows.Application.Current.FindResource("proxySetting_ERROR_AUTH_METHOD");
            }else if(errorCode.Equals("SOCK_ERROR_USER_PASSWORD")){
                msg = (String)System.Windows.Application.Current.FindResource("proxySetting_ERROR_USER_PASSWORD");
            }else if(errorCode.Equals("SOCK_ERROR_SERVER_REFUSED")){
                msg = (String)System.Windows.Application.Current.FindResource("proxySetting_ERROR_SERVER_REFUSED");
            }else if(errorCode.Equals("SOCK_ERROR_TIMEOUT")){
                msg = (String)System.Windows.Application.Current.FindResource("proxySetting_ERROR_TIMEOUT");
            }else{
                msg = (String)System.Windows.Application.Current.FindResource("proxySetting_ERROR_UNKNOWN");
            }

            // Every failure branch ends up here, opening the feedback window with the chosen
            // message on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { ProxySetWindow.OpenTestFeedbackWindow(msg); }));
        }
        
        /// <summary>
        /// Camera motor, tilt and zoom requests are ignored by this handler set.
        /// </summary>
        [Obsolete]
        public void onStartMotor(CameraOperateManaged info) { }

        [Obsolete]
        public void onStopMotor() { }

        [Obsolete]
        public void onStopTiltCamera() { }

        [Obsolete]
        public void onStopZoom() { }

        [Obsolete]
        public void onSurveillanceLayoutInfoChanged(string layoutStr) { }

        [Obsolete]
        public void onUdpBlockReport() { }

        [Obsolete]
        public void onUploadFile() { }

        /// <summary>
        /// Abnormal video input reports (frozen or pure-colour frames) are accepted and not acted
        /// on.
        /// </summary>
        [Obsolete]
        public void onVideoInputAbnormalDetected(bool bFrozen, bool bPureColor) { }

        [Obsolete]
        public void onVideoInputException(VideoExceptionInfoManaged info) { }

        [Obsolete]
        public void onVideoSourceReleased(SourceIDInfoManaged info) { }

        [Obsolete]
        public void onVideoSourceRequested(VideoStreamRequestInfoManaged info) { }

        [Obsolete]
        public void onVideoStatusChange(int status) { }

        [Obsolete]
        public void onVideoStreamChanged(LayoutChangedInfoManaged info) { }

        [Obsolete]
        public void onVideoStreamChanged(UILayoutResultManaged info) { }

        [Obsolete]
        public void onConfInfoChanged(ConfInfoManaged info) { }

        [Obsolete]
        public void onWhiteboardStateChanged(WhiteboardStateInfoManaged info) { }

        [Obsolete]
        public void onEncoderCapabilityChanged(VideoStreamNameManaged streamName, bool available) { }
        #endregion

        #region Whiteboard and Annotation
        /// <summary>
        /// None of the whiteboard or annotation connection, open, draw or clear events change any
        /// state here.
        /// </summary>
        public void onWhiteboardServerConnChanged(WSConnectionStatus status) { }
        public void onWhiteboardOpened(int width, int height) { }
        public void onWhiteboardClosed() { }
        public void onWhiteboardLineDrawed(DrawLineResponseData data) { }
        public void onWhiteboardAllLinesCleared() { }
        public void onAnnotationServerConnChanged(WSConnectionStatus status) { }
        public void onAnnotationOpened(int width, int height) { }
        public void onAnnotationClosed() { }
        public void onAnnotationLineDrawed(DrawLineResponseData data) { }
        public void onAnnotationAllLinesCleared() { }
        public void onAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data) { }
        #endregion

        #region REST
        /// <summary>
        /// The obsolete third-platform REST result is ignored.
        /// </summary>
        [System.Obsolete]
        public void onRestThirdPlatformResult(object response, RestAPIResults result) { }

        /// <summary>
        /// Informational messages for a call index are dropped.
        /// </summary>
        public void onInformation(int callIndex, string info) { }

        public void onRestEndMeeting(EndMeetingResponse response, RestAPIResults results)
        {
            // Only logs. The response is serialized to JSON so that its full contents appear in
            // the log line.
            log.Info(string.Format("onRestEndMeeting, response:{0}, result:{1}", JsonUtil.toJson(response), results));
        }
        /// <summary>
        /// Applies the server's multi-part configuration reply. Each part is checked on its own, so
        /// a reply that carries only enterpriseConfig updates only the enterprise settings and
        /// leaves the UI flags and entrance URL as they were.
        /// </summary>
        public void onRestMultiConfig(MultiConfig config, RestAPIResults results)
        {
            // The config JSON passes through LogUtil.Base64Log before it is written, rather than
            // going into the log as plain text.
            log.Info(String.Format("onRestMultiConfig, results:{0}, config:{1}", results, LogUtil.Base64Log(JsonUtil.toJson(config))));
            // A non-OK result or a null config leaves every current setting untouched.
            if (results != RestAPIResults.REST_API_OK || config == null)
            {
                return;
            }

            // All updates run together on the UI thread, in the order shown.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (config.uicustomization != null)
                {
                    UpdateUIConfig(config.uicustomization);
                }
                // When entranceList is null, the lifted comparison null > 0 is false and the
                // update is skipped. An empty list is skipped too, so the previous entrance URL
                // stays in place.
                if (config.entranceList?.entrance.Count > 0)
                {
                    UpdateEntranceList(config.entranceList.entrance);
                }
                if (config.enterpriseConfig != null)
                {
                    ConfigService.GetService().EnterpriseConfig = config.enterpriseConfig;
                }
                if (config.accountStatus != null)
                {
                    // The user id from the same reply is the key under which the account status is
                    // stored.
                    UpdateAccountStatus(config?.userId, config.accountStatus);
                }
                if (config.EOPCustomizedConfig != null)
                {
                    ConfigService.GetService().EopCustomizedConfig = config.EOPCustomizedConfig;
                    // Both share visibility flags are recomputed each time an EOP customized
                    // config arrives, after the new config has been assigned.
                    ViewModel.MainViewModel.GetInstance().StartMeetingShareVisible = View.Utils.AppUIManager.GetInviteMeetingShareVisible();
                    ViewModel.MainViewModel.GetInstance().StartMeetingShareWxVisible = View.Utils.AppUIManager.GetWxShareVisible();
                }
                // The page-flip setting comes from the same uicustomization object as
                // UpdateUIConfig, but it goes to ConfigService and is set last.
                if (config.uicustomization != null)
                {
                    ConfigService.GetService().EnableInfinitePageFlip = config.uicustomization.enableInfinitePageFlip;
                }
            }));
        }

        /// <summary>
        /// Stores the whole customization object in UICustomConfigService, then copies each flag to
        /// where it is read. Most go to MainViewModel, a few to ConfigService,
        /// UICustomConfigService or NetworkService.
        /// </summary>
        private void UpdateUIConfig(UICustomizationConfigs uiCfg)
        {
            UICustomConfigService.GetService().UIConfig = uiCfg;
            ViewModel.MainViewModel.GetInstance().ShowLive = uiCfg.showLive;
            ViewModel.MainViewModel.GetInstance().ShowShareCenter = uiCfg.showShareCenter;
            ViewModel.MainViewModel.GetInstance().ShowJoinMeeting = uiCfg.showJoinMeeting;
            ViewModel.MainViewModel.GetInstance().ShowInviteMeeting = uiCfg.showInviteMeeting;
            ViewModel.MainViewModel.GetInstance().ShowHostMeeting = uiCfg.showHostMeeting;
            ViewModel.MainViewModel.GetInstance().ShowScheduleMeeting = uiCfg.showScheduleMeeting;
            ViewModel.MainViewModel.GetInstance().ShowCalendar = uiCfg.showCalendar;
            // The in-call recording flag lives in ConfigService, not in the view model.
            ConfigService.GetService().ShowRecordInCall = uiCfg.showRecordInCall;
            ViewModel.MainViewModel.GetInstance().ShowInviteCall = uiCfg.showInviteCall;
            ViewModel.MainViewModel.GetInstance().ShowWhiteboard = uiCfg.showWhiteboard;
            ViewModel.MainViewModel.GetInstance().ShowImageShare = uiCfg.showImageShare;
            ViewModel.MainViewModel.GetInstance().ShowUserName = uiCfg.showUserName;
            ViewModel.MainViewModel.GetInstance().ShowPassword = uiCfg.showPassword;
            ViewModel.MainViewModel.GetInstance().ShowMailbox = uiCfg.showMailbox;
            ViewModel.MainViewModel.GetInstance().EnableChangeName = uiCfg.enableChangeName;
            ViewModel.MainViewModel.GetInstance().EnableChangeMail = uiCfg.enableChangeMail;
            ViewModel.MainViewModel.GetInstance().EnableCreateLive = uiCfg.enableCreateLive;
            ViewModel.MainViewModel.GetInstance().EnableCreateMeeting = uiCfg.enableCreateMeeting;
            ViewModel.MainViewModel.GetInstance().EnableWindowSizeFollowup = uiCfg.enableWindowSizeFollowup;
            UICustomConfigService.GetService().EnableHrRecord = uiCfg.enableHrRecord;
            // The enterprise icon feeds the short logo URL and the enterprise logo feeds the long
            // one, so the names do not line up one-to-one.
            ViewModel.MainViewModel.GetInstance().CustomizedEnterpriseLogoUrl = uiCfg.customizedEnterpriseIcon;
            ViewModel.MainViewModel.GetInstance().CustomizedEnterpriseLongLogoUrl = uiCfg.customizedEnterpriseLogo;
            ViewModel.MainViewModel.GetInstance().BusinessName = uiCfg.customizedEnterpriseName;
            // The desktop-sharing flag drives ShowShareScreen.
            ViewModel.MainViewModel.GetInstance().ShowShareScreen = uiCfg.EnableShowDesktopSharing;
            NetworkService.GetService().EnableNettoolUdp = uiCfg.enableNettoolUdp;

            // Each UI config update also clears both upgrade flags, so any pending immediate
            // install or user-requested upgrade is reset to false.
            UpgradeService.GetService().InstallRightNow = false;
            UpgradeService.GetService().IsUserRequestUpgrade = false;
        }

        /// <summary>
        /// Looks for the first entrance whose flag is exactly "course" (ordinal, case-sensitive).
        /// Only that entry's URL is used and later matches are ignored.
        /// </summary>
        private void UpdateEntranceList(List<Entrance> entranceList)
        {
            Entrance CourseEntrance = entranceList.FirstOrDefault(r => r.flag.Equals("course"));
            if (CourseEntrance != null)
            {
                // Here the resource platform entry is kept hidden. The branch only prepares its
                // URL.
                ViewModel.MainViewModel.GetInstance().ShowResourcePlatform = false;
                // The query string combines a fixed platform code with the current call service
                // security key.
                var ticket = "platformCode=900001&ticket=" + CallService.GetService().SecurityKey;
                // URLUtil.httpUri joins the entrance URL with the query string, and the absolute
                // URI string is kept for later use.
                ShowResourcePlatformUrl = URLUtil.httpUri(CourseEntrance.url, null, ticket).AbsoluteUri;
            }
            else
            {
                // With no course entrance the URL is cleared to empty, so no earlier URL survives.
                ViewModel.MainViewModel.GetInstance().ShowResourcePlatform = false;
                ShowResourcePlatformUrl = string.Empty;
            }
        }

        /// <summary>
        /// The status is always saved through StringDbManager first. It reaches the view model only
        /// when a local setting exists and asks for password-expiry handling.
        /// </summary>
        private void UpdateAccountStatus(string indentity, AccountStatus status)
        {
            StringDbManager.GetInstance().UpdateAccountStatus(indentity, status);
            
            if (ConfigService.GetService().LocalSetting != null && ConfigService.GetService().LocalSetting.isNeedHandlePwdExpire)
            {
                ViewModel.MainViewModel.GetInstance().AccountStatus = status;
            }
        }
        /// <summary>
        /// Sets the strong-password mode, then opens the password window that fits where the
        /// request came from. With source None, only the mode flag changes.
        /// </summary>
        public void onRestEnhancePasswordConfig(bool enhance)
        {
            log.Info(String.Format("onRestEnhancePasswordConfig, results:{0}", enhance));
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                
                AccountService.GetService().IsStrongPasswordMode = enhance;

                if (EnhancePwdConfigSource != EnhancePwdConfigSource.None)
                {
                    // The SettingPage and PasswordWillExpire sources both open the modify window.
                    // The argument is true only for SettingPage.
                    if (EnhancePwdConfigSource == EnhancePwdConfigSource.SettingPage || EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordWillExpire)
                    {
                        OpenPasswordModifyWindow(EnhancePwdConfigSource == EnhancePwdConfigSource.SettingPage);
                    }
                    if (EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordPolicy || EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordExpired)
                    {
                        // The PasswordPolicy and PasswordExpired sources open the reset window
                        // with the enhance flag. The last argument is true only for the expired
                        // case.
                        LoginWindow.ShowResetPasswordWindow(1, enhance, EnhancePwdConfigSource == EnhancePwdConfigSource.PasswordExpired);
                    }
                    if (EnhancePwdConfigSource == EnhancePwdConfigSource.ForgotPwd)
                    {
                        // The forgot-password flow moves straight to entering a new password, with
                        // the same enhance flag.
                        LoginWindow.ShowForgotPwdInputNewPwdView(enhance);
                    }
                }
                ;
            }));
        }

        /// <summary>
        /// Stored directly on the calling thread, with no dispatcher hop.
        /// </summary>
        public void onRestBaseInfo(bool virtualCellPhone)
        {
            AccountService.GetService().IsVirtualCellPhone = virtualCellPhone;
        }

        /// <summary>
        /// The info is always logged, but it is kept only on REST_API_OK. On success the update
        /// time is recorded and the local setting is saved through StringDbManager.
        /// </summary>
        public void onRestMakeCallBaseInfo(MakeCallBaseInfo info, RestAPIResults results)
        {
            log.Info("onRestMakeCallBaseInfo,info:" + LogUtil.Base64Log(JsonUtil.toJson(info)));
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (results == RestAPIResults.REST_API_OK)
                {
                    AccountService.GetService().MakeCallBaseInfo = info;
                    ConfigService.GetService().LocalSetting.LastUpdateMakeCallBaseInfoTime =
                        DateTimeUtil.CurrentTimeStamp();
                    ViewModel.StringDbManager.GetInstance().UpdateLocalSetting();
                }
            }));
        }

        /// <summary>
        /// The response is cast to string and read as a JSON list of call-history entries. The list
        /// goes to the main view model and, when present, to the main control window.
        /// </summary>
        public void onRestCallHistoryResult(object response, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                List<ViewModel.CallHistoryData> datas = JsonUtil.toObject<List<ViewModel.CallHistoryData>>((String)response);
                ViewModel.MainViewModel.GetInstance()?.onUpdateCallhistory(datas);
                mMainCtlWindow?.callHistoryUpdate(datas);
            }));
        }
        /// <summary>
        /// Handles the result of saving the display name. A failure restores the previous name.
        /// Success writes the new name into the login response and refreshes the stored auto-login
        /// record.
        /// </summary>
        public void onRestSaveDisplayName(RestAPIResults result, bool isManualSet = false)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (result != RestAPIResults.REST_API_OK)
                {
                    Control navControl = null;
                    // The "administrator forbids name change" tip appears only when the server
                    // refused permission and the user changed the name by hand. It is anchored to
                    // the name text box when the general settings page is showing, and to the main
                    // window otherwise.
                    if (result==RestAPIResults.REST_API_ERR_NOT_PERMIT&& isManualSet)
                    {
                        if(MainWindowLabel== ViewModel.MainWindowRoute.SettingsPage&&SetPageLabel== ViewModel.SetPageRoute.SetGereralPage)
                        {
                            navControl=AppUtils.FindChild<TextBox>(MainControlWindow, "DisplayNameTB")?.FirstOrDefault();
                        }
                        else
                        {
                            navControl = MainControlWindow;
                        }
                        String text = (String)Application.Current.FindResource("AdministratorForbidChangeName");
                        ShowNotfiytip(text, 250, 3000, true,navControl);
                    }
                    // The main window is always reloaded with the previous name. The account takes
                    // that name back when it is non-empty, and otherwise falls back to the
                    // profile's display name.
                    mMainCtlWindow?.ReloadDisplayname(AccountService.GetService().HistoryDisplayname);
                    if (!string.IsNullOrEmpty(AccountService.GetService().HistoryDisplayname))
                    {
                        AccountService.GetService().DisplayName = AccountService.GetService().HistoryDisplayname;
                        AccountService.GetService().SetDisplayName(AccountService.GetService().DisplayName);
                    }
                    else
                    {
                        AccountService.GetService().SetDisplayName(AccountService.GetService().UserProfile?.displayName);
                    }
                }
                else
                {
                    // On success there is no rollback value left, so HistoryDisplayname is
                    // cleared.
                    AccountService.GetService().HistoryDisplayname = string.Empty;
                    AccountService.GetService().LoginResponse.userProfile.displayName = AccountService.GetService().DisplayName;
                    // The security key is protected only for serialization, then restored, so the
                    // in-memory login response keeps its original value while the stored JSON
                    // holds the protected one.
                    String securityKey = AccountService.GetService().LoginResponse.securityKey;
                    AccountService.GetService().LoginResponse.securityKey = PasswordProtection.protect(securityKey);
                    String jsonData = JsonUtil.toJson(AccountService.GetService().LoginResponse);
                    AccountService.GetService().LoginResponse.securityKey = securityKey;

                    // The name and the stored credential depend on the login type. A password
                    // login uses the login user's name and password. A token login uses the
                    // profile display name, falling back to userId when it is empty, and stores
                    // userId as the credential.
                    String displayName = AccountService.GetService().LoginUserInfo.Name;
                    if (AccountService.GetService().IsTokenLogin)
                    {
                        displayName = AccountService.GetService().LoginResponse.userProfile?.displayName;
                        if (string.IsNullOrEmpty(displayName))
                        {
                            displayName = AccountService.GetService().LoginResponse.userProfile?.userId;
                        }
                    }

                    String pwd = AccountService.GetService().IsTokenLogin ? AccountService.GetService().LoginResponse.userProfile?.userId : AccountService.GetService().LoginUserInfo.Password;
                    // The credential is protected before storage. The record is stamped with the
                    // current local time and carries the serialized login response.
                    DatabaseService.GetService().UpdateOrAddUserAutoLoginInfo(displayName, PasswordProtection.protect(pwd), DateTime.Now, jsonData);
                }
            }));
        }
        
        public void onVideoStreamInfo(VideoStreamInfoManagedAnnotation info) { }

        /// <summary>
        /// Passes the VOD folder result on to the main control window unchanged.
        /// </summary>
        public void onRestVodFolderInfoResult(object response, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                MainControlWindow.onRestVodFolderInfoResult(response, result);
 
            }));
        }

        /// <summary>
        /// The QR info is forwarded only while a login window exists, whose DataContext is expected
        /// to be a LoginViewModel. Otherwise the result is dropped.
        /// </summary>
        public void onRestLoginQRinfo(LoginQRInfo buf, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if(mLoginWindow != null) {
                    ((ViewModel.LoginViewModel)mLoginWindow.DataContext).onLoginQRinfoResult(buf, result);
                }
            }));
        }

        /// <summary>
        /// Same forwarding rule as the QR info: no login window means the status is discarded.
        /// </summary>
        public void onRestLoginQRCodeStatus(LoginQRstatus lqr, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if(mLoginWindow != null) {
                    ((ViewModel.LoginViewModel)mLoginWindow.DataContext).onLoginQRCodeStatus(lqr, result);
                }
            }));
        }
        /// <summary>
        /// Forwards the QR login success to the login view model only when the login window is
        /// open.
        /// </summary>
        public void OnRestQRloginSuccessful()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mLoginWindow != null)
                {
                    ((ViewModel.LoginViewModel)mLoginWindow.DataContext).OnRestQRloginSuccessful();
                }
            }));
        }
        /// <summary>
        /// Refreshed QR tickets are saved only for a non-null response with an OK result. The login
        /// result is reported in every case, with a null second argument.
        /// </summary>
        public void onRestQRAutoLoginRefreshToken(ScanLoginTickets response, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(response!=null)
                {
                    if(result == RestAPIResults.REST_API_OK)
                    {
                        if(response!=null)
                        {
                            // The existing QR login config is updated in place with the new
                            // tickets, then written through DatabaseService.
                            DBQRloginConfig Qrcfg = ViewModelLocator.Instance.LoginVM.QRscanloginConfig;
                            Qrcfg.tickets = response;
                            DatabaseService.GetService().UpdateQRCodeConfig(Qrcfg);
                        }    
                       
                    }
                }
                if (mLoginWindow != null)
                {
                    ((ViewModel.LoginViewModel)mLoginWindow.DataContext).onLoginResult(result,null);
                }
            }));
        }
        public void onRestSchedule(ScheduleResponse scheduleData, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                // 下一场日程会议：加入会议页按 ScheduledData 显示并入会，没有时为 null
                ScheduleData data = scheduleData?.data;
                // A new ScheduledEvent is built with only the id, title, start and end times and
                // conference number copied from the reply.
                MainViewModel.GetInstance().ScheduledData = data == null ? null : new ScheduledEvent
                {
                    id = data.id, title = data.title, startTime = data.startTime, endTime = data.endTime,
                    conferenceNumber = data.conferenceNumber
                };
            }));
        }

        public void onRestModifyCloudMeetingResponse(RestAPIResults result) { }


        /// <summary>
        /// Only the available state is pushed here, so this handler can set the login view to
        /// online but never to offline.
        /// </summary>
        public void onNetWorkisAvailable()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mLoginWindow != null)
                {
                    ((ViewModel.LoginViewModel)mLoginWindow?.DataContext)?.UpdateNetworkState(true);
                }
            }));
        }

        public void onRestGetNemoRoomDeviceInfo(object response, RestAPIResults results) { }

        [System.Obsolete]
        public void onWhiteboardNotifyRecved(NotifyRecvedCommandMetaData data) { }
        /// <summary>
        /// Forwards the enterprise domain reply, unparsed, to the login window when it is open.
        /// </summary>
        public void onEnterpriseDomainResponse(string buf, RestAPIResults result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
               
                if (mLoginWindow != null)
                {
                    mLoginWindow.onEnterpriseDomainResponse(buf, result);
                }
            }));
        }

        /// <summary>
        /// The capability arrives as text. It enables face recognition only when it parses as an
        /// integer above zero: "3" turns it on, while "0", "-1", "abc" or null turn it off.
        /// </summary>
        public void onRestFaceDetectAbility(string buf,RestAPIResults results)
        {
            log.Info("onRestFaceDetectAbility results: " + results.ToString());

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
         {
             Int32 isEnable = 0;
             if (Int32.TryParse((string)buf, out isEnable) && isEnable > 0)
             {
                 // Both the JSON config entry and the face-detect service flag are updated, so the
                 // two stay in step.
                 ConfigService.GetService().SetJsonConfig("{\"enableFaceRecognize\":\"True\"}");
                 FaceDetectService.GetService().ShowFaceDetect = true;
             }
             else
             {
                 ConfigService.GetService().SetJsonConfig("{\"enableFaceRecognize\":\"False\"}");
                 FaceDetectService.GetService().ShowFaceDetect = false;
             }
         }));
        }

        public void onRestEduCreateLiveResult(object resp, RestAPIResults result) { }
        public void onRestEduLiveControlResult(object resp, RestAPIResults result) { }

        public void onRestGetVoteBusiCallback(Object response, RestAPIResults results, ConfMgmtVoteSignature voteOriObject) { }

        /// <summary>
        /// The result is logged, then forwarded to the login window if one is open.
        /// </summary>
        public void onGetAnonymousVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onGetAnonymousVerficationCodeResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                if (mLoginWindow != null)
                    mLoginWindow.onRestGetAnonymousVerficationCodeResult(result);
            }));
        }

        /// <summary>
        /// Parses the pushed user info and applies a non-empty display name to the account, the
        /// view model and the account's stored name. Only the main window reload is dispatched to
        /// the UI thread. A parse or update failure is logged and the rest of the update is
        /// skipped.
        /// </summary>
        public void onAccessServerUserinfoUpdate(String content)
        {
            try
            {
                log.Info("onAccessServerUserinfoUpdate,content:" + content);
                NotificationUserinfo userinfo = (NotificationUserinfo)JsonUtil.toObject(content, typeof(NotificationUserinfo));
                if (userinfo != null && !String.IsNullOrEmpty(userinfo?.displayName))
                {
                    AccountService.GetService().DisplayName = userinfo?.displayName;
                    MainViewModel dataMgr = ViewModelLocator.Instance.DataMgr;
                    dataMgr.UserDisplayName = AccountService.GetService().DisplayName;
                    AccountService.GetService().SetDisplayName(AccountService.GetService().DisplayName);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        mMainCtlWindow?.ReloadDisplayname(AccountService.GetService().DisplayName);
                    }));
                }
            }
            catch (Exception e)
            {
                log.Error("onAccessServerUserinfoUpdate, e: " + e.ToString());
            }
        }
        /// <summary>
        /// IM status changes, in/out reminders and call-mode change requests are accepted without
        /// action.
        /// </summary>
        public void onIMStatusChanged(IMStatusInfo info)
        {
        }

        public void onInOutReminder(InOutReminderManaged inOutObj)
        {

        }

        public void OnNeedChangeCallMode(CallModeInfoManaged info)
        {
        }

        /// <summary>
        /// The department, member, pairing and class REST results are ignored in this class.
        /// </summary>
        public void onRestGetDepartmentTree(Object resp, RestAPIResults result) { }

        public void onRestGetMember(Object resp, RestAPIResults result) { }
        public void onRestGetPairedMemberByUserIdResult(Object resp, RestAPIResults result) { }

        public void onRestAddPairedMemberResult(Object resp, RestAPIResults result) { }

        public void onRestDeletePairedMemberResult(Object resp, RestAPIResults result) { }

        public void onRestQuikClassesResult(Object resp, RestAPIResults result) { }

        public void onRestInvite2ClassResult(Object resp, RestAPIResults result) { }

        /// <summary>
        /// Scheduled-call-only notices and conference config changes produce no state change here.
        /// </summary>
        public void onOnlyAllowScheduledcall(MeetingRoomScheduledCallData meetingroomsData) { }
        public void onRestModifyConferenceConfig(RestAPIResults result) { }

        /// <summary>
        /// Requests the full multi-config ("all") for the current user's identity key, stamped with
        /// the current time. A null user profile sends a null key.
        /// </summary>
        public void onUpdateAggregateInterface()
        {
            Int64 timeStamp = DateTimeUtil.CurrentTimeStamp();
            ConfigService.GetService().RestGetMultiConfig(AccountService.GetService().UserProfile?.identityKey, timeStamp, "all");
        }
        /// <summary>
        /// The camera upgrade and version lookup callbacks, like the enterprise conference result,
        /// are accepted with empty bodies.
        /// </summary>
        public void onRestUploadCameraUpgradeFile(RestAPIResults result, String url) { }
        public void onRestFindCurCmaeraVersion(byte[] data, RestAPIResults result, String cameraIp, String displayname) { }
        public void onRestCameraUpgradeEvent(VersionResponse version, RestAPIResults result, String cameraVersion, String cameraIp, String disaplyname) { }

        public void onRestGetEnterpriseConferencResult(Byte[] data, RestAPIResults result) { }
        #endregion
    }
}
