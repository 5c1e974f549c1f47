namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// Compare hide against HideTypePhone. Being const, HideTypePhone is never serialized with the
    /// object.
    /// </summary>
    public class MakeCallBaseInfo
    {
        /// <summary>
        /// 私人云号码类型隐藏标识
        /// </summary>
        public const string HideTypePhone = "PHONE";

        /// <summary>
        /// 第三方企业通讯录隐藏标识
        /// </summary>
        public string hide;

        /// <summary>
        /// 邮箱
        /// </summary>
        public string mail;

        /// <summary>
        /// 手机号
        /// </summary>
        public string phone;

        /// <summary>
        /// 名称
        /// </summary>
        public string name;

        /// <summary>
        /// 会议号
        /// </summary>
        public string callNum;
    }
}
