/*
 * Receives results and notifications from the REST client, the local database, the access server
 * and the native media layer, and turns them into UI changes in the shared AppUIState object. Most
 * handlers write a log line and then queue their work on the WPF UI thread with
 * Application.Current.Dispatcher.BeginInvoke, because these callbacks can arrive off that thread
 * and the windows and view models may only be touched on it. The queued work usually forwards the
 * result to whichever of the login window (mLoginWindow) or the main control window
 * (mMainCtlWindow) exists, or writes values into MainViewModel and the singleton services. Shared
 * fields such as isRegisteringBeforeLogin, isInit and ScheduledEvent steer which window gets a
 * result and what the next step of login is. Many handlers have empty bodies, so those events are
 * accepted and dropped here.
 */
using System;
using System.Collections.Generic;
using System.Windows;


using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using log4net;

using Microsoft.WindowsAPICodePack.Dialogs;

using FenmeVex.Locator;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;

using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using VellaLix.Service;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;

using Newtonsoft.Json;

using WinXYSDK;

namespace FenmeVex
{
     partial class AppUIState : INemoServiceObserver 
    , INativeMediaCallbacks    //RTC状态回调
    , ILogUploaderCallbacks    //日志服务状态回调
    , IRestAPICallBacks        //Rest服务状态回调
    , IDatabaseMgrCallbacks    //数据库服务状态回调
    , IAccessMgrCallbacks      //AccessServer状态回调
    , IWinXYSDKCallbacks       //其他Media事件回调
    , IWhiteboardMgrCallbacks  //白板状态回调
    , IAnnotationMgrCallbacks  //注释状态回调
    {
        /// <summary>
        /// Returns true when the profile has no cell phone, or when the part after the last '-'
        /// fails AppUtils.IsMobNum; it returns false only for a number that passes that check. For
        /// "86-13800000000" the text "13800000000" is tested. The result is named isNumber but
        /// holds the hide decision as computed here. userProfile itself is dereferenced without a
        /// null check.
        /// </summary>
        public bool ShouldHideDesktopDisplayname(UserProfile userProfile)
        {
            bool isNumber = false;
            if (string.IsNullOrEmpty(userProfile.cellPhone))
            {
                isNumber = true;
            }
            else{
                string mobile = string.Empty;
                // With no '-' (LastIndexOf gives -1) the whole string is tested; otherwise only
                // the text after the last dash is, so "+1-555-0100" tests "0100".
                if (userProfile.cellPhone.LastIndexOf('-') < 0)
                    mobile = userProfile.cellPhone;
                else
                    mobile = userProfile.cellPhone.Substring(userProfile.cellPhone.LastIndexOf('-') + 1);
                // The result is the negation of the mobile-number check: a string that is not a
                // valid mobile number makes the method return true.
                if (!AppUtils.IsMobNum(mobile))
                {
                    isNumber = true;
                }
                else
                {
                    isNumber = false;
                }
            }
            return isNumber;
        }


        public void onRestValidatePasswordResult(RestAPIResults result)
        {
            log.Info("onValidatePasswordResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }), new object[] { });
        }

        /// <summary>
        /// The window reference is read inside the queued action, not when the callback fires, so a
        /// main window closed or replaced in between is seen as it is when the action runs.
        /// </summary>
        public void onRestEnterpriseContactsResult(EntContResponse enterpriseContacts, RestAPIResults result)
        {
            log.Info("onEnterpriseContactsResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(mMainCtlWindow != null)
                    mMainCtlWindow.onEnterContactsEvent(enterpriseContacts, result);
            }), new object[] { });
        }

        public void onRestRecordAuthResult(RecordAuthor recordAuthor, RestAPIResults result)
        {
            log.Info("onRecordAuthorResult RestAPIResults: " + result.ToString());
        }

        public void onRestChargeStorageResult(ChargeStorage chargeStorage, RestAPIResults result)
        {
            log.Info("onChargeStorageResult RestAPIResults: " + result.ToString());
        }

        public void onRestCustomizedFeaturesResponse(CustomedFeatures features, RestAPIResults result)
        {
        }

        public void onRestFeatureProvisionResponse(FeatureProvision provision, RestAPIResults result)
        {
        }

        public void onRestPortExpireResponse(PortExpire expire, RestAPIResults result)
        {
        }

        public void onRestAiUserProfile(AiUserProfileResponse aiUserProfile, RestAPIResults result)
        {
           
        }

