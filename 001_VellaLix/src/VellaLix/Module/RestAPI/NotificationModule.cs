/*
 * Defines the data objects that carry notification, scheduled-meeting, caption, vote, translation,
 * call-lookup, meeting-room and community payloads, almost all as plain public fields or
 * auto-properties with no behaviour. ScheduledEvent has value equality, and it compares its extras
 * through ScheduledEventExtra.ToString. The community wrappers get a privacy flag from their rule
 * lists through CommunityRules.isPrivacyRule. CommunityNemoCircle then flattens those wrappers
 * into UserProfile and UserDevice lists with that flag written onto each item. CloudMeetingRoom
 * builds its Config and ConfigDisplays in its constructor, so a new room starts with the Config
 * string defaults in place.
 */
namespace VellaLix.Module.RestAPI
{
    using Newtonsoft.Json;

    using VellaLix.Module;
    using System;
    using System.Collections.Generic;


    /// <summary>
    /// 普通消息的Value对象
    /// </summary>
    public class NotificationContent
    {

        //通用字段
        //UpdateWhiteNemoNotify和RemoveWhiteNemoNotify里使用NemoId。NemoCircleAuthAddNemoNotify里使用StringNemoId(兼容性考虑使用string类型)
        public string msgId;

        public string type;
        //webrtc callback
        public long id;

        public string friend;
        public string friendname;
        public string friendphone;
        public string friendpicture;
        public string requester;
        public string requestername;
        public string requesterpicture;
        public string requesterphone;
        public string message;
        public string owner;
        public string friendid;
        public string displayname;
        public string profilepicture;
        public long deviceId;

        //在线状态
        public string presence;   //    [READYTOROAM|BUSY|IDLE|OFFLINE]

        public long time;

        public string nemoName;
        /// <summary>
        /// nemoId and circleid, and requesterid below, are explicitly initialised to 0, which is
        /// the same as the default for long, so a payload that omits these keys leaves them at 0.
        /// </summary>
        public long nemoId = 0;
        public long circleid = 0;
        //Delete File成功回调
        public long fileId;


        // 通知内容：nemo圈授权模式新增ManagerNemo通知
        public List<NemoCircleAuthDevice> addedNemos;
        // 通知内容：nemo圈授权模式删除ManagerNemo通知
        public List<NemoCircleAuthDevice> removedNemos;
        // 申请加入的对方nemo：变更nemo圈(申请加入，申请加入事件)
        public string requesttype;  // 请求类型 【join join_event】(合并 3.5.10)
        public long requesterid = 0; // 合并 3.5.10
        //该信息定义的response消息里该值必填，如果对方nemo没有对应圈子时为-1249
        //5100以上版本nemo自动入圈后，桌面端会提示通知中关于圈子默认名称部分为默认圈的相关说明，5100以下则为圈子名称
        public long targetnemo;         // 合并 3.5.10

        //源圈名称：变更nemo圈
        public string sourceCircleName;
        //源圈nemo号：变更nemo圈(添加该字段，有先后次序)
        public string sourceNemoNumber;
        //目标圈名称：变更nemo圈
        public string targetCircleName;
        //nemo圈ID：变更Nemo圈(添加该字段，有先后次序)
        public long circleofnemo;

        //成员类型：社区成员变化Notify，member_added、member_dimission、member_deleted
        public string memberType;
        //成员ID：社区成员变化Notify，member_added、member_dimission、member_deleted
        public long memberId;

        //成员权限：社区成员变化Notify，member_added，成员授权权限
        public List<CommunityRules> authorityRules;

        /** 通用属性 */
        /* 时间戳：CaptionNotify */
        public long timestamp;

        /* 呼叫通道类型:CallHistoryDeleted  */
        public string channel;
        /* 操作人,主要用于nemo主动删除呼叫记录时，通知对端操作人是谁。  */
        public long @operator;

        //nemo历史呼叫删除：CallHistoryDeleted
        public string recordid;

        /** 消息中心使用的属性  */
        //计数：MissedCallNotify
        public long count;

        //地址：CallHistoryFileNotify
        public string url;
        //历史呼叫缓存名称：CallHistoryFileNotify
        public string thumbnail;
        /// <summary>
        /// This member differs from displayname above only in letter case, so the two are distinct
        /// members. Json.NET binds a key to the member whose name matches exactly before it tries a
        /// case-insensitive match, so "displayName" and "displayname" land in separate fields.
        /// </summary>
        public string displayName;
        //加密分发信息
        public string decryptAlgorithm;
        public string decryptKey;


