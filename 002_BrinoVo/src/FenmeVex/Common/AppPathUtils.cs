/*
 * Builds the data directory under the roaming application-data folder, one level deeper in
 * private-cloud builds, and the portrait directory inside it; nothing here creates the
 * directories.
 */
using System;
using System.IO;
using VellaLix.Utils.Common;

namespace FenmeVex.Common
{
    /// <summary>
    /// 程序数据目录：%AppData%\BrinoVo\app_data，私有云版本的数据在其下的 Private 目录（见 DataUpdateHelper 的说明）；
    /// 头像在数据目录下的 portrait 目录
    /// </summary>
    public static class AppPathUtils
    {
        private const string AppDirName = "BrinoVo";
        private const string AppDataDirName = "app_data";
        private const string PrivateDirName = "Private";
        private const string PortraitDirName = "portrait";

        public static string GetAppDataPath()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDirName, AppDataDirName);
            // Private builds thus keep their data apart from the standard build's, e.g. portraits
            // land in ...\app_data\Private\portrait instead of ...\app_data\portrait.
            return VersionUtil.IsPrivateCloudVersion() ? Path.Combine(path, PrivateDirName) : path;
        }

        public static string GetPortraitDir()
        {
            return Path.Combine(GetAppDataPath(), PortraitDirName);
        }
    }
}
