// Stands in for the helpers and data classes of the maker's WPF control library UICommons (not served by any
// registry): UICommons.Base.Utils (registry, base64 names, countdown text, server address and password checks)
// and UICommons.Model.UserLoginInfo (an account remembered on the login window).
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace UICommons.Base
{
    public static class Utils
    {
        public static string ReadRegedit(RegistryKey root, string subKey, string name)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key?.GetValue(name)?.ToString();
            }
        }

        public static void WriteRegedit(RegistryKey root, string subKey, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = root.CreateSubKey(subKey))
            {
                key.SetValue(name, value, kind);
            }
        }

        /// <summary>
        /// SDK 给出的名字是 UTF-8 的 base64；不是 base64 时原样返回
        /// </summary>
        public static string DecodeBase64String(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(value));
            }
            catch (FormatException)
            {
                return value;
            }
        }

        /// <summary>
        /// 秒数显示为 mm:ss，满一小时为 hh:mm:ss
        /// </summary>
        public static string FormatPeroid(long seconds)
        {
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, seconds));
            return span.TotalHours >= 1
                ? string.Format("{0:D2}:{1:D2}:{2:D2}", (long)span.TotalHours, span.Minutes, span.Seconds)
                : string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);
        }

        /// <summary>
        /// 服务器地址是否是合法的主机名或 IP，可带协议（http://、https://）和端口
        /// </summary>
        public static bool IsDomain(string address)
        {
            Match match = Regex.Match(address?.Trim() ?? "", @"^(https?://)?(\[[^\]]+\]|[^:/]+)(:\d{1,5})?$", RegexOptions.IgnoreCase);
            return match.Success && Uri.CheckHostName(match.Groups[2].Value) != UriHostNameType.Unknown;
        }

        /// <summary>
        /// 密码规则：普通模式 6-16 位且无空白；强密码模式 8-16 位，大写、小写、数字、符号至少含三类
        /// </summary>
        public static bool CheckPasswordRules(string password, bool strongMode)
        {
            if (string.IsNullOrEmpty(password) || password.Any(char.IsWhiteSpace)
                || password.Length < (strongMode ? 8 : 6) || password.Length > 16)
            {
                return false;
            }
            if (!strongMode)
            {
                return true;
            }
            int kinds = (password.Any(char.IsUpper) ? 1 : 0) + (password.Any(char.IsLower) ? 1 : 0)
                + (password.Any(char.IsDigit) ? 1 : 0) + (password.Any(c => !char.IsLetterOrDigit(c)) ? 1 : 0);
            return kinds >= 3;
        }
    }
}

namespace UICommons.Model
{
    public class UserLoginInfo
    {
        public UserLoginInfo()
        {
        }

        // 第五个参数（旧版的附加信息）程序只传空串，不保存
        public UserLoginInfo(string name, string password, bool storePassword, bool autoLogin, string extra, long loginDate)
        {
            Name = name;
            Password = password;
            StorePassword = storePassword;
            AutoLogin = autoLogin;
            LoginDate = loginDate;
        }

        public string Name { get; set; } = "";
        public string Password { get; set; } = "";
        public bool StorePassword { get; set; }
        public bool AutoLogin { get; set; }
        public long LoginDate { get; set; }
        // 账号的国家码（设置页按“国家码-账号”找用户选过的线路）
        public string CountryCode { get; set; }
        // 1：令牌登录的账号
        public int AccountType { get; set; }
    }
}
