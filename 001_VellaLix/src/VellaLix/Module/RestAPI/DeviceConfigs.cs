using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
	public class DeviceConfigs
	{
		public DeviceConfigs()
		{
			this.deviceId = string.Empty;
			// config starts null, so check it before reading any ConfigInfo property.
			this.config = null;
		}

		/// <summary>
		/// Starts as empty rather than null.
		/// </summary>
		public string deviceId { get; set; }

        public ConfigInfo config { get; set; }

        /// <summary>
        /// 终端配置。每个属性作为说明：以下属性均可选；不传则不修改！！
        /// 配置实际支持情况与其他系统可能存在差异，以Windows APP 为准
        /// </summary>
        public class ConfigInfo
        {
            /// <summary>
            /// This constructor does not assign enableLightEnhancement, noDisturbInHosting,
            /// showLocalVolume or enableRollDualScreenFull, so they stay null or false. agcenabled,
            /// micfixedgainvalue and enableMeetingsNotify take their property initializers, which
            /// run before this body. On reading, any key the JSON omits keeps the value set here.
            /// </summary>
            public ConfigInfo()
            {
                this.customerExperienceNemo = string.Empty;
                this.customerServiceNemo = string.Empty;
                this.customerServicePhone = string.Empty;
                this.mediaConfig = string.Empty;
                this.audioConfig = string.Empty;
                this.RemoteSDKConfig = string.Empty;
                this.audio_spkpos = string.Empty;
                this.audio_bestmicselect = false;
                this.autoAnswer = string.Empty;
                this.allowNemoNumberCall = string.Empty;
                // enableFecc, enableWhiteboard, enableAEDumper, showCallRecovery,
                // enableCallRecovery, showRecordingIndicator, rcaEchoSuppressDT, state_report and
                // enableWebApi all start true. A missing key therefore leaves them on.
                this.enableFecc = true;
                this.noDisturbIncall = false;
                this.enableWhiteboard = true;
                this.enableAEStreamAliNew = false;
                this.enableAEDumper = true;
                this.showCallRecovery = true;
                this.enableCallRecovery = true;
                this.enableIce = false;
                // Starts at 0. The property comment reads 0 as never entering sleep.
                this.startSleepAfter = 0;
                this.touchScreen = false;
                this.showMainSceneOnly = false;
                this.showRecordingIndicator = true;
                // Starts at 0, which the property comment calls off; the unit is milliseconds.
                this.videoCompensateTime = 0;
                this.enableShowLocalSpeaker = false;
                this.enableHideLocalScreen = false;
                this.enableHideLocalContent = false;
                this.show2DimensionalBarcode = false;
                this.rcaEchoSuppressDT = true;
                this.hdmiEchoSuppressDT = false;
                this.showJoinEntQRCode = false;
                this.state_report = true;
                this.enableWebApi = true;
                // Starts as empty, which is none of the documented values 1, 0 or -1, so readers
                // must handle "" as well.
                this.showConferenceToast = string.Empty;
            }

            /// <summary>
            /// 【暂不支持】客户体验部门 nemo 号。Win没有CX这个入口
            /// </summary>
            public string customerExperienceNemo { get; set; }

            /// <summary>
            /// 客服 nemo 号
            /// </summary>
            public string customerServiceNemo { get; set; }

            /// <summary>
            /// 客服电话
            /// </summary>
            public string customerServicePhone { get; set; }

            /// <summary>
            /// 视频相关配置，详见 2.懒人平台配置 - MediaConfig
            /// </summary>
            public string mediaConfig { get; set; }
            /// <summary>
            /// Capitalized unlike its neighbours. Newtonsoft.Json writes it with this exact casing
            /// and matches it case-insensitively on read.
            /// </summary>
            public string RemoteSDKConfig { get; set; }

            /// <summary>
            /// 是否允许 nemo 号直接拨打
            /// </summary>
            public string allowNemoNumberCall { get; set; }

            /// <summary>
            /// 【暂不支持】自动美颜功能开关
            /// </summary>
            public string enableLightEnhancement { get; set; }


            /// <summary>
            /// 音频相关配置。JSON 格式，详见 2.懒人平台配置 - AudioConfig
            /// </summary>
            public string audioConfig { get; set; }

            /// <summary>
            /// 【暂不支持】不传，或者取 default，为外部扬声器方式；
            /// duck，为底部扬声器方式；force，为强制底部扬声器方式
            /// </summary>
            public string audio_spkpos { get; set; }

            /// <summary>
            /// 【暂不支持】默认配置下发时，开启则收集端侧的相关数据，并且上报给 AE
            /// 服务器，通过该配置可以动态开关客户端参数收集功能
            /// </summary>
            public bool audio_bestmicselect { get; set; }

            /// <summary>
            /// 可选值：always、nosession、never 。从电脑IM窗口中点视频会议邀请图标自动呼入
            /// </summary>
            public string autoAnswer { get; set; }

            /// <summary>
            /// 【暂不支持】备注####分隔
            /// - 强制开启 fecc 功能。
            /// - nemo值定义false为关闭。
            /// </summary>
            public bool enableFecc { get; set; }

            /// <summary>
            /// 会议中打开or关闭勿扰模式；nemo值定义false为关闭；true为开启
            /// </summary>
            public bool noDisturbIncall { get; set; }

            /// <summary>
            /// Has no constructor default, so it is false unless the JSON sets it.
            /// </summary>
            public bool noDisturbInHosting { get; set; }

            /// <summary>
            /// 【暂不支持】是否支持N宫格，注意有电脑端没有“1x1”
            /// </summary>
            public bool enableWhiteboard { get; set; }

            /// <summary>
            /// 【暂不支持】强制开启AE新流程： 0-都关闭  1号-开启会前会中流程  2号-勾上测量流程
            /// </summary>
            public bool enableAEStreamAliNew { get; set; }

            /// <summary>
            /// 会前会中音频流程： 
            ///0-关闭Dumper
            ///1-开启Dumper
            /// </summary>
            public bool enableAEDumper { get; set; }

            /// <summary>
            /// 是否开启会议中断恢复功能
            /// </summary>
            public bool showCallRecovery { get; set; }

            /// <summary>
            /// 重连时是否显示重连提示
            /// </summary>
            public bool enableCallRecovery { get; set; }

            /// <summary>
            /// 强制打开内部网络 ICE 穿墙
            /// </summary>
            public bool enableIce { get; set; }

            /// <summary>
            /// 开机进入sleep时长；备注（NOW指立即进入sleep状态；Never或者0表示永不进入sleep
            /// </summary>
            public int startSleepAfter { get; set; }

            /// <summary>
            /// 【暂不支持】强制开启触摸屏。用于Windows Phone，开启会显示虚拟鼠标。
            /// 应答修改。改为告诉服务器是否为触摸屏
            /// </summary>
            public bool touchScreen { get; set; }

            /// <summary>
            /// 【暂不支持】会议中是否只呈现主会场。 注意所有平台都要支持，mac占不支持
            /// </summary>
            public bool showMainSceneOnly { get; set; }

            /// <summary>
            /// 是否显示“会议正在被录制”指示。
            /// </summary>
            public bool showRecordingIndicator { get; set; }

            /// <summary>
            /// 视频回传延时配置，单位：毫秒，0为不开启。
            /// </summary>
            public int videoCompensateTime { get; set; }

            /// <summary>
            /// 是否总是显示正在讲话的本地会场的小窗口。
            /// </summary>
            public bool enableShowLocalSpeaker { get; set; }

            /// <summary>
            /// 是否隐藏本地会场画面、名字。
            /// </summary>
            public bool enableHideLocalScreen { get; set; }

            /// <summary>
            /// 【暂不支持】是否显示音频大小。
            /// </summary>
            public bool showLocalVolume { get; set; }

            /// <summary>
            /// 是否隐藏本地内容源。
            /// </summary>
            public bool enableHideLocalContent { get; set; }

            /// <summary>
            /// 【暂不支持】是否开启视频会议的双流滚动展示。（注意是“展示”不需要客户端能力）
            /// </summary>
            public bool enableRollDualScreenFull { get; set; }

            /// <summary>
            /// 电脑入会设置中是否显示二维码快速入会的选项。
            /// </summary>
            public bool show2DimensionalBarcode { get; set; }

            /// <summary>
            /// 语音控制设备时，过滤来自电脑端麒麟发声卡上行的播放音频。
            /// </summary>
            public bool rcaEchoSuppressDT { get; set; }

            /// <summary>
            /// 语音控制设备时，过滤来自 HDMI 的内置发声卡上行的播放音频。
            /// </summary>
            public bool hdmiEchoSuppressDT { get; set; }

            /// <summary>
            /// 入会页是否显示“点此允许应用打开”企业入会二维码图片
            /// </summary>
            public bool showJoinEntQRCode { get; set; }

            /// <summary>
            /// 是否上报 stateReport        
            /// </summary>
            public bool state_report { get; set; }

            /// <summary>
            /// 【暂不支持】是否开启 webAPI 服务，支持被同一个局域网内的第三方软件通过
            /// webAPI 的方式控制设备。
            /// </summary>
            public bool enableWebApi { get; set; }

            /// <summary>
            /// 工作台通话中小窗功能开发包含两个配置；
            /// 其一，开启或者关闭通话中小窗口功能；
            /// 其二，是否自动弹出小窗口。
            /// showConferenceToast 配置 1 开启；0 默认；-1 关闭  客户端需要将 SDK 配置的"-1"处理为"0"
            /// </summary>
            public string showConferenceToast { get; set; }

            /// <summary>
		    /// AGC，自动音量调节：默认（SDK的默认值 false）。
            /// enable_agc  Nemo值：缺省，ture，false
		    /// </summary>
            public bool agcenabled {get; set;} = false;

            /// <summary>
            /// 关闭自动增益(agc)时即agcenabled为false时生效 micfixedgainvalue 是固定增益值，SDK范围（0-31），如果下发参数之外的会按照0处理，SDK默认值为0
            /// </summary>
            public int micfixedgainvalue {get; set;} = 0;

            /// <summary>
            /// 会议通知开关，默认开启。
            /// </summary>
            public bool enableMeetingsNotify { get; set; } = true;
        }
	}
}
