namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// deviceType is a string whose default "1" means PC per its comment. The other fields start
    /// null.
    /// </summary>
    public class PasswordProfile
    {
        /// <summary>
        /// 手机号或邮箱
        /// </summary>
        public string account;

        /// <summary>
        /// 设备号
        /// </summary>
        public string deviceSn;

        /// <summary>
        /// 验证码
        /// </summary>
        public string verificationCode;

        /// <summary>
        /// 旧的密码
        /// </summary>
        public string password;

        /// <summary>
        /// 新的密码
        /// </summary>
        public string newPassword;

        /// <summary>
        /// 设备类型，1：PC，2：Mobile
        /// </summary>
        public string deviceType = "1";
    }
}