        /* 请求时时间戳 */
        public long requestTimestamp;
        /* 下载控制 */
        public string flowControl;

        public int adviceType;
        public string adviceId;
        public long createTime;
        public string avatar;
    }

    /// <summary>
    /// 会议参会人
    /// </summary>
    public class Participant
    {
        /// <summary>
        /// 参会人号码，可以是终端号码（纯数字）或者email
        /// </summary>
        public string id;
        /// <summary>
        /// 参会人姓名
        /// </summary>
        public string name;
        /// <summary>
        /// 邮箱：目前没使用
        /// </summary>
        public string email;
        /// <summary>
        /// 参会人类型 1stNemo会议,2 Apple手机nemo,3 PC桌面nemo(MAC,Windows),4 Web访问nemo
        /// </summary>
        public int type;
        /// <summary>
        /// The explicit parameterless constructor assigns nothing, so id, name and email start as
        /// null and type starts as 0 until they are set or deserialised.
        /// </summary>
        public Participant()
        {
        }
    }

    /// <summary>
    /// 添加日程会议的内容
    /// </summary>
    public class ScheduleMeetingContent
    {
        /// <summary>
        /// 添加成功后，云空间返回的id
        /// </summary>
        public string id;
        /// <summary>
        /// 会议开始时间，UTC毫秒数
        /// </summary>
        public long startTime;
        /// <summary>
        /// 会议结束时间，UTC毫秒数
        /// </summary>
        public long endTime;
        /// <summary>
        /// 会议的标题
        /// </summary>
        public string title;
        /// <summary>
        ///  地点，如果是喜约视讯会议，填写URL（只能喜约web的URL），手机nemo自智能识别为喜约视讯会议
        /// </summary>
        public string address;
        /// <summary>
        /// 会议描述
        /// </summary>
        public string details;
        /// <summary>
        /// 会议创建者的nemoId.
        /// </summary>
        public long owner;

        public string ownerName;

        public string ownerAvatar;

        /// <summary>
        /// 是否自动邀请参与者入会.
        ///  1:开启自动邀请，0：不开户，缺省为0
        /// </summary>
        public int autoInvite;
        /// <summary>
        /// 会议号
        /// </summary>
        public string conferenceNumber;
        /// <summary>
        /// 会议创建时间
        /// </summary>
        public long createTime;
        /// <summary>
        /// 会议周期，0表示不循环，1~7表示周一~周日,其它值无效
        /// </summary>
        public int week;
        /// <summary>
        /// 会议密码
        /// </summary>
        public string password;

        public List<Participant> participants;//参会人

    }

    /// <summary>
    /// 会议参会人
    /// </summary>
    public class EventParticipant
    {
        /// <summary>
        /// 参会人号码，可以是终端号码（纯数字）或者email
        /// </summary>
        public string id;
        /// <summary>
        /// 参会人姓名
        /// </summary>
        public string name;
        /// <summary>
        /// 邮箱：目前没使用
        /// </summary>
        public string email;
        /// <summary>
        /// 参会人类型  UserDefineConstant.USER_TYPE_xxx
        /// </summary>
        public int type;
        /// <summary>
        /// 参会人设备类型  UserDefineConstant.DEVICE_TYPE_xxx
        /// </summary>
        public int deviceType;
    }

    /// <summary>
    /// 某日程会议扩展参数
    /// </summary>
    public class ScheduledEventExtra
    {
        /// <summary>
        /// nemo主持人链接
        /// </summary>
        public string viewUrl;
        /// <summary>
        /// 直播id
        /// </summary>
        public string liveId;

        public string logoUrl;

