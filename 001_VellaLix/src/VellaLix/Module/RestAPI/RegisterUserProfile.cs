namespace VellaLix.Module.RestAPI
{
    /// <summary>
	/// 用户注册请求内容用户信息实体
    /// </summary>
    public class RegisterUserProfile
    {
        /// <summary>
        /// 请求注册时，是否标记是 DEBUG 模式
        /// </summary>
        public bool debug = false;

        /// <summary>
        /// 用户手机号
        /// </summary>
        public string cellPhone = string.Empty;

        /// <summary>
        /// 企业账户的真实姓名
        /// </summary>
        public string displayName = string.Empty;

        /// <summary>
        /// 账户存储的唯一 ID
        /// </summary>
        public int id = 0;
    }

}
