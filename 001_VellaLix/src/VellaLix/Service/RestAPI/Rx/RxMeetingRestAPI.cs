/*
 * Wraps the meeting, call-lookup, AI-profile, face-sign, voting, recording and call-history
 * endpoints as Rx observables. Each method logs its input and asks the inherited RestUris for the
 * endpoint. It then builds an HttpGet, HttpPost or HttpPut, sometimes with a JSON body, and hands
 * it to a base-class helper. The helper sends the request, maps the HTTP status to a
 * RestAPIResults code and, on success, returns the body as text or as a deserialized object. Most
 * methods return that observable unchanged; a few add a Select step that reshapes the successful
 * result. Every returned observable is also ended by the base class's CancelAll.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Web;
using HttpRequest = VellaLix.Utils.http.HttpRequest;
using VellaLix.Utils.http;
using VellaLix.Utils;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;

namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>
    /// Keeps no state of its own; every method reads only the uris field inherited from RxRestAPI.
    /// </summary>
    public class MeetingRestAPI : RxRestAPI
    {
        /// <summary>
        /// The RestUris given here is stored by the base constructor and is where every method
        /// below gets its endpoint address.
        /// </summary>
        public MeetingRestAPI(RestUris uris) : base(uris)
        {
        }

        /// <summary>
        /// get anonymous call url info by share code
        /// </summary>
        /// <param name="shareCode"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetAnonymousCallUrlInfo(string shareCode)
        {
            // The share code is passed to RestUris as given, with no URL encoding applied in this
            // method.
            Log.Info("GetAnonymousCallUrlInfo:" + shareCode);
            var uri = uris.getAnonymousCallUriInfo(shareCode);
            HttpGet request = new HttpGet(uri);

            // Nothing is sent when this method returns; the helper defers the blocking request
            // until the observable is subscribed.
            return GetObjectResultObservable<CallUrlInfoResponse>(request);
        }
        /// <summary>
        /// get call url info
        /// </summary>
        /// <param name="number"></param>
        /// <param name="isNeedUrlEncode"> same to xman </param>
        /// <param name="encoding"> same to xman, if not eq UTF-8, will call UrlEncode(number,encoding) else UrlEncode(number) </param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfo(string number, bool isNeedUrlEncode = true, string encoding = EncodingUTF8)
        {
            // The number is logged through LogUtil.Base64Log rather than as plain text.
            Log.Info("GetCallUrlInfo:" + LogUtil.Base64Log(number));
            if (isNeedUrlEncode)
            {
                // Only the exact string "UTF-8" takes the plain UrlEncode branch. Any other name,
                // such as EncodingGBK, is resolved with Encoding.GetEncoding first. "a b" becomes
                // "a+b" either way, while non-ASCII characters turn into different percent
                // sequences depending on the encoding.
                number = (encoding != EncodingUTF8) ? HttpUtility.UrlEncode(number, Encoding.GetEncoding(encoding)) : HttpUtility.UrlEncode(number);
            }
            // With isNeedUrlEncode false, the number reaches RestUris exactly as the caller passed
            // it.
            var uri = uris.getCallUriInfo(number,"");
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<CallUrlInfoResponse>(request);
        }

        /// <summary>
        /// get call url with userid 
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetCallUrlInfoById(string userId)
        {
            Log.Info("GetCallUrlInfoById, userId:" + userId);
            var uri = uris.getCallUriInfoWithUserId(userId);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<CallUrlInfoResponse>(request);
        }


        /// <summary>
        /// get incoming call url info,same to xman invoke: getAccountCallUriResult, internal call model
        /// </summary>
        /// <param name="callUrl"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetIncomingCallUrlInfo(string callUrl)
        {
            // Uses the same URI builder as GetMeetingUserUrlInfo, so both methods send the same
            // request and differ only in their log text.
            Log.Info("GetIncomingCallUrlInfo:" + callUrl);
            var uri = uris.getIncomingCallUriInfo(callUrl);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<CallUrlInfoResponse>(request);
        }

       /// <summary>
       /// 签名
       /// </summary>
       /// <param name="vo"></param>
       /// <returns></returns>
        public IObservable<RxHttpResult<SignResponse>> ConfmgmtSign(SignVo vo)
        {
            // The SignVo is serialized twice with JsonUtil.toJson: once for the Base64-wrapped log
            // line and once for the POST body.
            Log.Info("ConfmgmtSign:" + LogUtil.Base64Log(JsonUtil.toJson(vo)));
            var uri = uris.getSoftSignUri();
            HttpPost request = new HttpPost(uri);
            request.setData(JsonUtil.toJson(vo));

            return GetObjectResultObservable<SignResponse>(request);
        }

        /// <summary>
        /// get cloud meeting config
        /// </summary>
        /// <param name="cloudMeetingNumber">the number that cloud meeting number or custom mettingUri</param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CloudMeetingRoom>> GetCloudMeetingConfig(string cloudMeetingNumber)
        {
            Log.Info("GetCloudMeetingConfig,cloudMeetingNumber:" + cloudMeetingNumber);
            if (String.IsNullOrWhiteSpace(cloudMeetingNumber))
            {
            }

            var uri = uris.getCloudMettingRoomConfig(cloudMeetingNumber);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<CloudMeetingRoom>(request);
        }

        /// <summary>
        /// get Ai callurl
        /// </summary>
        /// <param name="userId">userid</param>
        /// <returns>AiUserInfoResponse</returns>
        public IObservable<RxHttpResult<AiUserInfoResponse>> GetAiUserInfo(int userId)
        {
            Log.Info(string.Format("GetAiUserInfo, userIds:{0}", userId));
            var uri = uris.getAiUserInfo();
            HttpPost request = new HttpPost(uri);
            // The body is built by hand. Because userId is an int it needs no quoting, so userId
            // 42 gives {"id":42}.
            request.setData("{" + "\"id\":" + userId + "}");
            return GetObjectResultObservable<AiUserInfoResponse>(request);
        }

        /// <summary>
        /// get Ai UserProfile
        /// </summary>
        /// <param name="userId">userid</param>
        /// <param name="imageId"></param>
        /// <returns>AiUserProfileResponse</returns>
        public IObservable<RxHttpResult<AiUserProfileResponse>> GetAiUserProfile(int userId, string imageId)
        {
            Log.Info(string.Format("GetAiUserProfile, userId:{0} imageId:{1}", userId, imageId));
            var uri = uris.getAiUserProfile(userId);
            HttpGet request = new HttpGet(uri);
            // The Select step runs on each emitted result. Only on success does it stamp the
            // requested userId and imageId onto the deserialized profile, so subscribers can match
            // the reply to the request. Failed results pass through with Data left at its default.
            return GetObjectResultObservable<AiUserProfileResponse>(request).Select(result =>
            {
                if (result.IsNoError())
                {
                    result.Data.userId = userId;
                    result.Data.imageId = imageId;
                }

                return result;
            });
        }

        /// <summary>
        /// face auth
        /// </summary>
        /// <param name="data"></param>
        /// <param name="userId"></param>
        /// <param name="isSilence"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<String>> FaceSign(string data, int userId, bool isSilence)
        {
            var uri = uris.GetFaceSignUrl();
            // The URI is resolved before logging so the log line can include its path; the request
            // body is logged in full.
            Log.Info("FaceSign, uri:" + uri.AbsolutePath + ", data:" + data);
            HttpPost request = new HttpPost(uri);
            request.setData(data);

            return GetStringResultObservable(request).Select(
                result =>
                {
                    // Post-processing only touches successful replies that carry a body; errors
                    // and empty successes are emitted as the base helper built them.
                    if (result.IsNoError() && result.Data != null)
                    {
                        if (isSilence)
                        {
                            Log.Info("FaceSign, silence sign don't invoke callback");
                            result.Data = string.Empty;
                        }
                        // The body is read as a flat JSON object of string values, and its
                        // "status" entry replaces the raw text. For example, {"status":"ok"}
                        // leaves Data as "ok".
                        var resData = (Dictionary<string, string>)JsonUtil.toObject(result.Data, typeof(Dictionary<string, string>));
                        if (resData != null && resData.ContainsKey("status"))
                        {
                            result.Data = resData["status"];
                        }
                        else
                        {
                            // Without a "status" key, Data keeps the text it held before parsing,
                            // and only this warning records it.
                            Log.Warn("FaceSign, handleFaceSign failed!");
                        }
                    }
                    return result;
                });
        }

        /// <summary>
        /// 投票-获取短网址
        /// </summary>
        /// <param name="longUrl"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<VoteShortUrlResponse>> GetVoteShortUrl(string longUrl)
        {
            Log.Info("GetVoteShortUrl, longUrl:" + longUrl);
            var uri = uris.getVoteUrl();
            HttpPost request = new HttpPost(uri);

            // The long URL is placed into the JSON text by concatenation rather than through a
            // serializer.
            string data = "{\"longUrl\":\"" + longUrl + "\"}";

            request.setData(data);
            return GetObjectResultObservable<VoteShortUrlResponse>(request);
        }

        /// <summary>
        /// share conference info
        /// </summary>
        /// <param name="number">meeting number</param>
        /// <returns>ShareConferenceInfoResponse</returns>
        public IObservable<RxHttpResult<ShareConferenceInfoResponse>> GetShareConferenceInfo(string number)
        {
            Log.Info("GetShareConferenceInfo: " + number);
            var uri = uris.getShareConference(number);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<ShareConferenceInfoResponse>(request);
        }

        /// <summary>
        /// validate passwrod or dating
        /// </summary>
        /// <param name="number"></param>
        /// <param name="password"></param>
        /// <param name="scheduledEventId"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<object>> ValidateCalleePassword(string number, string password, string scheduledEventId = "")
        {
            Log.Info("ValidateCalleePassword, number=" + number );
            var uri =  uris.getValidatePwd();
            // By default this sends a "passwd" check that carries the password. A null number or
            // password becomes an empty string, so both fields are always present.
            var data = JsonConvert.SerializeObject(new { number = number ?? "", password = password ?? "", type = "passwd" });
            // A non-empty scheduledEventId switches the payload to a "dating" check that carries
            // the event id and drops the password. For example, number "123" with event "e1" sends
            // {"number":"123","scheduledEventId":"e1","type":"dating"}.
            if (!string.IsNullOrEmpty(scheduledEventId))
            {
                data = JsonConvert.SerializeObject(new { number = number ?? "", scheduledEventId = scheduledEventId ?? "", type = "dating" });

            }
            // Sent as PUT; any success body is deserialized to an untyped object, so Code is the
            // main information in the result.
            HttpPut request = new HttpPut(uri);
            request.setData(data);

            return GetObjectResultObservable<object>(request);
        }

        /// <summary>
        ///  confs/recordAuth
        /// </summary>
        /// <param name="conferenceNumber"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<RecordAuthor>> CheckRecordAuthor(string conferenceNumber)
        {
            Log.Info("CheckRecordAuthor, conferenceNo: " + conferenceNumber);
            // Builds the same request as CheckRecordAuth further down; only the log text differs.
            var uri = uris.getRecordAuthorUrl(conferenceNumber);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable< RecordAuthor >(request);
        }

        /// <summary>
        /// confs/chargeStorage
        /// </summary>
        /// <param name="recordingUrl"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<ChargeStorage>> CheckChargeStorage(string recordingUrl)
        {
            Log.Info("CheckChargeStorage, recordingUrl: " + recordingUrl);
            // Builds the same request as CheckRecordChargeStorage further down; only the log text
            // differs.
            var uri = uris.getChargeStorageUrl(recordingUrl);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<ChargeStorage>(request);
        }

        /// <summary>
        ///  confs/handsUp
        /// </summary>
        /// <param name="conferenceNumber"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<object>> HandsUp(string conferenceNumber)
        {
            Log.Info("HandsUp, conferenceNumber: " + conferenceNumber);
            var uri = uris.getHandsUpUrl(conferenceNumber);
            // No body is set on this POST, and the conference number travels only in the URI;
            // HandsDown and EndSpeaking follow the same pattern.
            HttpPost request = new HttpPost(uri);

            return GetObjectResultObservable<Object>(request);
        }

        /// <summary>
        ///  confs/handsDown
        /// </summary>
        /// <param name="conferenceNumber"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<object>> HandsDown(string conferenceNumber)
        {
            Log.Info("HandsDown, conferenceNumber: " + conferenceNumber);
            var uri = uris.getHandsDownUrl(conferenceNumber);
            HttpPost request = new HttpPost(uri);

            return GetObjectResultObservable<Object>(request);
        }

        /// <summary>
        /// confs/endSpeaking
        /// </summary>
        /// <param name="conferenceNumber"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<object>> EndSpeaking(string conferenceNumber)
        {
            Log.Info("EndSpeaking, conferenceNumber: " + conferenceNumber);
            var uri = uris.getEndSpeakingUrl(conferenceNumber);
            HttpPost request = new HttpPost(uri);

            return GetObjectResultObservable<Object>(request);
        }

        /// <summary>
        /// meetingRoom/:meetingRoomNumber/scheduledCall
        /// </summary>
        /// <param name="meetingNumber"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<MeetingRoomScheduledCallData>> GetOnlyScheduledCall(string meetingNumber)
        {
            Log.Info("GetOnlyScheduledCall, meetingNumber:" + meetingNumber);
            var uri = uris.getOnlyScheduledCallUrl(meetingNumber);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<MeetingRoomScheduledCallData>(request);
        }

        /// <summary>
        /// 通话记录去server端记录
        /// </summary>
        /// <param name="callHistory"></param>
        public IObservable<RxHttpResult<bool>> SetCallHistory2Server(CallHistory callHistory)
        {
            var uri = uris.getCallHistoryUrl();
            HttpRequest request = new HttpPut(uri);
            
            // The serialized history is used as the PUT body and is also written to the log as
            // plain text, while the URL is logged Base64-wrapped.
            var data = JsonUtil.toJson(callHistory);
            request.setData(data);

            Log.Info("SetCallHistory2Server,url:" + LogUtil.Base64Log(uri?.AbsoluteUri) + ",data:" + data);
            // A successful body is deserialized as a bool; on failure or an empty body Data stays
            // false.
            return GetObjectResultObservable<bool>(request);
        }


        /// <summary>
        /// 调用callhistory/all接口获取会议列表(无密码)
        /// </summary>
        public IObservable<RxHttpResult<String>> GetCallHistory()
        {
            var uri = uris.GetCallhistoryEx(); 
            Log.Info("GetCallHistory:" + LogUtil.Base64Log(uri.AbsoluteUri));
            HttpGet request = new HttpGet(uri);
            // Returns the raw body string; parsing it into entries is left to the subscriber.
            return GetStringResultObservable(request);
        }


        /// <summary>
        /// end meeting
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<EndMeetingResponse>> EndMeeting(string meetingId, string callUri,string conferenceNo)
        {
            Log.Info("EndMeeting, meetingId:" + meetingId + ", callUri:" + callUri + ", conferenceNo:" + conferenceNo);
            // All three identifiers go into the URI, and the POST carries no body.
            var uri = uris.GetEndMeetingUrl(meetingId, callUri, conferenceNo);
            HttpPost request = new HttpPost(uri);

            return GetObjectResultObservable<EndMeetingResponse>(request);
        }


        /// <summary>
        /// 会议权限
        /// </summary>
        public IObservable<RxHttpResult<RecordAuthor>> CheckRecordAuth(string conferenceNo)
        {
            Log.Info("--Check Record Auth-- vcNumber=" + conferenceNo);
            var uri = uris.getRecordAuthorUrl(conferenceNo);
            HttpRequest request = new HttpGet(uri);

            return GetObjectResultObservable<RecordAuthor>(request);
        }

        /// <summary>
        /// 检查是否超过套餐的存储费用
        /// </summary>
        /// <param name="recordingUrl"></param>
        public IObservable<RxHttpResult<ChargeStorage>> CheckRecordChargeStorage(string recordingUrl)
        {
            Log.Info("<--checkChargeStorage--> recordingUrl:" + recordingUrl);
            var uri = uris.getChargeStorageUrl(recordingUrl);
            HttpRequest request = new HttpGet(uri);

            return GetObjectResultObservable<ChargeStorage>(request);
        }

        /// <summary>
        /// server端获取拉黑号码
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<FraudKeysResponse>> GetFraudKeys()
        {
            Log.Info("GetFraudKeys");
            var uri = uris.GetFraudKeysUri();
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<FraudKeysResponse>(request);
        }
		
		
        public IObservable<RxHttpResult<string>> CheckIfHost(string userId, string number, string scheduledMeetingId = "")
        {
            Log.Info("CheckIfHost");
            // scheduledMeetingId defaults to an empty string, which is still passed on to
            // RestUris. The reply comes back as raw text for the caller to interpret, as it does
            // in GetMeetingConflictInfo.
            var uri = uris.GetCheckIfHostUri(userId, number, scheduledMeetingId);
            HttpGet request = new HttpGet(uri);
            return GetStringResultObservable(request);
        }
		
        public IObservable<RxHttpResult<string>> GetMeetingConflictInfo()
        {
            Log.Info("<--GetMeetingConflictInfo-->");
            var uri = uris.GetMeetingConflictInfoUri();
            HttpGet request = new HttpGet(uri);
            return GetStringResultObservable(request);
        }

        public IObservable<RxHttpResult<CallUrlInfoResponse>> GetMeetingUserUrlInfo(string callUrl)
        {
            Log.Info("GetMeetingUserUrlInfo:" + callUrl);
            // Same URI builder as GetIncomingCallUrlInfo.
            var uri = uris.getIncomingCallUriInfo(callUrl);
            HttpGet request = new HttpGet(uri);

            return GetObjectResultObservable<CallUrlInfoResponse>(request);
        }

        public IObservable<RxHttpResult> RestFinishConflictConference(string meetingId)
        {
            Log.Info("--RestFinishConflictConference-- meetingId:" + meetingId);
            var uri = uris.getFinishConflictConferenceUrl();
            // A null meetingId is sent as an empty string, so the body always has a meetingId
            // field.
            var data = JsonConvert.SerializeObject(new { meetingId = meetingId ?? "" });
            HttpPut request = new HttpPut(uri);
            request.setData(data);

            // Unlike the other methods here, this request is sent as soon as the method is called,
            // not on subscription. GetNoDataResultObservable evaluates GetNoDataResult before it
            // builds the observable. A missing response also arrives as a NoResponse result
            // through OnNext rather than as an error.
            return GetNoDataResultObservable(request);
        }
    }
}
