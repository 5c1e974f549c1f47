/*
 * Sends the device's REST requests for room-device login, provisioning, logout, server
 * configuration and a set of one-off lookups. Most methods build an HttpGet, HttpPut or HttpPost
 * from an mUris getter and hand it to HttpConnector.postExecute together with a response handler.
 * Most handlers turn the response into a RestAPIResults code, decode the UTF-8 body only when the
 * code is NoError and data is present, deserialize it with JsonUtil and report through mCallbacks.
 * A successful login fills the shared mUris, mProvision and mNemoRoomSn state and then fires the
 * follow-up requests. Logout resets that shared state.
 */
#region

using System;
using System.Collections.Generic;
using System.Text;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;

#endregion

namespace VellaLix.Module.RestAPI {
    public partial class RestAPI {
        #region NemoRoomLogin method

        // 网管配置Token
        // NemoDyno login
        public void NemoRoomlogin(string sn, string model, LoginEPResponse lastLoginResp) {
            // Kept so that GetNemoRoomSN and getPortExpire can read it later; a successful login
            // may replace it with the sn the server returns.
            mNemoRoomSn = sn;
            mUris.model = model;
            // 启动前如果有数据，直接使用之前的数据
            if (lastLoginResp != null) {
                // A cached response skips the network login entirely. It is still routed through
                // postRunAction with NoError rather than called inline, and it triggers the same
                // follow-up requests as a fresh login.
                HttpConnector.postRunAction(() => {
                    handleNemoRoomLoginSuccess(lastLoginResp, RestAPIResults.NoError);
                });
            }
            else {
                // When the domain server equals the zone host, the zone domain is looked up first,
                // with Type BRUCE, IsTouch false and the sn. The actual login is deferred to the
                // callback given to GetZoneDomain.
                if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost) {
                    var info = new Dictionary<string, object> {
                        {
                            "Type", WinDeviceType.BRUCE
                        }, {
                            "IsTouch", false
                        }, {
                            "sn", sn
                        }
                    };
                    GetZoneDomain(() => {
                        NemeRoomLoginAction(sn, model);
                    }, info);
                }
                else {
                    NemeRoomLoginAction(sn, model);
                }
            }
        }

        private void NemeRoomLoginAction(string sn, string model) {
            // The JSON body is built by concatenation; for example, sn "A1" and model "M" give
            // {"sn":"A1", "model":"M"}.
            string data = "{\"sn\":\"" + sn + "\", \"model\":\"" + model + "\"}";

            Uri login = mUris.getLogin();
            var request = new HttpPut(login);

            request.setData(data);
            // Both the sn/model login and the touch login send their responses to
            // handleNemoRoomLoginResponse, so they share the same success path.
            HttpConnector.postExecute(request, handleNemoRoomLoginResponse, 3, null);
        }

