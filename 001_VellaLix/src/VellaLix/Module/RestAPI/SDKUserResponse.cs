namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Both ids are long, so narrowing them to int overflows for ids above 2,147,483,647.
    /// </summary>
    public class SDKUserResponse
    {
        /// <summary>
        /// 通过sdkUserCreate接口得到的userIdentifierId
        /// </summary>
        public long userIdentifierId;

        /// <summary>
        /// 通过sdkUserCreate接口得到的userProfileId
        /// </summary>
        public long userProfileId;

        /// <summary>
        /// 用户账号名
        /// </summary>
        public string userName;

        /// <summary>
        /// 由系统生成的密码
        /// </summary>
        public string password;
    }
}