        public void onRestLocalTimeError(RestAPIResults result)
        {
            log.Info("onRestLocaeTimeResult RestAPIResults: " + result.ToString());

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                OpenTimeErrorWindow();
            }), new object[] { });
        }

        /// <summary>
        /// On success the new password is stored in both AccountService.LoginPassword and
        /// LoginUserInfo.Password before any window is told, so whichever window handles the result
        /// already sees the updated credentials.
        /// </summary>
        public void onRestChangedPasswordResult(string newPass, RestAPIResults result)
        {
            log.Info("onRestChangedPasswordResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(result == RestAPIResults.RestAPIResult_Success)
                {
                    AccountService.GetService().LoginPassword = newPass;
                    AccountService.GetService().LoginUserInfo.Password = newPass;
                }
                // Only one window gets the result: the login window wins when it is active or
                // showing its reset-password dialog, and the main window is used only otherwise
                // and only if it is not marked closed. If neither matches, the result is logged
                // and dropped, though the password update above still happens.
                if (mLoginWindow != null && (mLoginWindow.IsActive || mLoginWindow.IsResetPwdWindowShow)) {//密码超时重登录
                    mLoginWindow.onRestChangedPasswordResult(result);
                }
                else if (mMainCtlWindow != null && !mMainCtlWindow.mIsClosed)
                {
                    mMainCtlWindow.onRestChangedPasswordResult(result);
                }

            }), new object[] { });
        }

        /// <summary>
        /// The verification-code and registration results below go to the login window only, and
        /// are silently dropped when it does not exist.
        /// </summary>
        public void onRestVerifyVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onRestVerifyVerficationCodeResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    mLoginWindow.onRestVerifyVerificationCodeResult(result);
            }), new object[] { });
        }

        public void onRestGetVerficationCodeResult(RestAPIResults result)
        {
            log.Info("onVerificationCodeResponse RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    mLoginWindow.onRestGetVerificationCodeResult(result);
            }), new object[] { });
        }

        public void onRestRegisterResult(RestAPIResults result)
        {
            log.Info("onRestRegisterResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mLoginWindow != null)
                    mLoginWindow.onRestRegisterResult(result);
            }), new object[] { });
        }

        /// <summary>
        /// Email binding happens from the main window, so only that window is notified.
        /// </summary>
        public void onRestBindEmailResult(RestAPIResults result)
        {
            log.Info("onRestBindEmailResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onRestBindEmailResult(result);
            }), new object[] { });
        }

        /// <summary>
        /// No log line here; the null-conditional call skips the update when there is no main
        /// window.
        /// </summary>
        public void onRestUploadProfilePictureResult(RestAPIResults result, string url)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                mMainCtlWindow?.onRestUploadProfilePictureResult(result, url);
            }), new object[] { });
        }

        /// <summary>
        /// isRegisteringBeforeLogin picks the receiver: when it is false and a main window exists,
        /// the main window gets the format check; otherwise the login window does. The flag is
        /// cleared after either delivery, but stays as it was if neither window exists.
        /// </summary>
        public void onRestCheckRegisterFormatResult(RestAPIResults result)
        {
            log.Info("onRestCheckRegisterFormatResult RestAPIResults: " + result.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (mMainCtlWindow != null && !isRegisteringBeforeLogin)
                {
                    mMainCtlWindow.onRestCheckRegisterFormatResult(result);
                    isRegisteringBeforeLogin = false;
                }
                else if (mLoginWindow != null)
                {
                    mLoginWindow.onRestCheckRegisterFormatResult(result);
                    isRegisteringBeforeLogin = false;
                }
            }), new object[] { });
        }

        public void onRestSDKUserResponse(SDKUserResponse resp, RestAPIResults err)
        {
          
        }

        public void onRestSDKConferenceResponse(SDKConferenceResponse resp, RestAPIResults err)
        {

        }

        /// <summary>
        /// Device configuration from the REST response and from the access server push
        /// (onAccessServerDeviceConfigChangedNotify) both end in onDeviceConfig_priv on the UI
        /// thread, so both sources are applied the same way.
        /// </summary>
        public void onRestDeviceConfigResponse(DeviceConfigs devConfig)
        {
            log.Info("onRestDeviceConfigResponse ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onDeviceConfig_priv(devConfig);
            }), new object[] { });
        }

        /// <summary>
        /// 替换为CustomService.RestGetCustomConfig
        /// </summary>
        /// <param name="customCfg"></param>
        [Obsolete("替换为CustomService.RestGetCustomConfig")]
        public void onRestCustomConfigResponse(CustomConfigs customCfg)
        {
            // A null config is logged and not stored, but the login step still runs: if no login
            // has succeeded yet, the login window is opened and the latest version for
            // "desktop_pc" is requested, in that order.
            log.Info("onRestCustomConfigResponse ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if(customCfg == null)
                {
                    log.Error("customCfg is null on onRestCustomConfigResponse");
                }
                if (customCfg != null)
                {
                    CustomService.GetService().CustomConfigs = customCfg;
                }
                if (!AccountService.GetService().IsLoginSuccessed)
                {
                    OpenLoginWindow(null, false);
                    UpgradeService.GetService().RestGetLatestVersion("desktop_pc");
                }
            }), new object[] { });
        }
        /// <summary>
        /// 已不再使用
        /// </summary>
        /// <param name="uiCfg"></param>
        [Obsolete("已不再使用")]
        public void onRestUICustomConfigResponsse(UICustomizationConfigs uiCfg)
        {
        }

        /// <summary>
        /// Only logged; the connection-test report result has no effect on the UI.
        /// </summary>
        public void onRestReportConnectionTestResponse(RestAPIResults result)
        {
            log.Info("onRestReportConnectionTestResponse RestAPIResults: " + result.ToString());
        }

        public void onRestShareConferenceInfo(ShareConferenceInfoResponse result)
        {

        }

        [Obsolete]
        public void onRestGetSoftSign(SignResponse rlt, RestAPIResults result)
        {
            
        }

        public void onRestScheduledEventsResponse(ScheduledEvent[] scheduledEvent, RestAPIResults result)
        {
            
        }
      
        /// <summary>
        /// A 401 from the REST layer logs the user out only when there is no active or incoming
        /// call. With a call in progress it triggers an automatic login through the login view
        /// model instead, so the call is not torn down. When no login has succeeded, neither branch
        /// runs.
        /// </summary>
        public void onRestResponseWith401Error()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (AccountService.GetService().IsLoginSuccessed && CallService.GetService().ActiveCallSession == null && 
                    CallService.GetService().IncomingCallSession == null)
                {
                    if (mMainCtlWindow != null)
                    {
                        // Clearing exitAppOnClosed first means the main window closing as part of
                        // Logout does not end the application, so OpenLoginWindow can show the
                        // login window afterwards.
                        mMainCtlWindow.exitAppOnClosed = false; 
                    }

                    Logout();   
                    OpenLoginWindow();
                }

                // The call state is read again after the first block; with that state unchanged,
                // the two tests exclude each other.
                if (AccountService.GetService().IsLoginSuccessed == true && 
                    (CallService.GetService().ActiveCallSession != null || CallService.GetService().IncomingCallSession != null))
                {
                    // The cast assumes the login window's DataContext is a LoginViewModel; any
                    // other type throws InvalidCastException inside the dispatched action.
                    LoginViewModel currentContext = (LoginViewModel)LoginWindow.DataContext;
                    currentContext.triggerAutoLogin();
                }
            }), new object[] { });
        }

        public void onRestVoteShortUrlResponse(VoteShortUrlResponse resp, RestAPIResults result)
        {

        }

        /// <summary>
        /// urlInfo may be null, so the log text substitutes "NULL" rather than calling ToString on
        /// it.
        /// </summary>
        public void onRestMeetingUserUrlInfo(CallUrlInfoResponse urlInfo, RestAPIResults result)
        {
            log.Info("onRestMeetingUserUrlInfo result:" + result.ToString()
                        + ",urlInfo:" + (urlInfo == null ? "NULL" : urlInfo.ToString()));
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }), new object[] { });
        }

        public void onRestThirdAppUrlResponse(ThirdAppUrlResponse resp, RestAPIResults result)
        {
          
        }

        public void onRestNemoRoomResetResponse(RestAPIResults result)
        {
            
        }

        public void onRestQueryContactOnline(VellaLix.Service.RestAPI.Contact.ContactOnlineResponse resp, RestAPIResults result)
        {
          
        }

        public void onRestVerifyResult(object resp, RestAPIResults result)
        {
        }

        public void onRestQRLoginAssistantResult(object resp, RestAPIResults result)
        {
        
        }

        public void onRestEduBindSdkAccountResult(object resp, RestAPIResults result)
        {
        }

        public void onRestEduSdkLoginResult(object resp, RestAPIResults result)
        {
          
        }
        #region IDatabaseMgrCallbacks 数据库服务状态回调
        /// <summary>
        /// Saved login users are handed to the login view model only when the list is non-empty and
        /// a login window exists. After that the handler always takes the next login step, whether
        /// or not the list was empty.
        /// </summary>
        public void onDBGetLoginUserListResult(List<DBLoginUserInfo> userList)
        {
            log.Info("onGetLoginUserListResult size: " + userList.Count);
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
               
                if (userList != null && userList.Count > 0)
                {
                    if (mLoginWindow != null)
                        ((LoginViewModel)mLoginWindow.DataContext).onGetLoginUserListResult(userList);
                }
                //匿名用户没有绑定区域 同时获取域名会被认为重复登录 就不需要获取域名了
                if (!AccountService.GetService().AnonymousLogin)
                {
                    // The zone domain is looked up for the user name currently held by the login
                    // view model; its result comes back through onRestGetZoneDomain.
                    GetRestZoneDomain(ViewModelLocator.Instance.LoginVM.UserName, true);
                }
                else
                {
                    // Anonymous users skip the domain lookup, so initialisation is marked done
                    // here instead.
                    isInit = true;
                    //如果XmlProfile已获取到 直接登录
                    if (AccountService.GetService().LoginResponse != null && !AccountService.GetService().IsLxLogin)
                        onRestGetZoneDomain(string.Empty, RestAPIResults.RestAPIResult_Success);
                }
            }), new object[] { });
        }

        public void onDBGetLoginUserResult(DBLoginUserInfo userInfo)
        {
            // The user ID is passed through LogUtil.Base64Log instead of being written into the
            // log directly.
            log.Info("onGetLoginUserResult userID: " + LogUtil.Base64Log(userInfo.userID) + ",date: " + userInfo.date.ToString());
        }

        public void onDBGetCallRecordInfoListResult(List<DBCallRecordInfo> callRecordList)
        {
            // Call history results are only counted in the log; nothing in the UI is updated from
            // them.
            log.Info("onGetCallRecordInfoListResult size: " + callRecordList.Count);
        }
        public void onDBScheduleInfoListResult(List<DBScheduleInfo> scheduleInfoList)
        {
        }
        #endregion //IDatabaseMgrCallbacks

        #region IAccessMgrCallbacks WebSocket状态回调
        // AccessServer服务响应.
        public void onAccessServerQueryDomain(string content)
        {
            // The domain text in content is not used; the reply only triggers
            // DatabaseService.InitPrefixService on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                DatabaseService.GetService().InitPrefixService();
            }), new object[] { });
        }

        public void onAccessServerCallMsgReceived(byte[] callMsg, bool isSurv)
        {
            // The raw call message bytes and the isSurv flag are passed unchanged to
            // AccessServerService on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                AccessServerService.GetService().NotifyCallMsgReceived(callMsg, isSurv);
            }), new object[] { });
        }

        public void onAccessServerUserDeviceChanged(DeviceUpdateOp type, UserDevice device)
        {
            log.Info("onUserDeviceChanged type: " + type.ToString());
        }

        public void onAccessServerUpdateProfilePicture(string pictureURL)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // GetInstance may return null, for example before the main view model exists; the
                // null-conditional call then skips the picture update.
                MainViewModel.GetInstance()?.updateProfilePicture(pictureURL);
            }), new object[] { });
        }

        [Obsolete("更新为AccessServerService.AccessServerWsConnChanged")]
        public void onAccessServerConnChanged(WSConnectionStatus status)
        {
            // Only the connection status fields are logged; the queued UI action has an empty
            // body.
            log.Info(string.Format("onAccessServerConnChanged isConnected: {0}, ErrorCode:{1},  LocalIP: {2}", status.IsConnected, status.ErrorCode, status.LocalIP));
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
            }), new object[] { });
        }

        public void onAccessServerScheduleMeetingNotify(ScheduleMeetingContent smContent, ScheduledMeetingMsgType type)
        {
        }

        /// <summary>
        /// Add, edit and delete events set a "new" marker and refresh the schedule. A reminder
        /// event opens the reminder window, but only when no call session window and no
        /// content-only window is open.
        /// </summary>
        public void onAccessServerScheduleEventNotify(ScheduledEvent scheduleEvent, ScheduledEventType type)
        {
            log.Info("onAccessServerScheduleMeetingNotify type: " + type.ToString());
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if ((type == ScheduledEventType.ScheduledEventAdd) ||
                     (type == ScheduledEventType.ScheduledEventEdit) ||
                     (type == ScheduledEventType.ScheduledEventDelete))
                {
                    // The event's type is an int compared against the ScheduledEventTypes enum
                    // values; a live event sets HaveNewLive and a conference event may set
                    // HaveNewConf.
                    if (scheduleEvent.type == (int)ScheduledEventTypes.ScheduledEventType_Live)
                    {
                        MainViewModel.GetInstance().HaveNewLive = true;
                    }
                    else if (scheduleEvent.type == (int)ScheduledEventTypes.ScheduledEvent_Conference)
                    {
                        // The conference marker is skipped only when the user is already on the
                        // contacts route and on the conference meeting page; if either route
                        // differs, HaveNewConf is set.
                        if (MainWindowLabel != MainWindowRoute.ContactsRoute || ConfPageLabel != ConfPageRoute.ConfMeetingPage)
                        {
                            MainViewModel.GetInstance().HaveNewConf = true;
                        }
                    }
                    // The schedule is fetched again starting from the current time as a Unix
                    // timestamp, for every add, edit or delete, whatever the event type.
                    double meetstarttime = AppUtils.ConvertToUnixTimestamp(DateTime.Now);
                    CallService.GetService().GetmeetingSchduler(meetstarttime);
                }

                if (type == ScheduledEventType.ScheduledEventReminder && CallSessionWindow == null && ContentOnlyWindow == null)
                {
                    // The event is stored in the shared ScheduledEvent property before the
                    // reminder window opens, so the window has the event to read.
                    ScheduledEvent = scheduleEvent;
                    // If the main window is visible it is brought to the front and the reminder
                    // opens with false as its first argument; otherwise true is passed. The second
                    // argument is false in both cases.
                    if (MainControlWindow.IsVisible)
                    {
                        MainControlWindow.Activate();
                        OpenScheduledMeetingReminderWindow(false, false);
                    }
                    else
                    {
                        OpenScheduledMeetingReminderWindow(true, false);
                    }
                }
            }), new object[] { });
        }

        public void onAccessServerDeviceConfigChangedNotify(DeviceConfigs devConfig)
        {
            log.Info("onAccessServerDeviceConfigChangedNotify ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                onDeviceConfig_priv(devConfig);
            }), new object[] { });
        }

        /// <summary>
        /// The feature, translation, reboot, recording and other access server notifications below
        /// have empty bodies, so those pushes have no effect here.
        /// </summary>
        public void onAccessServerFeatureProvisionChangedNotify(FeatureProvision provision)
        {
        }

        public void onAccessServerCustomedFeaturesChangedNotify(CustomedFeatures features)
        {
        }

        public void onAccessServerStateReport(StateReportRequest stateRequest)
        {
            
        }

        public void onAccessServerTranslationSource(TranslationSource source)
        {
            
        }

        public void onAccessServerTranslator(Translator translator)
        {
         
        }

        public void onAccessServerInviteCallNotify(CallUrlInfoResponse callInfo)
        {
          
        }

        public void onAccessServerRebootNotify()
        {
          
        }

        public void onAccessServerRecoveryNotify()
        {

        }

        public void onAccessServerUpgradeNotify()
        {
            
        }

        public void onAccessServerRecordControlNotify(bool isStart)
        {

        }

        public void onAccessServerContentControlNotify(bool isStart)
        {
            
        }

        public void onAccessServerCaptionNotify(CaptionNotify caption)
        {
        }

        public void onAccessServerInDRCNotify(InDRCNotify inDRC)
        {
            
        }

        public void onAccessServerDeltaTimeNotify(Int64 deltaTime)
        {
            
        }

        public void onAccessServerVoteSignature(ConfMgmtVoteSignature votesig)
        {
          
        }

        public void onAccessServerVoteSignatureUser(ConfMgmtVoteSignatureUser user)
        {
           
        }

        public void onAccessServerAnswerPublish(ConfMgmtAnswerPublish result)
        {
          
        }

        public void onAccessServerCloseAnswerResult()
        {
        }

        public void onAccessServerHandDownNotify()
        {
            log.Info("onAccessServerHandDownNotify ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The hands-down command runs only while a call session window exists; without one
                // the notification is just logged.
                if (CallSessionWindow != null)
                    ViewModelLocator.Instance.CallSessionVM.Action_HandsDownCmd(false);
            }), new object[] { });
        }

        public void onAccessServerValidateMailSuccessed()
        {
            log.Info("onAccessServerValidateMailSuccessed ");
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Mail validation success is shown only in the main window; with no main window it
                // is logged and dropped.
                if (mMainCtlWindow != null)
                    mMainCtlWindow.onAccessServerValidateMailSuccessed();
            }), new object[] { });
        }

        public void onAccessServerExpDateInfoUpdate(string expDate, int effectiveDays)
       {
           
        }

        /// <summary>
        /// The same JSON text is parsed twice, once as string-to-bool and once as string-to-string,
        /// so flag values and text values can arrive in one notification. Only keys present in the
        /// message are applied; a missing key leaves the previous value in place.
        /// </summary>
        public void onAccessServerUIStateNotify(string uiStateInfo)
        {
            log.Info("onAccessServerUIStateNotify  :" + uiStateInfo);

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                #region bool类型kv notify
                // A null result from JsonUtil.toObject skips the whole flag block, and the string
                // block below is still attempted.
                Dictionary<string, bool> uiState = (Dictionary<string, bool>)JsonUtil.toObject(
                                 uiStateInfo, typeof(Dictionary<string, bool>));
                /*
                 * type	uisInfo	Bool		提供1个byte字段，给出控制UI的设置。
                 *      ------{
                 * 	        showLive, byte,是否显示LIVE页面
                 *	        showShareCenter, byte， 是否显示分享中心
                 *	        showJoinMeeting, byte， 是否显示加入会议
                 *	        showInviteMeeting, byte， 是否显示邀请入会
                 *	        showHostMeeting, byte，  是否显示开启会议
                 *	        showScheduleMeeting, byte， 是否显示预约会议页面
                 *	        showCalendar, byte，是否显示会议日程
                 *	        showInviteCall, byte， 是否显示邀请通话
                 *	        showImageShare，byte， 是否显示屏幕共享
                 *	        showWhiteboard, byte，  是否显示电子白板
                 *	        showUserName, byte，接收客户端是否显示“登录名”
                 *	        showPassword, byte，接收客户端是否显示“登录密码”
                 *	        showMailbox, byte,接收客户端是否显示“邮箱”        
                 *	        enableChangeName, byte,是否允许个人用户修改名称（企业用户不可修改）
                 *	        enableChangePassword,byte, 是否允许个人用户修改密码（企业用户不可修改）
                 *	        enableChangeMail,byte, 是否允许个人用户修改邮箱（企业用户不可修改）
                 *	        enableCreateLive,byte, 是否允许手机点直播个人
                 *	        enableCreateMeeting,byte, 是否允许手机点会议个人
                 *	        enableMyWhole,byte, 是否允许我是全员,注：暂不启用
                 *	        enablePartialSpeak,byte, 是否允许局部发言
                 *          enableRaiseHand,byte, 是否允许举手
                 *	        enableVerbatim,byte, 是否允许同声传译
                 *	        enableHrRecord,byte, 是否允许人力录制
                 *	        enableCaption, byte, 是否允许显示字幕
                 * 		}
                 */
                if(uiState != null)
                {
                    // Most flags go to MainViewModel, while showRecordInCall goes to ConfigService
                    // and enableChangePassword and enableHrRecord go to UICustomConfigService, so
                    // readers of those settings must look in the matching object.
                    if(uiState.ContainsKey("showLive"))
                    {
                        MainViewModel.GetInstance().ShowLive = uiState["showLive"];
                    }
                    if (uiState.ContainsKey("showShareCenter"))
                    {
                        MainViewModel.GetInstance().ShowShareCenter = uiState["showShareCenter"];
                    }
                    if (uiState.ContainsKey("showJoinMeeting"))
                    {
                        MainViewModel.GetInstance().ShowJoinMeeting = uiState["showJoinMeeting"];
                    }
                    if (uiState.ContainsKey("showInviteMeeting"))
                    {
                        MainViewModel.GetInstance().ShowInviteMeeting = uiState["showInviteMeeting"];
                    }
                    if (uiState.ContainsKey("showHostMeeting"))
                    {
                        MainViewModel.GetInstance().ShowHostMeeting = uiState["showHostMeeting"];
                    }
                    if (uiState.ContainsKey("showScheduleMeeting"))
                    {
                        MainViewModel.GetInstance().ShowScheduleMeeting = uiState["showScheduleMeeting"];
                    }
                    if (uiState.ContainsKey("showCalendar"))
                    {
                    }
                    if (uiState.ContainsKey("showRecordInCall"))
                    {
                        ConfigService.GetService().ShowRecordInCall = uiState["showRecordInCall"];
                    }
                    if (uiState.ContainsKey("showInviteCall"))
                    {
                        MainViewModel.GetInstance().ShowInviteCall = uiState["showInviteCall"];
                    }
                    if (uiState.ContainsKey("showWhiteboard"))
                    {
                        MainViewModel.GetInstance().ShowWhiteboard = uiState["showWhiteboard"];
                    }
                    if (uiState.ContainsKey("showImageShare"))
                    {
                        MainViewModel.GetInstance().ShowImageShare = uiState["showImageShare"];
                    }
                    if (uiState.ContainsKey("showUserName"))
                    {
                        MainViewModel.GetInstance().ShowUserName = uiState["showUserName"];
                    }
                    if (uiState.ContainsKey("showPassword"))
                    {
                        MainViewModel.GetInstance().ShowPassword = uiState["showPassword"];
                    }
                    if (uiState.ContainsKey("showMailbox"))
                    {
                        MainViewModel.GetInstance().ShowMailbox = uiState["showMailbox"];
                    }
                    if (uiState.ContainsKey("enableChangeName"))
                    {
                        MainViewModel.GetInstance().EnableChangeName = uiState["enableChangeName"];
                    }
                    if (uiState.ContainsKey("enableChangePassword"))
                    {
                        UICustomConfigService.GetService().EnableChangePassword = uiState["enableChangePassword"];
                    }
                    if (uiState.ContainsKey("enableChangeMail"))
                    {
                        MainViewModel.GetInstance().EnableChangeMail = uiState["enableChangeMail"];
                    }
                    if (uiState.ContainsKey("enableCreateLive"))
                    {
                        MainViewModel.GetInstance().EnableCreateLive = uiState["enableCreateLive"];
                    }
                    if (uiState.ContainsKey("enableCreateMeeting"))
                    {
                        MainViewModel.GetInstance().EnableCreateMeeting = uiState["enableCreateMeeting"];
                    }
                    if (uiState.ContainsKey("enableHrRecord"))
                    {
                        UICustomConfigService.GetService().EnableHrRecord = uiState["enableHrRecord"];
                    }
                }
                #endregion

                #region String类型kv notify
                // The second parse reads only the enterprise logo URL and the enterprise name; a
                // null result skips them.
                Dictionary<string,string> uiStrState = (Dictionary<string,string>)JsonUtil.toObject(
                                 uiStateInfo, typeof(Dictionary<string, string>));
                if (uiStrState != null)
                {
                    if (uiStrState.ContainsKey("customizedEnterpriseLogo4Desktop"))
                    {
                        MainViewModel.GetInstance().CustomizedEnterpriseLogoUrl =
                            uiStrState["customizedEnterpriseLogo4Desktop"];
                    }
                    if (uiStrState.ContainsKey("customizedEnterpriseName"))
                    {
                        MainViewModel.GetInstance().BusinessName = uiStrState["customizedEnterpriseName"];
                    }
                }
                #endregion
            }), new object[] { });
        }

        public void onAccessServerPortExpireNotify()
        {
            
        }

        public void onAccessServerInspection(bool start, string inspectionid)
        {

        }

        public void onAccessServerHangUp()
        {

        }

        public void onAccessServerSwitchCamera()
        {

        }

        /// <summary>
        /// The layout list is logged as JSON and then handed to the call session view model on the
        /// UI thread; the null-conditional call skips it when no call session view model exists.
        /// </summary>
        public void onAccessServerLayoutList(LayoutList list)
        {
            log.Info("onAccessServerLayoutList list:" + JsonUtil.toJson(list));
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ViewModelLocator.Instance.CallSessionVM?.OnLayoutList(list);
            }), new object[] { });
        }
        #endregion //IAccessMgrCallbacks

        #region INativeMediaCallbacks RTC状态回调

        [Obsolete]
        public void onAiFaceRecv(AIParamManaged info)
        {
          
        }

        [Obsolete]
        public void onAudioSinkRequested(SourceIDInfoManaged info)
        {
        }

        [Obsolete]
        public void onAudioSourceRequested(SourceIDInfoManaged info)
        {
        }

        [Obsolete]
        public void onBroadcastRecv(string info)
        {
        }

        [Obsolete]
        public void onMicDataByAEReady(bool isFloat, uint samplesPerSec, uint numChannels, uint bitsPerSample, uint containerSize, UInt64 timeStamp, IntPtr dataPtr, uint dataLen)
        {
        }

        [Obsolete]
        public void onCallException(CallExceptionInfoManaged info)
        {
        }

        [Obsolete]
        public void onAnnotationStateChanged(AnnotationStateInfoManaged info)
        {
        }

        [Obsolete]
        public void onAudioSinkReleased(SourceIDInfoManaged info)
        {
        }

        [Obsolete]
        public void onAudioSourceReleased(SourceIDInfoManaged info)
        {
        }

        [Obsolete]
        public void onCallEventReport(CallEventReportInfoManaged info)
        {
        }

        [Obsolete]
        public void onCallInvitation(IncomingCallInfoManaged info)
        {
        }

        [Obsolete]
        public void onCallMsgSendRequest(byte[] info, bool isSurv)
        {
        }

        [Obsolete]
        public void onCallReplace(CallReplaceInfoManaged info)
        {
        }

        [Obsolete]
        public void onCallStateUpdated(CallStateChangedInfoManaged info)
        {
        }

        [Obsolete]
        public void onCDRReport(CDREventInfoManaged info)
        {
        }

        [Obsolete]
        public void onConfCall(IncomingCallInfoManaged info)
        {
        }

        [Obsolete]
        public void onConfereeStateChanged(ConfereeStateInfoManaged info)
        {
        }

        [Obsolete]
        public void onConfMgmtStateChanged(ConfMgmtInfoManaged info)
        {
        }

        /// <summary>
        /// Dual stream changes are queued at Render priority. The new state is stored in
        /// ContentService before onDualStreamStateChanged_priv runs, so that handler and anything
        /// it calls see the updated DualStreamState.
        /// </summary>
        public void onDualStreamStateChanged(int callIndex, DualStreamStateManaged state, DualStreamModeManaged mode, string reason)
        {
            log.Info(string.Format("onDualStreamStateChanged callIndex：{0}, state: {1}, mode: {2}, reason: {3}",
                                    callIndex, state.ToString(), mode.ToString(), reason.ToString()));
            // The try block only covers queuing the action; for example, a null
            // Application.Current throws here and is logged. Exceptions thrown later inside the
            // lambda run on the dispatcher and are not caught by this handler.
            try
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ContentService.GetService().DualStreamState = state;      // 共享版本应该扔到消息线程里执行
                    onDualStreamStateChanged_priv(callIndex, state, mode, reason);
                }), System.Windows.Threading.DispatcherPriority.Render, null);
            }
            catch (Exception e)
            {
                log.Error(e);
            }
        }

        /// <summary>
        /// The remaining obsolete native media callbacks and this private method have empty bodies,
        /// so those media events are ignored by this class.
        /// </summary>
        [Obsolete]
        private void EnterAnnotationState()
        {

        }

        [Obsolete]
        public void onDummyKeyFrameRequest()
        {
          
        }

        [Obsolete]
        public void onEVBiasChange()
        {
          
        }

        [Obsolete]
        public void onEVBiasReset()
        {
           
        }

        [Obsolete]
        public void onEventReport(EventReportInfoManaged info)
        {
           
        } // 事件报告

        [Obsolete]
        public void onExStreamStateChanged(ExStreamStateManaged info)
        {
          
        }

        [Obsolete]
        public void onExStreamVideoReceived(ExStreamVideoInfoManaged info)
        {
            
        }

        [Obsolete]
        public void onExStreamVideoRemoved(ExStreamVideoInfoManaged info)
        {
            
        }

        [Obsolete]
        public void onFaceDetected()
        {
           
        }

        [Obsolete]
        public void onFileReady()
        {
            
        }

        [Obsolete]
        public void onHoldMedia(int callIndex, bool onHold)
        {
           
        }

        [Obsolete]
        public void onHowlingDetected()
        {

        }

        [Obsolete]
        public void onIMNotification(IMNotificationManaged info)
        {
           
        }

        /// <summary>
        /// Inspection, live status and media exception events are not marked obsolete but are
        /// likewise ignored here.
        /// </summary>
        public void onInspectionInfoChange(InspectionInfoManaged info)
        {
           
        }

        public void onLiveStatusNotification(int callIndex, bool isStart, string uri)
        {
           
        }

        public void onMediaException()
        {
           
        }

        [Obsolete]
        public void onMediaFileEvent(MediaFileEventArgMananged arg)
        {
          
        }
        #endregion
    }
}
