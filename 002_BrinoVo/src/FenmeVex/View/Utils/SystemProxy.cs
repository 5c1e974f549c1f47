/*
 * Reads the current user's proxy settings from a registry key that the constructor opens
 * read-only. IsProxyEnabled and GetProxyInfo read live values from that key, and Dispose releases
 * it. After Dispose, or if the key is missing, both report no proxy.
 */
using System;
using Microsoft.Win32;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// 读取 Windows 的系统代理设置（当前用户的 Internet Settings）
    /// </summary>
    public class SystemProxy : IDisposable
    {
        private const string InternetSettingsKey = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";

        public class ProxyInfo
        {
            public string Host = string.Empty;
            public int Port;
        }

        private RegistryKey mKey;

        public SystemProxy()
        {
            mKey = Registry.CurrentUser.OpenSubKey(InternetSettingsKey, false);
        }

        public bool IsProxyEnabled
        {
            get
            {
                var value = mKey?.GetValue("ProxyEnable");
                // Only a non-zero integer value counts as enabled; a missing value or a value of
                // another type gives false.
                return value is int enable && enable != 0;
            }
        }

        /// <summary>
        /// ProxyServer 形如 host:port，或 http=host:port;https=host:port
        /// </summary>
        public ProxyInfo GetProxyInfo()
        {
            var server = mKey?.GetValue("ProxyServer") as string;
            if (string.IsNullOrEmpty(server))
            {
                return null;
            }
            // Takes the http= entry if there is one, otherwise the first entry. Example:
            // "http=a:80;https=b:443" yields host a and port 80, and "a:8080" yields host a and
            // port 8080.
            string entry = server.Split(';')[0];
            foreach (var item in server.Split(';'))
            {
                if (item.StartsWith("http=", StringComparison.OrdinalIgnoreCase))
                {
                    entry = item;
                    break;
                }
            }
            int eq = entry.IndexOf('=');
            if (eq >= 0)
            {
                entry = entry.Substring(eq + 1);
            }
            var info = new ProxyInfo();
            // LastIndexOf leaves earlier colons in the host part. A missing or non-numeric port
            // leaves Port at 0.
            int colon = entry.LastIndexOf(':');
            if (colon < 0)
            {
                info.Host = entry;
                return info;
            }
            info.Host = entry.Substring(0, colon);
            int.TryParse(entry.Substring(colon + 1), out info.Port);
            return info;
        }

        public void Dispose()
        {
            mKey?.Dispose();
            mKey = null;
        }
    }
}
