using System;
using System.Collections.Generic;
using System.Net;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Module.DataCenter;
using log4net;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        #region 成员管理

        /// <summary>
        /// Sends the AddPairedMemberData as a JSON body to a URL built from the security key,
        /// enterprise id and version. The method returns as soon as the request is queued; the
        /// outcome arrives later through handleAddPairedMemberResponse.
        /// </summary>
        public void AddPairedMember(string securityKey, string enterpriseId, AddPairedMemberData data, string version)
        {
            log.Info("---AddPairedMember---");
            Uri restUrl = mUris.getAddPairedMemberUrl(securityKey, enterpriseId, version);
            HttpRequest req = new HttpPost(restUrl);
            req.setData(JsonUtil.toJson(data));
            HttpConnector.postExecute(req, handleAddPairedMemberResponse);
        }

        /// <summary>
        /// Two checks decide the result: first the HTTP-level status from
        /// GetRestResponseStatusCode, then the errorCode in the JSON body. The callback always
        /// receives a null payload, so callers learn only whether the call succeeded.
        /// </summary>
        private void handleAddPairedMemberResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            // A null response, or one without data, becomes an empty string, so GetString is never
            // given a missing buffer.
            string responseStr = httpResponse != null && httpResponse.hasData() ? System.Text.Encoding.UTF8.GetString(httpResponse.Data) : string.Empty;
            EduResponse response = (EduResponse)JsonUtil.toObject(responseStr, typeof(EduResponse));
            // The body's errorCode is checked separately from the HTTP status. An HTTP reply that
            // maps to NoError but carries, for example, errorCode 400 in its JSON, or a body that
            // does not parse, is still reported as ServerError.
            if (response == null || 200 != response.errorCode)
                result = RestAPIResults.ServerError;

            log.Info("handleAddPairedMemberResponse : " + result.ToString());
            // The raw body is logged only when the call failed, which keeps successful replies out
            // of the error log.
            if (result != RestAPIResults.NoError)
                log.Error(responseStr);
            mCallbacks.onRestAddPairedMemberResult(null, result);
        }

        /// <summary>
        /// Sends a DELETE whose JSON body is the list of member ids, serialized as an array. Unlike
        /// the add call, the URL uses only the security key and version.
        /// </summary>
        public void DeletePairedMember(string securityKey, List<string> data, string version)
        {
            log.Info("---DeletePairedMember---");
            Uri restUrl = mUris.getDeletePairedMemberUrl(securityKey, version);
            HttpRequest req = new HttpDelete(restUrl);
            string jsonStr = JsonUtil.toJson(data);
            req.setData(jsonStr);
            HttpConnector.postExecute(req, handleDeletePairedMemberResponse);
        }

        /// <summary>
        /// Only the HTTP-level status is checked here and the body is never parsed, so the delete
        /// reports NoError whenever GetRestResponseStatusCode does.
        /// </summary>
        private void handleDeletePairedMemberResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info("handleDeletePairedMemberResponse : " + result.ToString());
            mCallbacks.onRestDeletePairedMemberResult(null, result);
        }

        #endregion

        /// <summary>
        /// Every parameter travels in the query URL. No body is sent with this GET.
        /// </summary>
        public void QuickClasses(string securityKey, string enterpriseId, string userId, string number, string version)
        {
            log.Info("---QuickClasses--- ");
            Uri restUrl = mUris.getQuickClassesUrl(securityKey, enterpriseId, userId, number, version);
            HttpRequest req = new HttpGet(restUrl);
            HttpConnector.postExecute(req, handleQuickClassesResponse);
        }

        /// <summary>
        /// The body is deserialized only when the status is NoError. Any exception while decoding
        /// or parsing turns the result into ServerError. The callback gets a null
        /// QuickClassesResponse whenever the result is not NoError.
        /// </summary>
        private void handleQuickClassesResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleQuickClassesResponse : " + result.ToString());

            QuickClassesResponse quickClassesResponse = null;

            if (result == RestAPIResults.NoError)
            {
                try
                {
                    // Data is decoded without a hasData check. If Data is null, GetString throws,
                    // and the catch below reports that as ServerError.
                    String buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("---GetPairedMemberByUserId--- response:" + buf);
                    quickClassesResponse = (QuickClassesResponse)JsonUtil.toObject(buf, typeof(QuickClassesResponse));
                }
                catch (Exception ex)
                {
                    log.Info("handleGetMemberByParamResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                    result = RestAPIResults.ServerError;
                }
            }
            mCallbacks.onRestQuikClassesResult(quickClassesResponse, result);
        }

        #region 邀请成员加入会议

        /// <summary>
        /// The conference number inside inviteData picks the URL. The whole inviteData object,
        /// including that number, is also sent as the JSON body.
        /// </summary>
        public void Invite2Class(InviteData inviteData, string version)
        {
            log.Info("---Invite2Class--- ");
            Uri restUrl = mUris.getInvite2ClassUrl(inviteData.conferenceNumber, version);
            HttpRequest req = new HttpPost(restUrl);
            string jsonStr = JsonUtil.toJson(inviteData);
            req.setData(jsonStr);
            HttpConnector.postExecute(req, handleInvite2ClassResponse);
        }

        /// <summary>
        /// Uses the same two-stage check as the add-member handler. A non-200 errorCode in the body
        /// overrides a successful HTTP status. The payload passed to the callback is always null.
        /// </summary>
        private void handleInvite2ClassResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            string responseStr = httpResponse != null && httpResponse.hasData() ? System.Text.Encoding.UTF8.GetString(httpResponse.Data) : string.Empty;
            EduResponse response = (EduResponse)JsonUtil.toObject(responseStr, typeof(EduResponse));
            if (response == null || 200 != response.errorCode)
                result = RestAPIResults.ServerError;

            log.Info("handleInvite2ClassResponse : " + result.ToString());
            if (result != RestAPIResults.NoError)
                log.Error(responseStr);
            mCallbacks.onRestInvite2ClassResult(null, result);
        }

        #endregion

        #region 查询 呼叫记录

        /// <summary>
        /// Takes no arguments; the URL comes entirely from the state held in mUris. The URL is
        /// logged through LogUtil.Base64Log rather than as plain text.
        /// </summary>
        public void GetEduCallHistory()
        {
            Uri restUrl = mUris.getCallHistoryUrl();
            log.Info("GetEduCallHistory:" + LogUtil.Base64Log(restUrl.AbsoluteUri));
            HttpRequest req = new HttpGet(restUrl);
            HttpConnector.postExecute(req, handleGetEduCallHistory);
        }

        /// <summary>
        /// onRestCallHistoryResult is called only when the status is NoError and the body has data.
        /// On any other outcome this handler makes no callback. On success the callback receives
        /// the raw JSON string, unparsed.
        /// </summary>
        private void handleGetEduCallHistory(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);

            log.Info("handleGetEduCallHistory result: " + result.ToString());

            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetEduCallHistory" + buf);
                mCallbacks.onRestCallHistoryResult(buf, result);
            }
        }

        #endregion

        #region 摄像机升级
        /// <summary>
        /// 检测摄像机是否可以升级
        /// </summary>
        public void FindCurCmaeraVersion(string cameraIp, string displayname)
        {
            // The raw response bytes are forwarded unparsed to the callback together with cameraIp
            // and displayname, so the receiver can tell which camera the reply belongs to. A null
            // response object yields null Data through the ?. operator.
            log.Info("---FindCmaeraVersion---");
            Uri restUrl = mUris.getFindCurCmaeraVersion(cameraIp);
            log.Info("FindCmaeraVersion:" + LogUtil.Base64Log(restUrl.AbsoluteUri));
            HttpRequest req = new HttpGet(restUrl);
            HttpConnector.postExecute(req, (httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("handleCameraVersionResponse res: " + result);
                if (result == RestAPIResults.NoError)
                {
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        log.Info("handleFindCurCmaeraVersionResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                        result = RestAPIResults.ServerError;
                    }
                }
                mCallbacks.onRestFindCurCmaeraVersion(httpResponse?.Data, result, cameraIp, displayname);
            }, 1, null, false);
        }

        /// <summary>
        /// 获取摄像头最新升级文件
        /// </summary>
        public void getLatestCameraVersion(string platform, string cameraVersion, string cameraIp, string displayname)
        {
            // The query URL uses the platform and mNemoRoomSn only. cameraVersion, cameraIp and
            // displayname are passed straight to the callback, so the receiver can compare the
            // camera's current version with the VersionResponse.
            log.Info("<--get lastest WebCamera version-->");
            Uri restUrl = mUris.getVersion(platform, mNemoRoomSn);
            HttpGet req = new HttpGet(restUrl);
            HttpConnector.postExecute(req, (httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("handleCameraVersionResponse res: " + result);
                VersionResponse response = null;
                // The response stays null unless the status is NoError and the body has data, so
                // the callback can test for null to detect failure.
                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("handleCameraVersionResponse Data:" + LogUtil.Base64Log(buf));
                    response = (VersionResponse)JsonUtil.toObject(buf, typeof(VersionResponse));
                }

                mCallbacks.onRestCameraUpgradeEvent(response, result, cameraVersion, cameraIp, displayname);
            });
        }

        /// <summary>
        /// 上传相机更新文件给节目对摄像头进行升级
        /// </summary>
        public void UploadCameraUpgradeFile(string cameraIp, string cameraFilePath)
        {
            // Uploads the local file at cameraFilePath to a URL derived from cameraIp, using
            // WebClient's asynchronous upload. The result is delivered through the
            // UploadFileCompleted event to handleUploadCameraUpgradeFile.
            log.Info("---UploadCameraUpgradeFile---");
            Uri url = mUris.getUploadUpdateFile(cameraIp);
            WebClient client = new WebClient();
            client.UploadFileCompleted += new UploadFileCompletedEventHandler(handleUploadCameraUpgradeFile);
            client.UploadFileAsync(url, cameraFilePath);
        }

        /// <summary>
        /// An error or a cancellation reports ServerError with an empty string. Otherwise the reply
        /// bytes are decoded as UTF-8 and passed with NoError. A null event argument produces no
        /// callback at all. The try only wraps the callback, so an exception thrown by the receiver
        /// is logged and does not escape into the WebClient event.
        /// </summary>
        private void handleUploadCameraUpgradeFile(object sender, UploadFileCompletedEventArgs e)
        {
            if (e != null)
            {
                if (e.Error != null || e.Cancelled)
                {
                    log.Info("handleUploadCameraUpgradeFile failed: " + e.Error?.Message);
                    mCallbacks.onRestUploadCameraUpgradeFile(RestAPIResults.ServerError, string.Empty);
                    return;
                }
                // e.Result is read only after the Error and Cancelled checks, because reading
                // Result on a failed or cancelled asynchronous operation throws.
                string result = System.Text.Encoding.UTF8.GetString(e.Result);
                log.Info("handleUploadCameraUpgradeFile res: " + result);
                try
                {
                    mCallbacks.onRestUploadCameraUpgradeFile(RestAPIResults.NoError, result);
                }
                catch (Exception)
                {
                    log.Info("UploadCameraUpgradeFile error { ex.Message}");
                }
            }
        }

        /// <summary>
        /// Pair 端磁盘空间
        /// </summary>
        public void GetPairDiskSpace(string pairIp)
        {
            // Sends a GET to a URL built from the pair's IP. On success the JSON body is
            // deserialized into PairDiskSpaceInfo; the callback receives null on failure or when
            // the body is empty.
            Uri restUrl = mUris.getPairDiskSpace(pairIp);
            HttpGet req = new HttpGet(restUrl);
            HttpConnector.postExecute(req, (httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("GetPairDiskSpace res: " + result);
                PairDiskSpaceInfo response = null;
                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    response = (PairDiskSpaceInfo)JsonUtil.toObject(buf, typeof(PairDiskSpaceInfo));
                }
                mCallbacks.onRestGetPairDiskSpace(response, result);
            });
        }

        #endregion

        #region 主讲人推送

        //停止教室远端推流
        public void SpeakerStopListenerContent(string classNum, string securityKey)
        {
            // Sends a PUT with no body; the class number and security key are carried in the URL.
            // Only the mapped status is forwarded, because the reply body is not read.
            Uri restUrl = mUris.getStopListenerContentUrl(classNum, securityKey);
            HttpPut req = new HttpPut(restUrl);
            HttpConnector.postExecute(req, (httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("SpeakerStopListenerContent res: " + result);
                mCallbacks.onRestStopListenerContent(result);
            });
        }

        #endregion

        #region 查询会议列表

        /// <summary>
        /// 根据会议室号查询当前会议资讯（在召开的）
        /// </summary>
        public void GetCurConferenceMettingId(string conferenceNumber, string securityKey, string version)
        {
            // The URL is logged in Base64 form. In the reply handler the body is decoded only for
            // logging. The callback always receives the raw bytes, which are null when the
            // response object is null, together with the mapped result.
            Uri restUrl = mUris.getCurConferenceMettingId(conferenceNumber, securityKey, version);
            HttpRequest req = new HttpGet(restUrl);
            log.Info("RestAPI GetCurConferenceMettingId:" + LogUtil.Base64Log($"{restUrl}"));
            HttpConnector.postExecute(req, (httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                log.Info("SpeakerStopListenerContent res: " + result);
                if (result == RestAPIResults.NoError)
                {
                    try
                    {
                        // Decoding here only feeds the log. If it throws, for example because Data
                        // is null, the result is downgraded to ServerError, but the callback still
                        // receives httpResponse?.Data unchanged.
                        String buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                        log.Info("---GetCurConferenceMettingId--- response:" + buf);
                    }
                    catch (Exception ex)
                    {
                        log.Info("GetCurConferenceMettingId, JsonUtil.toObject exception:" + ex.StackTrace);
                        result = RestAPIResults.ServerError;
                    }
                }
                else
                {
                    try
                    {
                        log.Info("---SpeakerStopListenerContent  Servererror--- response:" + httpResponse.Data?.ToString());
                    }
                    catch (Exception ex)
                    {
                        log.Info("GetCurConferenceMettingId, JsonUtil.toObject exception:" + ex.StackTrace);
                        result = RestAPIResults.ServerError;
                    }
                }
                mCallbacks.onRestCurConferenceMettingIdResult(httpResponse?.Data, result);
            });
        }
        #endregion

        #region 登录相关

        /// <summary>
        /// Builds a verification-code request containing the phone number and the device serial
        /// from SysInfoUtil. When annoymous is true, registerType is set to "forbidden"; otherwise
        /// that field is left unset.
        /// </summary>
        public void restGetAnonymousVerficationCode(string cellphone, bool annoymous = false)
        {
            log.Info("<--restGetAnonymousVerficationCode-->" + cellphone + " ");
            Uri restUrl = mUris.GetAnonymousVerficationCodeUrl();
            HttpRequest req = new HttpPost(restUrl);

            VerificationCodeProfile request = new VerificationCodeProfile();
            request.phone = cellphone;
            request.deviceSn = SysInfoUtil.getSystemSerial();
            if (annoymous)
            {
                request.registerType = "forbidden";
            }

            string jsonStr = JsonUtil.toJson(request);
            req.setData(jsonStr);
            HttpConnector.postExecute(req, handleGetAnonymousVerficationCodeResponse);
        }

        /// <summary>
        /// The reply body is only logged. The callback receives just the status, so success means
        /// only that the code request was accepted.
        /// </summary>
        private void handleGetAnonymousVerficationCodeResponse(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info("handleGetAnonymousVerficationCodeResponse res: " + result);

            if (result == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetAnonymousVerficationCodeResponse: buf: " + buf);
            }

            mCallbacks.onGetAnonymousVerficationCodeResult(result);
        }

        /// <summary>
        /// Stores the login request in the phoneRequest field rather than in a local variable.
        /// handlePhoneVerifyCodeLogin reads its account when the reply arrives, and
        /// AnonymousRegisterAndLogin later copies its code and device fields.
        /// </summary>
        public void restVerifyCodeLogin(string cellphone, string verifyCode, string displayname)
        {
            phoneRequest = new PhoneLoginRequest();
            phoneRequest.account = cellphone;
            int tmpInt;
            // int.TryParse sets tmpInt to 0 on failure, so a non-numeric code such as "12a4" is
            // logged and still sent as 0. A code with leading zeros such as "012345" is sent as
            // 12345.
            if (!int.TryParse(verifyCode, out tmpInt))
            {
                log.Error("restVerifyCodeLogin para error:" + verifyCode);
            }

            // A code of 0, whether typed or caused by a failed parse, later makes
            // AnonymousRegisterAndLogin refuse to send its request.
            phoneRequest.verificationCode = tmpInt;
            phoneRequest.deviceSn = SysInfoUtil.getSystemSerial(); ;
            phoneRequest.deviceType = 5;
            phoneRequest.cores = mCpuSpec.CPU_NumberOfCores;
            // deviceDisplayName is set for any non-empty name. A whitespace-only name is therefore
            // stored, yet it still selects the regular login URL below, because IsNullOrWhiteSpace
            // treats it as blank.
            if (!displayname.Equals(""))
            {
                phoneRequest.deviceDisplayName = displayname;
            }
            phoneRequest.model = "";
            phoneRequest.softVersion = VersionUtil.getSoftwareVersion();
            phoneRequest.hardVersion = "";
            phoneRequest.packageName = "";
            phoneRequest.cpu = mCpuSpec.CPU_Name;


            string jsonStr = JsonUtil.toJson(phoneRequest);
            Uri restUrl;
            // A blank name selects the regular phone-code login. Any real display name selects the
            // anonymous login endpoint instead.
            if (string.IsNullOrWhiteSpace(displayname))
            {
                restUrl = mUris.getPhoneVerifyCodeLogin();
            }
            else
            {
                restUrl = mUris.getAnomoPhoneVerifyCodeLogin();
            }
            HttpRequest req = new HttpPut(restUrl);
            req.setData(jsonStr);
            log.Info("restVerifyCodeLogin  loginRequest account:" + phoneRequest.account);
            HttpConnector.postExecute(req, handlePhoneVerifyCodeLogin);
        }

        /// <summary>
        /// On NoError, LoginResponseProcess parses the body and applies the session state; it may
        /// change the result to ServerError through its ref parameter. Both branches call
        /// onRestLoginResult, and the response is null when the HTTP call failed. The account is
        /// read from phoneRequest when the reply arrives.
        /// </summary>
        private void handlePhoneVerifyCodeLogin(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            LoginResponse response = null;
            if (result == RestAPIResults.NoError)
            {
                LoginResponseProcess(httpResponse, ref result, ref response, phoneRequest.account);
                mCallbacks.onRestLoginResult(response, result);
            }
            else { mCallbacks.onRestLoginResult(response, result); }
        }

        /// <summary>
        /// Requires a previous restVerifyCodeLogin that left phoneRequest with an account and a
        /// non-zero verification code. Without that, the method only logs, sends nothing and makes
        /// no callback. The request reuses the code, display name and device fields from
        /// phoneRequest, and marks itself as anonymous with registerType "forbidden".
        /// </summary>
        public void AnonymousRegisterAndLogin(string displayname, string pwd, string AnonymousName)
        {
            if (phoneRequest != null && !string.IsNullOrEmpty(phoneRequest.account) && phoneRequest.verificationCode != 0)
            {
                Uri restUrl = mUris.getRegisterAndLoginUrl();
                log.Info("AnonymousRegisterAndLogin:url:" + restUrl.AbsoluteUri);
                HttpRequest req = new HttpPost(restUrl);
                // AnonymousName is used only when both displayname and pwd are empty. If a
                // password is given with an empty displayname, the display name stays empty.
                if (string.IsNullOrEmpty(displayname) && string.IsNullOrEmpty(pwd))
                {
                    displayname = AnonymousName;
                }

                // This request is kept in a field because handleAnonymousRegisterAndLogin reads
                // its loginIdentifier when the reply arrives.
                anonymousRegisterAndLoginRequest = new PhoneRegisterAndLoginRequest()
                {
                    loginIdentifier = phoneRequest.account,
                    verificationCode = phoneRequest.verificationCode,
                    deviceSn = SysInfoUtil.getSystemSerial(),
                    deviceDisplayName = phoneRequest.deviceDisplayName,
                    password = pwd,
                    user = new PhoneRegisterAndLoginUser()
                    {
                        cellPhone = phoneRequest.account,
                        displayName = displayname
                    },
                    registerSource = "anonymous",
                    cores = phoneRequest.cores,
                    cpu = phoneRequest.cpu,
                    deviceToken = phoneRequest.deviceToken,
                    deviceType = phoneRequest.deviceType,
                    freq = phoneRequest.freq,
                    hardVersion = phoneRequest.hardVersion,
                    hasActivityQualification = 0,
                    model = phoneRequest.model,
                    softVersion = phoneRequest.softVersion,
                    registerType = "forbidden",

                };

                string jsonStr = JsonUtil.toJson(anonymousRegisterAndLoginRequest);
                req.setData(jsonStr);
                log.Info("AnonymousRegisterAndLogin:msgBody loginIdentifier:" + anonymousRegisterAndLoginRequest.loginIdentifier);
                HttpConnector.postExecute(req, handleAnonymousRegisterAndLogin);
            }
            else
            {
                if (phoneRequest == null)
                {
                    log.Info("AnonymousRegisterAndLogin error: phoneRequest == null");
                }
                else
                {
                    log.Info("AnonymousRegisterAndLogin error: phoneRequest" + JsonUtil.toJson(phoneRequest));
                }
            }
        }


        /// <summary>
        /// On NoError, phoneRequest is cleared before processing. Any further anonymous
        /// registration therefore needs a fresh restVerifyCodeLogin. onRestLoginResult fires in
        /// every case, with a null response when the HTTP call failed.
        /// </summary>
        private void handleAnonymousRegisterAndLogin(HttpResponse httpResponse)
        {
            RestAPIResults result = GetRestResponseStatusCode(httpResponse);
            log.Info($"handleAnonymousRegisterAndLogin:--{result}");
            LoginResponse response = null;
            if (result == RestAPIResults.NoError)
            {
                phoneRequest = null;
                LoginResponseProcess(httpResponse, ref result, ref response, anonymousRegisterAndLoginRequest.loginIdentifier);
            }
            mCallbacks.onRestLoginResult(response, result);
        }

        /// <summary>
        /// Deserializes the login reply, stamps it with the account, stores it as loginData, and
        /// copies the security key, user id and enterprise id into mUris and the device id, id and
        /// call URI into mProvision. These assignments must come before the follow-up requests that
        /// build their URLs from that state. An exception inside the try, such as a missing
        /// userDevice, turns the ref result into ServerError. Assignments made before the exception
        /// remain in effect.
        /// </summary>
        private void LoginResponseProcess(HttpResponse httpResponse, ref RestAPIResults result, ref LoginResponse response, string account)
        {
            // For the APPSDK device type, a deviceType=5 query fragment is added to the URLs
            // before any follow-up request is built.
            if (mUris.mDeviceType == WinDeviceType.APPSDK)
            {
                mUris.setUrlDeviceType("&deviceType=5");
            }

            string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
            try
            {
                log.Info("---LoginResponseProcess--- response length:" + buf.Length);
                response = (LoginResponse)JsonUtil.toObject(buf, typeof(LoginResponse));
                response.indentity = account;
                loginData = response;
                #region targetGalvelio
                mUris.mSecureKey = response.securityKey;
                mUris.userid = response.userProfile.id;
                mProvision.deviceId = response.userDevice.id;
                // The enterprise id is overwritten only when the reply supplies a non-empty one,
                // so an earlier value survives a reply without one.
                if (!string.IsNullOrEmpty(response.userDevice.enterpriseId))
                {
                    mUris.enterpriseId = response.userDevice.enterpriseId;
                }
                mUserProfile = response.userProfile;
                if (mUserProfile != null)
                {
                    mProvision.id = mUserProfile.id.ToString();
                    // A callUri from the server takes precedence. When it is empty, startCallUri
                    // builds one from the user id and the provisioned device type.
                    mProvision.uri = string.IsNullOrEmpty(response.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : response.callUri;
                }
                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                // These calls start further asynchronous requests; they run concurrently, and
                // their replies arrive through other callbacks.
                GetBaseInfo();
                GetMakeCallBaseInfo();
                checkContactVersion();

                getServerConfig();
                // This goes through the private overload, which prefers the update time already
                // stored for this account over the one in the reply.
                GetMultiConfig(response?.indentity, response.enterpriseSecurityConfigTimeMillis);
                getDeviceConfig();
                getDeviceList();
                getCloudMeetingList(-1);

                // The profile-changed callback fires after the follow-up requests have been
                // queued, not after they complete.
                mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);
                getEnterpriseInfo();
                #endregion
            }
            catch (Exception ex)
            {
                log.Info("handleLoginResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                result = RestAPIResults.ServerError;
            }
        }

        /// <summary>
        /// Only forwards its arguments to AnonymousRegisterAndLogin, so the same precondition on
        /// phoneRequest applies.
        /// </summary>
        public void RestRegisterAndLoginSetInfo(string mAnonymousNewUserDisplayname, string mAnonymousNewUserPassword, string AnonymousName)
        {
            AnonymousRegisterAndLogin(mAnonymousNewUserDisplayname, mAnonymousNewUserPassword, AnonymousName);
        }

        #endregion

        #region ZoneDomain
        /// <summary>
        /// A lookup is made only when the current domain server equals ServerManager's ZoneHost.
        /// Otherwise onRestGetZoneDomain is called at once with a null domain and NoError, and
        /// action is not invoked.
        /// </summary>
        public void QueryZoneDomain(Action action, Dictionary<string, object> paramMap)
        {
            if (mUris.mDomainServer == ServerManager.GetManager().ZoneHost)
            {
                GetZoneDomain(action, paramMap);
            }
            else
            {
                mCallbacks.onRestGetZoneDomain(null, RestAPIResults.NoError);
            }
        }

        /// <summary>
        /// paramMap must be non-null and hold "Type" as a WinDeviceType. The optional keys sn,
        /// IsTouch, Account and machineCode default to an empty string or false when absent.
        /// Present values must already have the exact cast type.
        /// </summary>
        private void GetZoneDomain(Action action, Dictionary<string, object> paramMap = null)
        {
            log.Info("<-- GetZoneDomain -->");
            Uri restUrl = mUris.GetZoneDomainUrl(
                (WinDeviceType)paramMap["Type"],
                paramMap.ContainsKey("sn") ? (string)paramMap["sn"] : "",
                paramMap.ContainsKey("IsTouch") ? (bool)paramMap["IsTouch"] : false,
                paramMap.ContainsKey("Account") ? (string)paramMap["Account"] : "",
                paramMap.ContainsKey("machineCode") ? (string)paramMap["machineCode"] : ""
                );
            log.Info("Url : " + LogUtil.Base64Log(restUrl.AbsoluteUri ?? ""));
            HttpGet req = new HttpGet(restUrl);
            HttpConnector.postExecute(req, (httpResponse) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(httpResponse);
                string domain = string.Empty;

                log.Info("handleGetZoneDomain result:" + result.ToString());
                if (result == RestAPIResults.NoError && httpResponse.hasData())
                {
                    string buf = System.Text.Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("GetZoneDomain buf: " + LogUtil.Base64Log(buf));
                    // The body is expected to be a flat JSON object of strings. Only its "domain"
                    // entry is used; a missing key leaves domain empty.
                    if (!String.IsNullOrEmpty(buf))
                    {
                        Dictionary<string, string> obj = (Dictionary<string, string>)JsonUtil.toObject(buf, typeof(Dictionary<string, string>));
                        if (obj != null && obj.ContainsKey("domain"))
                        {
                            domain = obj["domain"];
                        }
                    }
                }
                // Success needs both NoError and a non-empty domain. The callback runs first, then
                // the domain server address is switched, and only then is action invoked, so
                // action already sees the new address.
                if (!string.IsNullOrEmpty(domain) && result == RestAPIResults.NoError)
                {
                    mCallbacks.onRestGetZoneDomain(domain, result);
                    setDomainServerAddress(domain);

                    if (action != null)
                    {
                        action();
                    }
                }
                else
                {
                    // A failed lookup reports ServerError to both the zone-domain and login
                    // callbacks, which ends any login waiting on this lookup.
                    mCallbacks.onRestGetZoneDomain(null, RestAPIResults.ServerError);
                    mCallbacks.onRestLoginResult(null, RestAPIResults.ServerError);
                }
            });
        }
        #endregion

        #region UserProfile

        /// <summary>
        /// Applies an already-parsed login response with the same steps as LoginResponseProcess,
        /// plus getCustomConfig. Unlike LoginResponseProcess, it does not set indentity and it
        /// fires onRestLoginResult itself. The result parameter is a local copy, so downgrading it
        /// to ServerError in the catch affects only this callback.
        /// </summary>
        private void handleLoginSuccessResponse(LoginResponse response, RestAPIResults result)
        {
            if (mUris.mDeviceType == WinDeviceType.APPSDK)
            {
                mUris.setUrlDeviceType("&deviceType=5");
            }

            try
            {
                loginData = response;
                #region targetGalvelio
                mUris.mSecureKey = response.securityKey;
                mUris.userid = response.userProfile.id;
                mProvision.deviceId = response.userDevice.id;
                if (!string.IsNullOrEmpty(response.userDevice.enterpriseId))
                {
                    mUris.enterpriseId = response.userDevice.enterpriseId;
                }
                mUserProfile = response.userProfile;
                if (mUserProfile != null)
                {
                    mProvision.id = mUserProfile.id.ToString();
                    mProvision.uri = string.IsNullOrEmpty(response.callUri) ? startCallUri(mUserProfile.id.ToString(), mProvision.deviceType) : response.callUri;
                }
                mProvision.softwareVersion = VersionUtil.getSoftwareVersion();
                GetBaseInfo();
                GetMakeCallBaseInfo();
                checkContactVersion();

                getServerConfig();
                getCustomConfig();
                GetMultiConfig(response != null ? response.indentity : null, response.enterpriseSecurityConfigTimeMillis);
                getDeviceConfig();
                getDeviceList();
                getCloudMeetingList(-1);

                mCallbacks.onRestUserProfileChanged(response.userProfile, response.userInEnterprise, response.userDevice, response.securityKey, response.admin, false);
                getEnterpriseInfo();
                #endregion
            }
            catch (Exception ex)
            {
                log.Info("handleLoginResponse, JsonUtil.toObject exception:" + ex.StackTrace);
                result = RestAPIResults.ServerError;
            }

            mCallbacks.onRestLoginResult(response, result);
        }
        #region EndCall
        /// <summary>
        /// Sends a POST with no body; the meeting id, call URI and conference number are carried in
        /// the URL.
        /// </summary>
        public void EndMeeting(string meetingId, string callUri, string conferenceNo)
        {
            log.Info($"endMeeting rest:meetingId:{meetingId}, callUri:{callUri}, conferenceNo:{conferenceNo}");
            Uri restUrl = mUris.GetEndMeetingUrl(meetingId, callUri, conferenceNo);
            HttpPost req = new HttpPost(restUrl);

            HttpConnector.postExecute(req, HandleEndMeetingResponse);
        }

        /// <summary>
        /// The reply is deserialized only on NoError. The callback receives a null
        /// EndMeetingResponse for any other result.
        /// </summary>
        private void HandleEndMeetingResponse(HttpResponse response)
        {
            RestAPIResults result = GetRestResponseStatusCode(response);
            log.Info($"handleEndMeetingResponse response:{result}");
            EndMeetingResponse endMeetingResponse = null;
            if (result == RestAPIResults.NoError)
            {
                endMeetingResponse = (EndMeetingResponse)JsonUtil.toObject(System.Text.Encoding.UTF8.GetString(response.Data), typeof(EndMeetingResponse));
            }
            mCallbacks.onRestEndMeeting(endMeetingResponse, result);
        }
        #endregion

        #region EnterpriseConfig

        /// <summary>
        /// Reads the AccountStatus JSON stored under "AccountStatus_" plus the identity. It returns
        /// true only when the record exists, parses and has retryLogin set; a missing or unparsable
        /// record gives false.
        /// </summary>
        private bool CheckNeedRelogin(string indentity)
        {
            string buf = mDbMgr.getCommonStringInfo("AccountStatus_" + indentity, false);
            AccountStatus toObject = JsonUtil.toObject<AccountStatus>(buf);
            return toObject != null && toObject.retryLogin;
        }

        /// <summary>
        /// Performs a read-modify-write on the stored record. Fields other than account and
        /// updateTimeMillis, such as retryLogin, are kept from the existing record, and a new
        /// record is created when none exists.
        /// </summary>
        private void UpdateAccountStatus(string identity, long time)
        {
            log.Info($"UpdateAccountStatus, identity:{identity}, time:{time}");
            string accountStr = mDbMgr.getCommonStringInfo("AccountStatus_" + identity, false);

            AccountStatus account = JsonUtil.toObject<AccountStatus>(accountStr) ?? new AccountStatus();
            account.account = identity;
            account.updateTimeMillis = time;

            mDbMgr.updateCommonStringInfo("AccountStatus_" + identity, JsonUtil.toJson(account), false);
        }

        /// <summary>
        /// The stored update time takes precedence over the argument. For example, with 1000 stored
        /// and 5000 from the login reply, the query uses 1000. The argument is used and saved only
        /// when no record exists yet. The record is written back in either case before the request
        /// is sent with configType "all".
        /// </summary>
        private void GetMultiConfig(string indentity, long updateTime = 0)
        {
            string accountStr = mDbMgr.getCommonStringInfo("AccountStatus_" + indentity, false);

            AccountStatus account = JsonUtil.toObject<AccountStatus>(accountStr);
            if (account != null)
            {
                updateTime = account.updateTimeMillis;
            }
            else
            {
                account = new AccountStatus { updateTimeMillis = updateTime };
            }
            mDbMgr.updateCommonStringInfo("AccountStatus_" + indentity, JsonUtil.toJson(account), false);

            GetMultiConfig(indentity, updateTime, "all");
        }

        /// <summary>
        /// Sends a GET carrying the update time and config type. On NoError the parsed MultiConfig
        /// is tagged with the identity, so the receiver knows which account it belongs to.
        /// Otherwise the callback receives null with the failing result.
        /// </summary>
        public void GetMultiConfig(string indentity, long updateTimeMillis, string configType)
        {
            log.Info($"GetMultiConfig, userId:{indentity}, updateTimeMills:{updateTimeMillis}, configType:{configType}");
            Uri restUri = mUris.GetMultiConfigUri(updateTimeMillis, configType);
            log.Info($"GetMultiConfig, uri:" + LogUtil.Base64Log($"{restUri}"));
            HttpRequest req = new HttpGet(restUri);
            HttpConnector.postExecute(req, (HttpResponse response) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info($"HandleMultiConfig, results:{result}");
                MultiConfig multiConfig = null;
                if (result == RestAPIResults.NoError)
                {
                    string buf = System.Text.Encoding.UTF8.GetString(response.Data);
                    log.Info("GetMultiConfig buff:" + buf);
                    multiConfig = JsonUtil.toObject<MultiConfig>(buf);
                    multiConfig.userId = indentity;
                }
                mCallbacks.onRestMultiConfig(multiConfig, result);
            });
        }
        #endregion

        #region enhancePasswordConfig
        /// <summary>
        /// Any failure, or a body that does not parse, leaves the flag false. The callback receives
        /// only the boolean, so it cannot tell a failed request from a disabled setting.
        /// </summary>
        public void GetEnhancePasswordConfig(string account)
        {
            log.Info("GetEnhancePasswordConfig: account:" + account);
            Uri restUri = mUris.GetEnhancePasswordConfigUri(account);
            HttpRequest req = new HttpGet(restUri);
            HttpConnector.postExecute(req, (HttpResponse response) =>
            {
                RestAPIResults result = GetRestResponseStatusCode(response);
                log.Info($"GetEnhancePasswordConfig: results:{result}");
                bool enhancePasswordConfig = false;
                if (result == RestAPIResults.NoError)
                {
                    EnhancePasswordConfig resultObj = JsonUtil.toObject<EnhancePasswordConfig>(System.Text.Encoding.UTF8.GetString(response.Data));
                    if (resultObj != null)
                    {
                        enhancePasswordConfig = resultObj.enhancePassword;
                    }
                }

                mCallbacks.onRestEnhancePasswordConfig(enhancePasswordConfig);
            });
        }
        #endregion
        #endregion
    }
}
