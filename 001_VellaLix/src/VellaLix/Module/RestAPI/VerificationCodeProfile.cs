namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// registerType is a property and the others are fields; Newtonsoft.Json serializes both alike.
    /// </summary>
    public class VerificationCodeProfile
    {
        /// <summary>
        /// 设备SN码
        /// </summary>
        public string deviceSn;

        /// <summary>
        /// 接收短信的手机号码
        /// </summary>
        public string phone;

        /// <summary>
        /// 请求注册类型。
        /// </summary>
        public string registerType { get; set; }
    }
}
