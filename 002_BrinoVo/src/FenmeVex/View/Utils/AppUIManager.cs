using FenmeVex.Service;
using FenmeVex.ViewModel.Data;
using FenmeVex.Util;
using VellaLix.Service.Types;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using static VellaLix.Utils.Common.VersionUtil;

namespace FenmeVex.View.Utils
{
    public class AppUIManager
    {
        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory uses thread-safe execution-and-publication mode,
        /// so concurrent first callers all get the same instance and the constructor runs once.
        /// </summary>
        private static readonly Lazy<AppUIManager> Lazy = new Lazy<AppUIManager>(() => new AppUIManager());
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger("AppUIManager");

        /// <summary>
        /// Matched against the enterprise hideInviteTypeConfig in IsHideWxShare to decide whether
        /// the WeChat invite option is hidden.
        /// </summary>
        public const string ShareTypeWechat = "wx";
        public const string ServiceProtocolVmeeting = "http://www.video-partner.example/videoagreement.html";     
        public const string ServiceProtocolUrlTorrera =  "https://cloud.meeting-vendor.example/client/agreement";
        public const string PrivacyPolicyUrlTorrera = "https://cloud.meeting-vendor.example/privacy/agreement";
        public const string DownloadUrlTorrera = "http://www.meeting-vendor.example/download";
        private const string DownloadWebsiteVmeeting = "http://www.video-partner.example/videoconference/product.html";
        private const string DownloadWebsiteCAS = "http://portal.research-partner.example";
        private const string DownloadWebsiteRYT = "http://rcloud.finance-partner.example";
        private const string DownloadWebsiteRF =
            "http://download.energy-partner.example/xiazaizhongxin.html?tdsourcetag=s_pcqq_aiomsg";
        /// <summary>
        /// The first call has side effects: it runs the constructor, which logs the key, loads
        /// bitmap resources and calls into ServerManager. CustomerizedKey must already hold its
        /// final value by then, because the branding is not recomputed later.
        /// </summary>
        public static AppUIManager GetManager() => Lazy.Value;

        /// <summary>
        /// 是否是定制化应用判断
        /// </summary>
        /// <returns>是定制化返回true，否则false</returns>
        public static bool IsCustomApp() => !string.IsNullOrEmpty(CustomerizedKey);


        #region 应用基本信息
        // app 企业名称
        public string BusinessName { get; private set; }

        // 登陆界面的企业logo
        public BitmapImage LoginLogo { get; set; }
    
        // 主界面的企业logo
        public BitmapImage MainSmallLogo { get; private set; }
    
        // 启动界面的企业logo
        public BitmapImage SplashLogo { get; private set; }
    
        // 软件服务协议名称
        public string ServiceProtocolName { get; private set; }
    
        // 企业自定义版权
        public string Copyright { get; set; }
        #endregion
    
        #region 功能开关visibility

        // 登录界面Menu的visible属性
        public Visibility LoginMenuSetServerVisible { get; private set; }

        // 登录界面Menu的visible属性
        public Visibility LoginMenuSetProxyVisible { get; private set; }
        /// <summary>
        /// These login-page switches are fixed by InitFunConfig for every key.
        /// PhoneVerifyLoginVisible, LoginJoinMeetingVisible and OtherLoginVisible become Collapsed,
        /// and LoginForgotPwdVisible becomes Visible.
        /// </summary>
        public Visibility PhoneVerifyLoginVisible { get; private set; }
        public Visibility LoginForgotPwdVisible { get; private set; }
        public Visibility RegisterVisible { get; private set; }
        public Visibility LoginJoinMeetingVisible { get; private set; }
        public Visibility OtherLoginVisible { get; private set; }
        // 检查更新visible
        public Visibility CheckUpdateVisible { get; private set; }

        // 企业服务协议网址
        public string ServiceProtocolUrl { get; private set; }

        // 企业隐私政策网址
        public string PrivacyPolicyUrl { get; private set; }

        // 显示服务协议
        public Visibility ServiceProtocolVisible { get; private set; }

        // 隐私政策隐私显示
        public Visibility PrivacyPolicyVisible { get; private set; }

