namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// These defaults apply only when the JSON omits a key. An explicit null from the server still
    /// overwrites them.
    /// </summary>
    public class CustomConfigs
    {
        /// <summary>
        /// 客服 nemo 号
        /// </summary>
        public string customerServiceNemo = "100100";

        /// <summary>
        /// 官网链接
        /// </summary>
        public string officialSite = "http://www.vendor.example";

        /// <summary>
        /// 客服电话
        /// </summary>
        public string customerServicePhone = "400-0000000";

        /// <summary>
        /// 【暂不支持】控制PC展示“分享中心”菜单项。
        /// </summary>
        public bool enableShareCenter = true;

        /// <summary>
        /// 【暂不支持】是否开启直播。
        /// </summary>
        public bool enableLive = true;
    }
}
