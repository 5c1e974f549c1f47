/*
 * Builds account and cloud-meeting REST requests and returns them as observables through the
 * RxRestAPI base helpers. Each method logs, asks the shared uris object for an endpoint and
 * creates a GET, POST or PUT request. Where needed it attaches a body serialized by JsonUtil. It
 * then hands the request to the helper that matches the result shape: a typed object or no data.
 */
using VellaLix.Module.RestAPI;
using VellaLix.Utils.Common;
using VellaLix.Utils.http;
using VellaLix.Utils;
using System;
using System.Reactive.Linq;

namespace VellaLix.Service.RestAPI.Rx
{
    public class AccountRestAPI : RxRestAPI
    {
        public AccountRestAPI(RestUris uris) : base(uris)
        {

        }

        //全场会议
        public IObservable<RxHttpResult<object>> ModifyConferenceConfig(string meetingNumber,bool flag)
        {
            Log.Info("<--restModifyConferenceConfig--> ");
            // POSTs to the scheduled-call endpoint for the given meeting number, with a body built
            // only from the single flag.
            Uri uri = uris.getOnlyScheduledCallUrl(meetingNumber);
            HttpRequest request = new HttpPost(uri);
            ConferenceConfigData body = new ConferenceConfigData(flag);
            request.setData(JsonUtil.toJson(body));
            return GetObjectResultObservable<object>(request);
        }

        /// <summary>
        /// query cloud meeting room
        /// </summary>
        /// <returns></returns>
        public IObservable<RxHttpResult<System.Collections.Generic.List<CloudMeetingRoom>>> GetCloudMeetingList(int uid = -1)
        {
            Log.Info("<--get cloud meeting list-->");
            Uri uri;
            if (uid == -1)
            {
                // -1 is both the default and the value passed to getCloudMettingRoomsList when no
                // uid is given; any other uid is passed through unchanged.
                uri = uris.getCloudMettingRoomsList(-1);
            }
            else
            {
                uri = uris.getCloudMettingRoomsList(uid);
            }
            HttpGet request = new HttpGet(uri);
            // The result is typed as a list of CloudMeetingRoom, one entry per room the server
            // returns.
            return GetObjectResultObservable<System.Collections.Generic.List<CloudMeetingRoom>>(request);
        }


        /// <summary>
        /// 根据会议号 获取会议属性
        /// </summary>
        /// <param name="meetingNum"></param>
        /// <returns></returns>
        public IObservable<RxHttpResult<CloudMeetingResponseData>> GetcloudMeetingNum(string meetingNum)
        {
            Log.Info("GetcloudMeetingNum meetingNum:" + meetingNum);
            // The meeting number is written to the log as plain text and then used to pick the
            // resource URI.
            var uri = uris.getCloudMeetingResource(meetingNum);
            HttpRequest request = new HttpGet(uri);
            return GetObjectResultObservable<CloudMeetingResponseData>(request);
        }
        /// <summary>
        /// modify cloud meeting room
        /// </summary>
        /// <param name="room">cloud meeting room modified</param>
        /// <returns></returns>
        public IObservable<RxHttpResult> ModifyCloudMeetingRoom(CloudMeetingRoom room)
        {
            Log.Info("<--modifyCloudMeeting--> ");
            // room.id selects the URL and the whole room is serialized as the PUT body, so room
            // must not be null.
            Uri uri = uris.getCloudMeetingModifyUrl(room.id);
            HttpRequest request = new HttpPut(uri);
            string json = JsonUtil.toJson(room);
            // The JSON body goes through LogUtil.Base64Log before it reaches the log, so it is not
            // logged as plain text.
            Log.Info("modifyCloudMeeting,msgBody:" + LogUtil.Base64Log((json)));
            request.setData(json);
            // Uses the no-data helper, so callers get an RxHttpResult with no payload.
            return GetNoDataResultObservable(request);
        }

        /// <summary>
        /// change password
        /// </summary>
        /// <param name="password">current password</param>
        /// <param name="newPassword">new password</param>
        /// <param name="phone">phone</param>
        /// <param name="verficationCode">verficationCode</param>
        /// <returns></returns>
        public IObservable<RxHttpResult> ChangePassword(string password, string newPassword, string phone, string verficationCode)
        {
            Log.Info("<--changePassword--> ");
            Uri uri = uris.getPasswordModifyUrl();
            HttpRequest request = new HttpPut(uri);
            PasswordProfile body = new PasswordProfile();
            // A null phone becomes an empty account string; the other fields are copied as given,
            // nulls included.
            body.account = phone == null ? string.Empty : phone;
            // deviceSn is read from SysInfoUtil.getSystemSerial at call time, so the body carries
            // the serial of the machine making the request.
            body.deviceSn = SysInfoUtil.getSystemSerial();
            body.verificationCode = verficationCode;
            body.password = password;
            body.newPassword = newPassword;
            string json = JsonUtil.toJson(body);
            request.setData(json);
            return GetNoDataResultObservable(request);
        }
    }
}
