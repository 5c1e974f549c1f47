/*
 * Wraps the education-related REST calls of the RestAPI partial class. Each public method builds a
 * URI through mUris, sends a GET, PUT or POST through HttpConnector.postExecute, and names a
 * private handler that runs when the reply arrives. Most handlers map the reply to a
 * RestAPIResults value with GetRestResponseStatusCode, decode the body as UTF-8 JSON into a
 * response type, and report through the matching mCallbacks method, turning a parse exception into
 * ServerError. The login handlers also write shared session state (the security key and ids on
 * mUris, the user profile, provisioning and loginRequest fields) before they start follow-up
 * requests, and those requests read that state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using log4net;

using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Utils;
using VellaLix.Service.Types;
using VellaLix.Service;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        /// <summary>
        /// Takes one of two paths. When a response object is passed in, no request is sent: its
        /// fields are applied through a posted action and the method returns at once. Without one,
        /// the method either asks GetZoneDomain first and runs the real login only in its
        /// completion delegate, or sends the login straight away. onRestLoginAssistantResult fires
        /// only on the request paths, not on the passed-in-response path.
        /// </summary>
        public void LoginAssistant(String username, String password, LoginAssistantResponse response, String version)
        {
            log.Info("---LoginAssistant---");
            if (null != response)
            {
                // postRunAction runs the session setup as a deferred action instead of inline. The
                // method therefore returns before mUris has been updated.
                HttpConnector.postRunAction(delegate ()
                {
                    handleLoginAssistantSuccessResponse(response);
                });
                return;
            }

            // Only when the domain server equals the current zone host is the zone lookup made
            // first. In every other case, LoginAssistantAction runs directly with the same
            // arguments.
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
            {
                // The lookup is keyed by the assistant device type and the account name the user
                // typed.
                Dictionary<string, Object> param = new Dictionary<string, object>();
                param.Add("Type", (WinDeviceType)WinDeviceType.PC_ASSISTANT);
                param.Add("Account", username);

                GetZoneDomain(delegate ()
                {
                    LoginAssistantAction(username, password, version);
                }, param);
            }
            else
            {
                LoginAssistantAction(username, password, version);
            }
        }

        /// <summary>
        /// Fills the shared loginAssistantRequest field rather than a fresh object. Any field set
        /// on it earlier, such as the token from LoginAssistantQR, stays set when this body is
        /// serialized.
        /// </summary>
        private void LoginAssistantAction(String username, String password, String version)
        {
            log.Info("---LoginAssistantAction---");
            loginAssistantRequest.userName = username;
            // The password field carries the Base64 form of the text, so "abc" is sent as "YWJj".
            loginAssistantRequest.password = VellaLix.Utils.Base64Helper.Base64Encode(password);

            string requestbody = JsonUtil.toJson(loginAssistantRequest);
            Uri uri = mUris.getAssistantLoginUrl(version);
            HttpRequest request = new HttpPut(uri);
            request.Method = HttpRequest.METHOD_PUT;
            request.setData(requestbody);
            // The reply is handed to handleLoginAssistantResponse. Nothing is reported from here.
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleLoginAssistantResponse, 3, null, true);
        }

        /// <summary>
        /// Reports exactly once per reply. A missing reply gives a null object with ServerError. A
        /// success status parses LoginAssistantResponse and applies it to the session before the
        /// callback. Any other status parses the body as ErrorResponse, so the caller gets the
        /// server's error object together with the HTTP-derived result.
        /// </summary>
        private void handleLoginAssistantResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestLoginAssistantResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            // The body is decoded before the status branch because both branches read it. It is
            // logged only through LogUtil.Base64Log, never as plain text.
            string data = Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("---LoginAssistantAction--- response:" + LogUtil.Base64Log(data));

            if (result == RestAPIResults.NoError)
            {
                LoginAssistantResponse resp = null;
                try
                {
                    resp = (LoginAssistantResponse)JsonUtil.toObject(data, typeof(LoginAssistantResponse));
                    // The session setup runs inside the try. An exception thrown while applying it
                    // therefore also turns the result into ServerError, while resp is already set
                    // and is still passed to the callback.
                    handleLoginAssistantSuccessResponse(resp);
                }
                catch (Exception ex)
                {
                    log.Info("handleLoginAssistantResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestLoginAssistantResult(resp, result);
                return;
            }
            else
            {
                ErrorResponse resp = null;
                try
                {
                    // A body that does not parse as ErrorResponse leaves resp null and replaces
                    // the HTTP-derived result with ServerError.
                    resp = (ErrorResponse)JsonUtil.toObject(data, typeof(ErrorResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleLoginAssistantResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestLoginAssistantResult(resp, result);
                return;
            }
        }

        /// <summary>
        /// Copies the security key, enterprise id and user id into mUris before calling
        /// getServerConfig and getCloudMeetingList. Those requests are built from mUris, so
        /// swapping the order would send them with whatever values mUris held before this login.
        /// </summary>
        private void handleLoginAssistantSuccessResponse(LoginAssistantResponse response)
        {
            mUris.mSecureKey = response.securityKey;
            mUris.enterpriseId = response.enterpriseId;
            mUris.userid = response.userId;
            getServerConfig();
            this.getCloudMeetingList(-1);
        }

        /// <summary>
        /// Token login. Only the token field of the shared loginAssistantRequest is set, so
        /// userName and password left there by an earlier LoginAssistantAction are serialized
        /// alongside it. Unlike LoginAssistant, no zone-domain lookup comes first.
        /// </summary>
        public void LoginAssistantQR(string token, String version)
        {
            loginAssistantRequest.token = token;

            string requestbody = JsonUtil.toJson(loginAssistantRequest);
            Uri uri = mUris.getEduQRLoginUrl(version);
            HttpRequest request = new HttpPut(uri);
            request.setData(requestbody);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleQRLoginAssistantResponse, 3, null, true);
        }

        /// <summary>
        /// Mirrors handleLoginAssistantResponse but applies the session inline. It stores only
        /// securityKey and userId, leaves mUris.enterpriseId unchanged, and then starts the same
        /// config and meeting-list requests.
        /// </summary>
        private void handleQRLoginAssistantResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestQRLoginAssistantResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            string data = Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("---qrLoginAssistant--- response:" + LogUtil.Base64Log(data));

            if (result == RestAPIResults.NoError)
            {
                LoginAssistantResponse resp = null;
                try
                {
                    resp = (LoginAssistantResponse)JsonUtil.toObject(data, typeof(LoginAssistantResponse));
                    // If toObject yields null, reading resp.securityKey throws. The catch then
                    // reports ServerError with resp null.
                    mUris.mSecureKey = resp.securityKey;
                    mUris.userid = resp.userId;
                    getServerConfig();
                    this.getCloudMeetingList(-1);
                }
                catch (Exception ex)
                {
                    log.Info("handleQRLoginAssistantResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestQRLoginAssistantResult(resp, result);
                return;
            }
            else
            {
                ErrorResponse resp = null;
                try
                {
                    resp = (ErrorResponse)JsonUtil.toObject(data, typeof(ErrorResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleQRLoginAssistantResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestQRLoginAssistantResult(resp, result);
                return;
            }
        }

        /// <summary>
        /// Fetches the class list for a user around desDt. The key, date and device URI all go into
        /// the query through getEduClsUrl, so the GET has no body.
        /// </summary>
        public void GetEduClasses(long userId, string securityKey, DateTime desDt, string devUri, String version)
        {
            Uri uri = mUris.getEduClsUrl(userId, securityKey, desDt, devUri, version);
            HttpRequest request = new HttpGet(uri);
            // The URI carries the security key, so it is logged only through LogUtil.Base64Log.
            log.Info("RestAPI GetEduClasses:" + LogUtil.Base64Log(String.Format("{0}", uri)));
            HttpConnector.postExecute(request, this.handleEduClassesResponse, 3, null, true);
        }

        /// <summary>
        /// A non-success status skips parsing and reports a null list with the mapped status. Only
        /// a parse failure on a success reply is turned into ServerError. Callers should check the
        /// result before touching clsItems.
        /// </summary>
        private void handleEduClassesResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduClassesResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            List<ClassItem> clsItems = null;
            if (result == RestAPIResults.NoError)
            {
                string data = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    // Unlike the login handlers, this body is logged as plain text.
                    log.Info("---get edu classes--- response:" + data);
                    clsItems = (List<ClassItem>)JsonUtil.toObject(data, typeof(List<ClassItem>));
                }
                catch (Exception ex)
                {
                    log.Info("handleEduClassesResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduClassesResult(clsItems, result);
        }

        /// <summary>
        /// The class conference id and device URI select the role lookup. All values are in the
        /// URL, so the GET has no body.
        /// </summary>
        public void GetEduRole(string securityKey, string classConfId, string devUri, String version)
        {
            Uri uri = mUris.getEduRoleUrl(securityKey, classConfId, devUri, version);
            HttpRequest request = new HttpGet(uri);
            log.Info("RestAPI GetEduRole:" + LogUtil.Base64Log(String.Format("{0}", uri)));
            HttpConnector.postExecute(request, this.handleEduRoleResponse, 3, null, true);
        }

        /// <summary>
        /// Same pattern as handleEduClassesResponse. eduRole stays null on a missing reply, a
        /// non-success status or a parse failure, and the result tells those cases apart.
        /// </summary>
        private void handleEduRoleResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduRoleResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EduRoleResponse eduRole = null;
            if (result == RestAPIResults.NoError)
            {
                string data = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu role--- response:" + data);
                    eduRole = (EduRoleResponse)JsonUtil.toObject(data, typeof(EduRoleResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleEduRoleResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduRoleResult(eduRole, result);
        }

        /// <summary>
        /// Builds the URL from the security key and course id only. Unlike its neighbours, this
        /// request writes no log line.
        /// </summary>
        public void GetHYCloudRoomNo(string securityKey, string courseId, String version)
        {
            Uri uri = mUris.getEduHYCloudRoomNoUrl(securityKey, courseId, version);
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, this.handleEduHYCloudRoomNoResponse, 3, null, true);
        }

        /// <summary>
        /// Follows the same null, status and parse sequence as the other GET handlers. The parsed
        /// object reaches the caller only when both the status and the parse succeed.
        /// </summary>
        private void handleEduHYCloudRoomNoResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduHYCloudRoomNoResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EduHYCloudRoomNoResponse eduHYCloudRoomNoResponse = null;
            if (result == RestAPIResults.NoError)
            {
                string data = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu HYCloudRoomNoResponse--- response:" + data);
                    eduHYCloudRoomNoResponse = (EduHYCloudRoomNoResponse)JsonUtil.toObject(data, typeof(EduHYCloudRoomNoResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleEduHYCloudRoomNoResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduHYCloudRoomNoResult(eduHYCloudRoomNoResponse, result);
        }

        /// <summary>
        /// 查询设备信息通过设备号接口
        /// </summary>
        public void GetDeviceIpByDN(string deviceNum, String version)
        {
            // The device number is the only lookup key given to the URL builder. No security key
            // is passed.
            Uri uri = mUris.getEduDeviceIpByDNUrl(deviceNum, version);
            HttpRequest request = new HttpGet(uri);
            log.Info("RestAPI GetDeviceIpByDN:" + LogUtil.Base64Log(String.Format("{0}", uri)));
            HttpConnector.postExecute(request, this.handleEduDeviceIpByDNResponse, 3, null, true);
        }

        /// <summary>
        /// On a non-success status nothing is parsed, and the callback gets null with the mapped
        /// status.
        /// </summary>
        private void handleEduDeviceIpByDNResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestGetEduDeviceIpByDNResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            EduDeviceIpByDNResponse eduDeviceIpByDNResponse = null;
            if (result == RestAPIResults.NoError)
            {
                string data = Encoding.UTF8.GetString(httpResponse.Data);
                try
                {
                    log.Info("---get edu DeviceIpByDNResponse--- response:" + data);
                    eduDeviceIpByDNResponse = (EduDeviceIpByDNResponse)JsonUtil.toObject(data, typeof(EduDeviceIpByDNResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleEduDeviceIpByDNResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestGetEduDeviceIpByDNResult(eduDeviceIpByDNResponse, result);
        }

        /// <summary>
        /// A PUT with no body: the key, class conference id and meeting id travel in the URI.
        /// </summary>
        public void ClearHands(string securityKey, string classConfId, string meetingId, String version)
        {
            Uri uri = mUris.getEduClearHands(securityKey, classConfId, meetingId, version);
            HttpRequest request = new HttpPut(uri);
            log.Info("RestAPI ClearHands:" + LogUtil.Base64Log(String.Format("{0}", uri)));
            HttpConnector.postExecute(request, this.handleEduClearHandResponse, 3, null, true);
        }

        /// <summary>
        /// Only the status is reported. The response argument is null whether or not a reply
        /// arrived.
        /// </summary>
        private void handleEduClearHandResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestClearHandsResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            mCallbacks.onRestClearHandsResult(null, result);
        }

        /// <summary>
        /// The password is sent as the raw POST body, with no JSON wrapping and no encoding step.
        /// </summary>
        public void Verify(string securityKey, string classConfId, string liveVideoId, String password, String version)
        {
            string requestContent = password;
            Uri uri = mUris.getEduVerifyUrl(securityKey, classConfId, liveVideoId, version);
            HttpRequest request = new HttpPost(uri);
            request.setData(requestContent);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleVerifyResponse, 3, null, true);
        }
        /// <summary>
        /// Success needs both a NoError status and a non-empty body. An empty body with a success
        /// status falls to the else branch and reports a null response with NoError.
        /// </summary>
        private void handleVerifyResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestVerifyResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            string data = Encoding.UTF8.GetString(httpResponse.Data);
            log.Info("---verify--- response:" + LogUtil.Base64Log(data));

            if (result == RestAPIResults.NoError && !String.IsNullOrEmpty(data))
            {
                // The default instance is only a placeholder. If parsing throws, that empty
                // VerifyResponse is still passed, together with ServerError.
                VerifyResponse response = new VerifyResponse();
                try
                {
                    response = (VerifyResponse)JsonUtil.toObject(data, typeof(VerifyResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleVerifyResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
                mCallbacks.onRestVerifyResult(response, result);
                return;
            }
            else
            {
                // Unlike the login handlers, the error body is not parsed here. The callback
                // receives null typed as ErrorResponse.
                ErrorResponse resp = null;
                mCallbacks.onRestVerifyResult(resp, result);
                return;
            }
        }

        /// <summary>
        /// Every value, including userId, is placed in the URL. The POST carries no body.
        /// </summary>
        public void EduBindSdkAccount(string securityKey, string sdkAccount,string userId, String version)
        {
            log.Info("---EduBindSdkAccount---");
            Uri uri = mUris.getEduBindSdkAccountUrl(securityKey, sdkAccount, userId, version);
            HttpRequest request = new HttpPost( uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleEduBindSdkAccountResponse, 3, null, true);
        }

        /// <summary>
        /// Only the status matters to the caller. A missing reply maps to ServerError, and
        /// otherwise the mapped status is forwarded with a null object.
        /// </summary>
        private void handleEduBindSdkAccountResponse(HttpResponse httpResponse)
        {
            if (httpResponse == null)
            {
                mCallbacks.onRestEduBindSdkAccountResult(null, RestAPIResults.ServerError);
                return;
            }

            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            mCallbacks.onRestEduBindSdkAccountResult(null, result);
        }
        /// <summary>
        /// Starts the SDK login. The four values are wrapped in EduSdkLoginParam and sent as a JSON
        /// PUT body. The URL builder takes no version or security key, unlike the other education
        /// calls.
        /// </summary>
        public void sdkEduLogin(String enterpriseId, String disPlayName, String externalUserId, Int32 deviceType)
        {
            log.Info("---sdkEduLogin--- " + enterpriseId + ", " + disPlayName + ", " + externalUserId);

            Uri uri = mUris.getEduSdkLoginUrl();
            HttpRequest request = new HttpPut(uri);
            EduSdkLoginParam loginParam = new EduSdkLoginParam();
            loginParam.enterpriseId = enterpriseId;
            loginParam.disPlayName = disPlayName;
            loginParam.externalUserId = externalUserId;
            loginParam.deviceType = deviceType;
            request.setData(VellaLix.Utils.Common.JsonUtil.toJson(loginParam));
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleEduSdkLoginResponse, 3, null, true);
        }

        /// <summary>
        /// On success this handler rebuilds the session in a fixed order. mSdkSecurity and
        /// mUserProfile are set and loginData keeps the whole reply before GetRouteOptions and
        /// GetNetToolServer are started, so those requests see the new values. The provisioning id,
        /// the call URI and the loginRequest fields are filled only when a user profile came back.
        /// </summary>
        private void handleEduSdkLoginResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEduSdkLoginResponse res: " + result.ToString());
            LoginResponse resp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---sdkEduLogin--- response:" + LogUtil.Base64Log(data));

                    resp = (LoginResponse)JsonUtil.toObject(data, typeof(LoginResponse));
                    mUris.mSdkSecurity = resp.securityKey;
                    mUserProfile = resp.userProfile;

                    loginData = resp;

                    GetRouteOptions();
                    GetNetToolServer();

                    if (null != mUserProfile)
                    {
                        mProvision.id = mUserProfile.id.ToString();
                        // A non-empty callUri from the server wins. Otherwise startCallUri builds
                        // one from the profile id and the current provisioning device type.
                        mProvision.uri = String.IsNullOrEmpty(resp.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : resp.callUri;
                      
                        log.Info("mUserProfile.cellPhone: " + LogUtil.Base64Log(mUserProfile?.cellPhone??""));
                        // Removes each "+digits-" segment from the cell phone, so "+1-5550100"
                        // becomes "5550100". A null phone becomes an empty string.
                        String model = Regex.Replace(mUserProfile.cellPhone ?? "", @"\+[0-9]{1,}-", "");
                        // loginRequest is created on demand so that the account and model
                        // assignments below have an object to write to.
                        if (null == loginRequest)
                        {
                            PrepareLoginRequest();
                        }
                        loginRequest.account = model;
                        // The model is the stripped number with "Win" appended, for example
                        // "5550100Win". mUris.model is kept equal to it.
                        loginRequest.model = model + "Win";
                        mUris.model = loginRequest.model;
                    }
                    // Runs even when there is no profile. A missing userDevice leaves displayName
                    // null through the ?. operator.
                    mProvision.displayName = resp.userDevice?.displayName;
                    mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                }
                catch (Exception ex)
                {
                    log.Info("handleEduSdkLoginResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            // On a failure after parsing, resp may already be set and still reaches the callback,
            // paired with ServerError.
            mCallbacks.onRestEduSdkLoginResult(resp, result);
        }

        /// <summary>
        /// The course item and cloud conference number go into the URL together with the key, and
        /// the POST has no body.
        /// </summary>
        public void EduCreateLive(string securityKey, string courseItemId, string cloudConfNo, String version)
        {
            log.Info("---EduCreateLive--- " + courseItemId + ", " + cloudConfNo);

            Uri uri = mUris.getEduCreateLiveUrl(securityKey, courseItemId, cloudConfNo, version);
            HttpRequest request = new HttpPost(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleEduCreateLiveResponse, 3, null, true);
        }

        /// <summary>
        /// Both success and error replies are parsed and forwarded through
        /// onRestEduCreateLiveResult. A success reply is passed as a LiveInfoResponse. Any other
        /// status is passed as an ErrorResponse with the mapped result.
        /// </summary>
        private void handleEduCreateLiveResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEduCreateLiveResponse res: " + result.ToString());
            LiveInfoResponse resp = null;
            ErrorResponse errResp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---EduCreateLive--- response:" + LogUtil.Base64Log(data));
                    resp = (LiveInfoResponse)JsonUtil.toObject(data, typeof(LiveInfoResponse));
                    // The callback sits inside the try, after the parse, so it runs only once a
                    // LiveInfoResponse has been read.
                    mCallbacks.onRestEduCreateLiveResult(resp, result);
                }
                catch (Exception ex)
                {
                    log.Info("handleEduCreateLiveResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            else
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---EduCreateLive---  servererror response:" + LogUtil.Base64Log(data));
                    errResp = (ErrorResponse)JsonUtil.toObject(data, typeof(ErrorResponse));
                    mCallbacks.onRestEduCreateLiveResult(errResp, result);

                }
                catch (Exception ex)
                {
                    // Decoding or parsing of the error body failed. errResp is passed as it stood,
                    // together with ServerError.
                    log.Info("handleEduCreateLiveResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                    mCallbacks.onRestEduCreateLiveResult(errResp, result);
                }
            }


        }

        /// <summary>
        /// isStart is handed to the URL builder along with the course and conference ids. The POST
        /// has no body.
        /// </summary>
        public void EduLiveControl(string securityKey, string courseItemId, string cloudConfNo, bool isStart, String version)
        {
            log.Info( string.Format("---EduLiveControl--- {0},{1}, {2}", courseItemId,cloudConfNo,isStart));

            Uri uri = mUris.getEduLiveControlUrl(securityKey,courseItemId,cloudConfNo,isStart,version);
            HttpRequest request = new HttpPost(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleEduLiveControlResponse, 3, null, true);
        }

        /// <summary>
        /// Only the mapped status is forwarded. The payload argument is null on every path.
        /// </summary>
        private void handleEduLiveControlResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEduLiveControlResponse res: " + result.ToString());
            mCallbacks.onRestEduLiveControlResult(null, result);
        }

        /// <summary>
        /// Takes no version, only the key and enterprise id.
        /// </summary>
        public void GetDepartmentTree(string securityKey, string enterpriseId)
        {
            log.Info("---GetDepartmentTree--- ");
            Uri uri = mUris.getDepartmentTreeUrl(securityKey, enterpriseId);
            HttpRequest request = new HttpGet(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleGetDepartmentTreeResponse, 3, null, true);
        }

        /// <summary>
        /// resp stays null unless the status is NoError and the tree parses. A parse failure
        /// replaces the result with ServerError.
        /// </summary>
        private void handleGetDepartmentTreeResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetDepartmentTreeResponse : " + result.ToString());
            NewDepartmentTree resp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetDepartmentTree--- response:" + data);
                    resp = (NewDepartmentTree)JsonUtil.toObject(data, typeof(NewDepartmentTree));
                }
                catch (Exception ex)
                {
                    log.Info("handleGetDepartmentTreeResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            mCallbacks.onRestGetDepartmentTree(resp, result);
        }

        /// <summary>
        /// pageSize and destDt go straight to the URL builder. Here destDt is a double, while
        /// GetEduClasses uses a DateTime.
        /// </summary>
        public void GetMemberByDepartment(string securityKey, string enterpriseId, string departmentId,int pageSize, double destDt)
        {
            log.Info("---GetMemberByDepartment--- ");
            Uri uri = mUris.getMemberByDepartmentUrl(securityKey, enterpriseId,departmentId,pageSize,destDt);
            HttpRequest request = new HttpGet(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleGetMemberByDepartmentResponse, 3, null, true);
        }

        /// <summary>
        /// A GetMemberResponse tagged ITEM_TYPE.Department is always sent, even on failure. Its
        /// Newresp stays null unless the status is NoError and the body parses.
        /// </summary>
        private void handleGetMemberByDepartmentResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetMemberByDepartmentResponse : " + result.ToString());

            GetMemberResponse response = new GetMemberResponse(ITEM_TYPE.Department);
            NewDevicesResponse resp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetMemberByDepartment--- response:" + data);
                    resp = (NewDevicesResponse)JsonUtil.toObject(data, typeof(NewDevicesResponse));
                    response.Newresp = resp;
                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByDepartmentResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            mCallbacks.onRestGetMember(response, result);
        }

        public void GetMemberByGroup(string securityKey, string enterpriseId, string groupId,int pageSize)
        {
            log.Info("---GetMemberByGroup--- ");
            Uri uri = mUris.getMemberByGroupUrl(securityKey, enterpriseId, groupId,pageSize);
            HttpRequest request = new HttpGet(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleGetMemberByGroupResponse, 3, null, true);
        }

        /// <summary>
        /// Same as the department handler but tagged ITEM_TYPE.Group. Both report through
        /// onRestGetMember, so the tag is what tells the two replies apart there.
        /// </summary>
        private void handleGetMemberByGroupResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetMemberByGroupResponse : " + result.ToString());

            GetMemberResponse response = new GetMemberResponse(ITEM_TYPE.Group);
            NewDevicesResponse resp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetMemberByGroup--- response:" + data);
                    resp = (NewDevicesResponse)JsonUtil.toObject(data, typeof(NewDevicesResponse));
                    response.Newresp = resp;
                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByGroupResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            mCallbacks.onRestGetMember(response, result);
        }

        public void GetMemberByParam(string securityKey, string enterpriseId,String condition, int pageSize)
        {
            log.Info("---GetMemberByParam--- ");
            Uri uri = mUris.getMemberByParamUrl(securityKey, enterpriseId, condition, pageSize);
            HttpRequest request = new HttpGet(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleGetMemberByParamResponse, 3, null, true);
        }

        /// <summary>
        /// Tagged ITEM_TYPE.Device and reported through onRestGetSearchMember rather than
        /// onRestGetMember. Search replies reach a different callback from the department and group
        /// listings.
        /// </summary>
        private void handleGetMemberByParamResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetMemberByParamResponse : " + result.ToString());

            GetMemberResponse response = new GetMemberResponse(ITEM_TYPE.Device);
            NewDevicesResponse resp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                   
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetMemberByParam--- response:" + data);
                    resp = (NewDevicesResponse)JsonUtil.toObject(data, typeof(NewDevicesResponse));
                    response.Newresp = resp;
                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByParamResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            mCallbacks.onRestGetSearchMember(response, result);
        }

        public void GetPairedMemberByUserId(string securityKey, string enterpriseId,String userId,String version)
        {
            log.Info("---GetPairedMemberByUserId--- ");
            Uri uri = mUris.getPairedMemberByUserIdUrl(securityKey, enterpriseId, userId, version);
            HttpRequest request = new HttpGet(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleGetPairedMemberByUserIdResponse, 3, null, true);
        }

        /// <summary>
        /// Besides the HTTP status, the body's own errorCode must be 200. For example, an HTTP
        /// success carrying errorCode 401 is reported as ServerError, and the parsed resp is still
        /// passed along.
        /// </summary>
        private void handleGetPairedMemberByUserIdResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetPairedMemberByUserIdResponse : " + result.ToString());

            PairedMemberResponse resp = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetPairedMemberByUserId--- response:" + data);
                    resp = (PairedMemberResponse)JsonUtil.toObject(data, typeof(PairedMemberResponse));

                    // A null resp makes this line throw, and the catch turns the result into
                    // ServerError.
                    if (!(200 == resp.errorCode))
                        result = RestAPIResults.ServerError;
                     
                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByParamResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }

               
            }

            mCallbacks.onRestGetPairedMemberByUserIdResult(resp,result);
        }

 
        /// <summary>
        /// number is passed before securityKey to the URL builder, the reverse of this method's
        /// parameter order.
        /// </summary>
        public void GetEnterpriseConferenc(string securityKey ,String number, String version)
        {
            log.Info("---GetEnterpriseConferenc--- ");
            Uri uri = mUris.getGetEnterpriseConferencUrl(number,securityKey, version);
            HttpRequest request = new HttpGet(uri);
            VellaLix.Utils.Common.HttpConnector.postExecute(request, handleGetEnterpriseConferenc, 3, null, true);
        }

        /// <summary>
        /// No JSON is parsed. The raw response bytes are forwarded on every path, and the decoded
        /// text is used only for logging in both the success and error branches.
        /// </summary>
        private void handleGetEnterpriseConferenc(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetEnterpriseConferencResponse : " + result.ToString());
           

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetEnterpriseConferenc--- response:" + data);
                    

                }
                catch (Exception ex)
                {
                    log.Info("handleGetEnterpriseConferencResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            else
            {
                try
                {
                    string data = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetEnterpriseConferenc  Servererror--- response:" + data);                   
                }
                catch (Exception ex)
                {
                    log.Info("handleGetEnterpriseConferencResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }

            // httpResponse?.Data yields null bytes when no reply object exists.
            mCallbacks.onRestGetEnterpriseConferencResult(httpResponse?.Data,result);
        }
    }
}