        /// <summary>
        /// Joins the three fields with no separator, and a null field contributes empty text. For
        /// example, viewUrl "v", a null liveId and logoUrl "l" give "vl". ScheduledEvent.Equals and
        /// GetHashCode use this string as the identity of the extras.
        /// </summary>
        public override string ToString()
        {
            return viewUrl + liveId + logoUrl;
        }
    }
    /// <summary>
    /// 日程会议信息
    /// </summary>
    public class ScheduledEvent
    {
        /// <summary>
        /// 添加成功后，云空间返回的id
        /// </summary>
        public string id;
        /// <summary>
        /// 会议开始时间，UTC毫秒数
        /// </summary>
        public long startTime;
        /// <summary>
        /// 会议结束时间，UTC毫秒数
        /// </summary>
        public long endTime;
        /// <summary>
        /// 会议的标题
        /// </summary>
        public string title;
        /// <summary>
        ///  地点，如果是喜约视讯会议，填写URL（只能喜约web的URL），手机nemo自智能识别为喜约视讯会议
        /// </summary>
        public string address;
        /// <summary>
        /// 会议描述
        /// </summary>
        public string details;
        /// <summary>
        /// 会议创建者的nemoId.
        /// </summary>
        public long owner;
        /// <summary>
        /// 会议创建者的displayName.
        /// </summary>
        public string ownerName;
        /// <summary>
        /// 会议创建者头像
        /// </summary>
        public string ownerAvatar;
        /// <summary>
        /// 会议号
        /// </summary>
        public string conferenceNumber;
        /// <summary>
        /// 会议周期，0表示不循环，1~7表示周一~周日,其它值无效
        /// </summary>
        public int week;
        /// <summary>
        /// 会议密码
        /// </summary>
        public string password;
        /// <summary>
        /// 会议类型
        ///   Scheduled_Event_Type,日程
        ///   Scheduled_Meeting_Type,会议
        /// </summary>
        public int type;
        /// <summary>
        /// 有效信息
        /// </summary>
        public ScheduledEventExtra extras;
        //会议类型
        public int meetingType = 0;
        //周期属性
        public string periodDetail;
        //周期索引
        public int periodIndex = 0;
        /// <summary>
        /// 参会人人
        /// </summary>
        public List<EventParticipant> participants;

        /// <summary>
        /// Compares field by field in two groups and stops as soon as the first group differs. The
        /// participants list is not part of the comparison, so two events that differ only in
        /// participants are equal.
        /// </summary>
        public override bool Equals(Object obj)
        {
            // Requires the exact same runtime type rather than assignability, so an instance of a
            // derived type is never equal to a plain ScheduledEvent. This check also guarantees
            // the cast below succeeds.
            if (obj == null || !GetType().Equals(obj.GetType()))
            {
                return false;
            }

            ScheduledEvent tempEvent = (ScheduledEvent)obj;
            if (tempEvent == null)
            {
                return false;
            }

            // String fields are compared with ==, which compares string values in C#. Two nulls
            // are equal, but null and "" are not.
            bool basicEqual = (id == tempEvent.id)
                   && (startTime == tempEvent.startTime)
                   && (endTime == tempEvent.endTime)
                   && (title == tempEvent.title)
                   && (address == tempEvent.address)
                   && (conferenceNumber == tempEvent.conferenceNumber)
                   && (details == tempEvent.details)
                   && (owner == tempEvent.owner)
                   && (ownerName == tempEvent.ownerName)
                   && (ownerAvatar == tempEvent.ownerAvatar)
                   && (password == tempEvent.password)
                   && (type == tempEvent.type);
            if (!basicEqual)
            {
                return false;
            }
            // Extras are compared through their ToString output. If both are null, null == null
            // gives true. If one side is null and the other has all-null fields, the comparison is
            // null against "" and gives false.
            return (meetingType == tempEvent.meetingType)
                   && (periodDetail == tempEvent.periodDetail)
                   && (periodIndex == tempEvent.periodIndex)
                   && (week == tempEvent.week)
                   && (extras?.ToString() == tempEvent.extras?.ToString());

        }

        /// <summary>
        /// XORs the hashes of exactly the fields that Equals compares, with each null reference
        /// field counted as 0. This keeps the hash consistent with Equals, and participants are
        /// left out here as well.
        /// </summary>
        public override int GetHashCode()
        {
            try
            {
                return (id?.GetHashCode() ?? 0)
                   ^ startTime.GetHashCode()
                   ^ endTime.GetHashCode()
                   ^ (title?.GetHashCode() ?? 0)
                   ^ (address?.GetHashCode() ?? 0)
                   ^ (conferenceNumber?.GetHashCode() ?? 0)
                   ^ (details?.GetHashCode() ?? 0)
                   ^ owner.GetHashCode()
                   ^ (ownerName?.GetHashCode() ?? 0)
                   ^ (ownerAvatar?.GetHashCode() ?? 0)
                   ^ (password?.GetHashCode() ?? 0)
                   ^ type.GetHashCode()
                    ^ meetingType.GetHashCode()
                    ^ (periodDetail?.GetHashCode() ?? 0)
                    ^ periodIndex.GetHashCode()
                    ^ week.GetHashCode()
                    ^ (extras?.ToString()?.GetHashCode() ?? 0);
            }
            catch (Exception)
            {
                // If anything in the combined hash throws, the inherited object hash is returned
                // instead.
                return base.GetHashCode();
            }
        }
    }

