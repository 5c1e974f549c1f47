/*
 * Holds build-time switches and version lookups: the customised-edition key (empty in the standard
 * build), a password-enhancement flag, a private-cloud flag read through IsPrivateCloudVersion,
 * and two methods that read the version of the entry assembly, or of the executing assembly when
 * there is no entry assembly.
 */
namespace VellaLix.Utils.Common
{
    using System.Reflection;

    /// <summary>
    /// 软件版本与定制版本(CustomerizedKey)信息
    /// </summary>
    public static class VersionUtil
    {
        public const string CustomerizedKeyChinayashi = "chinayashi";
        public const string CustomerizedKeyVmeeting = "vmeeting";
        public const string CustomerizedKeyRFLink = "rflink";
        public const string CustomerizedKeyCasLink = "caslink";
        public const string CustomerizedKeyRongyuntong = "rongyuntong";
        public const string CustomerizedKeyChinaMobileOnline = "chinamobileonline";
        public const string CustomerizedKeyChinaFire = "chinafire";
        public const string CustomerizedKeyNdrc = "ndrc";
        public const string CustomerizedKeyOuc = "ouc";

        // 标准版为空, 定制版本为定制 key
        public static readonly string CustomerizedKey = string.Empty;

        public static readonly bool PasswordEnhancementMode = false;

        /// <summary>
        /// Being const, the value false is fixed at compile time; AppPathUtils and App read it only
        /// through IsPrivateCloudVersion.
        /// </summary>
        private const bool PRIVATE_CLOUD_VERSION = false;

        public static bool IsPrivateCloudVersion()
        {
            return PRIVATE_CLOUD_VERSION;
        }

        /// <summary>
        /// 主程序版本, 形如 3.6.0.12345
        /// </summary>
        public static string getSoftwareVersion()
        {
            // GetEntryAssembly returns null when managed code is loaded from an unmanaged host, so
            // the executing assembly is the fallback.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            return assembly.GetName().Version.ToString();
        }

        /// <summary>
        /// 大版本, 形如 3.6.0
        /// </summary>
        public static string GetAppBigVersion()
        {
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            // ToString(3) keeps Major.Minor.Build and drops Revision, e.g. version 3.6.0.12345
            // gives 3.6.0.
            return assembly.GetName().Version.ToString(3);
        }
    }
}
