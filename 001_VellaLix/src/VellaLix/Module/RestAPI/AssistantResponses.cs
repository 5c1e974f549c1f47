using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;

using Newtonsoft.Json;
using System.Windows;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 助手模块，URL: /api/v11/assistant, Method: Post 的响应
    /// </summary>
    public class AssistantResponses
    {
    }

    /// <summary>
    /// Member entry of a class meeting. Only the five string fields come from the server. Every
    /// [JsonIgnore] field below is local state that Newtonsoft neither reads nor writes, so a
    /// freshly deserialized item always starts with pid 0 and all flags false, and serializing it
    /// again drops them.
    /// </summary>
    public class MemberItem
    {
        /// <summary>
        /// Public fields without attributes are bound to JSON keys by name, so a field renamed away
        /// from its key is left null after deserialization.
        /// </summary>
        public string id;
        public string classEpId;
        public string uri;
        public string role;
        public string memberName;

        /// <summary>
        /// 服务器未返回，本地用于标识，需要由类似流化组件获取， 0表示未知
        /// </summary>
        [JsonIgnore]
        public uint pid = 0;
        /// <summary>
        /// 服务器未返回，本地用于标识是否已经离开
        /// </summary>
        [JsonIgnore]
        public bool isInClass = false;

        /// <summary>
        /// Local-only, like the flags around it. It is never filled from the response and resets to
        /// false on every deserialize.
        /// </summary>
        [JsonIgnore]
        public bool isInteraction = false;

        /// <summary>
        /// 服务器未返回，本地用于标识是否闭音
        /// </summary>
        [JsonIgnore]
        public bool isMute = false;

        /// <summary>
        /// 服务器未返回，本地用于标识是否已经举手
        /// </summary>
        [JsonIgnore]
        public bool handsUp = false;

        /// <summary>
        /// 服务器未返回，本地用于标识是否已经开启图像广播
        /// </summary>
        [JsonIgnore]
        public bool imageBroadcasting = false;
    }



    /// <summary>
    /// 班课列表，URL: /api/v11/assistant, Method: GET 的响应
    /// </summary>
    public class ClassItem
    {
        /// <summary>
        /// 本地班课ID
        /// </summary>
        public string id;

        /// <summary>
        /// 会议ID
        /// </summary>
        public string meetingId;

        /// <summary>
        /// 班课会议号
        /// </summary>
        public string classConfId;

        /// <summary>
        /// 互动平台ID
        /// </summary>
        public string platformId;

        /// <summary>
        /// 主题
        /// </summary>
        public string topic;

        /// <summary>
        /// 开始时间戳
        /// </summary>
        public long startTime;

        /// <summary>
        /// 结束时间戳
        /// </summary>
        public long endTime;

        /// <summary>
        /// 讲师
        /// </summary>
        public string speaker;

        /// <summary>
        /// 简介
        /// </summary>
        public string details;

        /// <summary>
        /// 课件ID
        /// </summary>
        public string courseItemId;

        /// <summary>
        /// 自动录制
        /// </summary>
        public bool automaticRecord;

        /// <summary>
        /// 进入班课之后，返回班课会议中的成员列表
        /// </summary>
        public List<MemberItem> memberList = null;

        /// <summary>
        /// 拉取班课列表后，本地替换为正确的服务器时间，可用于判断是否该班课已经过期
        /// </summary>
        public bool expired = true;

        /// <summary>
        /// 是否已经提醒过即将开始
        /// </summary>
        [JsonIgnore]
        public bool isReminded = false;

    }


    /// <summary>
    /// 班课助手的角色
    /// </summary>
    public class EduRoleResponse
    {
        /// <summary>
        /// The role is kept as the raw string sent by the server and is not mapped to a fixed set
        /// here.
        /// </summary>
        public string role;

    }

    /// <summary>
    /// 校园模式获取混元云会场会议号
    /// </summary>
    public class EduHYCloudRoomNoResponse
    {
        /// <summary>
        /// 云视讯会议号
        /// </summary>
        public string courseVid;

        /// <summary>
        /// 混元会场会议号
        /// </summary>
        public string classNo;
    }

    /// <summary>
    /// 校园模式根据域名获取终端IP
    /// </summary>
    public class EduDeviceIpByDNResponse
    {
        /// <summary>
        /// 终端内网IP
        /// </summary>
        public string innerIp;
    }

    /// <summary>
    /// URL: /api/classinfo 错误返回码
    /// </summary>
    public class ErrorResponse
    {
        /// <summary>
        /// 错误码
        /// </summary>
        public int errorCode;

        /// <summary>
        /// 开发人员反馈信息
        /// </summary>
        public string developerMessage;

        /// <summary>
        /// 用户提示信息
        /// </summary>
        public string userMessage;

        /// <summary>
        /// 更多信息
        /// </summary>
        public string moreInfo;
    }

    /// <summary>
    /// URL: /api/classinfo，Method:POST的响应
    /// </summary>
    public class VerifyResponse
    {
        /// <summary>
        /// 会议比特会号
        /// </summary>
        public string classConfId;

        /// <summary>
        /// true-密码正确，false-密码错误
        /// </summary>
        public bool verifyResult;

        /// <summary>
        /// 直播ID， 预留给 云直播服务器对接，目前为空
        /// </summary>
        public string liveVideoId;

        /// <summary>
        /// CMS会议的会议密码，预留给 云Nemo服务器对接，目前为空
        /// </summary>
        public string password;
    }

    /// <summary>
    /// URL: /api/classinfo/{classConfId}，Method:GET的响应
    /// </summary>
    public class LiveInfoResponse
    {
        /// <summary>
        /// "Ready"-准备, "OnLive"- 直播中， "Closed"-会议结束
        /// </summary>
        public string status;

        /// <summary>
        /// 回放地址
        /// </summary>
        public string reviewUrl;
    }

    /// <summary>
    /// 调用获取设备列表返回的数据
    /// </summary>
    public class DepartmentTree
    {
        /// <summary>
        /// 0 : 响应正常
        /// 非0 : 响应错误
        /// ex> 2 : token验证错误
        /// </summary>
        public int state;
        /// <summary>
        /// 响应结果
        /// true : 正常
        /// false : 错误
        /// </summary>
        public bool success;

        /// <summary>
        /// 错误返回信息
        /// </summary>
        public string message;

        /// <summary>
        /// data块数据
        /// </summary>
        public DepartmentTreeData data;
    }// Class DepartmentTree

    /// <summary>
    /// Matches the nested "data" object, so the payload sits at DepartmentTree.data.data. Either
    /// level is null when the server omits it.
    /// </summary>
    public class DepartmentTreeData
    {
        public DepartmentTreeDataItem data;
    } // Class DepartmentTreeData

    public class DepartmentTreeDataItem
    {
        public Departments departments;
        /// <summary>
        /// Stays null rather than empty when the key is missing, so check it before iterating.
        /// </summary>
        public List<Groups> groups = null;
    }// Class DepartmentTreeDataItem

    /// <summary>
    /// A missing count or contactShow deserializes as 0, so 0 does not prove the server sent zero.
    /// </summary>
    public class Groups
    {
        public string id;
        public string name;
        public bool visible;
        public bool callable;
        public string confNumber;
        public int count;
        public int contactShow;
    }// Class Groups

    /// <summary>
    /// Recursive through childs. id is a long while parentId is a string, so matching a child to
    /// its parent needs a conversion.
    /// </summary>
    public class Departments
    {
        public long id;
        public string name;
        public long order;
        public int count;
        public string depCode;
        public string parentId;

        /// <summary>
        /// A leaf may have null here instead of an empty list.
        /// </summary>
        public List<Departments> childs = null;
    }// Class Departments


    #region new DepartmentTree

    /// <summary>
    /// 调用新的树接口返回的数据
    /// </summary>
    public class NewDepartmentTree
    {
        /// <summary>
        /// 0 : 响应正常
        /// 非0 : 响应错误
        /// ex> 2 : token验证错误
        /// </summary>
        public string info;

        /// <summary>
        /// Unlike the older DepartmentTree, status is numeric and the message text is the string
        /// info.
        /// </summary>
        public int status;

        public NewDepartmentTreeData data;
    }

    /// <summary>
    /// Payload of the newer tree response. departments, groups and meetingRooms all default to null
    /// and stay null when their keys are absent.
    /// </summary>
    public class NewDepartmentTreeData
    {
        /// <summary>
        /// Kept as a string and never parsed here.
        /// </summary>
        public string version;

        /// <summary>
        /// 是否隐藏手机号和邮箱 true-隐藏人员手机号和email false-显示
        /// </summary>
        public bool isHidePhone;

        /// <summary>
        /// null
        /// </summary>
        public string displayOrder;

        /// <summary>
        /// null
        /// </summary>
        public string isFilterRule;

        public Departments departments = null;
        public List<Groups> groups = null;

        /// <summary>
        /// 企业id
        /// </summary>
        public string enterpriseld;

        /// <summary>
        /// 企业外
        /// </summary>
        public ExternalZoners externalZoners;

        /// <summary>
        /// Null rather than empty when the key is missing.
        /// </summary>
        public List<MeetingRooms> meetingRooms = null;
    }

    /// <summary>
    /// Every value, including numeric ones, is held as a string. deptAndSubDeptIds is a single
    /// string and is not split into a list.
    /// </summary>
    public class MeetingRooms
    {
        /// <summary>
        /// id = 会议号
        /// </summary>
        public string id;

        /// <summary>
        /// Bound to the JSON key by this exact spelling, so it must not be renamed without a
        /// JsonProperty attribute.
        /// </summary>
        public string mettingNumber;

        /// <summary>
        /// nameCode=数字编码 name=姓名
        /// </summary>
        public string displayName;
        public string deptId;
        public string deptName;

        /// <summary>
        /// 属性有保持contactName和contactPhone兼容的属性，一起返回
        /// </summary>
        public string contact;
        public string nameCode;
        public string ownerUserId;
        public string deptAndSubDeptIds;
        public string deptAllFlag;
    }

    /// <summary>
    /// Same shape as Departments, but its children are typed as Departments, so the whole subtree
    /// below this root uses that type.
    /// </summary>
    public class ExternalZoners
    {
        public long id;
        public string name;
        public long order;
        public int count;
        public string depCode;
        public string parentId;

        public List<Departments> childs = null;
    }
    #endregion

    #region old DevicesResponse

    /// <summary>
    /// 调用获取设备列表返回的数据
    /// </summary>
    public class DevicesResponse
    {
        /// <summary>
        /// 0 : 响应正常
        /// 非0 : 响应错误
        /// ex> 2 : token验证错误
        /// </summary>
        public int state;
        /// <summary>
        /// 响应结果
        /// true : 正常
        /// false : 错误
        /// </summary>
        public bool success;

        /// <summary>
        /// 错误返回信息
        /// </summary>
        public string message;

        /// <summary>
        /// data块数据
        /// </summary>
        public DevicesResponseData data;
    }// Class DevicesResponse

    /// <summary>
    /// The older response nests DeviceItems one level deeper (data.data) than NewDevicesResponse,
    /// which holds it directly in data.
    /// </summary>
    public class DevicesResponseData
    {
        public DeviceItems data;
    }// Class DevicesResponseData
    #endregion
    /// <summary>
    /// Newer device list response. DeviceItems sits directly under data, and status is an int with
    /// the message in info.
    /// </summary>
    public class NewDevicesResponse
    {
        /// <summary>
        /// 0 : 响应正常
        /// 非0 : 响应错误
        /// ex> 2 : token验证错误
        /// </summary>
        public string info;
        public int status;

        public DeviceItems data;
    }

    /// <summary>
    /// 获取所有列表 (部门|联系人 （设备|组）)
    /// </summary>
    public class DeviceItems
    {
        /// <summary>
        /// 该设备的页码
        /// </summary>
        public int pageIndex;

        /// <summary>
        /// 该设备一页的数据量
        /// </summary>
        public int pageSize;

        /// <summary>
        /// 一共有多少页
        /// </summary>
        public int totalPage;

        /// <summary>
        /// 该设备的数据量
        /// </summary>
        public int totalElements;

        /// <summary>
        /// 设备列表
        /// </summary>
        public List<DeviceItem> content;
    }

    /// <summary>
    /// 设备
    /// </summary>
    public class DeviceItem
    {
        /// <summary>
        /// 设备的唯一标识 联系人为部门id
        /// id一样设备类型 沿用设备的id｜details的id
        /// 组 沿用items的id 并且加字段type
        /// 不隐藏的话  单个id ex> id = "100"
        /// 隐藏的话　id="100,200"
        /// </summary>
        public string id;

        /// <summary>
        /// 设备的地址
        /// </summary>
        public string avatar;

        /// <summary>
        ///  设备的电话
        /// </summary>
        public string phone;

        /// <summary>
        /// 设备的姓名
        /// 联系人等于 更新的 || 新的
        /// </summary>
        public string name;

        /// <summary>
        /// 设备的会议号
        /// 如果type == 5 && 设备有加入会议设备的话才会带值
        /// </summary>
        public string number;

        /// <summary>
        /// 设备类型
        /// 1 リチャード
        /// 2 PC客户端(Android)
        /// 3 PC客户端(Windows)
        /// 4 黑霸王(Bruce R300 V200 V6 等黑盒子)
        /// 5 会议
        /// 6 Phone
        /// 7 lisa Mini
        /// 8 小M
        /// 9 iPhone
        /// 10 iPhone HD
        /// 11 PC客户端IOS (下线)         
        /// 12 Foldable HD
        /// 13 Room Kit Pro
        /// 14 Desk Pro
        /// 15 FlatX Node
        /// 16 云Nemo
        /// 22 Cisco Third-party 
        /// 会议号：5
        /// 联系人：99
        /// 常用群：80
        /// 部门群： 81
        /// 自建群＝82
        /// </summary>
        public int type;

        /// <summary>
        /// 客户端类型
        /// terminalType 20 pc客户端IOS  21安卓PC客户端
        /// 客户端 type == 2 3 11 客户端类型 20安卓 21IOS
        /// 0 不是客户端
        /// 1 安卓手机
        /// 2 安卓pad
        /// 3 苹果手机
        /// 4 苹果pad
        /// 20 PC客户端(IOS) (下线)
        /// 21 PC客户端(Android)
        /// 22 PC客户端(Windows)
        /// 23 Guest客户端
        /// 51 pc助手客户端
        /// 61 rayneo git x pro客户端
        /// 62 rayneo air pro客户端
        /// </summary>
        public int clientType;

        /// <summary>
        /// 部门id ==0 对应是所有部门
        /// </summary>
        public int departmentId;

        /// <summary>
        /// 设备的会议号
        /// type == 1 || type == 6 || type == 9 || type == 10 里面有值
        /// </summary>
        public string confNumber;

        /// <summary>
        /// 设备属于的部门
        /// 貌似隐藏用到
        /// type == 5||type == 99不返回
        /// 还有4
        /// node有
        /// 
        /// 可能多个　ex> id="100，200，300"
        /// </summary>
        public string departments;

        /// <summary>
        /// 可能跟groups一起用　看flag
        /// flag 1表示分组是生成的
        /// </summary>
        public string groupId;

        /// <summary>
        /// email
        /// </summary>
        public string email;

        /// <summary>
        /// 转拼音后的name
        /// </summary>
        public string namePinyin;

        /// <summary>
        /// 是否需要特殊字符转换
        /// </summary>
        public string hasDeal;

        /// <summary>
        /// 不为空的话　书否给行号
        /// </summary>
        public string order;

        /// <summary>
        /// 出现type == 1 时 createrea 没有值 用返回的uri查询设备
        /// 设备的通话地址 type %(5) > 1 会返回该值
        /// </summary>
        public string callUri;

        /// <summary>
        /// 关联部门的Id 目测只有c客户端会隐藏到子部门
        /// </summary>
        public List<int> departmentIds;

        /// <summary>
        /// 通讯号
        /// webrtc用　不是真正的号码　不要显示
        /// </summary>
        public string callNum;

        /// <summary>
        /// 企业id
        /// </summary>
        public string enterpriseId;

        /// <summary>
        /// no values
        /// </summary>
        public string position;

        /// <summary>
        /// 电视墙用的设备码
        /// </summary>
        public string deviceSn;

        /// <summary>
        /// 群置顶概念
        /// </summary>
        public int top;

        /// <summary>
        /// 群置顶排序，0代表用户普通手动创建群组的置顶，非0排序由模块端决定
        /// </summary>
        public int topOrder;

        /// <summary>
        /// 是否是好友
        /// </summary>
        public int isFriend;

        /// <summary>
        /// 当该值为null时，说明不存在父部门；如果存在父部门，则示例：[-1，1，5]
        /// 其中当出现-1时，表端要去判断之前是否有缓存跟部门名称，如果有使用缓存的根部门名称，根据当前的path取得当前联系人所在部门的路径
        /// 为了更好的兼容性，要求前端给出的接口支持传入不同的根部门名称
        /// </summary>
        public List<string> parentDeptPath;


        /// <summary>
        /// 是否在隐藏列表里 true-隐藏 false-非隐藏
        /// </summary>
        public string hide;

        /// <summary>
        /// 到期时间如果是企业终端，则显示企业的到期时间；
        /// 个人根据用户id返回终端到期时间，如果个人在多企业时，需要选择对应企业
        /// 的终端到期时间，格式毫秒数
        /// </summary>
        public string expirationTime;

        /// <summary>
        /// 区域码
        /// </summary>
        public string ccode;

        /// <summary>
        /// 区域码(大写)
        /// </summary>
        public string cCcode;
    }

    /// <summary>
    /// isMian and cCdoe bind to their JSON keys by spelling, so they must stay as written unless
    /// JsonProperty is added.
    /// </summary>
    public class DeptInfos
    {
        /// <summary>
        /// 是否为设备主属，false:联系人部门关系，true:设备部门关系
        /// </summary>
        public bool isMian;

        /// <summary>
        ///  部门编号
        /// </summary>
        public int deptId;

        /// <summary>
        /// 到期时间
        /// </summary>
        public string expirationTime;

        /// <summary>
        /// 区域码
        /// </summary>
        public string ccode;

        /// <summary>
        /// 区域码(大写)
        /// </summary>
        public string cCdoe;
    }


    #region 统一包装 调用
    /// <summary>
    /// itemType is fixed at construction. Newresp and resp are both public and start null, so a
    /// reader should check the one it is about to use.
    /// </summary>
    public class GetMemberResponse
    {
        public ITEM_TYPE itemType;
        /// <summary>
        /// There is no parameterless constructor, so Newtonsoft can only build this type through
        /// this constructor.
        /// </summary>
        public GetMemberResponse(ITEM_TYPE type)
        {
            itemType = type;
        }

        public NewDevicesResponse Newresp;
        public DevicesResponse resp;
    }

    #endregion
    /// <summary>
    /// URL: api/users/{userId}/members?type=2 -r200以及之后为type=2
    /// </summary>
    public class PairedMemberResponse
    {
        /// <summary>
        /// A missing success reads as false and a missing errorCode reads as 0.
        /// </summary>
        public string logId;
        public bool success;
        public string message;
        public int errorCode;

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        public List<PairedMemberItem> data;
    }

    public class PairedMemberItem
    {
        public string name;             // 本地表端构建的位置
        public string id;
        public string number;           // webrtc返回的号码无法显示
    }

    /// <summary>
    /// URL: api/users/{userId}/members?type=2 
    /// </summary>
    public class AddPairedMemberData
    {
        public string userId;
        /// <summary>
        /// Serialized as-is. A null list is written as JSON null, not as an empty array.
        /// </summary>
        public List<AddMemberInfo> memberInfos;
    }

    public class AddMemberInfo
    {
        public string memberId;
        /// <summary>
        /// The type is sent as a string, not as a number.
        /// </summary>
        public string type;
    }

    #region 好友->快速会议
    /// <summary>
    /// 快速会议返回值
    /// </summary>
    public class QuickClassesResponse
    {
        public string type;
        public QuickClassesData data;
    }

    /// <summary>
    /// 快速会议
    /// </summary>
    public class QuickClassesData
    {
        /// <summary>
        /// 会议id
        /// </summary>
        public string classConfId;

        /// <summary>
        /// 邀请成员
        /// </summary>
        public List<DeviceNumber> deviceList;
    }

    /// <summary>
    /// 邀请的设备相关
    /// </summary>
    public class DeviceNumber
    {
        /// <summary>
        /// 通讯URI
        /// </summary>
        public string number;
    }

    #endregion

    #region 添加教育模式终端相关
    /// <summary>
    /// Because data is object, Newtonsoft leaves it as a JObject or JArray for structured values,
    /// or a primitive for scalars. Callers must convert it themselves.
    /// </summary>
    public class EduResponse
    {
        public string logId;
        public bool success;
        public string message;
        public int errorCode;

        public object data;

    }
    #endregion

    #region Invite
    /// <summary>
    /// invite请求参数
    /// </summary>
    public class InviteData
    {
        /// <summary>
        /// 当前会议中用户id
        /// </summary>
        public string userId;

        /// <summary>
        /// 会议id
        /// </summary>
        public string conferenceNumber;

        /// <summary>
        /// 部门id
        /// </summary>
        public List<string> depIds;

        /// <summary>
        /// 企业id
        /// </summary>
        public string enterpriseId;

        /// <summary>
        /// 人员
        /// </summary>
        public List<DeviceItem> invitedUserFormList;

        /// <summary>
        /// 群id
        /// </summary>
        public List<string> groupIds;
    }
    #endregion

    /// <summary>
    /// 通话记录相关
    /// </summary>
    public class CallHistory
    {
        /// <summary>
        /// 通话记录日志中的url地址
        /// </summary>
        public string callUrl { get; set; }

        /// <summary>
        /// 0: mac call, 1: answer call, 2: drop call
        /// </summary>
        public int callType { get; set; }

        /// <summary>
        /// SIP URI or meeting number
        /// </summary>
        public string target { get; set; }


        /// <summary>
        /// 拨打
        /// </summary>
        public static readonly int TypeMackCall = 0;

        /// <summary>
        /// 应答
        /// </summary>
        public static readonly int TypeAnswerCall = 1;

        /// <summary>
        /// 挂断
        /// </summary>
        public static readonly int TypeDropCall = 2;
    }

    /// <summary>
    /// 终端联网测试中调用回调返回结果
    /// </summary>
    public class ConnectTestCallBackData
    {
        /// <summary>
        /// 终端联网测试目标
        /// </summary>
        public connectionTestInfo testTarget;

        /// <summary>
        /// 次序
        /// </summary>
        public int sequence;
    }

    /// <summary>
    /// 终端联网测试中上报测试结果信息
    /// </summary>
    public class ConnectTestResultReport
    {
        /// <summary>
        /// 次序
        /// </summary>
        public int sequence;

        /// <summary>
        /// 测试类型 与connectionTestInfoType定义中的一致
        /// </summary>
        public int type;

        /// <summary>
        /// 上报结果
        /// </summary>
        public testResult[] test;

        /// <summary>
        /// 终端联网测试中上报结果信息第二级结构体
        /// </summary>
        public class testResult
        {
            /// <summary>
            /// 地址,上报地址格式由调用方指定的connectionTestInfo 中 type字段决定
            /// </summary>
            public string addr;

            /// <summary>
            /// 测试结果, 与connectionTestInfo定义中的testResultType类型保持一致
            /// </summary>
            public string result;

            /// <summary>
            /// 失败原因
            /// </summary>
            public string reason;
        };
    }

    /// <summary>
    /// 终端联网测试中调用上报读取业务方结果方法than
    /// </summary>
        public class ConnectTestReportCallBackData
    {
        /// <summary>
        /// 上报结果
        /// </summary>
            public ConnectTestResultReport reportResult;

        /// <summary>
        /// 网络联网测试重试标志 0为不需要重试，1为需要重试
        /// </summary>
            public int retry;
    }

    public class AutonetTestServer
    {
        public string netTestServer;
    } 
    /// <summary>
    /// The nullable ints separate a missing key (null) from a real 0. type is not nullable, so a
    /// missing key reads as 0.
    /// </summary>
    public class CloudMeetingResource
    {
        //数字号码
        public string number;
        //入口地址
        public string jdUrl;
        //属性，比如对应的服务器
        public string attribute;
        //类型
        public int type;
		//会场授权上限
        public int? fixedSession;
		//总量
        public int? total;
		//科室已分配量
        public int? depAllocated;
		//个人已分配量
        public int? selfAllocated;
		//购买地址
        public string buyUrl;
		//计费类型
        public string chargeType;
        //已发放数量
        public int? count;
		// 名称
        public string name;
    }

    public class CloudMeetingResponseData
    {
        public int code;
        public string msg;
        /// <summary>
        /// Maps the JSON key "data" onto CloudMeetingData. Without it this field would not bind,
        /// and serializing writes it back as "data".
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public CloudMeetingResource CloudMeetingData ;

    }
    /// <summary>
    /// URL: /api/users/shareCode 针对Orange4解决验证码失效的问题
    /// </summary>
    public class ShareCodeVO
    {
        /// <summary>
        /// content and leftTime come from the server. The two ignored fields are set locally and
        /// default to DateTime.MinValue and 0 until assigned.
        /// </summary>
        public string content { get; set; }
        public long leftTime { get; set; }
        [JsonIgnore]
        public DateTime storedTime { get; set; }  // Share Code存储的时间
        [JsonIgnore]
        public long storeDuration { get; set; }  // Share Code存储时间长度
    }

    /// <summary>
    /// 手机扫描登录 T50 二维码信息
    /// </summary>
    public class LoginQRInfo
    {
        /// <summary>
        /// token and expires come from the server. storedTime and storeDuration are never
        /// deserialized and start at DateTime.MinValue and 0.
        /// </summary>
        public string content { get; set; }
        public string token {get; set;}
        public long expires { get; set; }
        [JsonIgnore]
        public DateTime storedTime { get; set; }  // Login QR存储的时间
        [JsonIgnore]
        public long storeDuration { get; set; }  // Login QR存储时间长度
    }

    /// <summary>
    /// URL: /api/loginScan/status/{token} 返回的二维码扫描状态 针对详细见RestAPI中有关解释 M002 客户端扫描客户端登录UI扩展细节
    /// </summary>
    public class LoginQRstatus
    {
        public int code { get; set; }
        public string message { get; set; }
    }


    #region EOP领取代金券
    /// <summary>
    /// data is null when the response carries no "data" key.
    /// </summary>
    public class ScheduleResponse {

        /// <summary>
        /// 返回结果码
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// 返回结果描述
        /// </summary>
        public string msg { get; set; }

        public ScheduleData data { get; set; }

    }

    /// <summary>
    /// 会议日程响应数据
    /// </summary>
    public class ScheduleData
    {

        #region 日程基础属性

        /// <summary>
        /// 日程ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 日程开始时间
        /// </summary>
        public long startTime { get; set; }

        /// <summary>
        /// 日程结束时间
        /// </summary>
        public long endTime { get; set; }

        /// <summary>
        /// 日程主题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 会议地点
        /// </summary>
        public string address { get; set; }

        /// <summary>
        /// 日程详情
        /// </summary>
        public string details { get; set; }

        /// <summary>
        /// 组织者ID 第三方会议时 是讲师或者主持人用户ID
        /// </summary>
        public long owner { get; set; }

        /// <summary>
        /// 组织人姓名
        /// </summary>
        public string ownerName { get; set; }

        /// <summary>
        /// 组织人头像
        /// </summary>
        public string ownerAvatar { get; set; }

        /// <summary>
        /// 会议号
        /// </summary>
        public string conferenceNumber { get; set; }

        /// <summary>
        /// 0-企业会议 1-个人会议
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// -1-不需要 0-准时提醒 1-提前5分钟提醒 2-提前15分钟提醒 3-提前半小时提醒 4-提前1小时提醒
        /// </summary>
        public int reminder { get; set; }

        /// <summary>
        /// 创建时间 时间戳毫秒
        /// </summary>
        public long createTime { get; set; }

        /// <summary>
        /// 日程参与人员
        /// </summary>
        public List<Participants> participants { get; set; }

        /// <summary>
        /// 会议额外属性
        /// </summary>
        public Extras extras { get; set; }

        /// <summary>
        /// 极简会议密码
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// 周期事件 周几 1-7
        /// </summary>
        public int week { get; set; }

        /// <summary>
        /// 周期会议的ID
        /// </summary>
        public string periodEventId { get; set; }

        /// <summary>
        /// 周期会议是否修改并保存 1-已修改 0-未修改
        /// </summary>
        public int meetingType { get; set; }

        /// <summary>
        /// 周期事件 标记事件热点
        /// </summary>
        public int periodIndex { get; set; }

        /// <summary>
        /// 周期事件 会议详情
        /// </summary>
        public string periodDetail { get; set; }

        /// <summary>
        /// 周期事件 会议开始时间
        /// </summary>
        public long periodStartTime { get; set; }

        /// <summary>
        /// 周期事件 会议结束时间
        /// </summary>
        public long periodEndTime { get; set; }

        /// <summary>
        /// 周期事件 会议主题
        /// </summary>
        public string periodContent { get; set; }

        /// <summary>
        /// 绑定的企业ID
        /// </summary>
        public string enterpriseId { get; set; }

        /// <summary>
        /// 云会议时支持多语言：en_US,zh_CN,ja,th
        /// </summary>
        public string locale { get; set; }

        /// <summary>
        /// 云会议 设置会控密码
        /// </summary>
        public string conferenceControlPassword { get; set; }

        /// <summary>
        /// 父会议id 子会议返回
        /// </summary>
        public string parentId { get; set; }
        /// <summary>
        /// 父会议主题 子会议返回
        /// </summary>
        public string parentTitle { get; set; }

        /// <summary>
        /// 1-预约一场大型会议； 0-普通会议
        /// </summary>
        public int bigConference { get; set; }

        /// <summary>
        /// 创建子会议的会议室的ID
        /// </summary>
        public int rootConferenceNumber { get; set; }

        /// <summary>
        /// 子会议对应的父预约ID
        /// </summary>
        public string rootScheduledMeetingid { get; set; }

        /// <summary>
        /// 子会议对应的父会议主题
        /// </summary>
        public string rootMeetingTitle { get; set; }

        /// <summary>
        /// 创建父会议的身份 0-参会者 1-主持人 2-讲师
        /// </summary>
        public string rootMeetingOperator { get; set; }

        /// <summary>
        /// 创建子会议的会议室模板ID
        /// </summary>
        public string rootTemplateUuid { get; set; }

        /// <summary>
        /// 会议模板ID
        /// </summary>
        public string meetingTemplateId { get; set; }

        #endregion
    }
    /// <summary>
    /// 日程参与人员信息
    /// </summary>
    public class Participants
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 0-内部
        /// 1-外部
        /// 2-设备
        /// 3-MCU
        /// 5-TMR/TMS
        /// </summary>
        public int type { get; set; }

        /// <summary>
        /// 用户邮箱
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public int deviceType { get; set; }

        /// <summary>
        /// 用户di地址
        /// </summary>
        public string di { get; set; }

        /// <summary>
        /// 设备会议号
        /// </summary>
        public string number { get; set; }

        /// <summary>
        /// 用户头像
        /// </summary>
        public string avatar { get; set; }

        /// <summary>
        /// 子类型 1 第三方讲师 0 其他
        /// </summary>
        public int subType { get; set; }

        /// <summary>
        /// 会议额外属性
        /// </summary>
        public string extras { get; set; }
    }

    /// <summary>
    /// 会议额外属性
    /// </summary>
    public class Extras
    {
        /// <summary>
        /// 是否自动录制 0 不录制 1 自动录制 
        /// </summary>
        public string autoRecord { get; set; }

        /// <summary>
        /// 会议封面背景图片(会议详情页面顶部图片) 
        /// </summary>
        public string mainImage { get; set; }

        /// <summary>
        /// 如果伟大则自动邀请TMR 
        /// </summary>
        public string autoInvite { get; set; }

        /// <summary>
        /// 随机会议类型 
        /// </summary>
        public string randomConferenceType { get; set; }
    }
    #endregion


    public class EnterpriseInfo{
        /// <summary>
        /// 企业id
        /// </summary>
        public string id{get;set;}
        /// <summary>
        /// 企业管理员手机号国家码
        /// </summary>
        public string adminPhoneCountryCode { get; set; }
        /// <summary>
        /// 企业管理员手机号
        /// </summary>
        public string adminPhone { get; set; }
        /// <summary>
        /// 企业管理员姓名
        /// </summary>
        public string adminName { get; set; }
        /// <summary>
        /// 企业管理员邮箱
        /// </summary>
        public string adminMailbox { get; set; }
        /// <summary>
        /// 企业名称
        /// </summary>
        public string enterpriseName { get; set; }
        /// <summary>
        /// 企业所在国家
        /// </summary>
        public string countryCode { get; set; }
        /// <summary>
        /// 经销商名称
        /// </summary>
        public string distributor { get; set; }
        /// <summary>
        /// 企业来源
        /// </summary>
        public string source { get; set; }
        /// <summary>
        /// 公司域名
        /// </summary>
        public string buffetDomain { get; set; }
        /// <summary>
        /// 域名是否已校验，1-是，0-否
        /// </summary>
        public bool verified { get; set; }
        /// <summary>
        /// 是否是经销商，1-是，0-否
        /// </summary>
        public bool isDistributor { get; set; }
        /// <summary>
        /// 是否开启自主申请加入功能，true:开启，false：关闭
        /// </summary>
        public bool applyToJoin { get; set; }
        /// <summary>
        /// 详细地址
        /// </summary>
        public string detailAddress { get; set; }
        /// <summary>
        /// 企业电话
        /// </summary>
        public string contactNumber { get; set; }
    }

    /// <summary>
    /// These are const, so their values are compiled into every caller. Changing one requires
    /// rebuilding the assemblies that use it.
    /// </summary>
    public class EndMeetingCode
    {
        public const int CodeSuccess = 0;

        public const int CodeNotConferenceRoom = 25;
        public const int ErrorCodeNotConferenceRoom = 25;

        public const int CodeNotRoomOwner = 26;
        public const int ErrorCodeNotRoomOwner = 25;

        public const int CodeSkExpired = 2;
        public const int ErrorCodeSkExpired = 2;
    }


    /// <summary>
    /// A missing code deserializes as 0, which equals EndMeetingCode.CodeSuccess.
    /// </summary>
    public class EndMeetingResponse
    {
        public int code;
        public string data;
        public int errorCode;
        public string errorMessage;
    }

    /// <summary>
    /// Every nested config object is null when its key is absent from the response.
    /// </summary>
    public class MultiConfig{
        /// <summary>
        /// Literal compared or sent as the lowercase string "all".
        /// </summary>
        public const string All = "all";
        /// <summary>
        /// 切换企业之后，该配置属于哪个用户ID？ 服务器不再返回，保留兼容解析
        /// </summary>
        public string userId;

        /// <summary>
        /// 主界面 6不给返回 UIMain.cpp
        /// </summary>
        public UICustomizationConfigs uicustomization;

        /// <summary>
        /// 会议入口装饰入口
        /// </summary>
        public EntranceList entranceList;

        /// <summary>
        /// 该企业服务器配置
        /// </summary>
        public EnterpriseConfig enterpriseConfig;

        public AccountStatus accountStatus;

        /// <summary>
        /// The field shares its type's name, which is legal in C#. The JSON key it binds to is
        /// "EOPCustomizedConfig".
        /// </summary>
        public EOPCustomizedConfig EOPCustomizedConfig;
        
    }

    public class EntranceList{
        /// <summary>
        /// 会议入口装饰入口
        /// </summary>
        public List<Entrance> entrance;

    }

    /// <summary>
    /// voucherGiftPermission is a plain bool, so a missing key deserializes as false.
    /// </summary>
    public class Entrance{
        public string flag;
        public string name;

        public string url;

        public bool display;
        
        /// <summary>
        /// true领取优惠卷
        /// false授权领取优惠卷
        /// 当此字段未返回时不做任何权限操作按钮显示全量功能
        /// </summary>
        public bool voucherGiftPermission;
    }

    public class EnterpriseConfig{
        /// <summary>
        /// 区域区分
        /// EnterpriseOrUnit  ( 1 企业  8 事业部) String  O
        /// </summary>
        public string displayEnterpriseOrUnitString;

        /// <summary>
        /// 是否显示CMR图标
        /// </summary>
        public bool displayEnterpriseResource;
        /// <summary>
        /// 是否显示企业会议室升级提示
        /// </summary>
        public bool displayCloudMeetingRoomUpgradeBadge;
        /// <summary>
        /// 是否显示企业成员邀请界面
        /// </summary>
        public bool enableEnterpriseMemberInvatitionl;
        /// <summary>
        /// 是否开启点播分享功能
        /// </summary>
        public bool enableVodShare;

        /// <summary>
        /// A missing key reads as false.
        /// </summary>
        public bool enableApplySpeak;
    }

    /// <summary>
    /// A missing errorCode reads as 0, which is neither NoError (200) nor PasswordWillExpire (201)
    /// in AccountStatusErrorCode.
    /// </summary>
    public class AccountStatus
    {
        public string account;
        public bool retryLogin;
        public int errorCode;
        public string userMessage;
        public long clientTimeMillis;
        public long updateTimeMillis;
    }
    
    public class AccountStatusErrorCode
    {        
        public const int NoError = 200;
        public const int PasswordWillExpire = 201;
    }

    /// <summary>
    /// hideInviteTypeConfig starts null. The two string flags start as "true" (Boolean.TrueString
    /// lowered) and keep that value unless the JSON supplies its own.
    /// </summary>
    public class EOPCustomizedConfig
    {
        //默认全显示
        public List<string> hideInviteTypeConfig;

        public string showService188 = Boolean.TrueString.ToLower();

        public string enableShareMeetingLink = Boolean.TrueString.ToLower();
    }

    public class EnhancePasswordConfig
    {
        /// <summary>
        /// 会议入会密码开启开关
        /// </summary>
        public bool enhancePassword;
    }

    /// <summary>
    /// A missing key reads as false.
    /// </summary>
    public class BaseInfo
    {
        public bool virtualCellPhone;
    }
}