    /// <summary>
    /// 批注的Notify的Value对象
    /// </summary>
    public class CaptionNotify
    {
        /// <summary>
        /// 字体大小
        /// </summary>
        public class FontSizeDef
        {
            /// <summary>
            /// 大字体
            /// </summary>
            public const string Big = "big";

            /// <summary>
            /// 中字体
            /// </summary>
            public const string Middle = "middle";

            /// <summary>
            /// 小字体
            /// </summary>
            public const string Small = "small";
        }

        /// <summary>
        /// 通知的动作
        /// </summary>
        /// <value>
        /// open, close, start, stop
        /// </value> 
        public string action;

        /// <summary>
        /// 字幕或翻译的内容.action为start有效
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string content;

        /// <summary>
        /// 屏幕坐标位置.action为start有效
        /// </summary>
        /// <value>
        ///当轻字幕时为bottom;
        /// 当不是轻字幕为lefttop,top-center,right-top,left-bottom,bottom-center,right-bottom
        /// 当save时 parame为服务器存储所需，值 为字幕对应的时间戳
        /// 当finish 即自动整理纪要转发文本时为json对象，包含两个属性 isMinute：是否转发为纪要 minuteJson：转发内容体
        /// </value>
        public string location;

        /// <summary>
        /// 滚动模式.action为open或start有效
        /// </summary>
        /// <value>
        /// 0 : 不滚动
        /// 1 : 单向滚动（顶部单向滚动，顶部为当前批注，底部为上一句批注)
        /// 2 : 双向滚动（中心单向滚动，中心为当前句批注，上方为上一句批注， 下方为下一句批注，增加滚动速度字段）
        /// </value>
        public int scroll;

        /// <summary>
        /// 字幕颜色.action为open或start有效
        /// </summary>
        /// <value>
        /// 位于前4位,按RGB填写.取值如:FF9900
        /// </value>
        public string fontRGB;

        /// <summary>
        /// 字幕样式.action为open或start有效
        /// </summary>
        /// <value>
        /// The font family.
        /// </value>
        public string fontFamily;

        /// <summary>
        /// 字幕字体大小.action为open或start有效
        /// </summary>
        /// <value>
        /// The font size.
        /// </value>
        public string fontSize;

        /// <summary>
        /// 背景色.action为open或start有效
        /// </summary>
        /// <value>
        /// The background RGB.
        /// </value>
        public string backgroundRGB;

        /// <summary>
        /// 透明度.action为open或start有效
        /// </summary>
        /// <value>
        /// 字符串表示的百分比，0-100
        /// </value>
        public string backgroundAlpha;

        /// <summary>
        /// 滚动速度.action为open或start有效;双向滚动时可用
        /// </summary>
        /// <value>
        /// 0-100, 字符串类型， 0表示即时滚动，100表示值越大滚动速度越快
        /// </value>
        public string scrollSpeed;
    }

    public class InDRCNotify
    {
        //此参数范围为-12~+12
        public int gain;
    }

    public class ExpireDateNotify
    {
        //失效时间
        public string expTime;
        //有效期
        public int effectiveDays;
    }

    public class PasswordExpiredDeltaTime
    {
        //密码离过期时间
        public long deltaTime;
    }
    //会议投票/问答/签到 推送请求json体
    public class ConfMgmtVoteSignature
    {
        public string questionnaireId;
        public string conferenceNo;
        public string conferenceName;
        public string meetingId;
        public long duration;
        public bool endAuto;
        public bool supportFace;   //1此投票支持人脸，0为不支持人脸
        public bool supportScan;
        public bool faceCheckInSupport;
        public bool displayResult;  //是否显示投票结果，true为显示，false为不显示
        public int voteType;       //0投票，1问卷，2签到
        public string url;
        public string webViewUrl;
        public string newWebViewUrl;

        /// <summary>
        /// JsonIgnore keeps storeTime, storeDuration and stop out of both serialisation and
        /// deserialisation. They only hold local values set in code, and stop starts as false.
        /// </summary>
        [JsonIgnore]
        public DateTime storeTime;     //网络暂断时，保存投票开始时间
        [JsonIgnore]
        public long storeDuration;     //网络暂断时，保存投票持续时间
        [JsonIgnore]
        public bool stop = false;
        public string sourceId;
        public int sourceType;
        public string sourceName;

