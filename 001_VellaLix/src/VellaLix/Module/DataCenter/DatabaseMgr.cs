/*
 * Sets up and maintains the application's local stores under one app-data folder: an Access file
 * reached through OLE DB, ADOX and ADODB, a backup copy of that file, and an SQLite file. The
 * constructor builds the paths and connection strings, then hands init to a Handler named after
 * the class. init creates any missing database file and then each table it lists, and some tables
 * get a default row when they are first created. The reset methods delete some or all of the files
 * and run init again, which rebuilds only what is missing. Every table creator follows the same
 * steps: create the Access file if absent, skip the rest if IsTableExisting finds the table,
 * otherwise open an ADODB connection, define the columns and a primary key, append the table,
 * close, and seed.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using System.Management;

using log4net;
using VellaLix.Utils.Common;
using VellaLix.Service.Types;
using static VellaLix.Proxy.Types.Structures;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Full path of the SQLite file, the app-data folder plus "database.db"; it is deleted by
        /// RestoreFactory_Priv and ReInitContactDB and recreated empty by createSQLiteDb.
        /// </summary>
        string mSQLiteDBFile;
        /// <summary>
        /// Connection made in the constructor from a data source with no password part, unlike
        /// mSQLiteConnString below.
        /// </summary>
        SQLiteConnection _SQLiteConn;
        SQLiteHelper mSh;
        /// <summary>
        /// Path of the Access file; connectionString embeds it, so every ADOX/ADODB call in this
        /// class targets this file.
        /// </summary>
        String mDBFile;
        /// <summary>
        /// Backup of mDBFile written by BackDB and consumed by RestoreDB, which copies it back and
        /// then removes it.
        /// </summary>
        String mDBBackFile;
        String dbPassword;
        /// <summary>
        /// OLE DB connection string for the Jet 4.0 provider; catalog.Create and
        /// ADODB.Connection.Open both take it, so it must be set before init runs.
        /// </summary>
        String connectionString;
        String mSQLiteConnString;

        Handler mHandler;
        IDatabaseMgrCallbacks mCallbacks;
        /// <summary>
        /// Budget for init: each call decrements it first and returns at once if it drops below
        /// zero, so starting from 3 the body runs on at most three calls (at 2, 1 and 0) until
        /// ReCreateDB sets it back to 3.
        /// </summary>
        private int ReTryCount = 3;
        private bool mRootEntLoaded = false;
        private string mRootId = "";

        /// <summary>
        /// Per-kind bookkeeping for departments, soft ends and hard ends: a list of integer ids, an
        /// int-to-int page index map, and a second "previous" map of the same shape for each kind.
        /// </summary>
        List<int> mDepAddedList = new List<int>();
        List<int> mSoftEndAddedList = new List<int>();
        List<int> mHardEndAddedList = new List<int>();
        Dictionary<int, int> mDepPageIndexMap = new Dictionary<int, int>();
        Dictionary<int, int> mSoftEndPageIndexMap = new Dictionary<int, int>();
        Dictionary<int, int> mHardEndPageIndexMap = new Dictionary<int, int>();
        Dictionary<int, int> mPrevDepPageIndexMap = new Dictionary<int, int>();
        Dictionary<int, int> mPrevSoftEndPageIndexMap = new Dictionary<int, int>();
        Dictionary<int, int> mPrevHardEndPageIndexMap = new Dictionary<int, int>();
        int mPageNum = 100;
        string mDepName = string.Empty;

        /// <summary>
        /// Names of the Access tables created in this part of the class; each is passed to
        /// IsTableExisting and used as the ADOX table name, so changing one leaves any existing
        /// table under the old name untouched and creates a new empty one.
        /// </summary>
        static string versionTableName = "version";
        static string nemoRoomConfigTableName = "NemoRoomConfig";
        static string cameraPresetTableName = "CameraPreset";
        static string cameraSettingTableName = "CameraSetting";
        static string serverAddressTableName = "serverAddress";
        static string utilityTableName = "utilityTable";
        static string proxyTableName = "proxy";

        /// <summary>
        /// The Handler thread takes the class name as its name.
        /// </summary>
        static readonly string THREAD_NAME = typeof(DatabaseMgr).Name;
        private static ILog log = log4net.LogManager.GetLogger("DBMgr");

        /// <summary>
        /// appDataPath must not be null: EndsWith is called on it before anything else. The method
        /// only builds strings and the Handler; the actual file and table work happens later inside
        /// init on mHandler.
        /// </summary>
        public DatabaseMgr(IDatabaseMgrCallbacks nemoObServer, string appDataPath)
        {
            // Forces a trailing backslash so plain concatenation yields a valid path, e.g.
            // "D:\app" becomes "D:\app\" and the SQLite file becomes "D:\app\database.db"; a path
            // already ending in "\" is left as is.
            if (!appDataPath.EndsWith(@"\"))
                appDataPath += @"\";

            mSQLiteDBFile = appDataPath + @"database.db";
            mDBFile = appDataPath + @"desk.mdb";
            mDBBackFile = appDataPath + @"desk_back.mdb";
            dbPassword = "<DB_PASSWORD>";

            connectionString = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + mDBFile + ";Jet OLEDB:Database password=" + dbPassword;
            // The connection object is created here, before createSQLiteDb has run, so the SQLite
            // file may not exist yet at this point.
            _SQLiteConn = SQLiteHelper.CreateSQLiteConn("data source=" + mSQLiteDBFile);
            mSQLiteConnString = "data source=" + mSQLiteDBFile + ";password=<DB_PASSWORD>";

            mCallbacks = nemoObServer;
            // Callbacks are stored before the Handler is created so that anything init triggers
            // can already reach mCallbacks.
            mHandler = new Handler(THREAD_NAME);
            // Database creation is passed to mHandler with postAction instead of running inside
            // the constructor; the reset methods pass their work to the same Handler.
            mHandler.postAction(() =>
            {
                init();
            });
        }

        private void init()
        {
            // The counter is decremented before the check, so the first call (3 → 2) proceeds and
            // the fourth call without a reset (0 → -1) returns without doing anything.
            ReTryCount--;
            if (ReTryCount < 0)
                return;

            // Both database files are created first because each table creator below opens a
            // connection to the Access file and expects it to be present.
            createSQLiteDb(mSQLiteDBFile);
            createAccessDb(mDBFile, true);

            // The order matters only where a creator seeds data: version, server address, utility
            // and proxy tables each write a default row right after they are created, which works
            // only if the Access file opened correctly.
            createVersionTable();
            createServerAddressTable();
            createUtilityTable();
            createUsersTable();
            createUserCallHistory();
            createUserScheduleTable();
            createAppSettingsTable();       
            createContactsDataTable();
            createContactsGroupDataTable();
            createContactsVersionTable();
            createNemoRoomConfigTable();
            createPorxyTable();
            createCameraPresetTable();
            createCameraSettingTable();
            createCameraAutoSwitchTable();
            createAutoRecallTable();
            createServerRouteTable();
            createCommonStringTable(false);
            createAssistantPairTable();
            printMemoryUsage();
            createContactMemberTable();
            createContactDepartmentTable();
            createContactGroupTable();
            createContactRoomsTable();
            createQRScanloginConfigTable();
            createCustomerConfigTable();
        }

        /// <summary>
        /// Full rebuild: runs on mHandler through sendAction, gives init a fresh retry budget of 3,
        /// then deletes every file and recreates them.
        /// </summary>
        public void ReCreateDB()
        {
            mHandler.sendAction(() =>
            {
                ReTryCount = 3;
                ReInit();
            });
        }

        /// <summary>
        /// Deletes all three files and reruns init. It does not reset ReTryCount, so calling it
        /// after the budget is spent (as RestoreDB can) deletes the files but init then returns
        /// without creating anything.
        /// </summary>
        private void ReInit()
        {
            RestoreFactory_Priv();

            init();
        }

        /// <summary>
        /// Runs ReInitContactDB directly on the caller's thread, not through mHandler as ReCreateDB
        /// does.
        /// </summary>
        public void ReCreateContactDB()
        {
            ReInitContactDB();
        }

        /// <summary>
        /// Only the SQLite file is removed; the Access file and its tables remain, so init
        /// recreates an empty SQLite file and skips every Access table that still exists. Any
        /// failure, including a locked file, is logged and swallowed.
        /// </summary>
        private void ReInitContactDB()
        {
            try
            {
                if (File.Exists(mSQLiteDBFile))
                {
                    File.Delete(mSQLiteDBFile);
                }

                init();
                // After the SQLite data is wiped, the stored "contactVersion" entry is set to "0"
                // by updateCommonStringInfo.
                updateCommonStringInfo("contactVersion", "0", false);
            }
            catch (Exception ex)
            {
                log.Error("---DB--- ReInitContactDB, ex:" + ex.ToString());
            }
        }

        /// <summary>
        /// Swaps in the backup: the current Access file is deleted, then the backup is copied into
        /// its place and deleted, so after a successful restore no backup remains until BackDB runs
        /// again.
        /// </summary>
        private void RestoreDB()
        {
            try
            {
                if (File.Exists(mDBFile))
                {
                    File.Delete(mDBFile);
                }

                // When there is no backup, or when any step throws, ReInit deletes every file, the
                // SQLite one included, and calls init, which does nothing once ReTryCount is below
                // zero.
                if (File.Exists(mDBBackFile))
                {
                    File.Copy(mDBBackFile, mDBFile);
                    File.Delete(mDBBackFile);
                }
                else
                {
                    ReInit();
                }
            }
            catch (Exception ex)
            {
                log.Error("RestoreDB, ex:" + ex.ToString());
                ReInit();
            }
        }

        /// <summary>
        /// Refreshes the backup from the live Access file. File.Delete does not throw when the
        /// backup is missing, and the copy uses overwrite=true, so a stale backup is always
        /// replaced. If the live file is absent, the old backup is left alone.
        /// </summary>
        private void BackDB()
        {
            try
            {
                if (File.Exists(mDBFile))
                {
                    File.Delete(mDBBackFile);
                    File.Copy(mDBFile, mDBBackFile, true);
                }
            }
            catch (Exception ex)
            {
                log.Error("BackDB, ex:" + ex.ToString());
            }
        }

        /// <summary>
        /// Factory reset: the files are deleted on mHandler and init is not called, so nothing is
        /// recreated until ReCreateDB, ReCreateContactDB or RestoreDB runs.
        /// </summary>
        public void RestoreFactory()
        {
            mHandler.sendAction(() =>
            {
                RestoreFactory_Priv();
            });
        }

        /// <summary>
        /// Deletes in a fixed order: the Access file, its backup, then the SQLite file. An
        /// exception, such as a file still in use, stops at that file, leaves the later ones in
        /// place and is only logged.
        /// </summary>
        private void RestoreFactory_Priv()
        {
            try
            {
                if (File.Exists(mDBFile))
                {
                    File.Delete(mDBFile);
                }
                if (File.Exists(mDBBackFile))
                {
                    File.Delete(mDBBackFile);
                }
                if (File.Exists(mSQLiteDBFile))
                {
                    File.Delete(mSQLiteDBFile);
                }
            }
            catch (Exception ex)
            {
                log.Error("RestoreFactory, ex:" + ex.ToString());
            }
        }

        /// <summary>
        /// Stops the Handler thread; work posted after this point is not covered by this class.
        /// </summary>
        public void shutdown()
        {
            if (mHandler != null)
            {
                mHandler.shutdown();
            }
        }

        #region // 其它配置

        /// <summary>
        /// Creates the proxy table with a single primary-key text column, then writes a default
        /// DBProxyInfo serialized with ToString. The seed runs only when the table was missing, so
        /// a stored proxy setting is never overwritten by init.
        /// </summary>
        private void createPorxyTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                // Same guard as the other creators: if the Access file has vanished, it is
                // recreated here, and a failure is logged so the table check below still runs and
                // will likely throw into the outer catch.
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(proxyTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    // The trailing -1 is ADODB's "unspecified" options value; the connection is
                    // attached to the catalog so that Tables.Append writes to this file.
                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = proxyTableName;

                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "proxy",
                        Type = ADOX.DataTypeEnum.adVarWChar
                    };
                    table.Columns.Append(col, col.Type, 0);

                    // Primary key on the one column, so the table can hold at most one row per
                    // distinct proxy string.
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);
                    catalog.Tables.Append(table);

                    cn.Close();

                    DBProxyInfo myDBProxyInfo = new DBProxyInfo();
                    updateProxyInfo_Priv(myDBProxyInfo.ToString(), true, false);
                }
            }
            catch (Exception ex)
            {
                log.Error("create utility table failure: ex" + ex);
            }
        }

        #endregion


        #region // 基础DB操作
        /// <summary>
        /// Creates an empty SQLite file only when none exists, which leaves existing data
        /// untouched. Failures are logged, not rethrown, so init continues with the Access tables.
        /// </summary>
        private void createSQLiteDb(string filePath)
        {
            if (!File.Exists(filePath))
            {
                try
                {
                    SQLiteConnection.CreateFile(filePath);
                }
                catch (Exception e)
                {
                    log.Error("create database exception: " + e);
                }
            }
        }

        /// <summary>
        /// filePath is used only for the existence and directory checks; the file itself is created
        /// from connectionString, which names mDBFile, and init passes mDBFile. If creation throws,
        /// it waits 200 ms and tries once more with ReCreate=false, so a second failure is logged
        /// and the method gives up.
        /// </summary>
        private void createAccessDb(string filePath, bool ReCreate = true)
        {
            log.Info("createAccessDb Db filePath:" + filePath);

            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();

                String dirPath = Path.GetDirectoryName(filePath);

                // An existing file is left as is, so repeated init calls never wipe data; the
                // folder is created first because catalog.Create needs the parent directory to
                // exist.
                if(!File.Exists (filePath))
                {
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }

                    catalog.Create(connectionString);
                }            
            }
            catch (Exception e)
            {
                log.Error("create database exception: " + e);
                Thread.Sleep(200);
                if (ReCreate == true)
                {
                    log.Info("reCreate datebase-----------");
                    // Passing !ReCreate (false) ensures the recursion goes only one level deep: at
                    // most two attempts in total.
                    createAccessDb(filePath, !ReCreate);
                }

            }
        }

        /// <summary>
        /// Creates the version table with one integer primary-key column and seeds it with version
        /// 1 via updateDBVersion; an existing table keeps its stored version.
        /// </summary>
        private void createVersionTable()
        {
            try
            {

                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(versionTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = versionTableName;
                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "version",
                        Type = ADOX.DataTypeEnum.adInteger
                    };
                    table.Columns.Append(col, col.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);
                    catalog.Tables.Append(table);

                    cn.Close();

                    // The seed is written only on the path where the table was just created, so a
                    // database that already has a version table is never reset to 1 by init.
                    updateDBVersion(1);
                }

            }
            catch (Exception ex)
            {
                log.Error("create utility table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Creates the serverAddress table keyed on its single long-text address column, then
        /// stores a default DBAddressInfo through updateServerAddress_priv.
        /// </summary>
        private void createServerAddressTable()
        {
            try
            {

                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(serverAddressTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = serverAddressTableName;
                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "address",
                        Type = ADOX.DataTypeEnum.adLongVarWChar
                    };
                    table.Columns.Append(col, col.Type, 0);

                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);
                    catalog.Tables.Append(table);

                    cn.Close();

                    // Default seed: empty server and display address, HTTP port 80, HTTPS port
                    // 443, and both domain flags false.
                    DBAddressInfo myAddressInfo = new DBAddressInfo();
                    myAddressInfo.mServerAddress = "";
                    myAddressInfo.mHttpPort = 80;
                    myAddressInfo.mHttpsPort = 443;
                    myAddressInfo.hadReplaceDomain = false;
                    myAddressInfo.mDisplayAddress = "";
                    myAddressInfo.isUserAssignDomain = false;
                    updateServerAddress_priv(myAddressInfo, true);
                }

            }
            catch (Exception ex)
            {
                log.Error("create utility table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Creates the NemoRoomConfig table keyed on SN (text, 150 characters), followed by device,
        /// network, display, proxy, audio, access-point, SOCKS5 and port columns. Unlike the
        /// version, address, utility and proxy tables, it is left without a seed row.
        /// </summary>
        private void createNemoRoomConfigTable()
        { 
            try
            {

                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(nemoRoomConfigTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = nemoRoomConfigTableName;

                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "SN",
                        Type = ADOX.DataTypeEnum.adVarWChar,
                        DefinedSize = 150
                    };
                    // The key column is appended with its DefinedSize of 150; the other text
                    // columns pass 0 as their size.
                    table.Columns.Append(col, col.Type, col.DefinedSize);
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);

                    // The columns are created only together with the table, so columns added to
                    // this list later are not added to a table that already exists.
                    table.Columns.Append("swversion", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("hwversion", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("devicename", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("devicenumber", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("serverAddress", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("videoinputDev", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("audioinputDev", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("audiooutputDev", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("language", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("autoanswer", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("isdhcp", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("ipaddress", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("gateway", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("submask", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("dns1", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("dns2", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("volume", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("oobflag", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("cameraAutoSwitchFlag", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("dotDisturbIncall", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("feccClosed", ADOX.DataTypeEnum.adBoolean, 0);

                    table.Columns.Append("Screenoffset_left", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("Screenoffset_top", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("Screenoffset_width", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("Screenoffset_height", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("layoutmode", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("layoutbasemode", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("mIsProxySet", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mProxyDomain", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mProxyPort", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mProxyAuthMode", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mIsUdpForwardSet", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mForwardDomain", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mForwarPort", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("mDVIorVGA", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mMainWindowScreenIndex", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mMEHardSupportTouch", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mSoftKeyboradOpen", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mStartupOnReboot", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mEnabledAEDumper", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mLocalViewMirror", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mSysSleepTime", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mScreenSaversTime", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mOpen4KTest", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mInput1ECEnable", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mInput1MusicEnable", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mInput2Open", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mInput2MusicEnable", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mInput2MixOutput", ADOX.DataTypeEnum.adBoolean, 0);

                    table.Columns.Append("mCustomerServiceNemo", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mCustomerServicePhone", ADOX.DataTypeEnum.adVarWChar, 0);

                    table.Columns.Append("mRecordingNotify", ADOX.DataTypeEnum.adBoolean, 0);


                    table.Columns.Append("mAPPassword", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mAPIsOpened", ADOX.DataTypeEnum.adBoolean, 0);


                    table.Columns.Append("mIsSocks5ProxySet", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mSock5ProxyDomain", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mSock5ProxyPort", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mSock5Username", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("mSock5Password", ADOX.DataTypeEnum.adVarWChar, 0);

                    table.Columns.Append("mOnlyShowChairman", ADOX.DataTypeEnum.adBoolean, 0);
                    
                    table.Columns.Append("mDisplayNameSizeIndex", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("mHttpPort", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("mHttpsPort", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("mCanBeCalledIndex", ADOX.DataTypeEnum.adInteger, 0);

                    table.Columns.Append("mHdmiContentWithAudio", ADOX.DataTypeEnum.adBoolean, 0);

                    catalog.Tables.Append(table);

                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create NemoRoomConfig table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Creates the CameraPreset table, keyed on locationAndIndex (text, 100 characters), with
        /// separate location and index columns next to pan, tilt and zoom positions and an image
        /// path. No default rows are written.
        /// </summary>
        private void createCameraPresetTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(cameraPresetTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = cameraPresetTableName;

                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "locationAndIndex",
                        Type = ADOX.DataTypeEnum.adVarWChar,
                        DefinedSize = 100
                    };
                    table.Columns.Append(col, col.Type, col.DefinedSize);
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);

                    table.Columns.Append("location", ADOX.DataTypeEnum.adVarWChar, 0);
                    table.Columns.Append("index", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("panPos", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("tiltPos", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("zoomPos", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("imagePath", ADOX.DataTypeEnum.adVarWChar, 0);
                    catalog.Tables.Append(table);

                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create CameraPreset table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Creates the CameraSetting table keyed on mCameraKeyId (text, 200 characters), with
        /// integer picture settings and a vertical-flip flag. The key is given the same name as its
        /// column.
        /// </summary>
        private void createCameraSettingTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(cameraSettingTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = cameraSettingTableName;

                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "mCameraKeyId",
                        Type = ADOX.DataTypeEnum.adVarWChar,
                        DefinedSize = 200
                    };
                    table.Columns.Append(col, col.Type, col.DefinedSize);
                    // Unlike the other tables, which name their key "FirstTablePrimaryKey", this
                    // key is named after the column it covers.
                    table.Keys.Append("mCameraKeyId", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);

                    table.Columns.Append("mSaturation", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mChroma", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mBrightness", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mContrast", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mAcutance", ADOX.DataTypeEnum.adInteger, 0);
                    table.Columns.Append("mFlipVertical", ADOX.DataTypeEnum.adBoolean, 0);
                    table.Columns.Append("mBrightnessCap", ADOX.DataTypeEnum.adInteger, 0);
                    catalog.Tables.Append(table);

                    cn.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("create CameraSetting table failure: ex" + ex);
            }
        }

        /// <summary>
        /// Creates the key/value utility table: utilityKey is the primary key (text, 50 characters)
        /// and utilityValue holds up to 50 characters, so each key has at most one value. The first
        /// creation seeds the notification floor with 0.
        /// </summary>
        private void createUtilityTable()
        {
            try
            {
                ADOX.Catalog catalog = new ADOX.Catalog();
                if (!File.Exists(mDBFile))
                {
                    try
                    {
                        catalog.Create(connectionString);
                    }
                    catch (Exception e)
                    {
                        log.Error("create access database failure: " + e);
                    }
                }

                if (!IsTableExisting(utilityTableName))
                {
                    ADODB.Connection cn = new ADODB.Connection();

                    cn.Open(connectionString, null, null, -1);
                    catalog.ActiveConnection = cn;

                    ADOX.Table table = new ADOX.Table();
                    table.Name = utilityTableName;

                    ADOX.Column col = new ADOX.Column
                    {
                        Name = "utilityKey",
                        Type = ADOX.DataTypeEnum.adVarWChar,
                        DefinedSize = 50
                    };
                    table.Columns.Append(col, col.Type, col.DefinedSize);
                    table.Keys.Append("FirstTablePrimaryKey", ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);

                    table.Columns.Append("utilityValue", ADOX.DataTypeEnum.adVarWChar, 50);
                    catalog.Tables.Append(table);

                    cn.Close();

                    // Runs only right after the table is created, so a stored notification floor
                    // survives later init calls.
                    updateNotificationFloor(0);
                }
            }
            catch (Exception ex)
            {
                log.Error("create utility table failure: ex" + ex);
            }
        }
        #endregion
    }
}
