/*
 * JSON response shapes for the third-party login platform list and the enterprise domain lookup.
 */
using System.Collections.Generic;

namespace VellaLix.Service.RestAPI.Rx
{
    /// <summary>
    /// 三方登录平台 (InitRestAPI.GetThirdPlatform 的应答中的一项)
    /// </summary>
    public class ThirdPlatform
    {
        public string platformCode { get; set; }

        public string platformName { get; set; }

        public string url { get; set; }
    }

    /// <summary>
    /// InitRestAPI.GetThirdPlatform 的应答
    /// </summary>
    public class ThirdPlatformResponse
    {
        /// <summary>
        /// A public field rather than a property, unlike ThirdPlatform's members.
        /// </summary>
        public List<ThirdPlatform> data;
    }

    /// <summary>
    /// 企业域名(LDAP/SSO)查询的应答: 登录跳转地址与域名
    /// </summary>
    public class LDAPResponse
    {
        public LDAPData data;

        /// <summary>
        /// Declared nested, so it is referenced as LDAPResponse.LDAPData.
        /// </summary>
        public class LDAPData
        {
            public string returnUrl;

            public string domain;
        }
    }
}
