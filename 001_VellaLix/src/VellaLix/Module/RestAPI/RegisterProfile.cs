namespace VellaLix.Module.RestAPI
{
    /// <summary>
   	/// 用户注册请求内容实体
    /// </summary>
    public class RegisterProfile
    {
        /// <summary>
        /// 用户信息
        /// </summary>
        public RegisterUserProfile user;

        /// <summary>
        /// 密码
        /// </summary>
        public string password = string.Empty;

        /// <summary>
        /// 登录标识
        /// </summary>
        public string loginIdentifier = string.Empty;

        /// <summary>
        /// 验证码
        /// </summary>
        public string verificationCode = string.Empty;

        /// <summary>
        /// Like password and the other strings, email defaults to empty. user stays null until
        /// assigned.
        /// </summary>
        public string email = string.Empty;
    }
}
