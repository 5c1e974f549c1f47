namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Fields declared before upComingMeetingsNotify have no initializer, so a missing key leaves
    /// them false or null, which reads as off. From upComingMeetingsNotify on, most start true,
    /// except enable5X5Layout, showHideLocalContent, Enba and enableInfinitePageFlip. Enba is used
    /// as the JSON key exactly as written.
    /// </summary>
    public class UICustomizationConfigs
    {
        /// <summary>
		/// 控制是否展示“直播”菜单项。
        /// </summary>
        public bool showLive;

        /// <summary>
		/// 控制是否展示“分享中心”菜单项。
        /// </summary>
        public bool showShareCenter;

        /// <summary>
		/// 是否展示会议-加入会议菜单项。
        /// </summary>
        public bool showJoinMeeting;

        /// <summary>
		/// 是否展示会议-邀请会议菜单项。
		/// 备注：PC邀请未做，后台测不需要管
        /// </summary>
        public bool showInviteMeeting;

        /// <summary>
		/// 是否展示会议-主持会议菜单项。
        /// </summary>
        public bool showHostMeeting;

        /// <summary>
		/// 是否展示会议-预约会议菜单项。
        /// </summary>
        public bool showScheduleMeeting;

        /// <summary>
		/// 是否展示“日程”菜单项。
        /// </summary>
        public bool showCalendar;

        /// <summary>
		/// 通话中录制，1：!0：false
        /// </summary>
        public bool showRecordInCall;

        /// <summary>
		/// 是否展示通话中“邀请”按钮。
        /// </summary>
        public bool showInviteCall;

        /// <summary>
		/// 是否展示通话中“电子白板”菜单项。
        /// </summary>
        public bool showWhiteboard;

        /// <summary>
		/// 是否展示通话中“图片分享”菜单项。
        /// </summary>
        public bool showImageShare;

        /// <summary>
		/// 是否展示静默激活后“账号”。
        /// </summary>
        public bool showUserName;

        /// <summary>
		/// 是否展示静默激活后“密码”。
        /// </summary>
        public bool showPassword;

        /// <summary>
		/// 是否展示静默激活后“邮箱”。
        /// </summary>
        public bool showMailbox;

        /// <summary>
		/// 是否进入“我-个人设置-修改名称页”界面的编辑模式。
        /// </summary>
        public bool enableChangeName;

        /// <summary>
		/// 是否进入“我-个人设置-修改密码页”界面的编辑模式。
        /// </summary>
        public bool enableChangePassword;

        /// <summary>
		/// 是否进入“我-个人设置-修改邮箱页”界面的编辑模式。
        /// </summary>
        public bool enableChangeMail;

        /// <summary>
		/// 控制“直播”模块创建直播的功能。
        /// </summary>
        public bool enableCreateLive;

        /// <summary>
		/// 控制“会议”创建会议的功能。
        /// </summary>
        public bool enableCreateMeeting;

        /// <summary>
        /// No summary. Like its neighbours, this is false when absent.
        /// </summary>
        public bool enableHrRecord;

        /// <summary>
		/// 是否开启视频窗口自动适配内容源大小。
        /// </summary>
        public bool enableWindowSizeFollowup;

        /// <summary>
        /// Enable visible Vote Tool.
        /// </summary>
        public bool showFaceDetect;

        /// <summary>
        /// Enable visible Test Tool
        /// </summary>
        public bool showSelfTest;

        /// <summary>
		/// 会议背景图 url 地址。没有此配置会自动使用默认图片
        /// </summary>
        public string splashPicture;

        /// <summary>
		/// 控制使用私人云会议室功能
        /// </summary>
        public bool showEnableSitePath;

        /// <summary>
		/// 延时校正开关
        /// </summary>
        public bool showVideoCompensate;

        /// <summary>
		/// 标注工具开关
        /// </summary>
        public bool showMarkTool;

        /// <summary>
		/// 字幕小助手
        /// </summary>
        public bool showSubtitle;


        /// <summary>
        /// 是否在个展示生成二维码按钮
        /// </summary>
        public bool enableShow2DimensionalBarcode;

        /// <summary>
        /// 管理后台可配置右上角企业名称。
        /// </summary>
        public string customizedEnterpriseName;

        /// <summary>
        /// PC个人中心、会议横幅等处logo。
        /// </summary>
        public string customizedEnterpriseLogo4Desktop;

        /// <summary>
		/// 企业logo地址【若新设备首页背景，则是获取设备首页背景IMG图片设置】
        /// </summary>
        public string customizedEnterpriseLogo;

        /// <summary>
		/// 企业logo摘要值，防止修改图片但URL未改的情况。
        /// </summary>
        public string customizedEnterpriseLogoMd5;

        /// <summary>
		/// 定制化开机icon-url
        /// </summary>
        public string customizedEnterpriseIcon;

        /// <summary>
		/// 企业Icon摘要值，防止修改图片但URL未改的情况。
        /// </summary>
        public string customizedEnterpriseIconMd5;

        /// <summary>
        /// The first field with an initializer, so it is true unless the JSON sends false.
        /// DeviceConfigs.ConfigInfo has its own enableMeetingsNotify, which also starts true.
        /// </summary>
        public bool upComingMeetingsNotify = true;

        /// <summary>
        /// 是否开启5X5+字幕视图布局。
        /// </summary>
        public bool enable5X5Layout = false;

        /// <summary>
        /// 是否展示“勿扰模式”菜单项。
        /// </summary>
        public bool showNotDisturbedIncall = true;

        /// <summary>
        /// 是否展示“是否开启录制提示及设置自动开启录制功能”菜单项
        /// </summary>
        public bool showRecordTips = true;

        /// <summary>
        /// 控制工具箱任务栏通话中码标菜单显示开关；值为0时隐藏菜单，值为1则显示菜单。
        /// </summary>
        public bool enableAirHub = true;
        /// <summary>
        /// 是否自动接听会议
        /// </summary>
        public bool autoAnswer = true;

        /// <summary>
        /// 是否在会中显示Fecc按钮
        /// </summary>
        public bool showEnableFecc = true;

        /// <summary>
        /// 是否显示隐藏本地内容按钮
        /// </summary>
        public bool showHideLocalContent = false;

        /// <summary>
        /// 是否显示共享桌面配置按钮
        /// </summary>
        public bool EnableShowDesktopSharing = true;

        /// <summary>
        /// 是否强制关闭IRC，默认关闭。IRC是"增强录播模式"
        /// </summary>
        public bool Enba = false;
        /// <summary>
        /// 开启ppt翻页使用上下键和长按翻页
        /// </summary>
        public bool enableInfinitePageFlip = false;

        /// <summary>
        /// 是否修改网络设置强制纯Udp按钮
        /// </summary>
        public bool enableNettoolUdp = true;
    }
}
