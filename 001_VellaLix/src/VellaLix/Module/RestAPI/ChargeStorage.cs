namespace VellaLix.Module.RestAPI
{
	/// <summary>
	/// APIExecption is a nested object with no initializer, so it is null when the JSON omits it.
	/// </summary>
	public class ChargeStorage
	{
		/// <summary>
        /// 当前是否开启会议
		/// </summary>
        public bool available;
		
		/// <summary>
        /// 总会议时间
		/// </summary>
        public long total;
		
		/// <summary>
        /// 已使用会议时间
		/// </summary>
        public long used;
		
		/// <summary>
        /// 第三方应用的服务消费者
		/// </summary>
        public string owner;
		
		/// <summary>
        /// Rest API异常返回
		/// </summary>
        public RestAPIExecptionResponse APIExecption;
	}
}
