/*
 * Holds token-login link values; each property name equals a LinkStart key constant such as
 * loginToken or accessServer.
 */
using System.Web;

namespace VellaLix.Service.RestAPI
{
    public class LinkTokenLogin
    {
        public string loginToken { get; set; }
        public string loginPath { get; set; }
        public bool withMcuDetect { get; set; }
        public string loginType { get; set; }
        public string accessServer { get; set; }
    }
}