        // 版权信息显示
        public Visibility CopyrightVisible { get; private set; }

        // 扫描二维码加入会议显示
        public Visibility ScanQrJoinMeetingVisible { get; private set; } = Visibility.Collapsed;

        // 直播的显示
        public bool IsShowLive { get; private set; }

        //预定会议功能显示
        public bool IsShowScheduleMeeting { get; private set; }

        //预定会议入口显示
        public Visibility ScheduleMeetingVisible { get; private set; }

        //预定会议分享入口显示
        public Visibility ScheduleMeetingShareVisible { get; private set; }

        //个人文件夹文件公开分享标签显示
        public Visibility VideoFilePublicShareVisible { get; private set; }

        //个人文件夹文件公开分享微信标签显示
        public Visibility VideoFilePublishWxShareVisible { get; private set; }

        // 会议详情显示lab_meetingInviteUrl
        public Visibility MeetingInviteUrlVisible { get; private set; }
        // 不显示登录协议隐私政策窗口的
        public bool IsShowProtocolPrivacyWindow { get; private set; }

        //“下载手机客户端”菜单
        public Visibility DownloadPhoneAppVisible { get; private set; }

        //“/快速入门指南”菜单
        public Visibility UserGuideVisible { get; private set; }

        // 在账户管理页面左侧账号下添加邮箱和操作按钮
        public Visibility EmailOperateVisible { get; private set; }
        // 在账户管理页面左侧账号下添加邮箱显示文字
        public Visibility EmailInfoVisible { get; private set; }
        // 注册页面邮箱填写栏
        public Visibility EmailVerifyVisible { get; private set; }
        // 反馈页面添加电话客服信息
        public Visibility FeedbackServiceInfoVisible { get; private set; }

        // 登录页不显示下载地址菜单
        public Visibility DownloadUrlVisible { get; private set; }

        // 下载地址
        public string DownloadUrl { get; private set; }

        // 视频文件夹公开分享小程序参数
        public string VideoPublicShareParam { get; private set; }

        // 会议预约分享小程序参数
        public string ScheduleShareParam { get; private set; }
        #endregion

        /// <summary>
        /// Private so that the Lazy field is the only creator. Branding is loaded before the
        /// feature switches. Both steps read only CustomerizedKey and not each other's results, so
        /// swapping them would change only the order of the log lines.
        /// </summary>
        private AppUIManager()
        {
            InitCustomKeyRes();
            InitFunConfig();
        }

