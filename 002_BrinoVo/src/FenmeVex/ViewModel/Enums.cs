using System;

namespace FenmeVex.ViewModel
{
    public enum LoginType
    {
        AccountPasswordLogin,//帐户登陆
        TwoStepVerifyVerifyCodeLogin,//二次验证-验证码方式登陆
        AccountVerifyCodeLogin,//帐户-验证码方式登陆(登陆时为该方式，强制改变了1.0的密码规则,修改后该处无0.0，由于对原有代码修改较多，保留原有逻辑)
        TwoStepVerifyPasswordLogin,//二次验证-密码方式登陆
        ScanQRCodeLogin,//扫码登陆
        AnonymousVerifyCodeLogin,//免登陆用户-验证码方式(包括用户没有账户密码、或者没有手机号码、或者用户没有绑定手机号和邮箱）
        AnonymousLogin,//免登陆用户-非验证码方式
        LinkTokenLogin,//link-会议链接
        /// <summary>
        /// Normal is AccountPasswordLogin (0), which is also what an unassigned LoginType holds.
        /// </summary>
        Normal = AccountPasswordLogin
    }

    /// <summary>
    /// 用于区分验证码的来源
    /// </summary>
    public enum VerifyCodeSource
    {
        VerifyCodeLogin,    //验证码登陆
        TwoStepVerify,      //两步验证
        ForgotPassword,     //帐户登陆=》忘记密码
        Register,           //注册账户
        AnonymousLogin,     //免登陆用户
        AnonymousJoinMeeting,   //免登陆入会
        NormalJoinMeeting       //入会
    }

    /// <summary>
    /// 验证码状态
    /// </summary>
    public enum VerifyCodeStatus
    {
        InitStatus,//初始按钮状态
        Noresponse,//等待重新发送
        StartSending,//开始发送验证码
        VerifySucessful,//验证码验证成功
        VerifyCodeError,//验证码错误
        Frequently,//用户重复请求短信验证发送过多导
        Expired//验证码已失效
    }

    /// <summary>
    /// 登陆状态枚举
    /// </summary>
    public enum ELoginState
    {
        /// <summary>
        /// E_LOGIN_INIT is 0, so it is the state a new ELoginState field starts in.
        /// </summary>
        E_LOGIN_INIT,           // 初始未登录状态，用于初始化登陆窗口
        E_LOGIN_LOGING,         // 正在登陆
        E_LOGIN_SUCCUSS,        // 登录成功
        E_LOGIN_FAIL_USER_PASSWORD,    // 登录失败，账号/密码错误
        E_LOGIN_FAIL_NOT_ENTERPRISE,   // 登陆失败，非Nemo企业
        E_LOGIN_FAIL_UNKNOWN    // 登录失败，未知错误
    }

    /// <summary>
    /// 升级状态
    /// </summary>
    public enum UpgradeState
    {
        /// <summary>
        /// Members are implicit ordinals from 0, so reordering them changes the number stored for
        /// each state.
        /// </summary>
        E_INIT,                 // 初始化状态
        E_HAS_NEW_VERSOIN,      // 打开软件检测到有新版本
        E_MANDATORY_UPGRADE,    // 强制升级中 10% -> 100%
        E_DOWNLOADING,          // 更新中
        E_FAILURE,              // 升级失败，请检查网络或者稍后重试。
        E_COMPLETED,            // 等等后台安装升级
    }

    /// <summary>
    /// 会议消息窗口显示类型
    /// </summary>
    public enum MsgIncallShowState
    {
        MsgIncallHide,
        MsgIncallShow,
        MsgIncallLongInfoShow,
    }

    public enum ShareCategory
    {
        Screen,
        Whiteboard,
        OtherSource,
        MediaFile,
        App,
        /// <summary>
        /// eCategorySystemScreen is the same value as Screen (0), not a separate category.
        /// </summary>
        eCategorySystemScreen = Screen,
    }

    /// <summary>
    /// 会议组通知 granted：点击切换会议 cancel：点击取消静默通知的弹窗 leave：离开组会议
    /// </summary>
    public enum GroupNotifyType
    {
        Granted, Cancel, Leave
    }

