namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 会话状态
    /// </summary>
    public enum CallSessionState
    {
        /// <summary>
        /// 会话初始化状态
        /// </summary>
        eCallInit,
        /// <summary>
        /// 需要输入密码
        /// </summary>
        eCallRequirePassword,
        /// <summary>
        /// 呼叫中
        /// </summary>
        eCalling,
        /// <summary>
        /// 音频呼叫中
        /// </summary>
        eAudioCalling,
        /// <summary>
        /// 收到来电
        /// </summary>
        eIncomingCall,
        /// <summary>
        /// 正在结束会议
        /// </summary>
        eDropping,
        /// <summary>
        /// 呼叫失败
        /// </summary>
        eCallFailure,

        /// <summary>
        /// 长连接呼叫失败
        /// </summary>
        eCallLongInfoFailure,
        /// <summary>
        /// Session connected, just wait for other properties ready,
        /// this is to control UI, once media state connected, then change the state to eCallInContentRecv or change to eCallConnected.
        /// </summary>
        eCallConnected,
        /// <summary>
        /// content
        /// </summary>
        eCallInContentRecv,
        /// <summary>
        /// 视频关闭时的呼叫中
        /// </summary>
        eVideoMuteCalling,
        /// <summary>
        /// 会话已挂断
        /// </summary>
        eCallDisconnected,
        /// <summary>
        /// eCallIdle shares value 0 with eCallInit, so the two cannot be told apart at run time. A
        /// switch may list only one of them, and ToString may print either name.
        /// </summary>
        eCallIdle = eCallInit
    }

    /// <summary>
    /// 会话类型
    /// </summary>
    public enum CallType
    {
        CALL_INCOMING,
        CALL_OUTGOING,
        CALL_ADD_IN,
        CALL_ADD_OUT,
        /// <summary>
        /// CALL_NONE is last (4), so an unassigned CallType holds CALL_INCOMING (0), not CALL_NONE.
        /// </summary>
        CALL_NONE
    }

    /// <summary>
    /// 客户端窗口状态
    /// </summary>
    public enum ClientWindowState
    {
        Login,              // 未登录
        MainwindowShow,     // 显示主界面
        MainwindowHide,     // 主界面不显示
        InVideoCall,        // 视频会议中
        InContentOnly       // 仅内容模式中
    }

    /// <summary>
    /// 会议用户列表路由
    /// </summary>
    public enum ConfPageRoute
    {
        ConfAddPage,
        ConfLaunchPage,
        ConfHostPage,
        ConfLivePage,
        ConfMeetingPage,
        ConfMySchedulePage,
        ConfShareScreen,
        DetachScreenPage,
    }

    /// <summary>
    /// Call界面操作UIDialType
    /// </summary>
    public enum UIDialType
    {
        ContentOnly,
        AudioVideo,
        MeetingMgr,
        AudioOnly,
        /// <summary>
        /// Audio and VideoCall are aliases of AudioOnly (3) and AudioVideo (1). A switch may name
        /// only one member of each pair.
        /// </summary>
        Audio = AudioOnly,
        VideoCall = AudioVideo,
    }

    public enum WindowMode
    {
        NormalWindow,
        MiniWindow,
        FullScreen,
        /// <summary>
        /// Default is NormalWindow (0), which is also the value a new WindowMode field starts with.
        /// </summary>
        Default = NormalWindow
    }

    public enum ConfMgmtInteractResult
    {
        CloseHintDialog,
        ClickHintDialogPartake,
        TimeCountDown,
        HidePartakePage,
        ClosePartakePage,
        ClickStateButton
    }

    /// <summary>
    /// 媒体成功状态
    /// UI_LAYOUT_UNKNOWN=0, //未知模式
    /// UI_LAYOUT_THREE_PIC, //三分屏模式
    /// UI_LAYOUT_CONTENT_ONLY, //全内容倒换模式
    /// UI_LAYOUT_TWO_PIC_PIP, //二分屏视频为主，内容为画中画模式
    /// UI_LAYOUT_MULTI_PIC_CONTENT_HIGH_PRIORITY, //内容优先场景多画面模式
    /// UI_LAYOUT_MULTI_PIC_ACTIVE_HIGH_PRIORITY //语音激励场景模式，当内容发送状态下，优先视频发言人布局视频画面
    /// </summary>
    public enum UILayoutContentRecvMode
    {
        /// <summary>
        /// Values are implicit ordinals from 0, so inserting or reordering members renumbers every
        /// later one.
        /// </summary>
        MULTI_PIC_CONTENT_HIGH_PRIORITY,   //内容优先场景多画面模式
        MULTI_PIC_ACTIVE_HIGH_PRIORITY,    //语音激励场景模式，当内容发送状态下，优先视频发言人布局视频画面
        TWO_PIC_PIP,                       //二分屏视频为主，内容为画中画模式
        CONTENT_ONLY,                      //全内容模式
        TWO_PIC_SYMMETRIC,                 //两分屏对称方式，一般是语音告警时使用
        UNKNOWN,                           //未知模式
        LECTURER_CONTENT,                  //主讲人内容模式
        /// <summary>
        /// UNSET and UNKNOWN both equal 5, not 0. An unassigned field therefore holds
        /// MULTI_PIC_CONTENT_HIGH_PRIORITY (0), so code that means "not set" has to assign UNSET
        /// explicitly.
        /// </summary>
        UNSET = UNKNOWN,
    };

    /// <summary>
    /// 布局模式
    /// 由于FULLSCREEN是和NORMAL是互斥的，窗口布局只需要三种，NORMAL、CONTENT、GALLERY
    /// </summary>
    public enum UILayoutMode
    {
        NORMAL,    // 普通
        CONTENT,   // 切成内容模式, 内容模式下，左右切换只是切换内容区域
        GALLERY    // 画廊
    }

    /// <summary>
    /// 二分屏or三分屏共享选择
    /// </summary>
    public enum UIDualStreamSharingType
    {
        NONE,
        Screen,
        App,
        Camera,
        MediaLocal,
        MediaUrl,
        RegionScreen
    }

    #region phone
    /// <summary>
    /// 点击加入会议、主持会议、邀请入会、呼叫该用户页面检查处理类型
    /// </summary>
    public enum ParticipateMeetingEnum
    {
        /// <summary>
        /// None is last (11), so an unassigned ParticipateMeetingEnum holds LoginJoinMeeting (0),
        /// not None.
        /// </summary>
        LoginJoinMeeting, //未登陆用户下，点击应用内URI呼入/点击外部URL呼入会议
        JoinMeeting,      //已登陆用户下，点击应用内URI呼入会议/点击外部URL呼入会议
        ContentOnly,      //已登陆用户下，应用内URI/外部URI选择仅发送内容加入会议
        InviteMeeting,    //邀请入会/立即入会
        HostMeeting,      //主持会议
        AcceptCall,       //接听
        ScheduleMeeting,  //指定的会议室加入(一般从‘我的预约’界面应用内URI加入会议)
        Live,             //是否为直播
        Contact,          //通过通讯录中添加的会议室呼叫点击加入会议
        CallHistory,      //通过呼叫记录点击呼叫
        LinkUrl,           //所有URI视为外部URI，加入会议情况和URL呼入一样
        None              //不做放判断
    }
    #endregion
}