        /// <summary>
        /// Public and callable again after construction. It reassigns every toggle and both share
        /// parameters, but the branding fields set by InitCustomKeyRes are left as they are. For a
        /// custom app, each call ends by pushing the custom server set into ServerManager.
        /// </summary>
        public void InitFunConfig()
        {
            // Forced to false for every key, with no helper involved.
            IsShowProtocolPrivacyWindow = false;

            // The proxy menu uses the default true and the server menu the default false. So,
            // outside the ChinaMobileOnline and Ndrc keys, only the proxy entry shows.
            LoginMenuSetProxyVisible = GetLoginMenuSetProxyVisible();
            LoginMenuSetServerVisible = GetLoginMenuSetServerVisible();
            PhoneVerifyLoginVisible = BoolToVisibility(false);
            RegisterVisible = GetRegisterVisible();
            LoginForgotPwdVisible = BoolToVisibility(true);
            LoginJoinMeetingVisible = BoolToVisibility(false);
            OtherLoginVisible = BoolToVisibility(false);

            
            CheckUpdateVisible = GetCheckUpdateVisible();
            CopyrightVisible = GetCopyrightVisible();
            ServiceProtocolVisible = BoolToVisibility(false);
            ServiceProtocolUrl = GetServiceProtocolUrl();
            PrivacyPolicyVisible = BoolToVisibility(false);
            PrivacyPolicyUrl = GetPrivacyPolicyUrl();
            ScanQrJoinMeetingVisible = BoolToVisibility(false);

            // IsShowScheduleMeeting must be assigned before the next line, which turns it into
            // ScheduleMeetingVisible. Moving that line above this one would read the stale or
            // default false value.
            IsShowLive = IsLiveShow();
            IsShowScheduleMeeting = IsScheduleMeetingShow();
            ScheduleMeetingVisible = BoolToVisibility(IsShowScheduleMeeting);
            ScheduleMeetingShareVisible = BoolToVisibility(false);
            // The second argument is the live result of IsInviteTextPhoneJoinMeetingShow. The
            // parameter therefore reflects DatabaseService's AddressInfo as it stands when
            // InitFunConfig runs, and a later partition change needs another InitFunConfig call.
            ScheduleShareParam = ServerManager.GetManager().GetScheduleShareParam(false, IsInviteTextPhoneJoinMeetingShow());

            VideoFilePublicShareVisible = BoolToVisibility(false);
            VideoFilePublishWxShareVisible = BoolToVisibility(false);
            // Computed even though both video-file share tabs above are set to Collapsed.
            VideoPublicShareParam = ServerManager.GetManager().GetMyFolderPublicShareParam(false);

            MeetingInviteUrlVisible = GetMeetingInviteUrlVisible();
            DownloadPhoneAppVisible = BoolToVisibility(false);
            UserGuideVisible = BoolToVisibility(false);

            EmailInfoVisible = GetEmailInfoVisible();
            EmailOperateVisible = GetEmailOperateVisible();
            EmailVerifyVisible = GetVerifyEmailVisible();
            FeedbackServiceInfoVisible = GetFeedbackServiceInfoVisible();

            DownloadUrlVisible = BoolToVisibility(false);
            DownloadUrl = GetDownloadUrl();
            // Logs the public constants declared on AppFunConfigData, serialized by the toJson
            // extension, together with the custom-app flag. This gives a record of which feature
            // configuration the build carried.
            Log.Info($"funConfig:{GetConstFieldInfos(typeof(AppFunConfigData)).toJson()}, isCustomApp:{IsCustomApp()}");
            if (IsCustomApp())
            {
                // Runs only when CustomerizedKey is non-empty. Standard builds keep whatever app
                // function configuration ServerManager already holds.
                ServerManager.GetManager().UpdateAppFunConfig(true, AppFunConfigData.CustomServers, false, true, true);
            }
        }

       
        /// <summary>
        /// Collects compile-time constants through reflection. FlattenHierarchy also brings in
        /// public static fields inherited from base types.
        /// </summary>
        private static List<FieldInfo> GetConstFieldInfos(IReflect type)
        {
            // IsLiteral is true only for const fields and IsInitOnly marks readonly ones, so
            // static readonly fields are excluded. For example, a public const string would pass,
            // while a public static readonly field would not.
            return type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).Where(fi => fi.IsLiteral && !fi.IsInitOnly).ToList();
        }