        private void handleNemoRoomLoginResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            log.Info("handleNemoRoomLoginResponse res: " + code);
            // Any code other than NoError, or a NoError response with no body, is reported as a
            // login failure with a null response and that code.
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                LoginEPResponse loginResp = null;
                // Only an exception thrown while decoding or deserializing here turns into
                // ServerError. handleNemoRoomLoginSuccess catches its own exceptions.
                try {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--ep login resp info --> buf :" + LogUtil.Base64Log(buf));

                    // If deserialization yields null, handleNemoRoomLoginSuccess throws when it
                    // reads securityKey, and its catch reports ServerError.
                    loginResp = (LoginEPResponse)JsonUtil.toObject(buf, typeof(LoginEPResponse));
                    handleNemoRoomLoginSuccess(loginResp, code);
                }
                catch (Exception e) {
                    log.Info("handleNemoRoomLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            }
            else {
                mCallbacks.onRestLoginResult(null, code);
            }
        }

        /// <summary>
        /// The credentials and ids are written into mUris and mProvision before onRestLoginResult
        /// and the follow-up requests run. This way any of them that reads that shared state sees
        /// this login's values.
        /// </summary>
        private void handleNemoRoomLoginSuccess(LoginEPResponse loginResp, RestAPIResults result) {
            try {
                mUris.mSecureKey = loginResp.securityKey;
                // long.Parse throws if number is null or not numeric. The catch below then reports
                // ServerError and no follow-up requests are sent, but securityKey, already
                // written, stays set.
                mUris.userid = long.Parse(loginResp.number);
                mUris.deviceId = loginResp.id;

                mProvision.deviceId = loginResp.id;
                mProvision.id = loginResp.number;

                // APPSDK devices get the "&deviceType=7" URL suffix and a call URI built with
                // "BRUCE". Other devices use callUri from the response, or build one from the
                // provision's own deviceType when callUri is null or empty.
                if (mUris.mDeviceType == WinDeviceType.APPSDK) {
                    mUris.setUrlDeviceType("&deviceType=7");
                    mProvision.uri = startCallUri(mProvision.id, "BRUCE");
                }
                else {
                    mProvision.uri =
                        string.IsNullOrEmpty(loginResp.callUri) ? startCallUri(mProvision.id, mProvision.deviceType) : loginResp.callUri;
                }
                mProvision.displayName = loginResp.name;
                // The server's sn replaces the stored one only when it is non-empty and differs
                // from it.
                if (loginResp.sn != null && loginResp.sn.Length > 0 && mNemoRoomSn != loginResp.sn) {
                    // 优先使用loginResp中返回的sn值
                    mNemoRoomSn = loginResp.sn;
                }
                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();

                // Login success is reported before the follow-up requests are queued. Each
                // follow-up reports through its own callback, independently of the others.
                mCallbacks.onRestLoginResult(loginResp, result);

                // 拿到登录用的账号和密码 检查manager 是否属于新用户。
                checkContactVersion();
                // The device-info request is keyed by the login id just received, not by the
                // stored sn.
                GetNemoRoomDeviceInfo(loginResp.id.ToString());
                getNemoRoomServerConfig();
                getCustomizedFeatures();
                getFeatureProvision();
                getCloudMeetingList();
                getPortExpire();
                getScheduledEvents();
                getEnterpriseInfo();
            }
            catch (Exception e) {
                // Any exception in this method, including one thrown while queuing a follow-up
                // after onRestLoginResult has run, produces a call to onRestLoginResult with null
                // and ServerError.
                log.Info("NemoRoomLoginSuccessHandle, exception:" + e.StackTrace);
                mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
            }
        }

        // 获取SN
        public string GetNemoRoomSN() {
            return mNemoRoomSn;
        }

        // 网管触控登录配置Token
        // NemoDyno login
        public void NemoRoomTouchlogin(string machineCode, LoginEPResponse lastLoginResp) {
            // The touch variant has no cached-response path. It does the same zone-domain check,
            // sending IsTouch true and the machineCode instead of the sn.
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost) {
                var info = new Dictionary<string, object> {
                    {
                        "Type", WinDeviceType.BRUCE
                    }, {
                        "IsTouch", true
                    }, {
                        "machineCode", machineCode
                    }
                };
                GetZoneDomain(() => {
                    NemoTouchLoginAction(machineCode);
                }, info);
            }
            else {
                NemoTouchLoginAction(machineCode);
            }
        }

        private void NemoTouchLoginAction(string machineCode) {
            // For example, machineCode "X" gives {"machineCode":"X"}, which is PUT to the
            // touch-login URI.
            string data = "{\"machineCode\":\"" + machineCode + "\"}";

            Uri login = mUris.getBruceTouchLogin();
            var request = new HttpPut(login);

            request.setData(data);
            HttpConnector.postExecute(request, handleNemoRoomLoginResponse, 3, null);
        }

        // 网管触摸激活码验证请求 POST
        public void NemoRoomTouchLicenseActive(string machineCode, string activationCode) {
            // Activation is a POST carrying both codes; the response goes to
            // handleNemoRoomTouchLicenseActiveResponse.
            string data = "{\"machineCode\":\"" + machineCode + "\", \"activationCode\":\"" + activationCode + "\"}";

            Uri login = mUris.getBruceTouchLicenseActive();
            var request = new HttpPost(login);

            request.setData(data);
            HttpConnector.postExecute(request, handleNemoRoomTouchLicenseActiveResponse, 3, null);
        }

        /// <summary>
        /// onRestLicenseActiveResult is called for every response. respData is non-null only when
        /// the code is NoError and a body is present.
        /// </summary>
        private void handleNemoRoomTouchLicenseActiveResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            log.Info("handleNemoRoomTouchLicenseActiveResponse res: " + code);
            TouchLicenseActiveResp respData = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--ep license active resp info --> buf :" + buf);

