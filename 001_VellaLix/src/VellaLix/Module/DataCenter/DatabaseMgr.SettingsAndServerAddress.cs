/*
 * Stores enterprise contacts, per-user contact versions, per-user app settings, a database version
 * number and the server address in a local Access-style database reached through OleDb. It also
 * creates the contacts-version and app-settings tables through ADOX. Most public methods hand
 * their work to mHandler as a lambda: the getters and most writers use sendAction and return
 * whatever the lambda stored, while updateDBVersion and updateServerAddress use postAction. The
 * _Priv methods open their own connection per call, look for an existing row to choose between
 * update and insert, and log exceptions instead of throwing. Reading the server address also
 * rewrites an old plain-text row as JSON by dropping, recreating and refilling its table.
 */
using System;
using System.Collections.Generic;
using System.IO;

using VellaLix.Utils.Common;
using VellaLix.Service.Types;

using log4net;

using System.Management;

namespace VellaLix.Module.DataCenter {
    internal partial class DatabaseMgr : IDatabaseMgr {
        /// <summary>
        /// Upserts each contact over one shared connection, and a lookup by id decides between
        /// update and insert for that contact. Because the catch sits outside the loop, an
        /// exception on one contact skips all the contacts after it. The using block still closes
        /// the connection on both paths.
        /// </summary>
        void updateEntConInfo_Priv(List<DBEnterpriseContactInfo> contactList)
        {
            try
            {
                string tableName = contactsDataTableName;
                using (var cn = new System.Data.OleDb.OleDbConnection(connectionString))
                {                    
                    cn.Open();
                    
                    foreach (DBEnterpriseContactInfo info in contactList)
                    {                        
                        string selectString = "select * from " + tableName + " where id=@id";
                        var mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                        mycmd.Parameters.AddWithValue("@id", info.id);

                        // ExecuteScalar returns the first column of the first matching row, or
                        // null when no row has this id. That null check alone chooses between
                        // insert and update.
                        object result = mycmd.ExecuteScalar();
                        if (result != null)
                        {
                            // The update also writes [id] with the same value it matches on, so
                            // the row keeps its key.
                            selectString = "update " + tableName 
                                 + " set [id]=@id"
                                 + ",[userId]=@userId"
                                 + ",[name]=@name"
                                 + ",[number]=@number"
                                 + ",[url]=@url"
                                 + ",[deviceType]=@deviceType"
                                 + " where ID=@whereId";
                        }
                        else
                        {
                            selectString = "insert into " + tableName + " ([id],[userId], [name], [number], [url], [deviceType]) values (@id,@userId,@name,@number,@url,@deviceType)";                            
                        }

                        // A fresh command is built because the lookup command's parameters only
                        // cover @id.
                        mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                        mycmd.Parameters.AddWithValue("@id", info.id);
                        mycmd.Parameters.AddWithValue("@userId", info.uId);
                        mycmd.Parameters.AddWithValue("@name", info.name);
                        mycmd.Parameters.AddWithValue("@number", info.number);
                        mycmd.Parameters.AddWithValue("@url", info.url);
                        mycmd.Parameters.AddWithValue("@deviceType", info.deviceType);
                        // @whereId is added last because it is the last placeholder in the update
                        // text. OleDb binds parameters by position, so adding it earlier would
                        // shift every value into the wrong column.
                        if (result != null)
                        {
                            mycmd.Parameters.AddWithValue("@whereId", info.id);
                        }

                        int result2 = mycmd.ExecuteNonQuery();
                        // Zero affected rows is logged, but the loop goes on to the next contact.
                        if (result2 <= 0)
                        {
                            log.Error("add/update enterprise contact (" + info.id + ") failure");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error("update enterprise contact exception: " + exception);
            }
        }

        /// <summary>
        /// Wraps the single contact in a list so the same batch routine serves one or many
        /// contacts. The work goes through sendAction and nothing is returned.
        /// </summary>
        public void updateEntConInfo(DBEnterpriseContactInfo info)
        {
            List<DBEnterpriseContactInfo> contactList = new List<DBEnterpriseContactInfo>();
            contactList.Add(info);

            mHandler.sendAction(() =>
            {
                updateEntConInfo_Priv(contactList);
            });
        }

        public void deleteEntConInfo(List<string> Ids)
        {
            mHandler.sendAction(() =>
            {
                deleteEntConInfo_Priv(Ids);
            });
        }

        /// <summary>
        /// Issues one delete per id over a single connection. An id that matches no row is logged,
        /// and an exception ends the loop for the remaining ids. The connection is closed after the
        /// catch, so it is released on both paths.
        /// </summary>
        void deleteEntConInfo_Priv(List<string> Ids) // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                string tableName = contactsDataTableName;                

                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                cn.Open();                
                foreach (string Id in Ids)
                {
                    string selectString = "delete from " + tableName + " where id=@id";

                    using (var mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn))
                    {
                        mycmd.Parameters.AddWithValue("@id", Id);
                        int result = mycmd.ExecuteNonQuery();
                        if (result <= 0)
                        {
                            log.Error("delete enterprise contact (" + Id + ") failure");
                        }                        
                    }                                       
                }                
            }
            catch (Exception exception)
            {
                log.Error("delete enterprise contact exception: " + exception);
            }

            if (cn != null)
            {                
                cn.Close();
            }
        }