        private void InitCustomKeyRes()
        {
            Log.Info("Current custom key:" + CustomerizedKey);
            // A C# string switch with no null case sends a null CustomerizedKey to default, so
            // both null and an unmatched key get the standard branding.
            switch (CustomerizedKey)
            {
                case CustomerizedKeyChinayashi:
                    BusinessName = (string) Res.GetString("CUSTOM_YSX_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgYSXLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgYSXLogoSmall");
                    break;
                case CustomerizedKeyVmeeting:
                    BusinessName = (string) Res.GetString("CUSTOM_VMEETING_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgVmeetingLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgVmeetingLogoSmall");
                    Copyright = (string) Res.GetString("CUSTOM_VMEETING_COPY_RIGHT");
                    break;
                case CustomerizedKeyRFLink:
                    BusinessName = (string) Res.GetString("CUSTOM_RFLINK_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgRFLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgRFLinkLogoSmall");
                    // RFLink and default are the only branches that assign ServiceProtocolName.
                    // Under any other key it remains null.
                    ServiceProtocolName = Res.GetString("CUSTOM_RFLINK_PROTOCOL");
                    Copyright = (string) Res.GetString("CUSTOM_RFLINK_COPY_RIGHT");
                    break;
                case CustomerizedKeyCasLink:
                    BusinessName = (string) Res.GetString("CUSTOM_CASLINK_TITLE");
                    LoginLogo = Res.GetBitmapImage("imgCASLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgCASLinkLogoSmall");
                    Copyright = (string) Res.GetString("CUSTOM_CASLINK_COPY_RIGHT");
                    break;
                case CustomerizedKeyRongyuntong:
                    BusinessName = (string) Res.GetString("CUSTOM_RONGYUNTONG_TITILE");
                    LoginLogo = Res.GetBitmapImage("imgRYTLinkLogoBig");
                    MainSmallLogo = Res.GetBitmapImage("imgRYTLinkLogoSmall");
                    Copyright = (string) Res.GetString("CUSTOM_RONGYUNTONG_COPYRIGHT");
                    break;
                case CustomerizedKeyChinaMobileOnline:
                    BusinessName = (string)Res.GetString("custom_ChinaMobileOnline_titile");
                    LoginLogo = Res.GetBitmapImage("imgCmoLinkLogoBusiness");
                    SplashLogo = Res.GetBitmapImage("imgCmoLinkLogoSplash");
                    MainSmallLogo = Res.GetBitmapImage("imgCmoLinkLogoSmall");
                    Copyright = (string)Res.GetString("custom_ChinaMobileOnline_copyright");
                    break;
                case CustomerizedKeyChinaFire:
                    BusinessName = (string)Res.GetString("custom_ChinaFire_hlj_titile");
                    LoginLogo = Res.GetBitmapImage("imgChinaFireBusinesslogo");
                    SplashLogo = Res.GetBitmapImage("imgChinaFireSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgChinaFireTitlelogo");
                    break;
                case CustomerizedKeyNdrc:
                    BusinessName = (string)Res.GetString("custom_ndrc");
                    LoginLogo = Res.GetBitmapImage("imgndrcBusinesslogo");
                    SplashLogo = Res.GetBitmapImage("imgndrcSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgndrcTitlelogo");
                    Copyright = (string)Res.GetString("custom_ndrc_copyright");
                    break;
                case CustomerizedKeyOuc:
                    BusinessName = (string)Res.GetString("custom_ouc");
                    LoginLogo = Res.GetBitmapImage("imgoucloginlogo");
                    SplashLogo = Res.GetBitmapImage("imgoucSplashLogo");
                    MainSmallLogo = Res.GetBitmapImage("imgoucTitlelogo");
                    Copyright = (string)Res.GetString("custom_ouc_copyright");
                    break;
                // Standard branding is the only branch that fills all six branding members.
                default:
                    BusinessName =  (string) Res.GetString("UserWindowTitle");
                    LoginLogo = Res.GetBitmapImage("imgLoginLogo");
                    SplashLogo = Res.GetBitmapImage("imgLoginLogoSplash");
                    MainSmallLogo = Res.GetBitmapImage("imgTitleLogo");
                    ServiceProtocolName = (string)Res.GetString("torreraProtol");
                    Copyright = (string)Res.GetString("copyRight");
                    break;
            }
        }

