namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Numeric fields default to 0, so an unset duration or maxParticipantCount is sent as 0 rather
    /// than left out.
    /// </summary>
    public class SDKConferenceRequest
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long startTime;

        /// <summary>
        /// 持续时间
        /// </summary>
        public long duration;

        /// <summary>
        /// 会议名称
        /// </summary>
        public string meetingName;

        /// <summary>
        /// 会议人数
        /// </summary>
        public long maxParticipantCount;

        /// <summary>
        /// 是否需要密码，设置为true时：触发会议入会需要密码
        /// </summary>
        public bool requirePassword;
    }
}
