/*
 * Moves locally stored data from the folder above a "Private" app-data folder into that folder,
 * and asks the server for newer desktop versions. UpdateService works out the old and new folder
 * paths once, in its constructor. CheckUpdate then looks at the files present and at the server
 * address read from the old desk.mdb to decide whether desk.mdb, its backup and database.db must
 * be copied. UpgradeService subscribes to the service's upgrade notification when it is first
 * created, requests the latest "desktop_pc" version when a notification arrives, and compares the
 * local four-part version with a server version string or a numeric minimum.
 */
using System;
using log4net;
using VellaLix.Module.RestAPI;
using VellaLix.Service;
using VellaLix.Service.Types;
using RestAPI = VellaLix.Module.RestAPI;
using FenmeVex.Common;
using FenmeVex.View;
using System.Data;
using System.Data.OleDb;
using System.Text.RegularExpressions;
using System.IO;

namespace FenmeVex.Service
{
    /// <summary>
    /// Single instance, created lazily on the first GetService call. connectionStr is written by
    /// GetOldServerAddressInfo and read by GetAddressOnly, so GetAddressOnly only works after the
    /// other method has set it.
    /// </summary>
    public class UpdateService
    {
        #region Const
        private const string DbFileName = "database.db";
        private const string DeskDbFileName = "desk.mdb";
        private const string DeskDbBackFileName = "desk_back.mdb";
        /// <summary>
        /// Table in desk.mdb whose first row holds the server address, either as JSON in the
        /// address column or as plain text with separate httpPort and httpsPort columns.
        /// </summary>
        private const string ServerAddressTableName = "serverAddress12";
        #endregion

        #region Fileds
        private static readonly ILog Log = LogManager.GetLogger("UpdateService");
        private static readonly Lazy<UpdateService> Lazy = new Lazy<UpdateService>(() => new UpdateService());

        /// <summary>
        /// Both paths end with a backslash after construction. oldDataPath stays empty when the
        /// app-data path does not end with "Private", and an empty oldDataPath stops any copy.
        /// </summary>
        private readonly string newDataPath;
        private readonly string oldDataPath = string.Empty;

        private string connectionStr;
        #endregion

