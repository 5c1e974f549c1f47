/*
 * Splits a launch link into scheme, host and query, then reads the known query keys into
 * properties.
 */
using System;
using System.Collections.Specialized;
using System.Web;

namespace VellaLix.Service.RestAPI
{
    /// <summary>
    /// 启动链接 (torrera-obnenia://joinMeeting?number=...&amp;pwd=... 等) 解析后的各部分
    /// </summary>
    public partial class LinkStart
    {
        /// <summary>
        /// These three start empty and stay empty for any part the link lacks; the key-based
        /// properties below are null when their key is absent.
        /// </summary>
        public string Scheme { get; private set; } = string.Empty;
        public string Host { get; private set; } = string.Empty;
        public string Query { get; private set; } = string.Empty;

        public string Number { get; private set; }
        public string Pwd { get; private set; }
        public string DisplayName { get; private set; }
        public string LoginType { get; private set; }
        public string LoginPath { get; private set; }
        public string LoginToken { get; private set; }
        public string AccessServer { get; private set; }
        public string AutoAudioMute { get; private set; }
        public string AutoVideoMute { get; private set; }
        public string AutoMute { get; private set; }
        public string CloseCamera { get; private set; }
        public string HttpPort { get; private set; }
        public string HttpsPort { get; private set; }
        public string Param { get; private set; }

        /// <summary>
        /// scheme://host?key=value&amp;...; 不合法的链接得到各项为空的结果
        /// </summary>
        public static LinkStart ParseLinkUrl(string url)
        {
            // Null or empty input returns an instance with empty Scheme, Host and Query and null
            // for every key.
            var link = new LinkStart();
            if (string.IsNullOrEmpty(url))
            {
                return link;
            }
            string rest = url;
            // Without the separator, Scheme stays empty and the whole string is treated as host
            // plus query.
            int schemeEnd = rest.IndexOf(SchemeHostHyphen, StringComparison.Ordinal);
            if (schemeEnd >= 0)
            {
                link.Scheme = rest.Substring(0, schemeEnd);
                rest = rest.Substring(schemeEnd + SchemeHostHyphen.Length);
            }
            int queryStart = rest.IndexOf('?');
            string hostPart = queryStart >= 0 ? rest.Substring(0, queryStart) : rest;
            // Only the first '?' splits, and trailing slashes are dropped, so
            // "joinMeeting/?number=1" gives host "joinMeeting" and query "number=1".
            link.Host = hostPart.TrimEnd('/');
            link.Query = queryStart >= 0 ? rest.Substring(queryStart + 1) : string.Empty;

            // ParseQueryString URL-decodes the values; a key given twice comes back as its values
            // joined by commas.
            NameValueCollection values = HttpUtility.ParseQueryString(link.Query);
            link.Number = values[KeyNumber];
            link.Pwd = values[KeyPwd];
            link.DisplayName = values[KeyDisplayName];
            link.LoginType = values[KeyLoginType];
            link.LoginPath = values[KeyLoginPath];
            link.LoginToken = values[KeyLoginToken];
            link.AccessServer = values[KeyAccessServer];
            link.AutoAudioMute = values[KeyAutoAudioMute];
            link.AutoVideoMute = values[KeyAutoVideoMute];
            // These four keys are literal strings here; the other keys use the class's key
            // constants.
            link.AutoMute = values["autoMute"];
            link.CloseCamera = values["closeCamera"];
            link.HttpPort = values["httpPort"];
            link.HttpsPort = values["httpsPort"];
            link.Param = values[KeyParam];
            return link;
        }
    }
}
