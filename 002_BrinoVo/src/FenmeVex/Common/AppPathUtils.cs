using System;
using System.IO;
using VellaLix.Utils.Common;

namespace FenmeVex.Common
{
    /// <summary>
    /// 程序数据目录：%AppData%\BrinoVo（私有云版本为 BrinoVoPrivate），头像在其下的 portrait 目录
    /// </summary>
    public static class AppPathUtils
    {
        private const string AppDataDirName = "BrinoVo";
        private const string PrivateSuffix = "Private";
        private const string PortraitDirName = "portrait";

        public static string GetAppDataPath()
        {
            var name = VersionUtil.IsPrivateCloudVersion() ? AppDataDirName + PrivateSuffix : AppDataDirName;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
        }

        public static string GetPortraitDir()
        {
            return Path.Combine(GetAppDataPath(), PortraitDirName);
        }
    }
}