        /// <summary>
        /// This default survives deserialisation when the payload has no faceType key, so a missing
        /// value reads as Unknown rather than DefaultMode.
        /// </summary>
        public FaceTypeEnum faceType = FaceTypeEnum.Unknown;
        /// <summary>
        /// 投票短链增加
        /// </summary>
        public string shortUrl;

        /// <summary>
        /// 结束时间
        /// </summary>
        public long endUtcTime;

        /// <summary>
        /// Several names share one underlying value, so Enum.Parse maps any of the aliases to the
        /// same number, for example "Vote" and "VoteType_Vote" both to 0. Converting such a value
        /// back to a name gives only one of its aliases.
        /// </summary>
        public enum VoteType
        {
            VoteType_Vote = 0,           //投票
            VoteType_Questionnaire = 1,   //问卷
            VoteType_Signature = 2,       //签到
            VoteType_Answer = 3,           //收集 
            // 会中界面用的名字
            Vote = VoteType_Vote,
            Questionnaire = VoteType_Questionnaire,
            Sign = VoteType_Signature,
            /// <summary>
            /// Sign and LaunchSign both equal VoteType_Signature, so code that switches on the
            /// value cannot tell them apart.
            /// </summary>
            LaunchSign = VoteType_Signature,
            /// <summary>
            /// Quiz and QUIZ are both defined because Enum.Parse is case-sensitive by default. Each
            /// spelling parses to VoteType_Answer.
            /// </summary>
            Quiz = VoteType_Answer,
            QUIZ = VoteType_Answer,
        }

        public enum FaceTypeEnum
        {
            DefaultMode = 0,    //普通模式
            SilenceMode = 1,    //静默模式
            Unknown = 10,    //未知
        }
    }

    public class ConfMgmtVoteSignatureUser
    {
        /// <summary>
        /// 答题人所属设备名称
        /// </summary>
        public string deviceName { get; set; }

        public string questionnaireId;

        public string conferenceNo;

        public string meetingId;
        /// <summary>
        /// 答题人所属设备id
        /// </summary>
        public string deviceId;
        /// <summary>
        /// 答题人所属设备头像
        /// </summary>
        public string deviceLogo;
        /// <summary>
        /// 答题人所属设备号
        /// </summary>
        public string deviceNumber;
        /// <summary>
        /// 答题人回答类型
        /// </summary>
        public string answerType;
        /// <summary>
        /// Starts at the APP_ANSWER value and is replaced when the payload has a type key. This int
        /// field is separate from the string answerType above.
        /// </summary>
        public int type = (int)AnswerTypeEnum.APP_ANSWER;
        /// <summary>
        /// 答题人脸识别类型，  1静默人脸识别   0非静默人脸识别
        /// </summary>
        public int faceType;

        /// <summary>
        /// 答题人活体检测,  1支持活体  0不支持活体
        /// </summary>
        public bool lifeDetection;
        /// <summary>
        ///  答题人头像,560端使用
        /// </summary>
        public string avatar;

        public int tag;
        /// <summary>
        /// 人脸识别签到的id,560端以前不传
        /// </summary>
        public int faceId;
        /// <summary>
        /// 答题人id
        /// </summary>
        public int userId;

        /// <summary>
        /// Its values are stored in the int type field through a cast, as the initialiser of that
        /// field shows.
        /// </summary>
        public enum AnswerTypeEnum
        {
            APP_ANSWER = 0,
            PHISICAL_ANSWER = 1,
            FACE_CHECK_IN =2,

        }
    }

    //会议投票/问答/签到 结果发布通知
    public class ConfMgmtAnswerPublish
    {
        public string questionnaireId;    //问卷id
        public string conferenceNo;
        public string conferenceName;
        public string meetingId;
        public int voteType;                //问卷类型
        public string webViewUrl;
        public string newWebViewUrl;
    }

    //启动NPS调查
    public class InspectionId
    {
        public string inspectionId;
    }

    public class NotificationUserinfo
    {
        public string userId;
        public string displayName;
        public string profilePicture;
    }

    //会议状态上报
    public class StateReportRequest
    {
        public string[] states;

        public string msgVer;
    }