        /// <summary>
        /// Single-id form of the batch delete, with the id wrapped in a one-element list.
        /// </summary>
        public void deleteEntConInfo(string Id)
        {
            List<string> Ids = new List<string>();
            Ids.Add(Id);
            mHandler.sendAction(() =>
            {
                deleteEntConInfo_Priv(Ids);
            });            
        }

        public void clearAllEntConInfo()
        {
            mHandler.sendAction(() =>
            {
                clearAllEntConInfo_priv();
            });            
        }

        /// <summary>
        /// Removes every row of the contacts table. "delete * from" is the Access/Jet form of
        /// delete-all. An already empty table affects zero rows and is therefore logged as a
        /// failure.
        /// </summary>
        void clearAllEntConInfo_priv()
        {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                var tableName = contactsDataTableName;
                var sql = "delete * from " + tableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                using (var mycmd = new System.Data.OleDb.OleDbCommand(sql, cn))
                {
                    cn.Open();
                    int result = mycmd.ExecuteNonQuery();
                    if (result <= 0)
                    {
                        log.Error("clear user enterpriseDataV1 failure");
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error("clear user enterpriseDataV1 exception: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }

        public void clearAllEntConVer()
        {
            mHandler.sendAction(() =>
            {
                clearAllEntConVer_priv();
            });
        }

        /// <summary>
        /// Runs the same delete-all on the version table. The connection is closed inside the using
        /// block and again after the catch. Closing an already closed OleDb connection does
        /// nothing, so the second call only matters when an exception skipped the first.
        /// </summary>
        void clearAllEntConVer_priv()
        {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                string tableName = contactsVersionTableName;
                string sql = "delete * from " + tableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                using (var mycmd = new System.Data.OleDb.OleDbCommand(sql, cn))
                {
                    cn.Open();
                    int result = mycmd.ExecuteNonQuery();
                    if (result <= 0)
                    {
                        log.Error("clear user enterpriseVersionV1 failure");
                    }

                    cn.Close();
                }
            }
            catch (Exception exception)
            {
                log.Error("clear user enterpriseVersionV1 exception: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }



        /// <summary>
        /// Creates the database file if it is missing, then adds the version table. The table has a
        /// 50-character userID primary key, an id text column and an integer vs column. Failures
        /// are logged rather than thrown, so callers continue even if the table was not made.
        /// </summary>
        void createContactsVersionTable() {
           try {
               ADOX.Catalog cat = new ADOX.Catalog();

               // cat.Create builds a new empty database file from the connection string, and it
               // runs only when mDBFile is absent.
               if (!File.Exists(mDBFile)) {
                   try {
                       cat.Create(connectionString);
                   } catch (Exception ex) {
                       log.Error("create access database failure: " + ex);
                   }
               }

               // Table creation is skipped when the table already exists, so this can run on every
               // start.
               if (!IsTableExisting(contactsVersionTableName)) {
                   ADODB.Connection cnn = new ADODB.Connection();

                   cnn.Open(connectionString, null, null, -1);
                   // The catalog must be bound to the open connection before Tables.Append, so
                   // that the table is created in this database.
                   cat.ActiveConnection = cnn;
                   ADOX.Table tbl = new ADOX.Table();
                   tbl.Name = contactsVersionTableName;

                   // --- create a column object --- primary key
                   ADOX.Column col = new ADOX.Column();
                   col.Name = "userID";
                   col.Type = ADOX.DataTypeEnum.adVarWChar;
                   col.DefinedSize = 50;
                   // The column has to be in the table before the primary key below can reference
                   // it.
                   tbl.Columns.Append(col, col.Type, col.DefinedSize);
                   // --- define it as a unique index on the table ---
                   tbl.Keys.Append("FirstTablePrimaryKey",
                          ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);

                   tbl.Columns.Append("id", ADOX.DataTypeEnum.adVarWChar, 0);
                   tbl.Columns.Append("vs", ADOX.DataTypeEnum.adInteger, 0);                   

                   // Appending to the catalog is what actually creates the table; the steps before
                   // only describe it.
                   cat.Tables.Append(tbl);
                   cnn.Close();
               }

           }
           catch (Exception e) {
               log.Error("createContactsVersionTable exception: " + e);
           }
        }

        public void updateContactsVersion(EnterpriseContactVersion info)
        {
            mHandler.sendAction(() =>
            {
                updateContactsVersion_Priv(info);
            });
        }

        /// <summary>
        /// Upserts the version row keyed by userID, with IsEntryExisting choosing between update
        /// and insert.
        /// </summary>
        private void updateContactsVersion_Priv(EnterpriseContactVersion info) // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            System.Data.OleDb.OleDbCommand mycmd = null;
            try
            {
                string tableName = contactsVersionTableName;
                string selectString = "";
                string key = info.userID;
                bool exists = IsEntryExisting(tableName, "userID", key);
                if (exists) {
                    selectString = "update " + tableName + " set [userID]=@key,[id]=@id,[vs]=@vs where userID=@whereKey";
                } else {
                    selectString = "insert into " + tableName + " ([userID],[id],[vs]) values (@key,@id,@vs)";
                }
                
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                mycmd.Parameters.AddWithValue("@key", key);
                // This value fills the @id placeholder even though it is named @enterpriseId.
                // OleDb ignores parameter names and binds by order, and this is the second value
                // added, matching [id] in both statements.
                mycmd.Parameters.AddWithValue("@enterpriseId", info.enterpriseId);
                mycmd.Parameters.AddWithValue("@vs", info.vs);
                if (exists) {
                    // @whereKey appears only in the update text, as its last placeholder, so it is
                    // added last and only in that case.
                    mycmd.Parameters.AddWithValue("@whereKey", key);
                }
                cn.Open();
                int result = mycmd.ExecuteNonQuery();
                if (result <= 0)
                {
                    log.Error("add/update app settings (" + key + ") failure");
                }
            }
            catch (Exception exception)
            {
                log.Error("update contacts version exception: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }

        /// <summary>
        /// info stays null unless the lambda has run by the time sendAction returns. The private
        /// reader itself never returns null.
        /// </summary>
        public EnterpriseContactVersion getContactsVersion(string userID)
        {
            EnterpriseContactVersion info = null;
            mHandler.sendAction(() =>
            {
                info = getContactsVersion_Priv(userID);
            });

            return info;
        }

        /// <summary>
        /// Returns an empty EnterpriseContactVersion when no row matches, so callers get default
        /// fields rather than null. If several rows match, the last one read wins.
        /// </summary>
        private EnterpriseContactVersion getContactsVersion_Priv(string userID)
        {
            EnterpriseContactVersion versionInfo = new EnterpriseContactVersion();

            System.Data.OleDb.OleDbConnection cn = null;
            System.Data.OleDb.OleDbDataAdapter da = null;

            try
            {
                string selectString = "select * from " + contactsVersionTableName + " where userID=@userID";
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                da = new System.Data.OleDb.OleDbDataAdapter(selectString, cn);
                da.SelectCommand.Parameters.AddWithValue("@userID", userID);
                var ds = new System.Data.DataSet();
                // Fill opens the closed connection itself and closes it again afterwards. The
                // result table is named appSettingsTableName, the same name used to read it back
                // below.
                da.Fill(ds, appSettingsTableName);
                cn.Close();

                foreach (System.Data.DataRow dr in ds.Tables[appSettingsTableName].Rows) {
                    // Each cast throws on a DBNull column. Catching per row keeps the fields that
                    // were set before the failing one.
                    try {
                        versionInfo.userID = (string)dr["userID"];
                        versionInfo.enterpriseId = (string)dr["id"];
                        // vs is read as int, matching the adInteger column created by
                        // createContactsVersionTable.
                        versionInfo.vs = (int)dr["vs"];                    
                    } catch (Exception exception) {
                        log.Error("get contacts version error: " + exception);
                    }
                }
            } catch (Exception exception) {                
                log.Error("error: " + exception);
            }

            // The adapter and connection are released after the catch, so they are freed even when
            // filling failed.
            if (da != null) {
                da.Dispose();
            }

            if (cn != null)
            {
                cn.Close();
            }

            return versionInfo;
        }

        /// <summary>
        /// Follows the same steps as createContactsVersionTable for the settings table. It creates
        /// a 50-character ID primary key and the text columns displayName, audioInID, audioOutID
        /// and videoInID.
        /// </summary>
        void createAppSettingsTable() {
            try {
                ADOX.Catalog cat = new ADOX.Catalog();

                if (!File.Exists(mDBFile)) {
                    try {
                        cat.Create(connectionString);
                    } catch (Exception ex) {
                        log.Error("create access database failure: " + ex);
                    }
                }

                if (!IsTableExisting(appSettingsTableName)) {
                    ADODB.Connection cnn = new ADODB.Connection();

                    cnn.Open(connectionString, null, null, -1);
                    cat.ActiveConnection = cnn;
                    ADOX.Table tbl = new ADOX.Table();
                    tbl.Name = appSettingsTableName;

                    // --- create a column object --- primary key
                    ADOX.Column col = new ADOX.Column();
                    col.Name = "ID";
                    col.Type = ADOX.DataTypeEnum.adVarWChar;
                    col.DefinedSize = 50;
                    tbl.Columns.Append(col, col.Type, col.DefinedSize);
                    // --- define it as a unique index on the table ---
                    tbl.Keys.Append("FirstTablePrimaryKey",
                           ADOX.KeyTypeEnum.adKeyPrimary, col, null, null);

                    tbl.Columns.Append("displayName", ADOX.DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("audioInID", ADOX.DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("audioOutID", ADOX.DataTypeEnum.adVarWChar, 0);
                    tbl.Columns.Append("videoInID", ADOX.DataTypeEnum.adVarWChar, 0);

                    cat.Tables.Append(tbl);
                    cnn.Close();
                }
            }
            catch (Exception e) {
                log.Error("createAppSettingsTable exception: " + e);
            }
        }

        public void updateAppSettingsInfo(DBAppSettingsInfo appSettingInfo)
        {
            mHandler.sendAction(() =>
            {
                updateAppSettingsInfo_Priv(appSettingInfo);
            });
        }

        /// <summary>
        /// Upserts one settings row keyed by userId, which IsEntryExisting looks up in column ID.
        /// </summary>
        void updateAppSettingsInfo_Priv(DBAppSettingsInfo appSettingInfo) // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            System.Data.OleDb.OleDbCommand mycmd = null;
            try
            {
                var displayName = appSettingInfo.displayName;
                string tableName = appSettingsTableName;
                string selectString = "";
                string key = appSettingInfo.userId;
                bool exists = IsEntryExisting(tableName, "ID", appSettingInfo.userId);
                if (exists) {
                    selectString = "update " + tableName + " set [ID]=@key,[displayName]=@displayName,[audioInID]=@audioInID,[audioOutID]=@audioOutID,[videoInID]=@videoInID where ID=@whereKey";
                } else {
                    selectString = "insert into " + tableName + " ([ID],[displayName], [audioInID], [audioOutID], [videoInID]) values (@key,@displayName,@audioInID,@audioOutID,@videoInID)";
                }

                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                // Parameters follow the placeholder order of both statements: key, displayName,
                // audioInID, audioOutID, videoInID, and for the update, @whereKey at the end.
                mycmd.Parameters.AddWithValue("@key", key);
                mycmd.Parameters.AddWithValue("@displayName", displayName);
                mycmd.Parameters.AddWithValue("@audioInID", appSettingInfo.audioInID);
                mycmd.Parameters.AddWithValue("@audioOutID", appSettingInfo.audioOutID);
                mycmd.Parameters.AddWithValue("@videoInID", appSettingInfo.videoInID);
                if (exists) {
                    mycmd.Parameters.AddWithValue("@whereKey", key);
                }
                cn.Open();
                int result = mycmd.ExecuteNonQuery();
                if (result <= 0)
                {
                    log.Error("add/update app settings (" + key + ") failure");
                }
            }
            catch (Exception exception)
            {
                log.Error("update user exception: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }

        /// <summary>
        /// Returns null only if the lambda has not run by the time sendAction returns. Otherwise it
        /// returns a settings object, which is empty when the user has no row.
        /// </summary>
        public DBAppSettingsInfo getAppSettingsInfo(string userID)
        {
            DBAppSettingsInfo appSettingInfo = null;                
            mHandler.sendAction(() => {
                appSettingInfo = getAppSettingsInfo_Priv(userID);
            });

            return appSettingInfo;
        }

        /// <summary>
        /// Reads the row whose ID equals userID into a new DBAppSettingsInfo. With no row, the
        /// defaults are returned. If a column holds DBNull, its cast throws and the fields after it
        /// stay unset.
        /// </summary>
        DBAppSettingsInfo getAppSettingsInfo_Priv(string userID) // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            System.Data.OleDb.OleDbDataAdapter da = null;
            DBAppSettingsInfo appSettingInfo = new DBAppSettingsInfo();

            try
            {
                string selectString = "select * from " + appSettingsTableName + " where ID=@userID";
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                da = new System.Data.OleDb.OleDbDataAdapter(selectString, cn);
                da.SelectCommand.Parameters.AddWithValue("@userID", userID);
                var ds = new System.Data.DataSet();
                da.Fill(ds, appSettingsTableName);
                cn.Close();

                foreach (System.Data.DataRow dr in ds.Tables[appSettingsTableName].Rows) {
                    try {
                        appSettingInfo.userId = (string)dr["ID"];
                        appSettingInfo.displayName = (string) dr["displayName"];
                        appSettingInfo.audioInID = (string) dr["audioInID"];
                        appSettingInfo.audioOutID = (string) dr["audioOutID"];
                        appSettingInfo.videoInID = (string) dr["videoInID"];
                    } catch (Exception exception) {
                        log.Error("get app settings error: " + exception);
                    }
                }
            } catch (Exception exception) {                
                log.Error("error: " + exception);
            }

            if (da != null) {
                da.Dispose();
            }

            if (cn != null)
            {
                cn.Close();
            }

            return appSettingInfo;
        }

        public void updateDBVersion(int ver) {
            mHandler.postAction(() => {
                updateDBVersion_priv(ver);
            });
        }

        /// <summary>
        /// Version 0 inserts a row. Any other value updates every row of the version table, since
        /// the update has no where clause. For example, ver 3 builds "update &lt;table&gt; set
        /// [version]=3". The int is concatenated into the text, so it can only contribute digits
        /// and a sign.
        /// </summary>
        void updateDBVersion_priv(int ver) {
            System.Data.OleDb.OleDbConnection cn = null;
            System.Data.OleDb.OleDbCommand mycmd = null;

            try {
                string selectString = "";
                if (ver == 0) {
                    selectString = "insert into " + versionTableName + " ([version]) values (" + ver + ")";
                } else {
                    selectString = "update " + versionTableName + " set [version]=" + ver;
                }

                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                
                cn.Open();
                int result = mycmd.ExecuteNonQuery();
               
                if (result <= 0) {
                    log.Error("update DB version failure");
                }
            } catch (Exception exception) {
                log.Error("update DB version failure: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }

        public int getDBVersion() {
            // Returns 0 both when no version is stored and when the action has not run by the time
            // sendAction returns.
            int ver = 0;
            mHandler.sendAction(() => {
                ver = getDBVersion_Priv();
            });
            return ver;
        }

        /// <summary>
        /// ExecuteScalar returns the first column of the first row. On an empty table it returns
        /// null, and unboxing null to int throws. The catch then logs it and 0 is returned, so a
        /// database that never stored a version reads as 0.
        /// </summary>
        int getDBVersion_Priv() // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            System.Data.OleDb.OleDbCommand mycmd = null;
            int ver = 0;

            try
            {                
                string selectString = "select * from " + versionTableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                cn.Open();

                ver = (int) mycmd.ExecuteScalar();
            }
            catch (Exception exception)
            {
                log.Error("error: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }

            return ver;
        }

        public void updateServerAddress(DBAddressInfo address, bool isDefault) {
            mHandler.postAction(() => {
                updateServerAddress_priv(address, isDefault);
            });

        }
           

        /// <summary>
        /// Stores the address as JSON text. It inserts when the caller asks for a default or when
        /// the table holds no address yet, and otherwise updates every row.
        /// </summary>
        void updateServerAddress_priv(DBAddressInfo address, bool isDefault) // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                log.Debug("updateServerAddress_priv:" + JsonUtil.toJson(address));
                if (!IsTableExisting(serverAddressTableName))
                {
                    // A missing table is created before the lookup, so the select below does not
                    // fail on a fresh database.
                    createServerAddressTable();
                }

                string selectString = "select * from " + serverAddressTableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                System.Data.OleDb.OleDbCommand mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                cn.Open();

                // This is the first column of the first row, or null when the table is empty. An
                // empty or missing value forces the insert path whatever the caller passed.
                string oldAddress = (string)mycmd.ExecuteScalar();
                if (string.IsNullOrEmpty(oldAddress))
                {
                    isDefault = true;
                }
                string addressString = JsonUtil.toJson(address);
                selectString = "";
                if (isDefault)
                {
                    selectString = "insert into " + serverAddressTableName + " ([address]) values (@address)";
                }
                else
                {
                    selectString = "update " + serverAddressTableName + " set [address]=@address";
                }

                // Reuses the connection opened for the lookup, which is still open here.
                mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                mycmd.Connection = cn;
                mycmd.Parameters.AddWithValue("@address", addressString);
                int result = mycmd.ExecuteNonQuery();

                if (result <= 0)
                {
                    log.Error("update ServerAddress info failure");
                }
            }
            catch (Exception exception)
            {
                log.Error("update ServerAddress failure: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }

        /// <summary>
        /// The result comes out of the lambda through rw. It is null if getServerAddress_priv
        /// produced nothing or did not run.
        /// </summary>
        public DBAddressInfo getServerAddress() {
            ResultWrapper<DBAddressInfo> rw = new ResultWrapper<DBAddressInfo>();
            mHandler.sendAction(() =>
            {
                rw.result = getServerAddress_priv();
            });
            return rw.result;
        }

        /// <summary>
        /// Asks the provider's column schema for this table and column. The restriction array holds
        /// catalog, schema, table and column, and the two nulls leave catalog and schema
        /// unrestricted. Returns true if any row comes back, and false when none does or on error.
        /// The finally closes the connection even after the return inside the try.
        /// </summary>
        public bool CheckField(string sTblName, string sFldName) {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                cn.Open();
                object[] oRestrictionArray = new object[] { null, null, sTblName, sFldName };
                System.Data.DataTable dtbl = cn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, oRestrictionArray);
                cn.Close();
                return dtbl.Rows.Count == 0 ? false : true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                }
            }
            return false;
        }
       

        public bool CheckServerAddressExistPort(string serveraddress)
        {
            if(string.IsNullOrEmpty(serveraddress))
            {
                return false;
            }

            int start_index = serveraddress.IndexOf("//");
            int index = serveraddress.IndexOf(':', start_index < 0 ? 0 : start_index);
            if(-1 == index)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the address column as plain text for the old-format path. It returns null when
        /// there is no row, and an empty string when the read throws.
        /// </summary>
        string getAddressOnly()
        {
            System.Data.OleDb.OleDbConnection cn = null;
            string address = string.Empty;

            try
            {
                string selectString = "select [address] from " + serverAddressTableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                System.Data.OleDb.OleDbCommand mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                cn.Open();

                address = (string)mycmd.ExecuteScalar();
            }
            catch (Exception exception)
            {
                log.Error("error: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }

            return address;
        }

        /// <summary>
        /// Reads the stored address row and returns it as DBAddressInfo, converting the old
        /// plain-text layout to JSON along the way. Any failure is logged, and whatever object has
        /// been built so far is returned, or null if none.
        /// </summary>
        private DBAddressInfo getServerAddress_priv() // Private implementation
        {
            DBAddressInfo dBAddressInfo = null;
            string the_address = string.Empty;
            System.Data.OleDb.OleDbConnection cn = null;
            bool is_json_format = false;

            try
            {

                string selectString = "select * from " + serverAddressTableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                System.Data.OleDb.OleDbDataAdapter da = new System.Data.OleDb.OleDbDataAdapter(selectString, cn);
                cn.Open();
                var ds = new System.Data.DataSet();
                da.Fill(ds, serverAddressTableName);
                // Only the first row is used. An empty table throws here and goes straight to the
                // catch, returning null.
                System.Data.DataRow dr = ds.Tables[serverAddressTableName].Rows[0];


                DBAddressInfo tempDBAddressInfo = null;
                string queryString = dr["address"].ToString();
                log.Debug("queryString is:" + queryString);
                if (!string.IsNullOrEmpty(queryString))
                {
                    // When this yields an object, the row is treated as JSON. An empty value or a
                    // null result takes the old-format branch.
                    tempDBAddressInfo = (DBAddressInfo)JsonUtil.toObject(queryString, typeof(DBAddressInfo));
                }

                if (tempDBAddressInfo == null)//compatible with the old data format
                {
                    #region old data format
                    dBAddressInfo = new DBAddressInfo();

                    the_address = getAddressOnly();


                    int start_index = the_address.IndexOf("//");                    
                    if(CheckServerAddressExistPort(the_address))
                    {
                        UriBuilder uriBuilder = new UriBuilder(the_address);
                        dBAddressInfo.mServerAddress = uriBuilder.Host;
                        dBAddressInfo.mHttpsPort = uriBuilder.Port ;
                    }
                    else
                    {
                        dBAddressInfo.mServerAddress = the_address;
                        // Replaces the value just set with the row's address column read through
                        // ToString, so DBNull becomes an empty string.
                        dBAddressInfo.mServerAddress = dr["address"].ToString();
                    }

                    int the_http_port;
                    int the_https_port;
                    // The old layout kept ports in separate httpPort and httpsPort columns. If
                    // either column is missing, the indexer throws, and the method exits through
                    // the catch with the partly filled object and no conversion.
                    if (int.TryParse(dr["httpPort"].ToString(), out the_http_port))
                    {
                        dBAddressInfo.mHttpPort = the_http_port;
                    }
                    if (int.TryParse(dr["httpsPort"].ToString(), out the_https_port))
                    {
                        if (dBAddressInfo.mHttpsPort != the_https_port)
                        {
                            log.Error(string.Format("httpsPort is different:HttpsPort from address:{0},from row[httpsPort]: {1}",dBAddressInfo.mHttpsPort,the_https_port));
                        }
                        dBAddressInfo.mHttpsPort = the_https_port;
                    }

                    is_json_format = false;

                    dBAddressInfo.hadReplaceDomain = false;
                    dBAddressInfo.mDisplayAddress = dBAddressInfo.mServerAddress;
                    #endregion old data format
                }
                else
                {
                    is_json_format = true;
                    dBAddressInfo = tempDBAddressInfo;
                }


                // Only old-format rows are rewritten: the table is dropped,
                // createServerAddressTable is called, and the object is saved back as JSON. If the
                // table then holds no address, updateServerAddress_priv inserts even though false
                // is passed.
                if (!is_json_format)
                {
                    delTableByTableName(serverAddressTableName);
                    createServerAddressTable();
                    updateServerAddress_priv(dBAddressInfo, false);
                }
            }
            catch (Exception exception)
            {
                log.Error("get serverAddress error:: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }

            log.Debug("getServerAddress_priv:"+JsonUtil.toJson(dBAddressInfo));
            return dBAddressInfo;
        }

        /// <summary>
        /// Drops the named table and returns true when ExecuteNonQuery reports zero or more. An
        /// exception is logged and yields false.
        /// </summary>
        bool delTableByTableName(string tableName)
        {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                string selectString = "drop table " + tableName;
                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                System.Data.OleDb.OleDbCommand mycmd = new System.Data.OleDb.OleDbCommand(selectString, cn);
                cn.Open();

                int ret = mycmd.ExecuteNonQuery();
                if(0 > ret) {
                    log.Error("fail to del table: "+ tableName);
                }

                return ret >= 0;
            }
            catch (Exception exception)
            {
                log.Error("del table: " + tableName+", exception: "+exception);
            }

            if (cn != null)
            {
                cn.Close();
            }

            return false;
        }

        /// <summary>
        /// Deletes every row of the room config table. Unlike the other clears, zero rows is not
        /// logged, only a negative count. When clearCallRecord is set, clearAllCallRecordInfo_priv
        /// runs after this connection has been closed.
        /// </summary>
        void clearNemoRoomConfig_priv(bool clearCallRecord) // Private implementation
        {
            System.Data.OleDb.OleDbConnection cn = null;
            try
            {
                string tableName = nemoRoomConfigTableName;
                var sql = "delete * from " + tableName;

                cn = new System.Data.OleDb.OleDbConnection(connectionString);
                System.Data.OleDb.OleDbCommand mycmd = new System.Data.OleDb.OleDbCommand(sql, cn);
                cn.Open();

                int result = mycmd.ExecuteNonQuery();
                
                if (result < 0)
                {
                    log.Error("clear NemoRoomConfig failure");
                }

                cn.Close();

                if (clearCallRecord) {
                    clearAllCallRecordInfo_priv();
                }
            }
            catch (Exception exception)
            {
                log.Error("clear NemoRoomConfig exception: " + exception);
            }

            if (cn != null)
            {
                cn.Close();
            }
        }

        /// <summary>
        /// waitDone chooses sendAction over postAction. Both queue the same call, with the second
        /// argument fixed to true.
        /// </summary>
        public void updateNemoRoomConfig(DBNemoRoomConfig config, bool waitDone = false) {
            if (waitDone) {
                mHandler.sendAction(() => {
                    updateNemoRoomConfig_priv(config, /* async = */ true);
                });
            } else {
                mHandler.postAction(() => {
                    updateNemoRoomConfig_priv(config, /* async = */ true);
                });
            }
        }
    }
}
