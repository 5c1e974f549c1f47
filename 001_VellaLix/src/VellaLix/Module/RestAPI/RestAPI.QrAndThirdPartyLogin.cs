using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using Newtonsoft.Json;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Service.RestAPI.Contact;
using VellaLix.Service;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Wrapper of RESTful API.
    /// </summary>
    public partial class RestAPI
    {
        /// <summary>
        /// Handles the reply to a set-default-route request; on any status other than NoError
        /// nothing happens and no callback fires.
        /// </summary>
        void handleSetDefaultRouteOptionResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            if (res == RestAPIResults.NoError)
            {
                // The net tool server list is requested again before listeners are told the route
                // changed; its result arrives later and separately through onRestGetNetTestServer.
                this.GetNetToolServer();
                // The route callback always receives an empty string and carries no data from the
                // response.
                mCallbacks.onRestSetRouteSelectedOption("");
            }
        }
        /// <summary>
        /// Nothing is returned; the parsed server list reaches listeners asynchronously through
        /// handleGetNetToolServerResponse.
        /// </summary>
        public void GetNetToolServer()
        {
            Uri url = mUris.getNetToolServerUrl();
            
            HttpRequest httpRequest = new HttpGet(url);

            log.Info("<----GetNetToolServer----->" + url);
            HttpConnector.postExecute(httpRequest, handleGetNetToolServerResponse);
        }
        private void handleGetNetToolServerResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            // A failed status or an empty body ends the handler silently, so listeners hear only
            // about successful fetches.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetNetToolServerResponse: " + buf);

                // This parse has no try/catch, unlike QueryContactOnline, and the listener
                // receives whatever the cast yields.
                NetToolServerResponse netresponse = (NetToolServerResponse)VellaLix.Utils.Common.JsonUtil.toObject(buf, typeof(NetToolServerResponse));
                mCallbacks.onRestGetNetTestServer(netresponse);
            }
        }


        /// <summary>
        /// The caller's result string is posted verbatim as the request body, and type only chooses
        /// the endpoint through getInspectionReportURl.
        /// </summary>
        public void reportInspectionResult(int type,string result)
        {
            Uri url = mUris.getInspectionReportURl(type);
            HttpRequest httpRequest = new HttpPost(url);
            httpRequest.setData(result);
            log.Info("<-- reportInspectionResult --> type: " + type + ",msgBody: " + result);

            HttpConnector.postExecute(httpRequest, handleInspectionReportResponse);
        }
        /// <summary>
        /// Only logs the mapped status and raises no callback, so callers of reportInspectionResult
        /// never learn whether the report arrived.
        /// </summary>
        void handleInspectionReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleInspectionReportResponse res: " + res);
        }

        /// <summary>
        /// Unlike the other methods here, the caller supplies both callbacks, and the raw
        /// HttpResponse goes to onResponse with no status mapping by this class.
        /// </summary>
        public void GetContactZip(string version, string entId, Action<HttpResponse> onResponse, Action<Exception> onError)
        {
            Uri url = mUris.GetContactZipUrl(version, entId, "");
            HttpRequest httpRequest = new HttpGet(url);
            HttpConnector.postExecuteForContentRecv(httpRequest, "",onResponse, (exception) =>
            {
                // onError is invoked before the failure is logged, so the caller sees the
                // exception first.
                onError.Invoke(exception);
                log.Error("GetContactZip err :" + exception.Message);
            } );
        }

        /// <summary>
        /// The uris string is handed unchanged to the URL builder.
        /// </summary>
        public void QueryContactOnline(string uris)
        {
            Uri url = mUris.GetQueryContactOnlineUrl(uris);
            HttpRequest httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, (resp) =>
             {
                 RestAPIResults res = GetRestResponseStatusCode(resp);
                 log.Info("HandleQueryContactOnline res: " + res);
                 // No callback fires unless the status is NoError and a body exists.
                 if (res == RestAPIResults.NoError && resp.hasData())
                 {
                     ContactOnlineResponse rsp = null;
                     try
                     {
                         // There is a response
                         string buf = Encoding.UTF8.GetString(resp.Data);
                         log.Info("QueryContactOnline buf: " + buf);
                        
                         rsp = (ContactOnlineResponse)JsonUtil.toObject(buf, typeof(ContactOnlineResponse));
                     }
                     catch (Exception e)
                     {
                         log.Error("QueryContactOnline ex: ", e);
                     }
                     // This line is reached even when parsing threw, so the listener can receive a
                     // null rsp together with NoError and must check for null.
                     mCallbacks.onRestQueryContactOnline(rsp, res);
                 }

             });
        }

        #region ThirdPlatform
        /// <summary>
        /// 获取可用的第三方平台登录选项
        /// </summary>
        public void GetThirdPlatform()
        {
            // The available third-party login options are fetched with a GET, and
            // handleThirdPlatform delivers them as a raw JSON string.
            Uri url = mUris.getThirdPlatform();

            log.Info("RestAPI GetThirdPlatform:" + LogUtil.Base64Log(string.Format("{0}", url)));

            HttpGet httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleThirdPlatform);
        }
        private void handleThirdPlatform(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleThirdPlatform result: " + res);
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
          
                // The body is forwarded without deserializing; listeners parse it themselves.
                mCallbacks.onRestThirdPlatformResult(buf, res);
            }
            else
            {
                // On a failed status or an empty body, the body text is logged for diagnosis.
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleThirdPlatform response error:" + buf);
                // The listener gets a null string paired with RestAPIResults.NoError instead of
                // the real status, so a null string is the only sign of failure here.
                mCallbacks.onRestThirdPlatformResult(null, RestAPIResults.NoError);
            }

        }
        /// <summary>
        /// 第三方账户登录
        /// </summary>
        /// <param name="type">邮件的域名或empid，用来指定文件下载请求的类型
        ///  3	wsecempid	WeCom EmpID
        ///  4	wsecmail	WeCom  email
        ///  5	wechat	微信
        ///  6	feishu	飞书  
        ///  7	dingtalk	钉钉
        /// </param>
        /// <param name="code"></param>
        /// <param name="personid"></param>
        public void restThirdLogin(string type,string code,string personid)
        {
            // The login endpoint is chosen by the platform type string, for example one of the
            // codes listed in the summary above.
            Uri url = mUris.getThirdAuthLoginUrl(type);
            log.Info("RestAPI restThirdLogin:" + LogUtil.Base64Log(string.Format("{0}", url)));
            // ThirdRequest is stored as instance state, not as a local. Device fields are fixed
            // (deviceType 5, freq 0, empty token and display name) and the model is the account
            // plus "Win", so a personid of "alice" gives a model of "aliceWin".
            ThirdRequest = new ThirdLoginRequest
            {
                code = code,    //第三方登录获取的nemo_code
                thirdPlatform = type,   //第三方的类型
                account = personid, //服务上拿的用户名
                deviceSn = SysInfoUtil.getSystemSerial(),
                deviceType = 5,
                cores = mCpuSpec.CPU_NumberOfCores,
                freq = 0,
                cpu = mCpuSpec.CPU_Name,
                deviceDisplayName = "",
                deviceToken = "",
                hardVersion = "",
                model = personid + "Win",
                packageName = "tianyu",
                password = "",
                softVersion = VersionUtil.getSoftwareVersion()
            };
            // loginRequest is rebuilt from the same values, so the shared login request that other
            // login paths later read and modify now holds the third-party account, serial and
            // model.
            loginRequest = new LoginRequest
            {
                account = ThirdRequest.account,
                deviceDisplayName = ThirdRequest.deviceDisplayName,
                deviceSn = ThirdRequest.deviceSn,
                deviceType = ThirdRequest.deviceType,
                model = ThirdRequest.model,
                password = ThirdRequest.password
            };
            // Keep the model as ["userid]Win
            mUris.model = ThirdRequest.model;

            // The full ThirdRequest, including the platform code, is serialized into the POST
            // body.
            string msgBody = JsonUtil.toJson(ThirdRequest);

            HttpRequest httpRequest = new HttpPost(url);
            httpRequest.setData(msgBody);
            log.Info("restThirdLogin  loginRequest");

            HttpConnector.postExecute(httpRequest, handleThirdLoginResponse);
        }
        /// <summary>
        /// Turns a ThirdLoginResponse into the LoginResponse shape kept in loginData, so later code
        /// sees the same type after third-party, QR and scan login. onRestLoginResult fires once at
        /// the end whatever the outcome.
        /// </summary>
        private void handleThirdLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            ThirdLoginResponse resp = null;
            if (res == RestAPIResults.NoError)
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---login--- response:" + LogUtil.Base64Log(buf));
                    resp = (ThirdLoginResponse)JsonUtil.toObject(buf, typeof(ThirdLoginResponse));
                    // A null parse result or a null data section both become ServerError, and then
                    // no session state is written and no follow-up requests start.
                    if ((buf != null) && (resp != null))
                    {
                        if (resp.data != null)
                        {
                            ThirdLoginData data = resp.data;
                            // The id is read through data.userProfile, so a missing profile throws
                            // here and the catch below turns it into ServerError; serverUrl and
                            // kickedOutPrompt are blanked.
                            loginData = new LoginResponse
                            {
                                frameRate = data.framerate,
                                userProfile = data.userProfile,
                                userDevice = data.userDevice,
                                id = data.userProfile.id,
                                indentity = data.indentity,
                                nemoNumber = data.nemoNumber,
                                resolution = data.resolution,
                                rxFrameRate = data.rxFramerate,
                                rxResolution = data.rxResolution,
                                userInEnterprise = data.userInEnterprise,
                                securityKey = data.securityKey,
                                serverUrl = "",
                                kickedOutPrompt = "",
                                callUri = data.callUri
                            };

                            // These are the session values the other requests rely on: the
                            // security key and user id in mUris, and the device id in mProvision.
                            mUris.mSecureKey = resp.data.securityKey;
                            mUris.userid = resp.data.userProfile.id;
                            mProvision.deviceId = resp.data.userDevice.id;
                            // The enterprise id is replaced only when the device reports a
                            // non-empty one, so an earlier value survives a login that has none.
                            if (!string.IsNullOrEmpty(resp.data.userDevice.enterpriseId))
                            {
                                mUris.enterpriseId = resp.data.userDevice.enterpriseId;
                            }
                            mUserProfile = resp.data.userProfile;
                            if (mUserProfile != null)
                            {
                                mProvision.id = mUserProfile.id.ToString();
                                // A callUri from the server wins; when it is null or empty,
                                // startCallUri builds one from the user id and device type.
                                mProvision.uri = string.IsNullOrEmpty(data.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : data.callUri;
                            }
                            //issue:Android send params in mProvsion,windows not;
                            mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                            // Starts the post-login fetch chain, the same sequence the QR and scan
                            // handlers run, after all session fields above have been written.
                            GetBaseInfo();
                            GetMakeCallBaseInfo();
                            checkContactVersion();
                            getServerConfig();
                            GetMultiConfig(loginData.indentity, loginData.enterpriseSecurityConfigTimeMillis);
                            getDeviceConfig();
                            getDeviceList();
                            getCloudMeetingList(-1);
                            // This path passes false and true as the last two flags, while the QR
                            // and scan paths pass resp.admin and false.
                            mCallbacks.onRestUserProfileChanged(resp.data.userProfile, resp.data.userInEnterprise,
                                                                resp.data.userDevice, resp.data.securityKey, false, true);
                        }
                        else
                        {
                            res = RestAPIResults.ServerError;
                        }
                    }
                    else
                    {
                        res = RestAPIResults.ServerError;
                        log.Info("handleThirdLoginResponse convert response error");
                    }
                }
                catch (Exception e)
                {
                    // Any exception thrown during parsing or state updates lands here. State
                    // written before the throw stays in place, and the result is downgraded to
                    // ServerError.
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    res = RestAPIResults.ServerError;
                }
            }
            // Also reached for statuses other than NoError; then resp is null and res is the
            // mapped status unchanged.
            mCallbacks.onRestLoginResult(resp, res);


        }
        #endregion
        #region Share code info
        //根据请求id获取Share code info
        public void restGetShareCodeInfo(string number)
        {
            // The requested number travels in the URL, and the POST itself has no body.
            Uri url = mUris.GetShareCodeUrlInfoUrl(number);
            log.Info("RestAPI restGetShareCodeInfo:  " + LogUtil.Base64Log(string.Format("{0}", url)));

            HttpPost httpRequest = new HttpPost(url);
            // The trailing arguments 3, null and true are passed straight to
            // HttpConnector.postExecute.
            HttpConnector.postExecute(httpRequest, (httpResponse) => 
            {

                RestAPIResults res = GetRestResponseStatusCode(httpResponse);
                log.Info("handleGetShareCodeInfo result: " + res);
                if (res == RestAPIResults.NoError && httpResponse.hasData())
                {
                    ShareCodeVO resp = null;
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("restGetShareCodeInfo buf: " + LogUtil.Base64Log(buf));
                    // This parse has no try/catch, so a listener gets whatever object the cast
                    // produces, which may be null.
                    resp = (ShareCodeVO)JsonUtil.toObject(buf, typeof(ShareCodeVO));

                    mCallbacks.onRestShareCodeInfo(resp, res);
                }
                else
                {
                    // On failure the listener still gets a callback, with null and the real
                    // status, unlike the third-party platform handler.
                    mCallbacks.onRestShareCodeInfo(null,res);
                }
                
            }, 3, null, true);
        }
        #endregion
        /// <summary>
        /// 获取通话记录
        /// </summary>
        public void GetCallHistory()
        {
            // Unlike most URLs here, this one is logged through its AbsoluteUri.
            Uri url = mUris.GetCallhistoryEx();

            log.Info("GetCallHistory:" + LogUtil.Base64Log(url.AbsoluteUri));

            HttpRequest httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleRestHistory);
        }

        /// <summary>
        /// Both outcomes call back: the raw JSON text with NoError, or null with the mapped failure
        /// status.
        /// </summary>
        private void handleRestHistory(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleRestHistory result: " + res);
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                var record = Encoding.UTF8.GetString(httpResponse.Data);
                mCallbacks.onRestCallHistoryResult(record, res);
            }
            else
            {
                mCallbacks.onRestCallHistoryResult(null, res);
            }
        }
        /// <summary>
        /// The VOD folder list is fetched and delivered as raw JSON text.
        /// </summary>
        public void GetVodFolderListinfo()
        {
            Uri url = mUris.GetVodFolderList();

            log.Info("RestAPI GetVodFolderListinfo:" + LogUtil.Base64Log(string.Format("{0}", url)));

            HttpGet httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleVodFolderInfo);
        }

        private void handleVodFolderInfo(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleVodFolderList result: " + res);
            // On a failed status or an empty body no callback fires.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                mCallbacks.onRestVodFolderInfoResult(buf, res);
            }
        }
        #region LoginQRCode
        /// <summary>
        /// Must run before QRlogin, because its handler stores the login token that
        /// PrepareQRLoginRequest copies into the QR login request.
        /// </summary>
        public void GetLoginQRInfo()
        {
            Uri url = mUris.GetLoginQRInfo();
            log.Info("RestAPI GetLoginQRInfo:" + LogUtil.Base64Log(string.Format("{0}", url)));

            HttpGet httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleLoginQRInfo);
        }

        private void handleLoginQRInfo(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleLoginQRInfo result: " + res);
            LoginQRInfo responseInfo = null;
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleLoginQRInfo buf: " + LogUtil.Base64Log(buf));

                responseInfo = (LoginQRInfo)JsonUtil.toObject(buf, typeof(LoginQRInfo));

                if(responseInfo!= null)
                {
                    // The token is stored only when parsing yields an object, so after a failed
                    // fetch QRlogin would reuse any earlier token.
                    mUris.QRloginToken = responseInfo.token;
                }
            }
            // Fires for every outcome; responseInfo stays null on failure.
            mCallbacks.onRestLoginQRinfo(responseInfo, res);
        }

        #region login QR ,status check
       /// <summary>
       /// Each call makes one status request and causes one onRestLoginQRCodeStatus callback, so
       /// the caller decides how often to check.
       /// </summary>
       public void GetLoginQRcodeStatus()
        {
            Uri url = mUris.GetLoginQRcodeStatus();
            log.Info("RestAPI GetLoginQRcodeStatus:" + LogUtil.Base64Log(string.Format("{0}", url)));

            HttpGet httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleLoginQRCodeStatus);
        }

        private void handleLoginQRCodeStatus(HttpResponse httpResponse)
        {

            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleLoginQRCodeStatus result: " + res);
            LoginQRstatus responseInfo = null;
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleLoginQRCodeStatus buf: " + buf);

                responseInfo = (LoginQRstatus)JsonUtil.toObject(buf, typeof(LoginQRstatus));

             

            }
            // Listeners get null for a failed status, an empty body or an unparsed reply, always
            // with the mapped status.
            mCallbacks.onRestLoginQRCodeStatus(responseInfo,res);
        }
        #endregion

        #region login QR

        /// <summary>
        /// login QR
        /// </summary>
        public void QRlogin()
        {
            // The shared loginRequest is prepared and its display name cleared before the QR
            // request is built or refreshed with the current token.
            PrepareLoginRequest();
            loginRequest.deviceDisplayName = string.Empty;
            PrepareQRLoginRequest();

            // The model is the device serial plus "Win", so a serial "ABC123" gives "ABC123Win",
            // and mUris.model follows it until the response handler replaces it with an
            // account-based value.
            qrLoginRequest.model = qrLoginRequest.deviceSn + "Win";
            mUris.model = qrLoginRequest.model;

            string msgBody = JsonUtil.toJson(qrLoginRequest);
            Uri url = mUris.getQRLogin();

            HttpRequest httpRequest = new HttpPut(url);
            httpRequest.setData(msgBody);
            log.Info("normal QRlogin qrLoginRequest");

            // The PUT is sent only while no security key is held. With a key already set, the body
            // is built but never sent, and no login callback fires.
            if (string.IsNullOrEmpty(mUris.mSecureKey))
            {
                HttpConnector.postExecute(httpRequest, handleQRLoginResponse);
            }
            else
            {
                log.Warn("QRlogin mSecureKey is not NULL");
            }
        }

        /// <summary>
        /// Handles the QR login reply, following the same state-update and follow-up sequence as
        /// third-party login but reading a LoginResponse directly.
        /// </summary>
        private void handleQRLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            LoginResponse resp = null;
            if (res == RestAPIResults.NoError)
            {
                // The success callback fires on status alone, before parsing, so listeners may see
                // it even when onRestLoginResult later reports ServerError.
                mCallbacks.OnRestQRloginSuccessful();
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---handleQRLoginResponse--- response:" + LogUtil.Base64Log(buf));
                    resp = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));

                    // resp is not null-checked, so a null parse result throws on the next line and
                    // the catch turns it into ServerError.
                    loginData = resp;
                    mUris.mSecureKey = resp.securityKey;
                    mUris.userid = resp.userProfile.id;
                    mProvision.deviceId = resp.userDevice.id;
                    if (!string.IsNullOrEmpty(resp.userDevice.enterpriseId))
                    {
                        mUris.enterpriseId = resp.userDevice.enterpriseId;
                    }
                    mUserProfile = resp.userProfile;
                    if (mUserProfile != null)
                    {
                        mProvision.id = mUserProfile.id.ToString();
                        mProvision.uri = string.IsNullOrEmpty(resp.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : resp.callUri;

                        log.Info("mUserProfile.cellPhone: " + mUserProfile?.cellPhone);
                        // Remove country code prefix
                        string account = System.Text.RegularExpressions.Regex.Replace(mUserProfile.cellPhone ?? "", @"\+[0-9]{1,}-", "");
                        loginRequest.account = account;
                        // The model moves from the serial-based value set in QRlogin to the
                        // account plus "Win", and mUris.model follows it.
                        loginRequest.model = account + "Win";
                        mUris.model = loginRequest.model;
                    }
                    // issue :windows not set mprovsion.software
                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                    GetBaseInfo();
                    GetMakeCallBaseInfo();
                    checkContactVersion();
                    getServerConfig();
                    GetMultiConfig(resp?.indentity, resp.enterpriseSecurityConfigTimeMillis);
                    getDeviceConfig();
                    getDeviceList();
                    getCloudMeetingList(-1);
                    // Unlike third-party login, the admin flag comes from the response.
                    mCallbacks.onRestUserProfileChanged(resp.userProfile, resp.userInEnterprise,
                                                        resp.userDevice, resp.securityKey, resp.admin, false);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    res = RestAPIResults.ServerError;
                }
            }
            // Reached for every status; on failure resp is null.
            mCallbacks.onRestLoginResult(resp, res);

        }
        /// <summary>
        /// Builds the QR login request lazily, only once. Later calls only copy the current
        /// mUris.QRloginToken into the existing object and keep every other field.
        /// </summary>
        private void PrepareQRLoginRequest()
        {
            if (qrLoginRequest != null) { qrLoginRequest.token = mUris.QRloginToken; return; }
            lock (this)
            {
                qrLoginRequest = new QrCodeLoginRequest();

                qrLoginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                qrLoginRequest.token = mUris.QRloginToken;
                qrLoginRequest.deviceDisplayName = string.Empty;
                qrLoginRequest.deviceType = 5;
                // Left empty here because QRlogin sets the model on every call.
                qrLoginRequest.model = "";//winform need
                qrLoginRequest.softVersion = VersionUtil.getSoftwareVersion();
                qrLoginRequest.hardVersion = "";
                qrLoginRequest.packageName = "";    /* empty for PC */
                qrLoginRequest.cpu = mCpuSpec.CPU_Name;
                qrLoginRequest.cores = mCpuSpec.CPU_NumberOfCores;
            }
        }
        #endregion


        #region Check Scan code automatic online
        /// <summary>
        /// Scan code automatic login
        /// </summary>
        public void CheckAutoScanLogin(ScanLoginTickets ticket)
        {

            // Keeping the tickets lets handleAutoScanlogin build a refresh request if the server
            // answers invalid_token.
            tickets = ticket;// local saved ticketInformation
            //post URL object
            CheckTokenRequest treq = new CheckTokenRequest
            {
                accessToken = ticket.accessToken,
                account = ticket.account,
                userDeviceId = ticket.userDeviceId,
                userId = ticket.userId
            };

            // Only the access token and the identifiers are sent; the refresh token stays in the
            // stored tickets.
            string msgBody = JsonUtil.toJson(treq);
            Uri url = mUris.getQRAutoLogincheck();

            HttpRequest httpRequest = new HttpPost(url);
            httpRequest.setData(msgBody);
            log.Info("<-- CheckAutoScanLogin -->");

            HttpConnector.postExecute(httpRequest, handleAutoScanlogin);
        }
        /// <summary>
        /// Has three outcomes: NoError does the full login state update, invalid_token starts a
        /// token refresh and returns early, and any other status is logged and reported with a null
        /// response.
        /// </summary>
        private void handleAutoScanlogin(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            LoginResponse resp = null;
            if (res == RestAPIResults.NoError)
            {
                mCallbacks.OnRestQRloginSuccessful();
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---handleAutoScanlogin--- response:" + LogUtil.Base64Log(buf));
                    resp = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));

                    loginData = resp;
                    mUris.mSecureKey = resp.securityKey;
                    mUris.userid = resp.userProfile.id;
                    mProvision.deviceId = resp.userDevice.id;
                    if (!string.IsNullOrEmpty(resp.userDevice.enterpriseId))
                    {
                        mUris.enterpriseId = resp.userDevice.enterpriseId;
                    }
                    mUserProfile = resp.userProfile;
                    if (mUserProfile != null)
                    {
                        mProvision.id = mUserProfile.id.ToString();
                        mProvision.uri = string.IsNullOrEmpty(resp.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : resp.callUri;

                        log.Info("mUserProfile.cellPhone: " + LogUtil.Base64Log(mUserProfile?.cellPhone ?? ""));
                        // Remove country code prefix
                        string account = System.Text.RegularExpressions.Regex.Replace(mUserProfile.cellPhone ?? "", @"\+[0-9]{1,}-", "");
                        // This path can run without QRlogin having prepared loginRequest, so it is
                        // created here before account and model are written.
                        if(loginRequest == null)
                        {
                            PrepareLoginRequest();
                        }
                        loginRequest.account = account;
                        loginRequest.model = account + "Win";
                        mUris.model = loginRequest.model;
                    }
                    // issue :windows not set mprovsion.software
                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                    GetBaseInfo();
                    GetMakeCallBaseInfo();
         
                    checkContactVersion();
                    getServerConfig();
                    GetMultiConfig(resp?.indentity, resp.enterpriseSecurityConfigTimeMillis);
                    getDeviceConfig();
                    getDeviceList();
                    getCloudMeetingList(-1);
                    mCallbacks.onRestUserProfileChanged(resp.userProfile, resp.userInEnterprise,
                                                        resp.userDevice, resp.securityKey, resp.admin, false);
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    res = RestAPIResults.ServerError;
                }
            }
            else if (res == RestAPIResults.invalid_token)
            {
                // The refresh request uses the refresh token and identifiers from the last tickets
                // passed to CheckAutoScanLogin.
                if (tickets != null)
                {
                    RefreshTokenRequest rmodel = new RefreshTokenRequest
                    {
                        refreshToken = tickets.refreshToken,
                        account = tickets.account,
                        userDeviceId = tickets.userDeviceId,
                        userId = tickets.userId
                    };

                    string tmsgBody = JsonUtil.toJson(rmodel);
                    Uri turl = mUris.getQRAutoRefreshToken();

                    HttpRequest thttpRequest = new HttpPost(turl);
                    thttpRequest.setData(tmsgBody);
                    log.Info("<-- getQRAutoRefreshToken -->");

                    HttpConnector.postExecute(thttpRequest, handleQRAutoRefreshToken);
                }
                else
                {
                    log.Error("The tickets is null");
                }
                // Returning here skips onRestLoginResult. The outcome arrives later through the
                // refresh handler, or never if no tickets were stored.
                return;
            }
            else
            {
                // Other failures log the whole response, then fall through to report a null login
                // result.
                log.Error("handleAutoScanlogin error:" + JsonUtil.toJson(httpResponse));
            }
            mCallbacks.onRestLoginResult(resp, res);
        }
        /// <summary>
        /// On QR automatically refreshes the Token
        /// </summary>
        /// <param name="httpResponse"></param>
        void handleQRAutoRefreshToken(HttpResponse httpResponse)
        {
            // On success the new tickets go straight back into CheckAutoScanLogin, which replaces
            // the stored tickets and retries. Each invalid_token answer starts another refresh,
            // and the cycle continues until the refresh or the check returns some other status.
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            ScanLoginTickets resp = null;
            if (res == RestAPIResults.NoError)
            {
                string respData = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("<-- handleQRAutoRefreshToken --> response received");
                    resp = (ScanLoginTickets)JsonUtil.toObject(respData, typeof(ScanLoginTickets));

                    if (resp != null)
                    {
                        CheckAutoScanLogin(resp);
                    }
                }
                catch (Exception e)
                {
                    log.Info("handleLoginResponse, JsonUtil.toObject exception:" + e.StackTrace);
                    res = RestAPIResults.ServerError;
                }
            }
            // Fires after any retry has been sent, so refresh listeners hear of it before the
            // retried login result arrives.
            mCallbacks.onRestQRAutoLoginRefreshToken(resp, res);
        }
        #endregion

        #endregion

        #region schedule
        /// <summary>
        /// get schedule list
        /// </summary>
        public void getmeetingSchduler(double startime)
        {
            

           // startime is passed unchanged to the URL builder; this method does no conversion.
           Uri url = mUris.GetMeetingScheduler(startime);
            
            log.Info("RestAPI getmeetingSchduler:" + LogUtil.Base64Log(string.Format("{0}", url)));

            HttpGet httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleGetmeetingSchduler);
        }
        private void handleGetmeetingSchduler(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetmeetingSchduler result: " + res);
            ScheduleResponse rsp = null;
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetmeetingSchduler buf: " + buf);

                // A null parse result is only logged; the listener still gets null with NoError.
                rsp = (ScheduleResponse)JsonUtil.toObject(buf, typeof(ScheduleResponse));
                if (rsp == null)
                {
                    log.Error("handleGetmeetingSchduler,Convert Json Error");
                }

            }
            // Fires for every outcome, with rsp null on failure.
            mCallbacks.onRestSchedule(rsp, res);

        }
        #endregion
        #region  EnterpriseInfo
        public void getEnterpriseInfo()
        {
            log.Info("<-- getEnterpriseInfo -->");
            // Enterprise details come from a GET; the handler can update mUris.enterpriseId.
            Uri url = mUris.getInqEnterpriseUrl();

            HttpRequest httpRequest = new HttpGet(url);
            HttpConnector.postExecute(httpRequest, handleEnterpriseInfoResponse);
        }
        private void handleEnterpriseInfoResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEnterpriseInfoResponse result: " + res);
            EnterpriseInfo rsp = null;
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // There is a response
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleEnterpriseInfoResponse buf: " + buf);
                rsp = (EnterpriseInfo)JsonUtil.toObject(buf, typeof(EnterpriseInfo));
                if (rsp == null)
                {
                    log.Error("handleEnterpriseInfoResponse,Convert Json Error");
                }
                else if (!string.IsNullOrEmpty(rsp.id))
                {
                    mUris.enterpriseId = rsp.id;

                }
            }
            // Fires for every outcome, with rsp null when the request or the parse fails.
            mCallbacks.onRestEnterpriseInfo(rsp, res);
        }
        #endregion
        #region sp login
        /// <summary>
        /// Obtain the enterprise domain name based on the e-mail.
        /// </summary>
        /// <param name="emailOrDomain"></param>
        public void GetLdapEnterpriseDomain(string emailOrDomain)
        {
            // The email or domain text goes unchanged into the lookup URL.
            Uri url = mUris.getLdapDomainUrl(emailOrDomain);
            log.Info("<--GetLdapEnterpriseDomain  uri:" + LogUtil.Base64Log(string.Format("{0}--> ", url)));

            HttpRequest httpRequest = new HttpGet(url);

            HttpConnector.postExecute(httpRequest, handleEnterpriseDomainResponse);
        }
        private void handleEnterpriseDomainResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEnterpriseDomainResponse result:"+res);

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                var result = Encoding.UTF8.GetString(httpResponse.Data);
                // The domain result is passed on as raw JSON text.
                mCallbacks.onEnterpriseDomainResponse(result, res);
            }
            else
            {
                var buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleEnterpriseDomainResponse response error:" + buf);
                // As with the third-party platform list, failure is reported as a null string
                // paired with NoError, not the real status.
                mCallbacks.onEnterpriseDomainResponse(null, RestAPIResults.NoError);
            }
        }
        public void GetEntFaceDetectAbility(string entId)
        {
            // The enterprise id selects the URL, and the reply is handled inline.
            Uri url = mUris.GetEntFaceDetectAbilityUrlEx(entId);
            log.Info("<--GetEntFaceDetectAbility-->   url : "+ LogUtil.Base64Log(string.Format("{0}", url)));

            HttpRequest httpRequest = new HttpGet(url);

            HttpConnector.postExecute(httpRequest, response =>
            {
                RestAPIResults res = GetRestResponseStatusCode(response);
                log.Info($"handleGetEntFaceDetectAbility result:{res}");

                // No callback fires on a failed status or an empty body, so listeners hear only
                // about successful lookups.
                if (res == RestAPIResults.NoError && response.hasData())
                {
                    var result = Encoding.UTF8.GetString(response.Data);
                    log.Info("GetEntFaceDetectAbility buf:" + LogUtil.Base64Log(result ?? ""));

                    mCallbacks.onRestFaceDetectAbility(result, res);
                }
            });
        }
        #endregion
    }
}