        #region Constructors
        private UpdateService()
        {
            newDataPath = AppPathUtils.GetAppDataPath();
            // Every "Private" in the path is removed, so "D:\data\Private" gives old "D:\data\"
            // and new "D:\data\Private\".
            if (newDataPath.EndsWith("Private"))
            {
                oldDataPath = newDataPath.Replace("Private", string.Empty);
            }

            // IsNeedCopyData tests for "Private\" and GetOldServerAddressInfo appends "desk.mdb"
            // by plain concatenation, so both paths need the trailing backslash.
            if (!newDataPath.EndsWith(@"\"))
            {
                newDataPath += @"\";
            }

            if (oldDataPath != string.Empty && !oldDataPath.EndsWith(@"\"))
            {
                oldDataPath += @"\";
            }

            Log.Info("oldDataPath:" + oldDataPath + ", newDataPath:" + newDataPath);
        }

        #endregion

        #region Methods

        public static UpdateService GetService()
        {
            return Lazy.Value;
        }

        /// <summary>
        /// 判断服务器是否带有端口
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        private static bool CheckServerAddressExistPort(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            var startPos = address.IndexOf("//", System.StringComparison.Ordinal);
            return address.IndexOf(':', startPos < 0 ? 0 : startPos) != -1;
        }

        /// <summary>
        /// After one successful copy, later calls do nothing, because desk.mdb then exists in the
        /// new folder and IsNeedCopyData returns false.
        /// </summary>
        public void CheckUpdate()
        {
            if (IsNeedCopyData())
            {
                CopyData2NewPath();
            }
        }

        private void CopyData2NewPath()
        {
            var sourcePath = Path.Combine(oldDataPath, DeskDbFileName);
            var destPath = Path.Combine(newDataPath, DeskDbFileName);
            // 创建新目录
            Log.Info("create new dir:" + newDataPath);
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory(newDataPath);
            Log.Info("copy " + sourcePath + " to " + destPath);
            // desk.mdb is copied without a check, and File.Copy without overwrite throws if the
            // target exists. IsNeedCopyData returns true only after it has read the old desk.mdb
            // and found no desk.mdb in the new folder.
            System.IO.File.Copy(sourcePath, destPath);
            sourcePath = Path.Combine(oldDataPath, DeskDbBackFileName);
            destPath = Path.Combine(newDataPath, DeskDbBackFileName);
            Log.Info("copy " + sourcePath + " to " + destPath);
            // The backup and database.db are optional and are copied only when they exist in the
            // old folder.
            if (System.IO.File.Exists(sourcePath))
            {
                System.IO.File.Copy(sourcePath, destPath);
            }
            sourcePath = Path.Combine(oldDataPath, DbFileName);
            destPath = Path.Combine(newDataPath, DbFileName);
            Log.Info("copy " + sourcePath + " to " + destPath);
            if (System.IO.File.Exists(sourcePath))
            {
                System.IO.File.Copy(sourcePath, destPath);
            }
        }

        /// <summary>
        /// Each check returns false early. A copy needs a new path ending in "Private\", no
        /// desk.mdb there yet, a non-empty and existing old folder, and an address from the old
        /// desk.mdb that matches neither of the two addresses tested below.
        /// </summary>
        private bool IsNeedCopyData()
        {
            if (!newDataPath.EndsWith(@"Private\"))
            {
                return false;
            }
            var newDataFile = new System.IO.FileInfo(Path.Combine(newDataPath, DeskDbFileName));
            if (newDataFile.Exists)
            {
                return false;
            }

            if (string.IsNullOrEmpty(oldDataPath))
            {
                return false;
            }

            var oldDataFolder = new System.IO.DirectoryInfo(oldDataPath);
            if (!oldDataFolder.Exists)
            {
                return false;
            }

            // A null result from any read or parse failure means no copy.
            var info = GetOldServerAddressInfo();

            var result = info != null && info.mServerAddress != RestAPI.GlobalDefs.TorreRaZoneServerAddress && info.mServerAddress != "cloud.example";
            Log.Info(string.Format("is need copy data:{0}", result));
            return result;
        }

        /// <summary>
        /// 从旧的数据库文件中，获取旧的服务器地址
        /// </summary>
        /// <returns></returns>
        private DBAddressInfo GetOldServerAddressInfo()
        {
            // The connection string is kept in the field so that GetAddressOnly can open the same
            // old desk.mdb through the Jet OLE DB provider.
            connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + oldDataPath + "desk.mdb;Jet OLEDB:Database password=DB_PASSWORD_PLACEHOLDER";
            DBAddressInfo serverAddress = null;
            OleDbConnection cn = null;

            try
            {
                string cmdString = "select * from " + ServerAddressTableName;
                cn = new OleDbConnection(connectionStr);

                var cmd = new OleDbDataAdapter(cmdString, cn);
                cn.Open();
                var ds = new DataSet();
                cmd.Fill(ds, ServerAddressTableName);
                // Only the first row is used. An empty table makes Rows[0] throw, and the catch
                // below turns that into a null result.
                var row = ds.Tables[ServerAddressTableName].Rows[0];
                DBAddressInfo info = null;
                string queryString = row["address"].ToString();
                Log.Debug("queryString is:" + queryString);
                // JSON parsing is tried first. When the column is empty or does not give a
                // DBAddressInfo, the record is rebuilt from the separate columns below.
                if (!string.IsNullOrEmpty(queryString))
                {
                    info = VellaLix.Utils.Common.JsonUtil.toObject(queryString, typeof(DBAddressInfo)) as DBAddressInfo;
                }

                if (info == null)
                {
                    var address = string.Empty;
                    // Reads the address column again with a scalar query on a second connection.
                    // An empty or failed result leaves serverAddress null.
                    address = GetAddressOnly();
                    if (!string.IsNullOrEmpty(address))
                    {
                        serverAddress = new DBAddressInfo();

                        if (CheckServerAddressExistPort(address))
                        {
                            var uri = new UriBuilder(address);
                            serverAddress.mServerAddress = uri.Host;
                            serverAddress.mHttpsPort = uri.Port;
                        }
                        else
                        {
                            serverAddress.mServerAddress = address;
                            serverAddress.mServerAddress = row["address"].ToString();
                        }

                        int httpPort;
                        if (int.TryParse(row["httpPort"].ToString(), out httpPort))
                        {
                            serverAddress.mHttpPort = httpPort;
                        }

                        int httpsPort;
                        if (int.TryParse(row["httpsPort"].ToString(), out httpsPort))
                        {
                            // The httpsPort column overrides any port taken from the address; a
                            // mismatch is only logged.
                            if (serverAddress.mHttpsPort != httpsPort)
                            {
                                Log.Error(string.Format("httpsPort is different:HttpsPort from address:{0},from row[httpsPort]: {1}", serverAddress.mHttpsPort, httpsPort));
                            }
                            serverAddress.mHttpsPort = httpsPort;
                        }

                        serverAddress.hadReplaceDomain = false;
                        // The rebuilt record shows the server address itself as its display
                        // address.
                        serverAddress.mDisplayAddress = serverAddress.mServerAddress;
                    }
                }
                else
                {
                    serverAddress = info;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing file or a missing column, is logged. The method
                // then returns whatever serverAddress held at that point, which is null unless the
                // failure came while the rebuilt record was being filled.
                Log.Error(string.Format("get serverAddress error: {0}", ex));
            }
            finally
            {
                // The null-conditional close also covers a failure in the OleDbConnection
                // constructor, where cn is still null.
                cn?.Close();
            }
            Log.Debug("getServerAddress:" + VellaLix.Utils.Common.JsonUtil.toJson(serverAddress));
            return serverAddress;
        }
        /// <summary>
        /// Returns the address column of the first row. The result is null when the table has no
        /// rows, and string.Empty when the query fails or the value is DBNull, because that cast
        /// throws and is caught.
        /// </summary>
        private string GetAddressOnly()
        {
            OleDbConnection cn = null;
            string address = string.Empty;

            try
            {
                string cmdString = "select [address] from " + ServerAddressTableName;
                cn = new OleDbConnection(connectionStr);

                var cmd = new OleDbCommand(cmdString, cn);
                cn.Open();
                address = (string)cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Log.Error("error: " + ex);
            }
            finally
            {
                cn?.Close();
            }

            return address;
        }

        #endregion
    }


    /// <summary>
    /// 服务端PC版本更新协议
    /// </summary>
    public class UpgradeService
    {
        #region Fields

        /// <summary>
        /// Creating the single instance subscribes to the upgrade notification, so GetService must
        /// be called once before notifications are handled.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("DatabaseService");
        private static readonly Lazy<UpgradeService> Lazy = new Lazy<UpgradeService>(() => new UpgradeService());

        private readonly Regex mVerionReg = new Regex(@"^(\d+)\.(\d+)\.(\d+)\.(\d+)$");

        #endregion

        #region Properties

        /// <summary>
        /// 强制升级
        /// </summary>
        public bool MandatoryUpgrade { get; set; } = false;

        /// <summary>
        /// 最新版本包获取URL
        /// </summary>
        public string LatestVersionUrl { get; set; } = string.Empty;

        /// <summary>
        /// 版本号
        /// </summary>
        public string LatestVersionName { get; set; } = string.Empty;

        /// <summary>
        /// 发布说明
        /// </summary>
        public string ReleaseNote { get; set; } = string.Empty;

        /// <summary>
        /// 升级包保存位置
        /// </summary>
        public string InstallAPPPath { get; set; } = string.Empty;

        /// <summary>
        /// 是否立即安装
        /// </summary>
        public bool InstallRightNow { get; set; } = false;

        /// <summary>
        /// 是否接收服务器升级 TIP
        /// </summary>
        public bool IsUserRequestUpgrade { get; set; } = false;

        /// <summary>
        /// 是否自动检查升级
        /// </summary>
        public bool UpgradeCheckAuto { get; set; } = true;

        /// <summary>
        /// Public fields that this class never writes; they start as null and the default result
        /// value.
        /// </summary>
        public VersionResponse LastVersionResponse = null;
        public RestAPIResults LastVersionResult = default(RestAPIResults);
        #endregion

        #region Constructors

        private UpgradeService()
        {
            var restapiEvents = NemoServiceFactory.getNemoService().AccessEvents();
            restapiEvents.OnUpgradeNotify += OnOnUpgradeNotify;
        }

        #endregion

        #region Methods
        private void OnOnUpgradeNotify()
        {
            // The window lookups run on the UI thread. The version request is sent only when the
            // call session window or the content-only window is missing, so a notification
            // arriving while both are open is ignored.
            App.RunOnUIThread(() =>
            {
                CallSessionWindow csw = WindowHelper.GetCallSessionWindow();
                ContentOnlyWindow cow = WindowHelper.GetContentOnlyWindow();
                if (csw == null || cow == null)
                {
                    RestGetLatestVersion("desktop_pc");
                }
            });
        }

        public static UpgradeService GetService()
        {
            return Lazy.Value;
        }

        public void RestGetLatestVersion(string platform)
        {

            // Only forwards the request; no response is returned here.
            NemoServiceFactory.getNemoService().restGetLatestVersion(platform);
        }

        /// <summary>
        /// 比较版本号，是否有新版本
        /// </summary>
        /// <param name="newVersionName"></param>
        /// <returns></returns>
        public bool CheckNewVersionExists(string newVersionName)
        {
            var currentVersionName = VellaLix.Utils.Common.VersionUtil.getSoftwareVersion();
            Log.Info("checkNewVersionExists local version:" + currentVersionName + ",new version: " + newVersionName);

            //兼容服务端提供的版本格式（AA.BB.CC)
            String[] versionNameSplit = newVersionName.Split('.');
            if (versionNameSplit.Length != 4)
            {
                newVersionName = newVersionName + ".0";
                Log.Warn("checkNewVersionExists fix mVerionReg version : " + newVersionName);
            }

            var currentMatch = mVerionReg.Match(currentVersionName);
            if (!currentMatch.Success)
            {
                Log.Warn("can not determine local version with " + currentVersionName);
                return false;
            }
            var newMatch = mVerionReg.Match(newVersionName);
            if (!newMatch.Success)
            {
                Log.Warn("can not determine latest version with " + newVersionName);
                return false;
            }
            try
            {
                // Groups.Count is 5 here (the whole match plus four parts), so the loop compares
                // parts 1 to 4 from most to least significant and stops at the first difference.
                for (var i = 1; i < currentMatch.Groups.Count; i++)
                {
                    var currentV = long.Parse(currentMatch.Groups[i].Value);
                    var latestV = long.Parse(newMatch.Groups[i].Value);
                    if (currentV < latestV)
                    {
                        return true;
                    }
                    if (currentV > latestV)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ee)
            {
                Log.Warn("fail to parse version " + ee.Message);
            }
            return false;
        }

        /// <summary>
        /// 比较版本号，本地版本是否小于服务器支持版本
        /// </summary>
        /// <param name="minSupportVersion"></param>
        /// <returns></returns>
        public bool CheckMiniSupportVersion(int minSupportVersion)
        {
            var currentVersionName = VellaLix.Utils.Common.VersionUtil.getSoftwareVersion();
            Log.Info("checkNewVersionExists local " + currentVersionName + " minSupportVersion " + minSupportVersion);

            var currentMatch = mVerionReg.Match(currentVersionName);
            if (!currentMatch.Success)
            {
                Log.Warn("can not determine local version with " + currentVersionName);
                return false;
            }
            var currentVersionCode = 0;
            try
            {
                for (var i = 1; i < 4; i++)
                {
                    var currentV = int.Parse(currentMatch.Groups[i].Value);
                    // Each step shifts the code two decimal places, so each part must stay below
                    // 100 to keep its own digits.
                    currentVersionCode = (currentVersionCode * 100) + currentV;
                }
            }
            catch (Exception ee)
            {
                // After a parse failure, the partly built code is compared as it stands.
                Log.Warn("fail to parse version " + ee.Message);
            }
            if (currentVersionCode < minSupportVersion)
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
