using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.ViewModel;
using VellaLix.Module.RestAPI;
using System.ComponentModel;
using VellaLix.Module.WebSocket;
using WinXYSDK;
using FenmeVex.View.PopupWindows;
using VellaLix.Service.Types;

namespace FenmeVex.View
{
    /**
    *   @brief 视频会话接口
    */
    public interface ICallView : IBaseWindowView
    {
        #region Toast接口
        /**
         * @brief 显示toast提示
         * @param message           提示文本内容
         * @param location          提示弹窗位置
         * @param showTime          toast弹窗显示时间
         * @param closedHandler     toast弹窗关闭时的处理函数
         * @return void
         */
        void ShowToast(string message, ToastLocation location = ToastLocation.Top, long showTime = 3000, EventHandler closedHandler = null);
        #endregion

        #region 视频会话窗口接口
        /**
        * @brief 关闭视频会话窗口
        */
        void CloseCallWindow();

        /**
        * @brief 最小化视频会话窗口
        */
        void MinCallWindow();

        /**
        * @brief 隐藏视频会话窗口
        */
        void HideCallWindow();

        /**
        * @brief 创建视频会话悬浮小窗口
        * @param pStatus_E 悬浮窗口位置enum
        * @param isholding 通话是否是呼叫保留状态
        */
        void CreateSmallwindow(WindowPositionStatus element, bool isholding);

        /**
        * @brief 最大化视频会话窗口
        */
        void MaxCallWindow();

        /**
        * @brief 恢复视频会话正常窗口
        */
        void NormalCallWindow();

        /**
        * @brief 结束内容共享后需要恢复正常窗口状态
        */
        void NormalWindowAfterExitShare();

        /**
        * @brief 最大化视频会话窗口并进入全屏
        */
        void FullScreenCallWindow();

        /**
        * @brief 获取视频窗口句柄
        */
        WindowInteropHelper GetWindowInteropHelper();

        #endregion

        #region 呼出界面接口
        /**
         * @brief 显示呼出界面
         * @param calleeName       被叫方的名称
         * @param calleeHeadUrl    被叫方的头像url,可以为空
         * @param defaultHeader    没有头像时对应的默认头像,调用者应自行保证这个参数为有效传值
         * @param cancelAction     点击取消呼出按钮时的处理
         * @return void
         */
        void ShowOutCallPopupWindow(String calleeName, String calleeHeadUrl, BitmapImage defaultHeader, Action<OutCallResult> cancelAction);

        /**
         * @brief 更新呼出界面的位置，如呼出界面更新在通话窗口内的位置
         * @return void
         */
        void UpdateOutCallPopupWindowPosition();

        /**
         * @brief 关闭呼出界面,用于对方接听或者取消呼出的场景
         * @return void
         */
        void CloseOutCallPopupWindow();

        /**
         * @brief 设置呼出界面的内容
         * @return void
         */
        void SetOutCallBorderChild(FrameworkElement element);
        #endregion

        #region 会中信息条提醒接口
        /**
         * @brief 显示提醒条
         * @return void
         */
        void ShowReminderBar();

        /**
         * @brief 关闭或隐藏提醒条
         * @return void
         */
        void HideReminderBar();

        /**
         * @brief 添加提醒条信息
         * @return void
         */
        void AddReminderInfo(string info);

        /**
         * @brief 离开提醒条信息
         * @return void
         */
        void LeaveReminderInfo(string info);

        /**
         * @brief 更新提醒位置
         * @return void
         */
        void UpdateReminderPosition();
        #endregion

        #region 结束会议窗口接口
        /**
         * @brief 显示结束离开会议窗口
         * @return void
         */
        void ShowExitMeetingWindow(Action<EndCallWindowResult> resultAction);
        /**
         * @brief 显示离开会议窗口
         * @return void
         */
        void ShowEndLeaveMeetingWindow(Action<EndCallWindowResult> resultAction);
        #endregion

