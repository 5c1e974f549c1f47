/*
 * Holds only enumerations used by the REST and websocket code. They cover device-type codes, the
 * RestAPIResults outcome code that most IRestAPICallBacks methods receive, item, performance-tier
 * and platform kinds, scheduled-meeting change kinds, and the states of in-meeting sign-in, quiz,
 * evaluation and vote flows. RestAPIResults, ScheduledEventType and VoteQuizStatus list one
 * canonical member per value, followed by alias names assigned from those members, so code using
 * different spellings compares equal at run time. Most canonical members take implicit numbers, so
 * inserting one shifts every later value.
 */
using Newtonsoft.Json;
using WinXYSDK;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace VellaLix.Module.RestAPI
{
    /**
     * 目前定义的用户类型
     * 软终端: SOFT  
     * 硬终端: HARD  
     * Browser端: BROWSER
     */
    public enum RestAPIDeviceType
    {
        SOFT = 1,
        HARD = 2,
        BROWSER = 3,
        NEMONO = 4,
        DESKTOP = 5
    }

    /// <summary>
    /// NoError is the first member and has no initializer, so it is 0. That makes
    /// default(RestAPIResults) read as success: a result variable that is never assigned looks like
    /// NoError. Each following canonical member takes the previous value plus one.
    /// </summary>
    public enum RestAPIResults
    {
        NoError,                                         //success
        NoResponse,                                      //超时
        E_1000003_UserRegisterInLockedDays,              // 用户在禁止注册的时间内
        E_1000004_UserLoginUseCustomClient,              // 用户不允许登陆客户端终端
        E_400_Error,                                     //开放的API请求的入参出现问题。如，某入参名称错误，缺少必填; 指定的指定的用户SN不存在
        E_400_2030_PasswordExpired,                      // 账户密码时效失效，需要修改密码
        E_400_2034_ActivationCodeError,                  // 激活码校验失败
        E_400_2037_BindCodeError,                        // 绑定码校验失败
        E_400_3061_USEER_NOT_EXIST,                      //The applier cannot be found
        E_400_3080_InvalidPassword, //密码策略校验失败
        E_400_3903_NotEnterpriseMeeting,                 //当前设备归属的企业尚未进入会控OEM平台。参加企业会议无法保证成功率，但不影响个人会议的参加。
        E_400_3904_NoStorageSpace,                       //当前设备归属的企业账户下录制会议的录播空间已满。不允许新建会议录播。
        E_400_700001_TouchLicenseInvalid,                //无效的TouchCode
        E_400_700003_TouchLicenseUsed,                   //已绑定设备的TouchCode
        E_410_VersionTooLow,                            // 当前版本过低。服务端返回给终端版本过低，不允许登陆。用户需通过服务端升级流程升级到可用版本后登录
        E_401_InvalidConfPassword,                      // 会议口令不正确。
        E_403_UserPasswordError,                         //browser用户密码错误
        E_403_2001_InvalidAccountPsw,                   // 会议账户名或密码不正确。
        E_403_2008_InvalidDeviceSn,                     // 设备SN校验失败。
        E_403_2012_InvalidAccountT,                     // 会议账户名或帐号密钥不正确。
        E_403_2016_RestrictedUser,                      // 受限访问用户。用户在被运营侧指定“受限访问”后，不允许登录终端。
        E_403_2018_NotEnterpriseUser,                   // 非企业内部账户。企业安全模式开启后，禁止零散账户登录。
        E_403_2024_LOGIN_LICENSE_MAX_COUNT_EXCEED,      // 此帐户绑定的终端数已达上限，无法登录更多的终端。
        E_403_2030_PhoneNumberError,                    // 此手机号格式错误。
        E_403_2032_AlreadyRegistered,                   // 此手机号码已绑定过账户。
        E_403_2033_PhoneNumberNull,                     // 此手机号为空。
        E_403_2034_VertifyCodeError,                    // 校验码输入错误。
        E_403_2035_MaxRequestTimes,                     // 请求校验超过次数限制。
        E_403_2036_NotRegistered,                       // 此手机号未绑定过账户。
        E_403_2040_PasswordExpired,                     // 账户密码时效失效，需要修改密码
        E_403_2043_TwoStepVerify,                       // 需要二步验证
        E_403_3080_InvalidPassword,                     //密码策略校验失败
        E_403_4101_MaxRequestTimes,                     //重新输入次数尝试过多
        E_403_4102_VerifyCodeSendOver5TimesPer24H,      //24小时内验证超过5次
        E_403_4103_PswErrorOver5Times,                  //5次不正确
        E_403_4104_PasswordError,                       //设备密码校验码
        E_403_2009_TooManyCountCode,                    // 输入校验码过多。
        E_40X_600001_EmailExist,                        // 邮箱已注册
        USER_CONF_STORAGE_EXCEED,                       // 无权限。用户录制空间已满。当所属企业禁止录制模块的时候用户录制的也是这个错误码，但是可以在UI屏蔽这个模块
        DEP_CONF_STORAGE_EXCEED,                        // 无权限。部门录制空间已满, 组织录制空间已满。当所属企业禁止录制模块的时候用户录制的也是这个错误码，但是可以在UI屏蔽这个模块
        ENT_CONF_STORAGE_EXCEED,                        // 无权限。企业录制空间已满。当所属企业禁止录制模块的时候用户录制的也是这个错误码，但是可以在UI屏蔽这个模块
        invalid_token,                                  //TouchLicense token失效（比如：Counterpart × RV无感知重启）
        invalid_grant,                                  // 认证过期
        RECORD_EXCEED_CONCURRENCY_LIMIT,                // 录制并发超限
        E_400_2004_Emptyaccount,                        // 账号为空
        E_400_2009_PHONE_Need_CountryCode,              // 请输入国家码
        E_400_2025_permission_expired,                  // token过期
        E_400_2050_STR_REGISTER_ERROR_FOR_TAIWAN,       // 港澳台
        E_400_3069_enterprise_forbid_change_name,       // 不允许修改用户显示名
        E_500_1000010_REGIST_NOT_SUPPORT,               // 注册功能暂时未开启
        /// <summary>
        /// Counting from NoError at 0, ServerError is 50, and UNSPECIFIC_ERROR below is declared
        /// equal to it.
        /// </summary>
        ServerError,                                    //开放的API请求的鉴权参数异常（如Token无效、商户ID无效）以及会导致服务器无法响应的各种异常错误
        // 登录/注册页面用到、上面没有对应项的结果
        AccountNotBindPhone,                            // 账号没有绑定手机号, 需要先绑定
        NewPasswordSameWithOld,                         // 新密码与旧密码相同
        RegisterRestrictedAccountName,                  // 注册用的账号名受限
        E_SM_VERIFY_CODE_LOGIN_ERROR_USER_CONFLICT,     // 验证码登录: 用户冲突
        E_LOGIN_REPLACE_TOKEN_FAILED,                   // 登录时更换token失败
        E_LOGIN_ERROR_IGNORED,                          // 可以忽略的登录错误
        E_HTTP_CANCELLED,                               // 请求已取消
        E_LOGIN_CANCEL,                                 // 登录已取消
        // 其他文件对成功值的写法
        Success = NoError,
        RequestOK = NoError,
        RESTAPI_OK = NoError,
        REST_API_OK = NoError,
        E_OK = NoError,
        RestAPISuccess = NoError,
        _NO_ERROR = NoError,
        SUCCESS = NoError,
        RestAPIResults_Returned_OK = NoError,
        RestAPIResult_Success = NoError,
        RAE_OK = NoError,
        KSuc = NoError,
        // 其他文件对错误值的写法 (登录/注册/设置页面)
        NetError = NoResponse,
        E_TIME_OUT = NoResponse,
        UNSPECIFIC_ERROR = ServerError,
        /// <summary>
        /// BADUSER and BAD_PASSWORD both equal E_403_2001_InvalidAccountPsw, so a handler cannot
        /// branch between them.
        /// </summary>
        E_LOGIN_ERROR_BADUSER = E_403_2001_InvalidAccountPsw,
        E_LOGIN_ERROR_BAD_PASSWORD = E_403_2001_InvalidAccountPsw,
        E_LOGIN_ERROR_RESTRICTED = E_403_2016_RestrictedUser,
        E_LOGIN_ERROR_ENTERPRISE_NO_EXIST = E_403_2018_NotEnterpriseUser,
        E_LOGIN_ERROR_CLIENT_VERSION_TOO_LOW = E_410_VersionTooLow,
        TwoStepVerifyNeedInfo = E_403_2043_TwoStepVerify,
        E_LOGIN_TWO_STEP_VERIFY = E_403_2043_TwoStepVerify,
        UserPasswordExpired = E_403_2040_PasswordExpired,
        E_EXPECTATION_FAILED = E_403_2040_PasswordExpired,       // 登录页提示 PasswdExpiredTxt
        PasswordPolicyDetail = E_403_3080_InvalidPassword,
        PasswordInvalid = E_403_3080_InvalidPassword,
        AccountLocked = E_403_4103_PswErrorOver5Times,
        E_NEDNIU_CLOUD_TOUR_GUIDANCE = E_403_4103_PswErrorOver5Times,   // 登录页提示 loginFailureBy4103
        E_NEDNIU_CLOUD_TOUR_TUTORIAL = E_403_4104_PasswordError,        // 登录页提示 loginFailureBy4104New
        E_NEDNIU_CLOUD_CS03_1 = E_403_2009_TooManyCountCode,            // 登录页提示 loginFailureBy2009
        E_NEDNIU_USER_ONLEAVE = E_403_2024_LOGIN_LICENSE_MAX_COUNT_EXCEED,  // 登录页提示 loginFailureBy2024
        UserRegisterInLockedDays = E_1000003_UserRegisterInLockedDays,
        E_SM_VERIFY_CODE_USERNAME_ADMIN = E_1000003_UserRegisterInLockedDays,   // 登录页提示 TBUserRegisterInLockedDays
        VerifyCodeNotExist = E_403_2034_VertifyCodeError,
        E_SM_VERIFY_CODE_LOGIN_ERROR_CODE = E_403_2034_VertifyCodeError,
        E_LOGIN_ERROR_VERIFY_CODE_C_FRIENDLY = E_403_2034_VertifyCodeError,
        VerifySendMaxTimes = E_403_2035_MaxRequestTimes,
        ValidCodeCountOverLimit = E_403_2009_TooManyCountCode,
        E_SM_VERIFY_CODE_LOGIN_ERROR_MAX_ERROR_TIME_FAILED = E_403_4101_MaxRequestTimes,
        getVerificationCodeFations24H = E_403_4102_VerifyCodeSendOver5TimesPer24H,
        E_SENDCODE_EXCEED_24H_LIMIT = E_403_4102_VerifyCodeSendOver5TimesPer24H,
        NumAlreadyExists = E_403_2032_AlreadyRegistered,
        NumberAlreadyRegistered = E_403_2032_AlreadyRegistered,
        NumNotExists = E_403_2036_NotRegistered,
        EmailNumAlreadyExists = E_40X_600001_EmailExist,
        RestAPIResults_specific_email_exists = E_40X_600001_EmailExist,
        CellPhoneRegisterErrorForTaiwan = E_400_2050_STR_REGISTER_ERROR_FOR_TAIWAN,
        E_DISABLE_REGISTER = E_500_1000010_REGIST_NOT_SUPPORT,
        REST_API_ERR_NOT_PERMIT = E_400_3069_enterprise_forbid_change_name,
        E_LOGIN_ACCESS_TOKEN_EXPIRED = E_400_2025_permission_expired,
        /// <summary>
        /// Every alias carries an initializer. A new member appended here without one would take
        /// invalid_grant + 1, which is 43, the value of RECORD_EXCEED_CONCURRENCY_LIMIT, and would
        /// silently become another alias of it.
        /// </summary>
        E_LOGIN_REFRESH_TOKEN_EXPIRED = invalid_grant
    }

    /// <summary>
    /// Numbered implicitly from 0, so Device is also the default value of this type.
    /// </summary>
    public enum ITEM_TYPE { Device, Group, Department}

    /// <summary>
    /// This enum is internal, so it is visible only inside its assembly. It starts at 1, which
    /// leaves the default 0 outside the named tiers.
    /// </summary>
    internal enum PCPerfSpec
    {
        VeryLowSpec = 0x01,
        LowSpec = 0x02,
        NormalSpec = 0x03
    }
    /// <summary>
    /// TORRERA is 0 and therefore the default; BraraVex is 1.
    /// </summary>
    public enum PlatForm { TORRERA, BraraVex }

    /// <summary>
    /// The four canonical kinds are numbered 0 to 3 and the four aliases reuse them, so
    /// ScheduledEventAdd and Create are the same value.
    /// </summary>
    public enum ScheduledEventType
    {
        Create = 0,
        Update = 1,
        Cancel = 2,
        Reminder = 3,
        // AppUIState 的写法
        ScheduledEventAdd = Create,
        ScheduledEventEdit = Update,
        ScheduledEventDelete = Cancel,
        ScheduledEventReminder = Reminder
    }

    /// <summary>
    /// This has the same numbers as ScheduledEventType but is a separate type. IAccessMgrCallbacks
    /// passes this one for meeting notifications and ScheduledEventType for event notifications,
    /// and converting between the two needs an explicit cast.
    /// </summary>
    public enum ScheduledMeetingMsgType
    {
        Create = 0,
        Update = 1,
        Cancel = 2,
        Reminder = 3
    }

    /// <summary>
    /// None is -1, so MaintainOriginal needs its explicit 0. As a result default(VoteQuizStatus) is
    /// MaintainOriginal, not None.
    /// </summary>
    public enum VoteQuizStatus
    {
        None = -1,
        MaintainOriginal = 0,
        LaunchSign = 1,
        SignSuccess = 2,
        LaunchQuiz = 3,
        StartQuiz = 4,
        StopQuiz = 5,
        PublishQuizResultStart = 6,
        PublishQuizViewed = 7,
        PublishQuizResultStop = 8,
        LaunchEvaluate = 9,
        Evaluating = 10,
        EvaluateSuccessNotEnd = 11,
        EvaluateEnd = 12,
        LaunchVote = 13,
        StartVote = 14,
        StopVote = 15,
        PublishVote = 16,
        PublishVoteEnd = 17,
        PublishVoteResultViewed = 18,
        // 会中签到/答题/投票/课程评价在界面上的状态, 上面没有对应项的
        SignStopped,
        NotifyActionMuteMic,
        NotifyActionHandsUp,
        NotifyActionCameraOpen,
        NotifyActionEnd,
        NotifyViewResultActionEnd,
        InteractEnd,
        CheckAllFinish,
        NOT_SHOW,
        // 签到: 签到中, 已签到
        SignStarted = LaunchSign,
        VoteSigning = LaunchSign,
        Sign = SignSuccess,
        SdkSign = SignSuccess,
        VoteSignedIn = SignSuccess,
        // 答题: 收到发起, 打开答题窗口, 结束, 发布结果, 查看结果
        Voting = LaunchQuiz,
        Voted = StartQuiz,
        EndQuiz = StopQuiz,
        PublishQuizResult = PublishQuizResultStart,
        ViewResult = PublishQuizResultStart,
        ViewResulted = PublishQuizViewed,
        // 课程评价(问卷): 收到发起, 评价中(窗口打开、未提交), 已提交未结束, 结束
        QuestionnaireStarted = LaunchEvaluate,
        IndividuationQuizReceived = LaunchEvaluate,
        QuestionnaireNotSubmit = Evaluating,
        IndividuationQuizVoting = Evaluating,
        COURSE_EVALUATE_BEGIN = Evaluating,
        QuestionnaireSubmited = EvaluateSuccessNotEnd,
        IndividuationQuizHaveVoted = EvaluateSuccessNotEnd,
        COURSE_EVALUATE_H5_CLOSED = EvaluateSuccessNotEnd,
        QuestionnaireStopped = EvaluateEnd,
        // 投票: 收到发起, 打开投票窗口(未提交), 结束, 发布结果, 查看结果
        VoteStarted = LaunchVote,
        VoteNotSubmit = StartVote,
        VoteStopped = StopVote,
        PublishVoteResult = PublishVote,
        /// <summary>
        /// A member appended after this alias without an initializer would get 18 + 1 = 19 and
        /// coincide with SignStopped.
        /// </summary>
        ViewVoteResult = PublishVoteResultViewed
    }
}