    /// <summary>
    /// 通话模式
    /// </summary>
    public enum UICallSessionMode
    {
        /// <summary>
        /// 纯会议模式
        /// </summary>
        CallOnly,
        /// <summary>
        /// NemoLive模式
        /// </summary>
        NemoLive,
        /// <summary>
        /// Normal and CallIn both equal CallOnly (0), and Summary equals NemoLive (1). Only one
        /// name per value can appear as a switch case, and ToString may print any of them.
        /// </summary>
        Normal = CallOnly,
        CallIn = CallOnly,
        Summary = NemoLive
    };

    /// <summary>
    /// 设置显示路由
    /// </summary>
    public enum SetPageRoute
    {
        SetGereralPage,
        SetCloudPage,
        SetAudioPage,
        SetVideoPage,
        SetFeedbackPage,
        SetAboutPage,
        SetManagePage,
        /// <summary>
        /// GotoSetGereralPage is SetGereralPage (0) under another name, so both route to the same
        /// page.
        /// </summary>
        GotoSetGereralPage = SetGereralPage
    }

    public enum FeccCapability
    {
        /// <summary>
        /// Each capability is a separate bit, so several combine with | and are tested with &amp;.
        /// FECC_CAP_NONE (0) means no bit is set.
        /// </summary>
        FECC_CAP_NONE = 0x0,
        FECC_CAP_HORIZONTAL = 0x0002,
        FECC_CAP_VERTICAL = 0x0004,
        FECC_CAP_FRONT_BACK = 0x0008,
        FECC_CAP_ZOOM = 0x0010,

        /// <summary>
        /// Example: 0x0002 | 0x0004 = 0x0006. FECC_CAP_HVZ adds ZOOM to give 0x0016.
        /// </summary>
        FECC_CAP_HORIZONTAL_VERTICAL = FECC_CAP_HORIZONTAL | FECC_CAP_VERTICAL,
        FECC_CAP_HVZ = FECC_CAP_HORIZONTAL | FECC_CAP_VERTICAL | FECC_CAP_ZOOM,
    }

    /// <summary>
    /// 发起呼叫时显示的结果界面
    /// </summary>
    public enum OutCallResult
    {
        /// <summary>
        /// 取消正在呼叫直接退出
        /// </summary>
        Cancel,
        /// <summary>
        /// 发起呼叫成功后，挂断
        /// </summary>
        Drop
    }

    /// <summary>
    /// 强密码重置方式来源
    /// </summary>
    public enum EnhancePwdConfigSource
    {
        /// <summary>
        /// None is 0, so an unassigned source reads as None.
        /// </summary>
        None,
        ForgotPwd,
        PasswordPolicy,  //修改、重置密码历史记录不可重复使用中
        PasswordExpired, //校验密码时，通知修改密码，验证码登陆时
        PasswordWillExpire, //密码过期提醒
        SettingPage  //设置页面
    }

    public enum UserCallState
    {
        CallStateInit,                      //刚开始请求，这个状态会持续请求最少15s，除非第15s返回错误
        CallStateOutCalling,                //当第15s仍然在请求，会出现该页面，允许用户手动结束请求
        CallStateSucceed,                   //请求成功，成功跳出页面，等待视频会议连接
        CAllStateFailToGetUrl,              //15s未完成请求且仍未返回错误，该页面出现，证明会议不存在
        CallStatrFailure,                   //请求中虽然超时但已返回错误，弹出对应错误提示，证明会议不存在
    }

    /// <summary>
    /// MainWindow路由
    /// </summary>
    public enum MainWindowRoute
    {
        ConferencesPage,
        ContactsPage,
        FoldersPage,
        SettingsPage,
        /// <summary>
        /// ContactsRoute equals ContactsPage (1), so the two cannot be distinguished.
        /// </summary>
        ContactsRoute = ContactsPage
    }

    /// <summary>
    /// 下拉菜单枚举
    /// </summary>
    public interface IConverterTo<out U>
    {
        /// <summary>
        /// 类型转换
        /// </summary>
        U Converter();
    }

    /// <summary>
    /// Device Type
    /// </summary>
    public enum EDeviceType
    {
        /// <summary>
        /// Only EDTNemo has an explicit value and the rest count up from it, so EDTUnknown is 7.
        /// Inserting a member shifts every later value.
        /// </summary>
        EDTNemo = 0,
        EDTCloudMeetingRoom,
        EDTGroup, // fixed chat room
        EDTH323, // h323 phone
        EDTBRUCE, // TS meeting
        EDTTVBOX, //TV Terminal
        EDTAPP, //APP 
        EDTUnknown
    }
}
