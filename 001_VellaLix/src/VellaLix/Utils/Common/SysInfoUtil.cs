/*
 * Reads machine identity through WMI and caches the serial, manufacturer and model in static
 * fields after the first query. A failed WMI query is logged and yields an empty string rather
 * than an exception.
 */
namespace VellaLix.Utils.Common
{
    using System;
    using System.Management;

    /// <summary>
    /// 通过 WMI 读取本机信息
    /// </summary>
    public static class SysInfoUtil
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger("SysInfoUtil");

        /// <summary>
        /// Lazily filled caches; they start null and are not locked, so concurrent first calls may
        /// each query WMI.
        /// </summary>
        private static string mSystemSerial;
        private static string mManufacturer;
        private static string mModel;

        private static string QueryWmi(string wmiClass, string property)
        {
            try
            {
                // Selects one property from one WMI class; the first instance with a non-null
                // value wins and is returned trimmed.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        object value = obj[property];
                        if (value != null)
                        {
                            return value.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Warn("query " + wmiClass + "." + property + " failed: " + e.Message);
            }
            return string.Empty;
        }

        public static string getSystemSerial()
        {
            if (string.IsNullOrEmpty(mSystemSerial))
            {
                mSystemSerial = QueryWmi("Win32_ComputerSystemProduct", "UUID");
                // An empty UUID result falls back to the machine name, so the serial on such
                // machines is a host name rather than a UUID.
                if (string.IsNullOrEmpty(mSystemSerial))
                {
                    mSystemSerial = Environment.MachineName;
                }
            }
            return mSystemSerial;
        }

        public static string getManufacturer()
        {
            // Checks for null, not empty: QueryWmi never returns null, so even an empty result is
            // cached and not retried.
            if (mManufacturer == null)
            {
                mManufacturer = QueryWmi("Win32_ComputerSystem", "Manufacturer");
            }
            return mManufacturer;
        }

        public static string getModel()
        {
            if (mModel == null)
            {
                mModel = QueryWmi("Win32_ComputerSystem", "Model");
            }
            return mModel;
        }

        public static string getModelName()
        {
            // Joins with a space, so "Maker" and "Model1" give "Maker Model1"; two empty parts
            // give a single space.
            return getManufacturer() + " " + getModel();
        }

        public static string GetOsCaption()
        {
            // Not cached, so every call runs a new WMI query.
            return QueryWmi("Win32_OperatingSystem", "Caption");
        }

        public static string GetOsVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        /// <summary>
        /// Windows 7 (6.1) 及以上支持 TLS 1.2
        /// </summary>
        public static bool IsSupportTls12()
        {
            OperatingSystem os = Environment.OSVersion;
            // Non-NT platforms count as supported; on NT, version 6.0 gives false, while 6.1.7601
            // compares greater than 6.1 and gives true.
            return os.Platform != PlatformID.Win32NT || os.Version >= new Version(6, 1);
        }
    }
}