    public class IMStatusInfo
    {
        /// <summary>
        /// 当前终端的IM连接状态，true:在线；false:不在线
        /// </summary>
        public string imStatus;
        /// <summary>
        /// 会议中携带的会议id
        /// </summary>
        public string meetingId;

    }

    public class Translator
    {
        public string meetingId;
        /// <summary>
        /// 译员登录，服务端登录译员 的终端上报
        /// </summary>
        public string callUri;
        /// <summary>
        /// translator使用箭头表示，translator:{from:""，to:""}//箭头右边的是翻译后的语言，箭头左边的是原始语言
        /// </summary>
        public ChannelsMap translator;

        public class ChannelsMap
        {
            public int from;
            public int to;
        }
    }

    public class TranslationSource
    {
        public string meetingId;
        public Language[] languages;
        public bool disableTranslatorChannel;
        public class Language
        {
            public int id;
            public string zh_CN;
            public string en_US;
        }
    }
    //设置/取消主席 会议中承载的消息体:
    public class CoChairInfo
    {
        /// <summary>
        /// 联席主席nemoId
        /// </summary>
        public string coChair { get; set; }
        /// <summary>
        /// 会议中携带的会议id
        /// </summary>
        public string meetingId { get; set; }
    }
    //设置/取消、主持人角色 会议中承载的消息体
    public class ConfenrenceHostRole
    {
        /// <summary>
        /// 指定设置/取消主持人的nemo Id
        /// </summary>
        public string host { get; set; }
        /// <summary>
        /// /会议中携带的会议id
        /// </summary>
        public string meetingId { get; set; }
    }

    public class CallUrlInfoResponse
    {
        public const string NUMBER_TYPE_CONFERENCE = "CONFERENCE";
        public const string NUMBER_TYPE_VIRTUALNEMO = "VIRTUALNEMO";
        public const string NUMBER_TYPE_NEMO = "NEMO";
        public const string NUMBER_TYPE_APP = "APP";
        public const string NUMBER_TYPE_BRUCE = "BRUCE";
        public const string NUMBER_TYPE_PSTN = "PSTN";
        public const string NUMBER_TYPE_TVBOX = "TVBOX";
        public const string NUMBER_TYPE_H323 = "H323";
        public const string NUMBER_TYPE_UNKNOWN = "UNKNOWN";
        public const string NUMBER_TYPE_CONFNO = "CONFNO";

        public string deviceType { get; set; }

        public string callUrl { get; set; }

        public string callId { get; set; }

        public string displayName { get; set; }

        public string numberType { get; set; }

        public bool enablePwd { get; set; }

        public int pwdResult { get; set; }

        public long deviceId { get; set; }

        public string dialNumber { get; set; }

        public string callNumber { get; set; }

        public string number { get; set; }

        public string[] alias { get; set; }

        public string avatar { get; set; }

        /// <summary>
        /// Builds a single-line description from avatar, callUrl, displayName, numberType,
        /// enablePwd, deviceId, dialNumber, callNumber and alias. deviceType, callId, pwdResult and
        /// number are not included.
        /// </summary>
        public override string ToString()
        {
            // The alias array is joined with commas, and a null array is written as empty text.
            // For example, ["a","b"] yields a,b.
            return "CallUrlInfo{"
                    + "avatar='" + avatar + '\''
                    + ", callUrl='" + callUrl + '\''
                    + ", displayName='" + displayName + '\''
                    + ", numberType='" + numberType + '\''
                    + ", enablePwd='" + enablePwd.ToString() + '\''
                    + ", deviceId=" + deviceId.ToString()
                    + ", dialNumber='" + dialNumber + '\''
                    + ", callNumber='" + callNumber + '\''
                    + ", alias='" + (alias == null ? "" : string.Join(",", alias)) + '}';
        }
    }

    /// <summary>
    /// Meeting-room settings that are held mostly as strings, even the ones that look like
    /// switches. The constructor and the two property initialisers supply the starting values.
    /// </summary>
    public class Config
    {
        public string transcription { get; set; }
        public string supportHold { get; set; }
        public string showRecordTip { get; set; }
        public string hrRecord { get; set; }
        public string onlyMainImage { get; set; }
        public string addDeviceName { get; set; }
        public string allowCallScope { get; set; }
        public string subtitle { get; set; }
        public string multipleRecord { get; set; }
        /// <summary>
        /// These two flags are real bools with initialisers. A new Config has the waiting room off
        /// and entry before the presenter allowed.
        /// </summary>
        public bool enableWaitingRoom { get; set; } = false;
        public bool allowEnterBeforePresenter { get; set; } = true;
        public string forceRecord { get; set; }