        #region 会管窗口接口
        /**
         * @brief 打开会管界面
         * @return void
         */
        void OpenMeetingManagerWindow(bool isLiveControl, bool isHostMyMeeting = false);

        /**
         * @brief 关闭会管界面
         * @return void
         */
        void CloseMeetingManagerWindow();

        /**
         * @brief 检查会管界面是否存在
         * @return true表示存在
         */
        bool CheckMeetingMgrWinExist();

        /**
         * @brief 关闭会中的除会管外的其他窗口
         * @return void
         */
        void CloseAllConfInteractWindow();
        #endregion

        #region 签到接口
        /**
         * @brief 打开问卷-发起签到界面
         * @return void
         */
        void ShowLaunchSignWindow(ConfMgmtVoteSignature signature = null ,Action<ConfMgmtInteractResult> interactEvent = null, Action signSuccessAction = null, Action<VoteQuizStatus> updateSignStateAction = null);
        
        /**
         * @brief 打开问卷-停止签到弹框界面
         * @return void
         */
        void ShowStopSignWindow(ConfMgmtVoteSignature signature = null);

        /**
         * @brief 关闭问卷-发起签到界面
         * @return void
         */
        void CloseSignWindow();

        /**
         * @brief 重置用户已提交的签到
         * @return void
         */
        void ResetSubmitAnswerFlag();

        /**
         * @brief 隐藏问卷-发起签到界面
         * @return void
         */
        void HideSignWindow();

        /**
         * @brief 问卷-签到结果界面
         * @return void
         */
        void ShowConfSignResult(SignResponse response);
        #endregion

