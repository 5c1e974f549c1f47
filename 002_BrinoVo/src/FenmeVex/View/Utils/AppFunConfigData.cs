/*
 * Compile-time feature switches and fixed values for the login, meeting, profile and about
 * screens, plus a preset list of custom servers.
 */
using VellaLix.Utils;
using System.Collections.Generic;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// Every member except CustomServers is const, so its value is copied into the using code at
    /// build time. Changing one needs a rebuild of each assembly that reads it.
    /// </summary>
    public class AppFunConfigData
    {
        //Login
        public const bool ShowRegister = false;//显示注册(预留)
        public const bool ShowPhoneVerifyCodeLogin = false;//显示手机号验证码登录(预留)
        public const bool ShowLoginForgotPwd = true;//显示忘记密码(预留)
        public const bool ShowOtherLogin = false;//显示其他登录(预留)

        public const bool IsCheckAllowAnonymousCall = false;//登录后检查是否允许匿名入会

        //Meeting
        public const bool ShowLoginJoinMeeting = false;//显示登录界面的直接入会(预留)
        public const bool ShowLoginMenuSetServer = false;//显示登录界面的服务器地址设置(预留)
        public const bool ShowLoginMenuSetProxy = true;//显示登录界面的代理服务器设置(预留)
        public const bool ShowScanQrJoinMeeting = false;//显示快速邀请中的扫码入会(预留)
        public const bool ShowLive = true;//显示快速邀请中的发起直播(预留)
        public const bool ShowInitiateMeetingShare = false;//显示快速邀请中的分享邀请

        public const bool ShowScheduleMeeting = true;//显示会议列表中的预约会议(预留)
        public const bool ShowScheduleMeetingShare = false;//显示会议列表中的预约会议的分享邀请

        public const bool ShowVideoFilePublicShare = false;//显示视频文件的公开分享
        public const bool ShowVideoFilePublicWxShare = false;//(预留，暂未实现后台配置）显示视频文件的公开分享中的微信分享

        public const bool ShowMeetingInviteUrl = false;//显示会议中的邀请链接(预留)

        //Mine
        public const bool ShowEmailInfo = false;//显示我的界面中的已绑定邮箱信息
        public const bool ShowEmailOperate = false;//显示我的界面中的绑定邮箱(绑定、修改、删除)(预留)
        public const bool ShowEmailVerify = false;//显示我的界面中的绑定邮箱的验证(预留)

        public const bool ShowFeedbackServiceInfo = false;//显示我的界面中的反馈意见及联系信息(预留)
        public const bool ShowCheckUpdate = true;//显示我的界面中的软件更新

        //About and Help
        public const bool ShowProtocolPolicyWindow = false;//显示用户协议和隐私政策窗口
        public const bool ShowServiceProtocol = false;//显示"用户协议"
        public const bool ShowPrivacyPolicy = false;//显示"隐私政策"
        public const string ServiceProtocolUrl = "https://cdn.meeting-vendor.example/h5/static/agreement/custom/client_app/service-agreement.html";//用户协议url
        public const string PrivacyPolicyUrl = "https://cdn.meeting-vendor.example/h5/static/agreement/custom/client_app/privacy-agreement.html";//隐私政策url
        public const bool ShowDownloadUrl = false;//显示下载url
        public const string DownloadUrl = "http://www.meeting-vendor.example/download";//下载url
        public const bool ShowCopyright = true;//显示客户端底部版权信息
        public const bool ShowDownloadPhoneApp = false;//显示终端下载链接(预留)
        public const bool ShowUserGuide = false;//显示使用指南(预留)

        //Custom server
        public const bool IsCustomServerAddress = true;//是否允许定制服务器地址
        public const bool ShowCustomServerName = false;//显示服务器名称(关于)
        public const bool CustomServerHostEditable = true;//服务器地址是否可编辑
        public const bool CustomServerPortEditable = true;//服务器端口是否可编辑
        /// <summary>
        /// An expression-bodied property, so each read builds a fresh list. A caller that adds to
        /// or edits the result changes nothing for later readers. The list holds one server whose
        /// name equals its host, with port 80 for HTTP and 443 for HTTPS.
        /// </summary>
        public static List<CustomServer> CustomServers => new List<CustomServer>
        {
            new CustomServer
            {
                Name="vc.meeting-host.example",
                Host="vc.meeting-host.example",
                HttpPort=80,
                HttpsPort=443
            }
        };

        //Custom appVersion
        public const bool IsCustomAppVersion = false;//显示客户端定制的版本号(我的)(预留)
        public const string CustomAppVersion = "1.0.0";//客户端定制的版本号

        public const bool IsUseWsProxy = false;//通过ws代理连接服务器
    }
}
