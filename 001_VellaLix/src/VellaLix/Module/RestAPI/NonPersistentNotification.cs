using Newtonsoft.Json;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 非持久化通知实体
    /// </summary>
    public class NonPersistentNotification
    {
        /// <summary>
        /// 通知呼叫
        /// </summary>
        public const int CALL_NOTIFICATION = 1;

        /// <summary>
        /// 日志上传
        /// </summary>
        public const int LOG_UPLOAD = 2;

        /// <summary>
        /// 获取地区
        /// </summary>
        public const int FETCH_ZONE = 3;

        /// <summary>
        /// 系统重启
        /// </summary>
        public const int SYSTEM_REBOOT = 4;

        /// <summary>
        /// 回复出厂
        /// </summary>
        public const int RECOVERY_FACTORY = 8;

        /// <summary>
        /// 陪伴通知
        /// </summary>
        public const int PEIBAN_NOTIFICATION = 10;

        /// <summary>
        /// 网络测试
        /// </summary>
        public const int NET_TEST = 12;

        /// <summary>
        /// 系统通知用户
        /// </summary>
        public const int SYSTEMTOUSER_NOTIFICATION = 15;

        /// <summary>
        /// 改变nemo配置
        /// </summary>
        public const int CHANGE_NEMO_CONFIG = 16;

        /// <summary>
        /// 设备UI显示发生变化
        /// </summary>
        public const int DEVICE_UIDISPLAY_CHANGED = 18;

        /// <summary>
        /// 操作活动
        /// </summary>
        public const int OPERATION_ACTIVITY = 19;

        /// <summary>
        /// 升级
        /// </summary>
        public const int BRUCE_UPGRADE = 20;

        /// <summary>
        /// 邀请呼叫
        /// </summary>
        public const int INVITE_CALL = 22;

        /// <summary>
        /// 日程会议
        /// </summary>
        public const int SCHEDULE_MEETING = 26;

        /// <summary>
        /// 开始录制
        /// </summary>
        public const int START_RECORD = 28;

        /// <summary>
        /// 停止录制
        /// </summary>
        public const int STOP_RECORD = 30;

        /// <summary>
        /// 开始共享内容
        /// </summary>
        public const int START_CONTENT = 32;

        /// <summary>
        /// 停止共享内容
        /// </summary>
        public const int STOP_CONTENT = 34;

        /// <summary>
        /// 字幕通知
        /// </summary>
        public const int CAPTION_NOTIFICATION = 35;

        /// <summary>
        /// 手放下
        /// </summary>
        public const int HAND_DOWN = 36;

        public const int INDRC_NOTIFICATION = 38;

        /// <summary>
        /// 挂断
        /// </summary>
        public const int HANG_UP = 39;

        /// <summary>
        /// This sits among the subType codes, but no named code above uses 150.
        /// </summary>
        public const int DELTA_TIME = 150;

        /// <summary>
        /// 切换摄像头
        /// </summary>
        public const int SWITCH_CAMERA = 42;

        /// <summary>
        /// 切换布局
        /// </summary>
        public const int LAYOUT_LIST = 43;

        public const int IM_CONTROL = 44;

        /// <summary>
        /// 状态报告
        /// </summary>
        public const int STATE_REPORT = 46;

        /// <summary>
        /// 翻译来源
        /// </summary>
        public const int TRANSLATION_SOURCE = 47;

        /// <summary>
        /// 翻译端
        /// </summary>
        public const int TRANSLATOR = 48;

        /// <summary>
        /// The codes have gaps and are not in order: 53 is declared before 52. Check the whole list
        /// for clashes before adding a code.
        /// </summary>
        public const int CONTENTSND_CONTROL = 49;

        /// <summary>
        /// 更新集合接口
        /// </summary>
        public const int UPDATE_AGGREGATE_INTERFACE = 51;
        /// <summary>
        /// 更新会议的联席主持人
        /// </summary>
        public const int UPDATE_COCHAIR_INFO = 53;
        /// <summary>
        /// 修改会议参会者媒体远端角色
        /// </summary>
        public const int UPDATE_HOST_ROLE = 52;
        



        /// <summary>
        /// 子类型
        /// </summary>
        public int subType;

        /// <summary>
        /// This is the namespace-level Content with requestId and requestContent, not
        /// UploadLogNotificationContent.Content.
        /// </summary>
        public Content content;

    }

}