        #region 投票接口
        /**
         * @brief 打开问卷-发起投票界面
         * @return void
         */
        void ShowLaunchVoteHintDialog(bool isTimerVote, int time, Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 打开问卷-停止投票弹框界面
         * @return void
         */
        void ShowStopVoteHintDialog(long endUtcTime = default(long));

        /**
         * @brief 打开问卷-投票界面
         * @return void
         */
        void ShowVoteWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 打开问卷-发布投票结果提示弹框界面
         * @return void
         */
        void ShowVotePublishResultHintWindow(Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 打开问卷-投票结果界面
         * @return void
         */
        void ShowVoteResultWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 关闭问卷-投票界面
         * @return void
         */
        void CloseVoteWindow();
        #endregion

        #region Quiz接口
        /**
         * @brief 打开问卷-发起答题界面
         * @return void
         */
        void ShowLaunchQuizHintDialog(ConfMgmtVoteSignature signature = null, Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 打开问卷-停止答题弹框界面
         * @return void
         */
        void ShowStopQuizHintDialog(ConfMgmtVoteSignature signature = null, Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 关闭问卷-发起答题界面
         * @return void
         */
        void CloseQuizHintDialog();

        /**
         * @brief 打开问卷-答题界面
         * @return void
         */
        void ShowQuizWindow(string url = null, Action<ConfMgmtInteractResult> action = null, bool cancelAction=false);

        /**
         * @brief 检查问卷-答题界面是否已经显示
         */
        bool CheckQuizWindowExist();

        /**
         * @brief 打开问卷-发布答题结果提示弹框界面
         * @return void
         */
        void ShowQuizPublishResultHintDialog(ConfMgmtAnswerPublish publish, Action<ConfMgmtInteractResult> interactAction);

        /**
         * @brief 打开问卷-答题结果界面
         * @return void
         */
        void ShowQuizResultWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null);

        /**
         * @brief 显示问卷-答题结果界面
         * @return void
         */
        void ShowAutoSubAnswerQuizWin(string url, long time);

        /**
         * @brief 用户是否已经提交过答案
         * @return void
         */
        bool IsUserSubmitAnswer();

        /**
         * @brief 判断答题窗口是否已显示
         * @return void
         */
        bool IsQuizWindowShowing();

        /**
         * @brief 告诉H5时间自动提交
         * @return void
         */
        void TellH5TimeIsEnd(long time);

        /**
         * @brief 隐藏问卷-答题界面
         * @return void

        */
        void HideQuizWindow();

        /**
         * @brief 关闭应答界面和结果界面
         * @return void
         */
        void CloseQuizWindow();
        #endregion

        #region 课程评分接口
        /**
         * @brief 打开课程互动-发起课程评分界面
         * @return void
         */
        void ShowCourseEvaluateHintDialog(ConfMgmtVoteSignature signature, Action<ConfMgmtInteractResult> interactAction);

        /**
         * @brief 关闭课程互动-发起课程评分界面
         * @return void
         */
        void CloseCourseEvaluateHintDialog();

        /**
         * @brief 打开课程互动-课程评分界面
         * @return void
         */
        void ShowCourseEvaluateWindow(string url = null, Action<ConfMgmtInteractResult> interactAction = null, Action<VoteQuizStatus> updateInteractState = null);

        /**
         * @brief 关闭课程互动-课程评分界面
         * @return void
         */
        void CloseCurseEvaluateWindow(); 

        /**
         * @brief 隐藏课程互动-课程评分界面
         * @return void
         */
        void HideCurseEvaluateWindow();
        #endregion

        #region 互动状态条接口
        /**
         * @brief 显示互动状态条
         * @return void
         */
        void ShowInteractStateBar(string tagName, string hintText, bool isShowOperateButton = false, 
            string operateText = "", RoutedEventHandler operateAction = null, 
            Visibility iconVisibility = Visibility.Collapsed, ImageSource iconSource = null, 
            string notOmitText = "", TextWrapping wrapping = TextWrapping.NoWrap, bool isTextTrimming = false);
        
        /**
         * @brief 移除互动状态条
         * @return void
         */
        void RemoveInteractStateBar(string tagName);

        /**
         * @brief 隐藏互动状态条
         * @return void
         */
        void HideInteractStateBar(string tagName);

        /**
        * @brief 隐藏双流三分屏互动状态条
        * @return void
        */
        void HideInteractState();
        #endregion

        #region 偷窥小窗口
        /**
         * @brief 退出偷窥小窗口，释放偷窥小窗口
         */
        void ExitSmallWindow();
        #endregion

        #region 标清高清通讯录切换
        /**
        * @brief 标清高清通讯录切换
        * @param callIndex 呼叫Channel的索引
        * @param onHold true：保持状态；false：恢复状态
        * @return void
        */
        void onHoldMedia(int callIndex, bool onHold);
        #endregion

        #region 三分屏共享接口
        #region 白板
        /// <summary>
        /// Raised as an event of Func&lt;bool&gt;. With several handlers only the last handler's
        /// return value reaches the caller, and with no handlers the delegate is null, so the
        /// raiser must check before invoking.
        /// </summary>
        event Func<bool> CheckOnHoldState;  
        /**
        * @brief 关闭白板窗口
        * @return void
        */
        void CloseWhiteboardWindow();

        /**
        * @brief 显示白板窗口
        * @return void
        */
        void OpenWhiteboardWindow(int width, int height, string businessName, string whiteBoardName);

        /**
        * @brief 获取白板窗口
        * @return void
        */
        Window GetWhiteboardWindow();

        /**
        * @brief 设置白板窗口的暂停标记为
        * @param isPaused 是否暂停
        * @return void
        */
        void SetWhiteBoardPauseState(bool isPaused);

        /**
        * @brief 通知Web进行绘制Line
        * @return void
        */
        void OnWhiteboardLineDrawed(DrawLineResponseData data);

        /**
        * @brief 通知Web进行清除当前白板上的所有线条
        * @return void
        */
        void OnWhiteboardAllLinesCleared();
        #endregion

        #region 标注

        /**
        * @brief 开启标注窗口
        * @return void
        */
        void OpenAnnotationWindow(int width, int height, bool isContentSender);

        /**
        * @brief 开启标注窗口, 自定义坐标
        * @return void
        */
        void OpenAnnotationWindowWithPosition(Rect rec, bool isContentSending);

        /**
        * @brief 白板窗口收到Web发送的线条，开始绘图
        * @return void
        */
        void OnAnnotationLineDrawed(DrawLineResponseData data);


        /**
        * @brief 通知Web进行清除当前白板上的所有线条
        * @return void
        */
        void OnAnnotationAllLinesCleared();

        /**
        * @brief 通知Web NOTIFY类型的信令/非NOTIFY类型，且是接收端端收到发送端发送的信令/接收端收到自己发送的信令后，通知手机端进行绘制
        * @return void
        */
        void OnAnnotationNotifyLineRecved(NotifyRecvedCommandMetaData data);
        /**
        * @brief 检查标注窗口是否进行了加载
        */
        bool IsAnnotationWindowLoaded();

        /**
        * @brief 设置标注窗口的坐标
        */
        void SetAnnotationWindowSize(Rect rect);

        /**
        * @brief 关闭标注窗口
        * @return void
        */
        void CloseAnnotationWindow();



        /**
        * @brief 显示标注窗口
        * @return void
        */
        void ShowAnnotationWindow();

        /**
        * @brief 隐藏标注窗口
        * @return void
        */
        void HideAnnotationWindow();

        /**
        * @brief 关闭内容共享发送端窗口
        * @return void
        */
        void CloseContentSendWindow();

        /**
        * @brief 获取标注窗口句柄  InteropHelpers
        * @return void
        */
        WindowInteropHelper GetAnnoationWindowInteropHelper();

        void SwitchAnnoWinToolBar();
        void StartAnnotation();
        void ContentSendWindowShowPauseButton(bool isShow);
        /// <summary>
        /// Takes an integer System.Drawing.Rectangle, unlike the double-based WPF Rect used by
        /// OpenAnnotationWindowWithPosition and SetAnnotationWindowSize. Turning a Rect into this
        /// type loses fractional parts.
        /// </summary>
        void SetContentWindowsLocation(System.Drawing.Rectangle mRect);
        void CloseAnnotationWindowToolBar();
        /// <summary>
        /// Uses WPF Visibility, which has three states. Test for Visibility.Visible rather than
        /// treating anything other than Collapsed as shown.
        /// </summary>
        Visibility GetAnnotationWindowVisibility();
        void UpdateAnnotationWindowVisibility(Visibility visibility);

        /// <summary>
        /// Same three-state Visibility as the annotation window pair above.
        /// </summary>
        Visibility GetContentSendWindowVisibility();
        /// <summary>
        /// Returns object, so callers must cast to the element type they expect and handle a result
        /// of another type.
        /// </summary>
        object ContentSendWindowFindName(string name);
        void UpdateContentSendWindowVisibility(Visibility visibility);
        #endregion
        #endregion

        #region 网络质量状态条
        /**
        * @brief 显示网络质量hint信息
        * @param hint 类型（网络正常 0，网络中等 1，网络差 2）
        */
        void ShowNetworkQualityHint(string hint);
        /**
        * @brief 隐藏网络质量hint信息
        */
        void HideNetworkQualityHint();
        #endregion
        #region 窗口大小
        /// <summary>
        /// Sizes are double, matching the Rect-based positioning members rather than the integer
        /// Rectangle one.
        /// </summary>
        double GetActualWidth();
        double GetActualHeight();
        bool IsWindowActive();
        /// <summary>
        /// Like ContentSendWindowFindName, this returns object, and callers cast it to the expected
        /// element type.
        /// </summary>
        object WindowFindByName(string name);   
        #endregion
        #region 窗口拖动
        void WindowDragMove();
        #endregion

        #region 会中短消息窗口和消息提醒
        /**
        * @brief 显示会中聊天窗口
        */
        void ShowMeetingChatWindow();

        /**
         * @brief 隐藏会中聊天窗口
         */
        void HideMeetingChatWindow();
        #endregion


        #region 音视频设置窗口
        /**
        * @brief 检查音视频设置窗口是否存在
        */
        bool IsCallSettingWindowVisible();

        /**
         * @brief 打开音视频设置窗口
         */
        void OpenAudioVideoSettingWindow(bool isTopmost);
        /**
         * @brief 关闭音视频设置窗口
         */
        void CloseAudioVideoSettingWindow();

        /**
        * @brief 打开会中短消息提醒窗口
        */
        void OpenMeetChatMsgWindow();

        /**
        * @brief 隐藏会中短消息提醒窗口
        */
        void HideMeetChatMsgWindow();

        /**
        * @brief 打开会中聊天窗口
        */
        void OpenMeetingChatWindow(EventHandler onChatWinClosed, Action<Visibility> onChatWinVisibleChanged, Action<WindowState> onChatWinStateChanged, Action<bool> changeBtnChatIsEnable, Action<string, string, string, int> handleChatMsg, bool showWin = false);
        

        /**
        * @brief 关闭会中聊天窗口
        */
        void CloseMeetingChatWindow();

        /**
        * @brief 检查会中聊天窗口状态
        */
        bool CheckMeetingChatWinShowed();

        /**
        * @brief 处理会中短消息提醒窗口状态
        */
        void HandleMeetChatMsgWinState();
        #endregion


        #region 共享窗口逻辑中的部分内容

        /// <summary>
        /// The filter is optional. CheckIfAvoidCloseOwnedWinow has the same Window-to-bool shape,
        /// so it can be passed here as the filter.
        /// </summary>
        void CloseAllChildrenWindow(Func<Window, bool> CheckAvoidCloseOwnedWin=null);

        bool CheckIfAvoidCloseOwnedWinow(Window win);

        #region 共享窗口

        /// <summary>
        /// Handlers attached here stay reachable for as long as this view does. Detach them once
        /// the subscriber no longer needs closing notifications.
        /// </summary>
        event EventHandler OnShareContentWindowClosed;   
        /**
        * @brief 开启共享窗口
        */
        void OpenShareContentWindow(bool isContentOnly, bool topmost);

        /**
        * @brief 关闭共享窗口
        */
        void CloseShareContentWindow();

        void ShareContentWindowUpdateEnableState(bool enable);
        #endregion

        #region contentsend窗口
        /**
        * @brief 开启内容共享发送端窗口
        */
        void OpenContentSendWindow(int shareCategory, INotifyPropertyChanged ucToolBarViewModel);

        /**
        * @brief 设置内容共享类型
        */
        void SetContentSendWinShareCategory(int shareCategory);

        /**
        * @brief 监听UCToolBarViewModel的切屏声音的切换，重新布局2、3分屏布局，切换为内容在上方的布局
        */
        void ContentSendWinSwitchContentOnlyLayout();
        /**
        * @brief 重新布局2、3分屏布局，切换为内容在左侧的布局
        */
        void ContentSendWinSwitchCallLayout();
        #endregion
        #region 发送内容会议室窗口
        /**
         * @brief 设置内容窗口title
         */
        void SetContentSendWinTitle(string title);

        /**
         * @brief 设置内容窗口boder颜色
         */
        void SetContentSendwinBorderBrush(Brush brush);

        /**
         * @brief 重新启动前工具栏
         */
        void RefreashAppPermit();

        #region 摄像设置
        /**
         * @brief 摄像头设置：打开发送视频摄像头设置界面，阻塞模式
         * @return 是否确认
         */
        bool? OpenSharingCameraSettingWindow();

        /**
         * @brief 关闭摄像头设置窗口
         */
        void CloseSharingCameraSettingWindow();
        #endregion

        #region 发送内容类型 - 摄像头

        /**
         * @brief 打开摄像头窗口
         */
        void OpenShareCameraWindow();

        /**
         * @brief 关闭摄像头窗口
         */
        void CloseShareCameraWin();

        #endregion

        #region 发送内容类型 - AvcodecWindow播放器窗口

        /**
         * @brief 打开媒体文件播放器窗口
         */
        void OpenShareMediaWindow();

        /**
         * @brief 关闭媒体播放器窗口
         */
        void CloseMediaShareWinow();

        /**
         * @brief 判断窗口是否存在
         */
        bool HasShareMediaWindow();

        /**
         * @brief 检测播放器是否存在，并且重启双流播放
         */
        bool? CheckMediaShareWinRestartDualStream();
        #endregion

        #region 发送内容类型 - 区域截屏（选择区域）
        void OpenRegionCaptureWinow();
        void CloseRegionCaptureWindow();
        /// <summary>
        /// A null result is distinct from IntPtr.Zero. Check HasValue before using the handle, and
        /// still compare the value against IntPtr.Zero.
        /// </summary>
        IntPtr? GetRegionCaptureWinHandle();
        void UpdateRegionCapWinRec();
        #endregion

        #region 开启发送内容失败提示窗口

        void OpenContentSendFailHintWindow();
        void CloseContentSendFailHintWindow();
        #endregion

        #region 客户端会话预置双流成功窗口
        /// <summary>
        /// Omitting mode passes DualStreamModeManaged.NONE, so callers that need a particular
        /// dual-stream mode must name it.
        /// </summary>
        bool PrePlayDualStream(UIDualStreamSharingType type, DualStreamModeManaged mode = DualStreamModeManaged.NONE);
        #endregion

        void ToolBarDisplayAnotation(bool flag);
        #endregion
        void UpdateWindowToolbarState(bool isNormalState);
        #endregion

        #region 共享窗口事件
        /// <summary>
        /// These events keep every attached handler's target reachable for the view's lifetime.
        /// Subscribers should detach when they are done.
        /// </summary>
        event RoutedEventHandler OnAppListItemMouseDoubleClick;
        event Action UpdateApplistEvent;
        /// <summary>
        /// The handle arrives as a raw IntPtr. Subscribers should not keep using it after the
        /// window it belongs to is closed.
        /// </summary>
        event Action<IntPtr> OnWindowHandleAvailable;
        event Action NormalEvent;
        event Action ParentWindowResumeEvent;
        event Action PauseShareContentEvent;
        event Action ResumeShareContentEvent;
        #endregion

        #region 密码校验
        event Action<DeviceInfo, string, CallUrlInfoResponse> OnValidatPasswordEvent;
        #endregion

        #region 会议冲突窗口
        void OpenConflictWindow(ConferenceConflictInfo confAction, Action actionBeforeAgree, string lastDialNumber);
        #endregion

        #region 等候室
        /// <summary>
        /// The view model is typed as INotifyPropertyChanged, so this interface needs no reference
        /// to a concrete view-model class.
        /// </summary>
        void ShowWaitRoomNotifyWindow(int count, INotifyPropertyChanged viewmodel);
        void HideWaitRoomPopWindow();
        void CloseWaitRoomPopWindow();
        bool IsMeetCheckNameLegalCondition();
        #endregion

        #region 内容安全提示窗口
        /// <summary>
        /// There are three outcomes: true, false or null. Callers must decide how null is handled
        /// rather than reading it as false.
        /// </summary>
        bool? OpenContentSafeTipWindow();
        void ResetShowContentSafeTipWinFlag();
        #endregion

        /// <summary>
        /// As with the waiting-room window, the view model is passed as INotifyPropertyChanged.
        /// </summary>
        void OpenNotifyWindow(INotifyPropertyChanged viewmodel);
        void UpdateWaitRoomPopWindowLocation(bool isToolBarHide);
        void OpenPreStartMeetingTipWindow(Action onCallErrorClean);
    }
}