        public string allowSeparateRecord { get; set; }

        public string separateRecordAudio { get; set; }

        public string inoutReminder { get; set; }

        public string smartMutePerson;
        public string watermark { get; set; }
        public string mediaEncrypt { get; set; }
        public string translate { get; set; }
        public string displayConfNo { get; set; }

        /// <summary>
        /// Sets string defaults for nine settings only. Every other string setting, such as
        /// forceRecord, watermark, mediaEncrypt, translate or displayConfNo, stays null until
        /// assigned.
        /// </summary>
        public Config()
        {
            // This is a string here, while CloudMeetingRoom keeps its own smartMutePerson as an
            // int.
            smartMutePerson = "6";
            transcription = "false";
            supportHold = "0";
            showRecordTip = "false";
            hrRecord = "false";
            onlyMainImage = "false";
            addDeviceName = "false";
            allowCallScope = "0";
            subtitle = "false";
        }

    }

    /// <summary>
    /// Every flag starts as false. hideWatermark and translate have explicit initialisers, and the
    /// rest rely on the bool default.
    /// </summary>
    public class ConfigDisplays
    {
        public bool defaultDisplay { get; set; }
        public bool transcription { get; set; }
        public bool subtitle { get; set; }
        public bool multipleRecord { get; set; }
        public bool answer { get; set; }
        public bool signature { get; set; }
        public bool forceRecord { get; set; }
        public bool allowSeparateRecord { get; set; }
        public bool separateRecordAudio { get; set; }
        //隐藏水印
        public bool hideWatermark { get; set; } = false;
        public bool translate { get; set; } = false;
    }

    /// <summary>
    /// Holds a cloud meeting room with its settings in configs and its display flags in
    /// configDisplays. Times are stored as double values.
    /// </summary>
    public class CloudMeetingRoom
    {
        public const String FIELD_ID = "id";  //Think利用Object反查数据库，需要首先访问其它field, 所以在更改变量名为id时要同时更新其FIELD_ID的值
        public string id { get; set; }          //数据库中的id，见FIELD_ID注释
        public string meetingNumber { get; set; }   //会议ID
        public string displayName { get; set; }  //会议主题
        public string password { get; set; }     //喜约入会密码
        public string meetingControlPassword { get; set; }   //会议密码
        public string adminDisplayName { get; set; }
        public int autoMute { get; set; }        //0不静音,1静音
        public int smartMutePerson { get; set; }  //消息中的人数
        public double expireTime { get; set; }        //会议过期时间，UTC
        public bool chiefModel { get; set; }          //授权模式：0自由模式，1授权模式
        public int adminUserId { get; set; }        //主持人
        public bool permanent { get; set; }         //永久会议室true,普通会议室false
        public double startTime { get; set; }          //会议开始时间，UTC时间
        public int conferenceNumberType { get; set; }   //会议ID：0纯数字，1数字加字母
        public int deptId { get; set; }

        public Config configs { get; set; }

        public ConfigDisplays configDisplays { get; set; }

        //预约才显示会议室
        public string onlyScheduledCall { get; set; }

        public string disableUserUpdateOnlyScheduledCall { get; set; }

        /// <summary>
        /// Creates both nested objects so that a newly constructed room exposes non-null configs
        /// and configDisplays, with the Config defaults already applied.
        /// </summary>
        public CloudMeetingRoom()
        {
            configs = new Config();
            configDisplays = new ConfigDisplays();
        }
    }

    public class MediaEncryptType
    {
        //默认加密类型
        public const string Auto = "AUTO";
        //加密类型：AES256
        public const string AES256 = "AES256";
        //加密类型：SM4
        public const string SM4 = "SM4";
    }

    /// <summary>
    /// Pairs a device with its authorisation rules and display names. It has no privacy helper,
    /// unlike CommunityUserDevice.
    /// </summary>
    public class CommunityNemo
    {
        //nemo
        public UserDevice nemo;
        //nemo授权规则
        public System.Collections.Generic.IList<CommunityRules> rules;

        public string nemoNumber;

        public string displayName;

        public string adminDisplayName;
    }



