/*
 * Persists one device configuration record and a set of camera preset positions through OleDb
 * commands. Public entry points hand the work to mHandler, and private _priv methods do the
 * database work. The two writers, updateNemoRoomConfig_priv and updateCameraPreset_priv, first ask
 * IsEntryExisting whether a keyed row exists, then build an UPDATE or an INSERT whose parameters
 * must be added in placeholder order, and pass the command through replaceNullParameters before
 * running it. getNemoRoomConfig_Priv reads the first row back; when optional columns are missing,
 * it drops and recreates the table and writes the values it could read back through
 * updateNemoRoomConfig_priv. A failed preset write restores the database and retries once, and
 * most other failures are only logged, so callers see null or nothing.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Timers;
using System.Collections.Generic;
using System.Data.OleDb;
using VellaLix.Service.Types;
using VellaLix.Service;
using VellaLix.Utils.Common;

namespace VellaLix.Module.DataCenter
{
    internal partial class DatabaseMgr : IDatabaseMgr
    {
        //Nemo配置 右键系统设置
        private void updateNemoRoomConfig_priv(DBNemoRoomConfig config, bool clearCallRecord = true)
        {
            // 如果少字段，删除重建。会丢数据。
            // 所以发版的时候，不要增加database字段。
            try
            {
                // The table name is concatenated into the SQL text, and only the values go through
                // parameters, so the table name must come from the class's own fields.
                String tableNameDB = nemoRoomConfigTableName;
                String strSQL = "";
                // The serial number is the row key: it is the value searched by IsEntryExisting,
                // the first inserted column, and the WHERE value of the update.
                String SN = config.mSerialNumber;
                // This check alone decides between UPDATE and INSERT, and it also decides where
                // @key goes in the parameter list below. The branch and the parameter order must
                // therefore agree for every call.
                bool isExisting = IsEntryExisting(tableNameDB, "SN", config.mSerialNumber);
                if (isExisting)
                {
                    //存在 sql
                    strSQL = "update " + tableNameDB + " set [swversion]=@swversion,[hwversion]=@hwversion"
                        + ",[devicename]=@devicename,[devicenumber]=@devicenumber,[serverAddress]=@serverAddress"
                        + ",[videoinputDev]=@videoinputDev,[audioinputDev]=@audioinputDev,[audiooutputDev]=@audiooutputDev"
                        + ",[language]=@language,[autoanswer]=@autoanswer"
                        + ",[isdhcp]=@isdhcp,[ipaddress]=@ipaddress,[gateway]=@gateway,[submask]=@submask"
                        + ",[dns1]=@dns1,[dns2]=@dns2,[volume]=@volume,[oobflag]=@oobflag"
                        + ",[cameraAutoSwitchFlag]=@cameraAutoSwitchFlag"
                        + ",[dotDisturbIncall]=@dotDisturbIncall"
                        + ",[feccClosed]=@feccClosed"
                        + ",[Screenoffset_left]=@Screenoffset_left"
                        + ",[Screenoffset_top]=@Screenoffset_top"
                        + ",[Screenoffset_width]=@Screenoffset_width"
                        + ",[Screenoffset_height]=@Screenoffset_height"
                        + ",[layoutmode]=@layoutmode,[layoutbasemode]=@layoutbasemode"
                        // 代理
                        + ",[mIsProxySet]=@mIsProxySet,[mProxyDomain]=@mProxyDomain"
                        + ",[mProxyPort]=@mProxyPort,[mProxyAuthMode]=@mProxyAuthMode"
                        + ",[mIsUdpForwardSet]=@mIsUdpForwardSet,[mForwardDomain]=@mForwardDomain"
                        + ",[mForwarPort]=@mForwarPort"
                        + ",[mDVIorVGA]=@mDVIorVGA"
                        // 多屏设置
                        + ",[mMainWindowScreenIndex]=@mMainWindowScreenIndex,[mMEHardSupportTouch]=@mMEHardSupportTouch"
                        + ",[mSoftKeyboradOpen]=@mSoftKeyboradOpen,[mStartupOnReboot]=@mStartupOnReboot"
                        // 调试
                        + ",[mEnabledAEDumper]=@mEnabledAEDumper"
                        + ",[mLocalViewMirror]=@mLocalViewMirror"
                        // 杂项
                        + ",[mSysSleepTime]=@mSysSleepTime"
                        + ",[mScreenSaversTime]=@mScreenSaversTime"
                        + ",[mOpen4KTest]=@mOpen4KTest"
                        // AV
                        + ",[mInput1ECEnable]=@mInput1ECEnable"
                        + ",[mInput1MusicEnable]=@mInput1MusicEnable"
                        + ",[mInput2Open]=@mInput2Open"
                        + ",[mInput2MusicEnable]=@mInput2MusicEnable"
                        + ",[mInput2MixOutput]=@mInput2MixOutput"
                        // 客户支持
                        + ",[mCustomerExperienceNemo]=@mCustomerExperienceNemo"
                        + ",[mCustomerServiceNemo]=@mCustomerServiceNemo"
                        + ",[mCustomerServicePhone]=@mCustomerServicePhone"
                        // 录音
                        + ",[mRecordingNotify]=@mRecordingNotify"
                        // AP
                        + ",[mAPPassword]=@mAPPassword"
                        + ",[mAPIsOpened]=@mAPIsOpened"
                        // Socks5代理
                        + ",[mIsSocks5ProxySet]=@mIsSocks5ProxySet,[mSock5ProxyDomain]=@mSock5ProxyDomain"
                        + ",[mSock5ProxyPort]=@mSock5ProxyPort,[mSock5Username]=@mSock5Username"
                        + ",[mSock5Password]=@mSock5Password"
                        + ",[mOnlyShowChairman]=@mOnlyShowChairman"
                        + ",[mDisplayNameSizeIndex]=@mDisplayNameSizeIndex"
                        + ",[mCanBeCalledIndex]=@mCanBeCalledIndex"
                        // hdmi输出
                        + ",[mHdmiContentWithAudio]=@mHdmiContentWithAudio"
                        // http端口
                        + ",[mHttpPort]=@mHttpPort"
                        + ",[mHttpsPort]=@mHttpsPort"
                        + " where SN=@key"
                        ;
                }
                else
                {
                    // 清除之前的数据
                    clearNemoRoomConfig_priv(clearCallRecord);

                    //不存在 sql
                    strSQL = "insert into " + tableNameDB + " ([SN], [swversion], [hwversion], [devicename], [devicenumber], [serverAddress], [videoinputDev], [audioinputDev], [audiooutputDev], [language], [autoanswer], [isdhcp], [ipaddress], [gateway], [submask], [dns1], [dns2], [volume], [oobflag], [cameraAutoSwitchFlag],[dotDisturbIncall],[feccClosed],[Screenoffset_left],[Screenoffset_top],[Screenoffset_width],[Screenoffset_height],[layoutmode],[layoutbasemode],[mIsProxySet],[mProxyDomain],[mProxyPort],[mProxyAuthMode],[mIsUdpForwardSet],[mForwardDomain],[mForwarPort],[mDVIorVGA],[mMainWindowScreenIndex],[mMEHardSupportTouch],[mSoftKeyboradOpen],[mStartupOnReboot],[mEnabledAEDumper],[mLocalViewMirror],[mSysSleepTime],[mScreenSaversTime],[mOpen4KTest],[mInput1ECEnable],[mInput1MusicEnable],[mInput2Open],[mInput2MusicEnable],[mInput2MixOutput],[mCustomerExperienceNemo],[mCustomerServiceNemo],[mCustomerServicePhone],[mRecordingNotify],[mAPPassword],[mAPIsOpened],[mIsSocks5ProxySet],[mSock5ProxyDomain],[mSock5ProxyPort],[mSock5Username],[mSock5Password],[mOnlyShowChairman],[mDisplayNameSizeIndex],[mCanBeCalledIndex],[mHdmiContentWithAudio],[mHttpPort],[mHttpsPort]) values (@key,@swversion,@hwversion,@devicename,@devicenumber,@serverAddress,@videoinputDev,@audioinputDev,@audiooutputDev,@language,@autoanswer, @isdhcp,@ipaddress,@gateway,@submask,@dns1,@dns2,@volume,@oobflag,@cameraAutoSwitchFlag,@dotDisturbIncall,@feccClosed,@Screenoffset_left,@Screenoffset_top,@Screenoffset_width,@Screenoffset_height,@layoutmode,@layoutbasemode,@mIsProxySet,@mProxyDomain,@mProxyPort,@mProxyAuthMode,@mIsUdpForwardSet,@mForwardDomain,@mForwarPort,@mDVIorVGA,@mMainWindowScreenIndex,@mMEHardSupportTouch,@mSoftKeyboradOpen,@mStartupOnReboot,@mEnabledAEDumper,@mLocalViewMirror,@mSysSleepTime,@mScreenSaversTime,@mOpen4KTest,@mInput1ECEnable,@mInput1MusicEnable,@mInput2Open,@mInput2MusicEnable,@mInput2MixOutput,@mCustomerExperienceNemo,@mCustomerServiceNemo,@mCustomerServicePhone,@mRecordingNotify,@mAPPassword,@mAPIsOpened,@mIsSocks5ProxySet,@mSock5ProxyDomain,@mSock5ProxyPort,@mSock5Username,@mSock5Password,@mOnlyShowChairman,@mDisplayNameSizeIndex,@mCanBeCalledIndex,@mHdmiContentWithAudio,@mHttpPort,@mHttpsPort)";
                }

                // The connection is created only after the SQL text is fixed, and it is opened
                // just before execution, once every parameter has been bound.
                OleDbConnection conn = new OleDbConnection(connectionString);
                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                //待添加的键字值

                // OleDb按位置绑定参数：插入时SN在最前，更新时SN条件在最后
                if (!isExisting)
                {
                    // Because @key comes first here, it lines up with [SN], the first column in
                    // the insert list.
                    cmd.Parameters.AddWithValue("@key", SN);
                }
                // The parameters follow the exact column order of both SQL texts. Inserting a new
                // parameter anywhere but its matching position would shift every later value into
                // the wrong column, because the provider binds by position and not by name.
                cmd.Parameters.AddWithValue("@swversion", config.mSwVersion);
                cmd.Parameters.AddWithValue("@hwversion", config.mHwVersion);
                cmd.Parameters.AddWithValue("@devicename", config.mDeviceName);
                cmd.Parameters.AddWithValue("@devicenumber", config.mDeviceNumber);
                cmd.Parameters.AddWithValue("@serverAddress", config.mServerAddress);
                cmd.Parameters.AddWithValue("@videoinputDev", config.mVideoInputDev);
                cmd.Parameters.AddWithValue("@audioinputDev", config.mAudioInputDev);
                cmd.Parameters.AddWithValue("@audiooutputDev", config.mAudioOutputDev);
                cmd.Parameters.AddWithValue("@language", config.mLanguage);
                // mAutoAnswer goes into autoanswer, which the reader casts back with (int). The
                // stored column type has to stay Int32, or the read will throw.
                cmd.Parameters.AddWithValue("@autoanswer", config.mAutoAnswer);
                //网络地址配置
                //1:dhcp
                //0:static
                cmd.Parameters.AddWithValue("@isdhcp", config.mIsDhcp);
                //ip地址
                cmd.Parameters.AddWithValue("@ipaddress", config.mIpAddress);
                //网关
                cmd.Parameters.AddWithValue("@gateway", config.mGateway);
                //子网掩码
                cmd.Parameters.AddWithValue("@submask", config.mSubMask);
                //dns1地址
                cmd.Parameters.AddWithValue("@dns1", config.mDns1);
                //dns2地址
                cmd.Parameters.AddWithValue("@dns2", config.mDns2);
                //音量
                cmd.Parameters.AddWithValue("@volume", config.mVolmueValue);
                //加入会议后置为主会场
                cmd.Parameters.AddWithValue("@oobflag", config.mOOBFlag);
                //值班摄像切换开启
                cmd.Parameters.AddWithValue("@cameraAutoSwitchFlag", config.mCameraAutoSwitchFlag);
                //呼叫时关闭倒计时提示
                cmd.Parameters.AddWithValue("@dotDisturbIncall", config.mDotDisturbIncall);
                //远程遥控开关
                cmd.Parameters.AddWithValue("@feccClosed", config.mFeccControlOpened);
                //投影偏移量
                cmd.Parameters.AddWithValue("@Screenoffset_left", config.mScreenoffset_left);
                cmd.Parameters.AddWithValue("@Screenoffset_top", config.mScreenoffset_top);
                cmd.Parameters.AddWithValue("@Screenoffset_width", config.mScreenoffset_width);
                cmd.Parameters.AddWithValue("@Screenoffset_height", config.mScreenoffset_height);
                //布局
                cmd.Parameters.AddWithValue("@layoutmode", config.mLayoutmodeCount);
                cmd.Parameters.AddWithValue("@layoutbasemode", config.mLayoutBaseMode);
                // 代理
                cmd.Parameters.AddWithValue("@mIsProxySet", config.mIsProxySet);
                // The proxy values are written in every call, including when mIsProxySet is false,
                // so the stored domain and port keep whatever the config object holds.
                cmd.Parameters.AddWithValue("@mProxyDomain", config.mProxyDomain);
                cmd.Parameters.AddWithValue("@mProxyPort", config.mProxyPort);
                cmd.Parameters.AddWithValue("@mProxyAuthMode", config.mProxyAuthMode);
                cmd.Parameters.AddWithValue("@mIsUdpForwardSet", config.mIsUdpForwardSet);
                cmd.Parameters.AddWithValue("@mForwardDomain", config.mForwardDomain);
                cmd.Parameters.AddWithValue("@mForwarPort", config.mForwarPort);
                // DVI or VGA 输出口
                cmd.Parameters.AddWithValue("@mDVIorVGA", config.mDVIorVGA);
                // 多屏设置
                cmd.Parameters.AddWithValue("@mMainWindowScreenIndex", config.mMainWindowScreenIndex);
                cmd.Parameters.AddWithValue("@mMEHardSupportTouch", config.mMEHardSupportTouch);
                cmd.Parameters.AddWithValue("@mSoftKeyboradOpen", config.mSoftKeyboradOpen);
                cmd.Parameters.AddWithValue("@mStartupOnReboot", config.mStartupOnReboot); 
                // 调试
                cmd.Parameters.AddWithValue("@mEnabledAEDumper", config.mEnabledAEDumper);
                cmd.Parameters.AddWithValue("@mLocalViewMirror", config.mLocalViewMirror);
                // 杂项
                cmd.Parameters.AddWithValue("@mSysSleepTime", config.mSysSleepTime);
                cmd.Parameters.AddWithValue("@mScreenSaversTime", config.mScreenSaversTime);
                cmd.Parameters.AddWithValue("@mOpen4KTest", config.mOpen4KTest);
                // AV设置相关
                cmd.Parameters.AddWithValue("@mInput1ECEnable", config.mInput1ECEnable);
                cmd.Parameters.AddWithValue("@mInput1MusicEnable", config.mInput1MusicEnable);
                cmd.Parameters.AddWithValue("@mInput2Open", config.mInput2Open);
                cmd.Parameters.AddWithValue("@mInput2MusicEnable", config.mInput2MusicEnable);
                cmd.Parameters.AddWithValue("@mInput2MixOutput", config.mInput2MixOutput);
                // 客户支持
                cmd.Parameters.AddWithValue("@mCustomerExperienceNemo", config.mCustomerExperienceNemo);
                cmd.Parameters.AddWithValue("@mCustomerServiceNemo", config.mCustomerServiceNemo);
                cmd.Parameters.AddWithValue("@mCustomerServicePhone", config.mCustomerServicePhone);
                // 录音开关
                cmd.Parameters.AddWithValue("@mRecordingNotify", config.mRecordingNotify);
                // AP
                cmd.Parameters.AddWithValue("@mAPPassword", config.mAPPassword);
                cmd.Parameters.AddWithValue("@mAPIsOpened", config.mAPIsOpened);
                // Socks5代理
                cmd.Parameters.AddWithValue("@mIsSocks5ProxySet", config.mIsSocks5ProxySet);
                cmd.Parameters.AddWithValue("@mSock5ProxyDomain", config.mSock5ProxyDomain);
                cmd.Parameters.AddWithValue("@mSock5ProxyPort", config.mSock5ProxyPort);
                cmd.Parameters.AddWithValue("@mSock5Username", config.mSock5Username);
                cmd.Parameters.AddWithValue("@mSock5Password", config.mSock5Password);
                cmd.Parameters.AddWithValue("@mOnlyShowChairman", config.mOnlyShowChairman);
                cmd.Parameters.AddWithValue("@mDisplayNameSizeIndex", config.mDisplayNameSizeIndex);
                cmd.Parameters.AddWithValue("@mCanBeCalledIndex", config.mCanBeCalledIndex);
                // hdmi输出
                cmd.Parameters.AddWithValue("@mHdmiContentWithAudio", config.mHdmiContentWithAudio);
                // http端口
                cmd.Parameters.AddWithValue("@mHttpPort", config.mHttpPort);
                // This is the last column parameter, and it has to match the last SET item and the
                // last inserted value.
                cmd.Parameters.AddWithValue("@mHttpsPort", config.mHttpsPort);
                // Adding @key after @mHttpsPort puts it at the final placeholder, matching "where
                // SN=@key" at the end of the UPDATE text. If it were added first, swversion would
                // receive the serial number and every value after it would move one column along.
                if (isExisting)
                {
                    cmd.Parameters.AddWithValue("@key", SN);
                }
                // This runs after @key is added, so a null serial number is also stored as an
                // empty string. A null string field, such as mProxyDomain, is then read back later
                // as "" rather than null.
                replaceNullParameters(cmd);

                conn.Open();
                // ExecuteNonQuery returns the affected row count: 1 for a successful insert, and
                // the number of matched rows for an update.
                int ret = cmd.ExecuteNonQuery();                       //返回修改个数

                // An update whose WHERE matches nothing returns 0 without throwing, so the only
                // sign of that case is this log line.
                if (ret <= 0)
                {
                    log.Error("add/update user(" + SN + ") failure");
                }

                // The connection is closed only on this path. Every exception from the existence
                // check through execution goes to the catch below, which logs it, and the caller
                // gets no result either way.
                conn.Close();
            }
            catch (Exception ex)
            {
                log.Error("update user exception: " + ex);
            }
        }

        // OleDb不接受null参数值，按空字符串写入
        private static void replaceNullParameters(OleDbCommand cmd)
        {
            // The loop replaces only C# null. DBNull.Value and value types such as int and bool
            // pass through unchanged.
            foreach (OleDbParameter parameter in cmd.Parameters)
            {
                if (parameter.Value == null)
                {
                    // An empty string is used for every null, whatever the column type, so this
                    // step depends on null only occurring in text-valued fields.
                    parameter.Value = string.Empty;
                }
            }
        }

        /// <summary>
        /// Returns null when the table has no rows, when the read throws, or when a required column
        /// is missing. Otherwise it returns a filled DBNemoRoomConfig.
        /// </summary>
        public DBNemoRoomConfig getNemoRoomConfig()
        {
            DBNemoRoomConfig ret = null;
            // ret is read as soon as sendAction returns, so this method relies on sendAction
            // having run the delegate by then.
            mHandler.sendAction(() =>
                {
                    ret = getNemoRoomConfig_Priv();
                });
            return ret;
        }
        private DBNemoRoomConfig getNemoRoomConfig_Priv()
        {
            try
            {
                // Every column is selected, so the DataTable's column set shows which columns the
                // stored table actually has. The checks further down depend on that.
                String strSQL = "select * from " + nemoRoomConfigTableName;

                OleDbConnection conn = new OleDbConnection(connectionString);
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter(strSQL, conn);

                DataSet dataSet = new DataSet();
                // Fill opens a closed connection and closes it again itself, so the Close on the
                // next line finds it already closed.
                dataAdapter.Fill(dataSet, nemoRoomConfigTableName);
                conn.Close();

                // Only Rows[0] is used. Any further rows are ignored, and an empty table falls
                // through to return null.
                if (dataSet.Tables[nemoRoomConfigTableName].Rows.Count > 0)
                {
                    DataRow dataRow = dataSet.Tables[nemoRoomConfigTableName].Rows[0];
                    DBNemoRoomConfig nemoRoomConfig = new DBNemoRoomConfig();
                    // 增加字段兼容
                    Boolean isCrashed = false;
                    try
                    {
                        // The columns from SN through oobflag are read without a Columns.Contains
                        // check. If one of them is missing, the indexer throws, the inner catch
                        // logs it, and the method returns null without rebuilding the table.
                        nemoRoomConfig.mSerialNumber = (string)dataRow["SN"];
                        nemoRoomConfig.mSwVersion = (string)dataRow["swversion"];
                        nemoRoomConfig.mHwVersion = (string)dataRow["hwversion"];
                        nemoRoomConfig.mDeviceName = (string)dataRow["devicename"];
                        nemoRoomConfig.mDeviceNumber = (string)dataRow["devicenumber"];
                        nemoRoomConfig.mServerAddress = (string)dataRow["serverAddress"];
                        nemoRoomConfig.mVideoInputDev = (string)dataRow["videoinputDev"];
                        nemoRoomConfig.mAudioInputDev = (string)dataRow["audioinputDev"];
                        nemoRoomConfig.mAudioOutputDev = (string)dataRow["audiooutputDev"];
                        nemoRoomConfig.mLanguage = (string)dataRow["language"];
                        // An unboxing cast needs the exact stored type, so a DBNull value or a
                        // column of another numeric type throws InvalidCastException and sends the
                        // whole read to the inner catch.
                        nemoRoomConfig.mAutoAnswer = (int)dataRow["autoanswer"];
                        //网络地址配置
                        //1:dhcp
                        //0:static
                        nemoRoomConfig.mIsDhcp = (bool)dataRow["isdhcp"];
                        //ip地址
                        nemoRoomConfig.mIpAddress = (string)dataRow["ipaddress"];
                        //网关
                        nemoRoomConfig.mGateway = (string)dataRow["gateway"];
                        //子网掩码
                        nemoRoomConfig.mSubMask = (int)dataRow["submask"];
                        //dns1地址
                        nemoRoomConfig.mDns1 = (string)dataRow["dns1"];
                        //dns2地址
                        nemoRoomConfig.mDns2 = (string)dataRow["dns2"];
                        //音量
                        nemoRoomConfig.mVolmueValue = (int)dataRow["volume"];
                        //加入会议后置为主会场
                        nemoRoomConfig.mOOBFlag = (bool)dataRow["oobflag"]; ;
                        //值班摄像切换开启
                        if (dataRow.Table.Columns.Contains("cameraAutoSwitchFlag"))
                        {
                            // Each optional column is read only when the DataTable has it.
                            // Otherwise the field keeps whatever the new DBNemoRoomConfig already
                            // held.
                            nemoRoomConfig.mCameraAutoSwitchFlag = (int)dataRow["cameraAutoSwitchFlag"];
                        }
                        else
                        {
                            // Setting the flag does not stop the read, so every later column that
                            // exists is still loaded before the rebuild. For example, a table
                            // missing only mHttpPort still fills all the earlier fields.
                            isCrashed = true;
                        }
                        //呼叫时关闭倒计时提示
                        if (dataRow.Table.Columns.Contains("dotDisturbIncall"))
                        {
                            nemoRoomConfig.mDotDisturbIncall = (bool)dataRow["dotDisturbIncall"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        //远程遥控开关
                        if (dataRow.Table.Columns.Contains("feccClosed"))
                        {
                            nemoRoomConfig.mFeccControlOpened = (bool)dataRow["feccClosed"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        //投影偏移量
                        if (dataRow.Table.Columns.Contains("Screenoffset_left"))
                        {
                            nemoRoomConfig.mScreenoffset_left = (int)dataRow["Screenoffset_left"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("Screenoffset_top"))
                        {
                            nemoRoomConfig.mScreenoffset_top = (int)dataRow["Screenoffset_top"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("Screenoffset_width"))
                        {
                            nemoRoomConfig.mScreenoffset_width = (int)dataRow["Screenoffset_width"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("Screenoffset_height"))
                        {
                            nemoRoomConfig.mScreenoffset_height = (int)dataRow["Screenoffset_height"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        //布局
                        if (dataRow.Table.Columns.Contains("layoutmode"))
                        {
                            // layoutmode is unboxed as a string, which matches the writer binding
                            // the same field to this column.
                            nemoRoomConfig.mLayoutmodeCount = (string)dataRow["layoutmode"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("layoutbasemode"))
                        {
                            nemoRoomConfig.mLayoutBaseMode = (int)dataRow["layoutbasemode"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 代理
                        // 防止同时修改了字段，导致其他不能兼容的字段没有兼容好，上面isCrashed桥翻译，建表时缺字段的情况更新，为避免，添加此条件判断
                        if (dataRow.Table.Columns.Contains("mIsProxySet"))
                        {
                            // Only mIsProxySet is checked here. A table that has it but lacks
                            // mProxyDomain throws at this indexer, goes to the inner catch and
                            // returns null without a rebuild. The same holds for every
                            // multi-column group below.
                            nemoRoomConfig.mIsProxySet = (bool)dataRow["mIsProxySet"];
                            nemoRoomConfig.mProxyDomain = (string)dataRow["mProxyDomain"];
                            nemoRoomConfig.mProxyPort = (int)dataRow["mProxyPort"];
                            nemoRoomConfig.mProxyAuthMode = (string)dataRow["mProxyAuthMode"];
                            nemoRoomConfig.mIsUdpForwardSet = (bool)dataRow["mIsUdpForwardSet"];
                            nemoRoomConfig.mForwardDomain = (string)dataRow["mForwardDomain"];
                            nemoRoomConfig.mForwarPort = (int)dataRow["mForwarPort"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // DVI or VGA 输出口
                        if (dataRow.Table.Columns.Contains("mDVIorVGA"))
                        {
                            nemoRoomConfig.mDVIorVGA = (string)dataRow["mDVIorVGA"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 多屏设置
                        if (dataRow.Table.Columns.Contains("mMainWindowScreenIndex"))
                        {
                            // Only mMainWindowScreenIndex is checked for this group, so the three
                            // boolean columns after it must exist together with it.
                            nemoRoomConfig.mMainWindowScreenIndex = (int)dataRow["mMainWindowScreenIndex"];
                            nemoRoomConfig.mMEHardSupportTouch = (bool)dataRow["mMEHardSupportTouch"];
                            nemoRoomConfig.mSoftKeyboradOpen = (bool)dataRow["mSoftKeyboradOpen"];
                            nemoRoomConfig.mStartupOnReboot = (bool)dataRow["mStartupOnReboot"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 调试开关和主窗口镜像
                        if (dataRow.Table.Columns.Contains("mEnabledAEDumper"))
                        {
                            nemoRoomConfig.mEnabledAEDumper = (bool)dataRow["mEnabledAEDumper"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("mLocalViewMirror"))
                        {
                            nemoRoomConfig.mLocalViewMirror = (bool)dataRow["mLocalViewMirror"];
                        }
                        else
                        {
                            isCrashed = true;
                        }

                        // 杂项配置
                        if (dataRow.Table.Columns.Contains("mSysSleepTime"))
                        {
                            // mScreenSaversTime is read under the guard for mSysSleepTime, so both
                            // columns have to be added or removed together.
                            nemoRoomConfig.mSysSleepTime = (int)dataRow["mSysSleepTime"];
                            nemoRoomConfig.mScreenSaversTime = (int)dataRow["mScreenSaversTime"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 4K
                        if (dataRow.Table.Columns.Contains("mOpen4KTest"))
                        {
                            nemoRoomConfig.mOpen4KTest = (bool)dataRow["mOpen4KTest"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // AV设置相关
                        if (dataRow.Table.Columns.Contains("mInput1ECEnable"))
                        {
                            // The presence of mInput1ECEnable stands for all five AV columns in
                            // this group.
                            nemoRoomConfig.mInput1ECEnable = (bool)dataRow["mInput1ECEnable"];
                            nemoRoomConfig.mInput1MusicEnable = (bool)dataRow["mInput1MusicEnable"];
                            nemoRoomConfig.mInput2Open = (bool)dataRow["mInput2Open"];
                            nemoRoomConfig.mInput2MusicEnable = (bool)dataRow["mInput2MusicEnable"];
                            nemoRoomConfig.mInput2MixOutput = (bool)dataRow["mInput2MixOutput"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 客户支持
                        if (dataRow.Table.Columns.Contains("mCustomerExperienceNemo"))
                        {
                            nemoRoomConfig.mCustomerExperienceNemo = (string)dataRow["mCustomerExperienceNemo"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 客户支持
                        if (dataRow.Table.Columns.Contains("mCustomerServiceNemo"))
                        {
                            // mCustomerServicePhone is read under the mCustomerServiceNemo guard.
                            nemoRoomConfig.mCustomerServiceNemo = (string)dataRow["mCustomerServiceNemo"];
                            nemoRoomConfig.mCustomerServicePhone = (string)dataRow["mCustomerServicePhone"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // 录音开关
                        if (dataRow.Table.Columns.Contains("mRecordingNotify"))
                        {
                            nemoRoomConfig.mRecordingNotify = (bool)dataRow["mRecordingNotify"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // AP
                        if (dataRow.Table.Columns.Contains("mAPPassword"))
                        {
                            // The AP password guard also covers the five Socks5 columns below it,
                            // seven columns in all.
                            nemoRoomConfig.mAPPassword = (string)dataRow["mAPPassword"];
                            nemoRoomConfig.mAPIsOpened = (bool)dataRow["mAPIsOpened"];
                            nemoRoomConfig.mIsSocks5ProxySet = (bool)dataRow["mIsSocks5ProxySet"];
                            nemoRoomConfig.mSock5ProxyDomain = (string)dataRow["mSock5ProxyDomain"];
                            nemoRoomConfig.mSock5ProxyPort = (int)dataRow["mSock5ProxyPort"];
                            nemoRoomConfig.mSock5Username = (string)dataRow["mSock5Username"];
                            nemoRoomConfig.mSock5Password = (string)dataRow["mSock5Password"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("mOnlyShowChairman"))
                        {
                            nemoRoomConfig.mOnlyShowChairman = (bool)dataRow["mOnlyShowChairman"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("mDisplayNameSizeIndex"))
                        {
                            nemoRoomConfig.mDisplayNameSizeIndex = (int)dataRow["mDisplayNameSizeIndex"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        if (dataRow.Table.Columns.Contains("mCanBeCalledIndex"))
                        {
                            nemoRoomConfig.mCanBeCalledIndex = (int)dataRow["mCanBeCalledIndex"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // hdmi输出
                        if (dataRow.Table.Columns.Contains("mHdmiContentWithAudio"))
                        {
                            nemoRoomConfig.mHdmiContentWithAudio = (bool)dataRow["mHdmiContentWithAudio"];
                        }
                        else
                        {
                            isCrashed = true;
                        }
                        // http端口
                        if (dataRow.Table.Columns.Contains("mHttpPort"))
                        {
                            // mHttpsPort is read under the mHttpPort guard.
                            nemoRoomConfig.mHttpPort = (int)dataRow["mHttpPort"];
                            nemoRoomConfig.mHttpsPort = (int)dataRow["mHttpsPort"];
                        }
                        else
                        {
                            isCrashed = true;
                        }

                        // 需要兼容的情况下删表重建
                        if (isCrashed)
                        {
                            // The table is dropped only after every readable field has been copied
                            // into nemoRoomConfig, so those values survive the rebuild through the
                            // write-back two lines down.
                            delTableByTableName(nemoRoomConfigTableName);
                            // 此时没有表了，重新创建一次
                            createNemoRoomConfigTable();
                            // 把内存里不为空的对象存过去。这个配置无所谓
                            updateNemoRoomConfig_priv(nemoRoomConfig, false);
                        }

                        // The returned object is the one just read, not the row written back.
                        // Fields whose columns were missing therefore hold the new object's values
                        // in both the return value and the rebuilt table.
                        return nemoRoomConfig;
                    }
                    catch (Exception ex)
                    {
                        // A failed cast or a missing unguarded column ends here. The table is then
                        // not rebuilt, and the method returns null.
                        log.Error("fill DBNemoRoomConfig error: " + ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reaching this point means that the SELECT or Fill itself failed, for example
                // because the table does not exist, and the method returns null.
                log.Error("DBNemoRoomConfig error: " + ex);
            }
            return null;
        }

        // 摄像头预设位
        public void clearCameraPreset()
        {
            // The method returns void, so the caller gets no outcome, and failures are visible
            // only in the log written by clearCameraPreset_priv.
            mHandler.postAction(() =>
                {
                    clearCameraPreset_priv();
                });
        }
        /// <summary>
        /// Deletes every row of the preset table in one statement, and logs instead of throwing on
        /// failure.
        /// </summary>
        private void clearCameraPreset_priv()
        {
            OleDbConnection conn = null;
            try
            {
                string tableNameDB = cameraPresetTableName;
                conn = new OleDbConnection(connectionString);
                conn.Open();
                // Without a WHERE clause, every preset for every location is removed.
                string strSQL = "delete from " + tableNameDB;

                OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                int ret = cmd.ExecuteNonQuery();                       //返回修改个数

                // The return value is the deleted row count, so an already empty table returns 0
                // and is logged here as a failure.
                if (ret <= 0)
                {
                    log.Error("clear cameraPresetTable failure");
                }

                conn.Close();
            }
            catch (Exception ex)
            {
                log.Error("clear cameraPresetTable exception: " + ex);
            }

            // Closing an already closed OleDbConnection is allowed, so this call is harmless after
            // the normal Close. It also closes the connection when the try threw after Open.
            if (conn != null) { conn.Close(); }
        }
        public void delCameraPreSet(string location, int index)
        {
            // Like clearCameraPreset, this hands off the work and returns nothing, so a failed
            // delete shows up only in the log.
            mHandler.postAction(() =>
                {
                    delCameraPreset_priv(location, index);
                });
        }
        /// <summary>
        /// An index of -1 removes all presets for the location. Any other index removes the single
        /// row keyed as location-index.
        /// </summary>
        private void delCameraPreset_priv(string location, int index)
        {
            OleDbConnection conn = null;
            try
            {
                string tableNameDB = cameraPresetTableName;
                conn = new OleDbConnection(connectionString);
                conn.Open();
                string strSQL = string.Empty;
                string keyValue = string.Empty;
                // For example, location "hall" with index -1 deletes every row where location is
                // "hall", while index 2 deletes the row whose locationAndIndex is "hall-2".
                if (index == -1)
                {
                    strSQL = "delete from " + tableNameDB + " where location=@key";
                    // A null location becomes the empty string here. In the other branch, string
                    // concatenation also treats null as empty, so null with index 3 gives the key
                    // "-3".
                    keyValue = location ?? string.Empty;
                }
                else
                {
                    strSQL = "delete from " + tableNameDB + " where locationAndIndex=@key";
                    // The key is built exactly as in updateCameraPreset_priv, which is what lets
                    // this delete find rows written there.
                    keyValue = location + "-" + index;
                }

                using (OleDbCommand cmd = new OleDbCommand(strSQL, conn))
                {
                    // Only one parameter is bound, so the positional binding order does not matter
                    // here.
                    cmd.Parameters.AddWithValue("@key", keyValue);
                    int ret = cmd.ExecuteNonQuery();                       //返回修改个数

                    // A preset that was never stored deletes 0 rows and is logged here, but no
                    // exception is raised.
                    if (ret <= 0)
                    {
                        log.Error("delete cameraPreset (" + location + "," + index + ") failure");
                    }
                }
                           
            }
            catch (Exception ex)
            {
                log.Error("delete cameraPreset exception: " + ex);
            }

            // This is the only Close on this method's paths. It runs after both the success path
            // and the catch.
            if (conn != null) { conn.Close(); }
        }
        public void updateCameraPreset(string location, int index, DBCameraPresetInfo config)
        {
            // The public call always starts with isRestoreOp false, which allows exactly one
            // restore and retry if the first write fails.
            mHandler.postAction(() =>
                {
                    // 第一次调用，默认为非修复操作
                    updateCameraPreset_priv(location, index, config, false);
                });
        }
        /// <summary>
        /// Writes one preset row keyed by location-index, then calls BackDB. When it fails, it
        /// calls RestoreDB and retries once with isRestoreOp true, and after a second failure it
        /// calls ReInit.
        /// </summary>
        private void updateCameraPreset_priv(string location, int index, DBCameraPresetInfo config, bool isRestoreOp = false)
        {
            OleDbConnection conn = null;
            try
            {
                String tableNameDB = cameraPresetTableName;
                String strSQL = "";
                // For example, location "hall" and index 2 give the key "hall-2". That string is
                // both the value searched by IsEntryExisting and the @key value bound below.
                string locationAndIndex = location + "-" + index;
                // SN is the same key string, and it is used only in the failure log message.
                String SN = locationAndIndex;

                bool isExisting = IsEntryExisting(tableNameDB, "locationAndIndex", locationAndIndex);
                // As in the device-config writer, this flag chooses the SQL text and also where
                // @key is added, so both have to follow the same branch.
                if (isExisting)
                {
                    //存在 sql
                    strSQL = "update " + tableNameDB + " set [location]=@location,[index]=@index,[panPos]=@panPos,[tiltPos]=@tiltPos,[zoomPos]=@zoomPos,[imagePath]=@imagePath where locationAndIndex=@key";
                }
                else
                {
                    //不存在 sql
                    strSQL = "insert into " + tableNameDB + " ([locationAndIndex], [location], [index], [panPos], [tiltPos], [zoomPos], [imagePath]) values (@key,@location,@index,@panPos,@tiltPos,@zoomPos,@imagePath)";
                }

                conn = new OleDbConnection(connectionString);

                using (OleDbCommand cmd = new OleDbCommand(strSQL, conn))
                {
                    //待添加的键字值

                    // OleDb按位置绑定参数：插入时键在最前，更新时键条件在最后
                    if (!isExisting)
                    {
                        // In the INSERT text, @key is the first value, matching
                        // [locationAndIndex], the first listed column.
                        cmd.Parameters.AddWithValue("@key", locationAndIndex);
                    }
                    cmd.Parameters.AddWithValue("@location", location);
                    // index is also stored in its own column next to location, so rows can be
                    // matched by location alone, as delCameraPreset_priv does with index -1.
                    cmd.Parameters.AddWithValue("@index", index);
                    cmd.Parameters.AddWithValue("@panPos", config.mCameraPanPos);
                    cmd.Parameters.AddWithValue("@tiltPos", config.mCameraTiltPos);
                    cmd.Parameters.AddWithValue("@zoomPos", config.mCameraZoomPos);
                    cmd.Parameters.AddWithValue("@imagePath", config.mCurPosImageCapturePath);
                    if (isExisting)
                    {
                        // In the UPDATE text, @key is the last placeholder, in the WHERE clause,
                        // so it has to be added after @imagePath.
                        cmd.Parameters.AddWithValue("@key", locationAndIndex);
                    }
                    // A null image path is stored as an empty string, and so is a null location.
                    replaceNullParameters(cmd);

                    conn.Open();
                    int ret = cmd.ExecuteNonQuery();                       //返回修改个数

                    if (ret <= 0)
                    {
                        log.Error("add/update CameraPreset (" + SN + ") failure");
                    }

                    // Disposing the command through the using block does not close the connection,
                    // which is why this explicit Close is needed on the success path.
                    conn.Close();
                }

                // BackDB runs whenever the command did not throw, including when it affected 0
                // rows.
                BackDB();
            }
            catch (Exception ex)
            {
                // The connection is closed here before RestoreDB and the retry run, so it is not
                // left open across them.
                if (conn != null) conn.Close();
                log.Error("update CameraPreset exception: " + ex);
                // 极端情况：该函数记录日志之前的预设位是备份数据库中的预设位。即修复数据库后，更新之前预设位的操作，是脏数据操作
                // 解决：修复数据库后再次更新预设位
                // 一直失败，极端情况就是数据库文件坏了，RestoreDB()会报错
                if (!isRestoreOp)
                {
                    // Trace: the first call, with isRestoreOp false, throws, then RestoreDB runs
                    // and the method calls itself with isRestoreOp true. If that also throws, the
                    // else branch calls ReInit instead of recursing again, so the retry depth is
                    // at most one.
                    RestoreDB();
                    // The retry writes the same location, index and config values. If it succeeds,
                    // it calls BackDB just as the first attempt would have.
                    updateCameraPreset_priv(location, index, config, true);
                }
                else
                {
                    // ReInit is reached only after the restored database has also failed to take
                    // the write.
                    ReInit();
                }
            }
        }
        /// <summary>
        /// Returns the presets grouped by location and then by index, as built by
        /// getCameraPresetDict_Priv.
        /// </summary>
        public Dictionary<string, Dictionary<int, DBCameraPresetInfo>> getCameraPresetDict()
        {
            Dictionary<string, Dictionary<int, DBCameraPresetInfo>> PresetDict = null;
            // PresetDict is read right after sendAction returns, so the result depends on the
            // delegate having run by then; otherwise the method returns null.
            mHandler.sendAction(() =>
                {
                    PresetDict = getCameraPresetDict_Priv(false);
                });
            return PresetDict;
        }
    }
}
