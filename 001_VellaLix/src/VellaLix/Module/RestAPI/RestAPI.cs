/*
 * Wraps the server's REST endpoints for login, logout, SDK user and conference lookup, call-info
 * lookup and site lookup, plus setters that feed the shared Provision and RestUris objects. Each
 * request method builds its URL from mUris, serializes a body with JsonUtil and hands it to
 * HttpConnector together with a response handler. Each handler here first runs
 * GetRestResponseStatusCode, which turns the HTTP status and the body's error code into a
 * RestAPIResults, and then parses the payload and reports through mCallbacks. The login paths fill
 * the loginRequest field, and the response handlers later read the account back from it. A
 * successful anonymous login stores the security key and user id on mUris before it starts a batch
 * of follow-up requests.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using log4net.Appender;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using Newtonsoft.Json;
using VellaLix.Utils.http;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using System.Management;
using VellaLix.Module.DataCenter;
using System.Reflection;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using WinXYSDK;
using System.Net.Sockets;
using System.Device.Location;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Builds every endpoint URL. Login responses write the security key, user id and model
        /// into it, so requests made after login carry that session state.
        /// </summary>
        public RestUris mUris;
        /// <summary>
        /// Collects media, network and identity settings through the setters below. It is also
        /// handed to AppRestAPI, so changes made here are visible to that object.
        /// </summary>
        private Provision mProvision;
        /// <summary>
        /// Holds the last LoginResponse stored by the anonymous login handler.
        /// </summary>
        public LoginResponse loginData;
        private IRestAPICallBacks mCallbacks;
        private IDatabaseMgr mDbMgr;
        private PhoneRegisterAndLoginRequest anonymousRegisterAndLoginRequest;

        public MeetingRestAPI MeetingAPI { get; }
        public AppRestAPI AppAPI { get; }
        public InitRestAPI InitAPI { get; }
        public AccountRestAPI AccountAPI { get; }

        /// <summary>
        /// mCpuSpec must be created before Provision, because Provision takes it in its
        /// constructor. Each sub-API is built from this same mUris, so later changes to server
        /// address or session state are seen through it.
        /// </summary>
        public RestAPI(IRestAPICallBacks callbacks, IDatabaseMgr dbMgr, WinDeviceType deviceType)
        {
            mCallbacks = callbacks;
            mDbMgr = dbMgr;
            mUris = new RestUris(deviceType);
            loginAssistantRequest = new LoginAssistantRequest();
            // The device serial is read once here, and the assistant request keeps that value for
            // its lifetime.
            loginAssistantRequest.deviceSn = VellaLix.Utils.Common.SysInfoUtil.getSystemSerial();
            mCpuSpec = new CPUSpec();
            mProvision = new Provision(deviceType, mCpuSpec);
            
            InitAPI = new InitRestAPI(mUris);
            AccountAPI = new AccountRestAPI(mUris);
            MeetingAPI = new MeetingRestAPI(mUris);
            AppAPI = new AppRestAPI(mUris, mProvision);
        }

        public void ResetData()
        {
            mUris.ResetData();
        }
        public void UpdateCallInfo(CallStateChangedInfoManaged callInfo)
        {
            mUris.UpdateCallInfo(callInfo);
        }
        string mChangedPassword = string.Empty;
        UserProfile mUserProfile = new UserProfile();
        GeoCoordinateWatcher mGeoCoordinateWatcher = null;
        string mNemoRoomSn = "";
        int mConnectTestSeq = 0;
        CPUSpec mCpuSpec = null;

        /// <summary>
        /// Logs the manufacturer, model, OS caption and version from WMI's Win32_OperatingSystem
        /// class, and the CPU details from mCpuSpec. Any exception, including a WMI failure, is
        /// caught and only its stack trace is logged, so a diagnostic failure never stops the
        /// caller.
        /// </summary>
        public void LogSystemInfo()
        {
            try
            {
                log.Info("SysInfo: Manufactuer = " + SysInfoUtil.getManufacturer());
                log.Info("SysInfo: Model       = " + SysInfoUtil.getModel());

                ManagementClass osMgr = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection os = osMgr.GetInstances();
                foreach (ManagementObject Feedback in os)
                {
                    // The null-conditional ToString logs an empty value instead of throwing when
                    // WMI leaves a property unset.
                    log.Info("SysInfo: OS Caption  = " + Feedback.Properties["Caption"].Value?.ToString());
                    log.Info("SysInfo: OS Version  = " + Feedback.Properties["Version"].Value?.ToString());
                }

                log.Info("SysInfo: CPU Name                      = " + mCpuSpec.CPU_Name);
                log.Info("SysInfo: CPU MaxClockSpeed             = " + mCpuSpec.CPU_MaxClockSpeed);
                log.Info("SysInfo: CPU NumberOfCores             = " + mCpuSpec.CPU_NumberOfCores);
                log.Info("SysInfo: CPU NumberOfLogicalProcessors = " + mCpuSpec.CPU_NumberOfLogicalProcessors);
            }
            catch (Exception exception)
            {
                log.Error(exception.StackTrace);
            }
        }
        ThirdLoginRequest ThirdRequest = null;
        LoginRequest loginRequest = null;
        QrCodeLoginRequest qrLoginRequest = null;
        LXLoginRequest lxLoginRequest = null;
        ScanLoginTickets tickets = null;

        /// <summary>
        /// Creates the shared loginRequest only once, filled with empty account, model and password
        /// and with the PC_CLIENT device type. Later callers overwrite fields on that same object
        /// rather than getting a fresh one. The null check runs outside the lock.
        /// </summary>
        private void PrepareLoginRequest()
        {
            if (loginRequest == null)
            {
                lock (this)
                {
                    loginRequest = new LoginRequest();
                    loginRequest.account = "";
                    loginRequest.deviceSn = VellaLix.Utils.Common.SysInfoUtil.getSystemSerial();
                    loginRequest.deviceType = (int)WinDeviceType.PC_CLIENT;
                    loginRequest.model = "";
                    loginRequest.password = "";
                    
                }
            }

        }
        //处理GET/PUT/POST/DELETE请求返回的错误情况
        public RestAPIResults GetRestResponseStatusCode(HttpResponse httpResponse)
        {

            if (httpResponse == null)
            {
                log.Info("GetRestResponseStatusCode httpResponse is null");
                return RestAPIResults.NoResponse;
            }
            int nCode = httpResponse.Code;
            if (nCode >= 200 && nCode < 300)
            {
                return RestAPIResults.NoError;
            }

            // -1 matches no case in the inner switches below, so a missing or unparsed error code
            // always lands on each status's default branch.
            int errorCode = -1;
            if (httpResponse.hasData())
            {
                try
                {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("GetRestResponseStatusCode exception data is: " + buf);
                    RestAPIExecptionResponse tmpResponse = (RestAPIExecptionResponse)JsonUtil.toObject(buf, typeof(RestAPIExecptionResponse));
                    if (tmpResponse != null)
                    {
                        errorCode = tmpResponse.errorCode;
                    }
                }
                catch (Exception e)
                {
                    log.Info("GetRestResponseStatusCode exception : " + e.ToString());
                    // An exception while decoding or parsing returns ServerError at once. This
                    // skips the status switch below, including the 401 callback.
                    return RestAPIResults.ServerError;
                }
            }
            switch (nCode)
            {
                case 401:
                    // A 401 is the only status that triggers a side effect. The 401 callback fires
                    // every time this mapping sees a 401, whichever request produced it.
                    mCallbacks.onRestResponseWith401Error();
                    return RestAPIResults.E_401_InvalidConfPassword;
                case 402:
                    // A 402 maps to ServerError whatever errorCode the body carries.
                    return RestAPIResults.ServerError;
                case 403:
                    switch (errorCode)
                    {
                        case 1000003:
                            return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                        case 1000004:
                            return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                        case 2008:
                            return RestAPIResults.E_403_2008_InvalidDeviceSn;
                        case 2016:
                            return RestAPIResults.E_403_2016_RestrictedUser;
                        case 2018:
                            return RestAPIResults.E_403_2018_NotEnterpriseUser;
                        case 2001:
                            return RestAPIResults.E_403_2001_InvalidAccountPsw;
                        case 2009:
                            return RestAPIResults.E_403_2009_TooManyCountCode;
                        case 2024:
                            return RestAPIResults.E_403_2024_LOGIN_LICENSE_MAX_COUNT_EXCEED;
                        case 2030:
                            return RestAPIResults.E_403_2030_PhoneNumberError;
                        case 2032:
                            return RestAPIResults.E_403_2032_AlreadyRegistered;
                        case 2033:
                            return RestAPIResults.E_403_2033_PhoneNumberNull;
                        case 2034:
                            return RestAPIResults.E_403_2034_VertifyCodeError;
                        case 2035:
                            return RestAPIResults.E_403_2035_MaxRequestTimes;
                        case 2036:
                            return RestAPIResults.E_403_2036_NotRegistered;
                        case 2040:
                            return RestAPIResults.E_403_2040_PasswordExpired;
                        case 2043:
                            return RestAPIResults.E_403_2043_TwoStepVerify;
                        case 3080:
                            return RestAPIResults.E_403_3080_InvalidPassword;
                        case 4101:
                            return RestAPIResults.E_403_4101_MaxRequestTimes;
                        case 4102:
                            return RestAPIResults.E_403_4102_VerifyCodeSendOver5TimesPer24H;
                        case 4103:
                            return RestAPIResults.E_403_4103_PswErrorOver5Times;
                        case 4104:
                            return RestAPIResults.E_403_4104_PasswordError;
                        case 600001:
                            return RestAPIResults.E_40X_600001_EmailExist;
                        default:
                            // Any unlisted 403 code, including the -1 default, is treated as a
                            // user/password error.
                            return RestAPIResults.E_403_UserPasswordError;
                    }
                // Several error codes appear under both 400 and 403 but map differently. For
                // example, 2030 gives a phone-number error under 403 and a password-expired result
                // under 400.
                case 400:
                    switch (errorCode)
                    {
                        case 1000003:
                            return RestAPIResults.E_1000003_UserRegisterInLockedDays;
                        case 1000004:
                            return RestAPIResults.E_1000004_UserLoginUseCustomClient;
                        case 2016:
                            return RestAPIResults.E_403_2016_RestrictedUser;
                        case 2030:
                            return RestAPIResults.E_400_2030_PasswordExpired;
                        case 2034:
                            return RestAPIResults.E_400_2034_ActivationCodeError;
                        case 2037:
                            return RestAPIResults.E_400_2037_BindCodeError;
                        case 3080:
                            return RestAPIResults.E_400_3080_InvalidPassword;
                        case 3903:
                            return RestAPIResults.E_400_3903_NotEnterpriseMeeting;
                        case 3904:
                            return RestAPIResults.E_400_3904_NoStorageSpace;
                        case 700001:
                        // 700001 and 700002 fall through to the same touch-license-invalid result.
                        case 700002:
                            return RestAPIResults.E_400_700001_TouchLicenseInvalid;
                        case 700003:
                            return RestAPIResults.E_400_700003_TouchLicenseUsed;
                        case 600001:
                            return RestAPIResults.E_40X_600001_EmailExist;
                        case 639:
                            return RestAPIResults.USER_CONF_STORAGE_EXCEED;
                        case 640:
                            return RestAPIResults.DEP_CONF_STORAGE_EXCEED;
                        case 641:
                            return RestAPIResults.ENT_CONF_STORAGE_EXCEED;
                        case 90002:
                            return RestAPIResults.invalid_token;
                        case 90003:
                            return RestAPIResults.invalid_grant;
                        case 467:
                            return RestAPIResults.RECORD_EXCEED_CONCURRENCY_LIMIT;
                        case 2004:
                            return RestAPIResults.E_400_2004_Emptyaccount;
                        case 2009:
                            return RestAPIResults.E_400_2009_PHONE_Need_CountryCode;
                        case 2025:
                            return RestAPIResults.E_400_2025_permission_expired;
                        case 2050:
                            return RestAPIResults.E_400_2050_STR_REGISTER_ERROR_FOR_TAIWAN;
                        case 3069:
                            return RestAPIResults.E_400_3069_enterprise_forbid_change_name;
                        default:
                            return RestAPIResults.E_400_Error;
                    }
                case 410:
                    return RestAPIResults.E_410_VersionTooLow;
                // Under a 500 only errorCode 1000010 gets its own result. For example, a 500 with
                // errorCode 5 maps to ServerError.
                case 500:
                    switch (errorCode)
                    {
                        case 1000010:
                            return RestAPIResults.E_500_1000010_REGIST_NOT_SUPPORT;
                        default:
                            return RestAPIResults.ServerError;
                    }
                // Statuses with no case of their own, such as 404 or 503, map to ServerError.
                default:
                    return RestAPIResults.ServerError;
            }

        }

        public void setServerAddress(DBAddressInfo info)
        {
            mUris.SetServerAddress(info);
        }
        public void setDomainServerAddress(string addr)
            { mUris.SetDomainServerAddress(addr); }
        public DBAddressInfo ServerAddress()
        {
            return mUris.ServerAddress;
        }
        public void setCustomerKey(string customerKey)
        {
            mUris.SetCustomerKey(customerKey);
        }
        public LoginRequest getLoginRequest()
        {
            PrepareLoginRequest();
            return loginRequest;
        }
        public void setProvisionMediaConfig(string config)
        {
            mProvision.mediaConfig = config;
        }
        public void setProvisionRemoteSDKConfig(string config)
        {
            mProvision.RemoteSDKConfig = config;
        }
        public void setDisplayName(string displayName)
        {
            mProvision.displayName = displayName;
        }
        /// <summary>
        /// Returns true only when the value actually changes. For example, calling it with true
        /// while ICE is already enabled returns false and writes nothing, so callers can skip
        /// re-applying an unchanged setting.
        /// </summary>
        public bool setEnableIce(bool enable)
        {
            if (enable == mProvision.enableIce)
            {
                return false;
            }
            mProvision.enableIce = enable;
            return true;
        }
        /// <summary>
        /// Uses the same change-detection rule as setEnableIce: it returns false and leaves
        /// Provision untouched when the flag already matches.
        /// </summary>
        public bool setFaceDetectEnable(bool enable)
        {
            if (mProvision.enableFaceDetect == enable)
            {
                return false;
            }
            mProvision.enableFaceDetect = enable;
            return true;
        }
        public void setFeccOri(int ori = 22)
        {
            mProvision.feccOri = ori;
        }
        /// <summary>
        /// A non-empty host together with a port other than -1 is stored as "host:port", so host
        /// "proxy" and port 8080 become "proxy:8080". An empty host or a port of -1 clears the
        /// forced media address.
        /// </summary>
        public void setMediaProxy(string hostAddr, int port)
        {
            if (hostAddr != string.Empty && port != -1)
            {
                mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR = hostAddr + ":" + port;
            }
            else
            {
                mProvision.KEY_FORCE_MEDIA_REMOTE_ADDR = string.Empty;
            }
        }
        public void setAppVideoParam(AppVideoParam param)
        {
            mProvision.maxFrameRateRx = param.MaxRxFrameRate;
            mProvision.maxFrameRateTx = param.MaxTxFrameRate;
            mProvision.maxResolutionRx = param.MaxRxResolution;
            mProvision.maxResolutionTx = param.MaxTxResolution;
            mProvision.enableThumb360p = param.EnableThumb360p;
            mProvision.layoutMode = param.layoutMode;
            mProvision.encoderGroups = param.EncoderGroupsPVTX;
            mProvision.KEY_DBA_DOWN_LINK_LIMIT = param.MaxBandwidth;
            // One MaxBandwidth value sets both the down-link and the up-link limit, so the two
            // limits always end up equal.
            mProvision.KEY_DBA_UP_LINK_LIMIT = param.MaxBandwidth;
        }
        public void setSOCKSProxyParam(string ip, int port, string username, string pwd)
        {
            mProvision.SocksProxyIp = ip;
            mProvision.SocksProxyPort = port;
            mProvision.SocksProxyUserName = username;
            mProvision.SocksProxyPassword = pwd;
        }
        /// <summary>
        /// Builds a ThirdLoginRequest from the CPU spec, device serial and display name. It then
        /// replaces loginRequest with a copy of the shared fields, because the anonymous response
        /// handler reads the account from loginRequest. The model is number plus "Win". The body is
        /// sent as a PUT, and the reply goes to the same handler as anonymousLogin.
        /// </summary>
        public void anonymousWXworkLogin(string number, string code, string personid, string displayName)
        {
            Uri uri = mUris.getWXworkIAuthLoginUrl();
            log.Info(String.Format("<--anonymousWXworkLogin-->number: {0} displayName : {1}", number, displayName));
            ThirdRequest = new ThirdLoginRequest()
            {
                code = code,
                thirdPlatform = "",
                account = personid,
                deviceSn = VellaLix.Utils.Common.SysInfoUtil.getSystemSerial(),
                deviceType = (int)WinDeviceType.PC_CLIENT,
                cores = mCpuSpec.CPU_NumberOfCores,
                freq = 0,
                cpu = mCpuSpec.CPU_Name,
                deviceDisplayName = displayName,
                deviceToken = "",
                hardVersion = "",
                model = number + "Win",
                packageName = "sdongmeeting",
                password = "",
                softVersion = VersionUtil.getSoftwareVersion()
            };
            this.loginRequest = new LoginRequest()
            {
                account = this.ThirdRequest.account,
                deviceDisplayName = this.ThirdRequest.deviceDisplayName,
                deviceSn = this.ThirdRequest.deviceSn,
                deviceType = this.ThirdRequest.deviceType,
                model = this.ThirdRequest.model,
                password = this.ThirdRequest.password
            };
            // The model is copied onto mUris so that later URLs carry the same model string that
            // was sent in the login body.
            this.mUris.model = this.ThirdRequest.model;
            string json = JsonUtil.toJson(this.ThirdRequest);
            HttpRequest req = new HttpPut(uri);
            req.setData(json);
            log.Info("anonymousWXworkLogin  loginRequest:" + json);
            HttpConnector.postExecute(req, handlAnonymouseLoginResponse);
        }
        /// <summary>
        /// Reuses the shared loginRequest and only sets its display name. Account and password keep
        /// whatever an earlier login left on that object.
        /// </summary>
        public void anonymousLogin(string displayName)
        {
            PrepareLoginRequest();
            log.Info(String.Format("<--anonymousLogin--> displayName :{0}", displayName));
            loginRequest.deviceDisplayName = displayName;
            string json = JsonUtil.toJson(loginRequest);
            Uri uri = mUris.getAnonymousLoginUrl();
            HttpRequest req = new HttpPut(uri);
            req.setData(json);
            HttpConnector.postExecute(req, handlAnonymouseLoginResponse);
        }

        /// <summary>
        /// On NoError, parses the LoginResponse and copies the session state onto other objects.
        /// The security key and user id go to mUris, and the device id, user id, call URI and
        /// display name go to Provision. It then starts the follow-up requests and reports the
        /// profile. Any exception in this block downgrades the result to ServerError. The final
        /// onRestLoginResult always fires exactly once, and after a late exception it may still
        /// carry the parsed object.
        /// </summary>
        private void handlAnonymouseLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);

            log.Info(string.Format("handlAnonymouseLoginResponse,result:{0}", restAPIResult));
            LoginResponse tmpReponse = null;
            if (restAPIResult == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);

                log.Info("handlAnonymouseLoginResponse:" + LogUtil.Base64Log(" " + buf));

                try
                {
                    tmpReponse = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    // The identity is taken from loginRequest.account, so it reflects whichever
                    // login method last filled that object.
                    tmpReponse.indentity = loginRequest.account;
                    loginData = tmpReponse;
                    mUris.mSecureKey = tmpReponse.securityKey;
                    mUris.userid = tmpReponse.userProfile.id;
                    mProvision.deviceId = tmpReponse.userDevice.id;

                    UserProfile deviceUserProfile = tmpReponse.userProfile;
                    if (deviceUserProfile != null)
                    {
                        mProvision.id = deviceUserProfile.id.ToString();
                        // An empty callUri from the server is replaced by a built "id@deviceType"
                        // URI. For example, profile id 42 with device type "PC" gives "42@PC".
                        mProvision.uri = string.IsNullOrEmpty(tmpReponse.callUri) ? startCallUri(deviceUserProfile.id.ToString(), mProvision.deviceType) : tmpReponse.callUri;
                        mProvision.displayName = deviceUserProfile.displayName;
                    }
                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                    // These requests are started only after mUris holds the new security key and
                    // user id, since they are built from mUris.
                    GetBaseInfo();
                    GetMakeCallBaseInfo();
                    checkContactVersion();
                    getServerConfig();
                    GetMultiConfig(tmpReponse.indentity, tmpReponse.enterpriseSecurityConfigTimeMillis);
                    getDeviceConfig();
                    getDeviceList();
                    getCloudMeetingList(-1);
                    getEnterpriseInfo();
                    mCallbacks.onRestUserProfileChanged(tmpReponse.userProfile, tmpReponse.userInEnterprise,
                        tmpReponse.userDevice, tmpReponse.securityKey, false, false);
                }
                catch (Exception e)
                {
                    log.Info("handlAnonymouseLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    restAPIResult = RestAPIResults.ServerError;
                }
            }

            mCallbacks.onRestLoginResult(tmpReponse, restAPIResult);
        }

        public void anonymousCallInfo(string shareCode)
        {
            log.Info(String.Format("<--getSDKCallUriInfo--> shareCode :{0}", shareCode));
            Uri uri = mUris.getAnonymousCallUriInfo(shareCode);
            HttpRequest req = new HttpGet(uri);
            HttpConnector.postExecute(req, handleAnonymousCallInfo);
        }
        /// <summary>
        /// A response object is parsed only when the result is NoError and the body is non-empty.
        /// In every other case the callback still fires, with a null object and the mapped result.
        /// </summary>
        private void handleAnonymousCallInfo(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
            CallUrlInfoResponse tmpReponse = null;
            if (restAPIResult == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleAnonymousCallInfo <--get call url info --> buf :" + LogUtil.Base64Log(buf));
                tmpReponse = (CallUrlInfoResponse)JsonUtil.toObject(buf, typeof(CallUrlInfoResponse));
            }
            mCallbacks.onRestCallUrlInfo(CallInfoType.ANONYMOUS, tmpReponse, restAPIResult);
        }

        public void anonymousLogout()
        {
            Uri uri = mUris.getLogout();
            HttpRequest req = new HttpPut(uri);
            HttpConnector.postExecute(req, handleAnonLogoutResponse);
        }

        /// <summary>
        /// Clears the call URI, display name, security key and user id whatever the server
        /// answered, so the local session is dropped even when the logout request fails. No
        /// callback is raised.
        /// </summary>
        private void handleAnonLogoutResponse(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
            mProvision.uri = "@DESK";
            mProvision.displayName = "";
            mUris.mSecureKey = "";
            mUris.userid = -1;
            log.Info("handleAnonLogoutResponse res: " + restAPIResult.ToString());
        }

        /// <summary>
        /// Fills the shared loginRequest the same way LoginAction does, with the model set to
        /// username plus "Win", and routes the reply to handleLoginResponse. Unlike LoginAction, it
        /// does not copy the model onto mUris.
        /// </summary>
        public void sdkLogin(string extId, string username, string password)
        {
            PrepareLoginRequest();
            loginRequest.deviceDisplayName = string.Empty;
            loginRequest.account = username;
            loginRequest.password = password;
            loginRequest.model = username + "Win";
            string json = JsonUtil.toJson(loginRequest);
            Uri uri = mUris.getLogin();
            HttpRequest req = new HttpPut(uri);
            req.setData(json);
            log.Info("sdk login loginRequest:" + LogUtil.Base64Log(loginRequest.ToString()));
            HttpConnector.postExecute(req, handleLoginResponse);
        }
        public void sdkLogout()
        {
            Uri uri = mUris.getSDKLogout();
            HttpRequest req = new HttpPut(uri);
            HttpConnector.postExecute(req, handleLogoutResponse);
        }
        public void sdkGetUser(string extId, string displayName, string extUserId)
        {
            Uri uri = mUris.getSDKUser(extId, displayName, extUserId);
            HttpRequest req = new HttpGet(uri);
            HttpConnector.postExecute(req, handleSDKUserResponse);
        }
        public void sdkLoginSN(string extId, string sn)
        {
            Uri uri = mUris.getSDKLoginSN(extId);
            HttpRequest req = new HttpPut(uri);
            // The JSON body is built by string concatenation, with the serial inserted as is next
            // to a fixed "winsdk" model.
            req.setData("{ \"sn\": \"" + sn + "\", \"model\": \"winsdk\" }");
            HttpConnector.postExecute(req, handleNemoRoomLoginResponse);
        }
        public void sdkActivateSN(string activateCode, string sn)
        {
            Uri uri = mUris.getSDKActivateSN();
            HttpRequest req = new HttpPost(uri);
            req.setData("{ " +
                " \"activationCode\": \"" + activateCode + "\", " +
                " \"sn\": \"" + sn + "\", " +
                " \"model\":\"winsdk\" " +
                "}");
            HttpConnector.postExecute(req, handleNemoRoomTouchLicenseActiveResponse);
        }
        /// <summary>
        /// The callback receives the parsed user only on NoError with a body. Otherwise it receives
        /// null and the mapped result.
        /// </summary>
        private void handleSDKUserResponse(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
            if (restAPIResult == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                SDKUserResponse tmpReponse = (SDKUserResponse)JsonUtil.toObject(buf, typeof(SDKUserResponse));
                mCallbacks.onRestSDKUserResponse(tmpReponse, RestAPIResults.NoError);
            }
            else
            {
                mCallbacks.onRestSDKUserResponse(null, restAPIResult);
            }
        }
        public void sdkGetConference(string extId, SDKConferenceRequest request)
        {
            Uri uri = mUris.getSDKConference(extId);
            string json = JsonUtil.toJson(request);
            HttpRequest req = new HttpPost(uri);
            req.setData(json);
            HttpConnector.postExecute(req, handleSDKConferenceResponse);
        }
        /// <summary>
        /// Follows the same pattern as handleSDKUserResponse: on NoError with a body the parsed
        /// conference goes to the callback, otherwise null goes with the mapped result.
        /// </summary>
        private void handleSDKConferenceResponse(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
            if (restAPIResult == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                SDKConferenceResponse tmpReponse = (SDKConferenceResponse)JsonUtil.toObject(buf, typeof(SDKConferenceResponse));
                mCallbacks.onRestSDKConferenceResponse(tmpReponse, RestAPIResults.NoError);
            }
            else
            {
                mCallbacks.onRestSDKConferenceResponse(null, restAPIResult);
            }
        }

        /// <summary>
        /// Follows one of three paths. If a cached LoginResponse is supplied, the request is
        /// skipped and the success handler runs through HttpConnector.postRunAction. If the domain
        /// server equals the zone host, the zone domain is resolved first and the login runs in its
        /// continuation. Otherwise the login is sent straight away.
        /// </summary>
        public void Login(string username, string password, LoginResponse loginRep)
        {
            if (loginRep != null)
            {
                HttpConnector.postRunAction(() =>
                {
                    handleLoginSuccessResponse(loginRep, RestAPIResults.NoError);
                });
                return;
            }
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
            {
                // The device type and account are sent to GetZoneDomain so the zone can be chosen
                // before the real login request goes out.
                Dictionary<string, object> param = new Dictionary<string, object>();
                param.Add("Type", WinDeviceType.PC_CLIENT);
                param.Add("Account", username);
                GetZoneDomain(() =>
                {
                    LoginAction(username, password);
                }, param);
            }
            else
            {
                LoginAction(username, password);
            }
        }

        public LoginAssistantRequest loginAssistantRequest;
        /// <summary>
        /// Overwrites the account, password and model on the shared loginRequest, so a username of
        /// "user1" gives the model "user1Win". The model is mirrored onto mUris before the PUT is
        /// sent. The reply is handled by handleLoginResponse.
        /// </summary>
        private void LoginAction(String username, string password)
        {
            PrepareLoginRequest();
            loginRequest.deviceDisplayName = string.Empty;
            loginRequest.account = username;
            loginRequest.password = password;
            loginRequest.model = username + "Win";
            mUris.model = loginRequest.model;
            string json = JsonUtil.toJson(loginRequest);
            Uri uri = mUris.getLogin();
            HttpRequest req = new HttpPut(uri);
            req.setData(json);
            log.Info("normal login loginRequest:" + LogUtil.Base64Log(loginRequest.ToString()));
            HttpConnector.postExecute(req, handleLoginResponse);
        }

        /// <summary>
        /// Joins an id and a type with "@". For example, "42" and "PC" give "42@PC".
        /// </summary>
        string startCallUri(string value, string type)
        {
            return value + "@" + type;
        }
        /// <summary>
        /// Expects the login payload wrapped inside a TokenLoginResponse, and unwraps it from its
        /// data member before taking the same success path as handleLoginResponse.
        /// </summary>
        private void handleTokenLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
            TokenLoginResponse tmpTokenReponse = null;
            LoginResponse tmpReponse = null;
            if (restAPIResult == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);

                try
                {
                    log.Info("---login--- handleTokenLoginResponse:" + LogUtil.Base64Log(buf));
                    tmpTokenReponse = (TokenLoginResponse)JsonUtil.toObject(buf, typeof(TokenLoginResponse));
                    if (tmpTokenReponse != null)
                    {
                        tmpReponse = tmpTokenReponse != null ? tmpTokenReponse.data : null;
                        // The identity is left empty for an isRalvozoLogin login; otherwise it is
                        // the account from loginRequest.
                        tmpReponse.indentity = mUris.isRalvozoLogin ? "" : loginRequest.account;
                        handleLoginSuccessResponse(tmpReponse, restAPIResult);
                    }
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    restAPIResult = RestAPIResults.ServerError;
                    mCallbacks.onRestLoginResult(tmpReponse, restAPIResult);
                }
            }
            else
                mCallbacks.onRestLoginResult(httpResponse, restAPIResult);
        }

        private string sitePathId = null;

        /// <summary>
        /// On NoError, parses the body into a LoginResponse, sets its identity and passes it to
        /// handleLoginSuccessResponse. A parse or handler exception reports ServerError with
        /// whatever was parsed. A non-success status passes the raw HttpResponse to
        /// onRestLoginResult instead of a LoginResponse.
        /// </summary>
        private void handleLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
            LoginResponse tmpLoginResponse = null;

            if (restAPIResult == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);

                try
                {
                    log.Info("---login--- response:" + LogUtil.Base64Log(buf));
                    tmpLoginResponse = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                    // loginRequest is null-checked here because Login with a cached response can
                    // reach this path without PrepareLoginRequest having run.
                    tmpLoginResponse.indentity = mUris.isRalvozoLogin ? "" : loginRequest?.account;
                    handleLoginSuccessResponse(tmpLoginResponse, restAPIResult);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    restAPIResult = RestAPIResults.ServerError;
                    mCallbacks.onRestLoginResult(tmpLoginResponse, restAPIResult);
                }
            }
            else
            {
                mCallbacks.onRestLoginResult(httpResponse, restAPIResult);
            }
        }

        private PhoneLoginRequest phoneRequest = new PhoneLoginRequest();

        public void GetDefaultSite(string callUrl)
        {
            Uri uri = mUris.getDefaultSite(callUrl);
            HttpRequest req = new HttpGet(uri);
            // The callback fires once in every case. A successful parse reports the site and
            // returns early. A parse failure falls through and reports null.
            HttpConnector.postExecute(req, httpResponse =>
                {
                    RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
                    log.Info("handleGetDefaultSite res: " + restAPIResult.ToString());
                    if (restAPIResult == RestAPIResults.NoError && httpResponse.hasData())
                    {
                        try
                        {
                            string buf = Encoding.UTF8.GetString(httpResponse.Data);
                            log.Info("<--handleGetDefaultSite resp info --> buf :" + buf);
                            AutonetTestServer up = (AutonetTestServer)JsonUtil.toObject(buf, typeof(AutonetTestServer));
                            mCallbacks.onRestGetDefaultSite(up, restAPIResult);
                            return;
                        }
                        catch (Exception e)
                        {
                            log.Error(e.ToString());
                        }
                    }
                    // NoError is turned into ServerError here because this line is reached with
                    // NoError only when the body was missing or failed to parse. For example, a
                    // 200 with an empty body reports null with ServerError, while a 403 keeps its
                    // mapped result.
                    mCallbacks.onRestGetDefaultSite(null, restAPIResult == RestAPIResults.NoError ? RestAPIResults.ServerError : restAPIResult);
                });
        }
        public void GetcloudMeetingNum(string meetingNum)
        {
            Uri uri = mUris.getCloudMeetingResource(meetingNum);
            HttpRequest req = new HttpGet(uri);
            HttpConnector.postExecute(req, httpResponse =>
            {
                RestAPIResults restAPIResult = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetcloudMeetingNum res: " + restAPIResult.ToString());
                if (restAPIResult == RestAPIResults.NoError && httpResponse.hasData())
                {
                    try
                    {
                        string buf = Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("<--handleGetcloudMeetingNum resp info --> buf :" + LogUtil.Base64Log(buf));
                        CloudMeetingResponseData up = (CloudMeetingResponseData)JsonUtil.toObject(buf, typeof(CloudMeetingResponseData));
                        // A null parse result makes this member access throw, which the catch
                        // turns into the ServerError report below.
                        mCallbacks.onRestGetMeetingNum(up.CloudMeetingData, restAPIResult);
                        return;
                    }
                    catch (Exception e)
                    {
                        log.Error(e.ToString());
                    }
                }
                mCallbacks.onRestGetMeetingNum(null, restAPIResult == RestAPIResults.NoError ? RestAPIResults.ServerError : restAPIResult);
            });
        }

        /// <summary>
        /// Posts the serialized SignVo. onRestGetSoftSign is invoked only for a NoError reply with
        /// a body, so a caller sees no callback for any other outcome.
        /// </summary>
        [Obsolete]
        public void GetSoftSign(SignVo vo)
        {
            Uri uri = mUris.getSoftSignUri();
            HttpPost req = new HttpPost(uri);
            req.setData(JsonUtil.toJson(vo));
            HttpConnector.postExecute(req, resp =>
            {
                RestAPIResults restAPIResult = GetRestResponseStatusCode(resp);
                log.Info("handleGetSoftSignResponse res: " + restAPIResult.ToString());
                if (restAPIResult == RestAPIResults.NoError && resp.hasData())
                {
                    string buf = Encoding.UTF8.GetString(resp.Data);
                    log.Info("<-handleGetSoftSignResponse --> buf :" + buf);
                    SignResponse tmpReponse = (SignResponse)JsonUtil.toObject(buf, typeof(SignResponse));
                    mCallbacks.onRestGetSoftSign(tmpReponse, restAPIResult);
                }
            });
        }
    }
}