    public class CommunityUserProfile
    {
        public string id;
        public UserProfile user;//user
        public List<CommunityRules> rules;//用户授权规则列表
        /// <summary>
        /// Starts from true and scans rules in list order. The first rule recognised by
        /// isPrivacyRule decides the result through its authValue. For example, [{authName
        /// "Privacy", authValue false}] returns false.
        /// </summary>
        public bool hasPrivacy()
        {
            bool hasP = true;
            // A null rule list, an empty list, or a list without a privacy rule all leave the
            // result at true.
            if (rules != null)
            {
                foreach (CommunityRules ruleInfo in rules)
                {
                    if (ruleInfo.isPrivacyRule())
                    {
                        // The loop breaks after the first match, so any later privacy rule in the
                        // list is ignored.
                        hasP = ruleInfo.authValue;
                        break;
                    }

                }
            }
            return hasP;
        }
    }

    public class CommunityUserDevice
    {
        public string id;
        public UserDevice nemo;//nemo列表
        public List<CommunityRules> rules;//nemo授权规则
        /// <summary>
        /// Uses the same logic as CommunityUserProfile.hasPrivacy: true by default, and the first
        /// privacy rule's authValue otherwise. This one is virtual, so a derived type can replace
        /// the rule.
        /// </summary>
        public virtual bool hasPrivacy()
        {
            bool hasP = true;
            if (rules != null)
            {
                foreach (CommunityRules ruleInfo in rules)
                {
                    if (ruleInfo.isPrivacyRule())
                    {
                        hasP = ruleInfo.authValue;
                        break;
                    }

                }
            }
            return hasP;
        }
    }

    public class CommunityUser
    {
        //更新时，user和rules中至少须填入一项有效数据
        public UserProfile user;
        //用户授权规则
        public System.Collections.Generic.IList<CommunityRules> rules;
    }



    /// <summary>
    /// A single named authorisation flag. authValue is meaningful to the privacy helpers only when
    /// authName identifies the privacy rule.
    /// </summary>
    public class CommunityRules
    {
        public const string COMMUNITY_RULES = "CommunityRules";
        public const string PRIVACY_RULE = "PRIVACY";
        public String id;
        public String authName;
        public bool authValue;
        public bool isPrivacyRule()
        {
            // A null authName gives false. Otherwise the name is compared with PRIVACY_RULE using
            // the current culture, ignoring case, so "privacy" and "Privacy" both match.
            return authName != null && authName.Equals(PRIVACY_RULE, StringComparison.CurrentCultureIgnoreCase);
        }
    }

    /// <summary>
    /// Holds a circle's device, manager and member wrappers. The two Format methods turn the
    /// wrapper lists into plain lists with each item's privacy flag filled in.
    /// </summary>
    public class CommunityNemoCircle
    {
        public long id { get; set; }
        public UserDevice nemo { get; set; }
        public UserProfile manager { get; set; }
        public List<CommunityUserProfile> users { get; set; }
        public List<CommunityUserDevice> nemos { get; set; }

        /// <summary>
        /// Returns null when users is null. Otherwise it returns a list in the same order with one
        /// entry per wrapper, and each entry has privacy set from that wrapper's hasPrivacy.
        /// </summary>
        public List<UserProfile> FormatUsers()
        {
            // This local variable shadows the users property, which is why the property is reached
            // through this.users below.
            List<UserProfile> users = null;
            if (this.users != null)
            {
                users = new List<UserProfile>(this.users.Count);
                foreach (CommunityUserProfile item in this.users)
                {
                    UserProfile user = item.user;
                    // Each wrapper must carry a user, because privacy is written to it before it
                    // is added.
                    user.privacy = item.hasPrivacy();
                    users.Add(user);
                }
            }
            return users;
        }
        /// <summary>
        /// Works like FormatUsers for devices: null when nemos is null, otherwise one device per
        /// wrapper in order, with privacy taken from that wrapper's hasPrivacy.
        /// </summary>
        public List<UserDevice> FormatNemos()
        {
            List<UserDevice> nemos = null;
            if (this.nemos != null)
            {
                nemos = new List<UserDevice>(this.nemos.Count);
                foreach (CommunityUserDevice item in this.nemos)
                {
                    UserDevice nemo = item.nemo;
                    // Each wrapper must carry a nemo, because its privacy field is assigned here.
                    nemo.privacy = item.hasPrivacy();
                    nemos.Add(nemo);
                }
            }
            // Callers get null, not an empty list, when the circle has no nemos list.
            return nemos;

        }
    }
}
