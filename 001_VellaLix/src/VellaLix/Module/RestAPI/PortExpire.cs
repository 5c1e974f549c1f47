namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 控制Windows会议桌面通话呼出时的企业切换提示框。
    /// </summary>	
    public class PortExpire
    {
        /// <summary>
        /// 疑似企业切换设备的SN码
        /// </summary>
        public string deviceSN;

        /// <summary>
        /// 到期时间
        /// </summary>
        public long expire;

        /// <summary>
        /// 是否显示“企业切换提示框”。true：显示；false：不显示。
        /// </summary>
        public bool showTip;
    }
}
