/*
 * Holds the parameters for placing a call: dial number, dial type, session mode, scheduled-meeting
 * details, call source and initial mute states. Strings default to empty rather than null, the
 * dial type to AudioVideo and the session mode to CallOnly.
 */
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;

namespace FenmeVex.Service.Data
{
    public class UIPrepareMakeCallInfo
    {
        #region Properties

        public string DialNumber { get; set; } = string.Empty;

        public UIDialType DialType { get; set; } = UIDialType.AudioVideo;
        public UICallSessionMode CallSessionMode { get; set; } = UICallSessionMode.CallOnly;

        public bool AnonymousCall { get; set; } = false;

        public bool IsScheduledMeetingControl { get; set; } = false;

        //Host方的密码，发起会议的时候用户输入的密码
        public string HostPwd { get; set; } = string.Empty;

        public string ScheduledPassword { get; set; } = string.Empty;

        public string ScheduledMeetingId { get; set; } = string.Empty;

        public string ScheduledMeetingTitle { get; set; } = string.Empty;

        //是否通过UserId进行通话。
        public bool IsUserIdCall { get; set; } = false;

        /// <summary>
        /// 通话来源，计算总时长
        /// </summary>
        public ParticipateMeetingEnum CallSource { get; set; } = ParticipateMeetingEnum.None;

        /// <summary>
        /// 初始化时，麦克风和摄像头状态
        /// </summary>
        public bool MuteMic { get; set; } = CallService.GetService().InCallMicMute;

        /// <summary>
        /// Like MuteMic above, this default is read from CallService.GetService() when each
        /// instance is constructed. Each new object therefore copies the in-call mute state of that
        /// moment.
        /// </summary>
        public bool MuteVideo { get; set; } = CallService.GetService().InCallVideoMute;

        #endregion
    }
}
