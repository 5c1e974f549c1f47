/*
 * Sends account, conference, reporting and routing requests to the REST server and hands the
 * results back to the application. Most public methods follow the same steps: get a Uri from
 * mUris, build an HttpGet, HttpPost, HttpPut or HttpDelete, optionally attach a JSON body, and
 * pass it to HttpConnector.postExecute along with a handler. Each handler maps the response
 * through GetRestResponseStatusCode, logs it, and often forwards the outcome to mCallbacks, so
 * results come back through callbacks rather than return values. The fields mChangedPassword and
 * sitePathId are written before a request is sent and read back in its handler, so overlapping
 * calls of the same method share them. A few members are plain synchronous getters over mUris,
 * mProvision or the geolocation watcher.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Device.Location;
using VellaLix.Utils;
using VellaLix.Utils.http;
using log4net;
using Newtonsoft.Json;
using VellaLix.Service.Types;
using WinXYSDK;
using VellaLix.Utils.Common;
using System.Diagnostics;

namespace VellaLix.Module.RestAPI
{
    public partial class RestAPI
    {
        //hand down
        public void handsDown(string conferenceNo)
        {
            log.Info("<--handsDown--> conferenceNo: " + conferenceNo);

            Uri uri = mUris.getHandsDownUrl(conferenceNo);

            HttpRequest request = new HttpPost(uri);

            // The handler only logs the mapped status and never calls mCallbacks, so the caller
            // gets no signal of success or failure.
            HttpConnector.postExecute(request, handleHandsDownResponse);
        }

        private void handleHandsDownResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleHandsDownResponse res: " + res.ToString());
        }

        //end speaking
        public void endSpeaking(string conferenceNo)
        {
            log.Info("<--endSpeaking--> conferenceNo: " + conferenceNo);

            Uri uri = mUris.getEndSpeakingUrl(conferenceNo);

            HttpRequest request = new HttpPost(uri);

            // Same pattern as handsDown: a POST with no body, whose result is only logged.
            HttpConnector.postExecute(request, handleEndSpeakingResponse);
        }

        private void handleEndSpeakingResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEndSpeakingResponse res: " + res.ToString());
        }

        //change password
        public void changePassword(string password, string newPassword, string phone, string verficationCode)
        {
            log.Info("<--changePassword--> ");
            Uri uri = mUris.getPasswordModifyUrl();

            HttpRequest request = new HttpPut(uri);

            PasswordProfile passwordProfile = new PasswordProfile();
            // A null phone becomes an empty string, so account is never null in the profile; the
            // other fields are copied as given, nulls included.
            passwordProfile.account = phone ?? string.Empty;
            // The body carries the local system serial as deviceSn, next to the account and both
            // passwords.
            passwordProfile.deviceSn = SysInfoUtil.getSystemSerial();
            passwordProfile.verificationCode = verficationCode;
            passwordProfile.password = password;
            passwordProfile.newPassword = newPassword;

            // The new password is kept in a field so handleChangePasswordResponse can report it.
            // If a second call starts before the first response arrives, it overwrites the field,
            // and the first callback then reports the second password.
            mChangedPassword = newPassword;

            string msgBody = JsonUtil.toJson(passwordProfile);
            request.setData(msgBody);

            HttpConnector.postExecute(request, handleChangePasswordResponse);
        }

        private void handleChangePasswordResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleChangePasswordResponse res: " + res.ToString());

            // The stored password is passed on whatever res is, so the receiver must check res
            // before treating the change as applied.
            mCallbacks.onRestChangedPasswordResult(mChangedPassword, res);
        }
        //verficationCode
        public void vertifyVerficationCode(string cellPhone, string vertificationCode)
        {
            log.Info("<--getVerficationCode--> ");

            // Phone number and code go into the URL built by mUris, and the GET carries no body.
            Uri uri = mUris.getVertifyVertificationCodeUrl(cellPhone, vertificationCode);

            HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleVerifyVerificationCodeResponse);
        }

        private void handleVerifyVerificationCodeResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleVertifyVerificationCodeResponse res: " + res.ToString());

            // The body is only logged on success. The callback receives just the status, never the
            // body.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleVertifyVerificationCodeResponse: buf: " + buf);
            }

            // Fires on every outcome, failures included.
            mCallbacks.onRestVerifyVerficationCodeResult(res);
        }
        //verficationCode
        public void getVerficationCode(string cellPhone, bool isRegister)
        {
            log.Info("<--getVerficationCode--> ");

            // isRegister picks the URL variant in mUris; the phone number travels in the JSON
            // body, not in the URL.
            Uri uri = mUris.getVerificationCodeUrl(isRegister);

            HttpRequest request = new HttpPost(uri);

            VerificationCodeProfile verificationCodeProfile = new VerificationCodeProfile();
            verificationCodeProfile.phone = cellPhone;
            // The system serial is sent together with the phone number in the verification-code
            // request.
            verificationCodeProfile.deviceSn = SysInfoUtil.getSystemSerial();

            string msgBody = JsonUtil.toJson(verificationCodeProfile);
            request.setData(msgBody);

            HttpConnector.postExecute(request, handleVerificationCodeResponse);
        }


        private void handleVerificationCodeResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleVerifyCodeResponse res: " + res.ToString());

            // As with verification, any body is only logged, and onRestGetVerficationCodeResult
            // below runs for every status.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleVerificationCodeResponse: buf: " + buf);
            }

            mCallbacks.onRestGetVerficationCodeResult(res);
        }
        //only scheduled call
        public void restGetOnlyScheduledCall(string meetingNumber)
        {
            log.Info("<--restGetOnlyScheduledCall--> ");

            Uri uri = mUris.getOnlyScheduledCallUrl(meetingNumber);

            // The result goes to handleOnlyScheduledcall, which calls back only when a parsed
            // object is available.
            HttpGet request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleOnlyScheduledcall);
        }
        //scheduled call modify
        public void restModifyConferenceConfig(string meetingNumber, bool flag)
        {
            log.Info("<--restModifyConferenceConfig--> ");

            // Reuses the URL from restGetOnlyScheduledCall. Here a POST carries the new setting,
            // while the GET there reads it.
            Uri uri = mUris.getOnlyScheduledCallUrl(meetingNumber);

            HttpRequest request = new HttpPost(uri);

            // The flag is wrapped in ConferenceConfigData and serialized as the whole request
            // body.
            ConferenceConfigData config = new ConferenceConfigData(flag);
            request.setData(JsonUtil.toJson(config));

            // The inline handler reports every status to onRestModifyConferenceConfig, including
            // failures.
            HttpConnector.postExecute(request, (httpResponse) =>
            {
                RestAPIResults res = GetRestResponseStatusCode(httpResponse);
                log.Info("restModifyConferenceConfig result: " + res.ToString());
                mCallbacks.onRestModifyConferenceConfig(res);
            });
        }

        private void handleOnlyScheduledcall(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleOnlyScheduledcall res: " + res.ToString());

            // On a failed status or an empty body, no callback is made at all, so callers waiting
            // on onOnlyAllowScheduledcall get nothing.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleOnlyScheduledcall: buf: " + buf);

                // The callback fires only when JsonUtil.toObject returns a non-null object.
                MeetingRoomScheduledCallData callData = (MeetingRoomScheduledCallData)JsonUtil.toObject(buf, typeof(MeetingRoomScheduledCallData));
                if(callData != null)
                {
                    mCallbacks.onOnlyAllowScheduledcall(callData);
                }
            }
        }
        //enddynamicGroup
        public void endDynamicGroup(string meetingId, string conferenceNo,string di)
        {
            // All three arguments go into the URL built by mUris, and the POST has no body.
            Uri uri = mUris.getEndDynamicGroupUri(meetingId, conferenceNo, di);

            HttpRequest request = new HttpPost(uri);

            HttpConnector.postExecute(request, handleendDynamicGroup);
        }

        private void handleendDynamicGroup(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleendDynamicGroup res: " + res.ToString());

            // Unlike most handlers here, the body is logged even when the status is not NoError.
            // No callback follows.
            if (httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleendDynamicGroup: buf: " + buf);

            }
        }

        public void CheckIfHost(string userId, string number, string scheduledMeetingId)
        {
            log.Info("<--CheckIfHost-->");
            Uri uri = mUris.GetCheckIfHostUri(userId, number, scheduledMeetingId);

            HttpGet request = new HttpGet(uri);

            HttpConnector.postExecute(request, (HttpResponse httpResponse) =>
            {
                // The URI is written to the log through LogUtil.Base64Log rather than as plain
                // text.
                log.Info("CheckIfHost,uri: " + LogUtil.Base64Log(uri.AbsoluteUri));

                RestAPIResults res = GetRestResponseStatusCode(httpResponse);
                log.Info("HandleCheckIfHost res: " + res.ToString());

                // retData stays empty on failure. A successful reply with no body also yields an
                // empty string, so onRestCheckIfHost callers must tell the two apart by res.
                string retData = string.Empty;

                if (res == RestAPIResults.NoError && httpResponse.hasData())
                {
                    retData = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--CheckIfHost --> buf :" + retData);
                }

                mCallbacks.onRestCheckIfHost(retData, res);
            });
        }

        public void LXlogin(string token,string path)
        {
            // If token or path is null or empty, the method returns without sending a request or
            // calling back.
            if(!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(path))
            {
                // The request object is kept in the lxLoginRequest field and replaced on each
                // call.
                lxLoginRequest = new LXLoginRequest();
                lxLoginRequest.code = token;
                lxLoginRequest.deviceSn = SysInfoUtil.getSystemSerial();
                // deviceType is sent as the string "5", not as a number.
                lxLoginRequest.deviceType = 5.ToString();

                Uri uri = mUris.getLXLogin(path);

                string msgBody = JsonUtil.toJson(lxLoginRequest);
                HttpRequest request = new HttpPost(uri);
                request.setData(msgBody);

                log.Info("<-- post LXlogin -->");

                HttpConnector.postExecute(request, handleTokenLoginResponse);
            }

        }

        public void restFinishConflictConference(Action action,string meetingId)
        {
            Uri uri = mUris.getFinishConflictConferenceUrl();

            // An anonymous object serializes to a single meetingId property. A null meetingId is
            // sent as an empty string.
            string msgBody = JsonConvert.SerializeObject(new { meetingId = meetingId ?? "" });
            HttpRequest request = new HttpPut(uri);
            request.setData(msgBody);

            HttpConnector.postExecute(request, (HttpResponse httpResponse) =>
            {
                RestAPIResults res = GetRestResponseStatusCode(httpResponse);
                log.Info("handle restFinishConflictConference res: " + res.ToString());

                // action runs only on NoError. Failures are only logged, so the caller's
                // continuation is never invoked.
                if (res == RestAPIResults.NoError)
                {
                    action?.Invoke();
                }
            });
        }

        public void GetMeetingConflictInfo(Action action)
        {
            log.Info("<--GetMeetingConflictInfo-->");
            Uri uri = mUris.GetMeetingConflictInfoUri();

            HttpGet request = new HttpGet(uri);

            HttpConnector.postExecute(request, (HttpResponse httpResponse) =>
            {
                RestAPIResults res = GetRestResponseStatusCode(httpResponse);
                log.Info("HandleGetMeetingConflictInfo res: " + res.ToString());

                string retData = string.Empty;

                if (res == RestAPIResults.NoError && httpResponse.hasData())
                {
                    retData = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("<--GetMeetingConflictInfo --> buf :" + retData);
                }

                // action is passed to the callback untouched. Whether it runs is left to
                // onRestMeetingConflictInfo.
                mCallbacks.onRestMeetingConflictInfo(action, retData, res);
            });
        }

        public void SetLoginPath(string path,string token, bool detect)
        {
            // Only forwards to mUris. Later URLs, such as the one used by LXlogin, come from the
            // state it sets there.
            mUris.SetLoginPath(path,token,detect);
        }
        //register
        public void registerAccount(string cellPhone, string displayName, string password, string email, string verificationCode)
        {
            log.Info("<--registerAccount--> ");

            Uri uri = mUris.getRegisterUrl();

            HttpRequest request = new HttpPost(uri);

            RegisterProfile registerProfile = new RegisterProfile();

            // cellPhone is used twice: as loginIdentifier on the profile and as cellPhone on the
            // nested user object.
            RegisterUserProfile userProfilefile = new RegisterUserProfile();
            userProfilefile.cellPhone = cellPhone;
            userProfilefile.displayName = displayName;

            registerProfile.password = password;
            registerProfile.loginIdentifier = cellPhone;
            registerProfile.verificationCode = verificationCode;
            registerProfile.email = email;
            registerProfile.user = userProfilefile;

            // The nested RegisterUserProfile ends up inside the same JSON body as password, email
            // and verificationCode.
            string msgBody = JsonUtil.toJson(registerProfile);
            request.setData(msgBody);

            HttpConnector.postExecute(request, handleRegisterResponse);

        }

        private void handleRegisterResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleRegisterResponse res: " + res.ToString());

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleRegisterResponse: buf: " + buf);
            }

            // Called for every outcome. The body, if any, is only logged above.
            mCallbacks.onRestRegisterResult(res);
        }

        //bind email
        public void bindEmail(string email)
        {
            log.Info("<--bindEmail--> ");

            Uri uri = mUris.getBindEmailUrl();

            HttpRequest request = new HttpPut(uri);

            BindEmailProfile bindEmailProfile = new BindEmailProfile();
            // The email goes into a property named mail and is sent with PUT.
            bindEmailProfile.mail = email;

            string msgBody = JsonUtil.toJson(bindEmailProfile);
            request.setData(msgBody);

            HttpConnector.postExecute(request, handleBindEmailResponse);
        }

        public void UploadProfilePicture(byte[] image)
        {
            log.Info("UploadProfilePicture:");
            Uri uri = mUris.GetUploadProfilePicture();
            HttpRequest request = new HttpPost(uri);
            // The content type is always declared as image/png, and the byte array is sent
            // unchanged as the body.
            request.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, "image/png");
            request.setData(image);
            HttpConnector.postExecute(request, handleUploadProfilePicture);
        }

        private void handleUploadProfilePicture(HttpResponse response)
        {
            RestAPIResults status = GetRestResponseStatusCode(response);
            log.Info(string.Format("handleUploadProfilePicture status code: {0}", status));
            // The callback runs only on NoError and receives the response body decoded as UTF-8
            // text. Failures produce no callback.
            if (status == RestAPIResults.NoError)
            {
                mCallbacks.onRestUploadProfilePictureResult(status, Encoding.UTF8.GetString(response.Data));
            }
        }

        private void handleBindEmailResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleBindEmailResponse res: " + res.ToString());

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleBindEmailResponse: buf: " + buf);
            }

            mCallbacks.onRestBindEmailResult(res);
        }
        //check register type:
        public void checkRegisterFormat(int type, string validateStr)
        {
            log.Info("<--checkRegisterInfoFormat--> ");

            // Both the numeric type and the string to check go into the GET URL.
            Uri uri = mUris.getCheckRegisterFormatUrl(type, validateStr);

            HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleCheckRegisterFormatResponse);
        }
        private void handleCheckRegisterFormatResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleCheckRegisterFormatResponse res: " + res.ToString());

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleCheckRegisterFormatResponse: buf: " + buf);

                // The body must match "true" exactly and case-sensitively. For example, "false" or
                // "True" becomes ServerError. A NoError reply with no body skips this check and
                // stays NoError.
                if (!buf.Equals("true"))
                    res = RestAPIResults.ServerError;
            }
            mCallbacks.onRestCheckRegisterFormatResult(res);
        }
        //cloud meeting modify
        public void modifyCloudMeeting(CloudMeetingRoom meeting)
        {
            log.Info("<--modifyCloudMeeting--> ");
            // meeting.id picks the target URL, and the whole meeting object is serialized as the
            // PUT body, so meeting must not be null.
            Uri uri = mUris.getCloudMeetingModifyUrl(meeting.id);
            HttpRequest request = new HttpPut(uri);

            string msgBody = JsonUtil.toJson(meeting);
            // The request body is logged through LogUtil.Base64Log rather than in plain text.
            log.Info("modifyCloudMeeting,msgBody:" + LogUtil.Base64Log(msgBody));
            request.setData(msgBody);

            HttpConnector.postExecute(request, handleModifyCloudMeetingResponse);
        }

        private void handleModifyCloudMeetingResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleModifyCloudMeetingResponse res: " + res.ToString());

            mCallbacks.onRestModifyCloudMeetingResponse(res);
        }

        //check wss server time whether normal
        public void checkWssTime()
        {
            log.Info("<--endSpeaking--> conferenceNo: ");

            Uri uri = mUris.getCheckWssTimeUrl();

            HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleCheckWssTimeResponse);
        }


        private void handleCheckWssTimeResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleCheckWssTimeResponse res: " + res.ToString());
            WssTimeResponse wssTimeResponse = new WssTimeResponse();
            // localTimestamp stays 0 when the request fails. The comparison below then runs
            // against the time held by a freshly constructed WssTimeResponse.
            long localTimestamp = 0;

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                wssTimeResponse = (WssTimeResponse)JsonUtil.toObject(buf, typeof(WssTimeResponse));

                // Subtracting the Unix epoch from UtcNow gives milliseconds since 1970, the unit
                // the comparison with wssTimeResponse.time assumes.
                DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                localTimestamp = (long)(DateTime.UtcNow - start).TotalMilliseconds;
            }

            // Example: a local value of 1000000000000 and a server time of 999740800000 give a
            // difference of 259200000, which meets the threshold below.
            long timediff = Math.Abs(localTimestamp - wssTimeResponse.time);

            log.Debug("handleCheckWssTimeResponse time : " + timediff.ToString());

            // 259200000 ms is 72 hours. Only a difference at or above that triggers
            // onRestLocalTimeError; smaller skews produce no callback.
            if (timediff >= 259200000L)
                mCallbacks.onRestLocalTimeError(res);
        }

        public string getProvisionConfigJson()
        {
            // The screen count is refreshed first so the serialized provision reflects the current
            // number of screens.
            mProvision.updateScreenCount();

            return JsonUtil.toJson(this.mProvision);
        }

        public Uri getLogUploadServerUri()
        {
            return mUris.getDebugLogUpload();
        }

        public Uri GetStandardLogUri()
        {
            return mUris.GetStandardLogUri();
        }

        //@sigVersion: 1 common=true, 2 support hex device&media address
        public Uri getPushServerUri(string sigVersion)
        {
            return mUris.getPushServerUri(sigVersion);
        }

        public GeoCoordinate GetGeoCoordinate()
        {
            // Returns null when there is no watcher or reading the position throws. It can also
            // return a coordinate whose IsUnknown is true, so callers should check that as
            // sendDeviceEventReport does.
            GeoCoordinate myCoordinate = null;
            if (mGeoCoordinateWatcher != null)
            {
                try
                {
                    myCoordinate = mGeoCoordinateWatcher.Position.Location;
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so the caller just sees null.
                    log.Error(e.StackTrace);
                }
            }
            return myCoordinate;
        }

        public string getLogServer()
        {
            // Reads the logServer field straight from mUris.mServerCofig without any fallback.
            return mUris.mServerCofig.logServer;
        }


        public void sendDeviceEventReport()
        {
            Uri uri = mUris.getEventReportUrl();
            HttpRequest request = new HttpPost(uri);

            DeviceReport report = new DeviceReport();
            // createTime is measured in milliseconds since the Unix epoch, computed from UTC.
            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan timestamp = DateTime.UtcNow - start;

            GeoCoordinate myCoordinate = null;
            if (mGeoCoordinateWatcher != null)
            {
                try
                {
                    // Same lookup as GetGeoCoordinate: a missing watcher or a throwing read leaves
                    // myCoordinate null, and the report is still sent.
                    myCoordinate = mGeoCoordinateWatcher.Position.Location;
                }
                catch (Exception e)
                {
                    log.Error(e.StackTrace);
                }
            }

            // Every report from this method goes into the "deviceinfo" collection.
            report.collection = "deviceinfo";
            report.content.createTime = (long)timestamp.TotalMilliseconds;
            report.content.deviceId = mProvision.deviceId.ToString();

            // The device type picks both numbers: BRUCE reports deviceType 7 with mNemoRoomSn as
            // sn, and any other type reports 5 with the system serial.
            if (mUris.mDeviceType == WinDeviceType.BRUCE)
            {
                report.content.deviceType = 7;
                report.content.sn = mNemoRoomSn;
            }
            else
            {
                report.content.deviceType = 5;
                report.content.sn = SysInfoUtil.getSystemSerial();
            }

            report.content.userId = mUris.userid;
            report.content.msg.hwVersion = SysInfoUtil.getModelName();

            // Latitude and longitude are set only for a known position. Otherwise they keep the
            // DeviceReport defaults.
            if (myCoordinate != null && !myCoordinate.IsUnknown)
            {
                report.content.msg.latitude = myCoordinate.Latitude;
                report.content.msg.longitude = myCoordinate.Longitude;
            }

            report.content.msg.osVersion = Environment.OSVersion.ToString();
            report.content.msg.sysType = "windows-app";
            report.content.msg.version = 1;

            string msgBody = JsonUtil.toJson(report);
            request.setData(msgBody);

            log.Info("<-- post device event report --> msgBody: " + msgBody);

            // The handler only logs the status, so a failed report is not retried or reported.
            HttpConnector.postExecute(request, handleDeviceEventReportResponse);
        }

        private void handleDeviceEventReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleEventReportResponse res: " + res.ToString());
        }

        public void sendEventReport(EventReportInfoManaged info)
        {
            Uri uri = mUris.getEventReportUrl();

            // A null URL ends the call silently: no request, no log, no callback.
            if (uri == null)
            {
                return;
            }
            HttpRequest request = new HttpPost(uri);

            // reportInfo is taken as an already serialized body and sent as is.
            string msgBody = info.reportInfo;
            request.setData(msgBody);
            log.Info("<-- post event report --> msgBody: " + msgBody);
            HttpConnector.postExecute(request, handleEventReportResponse);
        }

        private void handleEventReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);

            log.Info("handleEventReportResponse res: " + res.ToString());
        }

        public void sendCDRReport(CDREventInfoManaged info)
        {
            Uri uri = mUris.getEventReportUrl();

            if (uri == null)
            {
                return;
            }

            HttpRequest request = new HttpPost(uri);

            DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            TimeSpan timestamp = DateTime.UtcNow - start;
            // The timestamp is written into the caller's info object, so the caller sees the
            // change after this returns.
            info.content.timestamp = (long)timestamp.TotalMilliseconds;

            info.content.device = mProvision.deviceId.ToString();
            // Example: with deviceId 42 the field becomes "42:DESKTOP:Windows:" followed by the
            // software version string.
            info.content.device += ":" + "DESKTOP" + ":" + "Windows" + ":" + VersionUtil.getSoftwareVersion();

            string msgBody = JsonUtil.toJson(info);
            request.setData(msgBody);

            log.Info("<-- post CDR report --> msgBody: " + msgBody);
            HttpConnector.postExecute(request, handleCDRReportResponse);
        }

        private void handleCDRReportResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleCDRReportResponse res: " + res.ToString());

        }

        public void getScreenSaver()
        {
            // The URL is built from two fixed literal arguments rather than from this device's
            // values. A null result ends the call.
            Uri uri = mUris.getScreenSaverUrl("0010030000009000111238FACADFF4F3", "ME-80");

            if (uri == null)
            {
                return;
            }

            HttpRequest request = new HttpGet(uri);

            HttpConnector.postExecute(request, handleSCreenSaverResponse);
        }

        private void handleSCreenSaverResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleCDRReportResponse res: " + res.ToString());

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleSCreenSaverResponse buf: " + LogUtil.Base64Log(buf));

                // The parsed object is only logged and goes to no callback or field.
                ScreenSaverResponse screenSaver = new ScreenSaverResponse();
                screenSaver = (ScreenSaverResponse)JsonUtil.toObject(buf, typeof(ScreenSaverResponse));
                log.Info("screenSaver response: " + screenSaver.ToString());
            }
        }

        public void SetCallHistory2Server(CallHistory callHistory)
        {
            Uri uri = mUris.getCallHistoryUrl();
            // The call history is sent with PUT as its full JSON serialization.
            HttpRequest request = new HttpPut(uri);

            string msgBody = JsonUtil.toJson(callHistory);
            request.setData(msgBody);

            // uri?. keeps this log line from throwing when mUris returns no URL.
            log.Info("SetCallHistory2Server,url:" + LogUtil.Base64Log(uri?.AbsoluteUri) + ",data:" + msgBody);
            HttpConnector.postExecute(request, handleSetCallHistoryResponse);
        }

        private void handleSetCallHistoryResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleSetCallHistoryResponse res: " + res.ToString());
        }

        //client-app -> third-app
        public void GetThirdAppDownloadUrl(string url, string sn, string number, string mac)
        {
            Uri uri = mUris.getThirdAppUrl(url, sn, number, mac);
            HttpRequest request = new HttpGet(uri);
            HttpConnector.postExecute(request, handleThirdAppUrlResponse);
        }

        private void handleThirdAppUrlResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleThirdAppUrlResponse res: " + res.ToString());

            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                // If parsing throws, response stays null. The callback still runs with that null
                // and NoError, so the receiver must null-check it.
                ThirdAppUrlResponse response = null;
                try
                {
                    string buf = Encoding.UTF8.GetString(httpResponse.Data);
                    log.Info("handleThirdAppUrlResponse buf: " + LogUtil.Base64Log(buf));
                    response = (ThirdAppUrlResponse)JsonUtil.toObject(buf, typeof(ThirdAppUrlResponse));
                }catch(Exception ex)
                {
                    log.Error("handleThirdAppUrlResponse ex: ", ex);
                }

                // This callback sits inside the success branch, so failed requests or empty
                // replies produce no callback.
                mCallbacks.onRestThirdAppUrlResponse(response, res);
            }

        }

        public void GetRouteOptions()
        {
            Uri uri = mUris.getRouteOptionUrl();

            HttpRequest request = new HttpGet(uri);
            log.Info("<----GetRouteOptions----->" + uri);

            HttpConnector.postExecute(request, handleGetRouteOptionsResponse);
        }

        private void handleGetRouteOptionsResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            // A failed status is neither logged nor reported here. Only a successful parse that is
            // non-null reaches onRestGetRouteOptions.
            if (res == RestAPIResults.NoError && httpResponse.hasData())
            {
                string buf = Encoding.UTF8.GetString(httpResponse.Data);
                log.Info("handleGetRouteOptionsResponse: " + buf);

                RouteOptionsResponse routeOptionsResponse = (RouteOptionsResponse)JsonUtil.toObject(buf, typeof(RouteOptionsResponse));
                if (routeOptionsResponse != null)
                {
                    mCallbacks.onRestGetRouteOptions(routeOptionsResponse);
                }
            }
        }

        public void SetRouteSelectedOption(string _sitePathId)
        {
            log.Info("SetRouteSelectedOption: " + _sitePathId);
            // The id is stored in a field because handleSetRouteSelectedOptionResponse reports it
            // from there; a later call replaces it before an earlier response arrives.
            sitePathId = _sitePathId;
            Uri uri = mUris.getRouteOptionUrl();
            HttpRequest request = new HttpPost(uri);

            Dictionary<string, string> param = new Dictionary<string, string>();
            // The POST body pairs mUris.mSecureKey with the chosen site path id.
            param.Add("securityKey", mUris.mSecureKey);
            param.Add("sitePathId", _sitePathId);
            string msgBody = JsonUtil.toJson(param);
            request.setData(msgBody);

            HttpConnector.postExecute(request, handleSetRouteSelectedOptionResponse);

        }

        private void handleSetRouteSelectedOptionResponse(HttpResponse httpResponse)
        {
            RestAPIResults res = GetRestResponseStatusCode(httpResponse);
            log.Info("handleSetRouteSelectedOptionResponse, sitePathId:" + sitePathId);

            // On success, GetNetToolServer is called before the callback announces the stored id.
            // On failure, nothing happens beyond the status mapping.
            if (res == RestAPIResults.NoError)
            {
                GetNetToolServer();
                mCallbacks.onRestSetRouteSelectedOption(sitePathId);
            }

        }

        public void SetDefaultRouteOption()
        {
            log.Info("SetDefaultRouteOption");
            Uri uri = mUris.getRouteOptionUrl();
            // Sends a DELETE to the same route-option URL used by GetRouteOptions (GET) and
            // SetRouteSelectedOption (POST), with no body.
            HttpRequest request = new HttpDelete(uri);

            HttpConnector.postExecute(request, handleSetDefaultRouteOptionResponse);

        }
    }
}
