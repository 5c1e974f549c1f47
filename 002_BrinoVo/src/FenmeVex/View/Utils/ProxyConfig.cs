/*
 * Plain data holder with public fields for a proxy switch, a host and a port.
 */
namespace FenmeVex.View.Utils
{
    /// <summary>
    /// 调试配置中的代理
    /// </summary>
    public class ProxyConfig
    {
        public bool enable;
        public string host;
        public int port;
    }
}