                respData = (TouchLicenseActiveResp)JsonUtil.toObject(buf, typeof(TouchLicenseActiveResp));
            }
            mCallbacks.onRestLicenseActiveResult(respData, code);
        }


        // 获取网管设备信息
        public void GetNemoRoomDeviceInfo(string id) {
            log.Info("<--GetNemoRoomDeviceInfo-->");
            Uri uri = mUris.GetNemoRoomDeviceInfo(id);
            var request = new HttpGet(uri);

            // The body is passed to the callback as raw JSON text, not deserialized. On any
            // failure the callback gets string.Empty along with the code.
            HttpConnector.postExecute(request, httpResponse => {
                RestAPIResults code = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetNemoRoomDeviceInfo res: " + code);
                string buf = string.Empty;
                if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                    buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--NemoRoomDeviceInfo --> buf :" + buf);
                }
                mCallbacks.onRestGetNemoRoomDeviceInfo(buf, code);
            },  3, null);
        }

        // 请求签到退场开始抽签机回调
        public void getVoteBusiCallback(int busiType, string action, ConfMgmtVoteSignature voteObject) {
            log.Info("<--getVoteBusiCallback-->");
            Uri uri = mUris.getVoteCallbackUrl(busiType, action);
            var request = new HttpGet(uri);

            // The callback runs only for NoError with a body, and voteObject is passed through
            // unchanged. On any other outcome the caller receives nothing.
            HttpConnector.postExecute(request, httpResponse => {
                RestAPIResults code = GetRestResponseStatusCode(httpResponse);
                log.Info("handle getVoteBusiCallback res: " + code);
                string buf = string.Empty;
                if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                    buf = Encoding.UTF8.GetString(httpResponse.Data);
                    var resp = JsonUtil.toObject<VoteCallbackResponse>(buf);
                    log.Info("handle getVoteBusiCallback raw: " + buf);
                    mCallbacks.onRestGetVoteBusiCallback(resp, code, voteObject);
                }
            }, 3, null);
        }

        // 获取个人会议日程
        public void getScheduledEvents(long startTime = 0L, int days = 30) {
            Uri uri = null;
            // A startTime of 0 means "now", expressed as milliseconds since the Unix epoch in UTC.
            // For example, 1.5 seconds past the epoch gives 1500. Any other value is sent as
            // given, and days defaults to 30.
            if (startTime == 0L) {
                TimeSpan diff = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                uri = mUris.getScheduledEvents((long)diff.TotalMilliseconds, days);
            }
            else {
                uri = mUris.getScheduledEvents(startTime, days);
            }
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleScheduledEventsResponse, 3, null);
        }

        private void handleScheduledEventsResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            ScheduledEvent[] events = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleScheduledEventsResponse: " + buf);
                // A NoError response with an empty body leaves events null, the same as a failure;
                // the code is what tells the two apart.
                if (buf.Length > 0) {
                    events = (ScheduledEvent[])JsonUtil.toObject(buf, typeof(ScheduledEvent[]));
                }
            }
            log.Info("handleScheduledEventsResponse res: " + code);
            mCallbacks.onRestScheduledEventsResponse(events, code);
        }

        // 网管复位接口 PUT
        public void NemoRoomReset() {
            Uri uri = mUris.getBruceResetUrl();
            var request = new HttpPut(uri);

            HttpConnector.postExecute(request, handleNemoRoomResetResponse, 3, null);
        }

        /// <summary>
        /// The reset reports only the status code, never a body.
        /// </summary>
        private void handleNemoRoomResetResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            mCallbacks.onRestNemoRoomResetResponse(code);
        }

        // 获取自定义的特性配置信息 GET
        private void getCustomizedFeatures() {
            Uri uri = mUris.getCustomizedFeatures();
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleCustomizedFeaturesResponse, 3, null);
        }

        private void handleCustomizedFeaturesResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            CustomedFeatures customedFeatures = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleCustomizedFeaturesResponse: " + buf);
                if (buf.Length > 0) {
                    // The raw body is wrapped as the value of CustomedFeaturesArray so that it
                    // deserializes into a CustomedFeatures object. For example, a body of [{...}]
                    // becomes {"CustomedFeaturesArray":[{...}]}.
                    buf = "{\"CustomedFeaturesArray\":" + buf + "}";
                    customedFeatures = (CustomedFeatures)JsonUtil.toObject(buf, typeof(CustomedFeatures));
                }
            }
            log.Info("handleCustomizedFeaturesResponse res: " + code);
            mCallbacks.onRestCustomizedFeaturesResponse(customedFeatures, code);
        }

        // 接入网管将获取端口建档 GET
        public void getPortExpire() {
            // Uses mNemoRoomSn, which after login may be the sn returned by the server rather than
            // the one passed to NemoRoomlogin.
            Uri uri = mUris.getPortExpire(mNemoRoomSn);
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handlePortExpireResponse, 3, null);
        }

        private void handlePortExpireResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            PortExpire portExpire = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handlePortExpireResponse: " + buf);
                if (buf.Length > 0) {
                    portExpire = (PortExpire)JsonUtil.toObject(buf, typeof(PortExpire));
                }
            }
            log.Info("handlePortExpireResponse res: " + code);
            mCallbacks.onRestPortExpireResponse(portExpire, code);
        }

        // 获取特性配置请求 GET
        private void getFeatureProvision() {
            Uri uri = mUris.getFeatureProvision();
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleFeatureProvisionResponse, 3, null);
        }

        private void handleFeatureProvisionResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            FeatureProvision featureProvision = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleFeatureProvisionResponse: " + buf);
                if (buf.Length > 0) {
                    // 需要把返回的json 转为 object 对象, 不能再需转为 array
                    buf = "{\"config\":" + buf + "}";
                    // For example, a body of [{...}] becomes {"config":[{...}]} before
                    // deserialization.
                    featureProvision = (FeatureProvision)JsonUtil.toObject(buf, typeof(FeatureProvision));
                }
            }
            log.Info("handleFeatureProvisionResponse res: " + code);
            mCallbacks.onRestFeatureProvisionResponse(featureProvision, code);
        }

        public void getAiUserInfo(int userId) {
            log.Info(string.Format("<--get ai user info: {0}-->", userId));

            Uri uri = mUris.getAiUserInfo();
            var request = new HttpPost(uri);
            // userId is sent as a JSON number; for example, 42 gives {"id":42}.
            request.setData("{\"id\":" + userId.ToString() + "}");
            HttpConnector.postExecute(request, handleAiUserInfoResponse, 3, null);
        }

        /// <summary>
        /// resp stays null unless the code is NoError and a body is present. The callback runs in
        /// every case.
        /// </summary>
        private void handleAiUserInfoResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            AiUserInfoResponse resp = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("<--handleAiUserInfoResponse--> buf: " + buf);
                resp = (AiUserInfoResponse)JsonUtil.toObject(buf, typeof(AiUserInfoResponse));
            }
            mCallbacks.onRestAiUserInfo(resp, code);
        }

        public void GetAIUserProfile(int userId, string imageId) {
            log.Info(string.Format("<--GetAIUserProfile--> userId:{0} imageId:{1}", userId, imageId));

            Uri uri = mUris.getAiUserProfile(userId);
            HttpConnector.postExecute(new HttpGet(uri), httpResponse => {
                RestAPIResults code = GetRestResponseStatusCode(httpResponse);
                // Unlike the other handlers, a failed lookup still delivers a non-null, default
                // AiUserProfileResponse. Its userId and imageId are filled only on the success
                // path.
                var resp = new AiUserProfileResponse();
                if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--handleAiUserProfileResponse--> buf: " + buf);
                    resp = (AiUserProfileResponse)JsonUtil.toObject(buf, typeof(AiUserProfileResponse));
                    resp.userId = userId;
                    resp.imageId = imageId;
                }
                mCallbacks.onRestAiUserProfile(resp, code);
            }, 3, null);
        }

        // 获取网管回放URL
        // NemoDyno recorded url
        public string getNemoRoomLiveUrl() {
            return mUris.getNemoRoomLiveUrl();
        }

        // 进入SitPath每个区域Mbed的URL
        // NemoDyno area sitpath url
        public string getSitPathUrl() {
            return mUris.getSitPathUrl();
        }

        public Provision getProvision() {
            return mProvision;
        }

        #endregion

        #region logout method

        /// <summary>
        /// A third-party login account, when present, replaces the user argument. A mismatch with
        /// the local login request is only logged, and the logout request is sent anyway.
        /// </summary>
        public void Logout(string user) {
            if (ThirdRequest != null) {
                // 三方登录的账号
                if (ThirdRequest.account != null) {
                    user = ThirdRequest.account;
                }
            }
            // 不是合法的账号记录错误日志
            if (loginRequest == null || user != loginRequest.account) {
                log.Error("<--logout-->this user " + user + " isn't valid user");
            }
            Uri uri = mUris.getLogout();
            var request = new HttpPut(uri);

            HttpConnector.postExecute(request, handleLogoutResponse, 3, null);
        }

        private void handleLogoutResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            // Every logout response clears the local session, whatever its code. The call URI is
            // reset to "@DESK", the key is emptied, userid becomes -1 and the profile is replaced.
            mProvision.uri = "@DESK";
            mProvision.displayName = "";
            mUris.mSecureKey = "";
            mUris.userid = -1;
            mUserProfile = new UserProfile();
            log.Info("handleLogoutResponse res: " + code);
            // 干掉三方平台登录请求
            ThirdRequest = null;
            // 干掉本地登录请求
            loginRequest = null;
            // 干掉二维码登录请求
            qrLoginRequest = null;
            // Runs after all three pending login requests are cleared, so the callback sees a
            // logged-out state.
            mCallbacks.onRestLogoutResult(code);
        }

        #endregion

        #region Server Config method

        // 获取自定义服务器设置
        public void getCustomConfig() {
            log.Info("<--get custom config -->");
            Uri uri = mUris.getCustomConfigUri(mProvision.deviceId);
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleCustomConfigResponse, 6, null);
        }

        // 获得服务器端的自定义服务器设置
        private void handleCustomConfigResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            // A failure or an empty body still delivers a default CustomConfigs. No status code is
            // passed to this callback.
            var customConfig = new CustomConfigs();
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleCustomConfigResponse: " + LogUtil.Base64Log(buf));
                if (buf.Length > 0) {
                    customConfig = (CustomConfigs)JsonUtil.toObject(buf, typeof(CustomConfigs));
                }
            }
            log.Info("handleDeviceConfigResponse res: " + code);
            mCallbacks.onRestCustomConfigResponse(customConfig);
        }

        // 获取终端配置
        public void getDeviceConfig() {
            log.Info("<--get device config -->");
            Uri uri = mUris.getDeviceConfigUri(mProvision.deviceId);
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleDeviceConfigResponse, 3, null);
        }

        private void handleDeviceConfigResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleDeviceConfigResponse: " + buf);
                if (buf.Length > 0) {
                    // The whole body is deserialized as a ConfigInfo and wrapped in a
                    // DeviceConfigs. The callback runs only when that parse gives a non-null
                    // config; on failure nothing is reported.
                    var deviceConfigs = new DeviceConfigs();
                    deviceConfigs.config = (DeviceConfigs.ConfigInfo)JsonUtil.toObject(buf, typeof(DeviceConfigs.ConfigInfo));
                    if (deviceConfigs != null && deviceConfigs.config != null)
                        mCallbacks.onRestDeviceConfigResponse(deviceConfigs);
                }
            }
            log.Info("handleDeviceConfigResponse res: " + code);
        }


        public void getUICustomization() {
            log.Info("<--getUICustomization-->");
            Uri uri = mUris.getUICustomization(mProvision.deviceId);
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleUICustomizationResponse, 3, null);
        }

        // 结束会场静默签到
        public void DoSlienceSignFinished(string checkInId, string deviceId) {
            // The sign-finish response is only logged. No callback reports its outcome.
            Uri uri = mUris.getSlienceSignFinishUrl(checkInId, deviceId);
            log.Info("<--DoSlienceSignFinished--> checkInId : " + checkInId + " , deviceId : " + deviceId);
            var request = new HttpPut(uri);
            HttpConnector.postExecute(request, response => {
                RestAPIResults code = GetRestResponseStatusCode(response);
                log.Info("handleDoSlienceSignFinished res: " + code);
                if (code == RestAPIResults.NoError && response.hasData()) {
                    string buf = Encoding.UTF8.GetString(response.Data);
                    log.Info("<-handleDoSlienceSignFinishedResponse --> buf :" + buf);
                }

            }, 3, null);
        }

        /// <summary>
        /// 终端开启人脸签到
        /// </summary>
        /// <param name="data"></param>
        /// <param name="userId"></param>
        /// <param name="isSilence"></param>
        /// <param name="cbFun">签到状态</param>
        public void FaceSign(string data, int userId, bool isSilence, Action<int, string> cbFun) {
            // data is sent as the POST body exactly as given, and the log records only the URI's
            // path.
            Uri uri = mUris.GetFaceSignUrl();
            log.Info("<---FaceSign---> uri : " + uri.AbsolutePath + "  data : " + data);
            var request = new HttpPost(uri);
            request.setData(data);
            HttpConnector.postExecute(request, httpResponse => {
                RestAPIResults code = GetRestResponseStatusCode(httpResponse);
                log.Info(string.Format("handleFaceSign result:{0}", code));
                if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("handleFaceSign buf: " + buf);
                    // A silent sign-in stops here after a successful response, so cbFun is never
                    // called for it.
                    if (isSilence) {
                        log.Info("silence sign don't invoke callback");
                        return;
                    }
                    // The response is read as a string-to-string dictionary. cbFun receives the
                    // caller's userId and the "status" value, and any other outcome is only
                    // logged.
                    var respObj = (Dictionary<string, string>)JsonUtil.toObject(buf, typeof(Dictionary<string, string>));
                    if (respObj != null && respObj.ContainsKey("status")) {
                        cbFun(userId, respObj["status"]);
                    }
                    else {
                        log.Warn("handleFaceSign failed!");
                    }
                }
                else {
                    log.Warn("handleFaceSign failed!");
                }
            }, 3, null);
        }

        /// <summary>
        /// The parsed configuration is passed on only when the code is NoError, the body is
        /// non-empty and deserialization gives non-null. Otherwise no callback runs.
        /// </summary>
        private void handleUICustomizationResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            log.Info("handleUICustomizationResponse:" + code);
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleUICustomizationResponse: " + LogUtil.Base64Log(buf));
                if (buf.Length > 0) {
                    UICustomizationConfigs uICustomizationConfigs = new UICustomizationConfigs();
                    uICustomizationConfigs = (UICustomizationConfigs)JsonUtil.toObject(buf, typeof(UICustomizationConfigs));
                    if (uICustomizationConfigs != null)
                        mCallbacks.onRestUICustomConfigResponsse(uICustomizationConfigs);
                }
            }
        }

        // 向服务器端保存自定义服务器设置
        public void updateDeviceConfigToServer(string configJson) {
            // Writes to the same device-config URI that getDeviceConfig reads from. The response
            // is only logged.
            log.Info("<--SetDeviceConfig--> : " + configJson);
            Uri uri = mUris.getDeviceConfigUri(mProvision.deviceId);
            var request = new HttpPut(uri);
            request.setData(configJson);
            HttpConnector.postExecute(request, handlSetDeviceConfigResponse, 3, null);
        }

        private void handlSetDeviceConfigResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            log.Info("handlSetDeviceConfigResponse res: " + code);
        }

        public void getCommonServerConfig() {
            log.Info("<--get common server config-->");
            Uri uri = mUris.getCommonConfig();
            var request = new HttpGet(uri);
            // RespCallbackData marks this as the common-config request. If it fails,
            // handleServerConfigResponse does not fall back again, which ends the retry chain.
            request.RespCallbackData = "CommonServerConfig";
            HttpConnector.postExecute(request, handleServerConfigResponse, 3, null);
        }

        /// <summary>
        /// The user and room config requests set no RespCallbackData, so a failure of either falls
        /// back to getCommonServerConfig.
        /// </summary>
        public void getServerConfig() {
            log.Info("<--get user server config-->");

            Uri uri = mUris.getUserConfig();
            var request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleServerConfigResponse, 3, null);
        }

        public void getNemoRoomServerConfig() {
            log.Info("<--get nemoroom server config-->");
            Uri uri = mUris.getNemoRoomConfig();
            var request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleServerConfigResponse, 3, null);
        }

        /// <summary>
        /// There are three outcomes. A NoError body applies the configuration. An
        /// E_401_InvalidConfPassword reports a null configuration. Any other failure on an unmarked
        /// request retries once through getCommonServerConfig. A NoError response with no body, or
        /// a failed common-config request, is only logged.
        /// </summary>
        private void handleServerConfigResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleServerConfigResponse: " + LogUtil.Base64Log(buf));
                var serverConf = (ServerConfigResponse)JsonUtil.toObject(buf, typeof(ServerConfigResponse));
                if (serverConf != null) {
                    // These are assigned before the mUris getters below are called to build the
                    // HTML5 URLs.
                    mUris.mServerCofig = serverConf;
                    mUris.AssistantPublicServer = serverConf.accessServer;

                    mProvision.matrixApplicationServer = serverConf.matrixApplicationServer;

                    // The provision picks up the security key stored by the login success handler.
                    mProvision.securityKey = mUris.mSecureKey;
                    mProvision.stunServer = mUris.mServerCofig.stunserver;

                    // 74253 增加没有生命周期的Html5的URL组装接口，会一直变更
                    var html5Urls = new Html5Urls();
                    html5Urls.securityKey = mUris.mSecureKey;
                    html5Urls.meetingControlUrl = mUris.getMeetingControlUrl();
                    html5Urls.participantControlUrl = mUris.getParticipantControlUrl();
                    html5Urls.shareCenterUrl = mUris.getShareCenterUrl();
                    // PC 关于会议
                    html5Urls.liveListUrl = mUris.getNemoLiveListUrl();
                    html5Urls.liveInfoUrl = mUris.getNemoLiveInfoUrl();
                    html5Urls.liveHostUrl = mUris.getHostLiveUrl();
                    // PC 日程
                    html5Urls.pcScheduledMeetingUrl = mUris.getScheduledMeetingUrl();
                    html5Urls.pcEditScheduledMeetingUrl = mUris.getEditScheduledMeetingUrl();
                    html5Urls.pcJoinMeetingUrl = mUris.getJoinMeetingUrl();
                    html5Urls.pcInviteMeetingUrl = mUris.getInviteMeetingUrl();
                    html5Urls.pcHostMeetingUrl = mUris.getHostMeetingUrl();
                    html5Urls.pcEditLiveUrl = mUris.getEditLiveUrl();
                    html5Urls.pcCalendarUrl = mUris.getMyCalendarUrl();
                    html5Urls.pcContactUrl = mUris.getContactUrl();
                    html5Urls.dispatchUrl = mUris.getDispatchUrl();
                    html5Urls.pcMeetingDetailUrl = mUris.getMeetingDetailUrl();
                    // A fresh Html5Urls is built and sent each time a server configuration
                    // arrives.
                    mCallbacks.onRestHtml5UrlChanged(html5Urls);

                    // Listeners receive the HTML5 URLs first and then the server configuration,
                    // before the route and net-tool requests are sent.
                    mCallbacks.onRestServerConfigChanged(serverConf, code);
                    // 强制更新dns解析,此方法必须生成serverConf后进行调用，会覆盖mServerCofig
                    GetRouteOptions();
                    GetNetToolServer();

                    // 判断是否需要更新ErrorCodeFile
                    if (serverConf.errorCode != null) {
                        // The error-code file download is requested only when the configuration
                        // includes errorCode; its link and version are passed on as received.
                        ErrorCode.GetInstance().DownloadErrorCodeFile(serverConf.errorCode.link, serverConf.errorCode.version);
                    }
                }
            }
            else if (code != RestAPIResults.NoError && code != RestAPIResults.E_401_InvalidConfPassword && httpResponse.RespCallbackData == null) {
                // conf推荐地址没有返回数据，从入口点再请求服务器数据
                getCommonServerConfig();
            }
            else if (code == RestAPIResults.E_401_InvalidConfPassword) {
                // 无效的会议密码异常，置空serverconfig
                mCallbacks.onRestServerConfigChanged(null, code);
            }
            // Logged for every outcome, including the fallback and E_401 branches.
            log.Info("handleServerConfigResponse res: " + code);
        }

        #endregion

        // Get Vote short url method
        public void getVoteShortUrl(string longUrl) {
            Uri uri = mUris.getVoteUrl();

            var request = new HttpPost(uri);
            // For example, a longUrl of "u" gives {"longUrl":"u"}, which is POSTed to the vote
            // URL.
            string data = "{\"longUrl\":\"" + longUrl + "\"}";
            request.setData(data);
            HttpConnector.postExecute(request, handleVoteUrlResponse, 5, null);
        }

        /// <summary>
        /// resp stays null unless the code is NoError and a body is present. The callback always
        /// receives the code.
        /// </summary>
        private void handleVoteUrlResponse(HttpResponse httpResponse) {
            RestAPIResults code = GetRestResponseStatusCode(httpResponse);
            VoteShortUrlResponse resp = null;
            if (code == RestAPIResults.NoError && httpResponse.hasData()) {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleVoteUrlResponse: " + buf);
                resp = (VoteShortUrlResponse)JsonUtil.toObject(buf, typeof(VoteShortUrlResponse));
            }
            mCallbacks.onRestVoteShortUrlResponse(resp, code);
        }
    }
}
