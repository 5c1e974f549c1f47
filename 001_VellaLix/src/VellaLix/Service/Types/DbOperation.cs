/*
 * Plain data records for settings and state the client keeps: proxy, scheduled meeting, local and
 * app settings, contacts, camera, customer, server address, auto-recall, room configuration, login
 * and video parameters. Most are public fields or auto-properties with defaults and no logic.
 * DBAddressInfo updates its display address from the server address setter and defines equality on
 * address and ports. DBAutoRecallInfo decides whether a dropped call may be redialed and writes
 * itself back through the Nemo service on reset, and DBNemoRoomConfig compares, clones and logs
 * itself through JSON text. Some defaults call ServerManager.GetManager() or
 * DateTimeUtil.CurrentTimeStamp(), so building those types reads that state at construction time.
 */
using System;
using System.Collections.Generic;
using VellaLix.Utils;
using VellaLix.Utils.Common;
using System.Runtime.Serialization;
using log4net;
using Newtonsoft.Json;
using System.Timers;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// Proxy settings as public fields; the port fields start at nonzero values (3128 for HTTP,
    /// 5000 for UDP and SOCKS5) even while the matching type fields are 0.
    /// </summary>
    public class DBProxyInfo
    {
        //(暂时不使用，预留)代理类型，1为http手动设置 2 为自动匹配
        public int type = 0;
        //代理域名
        public string host = "";
        //代理域名的端口
        public int port = 3128;
        /// <summary>
        /// 预留，暂时不使用
        /// </summary>
        public int udpType = 0;
        /// <summary>
        /// 预留，暂时不使用
        /// </summary>
        public string udpHost = "";
        /// <summary>
        /// 预留，暂时不使用
        /// </summary>
        public int udpPort = 5000;

        /// <summary>
        /// 1表示sock5 手动设置代理，2表示sock5 自动匹配
        /// </summary>
        public int socks5Type = 0;
        /// <summary>
        /// The SOCKS5 host and port are stored apart from the HTTP host and port, so both proxy
        /// kinds can hold values at once.
        /// </summary>
        public string socks5Host = "";
        public int socks5Port = 5000;

        /// <summary>
        /// 代理认证的用户名和密码
        /// </summary>
        public string username = "";
        public string password = "";

        /// <summary>
        /// 代理认证是否选中
        /// </summary>
        public int authChecked = 0;

        /// <summary>
        /// 实现的优先级：(1.http代理+http端口) >（2.sock5代理+sock5端口）
        /// </summary>
        /// 
        /// <summary>
        /// 只是用于代理页面某一项下面的记录上一次在输入框里的保存的代理域名
        /// </summary>
        public string displayName = "";


        /// <summary>
        /// Named values for type and socks5Type: 0 none, 1 manual, 2 automatic. Being static
        /// readonly rather than const, they cannot serve as switch case labels.
        /// </summary>
        public static readonly int ProxyTypeNone = 0;
        public static readonly int ProxyTypeManualSetting = 1;
        public static readonly int ProxyTypeAutoSystem = 2;

        /// <summary>
        /// 输出拼接json字符串
        /// </summary>
        /// <returns></returns>
        override public string ToString()
        {
            // Builds JSON-shaped text by concatenating the fields in declaration order, with
            // numbers bare and strings inside quotes; authChecked is the one integer written
            // inside quotes.
            return "{\"type\":" + type + ", \"host\":\"" + host + "\", \"port\":" + port + ", \"udpType\":" + udpType + ", \"udpHost\":\"" + udpHost + "\", \"udpPort\":" + udpPort
                + ",\"socks5Type\":" + socks5Type + ",\"socks5Host\":\"" + socks5Host + "\",\"socks5Port\":" + socks5Port + ",\"username\":\"" + username + "\",\"password\":\"" + password + "\",\"authChecked\":\"" + authChecked + "\",\"displayName\":\"" + displayName
                + "\"}";
        }
    }

    /// <summary>
    /// One scheduled or instant meeting. Times are longs with 0 when unset, periodIndex starts at
    /// -1, and type starts at 1, so a new record counts as scheduled rather than instant by the
    /// type comment.
    /// </summary>
    public class DBScheduleInfo
    {
        /// <summary>
        /// 会议ID
        /// </summary>
        public string id = "";

        /// <summary>
        /// 预约会议开始时间
        /// </summary>
        public long startTime = 0;

        /// <summary>
        /// 预约会议结束时间
        /// </summary>
        public long endTime = 0;

        /// <summary>
        /// 预约会议的标题
        /// </summary>
        public string title = "";

        /// <summary>
        /// //预约会议地点
        /// </summary>
        public string address = "";

        /// <summary>
        /// 预约会议详情
        /// </summary>
        public string details = "";

        /// <summary>
        /// 创建预约会议的人
        /// </summary>
        public long owner = 0;

        /// <summary>
        /// 创建预约会议的人名称
        /// </summary>
        public string ownerName = "";

        /// <summary>
        /// 创建预约会议的人头像
        /// </summary>
        public string ownerAvatar = "";

        /// <summary>
        /// 是否自动邀请
        /// </summary>
        public int autoInvite = 0;

        /// <summary>
        /// 会议号
        /// </summary>
        public string conferenceNumber = "";

        /// <summary>
        /// 预约会议创建时间
        /// </summary>
        public long createTime = 0;

        /// <summary>
        /// 0表示当前预约会议
        /// </summary>
        public int week = 0;

        /// <summary>
        /// 预约会议的密码
        /// </summary>
        public string password = "";

        /// <summary>
        /// 预约会议的参会人员
        /// </summary>
        public string participants = "";

        /// <summary>
        /// 周期性预约的开始时间
        /// </summary>
        public string beginDay = "";

        /// <summary>
        /// 周期性预约的结束时间
        /// </summary>
        public string endDay = "";

        /// <summary>
        /// 周期性预约的预约地点
        /// </summary>
        public string yearWeek = "";

        /// <summary>
        /// 周期性预约会议
        /// </summary>
        public int dayOfWeek = 0;

        /// <summary>
        /// 预约会议类型
        /// </summary>
        public int meetingType = 0;

        /// <summary>
        /// 周期性会议连接
        /// </summary>
        public string periodDetail = "";

        /// <summary>
        /// 周期性会议中的第一次Item
        /// </summary>
        public int periodIndex = -1;

        /// <summary>
        /// 预约或即时会议标识
        /// 0：即时会议  1：预约会议
        /// </summary>
        public int type = 1;

        /// <summary>
        /// Like every other string in this class, liveUrl starts empty, so no field of a fresh
        /// instance is null.
        /// </summary>
        public string liveUrl = string.Empty;
    }

    /// <summary>
    /// Constant prefixes named after LocalSetting, account status and LocalAppSetting; as consts,
    /// their values are compiled into any code that references them.
    /// </summary>
    public class CommonStringTable
    {
        public const string PrefixLocalSetting = "LocalSetting_";
        public const string PrefixAccountStatus = "AccountStatus_";
        public const string PrefixLocalAppSetting = "LocalAppSetting_";
    }
    /// <summary>
    /// Per-account flags and timestamps keyed by account, held as public fields.
    /// </summary>
    public class LocalSetting
    {
        /// <summary>
        /// Returns a new instance on each call, so changing one default object never affects
        /// another; its call timestamp field holds the time of this call.
        /// </summary>
        public static LocalSetting DefaultSetting()
        {
            LocalSetting defaultSetting = new LocalSetting();
            return defaultSetting;
        }

        /// <summary>
        /// 本地账号，用作key
        /// </summary>
        public string account = string.Empty;

        /// <summary>
        /// 呼叫时改为入会时，关闭摄像头
        /// </summary>
        [Obsolete("请使用LocalAppSetting.DefaultMicCameraConfig.IsSettingDisableMic")]
        public bool isCallDisableCamera = false;

        /// <summary>
        /// 呼叫时改为入会时，关闭麦克风
        /// </summary>
        [Obsolete]
        public bool isCallDisableMicrophone = false;

        /// <summary>
        /// 呼叫时改为入会时，是否提示过摄麦克风状态
        /// </summary>
        [Obsolete]
        public bool isCallHintedCloseCameraOrMic = false;

        /// <summary>
        /// 是否已提示过密码即将过期
        /// </summary>
        public bool isPasswordWillExpireHinted = false;
        /// <summary>
        /// 密码即将过期，用户选择"不要提示"，即不再提示
        /// </summary>
        public bool isNotHintPwdWillExpireChecked = false;
        /// <summary>
        /// 把收到的700 和800错误处理
        /// </summary>
        public bool isNeedHandlePwdExpire = false;

        /// <summary>
        /// The only property in the class. LastUpdateMakeCallBaseInfoTime below is stamped with
        /// DateTimeUtil.CurrentTimeStamp() when the object is built, while
        /// lastCheckPwdWillExpireTime starts at 0.
        /// </summary>
        public bool hideMiniWindowInSharing { get; set; } = false;

        /// <summary>
        /// 上一次的时间戳
        /// </summary>
        public long LastUpdateMakeCallBaseInfoTime = DateTimeUtil.CurrentTimeStamp();
        /// <summary>
        /// 上一次检查密码即将过期的时间
        /// </summary>
        public long lastCheckPwdWillExpireTime = 0;

        /// <summary>
        /// 人脸设置
        /// </summary>
        public byte mFaceDetectSetting = 0;

        /// <summary>
        /// 流萤模式
        /// </summary>
        public bool EnableFluentMode = false;

        /// <summary>
        /// 是否开启共享声音
        /// </summary>
        public bool EnableShareAudio = false;
    }

    /// <summary>
    /// Per-account app settings. DefaultMicCameraConfig is created along with each instance, so it
    /// is non-null unless later assigned null, and its LastHintSetTime is stamped at that moment.
    /// </summary>
    public class LocalAppSetting
    {
        /// <summary>
        /// 本地账号，用作key
        /// </summary>
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// 预约默认开关
        /// </summary>
        public DefaultMicCameraConfig DefaultMicCameraConfig { get; set; } = new DefaultMicCameraConfig();
    }

    /// <summary>
    /// 入会默认开关摄麦配置
    /// </summary>
    public class DefaultMicCameraConfig
    {

        /// <summary>
        /// 设置入会关闭麦克风。
        /// true：入会关闭麦克风
        /// false：入会不关闭麦克风
        /// </summary>
        public bool IsSettingDisableMic { get; set; } = false;

        /// <summary>
        /// 设置入会关闭摄。
        /// true：入会关闭摄像头
        /// false：入会不关闭摄像头
        /// </summary>
        public bool IsSettingDisableCamera { get; set; } = false;

        /// <summary>
        /// 是否入会中调整了摄麦关闭状态
        /// </summary>
        public bool IsUserChangedSetting { get; set; } = false;

        /// <summary>
        /// 是否已经对旧的呼出前的摄麦和一键入会配置进行合并
        /// </summary>
        public bool IsMergeOldSetting { get; set; } = false;

        /// <summary>
        /// 入会前是否已经提示过，正在入会中
        /// </summary>
        public bool IsShownSetDefaultBeforeMeeting { get; set; } = false;

        /// <summary>
        /// 出会后是否已经提示过，入会中修改过，摄麦关闭状态
        /// </summary>
        public bool IsShownSetDefaultAfterMeeting { get; set; } = false;

        /// <summary>
        /// 上次弹框推荐设置时间戳
        /// </summary>
        public long LastHintSetTime { get; set; } = VellaLix.Utils.Common.DateTimeUtil.CurrentTimeStamp();

        /// <summary>
        /// 当天入会中，修改摄麦开关次数，用于判断是否判断选择默认设置
        /// </summary>
        public int CountOfUserChangeWhenJoinMeetingToday { get; set; } = 0;

        /// <summary>
        /// 摄像预览翻转
        /// </summary>
        public bool LocalVideoPreviewFlipping { get; set; } = true;
    }

    /// <summary>
    /// Current user name plus the chosen audio input, audio output and video device ids, all empty
    /// by default.
    /// </summary>
    public class DBAppSettingsInfo
    {
        /// <summary>
        /// 用户账号
        /// </summary>
        public string userId = string.Empty;
        /// <summary>
        /// 当前登录用户使用名称(网页上登录的话，第一次登录使用账户名称，第二次使用真正昵称)
        /// 手机用户 昵称 /号码（+86）/账号名称
        /// </summary>
        public string displayName = string.Empty;
        /// <summary>
        /// 输入设备ID
        /// </summary>
        public string audioInID = string.Empty;
        /// <summary>
        /// 输出设备ID
        /// </summary>
        public string audioOutID = string.Empty;
        /// <summary>
        /// 视频设备ID
        /// </summary>
        public string videoInID = string.Empty;
    }
    
    /// <summary>
    /// A stored contact entry whose string fields start empty.
    /// </summary>
    public class DBEnterpriseContactInfo
    {
        /// <summary>
        /// uPlus1-4使用
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// uid用于区分是否是同一个人
        /// </summary>
        public string uId = string.Empty;
        /// <summary>
        /// 电话号码
        /// </summary>
        public string number = string.Empty;
        /// <summary>
        /// 收藏联系人昵称或备注名
        /// </summary>
        public string name = string.Empty;
        /// <summary>
        /// 收藏联系人 身份
        /// </summary>
        public string url = string.Empty;
        /// <summary>
        /// 收藏联系人 标识
        /// 系统联系人: entDevType*
        /// 收藏: fmsDevType*
        /// 好友联系人: frsDevType*
        /// 群组联系人: gpsDevType*
        /// </summary>
        public string deviceType = string.Empty;

        /// <summary>
        /// Leaves every field at its empty-string default.
        /// </summary>
        public DBEnterpriseContactInfo()
        { }
        /// <summary>
        /// A null UId, Number, Name or Url becomes an empty string, but Id and DeviceType are
        /// stored as given, so those two can be null after this constructor.
        /// </summary>
        public DBEnterpriseContactInfo(string Id, string UId, string Number, string Name, string Url, string DeviceType)
        {
            id = Id;
            uId = UId == null ? string.Empty : UId;
            number = Number == null ? string.Empty : Number;
            name = Name == null ? string.Empty : Name;
            url = Url == null? string.Empty : Url;
            deviceType = DeviceType;
        }
    }

    /// <summary>
    /// Pairs a user id and an enterprise id with an integer vs that starts at 0.
    /// </summary>
    public class EnterpriseContactVersion
    {
        public string userID = string.Empty;
        public string enterpriseId = string.Empty;
        public int vs = 0;
    }

    /// <summary>
    /// No initializers, so both strings start null and mIsPrimaryCamera starts false.
    /// </summary>
    public class DBCameraAutoSwitchInfo
    {
        public string mCameraLocation;
        public bool mIsPrimaryCamera;
        public string mCameraName;
    }
    /// <summary>
    /// One camera preset: pan, tilt and zoom positions, all 0 by default, plus an image path that
    /// starts empty.
    /// </summary>
    public class DBCameraPresetInfo
    {
        public string ToString()
        {
            return "DBCameraPresetInfo, Pan:" + this.mCameraPanPos + ", Tilt: " + this.mCameraTiltPos + ", zoom: " + this.mCameraZoomPos;
        }
        public int mCameraPanPos = 0;
        public int mCameraTiltPos = 0;
        public int mCameraZoomPos = 0;
        public string mCurPosImageCapturePath = string.Empty;

    }
    /// <summary>
    /// Camera image parameters for one camera key, with value-based Clone and Equals.
    /// </summary>
    public class DBCameraParamSettingInfo
    {
        /// <summary>
        /// Copies all eight fields into a new instance; every field is a value type or a string, so
        /// the copy shares no mutable state with its source.
        /// </summary>
        public DBCameraParamSettingInfo Clone()
        {
            DBCameraParamSettingInfo ret = new DBCameraParamSettingInfo();

            ret.mCameraKeyId = this.mCameraKeyId;
            ret.mSaturation = this.mSaturation;
            ret.mChroma = this.mChroma;
            ret.mBrightness = this.mBrightness;
            ret.mBrightnessCap = this.mBrightnessCap;
            ret.mContrast = this.mContrast;
            ret.mAcutance = this.mAcutance;
            ret.mFlipVertical = this.mFlipVertical;

            return ret;
        }
        /// <summary>
        /// Compares the same eight fields Clone copies, using string equality for mCameraKeyId, so
        /// a copy made by Clone compares equal to its source until either one changes.
        /// </summary>
        public Boolean Equals(DBCameraParamSettingInfo config)
        {
            return
                config.mCameraKeyId == this.mCameraKeyId &&
                config.mSaturation == this.mSaturation &&
                config.mChroma == this.mChroma &&
                config.mBrightness == this.mBrightness &&
                config.mBrightnessCap == this.mBrightnessCap &&
                config.mContrast == this.mContrast &&
                config.mAcutance == this.mAcutance &&
                config.mFlipVertical == this.mFlipVertical;
        }
        /// <summary>
        /// Formats the fields as name: value pairs for logging.
        /// </summary>
        public override String ToString()
        {
            return "mCameraKeyId: " + this.mCameraKeyId + ", mSaturation: " + this.mSaturation + ", mChroma: " + this.mChroma
                + ", mBrightness: " + this.mBrightness + ", mBrightnessCap: " + this.mBrightnessCap + ", mAcutance: " + this.mAcutance
                 + ", mFlipVertical: " + this.mFlipVertical;
        }
        /// <summary>
        /// mCameraKeyId is the only string; the other settings are ints plus the mFlipVertical
        /// flag, all zero or false by default.
        /// </summary>
        public string mCameraKeyId = string.Empty;
        public int mSaturation = 0; //饱和度
        public int mChroma = 0;     //色度
        public int mBrightness = 0;     //亮度
        public int mBrightnessCap = 0;  
        public int mContrast = 0;   //对比度
        public int mAcutance = 0;   //锐度
        public bool mFlipVertical = false;  //上下对调
    }
    /// <summary>
    /// Customer-level display and startup options. The "4X4" layout default agrees with
    /// mMaxLayoutRow 4, and dmDisplayFrequency starts at 60.
    /// </summary>
    public class DBCustomerInfo
    {
        public string mCustomerTitle = string.Empty;

        /// <summary>
        /// 最大显示能力，指沙发终端可同时看到多少个屏幕
        /// 0 表示无限，默认为无限
        /// </summary>
        public int mMaxDisplayScreen = 0;

        /// <summary>
        /// 最大显示行数，4就是最大4行4列，9就是最大3行3列
        /// </summary>
        public int mMaxLayoutRow = 4;

        /// <summary>
        /// 自定义服务器地址
        /// </summary>
        public string mServerAddress = string.Empty;

        /// <summary>
        /// 本地视频能力
        /// </summary>
        public string mMaxCodecVideoRes4Touch = "Auto";

        /// <summary>
        /// 显示屏幕数量与窗口相对位置
        /// </summary>
        public string mLayoutmodeCount = "4X4";

        /// <summary>
        /// 开机后是否登录、自动运行进程
        /// </summary>
        public bool mHideRunAfterReboot = false;

        /// <summary>
        /// 显示logo
        /// </summary>
        public bool mShowLogo = true;

        /// <summary>
        /// 是否已经显示二维码优化页面
        /// </summary>
        public bool haveShowQR = false;
        /// <summary>
        /// 是否已经弹出过隐私策略页面
        /// </summary>
        public bool haveShowedPrivacyPolicy = false;

        /// <summary>
        /// 隔行扫描
        /// </summary>
        public bool dmDisplayInterlaced = false;
        /// <summary>
        /// 显示频率
        /// </summary>
        public int dmDisplayFrequency = 60;
    }

    /// <summary>
    /// QR login state. The two bool auto-properties start false and tickets is null until assigned;
    /// haveShowQR and haveLogout are plain fields that also start false.
    /// </summary>
    public class DBQRloginConfig
    {
        public bool isScanLoginMode { get; set; }
        public bool autoLogin { get; set; }
        public ScanLoginTickets tickets { get; set; }

        public bool haveShowQR = false;
        public bool haveLogout = false;
    }

    /// <summary>
    /// Server address record serialized as a data contract; only members marked DataMember take
    /// part, so the logger and the private backing fields are not written directly.
    /// </summary>
    [DataContract]
    public class DBAddressInfo : IEquatable<DBAddressInfo>
    {
        static ILog log = LogManager.GetLogger(typeof(DBAddressInfo).Name);
        /// <summary>
        /// Order 0 puts this flag ahead of mServerAddress (Order 2), so when members are read in
        /// order, the server address setter below already sees whether the user assigned the
        /// domain.
        /// </summary>
        [DataMember(Order = 0)]
        public bool isUserAssignDomain { get; set; } = false;

        /// <summary>
        /// Evaluated each time an instance is built, so constructing DBAddressInfo calls
        /// ServerManager.GetManager().
        /// </summary>
        string displayAddress = ServerManager.GetManager().GetBusinessHost();
        [DataMember(Order = 1)]
        public string mDisplayAddress
        {
            get
            {
                return displayAddress;
            }
            set
            {
                // This setter only stores the value; the display address changes as a side effect
                // only in the mServerAddress setter.
                displayAddress = value;
            }
        }

        /// <summary>
        /// The default is one of the two built-in host names that isInDefaultPartition recognizes,
        /// so a new instance starts in the default partition.
        /// </summary>
        string serverAddress = "cloud.torrera.com";
        [DataMember(Order = 2)]
        public string mServerAddress
        {
            get
            {
                return serverAddress;
            }
            set
            {
                // The value is stored first, so the checks below read it back through the getter.
                serverAddress = value;
                // Checks run only for a non-null value, and the host test uses ToLower, so a
                // differently cased default host still matches. The display address is reloaded
                // from GetBusinessHost only when the address is a default host, the user has not
                // assigned the domain, and IsPrdEnv is true; otherwise it keeps its previous
                // value.
                if(value != null)
                {
                    if (mServerAddress.ToLower().Equals("cloud.torrera.com") ||
                        mServerAddress.ToLower().Equals("education.torrera.com"))
                    {
                        if (!isUserAssignDomain)
                        {
                            if (ServerManager.GetManager().IsPrdEnv)
                            {
                                mDisplayAddress = ServerManager.GetManager().GetBusinessHost();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The two ports take part in equality and hashing together with mServerAddress.
        /// </summary>
        [DataMember(Order = 3)]
        public int mHttpPort = 80;

        [DataMember(Order = 4)]
        public int mHttpsPort = 443;

        /// <summary>
        /// Serialized, but Equals and GetHashCode ignore it, just as they ignore the display
        /// address and isUserAssignDomain.
        /// </summary>
        [DataMember(Order = 5)]
        public bool hadReplaceDomain = false;

        /// <summary>
        /// Read-only and derived from mServerAddress using the same case-insensitive host test as
        /// the setter.
        /// </summary>
        [DataMember(Order = 6)]
        public bool isInDefaultPartition
        {
            get
            {
                return mServerAddress.ToLower().Equals("cloud.torrera.com") ||
                    mServerAddress.ToLower().Equals("education.torrera.com");
            }
        }
        public override string ToString()
        {
            // Shows only the three values that equality uses, not the display address or the
            // flags.
            return string.Format("mServerAddress:{0},mHttpPort:{1},mHttpsPort:{2}", mServerAddress, mHttpPort, mHttpsPort);
        }

        /// <summary>
        /// Two nulls or the same reference count as equal and exactly one null as unequal before
        /// Equals is reached; the object casts keep the null checks from calling this operator
        /// again.
        /// </summary>
        public static bool operator ==(DBAddressInfo info1, DBAddressInfo info2)
        {
            if (ReferenceEquals(info1, info2))
                return true;
            if (((object)info1 == null) || ((object)info2 == null))
                return false;

            return info1.Equals(info2);
        }

        public static bool operator !=(DBAddressInfo info1, DBAddressInfo info2)
        {
            return !(info1 == info2);
        }

        /// <summary>
        /// object.Equals()方法的重载
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(object other)
        {
            if (other == null)
                return false;

            // Reference and type checks run before any field comparison; an object of another type
            // returns false.
            if (ReferenceEquals(this, other))
                return true;

            DBAddressInfo NewVar = other as DBAddressInfo;
            if (NewVar == null)
            {
                return false;
            }

            // Compares the address with case-sensitive string Equals, so two addresses differing
            // only in case are unequal here even though isInDefaultPartition treats them alike.
            return this.mServerAddress.Equals(NewVar.mServerAddress) &&
             this.mHttpPort.Equals(NewVar.mHttpPort) &&
             this.mHttpsPort.Equals(NewVar.mHttpsPort);
        }
        /// <summary>
        /// Typed IEquatable version with the same rules as the object overload, so generic
        /// collections can compare without a cast.
        /// </summary>
        public bool Equals(DBAddressInfo other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return this.mServerAddress.Equals(other.mServerAddress) &&
             this.mHttpPort.Equals(other.mHttpPort) &&
             this.mHttpsPort.Equals(other.mHttpsPort);
        }
        /// <summary>
        /// Combines the three fields Equals compares, so equal instances hash alike. With address
        /// hash h and ports 80 and 443 (an int hashes to itself), i = ((17*23 + h)*23 + 80)*23 +
        /// 443 = ((391 + h)*23 + 80)*23 + 443, wrapping on overflow in the default unchecked
        /// context.
        /// </summary>
        public override int GetHashCode()
        {
            int i = 17;
            i = i * 23 + mServerAddress.GetHashCode();
            i = i * 23 + mHttpPort.GetHashCode();
            i = i * 23 + mHttpsPort.GetHashCode();
            return i;
        }

    }

    /// <summary>
    /// State for rejoining a meeting after a dropped call; CanRunReCall reads it, and Reset clears
    /// it and persists the result.
    /// </summary>
    public class DBAutoRecallInfo
    {
        //如果是待机状态下拔掉电源，药房没有关机，所以按照现有机制，会再次回复呼叫
        //在应用进程启动时，设置为false，  或者做一次清除
        public void Reset()
        {
            // Clears the call and meeting fields but keeps mIsOpened and mIsShowUI, so the feature
            // stays switched on after a reset; mCallType goes back to -1, its initial value.
            this.mCurrentUser = string.Empty;
            this.mRetryCount = 0;
            this.mVcNumber = string.Empty;
            this.mLastIncallTime = 0;
            // default of the enum is its zero value, the same value the field initializer uses.
            this.mCallState = default(WinXYSDK.CallStateManaged);
            this.mDisconnectReason = string.Empty;
            this.mRecoveryingCall = false;
            this.mLiveInfoJson = string.Empty;
            this.mAudioMute = false;
            this.mVideoMute = false;
            this.mCallType = -1;
            // Logs the cleared state as JSON, then writes it through the Nemo service; the
            // null-conditional call skips the write when getNemoService() returns null.
            Log.Info("update auto recall info for reset:" + JsonUtil.toJson(this));
            NemoServiceFactory.getNemoService()?.dbUpdateAutoRecallInfo(this);
        }

        /// <summary>
        /// Matches only these two exact strings; any other text, a different case or extra spaces
        /// gives false.
        /// </summary>
        public static Boolean IsReCallReason(string reason)
        {
            return reason == "SIG:499" || reason == "SIG:496";
        }
        /// <summary>
        /// All parts must hold: no recovery running, the feature opened, fewer than 5 retries, a
        /// meeting number present, and the call either disconnecting or over with a recall reason.
        /// With mRetryCount 4, mVcNumber set and CallStateOver with "SIG:496", the result is true;
        /// a retry count of 5, or CallStateOver with any other reason, gives false.
        /// </summary>
        public Boolean CanRunReCall()
        {
            return !mRecoveryingCall
                && mIsOpened
                && mRetryCount < 5
                && !string.IsNullOrEmpty(mVcNumber)
                && (mCallState == WinXYSDK.CallStateManaged.CallStateDisconnecting
                || (mCallState == WinXYSDK.CallStateManaged.CallStateOver && IsReCallReason(mDisconnectReason)));
        }
        /// <summary>
        /// 当前用户，标准固定为账号，不允许使用其他属性，避免新老模式的区别
        /// </summary>
        public string mCurrentUser = string.Empty;

        /// <summary>
        /// 是否开启自动重联功能
        /// </summary>
        public Boolean mIsOpened = false;

        /// <summary>
        /// 是否重进会议界面，呼虎呼虎纯2C不会被遣返，此值不需要在redis中操作
        /// </summary>
        public Boolean mIsShowUI = false;

        /// <summary>
        /// 被踢，被到  断线，被拔掉网线，3个原因，最多支持重联5次
        /// </summary>
        public int mRetryCount = 0;
        /// <summary>
        /// 重联过程中，会议的静音状态，恢复到此状态
        /// </summary>
        public Boolean mAudioMute = false;
        /// <summary>
        /// 重联过程中，会议的视频状态，恢复到此状态
        /// </summary>
        public Boolean mVideoMute = false;

        //以下为会议信息
        /// <summary>
        /// 会议号，必有项
        /// </summary>
        public string mVcNumber = string.Empty;
        /// <summary>
        /// 入会的时刻
        /// </summary>
        public long mLastIncallTime = 0;
        
        /// <summary>
        /// 断线时的信令状态
        /// </summary>
        public WinXYSDK.CallStateManaged mCallState = default(WinXYSDK.CallStateManaged);
        /// <summary>
        /// 断线时的原因
        /// </summary>
        public string mDisconnectReason = string.Empty;
        /// <summary>
        /// 更改为重联状态，实际状态为join=0,join=1,setup is success 3个状态
        /// </summary>
        public Boolean mRecoveryingCall = false;

        /// <summary>
        /// 直播会议的信息
        /// </summary>
        public string mLiveInfoJson = string.Empty;

        /// <summary>
        /// 执行呼叫的类型
        /// </summary>
        public int mCallType = -1;

        private static ILog Log = LogManager.GetLogger("DBAddressInfo");
    }

    public class DBServerRouteItem
    {
        public string mLocation;
        public string mSiteCode;
    }
    public class DBServerRouteConfig
    {
        /// <summary>
        /// Starts empty rather than null, so lookups and inserts work on a fresh instance.
        /// </summary>
        public Dictionary<string, string> mUserSelectedSiteCode = new Dictionary<string, string>();
    }

    /// <summary>
    /// Device room configuration with defaults for most fields; equality, cloning and logging all
    /// go through JSON text of the whole object.
    /// </summary>
    public class DBNemoRoomConfig
    {
        /// <summary>
        /// 当数据库中是""字符串时，表示第一次读数据库的serialnumber，底层尚未对版子做初始化操作，使用此值来表示，以免被逻辑认错此值为设置值
        /// </summary>
        public const string DefaultSerialNumber = "";
        public const string DefaultDevName = "";
        /// <summary>
        /// 用户以设置为传入camera devid的组合，Default表示系统默认，
        /// </summary>

        /// <summary>
        /// 字幕设置
        /// </summary>
        public string mVidDisplayNameFontFamily;
        /// <summary>
        /// These caption color strings start null and the alpha starts at 0, unlike most strings in
        /// this class, which start empty.
        /// </summary>
        public string mVidDisplayNameFontForeRGB;
        public string mVidDisplayNameFontBackRGB;
        public double mVidDisplayNameFontAlpha;
        public string mSerialNumber = DefaultSerialNumber;
        public string mDeviceName = DefaultDevName;
        public string mDeviceNumber = string.Empty;
        public string mSwVersion = "1.0";
        public string mHwVersion = "1.0";
        public string mServerAddress = string.Empty;
        public string mVideoInputDev = string.Empty;
        public string mAudioInputDev = string.Empty;
        public string mAudioOutputDev = string.Empty;
        public string mLanguage = string.Empty;
        public int mAutoAnswer = 0;
        /// <summary>
        /// DHCP defaults on, and the static address, gateway and DNS fields start empty.
        /// </summary>
        public Boolean mIsDhcp = true;
        public string mIpAddress = string.Empty;
        public string mGateway = string.Empty;
        public int mSubMask = 32;
        public string mDns1 = string.Empty;
        public string mDns2 = string.Empty;
        public int mVolmueValue = 50;
        public Boolean mOOBFlag = true;
        public string mHwModel = "ME80";
        public string mVendorNo = "0000";
        public int mCameraAutoSwitchFlag = 0;
        public Boolean mDotDisturbIncall = false;
        public Boolean mFeccControlOpened = true;
        /// <summary>
        /// The four screen offsets start at 0, and ResetScreenOffset puts them back there.
        /// </summary>
        public int mScreenoffset_left = 0;
        public int mScreenoffset_top = 0;
        public int mScreenoffset_width = 0;
        public int mScreenoffset_height = 0;
        //显示模式
        public string mLayoutmodeCount = "4X4";
        public int mLayoutBaseMode = 1;
        /// <summary>
        /// HTTP proxy fields that mirror DBProxyInfo's host and port, with the same 3128 port
        /// default.
        /// </summary>
        public Boolean mIsProxySet = false;
        public string mProxyDomain = string.Empty;
        public int mProxyPort = 3128;
        public string mProxyAuthMode = string.Empty;
        /// <summary>
        /// udp转发开关true打开false关闭
        /// </summary>
        public Boolean mIsUdpForwardSet = false;
        /// <summary>
        /// 字符串形式的udp代理域名，用于判断用户是否重新输入代理域名
        /// </summary>
        public string mForwardDomain = string.Empty;
        /// <summary>
        /// Defaults to 5000, the same as DBProxyInfo.udpPort.
        /// </summary>
        public int mForwarPort = 5000;
        /// <summary>
        /// uPlus3硬件DVI头选择，默认为"DVI_AUTO"
        /// </summary>
        public string mDVIorVGA = "DVI_AUTO";
        /// <summary>
        /// 将MainWindow以及CompositeScreen移动到此屏幕播放 -1表示不做屏幕切换
        /// </summary>
        public int mMainWindowScreenIndex = 0;
        /// <summary>
        //是否支持touch屏   
        public Boolean mMEHardSupportTouch = false;
        public Boolean mSoftKeyboradOpen = false;
        /// <summary>
        /// 开机自动运行客户端进程
        /// </summary>
        public Boolean mStartupOnReboot = false;
        public Boolean mEnabledAEDumper = true;
        public Boolean mLocalViewMirror = false;
        public int mSysSleepTime = 15;
        public int mScreenSaversTime = 5;
        /// <summary>
        /// 在终端开启4K测试，用于安静弄清究竟是ramdisk的原因，还是4K的原因
        /// </summary>
        public Boolean mOpen4KTest = false;
        /// <summary>
        /// 一路EC开关
        /// </summary>
        public Boolean mInput1ECEnable = true;

        /// <summary>
        /// 一路音乐开关
        /// </summary>
        public Boolean mInput1MusicEnable = false;
        /// <summary>
        /// 二路输入输送开关，开启时支持用户在两路代码之间自由切换，关闭时，强制mixMode,HDMI只能是音乐。视频端只能DVI上行
        /// </summary>
        public Boolean mInput2Open = false;
        /// <summary>
        /// 二路作为音乐路
        /// </summary>
        public Boolean mInput2MusicEnable = true;
        /// <summary>
        /// 上传到对端进行混音，关闭的话，此终端进行混音  input2开关处于关闭下，同时input1音乐关闭，市话混流功能才可以开启
        /// </summary>
        public Boolean mInput2MixOutput = false;

        /// <summary>
        /// 一键客服，nemo账号
        /// </summary> 
        public string mCustomerExperienceNemo = string.Empty;

        /// <summary>
        /// 客服中心nemo账号
        /// </summary>
        public string mCustomerServiceNemo = string.Empty;

        /// <summary>
        /// 客服中心电话
        /// </summary>
        public string mCustomerServicePhone = string.Empty;
        /// <summary>
        /// 会议被录像后，会议底部提示
        /// </summary>
        public Boolean mRecordingNotify = true;
        /// <summary>
        /// 微热点ap密码
        /// </summary>
        public string mAPPassword = string.Empty;
        /// <summary>
        /// 微热点ap是否开启
        /// </summary>
        public Boolean mAPIsOpened = true;

        /// <summary>
        /// 设置sock5代理是否选中
        /// </summary>
        public Boolean mIsSocks5ProxySet = false;

        /// <summary>
        /// 字符串形式的sock5代理域名，用于判断用户是否重新输入代理域名
        /// </summary>
        public string mSock5ProxyDomain = string.Empty;

        /// <summary>
        /// sock5代理端口
        /// </summary>
        public int mSock5ProxyPort = 5000;

        /// <summary>
        /// 代理认证的用户认证
        /// </summary>
        public string mSock5Username = string.Empty;
        /// <summary>
        /// 代理认证的密码
        /// </summary>
        public string mSock5Password = string.Empty;
        
        /// <summary>
        /// 是否仅开启主席模式
        /// </summary>
        public Boolean mOnlyShowChairman = false;

        /// <summary>
        /// 会议字幕字大---大
        /// </summary>
        public int mDisplayNameSizeIndex = 0;

        /// <summary>
        /// 会议字幕位置
        /// </summary>
        public int mDisplayNamePositionIndex = 0;

        /// <summary>
        /// http端口
        /// </summary>
        public int mHttpPort = 80;
        /// <summary>
        /// https端口
        /// </summary>
        public int mHttpsPort = 443;

        /// <summary>
        /// hidein&nopropt 1    onlyhidein 2   normal 3
        /// </summary>
        public int mCanBeCalledIndex = 1;

        /// <summary>
        /// HDMI带声音设置为有声，MixOutput默认开启
        /// </summary>
        public Boolean mHdmiContentWithAudio = false;

        /// <summary>
        /// 台式机(单双流)演示稿的声音大小和频率,1表示48000Hz ,2表示MIX_FREQUENCY = 44100
        ///                                          3表示 MIX_FREQUENCY = 32000,
        /// </summary>
        public int mSpkSampleRate = 0;

        /// <summary>
        /// NEMO台不同终端触屏视频能力
        /// </summary>
        public string mMaxCodecVideoRes4Touch = string.Empty;

        /// <summary>
        /// aisi语言，如果不支持的话，默认使用Chinese,uplus1-2，不支持
        /// </summary>
        public string mAiSILanguageType = "Chinese";

        /// <summary>
        /// ai事项显示配置，1     关闭悬浮条1关闭表格关闭2否关闭3是xxx4是是xxxxx，默认为"0"
        /// </summary>
        public int mAiSIShowConfig = 0;

        /// <summary>
        /// 用户配置的摄像头
        /// </summary>
        public string mVideoInputDevId = string.Empty;

        /// <summary>
        /// 麦克风
        /// </summary>
        public string mAudioInputDevId = string.Empty;

        /// <summary>
        /// 扬声器
        /// </summary>
        public string mAudioOutputDevId = string.Empty;

        /// <summary>
        /// 摄像头输入补偿
        /// </summary>
        public int mCameraInputCompensation = 0;

        /// <summary>
        /// 会议中隐藏LocalPre
        /// </summary>
        public Boolean mHideLocalPreviewIncall = false;

        /// <summary>
        /// 开启后本地视频显示AS标示，仅nUCCUH上开关有意义
        /// </summary>
        public Boolean mShowLocalAS = false;

        /// <summary>
        /// 开启后本地视频显示为静音，仅nUCCUH上开关有意义
        /// </summary>
        public Boolean mShowLocalVolume = false;

        /// <summary>
        /// 开启进HDMI中的内容将会被视为演示稿内容，会被传送给会议中的其他终端
        /// Cvtouch&otetouch功能隔离
        /// </summary>
        public Boolean mHDMIAsContent = true;

        /// <summary>
        /// 开启进DVI中的内容将会被视为演示稿内容，会被传送给会议中的其他终端
        /// PC台
        /// </summary>       
        public Boolean mDVIAsContent = true;

        /// <summary>
        /// 当为双显大屏时，全屏后或进会时，次屏1屏呈现回到两屏状态
        /// </summary>
        public Boolean mRollDualScreenFull = false;

        /// <summary>
        /// 会议中隐藏内容
        /// </summary>
        public Boolean mHideLocalContentIncall = false;

        /// <summary>
        /// AGC反向控制麦克风
        /// </summary>
        public Boolean mAgcEnable = true;

        /// <summary>
        /// 麦克风为外置麦克风时，使用此值进行一定程度的增益
        /// </summary>
        public int mMicGainValue = 0;

        /// <summary>预约会议提醒开关
        /// 
        /// </summary>
        public bool mEnableScheduleMeetingNotify = true;

        /// <summary>
        /// 弹窗通知开关
        /// </summary>
        public bool mShowPopNotifacation = true;

        /// <summary>
        /// 显示二维码
        /// </summary>
        public bool mShow2DimensionalBarcode = true;

        /// <summary>
        /// 多摄像头开关
        /// </summary>
        public bool mOpenMultiCamera = true;

        /// <summary>
        /// 隐藏的hdmi端口
        /// </summary>
        public List<int> mHidedHdmiPort = new List<int>();

        /// <summary>
        /// 会控当前内容显示屏位置
        /// </summary>
        public int mContentDispScreen = -1;

        /// <summary>
        /// RCA音频输出使能
        /// </summary>
        public bool mRCAESDTEnable = true;

        /// <summary>
        /// HDMI音频输出使能
        /// </summary>
        public bool mHDMIESDTEnable = false;

        //用来标识延时重启的时间
        public int mInitDelay = 0;

        /// <summary>
        /// 当前使用的是否是备用域名
        /// </summary>
        public bool mHadReplaceDomain = false;

        /// <summary>
        /// 显示的域名
        /// </summary>
        public string mDisplayServerAddress = ServerManager.GetManager().GetBusinessHost();

        /// <summary>
        /// 人脸设置
        /// </summary>
        public byte mFaceDetectSetting = 0x04;

        /// <summary>
        /// 1080 设定自动双屏默认开启
        /// </summary>
        public bool mNC1000AutoMode = true;
        /// <summary>
        /// Logger used by PrintLog, named after the class.
        /// </summary>
        static ILog log = LogManager.GetLogger(typeof(DBNemoRoomConfig).Name);
        /// <summary>
        /// Two configs are equal when JsonUtil.toJson gives identical text for both, so every field
        /// the serializer writes counts, including the order of mHidedHdmiPort entries.
        /// </summary>
        public Boolean Equal(DBNemoRoomConfig config)
        {
            string str1 = JsonUtil.toJson(this);
            string str2 = JsonUtil.toJson(config);
            return str1 == str2;
        }

        /// <summary>
        /// Builds the copy from JSON text rather than field by field, so it holds what the
        /// serializer writes and reads back; the as cast yields null if toObject returns another
        /// type.
        /// </summary>
        public DBNemoRoomConfig Clone()
        {
            return JsonUtil.toObject(JsonUtil.toJson(this), typeof(DBNemoRoomConfig)) as DBNemoRoomConfig;
        }

        /// <summary>
        /// Serializes the whole object with indented Newtonsoft formatting and logs the text in
        /// pieces of at most 1024 characters.
        /// </summary>
        public void PrintLog()
        {
            string tmp = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);

            // Each pass logs one full 1024-character slice, and a shorter remainder is logged
            // whole before the loop stops. For 2500 characters, the slices are 0-1023 and
            // 1024-2047, then 452 characters from 2048. For exactly 2048 characters, the check
            // never fires and two full slices are logged.
            for (int i = 0; i < tmp.Length; i += 1024)
            {
                if (i + 1024 > tmp.Length)
                {
                    log.Info(tmp.Substring(i));
                    break;
                }
                log.Info(tmp.Substring(i, 1024));
            }
        }
        /// <summary>
        /// Puts all four screen offsets back to their 0 defaults.
        /// </summary>
        public void ResetScreenOffset()
        {
            mScreenoffset_left = 0;
            mScreenoffset_top = 0;
            mScreenoffset_width = 0;
            mScreenoffset_height = 0;
        }
    }

    public class DBEnterpriseDomain
    {
        public string Domain
        {
            get { return mDomain; }
            set { mDomain = value; }
        }
        /// <summary>
        /// Starts empty, so Domain is not null unless it is set to null through the property.
        /// </summary>
        private string mDomain = string.Empty;
        public Boolean RememberDomain = false;

        public DBEnterpriseDomain()
        {
            // do nothing
        }

        /// <summary>
        /// The domain is kept only when rememberDoamin is true, with null turned into an empty
        /// string; otherwise mDomain stays empty.
        /// </summary>
        public DBEnterpriseDomain(string domain, Boolean rememberDoamin)
        {
            RememberDomain = rememberDoamin;
            if (RememberDomain)
                mDomain = domain ?? string.Empty;
        }
    }

    /// <summary>
    /// Strings start empty and startTime starts at DateTime.MinValue.
    /// </summary>
    public class UserLoginAutoInfo
    {
        public string userName { get; set; } = string.Empty;
        public string passeord { get; set; } = string.Empty;
        public DateTime startTime { get; set; } = DateTime.MinValue;
        public string loginResponseInfo { get; set; } = string.Empty;
    }

    /// <summary>
    /// loginUserType starts at UserTypeAccountPwd (0), and the three constants name its values 0, 1
    /// and 2; startTime starts at DateTime.MinValue.
    /// </summary>
    public class AutoLoginUserInfo
    {
        public const int UserTypeAccountPwd = 0;
        public const int UserTypeLinkToken = 1;
        public const int UserTypeLinkNamePwd = 2;
        public string userName { get; set; } = string.Empty;
        public string password { get; set; } = string.Empty;
        public string token { get; set; } = string.Empty; // just for link token
        public int loginUserType { get; set; } = UserTypeAccountPwd;
        public DateTime startTime { get; set; } = DateTime.MinValue;
        public string loginResponseInfo { get; set; } = string.Empty;
    }

    /// <summary>
    /// 批注持久化信息
    /// </summary>
    public class DbAnnotateInfo
    {
        /// <summary>
        /// 禁止他人批注 true:则自己无法批注
        /// </summary>
        public bool ForbidOthersAnnotate;
    }

    /// <summary>
    /// 应用收到的第一手视频属性结构体
    /// </summary>
    public class AppVideoParam
    {
        //1相2～10，理论会上分屏数加1,app传过来的值可能包含相
        public string layoutMode = "1+N";
        /// <summary>
        /// 本端最大发送分别率
        /// </summary>
        public string MaxTxResolution;
        /// <summary>
        /// 本端最大可发送帧率
        /// </summary>
        public int MaxTxFrameRate;
        /// <summary>
        /// 本端最大接受分别率
        /// </summary>
        public string MaxRxResolution;
        /// <summary>
        /// 本端最大接受帧率
        /// </summary>
        public int MaxRxFrameRate;

        /// <summary>
        /// 上行编码码率
        /// </summary>
        public int MaxBandwidth;
        /// <summary>
        /// 是否编720P
        /// </summary>
        public bool EnableThumb360p;
        /// <summary>
        /// 编码器或接收器数组
        /// </summary>
        public List<string> EncoderGroupsPVTX = new List<string>();
    }

    /// <summary>
    /// String constants for call URL types; as consts, their values are compiled into any code that
    /// uses them.
    /// </summary>
    public class CallUrlType
    {
        public const string SOFT_TYPE = "SOFT";        
        public const string HARD_TYPE = "HARD";
        public const string TEL_TYPE = "TEL";
        public const string NEMONO_TYPE = "NEMONO";
        public const string CONF_TYPE = "CONFNO";
        public const string H323_TYPE = "H323";
    }
}
