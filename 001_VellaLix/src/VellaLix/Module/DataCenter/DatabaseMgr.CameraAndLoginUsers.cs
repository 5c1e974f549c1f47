/*
 * Part of DatabaseMgr that stores camera presets, camera image settings, microphone-to-camera
 * auto-switch mappings, a notification floor value and login users in an Access database through
 * OleDb, with ADOX used to create one table. Public methods hand their work to mHandler:
 * sendAction is used where a value is read back after the call, and postAction where the caller
 * does not wait. The matching _Priv method does the SQL. When a camera reader or camera upsert
 * fails, it runs RestoreDB and retries once with isRestoreOp set, and calls ReInit if the retry
 * also fails; successful camera upserts then call BackDB. Two readers rebuild their table when a
 * column is missing, writing back the rows they read.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Data;
using System.Collections.Generic;
using VellaLix.Utils.Common;
using VellaLix.Utils;
using VellaLix.Service.Types;
using log4net;
using ADOX;
using ADODB;

namespace VellaLix.Module.DataCenter
{
	partial class DatabaseMgr : IDatabaseMgr
    {
        /// <summary>
        /// Loads the whole preset table into a map from location to a map from preset index to
        /// DBCameraPresetInfo. Returns null when the table has no rows, so callers must test for
        /// null rather than for an empty map. A row that fails is logged and skipped without
        /// stopping the loop. Two rows with the same location and index fill one entry, and the
        /// later row's values win.
        /// </summary>
        private Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict_Priv(bool isRestoreOp = false)
        {
            Dictionary<string, Dictionary<int, DBCameraPresetInfo>> dbCameraPresetInfoDict = null;
            OleDbConnection oleDbConnection = null;
            try
            {
                string cmdtext = "select * from " + cameraPresetTableName;

                oleDbConnection = new OleDbConnection(connectionString);
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cmdtext, oleDbConnection);
                DataSet dataSet = new DataSet();

                // Fill opens the closed connection itself and closes it again when done, so no
                // Open call is needed; the Close below only makes sure it is closed.
                dataAdapter.Fill(dataSet, cameraPresetTableName);

                oleDbConnection.Close();

                if (dataSet.Tables[cameraPresetTableName].Rows.Count > 0)
                {
                    dbCameraPresetInfoDict = new Dictionary<string, Dictionary<int, DBCameraPresetInfo>>();
                    
                    foreach (DataRow row in dataSet.Tables[cameraPresetTableName].Rows)
                    {
                        try
                        {
                            // A null or non-string location makes this cast throw, and the row is
                            // skipped by the inner catch.
                            String presetLocation = (String)row["location"];
                            int presetIndex = (Int32)row["index"];
                            
                            Dictionary<int, DBCameraPresetInfo> cameraPresetDict = null;
                            if (dbCameraPresetInfoDict.ContainsKey(presetLocation))
                            {
                                cameraPresetDict = dbCameraPresetInfoDict[presetLocation];
                            }
                            else
                            {
                                cameraPresetDict = new Dictionary<int, DBCameraPresetInfo>();
                                dbCameraPresetInfoDict.Add(presetLocation, cameraPresetDict);
                            }

                            DBCameraPresetInfo dbCameraPresetInfo = null;
                            if (cameraPresetDict.ContainsKey(presetIndex))
                            {
                                dbCameraPresetInfo = cameraPresetDict[presetIndex];
                            }
                            else
                            {
                                dbCameraPresetInfo = new DBCameraPresetInfo();
                                cameraPresetDict.Add(presetIndex, dbCameraPresetInfo);
                            }

                            // The entry was added to the map before these fields are set, so a
                            // failing cast here leaves it in the map with only the fields assigned
                            // before the failure.
                            dbCameraPresetInfo.mCameraPanPos = (Int32)row["panPos"];
                            dbCameraPresetInfo.mCameraTiltPos = (Int32)row["tiltPos"];
                            dbCameraPresetInfo.mCameraZoomPos = (Int32)row["zoomPos"];
                            dbCameraPresetInfo.mCurPosImageCapturePath = (String)row["imagePath"];
                        }
                        catch (Exception e)
                        {
                            log.Error("fill DBCameraPresetInfo error: " + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure of the whole read runs RestoreDB and retries once with isRestoreOp
                // true. If the retry fails too, ReInit is called and the map is returned as it
                // stood, null if the failure came before any row was read, so the recursion is at
                // most one level deep.
                log.Error("getCameraPresetDict error: " + e);
                if (!isRestoreOp)
                {
                    RestoreDB();
                    return getCameraPresetDict_Priv(true);
                }
                else
                {
                    ReInit();
                }
            }
            return dbCameraPresetInfoDict;
        }

        /// <summary>
        /// Runs clearAllCameraSetting_Priv through mHandler.sendAction; nothing is returned and
        /// failures are only logged.
        /// </summary>
        public void clearAllCameraSetting()
        {
            mHandler.sendAction(delegate()
            {
                clearAllCameraSetting_Priv();
            });
        }
        private void clearAllCameraSetting_Priv()
        {
            OleDbConnection conn = null;
            try
            {
                string tableName = cameraSettingTableName;
                conn = new OleDbConnection(connectionString);
                conn.Open();

                string sql = "delete from " + tableName;
                using (OleDbCommand cmd = new OleDbCommand(sql, conn))
                {
                    // ExecuteNonQuery returns the number of rows deleted, so an already empty
                    // table gives 0 and is logged as a failure too.
                    int count = cmd.ExecuteNonQuery();
                    if (count <= 0)
                    {
                        log.Error("clear cameraSettingTable failure");
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("clear cameraSettingTable exception: " + e);
            }
            // Close sits after the catch, which does not rethrow, so the connection is closed on
            // both the success and the failure path.
            if (conn != null)
            {
                conn.Close();
            }
        }
        public void delCameraSetting(string KeyId)
        {
            mHandler.sendAction(delegate()
            {
                delCameraSetting_Priv(KeyId);
            });
        }
        /// <summary>
        /// Deletes the camera-setting row whose mCameraKeyId equals KeyId, with no RestoreDB retry;
        /// errors are only logged.
        /// </summary>
        private void delCameraSetting_Priv(string KeyId)
        {
            OleDbConnection conn = null;
            try
            {
                string tableName = cameraSettingTableName;
                conn = new OleDbConnection(connectionString);
                string sql = "delete from " + tableName + " where mCameraKeyId=@key";

                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // A null KeyId is bound as an empty string, because an OleDb parameter whose value
                // is null has no value to send; the delete then matches only rows with an empty
                // key.
                cmd.Parameters.AddWithValue("@key", (object)KeyId ?? string.Empty);
                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("delete cameraSetting (" + KeyId + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete cameraSetting exception: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Runs the upsert through sendAction; the caller gets no result, and failure handling
        /// happens inside updateCameraSetting_Priv.
        /// </summary>
        public void updateCameraSetting(DBCameraParamSettingInfo config)
        {
            mHandler.sendAction(delegate()
            {
                updateCameraSetting_Priv(config);
            });
        }
        /// <summary>
        /// Upserts one camera's settings keyed by mCameraKeyId: IsEntryExisting chooses between
        /// UPDATE and INSERT, and isRestoreOp limits the RestoreDB retry to one attempt.
        /// </summary>
        private void updateCameraSetting_Priv(DBCameraParamSettingInfo config, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                String tableName = cameraSettingTableName;
                string sql = "";
                bool isExisting = IsEntryExisting(tableName, "mCameraKeyId", config.mCameraKeyId);
                if (isExisting)
                {
                    sql = "update " + tableName + " set [mSaturation]=@mSaturation"
                        + ",[mChroma]=@mChroma"
                        + ",[mBrightness]=@mBrightness"
                        + ",[mContrast]=@mContrast"
                        + ",[mAcutance]=@mAcutance"
                        + ",[mFlipVertical]=@mFlipVertical"
                        + ",[mBrightnessCap]=@mBrightnessCap"
                        + " where mCameraKeyId=@key";
                }
                else
                {
                    sql = "insert into " + tableName + " ([mCameraKeyId], [mSaturation], [mChroma], [mBrightness], [mContrast], [mAcutance], [mFlipVertical], [mBrightnessCap]) values (@key,@mSaturation,@mChroma,@mBrightness,@mContrast,@mAcutance,@mFlipVertical,@mBrightnessCap)";
                }

                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // OleDb binds parameters by position, not by name, so they must be added in the
                // order the placeholders appear: @key first for the INSERT and last for the
                // UPDATE's where clause. Moving an AddWithValue call would put values into the
                // wrong columns.
                if (!isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", config.mCameraKeyId);
                }
                cmd.Parameters.AddWithValue("@mSaturation", config.mSaturation);
                cmd.Parameters.AddWithValue("@mChroma", config.mChroma);
                cmd.Parameters.AddWithValue("@mBrightness", config.mBrightness);
                cmd.Parameters.AddWithValue("@mContrast", config.mContrast);
                cmd.Parameters.AddWithValue("@mAcutance", config.mAcutance);
                cmd.Parameters.AddWithValue("@mFlipVertical", config.mFlipVertical);
                cmd.Parameters.AddWithValue("@mBrightnessCap", config.mBrightnessCap);
                if (isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", (object)config.mCameraKeyId ?? string.Empty);
                }

                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("add/update CameraSetting (" + config.mCameraKeyId + ") failure");
                }
                conn.Close();
                // BackDB runs after any write that did not throw, even one that affected no rows,
                // and only after this connection has been closed.
                BackDB();
            }
            catch (Exception e)
            {
                // This is the only place the connection is closed on the failure path, so it is
                // closed before RestoreDB and the retry open anything new.
                if (conn != null)
                {
                    conn.Close();
                }
                log.Error("update CameraSetting exception: " + e);
                if (!isRestoreOp)
                {
                    RestoreDB();
                    // The retry passes isRestoreOp true, so a second failure goes to ReInit
                    // instead of recursing again.
                    updateCameraSetting_Priv(config, true);
                }
                else
                {
                    ReInit();
                }
            }
        }
        /// <summary>
        /// Returns what getAllCameraSetting_Priv produced inside sendAction. setting stays null
        /// unless the delegate has run by the time sendAction returns, and it is also null when the
        /// table is empty.
        /// </summary>
        public List<DBCameraParamSettingInfo> getAllCameraSetting()
        {
            List<DBCameraParamSettingInfo> setting = null;

            mHandler.sendAction(delegate()
            {
                setting = getAllCameraSetting_Priv();
            });

            return setting;
        }
        /// <summary>
        /// Reads every camera-settings row into a list and returns null for an empty table. A row
        /// that throws while being read is logged and left out, because it is added only after all
        /// its fields are read.
        /// </summary>
        private List<DBCameraParamSettingInfo> getAllCameraSetting_Priv(bool isRestoreOp = false)
        {
            List<DBCameraParamSettingInfo> DBCameraParamSettingInfoList = null;
            OleDbConnection conn = null;
            try
            {
                string cmdtext = "select * from " + cameraSettingTableName;

                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cmdtext, conn);
                DataSet dataSet = new DataSet();

                dataAdapter.Fill(dataSet, cameraSettingTableName);

                conn.Close();

                if (dataSet.Tables[cameraSettingTableName].Rows.Count > 0)
                {
                    // isColumnMissing is kept across the loop, so the table rebuild below runs
                    // once after all rows are read, not once per row.
                    bool isColumnMissing = false;
                    DBCameraParamSettingInfoList = new List<DBCameraParamSettingInfo>();
                    
                    foreach (DataRow row in dataSet.Tables[cameraSettingTableName].Rows)
                    {
                        try
                        {
                            DBCameraParamSettingInfo dbCameraParamSettingInfo = new DBCameraParamSettingInfo();
                            dbCameraParamSettingInfo.mCameraKeyId = (String)row["mCameraKeyId"];
                            dbCameraParamSettingInfo.mSaturation = (Int32)row["mSaturation"];
                            dbCameraParamSettingInfo.mChroma = (Int32)row["mChroma"];
                            dbCameraParamSettingInfo.mBrightness = (Int32)row["mBrightness"];
                            dbCameraParamSettingInfo.mContrast = (Int32)row["mContrast"];
                            dbCameraParamSettingInfo.mAcutance = (Int32)row["mAcutance"];
                            dbCameraParamSettingInfo.mFlipVertical = (Boolean)row["mFlipVertical"];
                            // The table may lack the mBrightnessCap column. The check gives the
                            // same answer for every row, since all rows share one table, and such
                            // rows keep the mBrightnessCap a new DBCameraParamSettingInfo starts
                            // with.
                            if (row.Table.Columns.Contains("mBrightnessCap"))
                            {
                                dbCameraParamSettingInfo.mBrightnessCap = (Int32)row["mBrightnessCap"];
                            }
                            else
                            {
                                isColumnMissing = true;
                            }
                            DBCameraParamSettingInfoList.Add(dbCameraParamSettingInfo);
                        }
                        catch (Exception e)
                        {
                            log.Error("fill DBCameraSettingInfo error: " + e);
                        }
                    }

                    // Drops the table, recreates it with createCameraSettingTable, then writes
                    // each read entry back through updateCameraSetting_Priv, which calls BackDB
                    // after each insert. The private method is called directly, so the rows are
                    // rewritten before this method returns. This runs only when the table had
                    // rows, because isColumnMissing is set only inside the row loop.
                    if (isColumnMissing)
                    {
                        delTableByTableName(cameraSettingTableName);
                        createCameraSettingTable();
                        foreach(DBCameraParamSettingInfo dbCameraParamSettingInfo in DBCameraParamSettingInfoList)
                        {
                            updateCameraSetting_Priv(dbCameraParamSettingInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Same single RestoreDB retry, then ReInit, as the preset reader.
                log.Error("getCameraSettingDict error: " + e);
                if (!isRestoreOp)
                {
                    RestoreDB();
                    return getAllCameraSetting_Priv(true);
                }
                else
                {
                    ReInit();
                }
            }

            if (conn != null)
            {
                conn.Close();
            }

            return DBCameraParamSettingInfoList;
        }

        /// <summary>
        /// Creates the database file with an ADOX Catalog if it does not exist, then adds the
        /// auto-switch table if IsTableExisting reports it missing. Any error is logged and not
        /// rethrown, so a caller cannot tell whether the table now exists.
        /// </summary>
        private void createCameraAutoSwitchTable()
        {
            try  
			{  
				Catalog cat = new Catalog();

				if(File.Exists(mDBFile)==false)
				{
					// A failure to create the file is logged, and the method still goes on to the
					// table check.
					try
					{
						cat.Create(connectionString);
					}
					catch(Exception ex)
					{
						log.Error("create access database failure: " + ex);
					}
				}

                if (!IsTableExisting(cameraAutoSwitchTableName))
                {
                    ADODB.Connection connection = new ADODB.Connection();
					connection.Open(connectionString,null,null,-1);
					cat.ActiveConnection = connection;  

					Table table =new Table();
					table.Name = cameraAutoSwitchTableName;

                    // micLocationAndChannel is the primary key: a text column of up to 100
                    // characters holding the location and channel joined by a dash, so "Hall" with
                    // channel 2 gives "Hall-2". It makes each location and channel pair unique.
                    Column id = new Column();
                    id.Name = "micLocationAndChannel";
                    id.Type = ADOX.DataTypeEnum.adVarWChar;
                    id.DefinedSize = 100;
                    table.Columns.Append(id, id.Type, id.DefinedSize);
                    table.Keys.Append("FirstTablePrimaryKey", KeyTypeEnum.adKeyPrimary, id, null, null);

					// micLocation and micChannel repeat the key's two parts in their own columns,
					// so the reader can group by them and a delete can match a whole location
					// without splitting the key.
					table.Columns.Append("micLocation",ADOX.DataTypeEnum.adVarWChar,0);
					table.Columns.Append("micChannel",ADOX.DataTypeEnum.adInteger,0);
					table.Columns.Append("cameraLocation",ADOX.DataTypeEnum.adVarWChar,0);
					table.Columns.Append("isPrimary",ADOX.DataTypeEnum.adBoolean,0);

					cat.Tables.Append(table);
					connection.Close();

				}
			}  
			catch(Exception ex)  
			{  
				log.Error("create Camera AutoSwitch table failure: ex" + ex);  
			}
        }
        /// <summary>
        /// Queues the clear through postAction and returns without waiting; failures are only
        /// logged.
        /// </summary>
        public void clearCameraAutoSwitchConfig()
        {
            mHandler.postAction(delegate()
            {
                clearCameraAutoSwitchConfig_priv();
            });
        }
        private void clearCameraAutoSwitchConfig_priv()
        {
            OleDbConnection conn = null;
            try
            {
                string tableName = cameraAutoSwitchTableName;
                string sql = "delete from " + tableName;

                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("clear cameraPresetTable failure");
                }
            }
            catch (Exception e)
            {
                log.Error("clear cameraPresetTable exception: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        public void delCameraAutoSwitch(string location, int micChannel)
        {
            mHandler.postAction(delegate()
            {
                delCameraAutoSwitch_priv(location, micChannel);
            });
        }
        /// <summary>
        /// With micChannel -1, every row of the location is removed through micLocation; any other
        /// value removes the one row whose composite key is location, dash, channel. For example,
        /// ("Hall", -1) removes Hall-1, Hall-2 and so on, while ("Hall", 2) removes only Hall-2.
        /// </summary>
        private void delCameraAutoSwitch_priv(string location, int micChannel)
        {
            OleDbConnection conn = null;
            try
            {
                string tableName = cameraAutoSwitchTableName;
                string sql = string.Empty;
                string key = string.Empty;
                if (micChannel == -1)
                {
                    sql = "delete from " + tableName + " where micLocation=@key";
                    key = location ?? string.Empty;
                }
                else
                {
                    sql = "delete from " + tableName + " where micLocationAndChannel=@key";
                    // A null location concatenates as an empty string, giving a key such as "-2".
                    key = location + "-" + micChannel;
                }
                
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.Parameters.AddWithValue("@key", key);
                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("delete Camera AutoSwitch (" + location + "," + micChannel + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("delete Camera AutoSwitch exception: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Posts the upsert of the camera assigned to one microphone location and channel, and
        /// returns at once.
        /// </summary>
        public void updateCameraAutoSwitch(string location, int micChannel, DBCameraAutoSwitchInfo info)
        {
            mHandler.postAction(delegate()
            {
                updateCameraAutoSwitch_priv(location, micChannel, info);
            });
        }
        private void updateCameraAutoSwitch_priv(string location, int micChannel, DBCameraAutoSwitchInfo info, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                string tableName = cameraAutoSwitchTableName;
                string sql = "";
                // The key is built the same way as in delCameraAutoSwitch_priv, so both address
                // the same row.
                string key = location + "-" + micChannel;
                bool isExisting = IsEntryExisting(tableName, "micLocationAndChannel", key);
                if (isExisting)
                {
                    sql = "update " + tableName + " set [micLocation]=@micLocation"
                        + ",[micChannel]=@micChannel"
                        + ",[cameraLocation]=@cameraLocation"
                        + ",[isPrimary]=@isPrimary"
                        + " where micLocationAndChannel=@key";
                }
                else
                {
                    sql = "insert into " + tableName + " ([micLocationAndChannel], [micLocation], [micChannel], [cameraLocation], [isPrimary]) values (@key,@micLocation,@micChannel,@cameraLocation,@isPrimary)";
                }

                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // Same positional binding as in updateCameraSetting_Priv: @key first for the
                // INSERT, last for the UPDATE's where clause.
                if (!isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", key);
                }
                // Null location and camera location are stored as empty strings so every parameter
                // carries a value.
                cmd.Parameters.AddWithValue("@micLocation", (object)location ?? string.Empty);
                cmd.Parameters.AddWithValue("@micChannel", micChannel);
                cmd.Parameters.AddWithValue("@cameraLocation", (object)info.mCameraLocation ?? string.Empty);
                cmd.Parameters.AddWithValue("@isPrimary", info.mIsPrimaryCamera);
                if (isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", key);
                }

                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("add/update Camera AutoSwitch (" + key + ") failure");
                }
                conn.Close();
                BackDB();
            }
            catch (Exception e)
            {
                if (conn != null)
                {
                    conn.Close();
                }
                log.Error("update Camera AutoSwitch exception: " + e);
                if (!isRestoreOp)
                {
                    RestoreDB();
                    updateCameraAutoSwitch_priv(location, micChannel, info, true);
                }
                else
                {
                    ReInit();
                }
            }
        }
        /// <summary>
        /// Reads the auto-switch table through sendAction. The result is null when the table is
        /// empty, or when the delegate has not run by the time sendAction returns.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict()
        {
            Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> CameraAutoSwitchDict = null;
            mHandler.sendAction(delegate()
            {
                CameraAutoSwitchDict = getCameraAutoSwitchDict_Priv();
            });
            return CameraAutoSwitchDict;
        }
        /// <summary>
        /// Builds a map from micLocation to a map from micChannel to DBCameraAutoSwitchInfo, the
        /// same two-level shape and null-on-empty rule as the preset reader, with the same single
        /// RestoreDB retry.
        /// </summary>
        private Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> getCameraAutoSwitchDict_Priv(bool isRestoreOp = false)
        {
            Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>> dbCameraAutoSwitchInfoDict = null;
            OleDbConnection oleDbConnection = null;
            try
            {
                string cmdtext = "select * from " + cameraAutoSwitchTableName;

                oleDbConnection = new OleDbConnection(connectionString);
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cmdtext, oleDbConnection);
                DataSet dataSet = new DataSet();

                dataAdapter.Fill(dataSet, cameraAutoSwitchTableName);

                oleDbConnection.Close();

                if (dataSet.Tables[cameraAutoSwitchTableName].Rows.Count > 0)
                {
                    dbCameraAutoSwitchInfoDict = new Dictionary<string, Dictionary<int, DBCameraAutoSwitchInfo>>();
                    
                    foreach (DataRow row in dataSet.Tables[cameraAutoSwitchTableName].Rows)
                    {
                        try
                        {
                            String location = (String)row["micLocation"];
                            int micChannel = (Int32)row["micChannel"];

                            Dictionary<int, DBCameraAutoSwitchInfo> cameraAutoSwitchDict = null;
                            if (dbCameraAutoSwitchInfoDict.ContainsKey(location))
                            {
                                cameraAutoSwitchDict = dbCameraAutoSwitchInfoDict[location];
                            }
                            else
                            {
                                cameraAutoSwitchDict = new Dictionary<int, DBCameraAutoSwitchInfo>();
                                dbCameraAutoSwitchInfoDict.Add(location, cameraAutoSwitchDict);
                            }

                            DBCameraAutoSwitchInfo dbCameraAutoSwitchInfo = null;
                            if (cameraAutoSwitchDict.ContainsKey(micChannel))
                            {
                                dbCameraAutoSwitchInfo = cameraAutoSwitchDict[micChannel];
                            }
                            else
                            {
                                dbCameraAutoSwitchInfo = new DBCameraAutoSwitchInfo();
                                cameraAutoSwitchDict.Add(micChannel, dbCameraAutoSwitchInfo);
                            }

                            // As in the preset reader, the entry is already in the map, so a
                            // failing cast here leaves it with the fields set before the failure.
                            dbCameraAutoSwitchInfo.mCameraLocation = (String)row["cameraLocation"];
                            dbCameraAutoSwitchInfo.mIsPrimaryCamera = (Boolean)row["isPrimary"];
                        }
                        catch (Exception e)
                        {
                            log.Error("fill DBCameraAutoSwitch error: " + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("getCameraAutoSwitchDict error: " + e);
                if (!isRestoreOp)
                {
                    RestoreDB();
                    return getCameraAutoSwitchDict_Priv(true);
                }
                else
                {
                    ReInit();
                }
            }

            if (oleDbConnection != null)
            {
                oleDbConnection.Close();
            }

            return dbCameraAutoSwitchInfoDict;
        }


        /// <summary>
        /// Posts a write of the notification floor into the utility key/value table and returns
        /// without waiting.
        /// </summary>
        public void updateNotificationFloor(long floor)
        {
            mHandler.postAction(delegate()
            {
                updateNotificationFloor_priv(floor);
            });
        }
        /// <summary>
        /// Stores floor as the utilityValue of the row whose utilityKey is 'floor', inserting that
        /// row on first use. Unlike the camera upserts, a failure is only logged: there is no
        /// RestoreDB retry and no BackDB.
        /// </summary>
        private void updateNotificationFloor_priv(long floor)
        {
            OleDbConnection conn = null;
            try
            {
                string sql = "";
                if (!IsEntryExisting(utilityTableName, "utilityKey", "floor"))
                {
                    // floor is a long turned into text, so 42 gives the row ('floor', '42').
                    sql = "insert into " + utilityTableName + " (utilityKey, utilityValue) values ('floor', '" + floor.ToString() + "')";
                }
                else
                {
                    sql = "update " + utilityTableName + " set utilityValue = " + floor.ToString() + " where utilityKey = 'floor'";
                }

                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                conn.Open();
                int count = cmd.ExecuteNonQuery();

                if (count <= 0)
                {
                    log.Error("update Notification failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update Notification failure: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Returns the stored floor, or 0 if nothing was read, including when the delegate has not
        /// run by the time sendAction returns.
        /// </summary>
        public long getNotificationFloor()
        {
            long floor = 0;
            mHandler.sendAction(delegate()
            {
                floor = getNotificationFloor_Priv();
            });
            return floor;
        }
        private long getNotificationFloor_Priv()
        {
            OleDbConnection conn = null;
            long floor = 0;
            try
            {
                string sql = "select utilityValue from " + utilityTableName + " where utilityKey = 'floor'";
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                conn.Open();
                // The value is read back as text. With no 'floor' row, ExecuteScalar returns null,
                // Int64.Parse throws, and the catch leaves floor at 0. A non-numeric or non-string
                // value also ends at 0 the same way.
                floor = Int64.Parse((String)cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }

            if (conn != null)
            {
                conn.Close();
            }

            return floor;
        }

        /// <summary>
        /// Unlike getLoginUserList, this hands the list straight back to the caller instead of to a
        /// callback.
        /// </summary>
        public List<DBLoginUserInfo> getLoginUserListSync()
        {
            List<DBLoginUserInfo> users = null;
            users = getLoginUserListSync_Priv();
            return users;
        }
        private List<DBLoginUserInfo> getLoginUserListSync_Priv()
        {
            List<DBLoginUserInfo> userList = new List<DBLoginUserInfo>();
            // userList starts as an empty list and QueryLoginUserInfos never returns null, so the
            // result is never null; it stays empty if the delegate has not run by the time
            // sendAction returns.
            mHandler.sendAction(delegate()
            {
                string cmdtext = "select * from " + usersTableName;
                userList = QueryLoginUserInfos(cmdtext);
            });
            return userList;
        }
        /// <summary>
        /// Runs querySql, fills DBLoginUserInfo objects, and always returns a list that is empty
        /// when nothing could be read. If the users table lacks accountType, it also rebuilds the
        /// table. There is no RestoreDB retry here.
        /// </summary>
        private List<DBLoginUserInfo> QueryLoginUserInfos(String querySql)
        {
            List<DBLoginUserInfo> userList = new List<DBLoginUserInfo>();
            OleDbConnection conn = null;
            bool needColumnFix = true;
            try
            {
                conn = new OleDbConnection(connectionString);
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(querySql, conn);
                DataSet dataSet = new DataSet();

                dataAdapter.Fill(dataSet, usersTableName);

                conn.Close();

                foreach (DataRow row in dataSet.Tables[usersTableName].Rows)
                {
                    try
                    {
                        DBLoginUserInfo userInfo = new DBLoginUserInfo();
                        userInfo.userID = (String)row["userID"];
                        userInfo.storePassword = (Boolean)row["storePassword"];
                        userInfo.password = (String)row["password"];
                        userInfo.autoLogin = (Boolean)row["autoLogin"];
                        // date is stored as text and parsed as a long, so a non-numeric value
                        // throws and that user is left out of the list.
                        userInfo.date = long.Parse((String)row["date"]);
                        // The column test gives the same answer for every row; needColumnFix only
                        // records it.
                        if (!row.Table.Columns.Contains("accountType"))
                        {
                            needColumnFix = true;
                        }
                        else
                        {
                            needColumnFix = false;
                            userInfo.accountType = (Int32)row["accountType"];
                        }
                        userList.Add(userInfo);
                    }
                    catch (Exception e)
                    {
                        log.Error("fill userlist error: " + e);
                    }
                }
                // needColumnFix starts true, so an empty table also reaches this test and the
                // Columns check alone decides: a table with no rows and no accountType is rebuilt
                // as well. The table is dropped, recreated by createUsersTable, and each read user
                // is written back through updateLoginUser_priv with the accountType a new
                // DBLoginUserInfo starts with.
                if(needColumnFix && !dataSet.Tables[usersTableName].Columns.Contains("accountType"))
                {
                    delTableByTableName(usersTableName);
                    createUsersTable();
                    foreach (DBLoginUserInfo userInfo in userList)
                    {
                        updateLoginUser_priv(userInfo);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("error: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
            return userList;
        }
        /// <summary>
        /// Posts the read and returns nothing; the list reaches the caller through
        /// mCallbacks.onDBGetLoginUserListResult.
        /// </summary>
        public void getLoginUserList()
        {
            mHandler.postAction(delegate()
            {
                getLoginUserList_priv();
            });
        }
        private List<DBLoginUserInfo> getLoginUserList_priv()
        {
            String cmdtext = "select * from " + usersTableName;
            List<DBLoginUserInfo> userList = QueryLoginUserInfos(cmdtext);
            // The callback receives a list even when nothing was read, because QueryLoginUserInfos
            // never returns null.
            mCallbacks.onDBGetLoginUserListResult(userList);
            return userList;
        }
  
        /// <summary>
        /// The null-conditional call means a null mHandler drops the update without error, unlike
        /// the other public methods here, which call mHandler directly.
        /// </summary>
        public void updateLoginUser(DBLoginUserInfo userInfo)
        {
            mHandler?.postAction(delegate()
            {
                updateLoginUser_priv(userInfo);
            });
        }
        /// <summary>
        /// Upserts one user keyed by userID. Null input or an empty userID returns at once without
        /// touching the database. There is no RestoreDB retry or BackDB, so a failure is only
        /// logged.
        /// </summary>
        private void updateLoginUser_priv(DBLoginUserInfo userInfo)
        {
            if (userInfo == null || String.IsNullOrEmpty(userInfo.userID))
            {
                return;
            }

            OleDbConnection conn = null;
            try
            {
                string tableName = usersTableName;
                string sql = "";
                string key = userInfo.userID;

                bool isExisting = IsEntryExisting(tableName, "userID", userInfo.userID);
                if (isExisting)
                {
                    sql = "update " + tableName + " set [storePassword]=@storePassword"
                        + ",[password]=@password"
                        + ",[autoLogin]=@autoLogin"
                        + ",[date]=@date"
                        + ",[accountType]=@accountType"
                        + " where userID=@key";
                }
                else
                {
                    sql = "insert into " + tableName + " ([userID], [storePassword], [password], [autoLogin], [date], [accountType]) values (@key,@storePassword,@password,@autoLogin,@date,@accountType)";
                }

                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // Positional binding again: @key first for the INSERT, last for the UPDATE's where
                // clause.
                if (!isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", key);
                }
                cmd.Parameters.AddWithValue("@storePassword", userInfo.storePassword);
                // A null password is stored as an empty string so the parameter always carries a
                // value.
                cmd.Parameters.AddWithValue("@password", (object)userInfo.password ?? string.Empty);
                cmd.Parameters.AddWithValue("@autoLogin", userInfo.autoLogin);
                cmd.Parameters.AddWithValue("@date", userInfo.date);
                cmd.Parameters.AddWithValue("@accountType", userInfo.accountType);
                if (isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", key);
                }

                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("add/update user(" + key + ") failure");
                }
            }
            catch (Exception e)
            {
                log.Error("update user exception: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Posts the delete and returns at once.
        /// </summary>
        public void deleteLoginUser(string userID)
        {
            mHandler.postAction(delegate()
            {
                deleteLoginUser_priv(userID);
            });
        }
        /// <summary>
        /// Deletes the user row, then calls clearCallRecordInfoByUser with the same userID.
        /// </summary>
        private void deleteLoginUser_priv(string userID)
        {
            OleDbConnection conn = null;
            try
            {
                string tableName = usersTableName;
                string sql = "delete from " + tableName + " where userID=@userID";
                conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                cmd.Parameters.AddWithValue("@userID", (object)userID ?? string.Empty);
                conn.Open();
                int count = cmd.ExecuteNonQuery();
                if (count <= 0)
                {
                    log.Error("delete user(" + userID + ") failure");
                }
                // This runs even when no user row matched, but it is skipped if the delete threw,
                // because it sits after ExecuteNonQuery inside the try.
                clearCallRecordInfoByUser(userID);
            }
            catch (Exception e)
            {
                log.Error("delete user exception: " + e);
            }
            if (conn != null)
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Queues clearAllLoginUser_priv through postAction and returns without waiting for it.
        /// </summary>
        public void clearAllLoginUser()
        {
            mHandler.postAction(delegate()
            {
                clearAllLoginUser_priv();
            });
        }
    }
}
