/*
 * Keeps process-wide account state behind one lazily created AccountService: how the user logged
 * in, the parameters of a link that started the app, the user's cloud meeting room and password
 * expiry. Most actions pass straight through to the service from
 * NemoServiceFactory.getNemoService(). The void methods use a null-conditional call and do nothing
 * when no service exists. Methods that return observables wrap REST calls, and some of them reduce
 * the response to its data or to a success flag. ClientConfigs holds local switches with their
 * starting values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using log4net;
using FenmeVex.Service;
using UICommons.Model;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;

namespace FenmeVex.ViewModel.Data
{
    /// <summary>
    /// 终端的本地开关（免打扰、自动应答、会议恢复、白板），由服务器下发的终端配置更新
    /// </summary>
    public class ClientConfigs
    {
        /// <summary>
        /// These are the values used before any server configuration arrives: do-not-disturb and
        /// auto-answer are off, call recovery and the whiteboard are on.
        /// </summary>
        public bool enableNotDisturbIncall = false;
        public bool enableNotDisturbInHosting = false;
        public bool enableCallRecovery = true;
        public bool showCallRecovery = true;
        public bool enableAutoAnswer = false;
        public bool enableWhiteboard = true;
    }

    /// <summary>
    /// 账号服务：登录用户、匿名入会、云会议室等账号状态
    /// </summary>
    public class AccountService
    {
        private static readonly ILog Log = LogManager.GetLogger(nameof(AccountService));

        /// <summary>
        /// Lazy&lt;T&gt; creates the instance on the first GetService call; in its default
        /// thread-safe mode, concurrent first calls still share one instance.
        /// </summary>
        private static readonly Lazy<AccountService> Lazy = new Lazy<AccountService>(() => new AccountService());

        /// <summary>
        /// 86,400,000 milliseconds; used to turn a millisecond difference into whole days.
        /// </summary>
        private const long MillisecondsPerDay = 24L * 60 * 60 * 1000;

        /// <summary>
        /// 密码到期前多少天开始提醒
        /// </summary>
        private const long PasswordExpireRemindDays = 7;

        /// <summary>
        /// Exposed only through PwdExpiredEventObs, where AsObservable hides the Subject so
        /// subscribers cannot push values into it.
        /// </summary>
        private readonly Subject<EventArgs> mPwdExpiredEvent = new Subject<EventArgs>();

        public static AccountService GetService()
        {
            return Lazy.Value;
        }

        /// <summary>
        /// Private, so GetService is the only way to get an instance.
        /// </summary>
        private AccountService()
        {
        }

        #region Login state

        public LoginResponse LoginResponse { get; set; }

        /// <summary>
        /// Starts as an empty object, so callers such as the password reset can set fields on it
        /// without creating it first.
        /// </summary>
        public UserLoginInfo LoginUserInfo { get; set; } = new UserLoginInfo();

        public string LoginPassword { get; set; } = string.Empty;

        public bool IsLoginSuccessed { get; set; }

        public bool IsUserLogined { get; set; }

        public bool IsLxLogin { get; set; }

        public bool IsThirdAuth { get; set; }

        public bool IsSchemeCallAutoLogin { get; set; }

        public bool IsStrongPasswordMode { get; set; }

        public bool IsVirtualCellPhone { get; set; }

        public bool UserInEnterprise { get; set; }

        public UserDevice UserDevice { get; set; }

        public UserProfile UserProfile { get; set; }

        /// <summary>
        /// 密码将要过期时通知
        /// </summary>
        public IObservable<EventArgs> PwdExpiredEventObs => mPwdExpiredEvent.AsObservable();

        public string DisplayName { get; set; } = string.Empty;

        public string HistoryDisplayname { get; set; } = string.Empty;

        public ClientConfigs ClientConfigs { get; set; } = new ClientConfigs();

        public MakeCallBaseInfo MakeCallBaseInfo { get; set; }

        /// <summary>
        /// 程序不是由链接(scheme)拉起，而是用户直接启动
        /// </summary>
        public bool IsOnlineStartup => AppService.GetService().Link == null;

        #endregion

        #region Anonymous / link start

        public bool AnonymousLogin { get; set; }

        public bool AnonymousNeedCall { get; set; }

        public bool IsCmrNotSupportAnonymousCall { get; set; }

        public string AnonymousServerAddress { get; set; } = string.Empty;

        public string AnonymousFulllStr { get; set; } = string.Empty;

        public string AnonymousCodeStr { get; set; } = string.Empty;

        public string Topic { get; set; } = string.Empty;

        /// <summary>
        /// 链接中的参数
        /// </summary>
        public NameValueCollection NameValueCollection { get; set; } = new NameValueCollection();

        /// <summary>
        /// 链接中 token 登录的参数
        /// </summary>
        public LinkTokenLogin LinkTokenLoginParam
        {
            // Builds a new object on each read from the current link parameters; any key missing
            // from the link gives a null field.
            get
            {
                if (NameValueCollection == null)
                {
                    return null;
                }
                bool withMcuDetect;
                // A missing or non-boolean value leaves withMcuDetect false.
                bool.TryParse(NameValueCollection.Get(LinkStart.KeyWithMcuDetect), out withMcuDetect);
                return new LinkTokenLogin
                {
                    loginPath = NameValueCollection.Get(LinkStart.KeyLoginPath),
                    loginToken = NameValueCollection.Get(LinkStart.KeyLoginToken),
                    loginType = NameValueCollection.Get(LinkStart.KeyLoginType),
                    accessServer = NameValueCollection.Get(LinkStart.KeyAccessServer),
                    withMcuDetect = withMcuDetect
                };
            }
        }

        public bool IsTokenLogin
        {
            get
            {
                var param = LinkTokenLoginParam;
                // True only when the link has a non-empty token and path, its login type equals
                // LinkStart.LoginTypeLogin, and it has no number parameter; for example, a link
                // that also carries a number to call is not a token login.
                return param != null
                    && !string.IsNullOrEmpty(param.loginToken)
                    && !string.IsNullOrEmpty(param.loginPath)
                    && param.loginType == LinkStart.LoginTypeLogin
                    && string.IsNullOrEmpty(NameValueCollection.Get(LinkStart.KeyNumber));
            }
        }

        public void AnonymousLogout()
        {
            Log.Info("AnonymousLogout");
            NemoServiceFactory.getNemoService()?.restAnonymousLogout();
        }

        public void SetLoginPath(string loginPath, string loginToken, bool withMcuDetect)
        {
            NemoServiceFactory.getNemoService()?.SetLoginPath(loginPath, loginToken, withMcuDetect);
        }

        public void LXLogin(string token, string path)
        {
            Log.Info("LXLogin");
            // The flag is set even when no service exists, in which case no login call is made.
            IsLxLogin = true;
            NemoServiceFactory.getNemoService()?.LXLogin(token, path);
        }

        #endregion

        #region Cloud meeting room

        private CloudMeetingRoom mMyCloudMeetingRoom;

        /// <summary>
        /// 我的云会议室；用户没有云会议室（或登出后）时为空的会议室
        /// </summary>
        public CloudMeetingRoom MyCloudMeetingRoom
        {
            // When no room is stored, this returns a new empty room on each read, so changes made
            // to the returned object are not kept.
            get { return mMyCloudMeetingRoom ?? new CloudMeetingRoom(); }
            set { mMyCloudMeetingRoom = value; }
        }

        public CloudMeetingResource MyCloudMettingResource { get; set; }

        /// <summary>
        /// Empty string when the room has no number, including the empty room returned when none is
        /// stored.
        /// </summary>
        public string MyCloudMeetingNumber => MyCloudMeetingRoom?.meetingNumber ?? string.Empty;

        public string MyCloudMeetingName => MyCloudMeetingRoom?.displayName ?? string.Empty;

        /// <summary>
        /// 查询用户的云会议室（uid = -1 为当前用户），结果同时保存为 MyCloudMeetingRoom
        /// </summary>
        public IObservable<CloudMeetingRoom> GetMyCloudMettingRoom(int uid)
        {
            // The selector runs only after the returned observable is subscribed and a response
            // arrives; nothing is stored before that.
            return NemoServiceFactory.getNemoService().AccountAPI().GetCloudMeetingList(uid)
                .Select(r =>
                {
                    // An error response is logged and emitted as null, leaving the stored room
                    // unchanged.
                    if (!r.IsNoError())
                    {
                        Log.Error("GetMyCloudMettingRoom error: " + r.Code);
                        return null;
                    }
                    // Only the first room in the list is used; an empty or missing list emits null
                    // and keeps the previous room.
                    var room = r.Data?.FirstOrDefault();
                    if (room != null)
                    {
                        MyCloudMeetingRoom = room;
                    }
                    return room;
                });
        }

        public IObservable<CloudMeetingResource> GetcloudMeetingNum(string meetingNum)
        {
            // Emits null on an error response; otherwise emits the response's CloudMeetingData,
            // which may itself be null.
            return NemoServiceFactory.getNemoService().AccountAPI().GetcloudMeetingNum(meetingNum)
                .Select(r => r.IsNoError() ? r.Data?.CloudMeetingData : null);
        }

        public IObservable<RxHttpResult<object>> ModifyConferenceConfig(string meetingNumber, bool flag)
        {
            return NemoServiceFactory.getNemoService().AccountAPI().ModifyConferenceConfig(meetingNumber, flag);
        }

        public IObservable<bool> ModifyCloudMeetingRoom(CloudMeetingRoom room)
        {
            // Reduces the response to a success flag, so the error code is not passed on.
            return NemoServiceFactory.getNemoService().AccountAPI().ModifyCloudMeetingRoom(room)
                .Select(r => r.IsNoError());
        }

        public IObservable<RxHttpResult<ShareConferenceInfoResponse>> GetShareConference(string number)
        {
            return NemoServiceFactory.getNemoService().MeetingAPI().GetShareConferenceInfo(number);
        }

        public void GetShareCodeInfo(string number)
        {
            NemoServiceFactory.getNemoService()?.restGetShareCodeInfo(number);
        }

        #endregion

        #region Password

        /// <summary>
        /// 距离密码过期的天数
        /// </summary>
        public long PasswordExpiredDays
        {
            get
            {
                // A missing profile or a non-positive expiry time means no expiry; this is
                // reported as long.MaxValue, so IsPassworExpired stays false.
                long expireTime = UserProfile?.passwordExpireTime ?? 0;
                if (expireTime <= 0)
                {
                    return long.MaxValue;
                }
                // The current time in milliseconds since the Unix epoch in UTC, the scale against
                // which expireTime is compared.
                long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
                // Integer division truncates toward zero: 3.5 days left gives 3, an expiry half a
                // day past gives 0, and only a full day past gives -1.
                return (expireTime - now) / MillisecondsPerDay;
            }
        }

        /// <summary>
        /// 密码已经或即将过期
        /// </summary>
        public bool IsPassworExpired()
        {
            // Example: 7 days left gives true and 8 gives false; an expiry that has already passed
            // also gives true, because the day count is zero or negative.
            return PasswordExpiredDays <= PasswordExpireRemindDays;
        }

        public void EnhancePasswordConfig(string account)
        {
            NemoServiceFactory.getNemoService()?.restEnhancePasswordConfig(account);
        }

        public IObservable<RxHttpResult> ChangePassword(string password, string newPassword, string phone, string verficationCode)
        {
            return NemoServiceFactory.getNemoService().AccountAPI().ChangePassword(password, newPassword, phone, verficationCode);
        }

        #endregion

        #region Server / settings

        public void SetServerAddress(DBAddressInfo info)
        {
            NemoServiceFactory.getNemoService()?.setServerAddress(info);
        }

        public void SetCustomerKey(string customerKey)
        {
            NemoServiceFactory.getNemoService()?.setCustomerKey(customerKey);
        }

        public void GetZoneDomain(Action action, Dictionary<string, object> paramMap)
        {
            NemoServiceFactory.getNemoService()?.restGetZoneDomain(action, paramMap);
        }

        public void RestGetDefaultSite(string callUrl)
        {
            NemoServiceFactory.getNemoService()?.restGetDefaultSite(callUrl);
        }

        public void UpdateQRloginConfig(DBQRloginConfig config)
        {
            NemoServiceFactory.getNemoService()?.updateQRloginConfig(config);
        }

        public void DelteAllUserLoginAutoInfo()
        {
            NemoServiceFactory.getNemoService()?.DelteAllUserLoginAutoInfo();
        }

        /// <summary>
        /// Returns null when no service exists.
        /// </summary>
        public Provision GetProvision()
        {
            return NemoServiceFactory.getNemoService()?.restGetProvision();
        }

        public LocalAppSetting GetLocalAppSetting()
        {
            // Before login, LoginResponse is null, so null is passed as the identity.
            return StringDbManager.GetInstance().GetLocalAppSetting(LoginResponse?.indentity);
        }

        /// <summary>
        /// 呼叫时附带的主叫信息
        /// </summary>
        public string GetCallerAppend()
        {
            // Empty string when no caller info is set; otherwise MakeCallBaseInfo serialized to
            // JSON.
            return MakeCallBaseInfo == null ? string.Empty : JsonUtil.toJson(MakeCallBaseInfo);
        }

        public void SetDisplayName(string displayName)
        {
            // The local name is updated even when no service exists to receive it.
            DisplayName = displayName;
            NemoServiceFactory.getNemoService()?.setDisplayName(displayName);
        }

        public void Logout(string user)
        {
            Log.Info("Logout");
            NemoServiceFactory.getNemoService()?.restLogout(user);
        }

        #endregion
    }
}
