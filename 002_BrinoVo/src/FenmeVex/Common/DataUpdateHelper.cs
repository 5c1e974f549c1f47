/*
 * Migrates the local databases from the old data folder into its Private subfolder, once, when the
 * app first starts with data kept there. The constructor derives both folder paths from
 * AppPathUtils.GetAppDataPath. CheckUpdate asks IsNeedCopyData, which opens the old desk.mdb
 * through OLE DB to read the saved server address, and copies the files only if every check
 * passes. GetOldServerAddressInfo must run before GetAddressOnly, because it sets the connection
 * string that both of them use.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using VellaLix.Module.RestAPI;
using VellaLix.Service.Types;
using VellaLix.Utils.Common;
using log4net;

namespace FenmeVex.Common
{
    public class DataUpdateHelper
    {
        private static readonly ILog Log = LogManager.GetLogger("DataUpdateHelper");

        private const string DbFileName = "database.db";
        private const string DeskDbFileName = "desk.mdb";
        private const string DeskDbBackFileName = "desk_back.mdb";

        /// <summary>
        /// Table read from the old desk.mdb. Both SQL strings also name this table literally, so
        /// renaming it means changing all three places.
        /// </summary>
        private const string ServerAddressTableName = "serverAddress12";

        private readonly string newDataPath;
        /// <summary>
        /// Stays empty unless the new path ends in Private. IsNeedCopyData treats an empty value as
        /// nothing to migrate.
        /// </summary>
        private readonly string oldDataPath = string.Empty;

        /// <summary>
        /// Set by GetOldServerAddressInfo and reused by GetAddressOnly, so GetAddressOnly only
        /// works after GetOldServerAddressInfo has run.
        /// </summary>
        private string connectionStr;

        /// <summary>
        /// 目的：用于新旧版本的数据迁移；
        /// 其中:
        /// 旧版本数据位于：app_data
        /// 新版本数据位于：App_Data/Private
        /// 
        /// 版本之间的兼容性说明：
        /// 1、新版本在每个版本上，就应该按移入Private文件夹方式修改；
        /// 2、in-app安装方式进入的新版本，都会将数据迁移入Private方式；
        /// 3、安装包方式进入的新版本，只会在指定版本后更换为Private方式；
        /// 4、为了兼容，新版只有在读取不到默认数据库的时候才会把迁移配置为Private方式；
        ///
        /// app_data文件结构：
        /// C:\Users\...\AppData\Roaming\NEMO\app_data.renledex.私有云.version2.5.0
        /// |--Log
        /// |--database.db
        /// |--desk.mdb
        /// |--desk_back.mdb
        ///
        /// Private结构：
        /// C:\Users\...\AppData\Roaming\NEMO\app_data.renledex.私有云.version2.5.0\Private
        /// |--Log
        /// |--database.db
        /// |--desk.mdb
        /// |--desk_back.mdb
        /// 
        /// </summary>
        public DataUpdateHelper()
        {
            newDataPath = AppPathUtils.GetAppDataPath();
            if (newDataPath.EndsWith("Private"))
            {
                // Removing the folder name gives the parent folder. For example, C:\data\Private
                // gives the old path C:\data\ and, after the checks below, the new path
                // C:\data\Private\.
                oldDataPath = newDataPath.Replace("Private", string.Empty);
            }
            // Both paths need a trailing backslash. GetOldServerAddressInfo appends desk.mdb by
            // plain string concatenation, and IsNeedCopyData tests for the suffix Private\.
            if (!newDataPath.EndsWith("\\"))
            {
                newDataPath += "\\";
            }
            if ((oldDataPath != string.Empty) && (!oldDataPath.EndsWith("\\")))
            {
                oldDataPath += "\\";
            }

            Log.Info("oldDataPath:" + oldDataPath + ", newDataPath:" + newDataPath);
        }

        public void CheckUpdate()
        {
            // Once desk.mdb exists in the new folder, IsNeedCopyData returns false, so later calls
            // do nothing.
            if (IsNeedCopyData())
            {
                CopyData2NewPath(); 
            }
        }

        private void CopyData2NewPath()
        {
            // The backup database is optional and is copied only if it exists. database.db and
            // desk.mdb are copied without a check, so a missing source throws out of CheckUpdate
            // and skips any copy after it.
            var sFile = Path.Combine(oldDataPath, DeskDbBackFileName);
            var tFile = Path.Combine(newDataPath, DeskDbBackFileName);
            Log.Info("create new dir:" + newDataPath);
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(newDataPath);
            if (File.Exists(sFile))
            {
                Log.Info("copy " + sFile + " to " + tFile);
                File.Copy(sFile, tFile, true);
            }

            // Copies overwrite any file of the same name already in the new folder.
            sFile = Path.Combine(oldDataPath, DbFileName);
            tFile = Path.Combine(newDataPath, DbFileName);
            Log.Info("copy " + sFile + " to " + tFile);
            File.Copy(sFile, tFile, true);

            sFile = Path.Combine(oldDataPath, DeskDbFileName);
            tFile = Path.Combine(newDataPath, DeskDbFileName);
            Log.Info("copy " + sFile + " to " + tFile);
            File.Copy(sFile, tFile, true);
        }

        /// <summary>
        /// Runs the cheap folder-name and existence tests first and opens the old database only
        /// when they pass.
        /// </summary>
        private bool IsNeedCopyData()
        {
            if (!newDataPath.EndsWith("Private\\"))
            {
                return false;
            }

            // A desk.mdb already in the new folder means the data is in place, which keeps the
            // migration a one-time step.
            var sFile = new FileInfo(Path.Combine(newDataPath, DeskDbFileName));
            if (sFile.Exists)
            {
                return false;
            }

            if (string.IsNullOrEmpty(oldDataPath))
            {
                return false;
            }

            var sDir = new DirectoryInfo(oldDataPath);
            if (!sDir.Exists)
            {
                return false;
            }

            var info = GetOldServerAddressInfo();
            // Data is copied only when an address was read and it is neither
            // GlobalDefs.TorreRaZoneServerAddress nor the second fixed host. A null result from a
            // failed read means no copy.
            var needCopyData = info != null &&
                               info.mServerAddress != GlobalDefs.TorreRaZoneServerAddress &&
                               info.mServerAddress != "cloud.vendor.example";

            Log.Info(string.Format("is need copy data:{0}", needCopyData));

            return needCopyData;
        }

        /// <summary>
        /// Reads the first row of the address table. If JsonUtil turns the address column into a
        /// DBAddressInfo, that object is returned as is. Otherwise a new one is built from the
        /// plain address and the httpPort and httpsPort columns. Any exception is logged and
        /// whatever info holds at that moment is returned. That is null when the failure came
        /// before info was created, for example an empty table failing at Rows[0].
        /// </summary>
        private DBAddressInfo GetOldServerAddressInfo()
        {
            connectionStr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + oldDataPath + "desk.mdb" +
                   ";Jet OLEDB:Database password=DB_PASSWORD_PLACEHOLDER";
            DBAddressInfo info = null;
            OleDbConnection cnn = null;

            try
            {
                var strSQL = "select * from serverAddress12";
                cnn = new OleDbConnection(connectionStr);
                var cmd = new OleDbDataAdapter(strSQL, cnn);
                cnn.Open();
                var ds = new DataSet();
                cmd.Fill(ds, ServerAddressTableName);
                var row = ds.Tables[ServerAddressTableName].Rows[0];

                DBAddressInfo serverAddressInfo = null;
                var queryString = row["address"].ToString();
                Log.Debug("queryString is:" + queryString);
                if (!string.IsNullOrEmpty(queryString))
                {
                    serverAddressInfo = (DBAddressInfo)JsonUtil.toObject(queryString, typeof(DBAddressInfo));
                }

                if (serverAddressInfo == null)
                {
                    var address = GetAddressOnly();
                    if (!string.IsNullOrEmpty(address))
                    {
                        info = new DBAddressInfo();
                        if (CheckServerAddressExistPort(address))
                        {
                            var uri = new UriBuilder(address);
                            info.mServerAddress = uri.Host;
                            info.mHttpsPort = uri.Port;
                        }
                        else
                        {
                            info.mServerAddress = address;
                            info.mServerAddress = row["address"].ToString();
                        }

                        int httpPort;
                        if (int.TryParse(row["httpPort"].ToString(), out httpPort))
                        {
                            info.mHttpPort = httpPort;
                        }

                        // A parsable httpsPort column wins over the port taken from the address,
                        // and a mismatch is only logged. For example, address port 8443 with
                        // column value 443 logs an error and keeps 443.
                        int httpsPort;
                        if (int.TryParse(row["httpsPort"].ToString(), out httpsPort))
                        {
                            if (info.mHttpsPort != httpsPort)
                            {
                                Log.Error(string.Format("httpsPort is different:HttpsPort from address:{0},from row[httpsPort]: {1}", info.mHttpsPort, httpsPort));
                            }

                            info.mHttpsPort = httpsPort;
                        }
                        info.hadReplaceDomain = false;
                        info.mDisplayAddress = info.mServerAddress;
                    }
                }
                else
                {
                    info = serverAddressInfo;
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("get serverAddress error: {0}", ex));
            }
            // Runs after both the success path and the catch path, so the connection is closed
            // either way. cnn is null when creating the connection itself failed.
            cnn?.Close();
            Log.Debug("getServerAddress:" + JsonUtil.toJson(info));
            return info;
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row. No rows gives null. A
        /// non-string value such as DBNull makes the cast throw, which is logged and leaves
        /// string.Empty. The caller tests with IsNullOrEmpty, which covers both.
        /// </summary>
        private string GetAddressOnly()
        {
            OleDbConnection cnn = null;
            var address = string.Empty;
            try
            {
                var strSQL = "select [address] from serverAddress12";
                cnn = new OleDbConnection(connectionStr);
                var cmd = new OleDbCommand(strSQL, cnn);
                cnn.Open();
                address = (string)cmd.ExecuteScalar();
            }
            catch (Exception e)
            {
                Log.Error("error: " + e);
            }
            cnn?.Close();
            return address;
        }

        private static bool CheckServerAddressExistPort(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }

            var start = address.IndexOf("//", StringComparison.Ordinal);
            return address.IndexOf(':', start < 0 ? 0 : start) != -1;
        }
    }
}
