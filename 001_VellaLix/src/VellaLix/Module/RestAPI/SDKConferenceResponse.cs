namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Each field stays null for any key the reply omits.
    /// </summary>
    public class SDKConferenceResponse
    {
        /// <summary>
        /// 会议号
        /// </summary>
        public string meetingNumber;

        /// <summary>
        /// 会议密码
        /// </summary>
        public string password;

        /// <summary>
        /// 地址
        /// </summary>
        public string shareUrl;
    }
}