        /// <summary>
        /// ChinaMobileOnline and Ndrc return Collapsed directly. Every other key also ends at
        /// Collapsed through BoolToVisibility(false).
        /// </summary>
        private static Visibility GetLoginMenuSetServerVisible()
        {
            if (CustomerizedKeyChinaMobileOnline.Equals(CustomerizedKey) || CustomerizedKeyNdrc.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Visible for every key except ChinaMobileOnline and Ndrc.
        /// </summary>
        private static Visibility GetLoginMenuSetProxyVisible()
        {
            if (CustomerizedKeyChinaMobileOnline.Equals(CustomerizedKey) || CustomerizedKeyNdrc.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }

            return BoolToVisibility(true);
        }

        /// <summary>
        /// Non-custom builds, where the key is null or empty, show registration. The listed keys
        /// and any other custom key all end at Collapsed.
        /// </summary>
        private static Visibility GetRegisterVisible()
        {
            if (!IsCustomApp())
                return Visibility.Visible;
            switch (CustomerizedKey)
            {
                case CustomerizedKeyRFLink:
                case CustomerizedKeyRongyuntong:
                case CustomerizedKeyChinaMobileOnline:
                case CustomerizedKeyChinaFire:
                case CustomerizedKeyNdrc:
                case CustomerizedKeyOuc:
                    return Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Instance method, unlike its neighbours, but it reads only the static key. Collapsed for
        /// ChinaFire and Rongyuntong, Visible otherwise.
        /// </summary>
        private Visibility GetCopyrightVisible()
        {
            if (CustomerizedKeyChinaFire.Equals(CustomerizedKey) || CustomerizedKeyRongyuntong.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }

            return BoolToVisibility(true);
        }

        /// <summary>
        /// Hidden for four keys. Every other key, including the empty key of a standard build,
        /// shows the update check.
        /// </summary>
        private static Visibility GetCheckUpdateVisible()
        {
            switch (CustomerizedKey)
            {
                case CustomerizedKeyChinaMobileOnline:
                case CustomerizedKeyChinaFire:
                case CustomerizedKeyNdrc:
                case CustomerizedKeyOuc:
                    return Visibility.Collapsed;
                default:
                    return BoolToVisibility(true);
            }
        }

        // 服务协议
        private static string GetServiceProtocolUrl()
        {
            // Calls Equals on CustomerizedKey itself, so this requires a non-null key. The helpers
            // that put the constant first accept null. Only the Vmeeting key gets its own
            // agreement address, and every other key shares one fixed address.
            return CustomerizedKey.Equals(CustomerizedKeyVmeeting)
                ? ServiceProtocolVmeeting
                : "https://cdn.meeting-vendor.example/h5/static/agreement/custom/bank_app/service-agreement.html";
        }

        /// <summary>
        /// Same address for every key.
        /// </summary>
        private static string GetPrivacyPolicyUrl()
        {
            return "https://cdn.meeting-vendor.example/h5/static/agreement/custom/bank_app/privacy-agreement.html";
        }

        /// <summary>
        /// Live is shown unless the key is Rongyuntong, ChinaMobileOnline or Ndrc. Like the next
        /// helper, this one also requires a non-null key.
        /// </summary>
        private static bool IsLiveShow()
        {
            return (!CustomerizedKey.Equals(CustomerizedKeyRongyuntong) &&
                    !CustomerizedKey.Equals(CustomerizedKeyChinaMobileOnline))
                    && !CustomerizedKey.Equals(CustomerizedKeyNdrc);
        }

        /// <summary>
        /// False for ChinaMobileOnline and Ndrc. That value also drives ScheduleMeetingVisible in
        /// InitFunConfig.
        /// </summary>
        private static bool IsScheduleMeetingShow()
        {

            if (CustomerizedKey.Equals(CustomerizedKeyChinaMobileOnline) || CustomerizedKey.Equals(CustomerizedKeyNdrc))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Collapsed for the four listed keys, and Collapsed for all others through the false
        /// default.
        /// </summary>
        private static Visibility GetFeedbackServiceInfoVisible()
        {
            if (CustomerizedKeyChinaMobileOnline.Equals(CustomerizedKey) ||
                CustomerizedKeyChinaFire.Equals(CustomerizedKey) ||
                CustomerizedKeyNdrc.Equals(CustomerizedKey) ||
                CustomerizedKeyOuc.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }

            return BoolToVisibility(false);
        }

        /// <summary>
        /// Collapsed in both paths; the branch only names the keys.
        /// </summary>
        private static Visibility GetEmailInfoVisible()
        {
            if (CustomerizedKeyRongyuntong.Equals(CustomerizedKey) ||
                CustomerizedKeyNdrc.Equals(CustomerizedKey) ||
                CustomerizedKeyOuc.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Constant Collapsed, independent of the key.
        /// </summary>
        private static Visibility GetEmailOperateVisible()
        {
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Same key list and same outcome as GetFeedbackServiceInfoVisible.
        /// </summary>
        private static Visibility GetVerifyEmailVisible()
        {
            if (CustomerizedKeyChinaMobileOnline.Equals(CustomerizedKey) ||
                CustomerizedKeyChinaFire.Equals(CustomerizedKey) ||
                CustomerizedKeyNdrc.Equals(CustomerizedKey) ||
                CustomerizedKeyOuc.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }

        /// <summary>
        /// Four custom keys map to their own download pages. Any other value, including the empty
        /// key, gets DownloadUrlTorrera.
        /// </summary>
        private static string GetDownloadUrl()
        {
            switch (CustomerizedKey)
            {
                case CustomerizedKeyVmeeting:
                    return DownloadWebsiteVmeeting;
                case CustomerizedKeyCasLink:
                    return DownloadWebsiteCAS;
                case CustomerizedKeyRongyuntong:
                    return DownloadWebsiteRYT;
                case CustomerizedKeyRFLink:
                    return DownloadWebsiteRF;
                default:
                    return DownloadUrlTorrera;
            }
        }

        /// <summary>
        /// Collapsed for ChinaMobileOnline, ChinaFire, Ndrc and, through the false default, every
        /// other key.
        /// </summary>
        private static Visibility GetMeetingInviteUrlVisible()
        {
            if (CustomerizedKeyChinaMobileOnline.Equals(CustomerizedKey) ||
                CustomerizedKeyChinaFire.Equals(CustomerizedKey) ||
                CustomerizedKeyNdrc.Equals(CustomerizedKey))
            {
                return Visibility.Collapsed;
            }
            return BoolToVisibility(false);
        }


        /// <summary>
        /// Not cached: it reads the enterprise config on each call. A missing EnterpriseConfig
        /// counts as disabled and gives Collapsed.
        /// </summary>
        public static Visibility GetApplySpeakVisible()
        {
            var enableApplySpeak = ConfigService.GetService().EnterpriseConfig?.enableApplySpeak ?? false;
            return enableApplySpeak ? Visibility.Visible : Visibility.Collapsed;
        }

        public static bool IsShowService188()
        {
            return false;
        }

        /// <summary>
        /// Needs both a logged-out user and IsShowService188. Since IsShowService188 returns false,
        /// the result is false whatever the login state.
        /// </summary>
        public static bool IsShowFirstUseGuide()
        {
            return (!AccountService.GetService().IsUserLogined && IsShowService188());
        }
        
        
        /// <summary>
        /// A null AddressInfo makes the last comparison null == literal, which is false, so the
        /// result is false. It is true only for a non-custom build whose domain was not
        /// user-assigned and whose server address equals the fixed host literal.
        /// </summary>
        public static bool IsShowService288()
        {
            var b = (!(DatabaseService.GetService().AddressInfo?.isUserAssignDomain ?? false) && !IsCustomApp()
                       && DatabaseService.GetService().AddressInfo?.mServerAddress == "cloud.meeting-vendor.example");
            return b;
        }

        /// <summary>
        /// Both paths return Collapsed, so the key check does not change the result.
        /// </summary>
        public static Visibility GetInviteMeetingShareVisible()
        {
            if (CustomerizedKey.Equals(CustomerizedKeyChinaMobileOnline) || CustomerizedKey.Equals(CustomerizedKeyChinaFire) || CustomerizedKey.Equals(CustomerizedKeyNdrc))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public static Visibility GetWxShareVisible()
        {
            return Visibility.Collapsed;
        }

        /// <summary>
        /// True only when the enterprise customized config exists and its hideInviteTypeConfig
        /// contains ShareTypeWechat. A null config or list yields false.
        /// </summary>
        public static bool IsHideWxShare()
        {
            return ConfigService.GetService().EopCustomizedConfig?.hideInviteTypeConfig?.Contains(ShareTypeWechat) ?? false;
        }
        
        public static bool IsInviteTextPhoneJoinMeetingShow()
        {
            
            // Comparing with == true turns a null AddressInfo or a null flag into false. So the
            // result is true only in the public build with the default partition confirmed.
            return AppUtils.s_IsPub && DatabaseService.GetService().AddressInfo?.isInDefaultPartition == true;
        }

        /// <summary>
        /// Uses Collapsed rather than Hidden, so a hidden element also gives up its layout space in
        /// WPF.
        /// </summary>
        private static Visibility BoolToVisibility(bool isShow)
        {
            return isShow ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
