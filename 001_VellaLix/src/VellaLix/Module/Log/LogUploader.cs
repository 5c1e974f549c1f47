/*
 * Gathers the application's log files into a staging folder, zips them and posts the archive as a
 * multipart form, along with device, user and version metadata, to the standard log endpoint.
 * Crash uploads take the same path, and after a successful upload the crash dumps are renamed with
 * the _upload.dmp suffix so they are not picked up again. A separate path zips a given audio
 * enhancement diagnosis folder and posts it to another endpoint in chunks of up to 40 MB,
 * reporting progress as it goes. Upload work is queued through mHandler. The fields mComments,
 * mCurLogType and uploadFromNconsole are set before each upload and read later when the request is
 * built and when the result is handled. New archives are built only after updateLogServer has been
 * given a non-empty server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using VellaLix.Utils;
using log4net;
using System.Reflection;
using VellaLix.Utils.Common;
using VellaLix.Module.RestAPI;
using System.Diagnostics.Eventing.Reader;
using VellaLix.Service.Types;
using System.Globalization;
using System.Security.Cryptography;
using VellaLix.Utils.http;

namespace VellaLix.Module.Log
{
    public partial class LogUploader
    {
        private static ILog log = LogManager.GetLogger(typeof(LogUploader).Name);

        private Handler mHandler;
        /// <summary>
        /// Default comment used when updateLogServer resends an archive left over from before;
        /// every upload path overwrites it with its own comment.
        /// </summary>
        private string mComments = "desk_feedback";
        /// <summary>
        /// Gates the building of new archives and is set only by updateLogServer. An archive that
        /// already exists is still sent by startZipUploadLogs, because that check runs before this
        /// flag is tested.
        /// </summary>
        private bool IsLogServerValid = false;
        /// <summary>
        /// Set by doUpload and read twice: when choosing dataType ("serverTrigger") and in
        /// handleLogUploadResult to suppress the user callback. It is reset to false after every
        /// result.
        /// </summary>
        private bool uploadFromNconsole = false;
        private VellaLix.Module.RestAPI.RestAPI mRestAPI;
        private ILogUploaderCallbacks mCallbacks;
        /// <summary>
        /// Reported in every upload callback. Each upload path assigns it before starting, so a
        /// result is tagged with the type of the most recently started upload.
        /// </summary>
        private LogType mCurLogType = LogType.LOG_TYPE_APP;

        private string STR_LOG_FOLDER;              //log source location //{0}\\log\\
        private string STR_LOG_UPLOAD_FOLDER;       //full log location   //{0}\\full_log\\
        private string STR_LOG_UPLOAD_ZIP_PATH;     //full log location   //{0}\\full_log\\galvelio_desk.zip
        private string STR_CLIENT_TYPE = "WinPC";

        /// <summary>
        /// Marks dumps that have already been uploaded: handleLogUploadResult renames dumps to this
        /// suffix, and getUnloadCrashfiles excludes (and deletes) files that carry it.
        /// </summary>
        private string unloadCrashfilePostFix = "_upload.dmp";

        /// <summary>
        /// Sent as deviceType and compared by IsBruceDevice. The constructor changes it only for
        /// Assistant, Dispatcher and AppSDK; the BRUCE branch leaves it at its default.
        /// </summary>
        public string mDeviceType = "PCClient";

        public LogUploader(VellaLix.Module.RestAPI.RestAPI restAPI, ILogUploaderCallbacks callbacks, string appDataPath, WinDeviceType winClientType)
        {
            // Normalises the trailing backslash so the concatenations below form valid paths, e.g.
            // "C:\\data" becomes "C:\\data\\log\\" and "C:\\data\\full_log\\".
            if (!appDataPath.EndsWith("\\"))
                appDataPath += "\\";
            STR_LOG_FOLDER = appDataPath + "log\\";
            STR_LOG_UPLOAD_FOLDER = appDataPath + "full_log\\";
            STR_LOG_UPLOAD_ZIP_PATH = STR_LOG_UPLOAD_FOLDER + "galvelio_desk.zip";
            mRestAPI = restAPI;
            mCallbacks = callbacks;
            mHandler = new Handler("LogMgrThread");
            IsLogServerValid = false;
            // Client types not listed here keep "WinPC" and "PCClient". STR_CLIENT_TYPE drives the
            // Bruce-specific event log export, dump filtering and query fields.
            if (winClientType == WinDeviceType.BRUCE)
                STR_CLIENT_TYPE = "Bruce";
            else if (winClientType == WinDeviceType.PC_ASSISTANT)
            {
                STR_CLIENT_TYPE = "Assistant";
                mDeviceType = STR_CLIENT_TYPE;
            }
            else if (winClientType == WinDeviceType.DISPATCHER_CLIENT)
            {
                STR_CLIENT_TYPE = "Dispatcher";
                mDeviceType = STR_CLIENT_TYPE;
            }
            else if (winClientType == WinDeviceType.APPSDK)
            {
                STR_CLIENT_TYPE = "AppSDK";
                mDeviceType = STR_CLIENT_TYPE;
            }

            // System info logging is queued on the handler rather than run inside the constructor.
            mHandler.postAction(() =>
            {
                restAPI.LogSystemInfo();
            });
        }

        /// <summary>
        /// Disposes the handler and clears it. Methods that post work (uploadLog,
        /// uploadAudioEnhancement, updateLogServer) must not be called afterwards.
        /// </summary>
        public void shutdown()
        {
            if (mHandler != null)
            {
                mHandler.shutdown();
                mHandler = null;
            }
        }

        public void uploadLog(string comment, bool fromConsole = false)
        {
            // Deferred to mHandler, so the zipping and posting do not happen on the caller's
            // thread.
            mHandler.postAction(() =>
            {
                doUpload(comment, fromConsole);
            });
        }

        private void doUpload(string comment, bool fromConsole)
        {
            // Resets the type to APP because an earlier crash or audio upload may have left
            // mCurLogType set to something else.
            mCurLogType = LogType.LOG_TYPE_APP;
            uploadFromNconsole = fromConsole;
            startZipUploadLogs(comment);
        }

        /// <summary>
        /// Runs on the caller's thread. A pending archive is resent here directly, while the crash
        /// dump upload is queued on the handler.
        /// </summary>
        public void updateLogServer(string logServer)
        {
            log.Info("onServerConfigDataChanged");
            if (string.IsNullOrEmpty(logServer))
            {
                IsLogServerValid = false;
            }
            else
            {
                IsLogServerValid = true;
                // An archive can remain here when an earlier build or send did not reach
                // handleLogUploadResult, which is the only place the staging folder is removed. It
                // is resent with the current mComments.
                if (File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                {
                    startZipUploadLogs(mComments);
                }

                uploadLastCrashLog();
            }
        }

        private void uploadLastCrashLog()
        {
            mHandler.postAction(() =>
            {
                doUploadLastCrash();
            });
        }

        /// <summary>
        /// Searches the log folder recursively for .dmp files. It keeps those not yet marked as
        /// uploaded and, for Bruce clients, only those whose path contains the room marker text
        /// after its first character. Every other dump is deleted from disk, e.g. "x_upload.dmp" is
        /// removed while "x.dmp" is kept on a WinPC client.
        /// </summary>
        private List<string> getUnloadCrashfiles()
        {
            string[] crashFiles = Directory.GetFiles(STR_LOG_FOLDER, "*.dmp", SearchOption.AllDirectories);
            List<string> paths = new List<string>();

            foreach (string filePath in crashFiles)
            {
                if (!filePath.EndsWith(unloadCrashfilePostFix) && (STR_CLIENT_TYPE != "Bruce" || filePath.IndexOf("GalvelioRoom") > 0))
                {
                    paths.Add(filePath);
                }
                else
                {
                    File.Delete(filePath);
                }
            }

            // Returns null rather than an empty list; every caller tests for null.
            if (paths.Count == 0)
            {
                return null;
            }

            return paths;
        }

        private void doUploadLastCrash()
        {
            try
            {
                // Set before the checks so that any later callback reports the crash type.
                mCurLogType = LogType.LOG_TYPE_APP_CRASH;
                if (!IsLogServerValid)
                {
                    log.Error("Log server is empty, log can't be uploaded");
                    return;
                }

                List<string> paths = getUnloadCrashfiles();
                if (paths == null)
                {
                    return;
                }

                // Stored in mComments, so a later resend of this same archive by updateLogServer
                // carries this comment.
                mComments = "Crashed auto upload";
                if (STR_CLIENT_TYPE == "Bruce")
                    packLocalEvtLogRecord();
                CopyFiles(STR_LOG_FOLDER, STR_LOG_UPLOAD_FOLDER);
                CompressDirectory(STR_LOG_UPLOAD_FOLDER, STR_LOG_UPLOAD_ZIP_PATH);
            }
            catch (Exception e)
            {
                log.Error("startZipUploadLogs exception: " + e);
            }

            // Runs even if packing threw: whatever archive exists is sent with isCrashed true,
            // which makes dataType "crash".
            if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
            {
                if (File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                {
                    startSendCommands(mComments, true, true, true);
                }
            }
        }

        public void startZipUploadLogs(string comments)
        {
            try
            {
                mComments = comments;

                // An existing archive is sent as-is, without rebuilding and without checking
                // IsLogServerValid.
                if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
                {
                    if (File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                    {
                        startSendCommands(comments, true, true, false);
                        log.Info("upload pending zip file to server");
                        return;
                    }
                }

                if (!IsLogServerValid)
                {
                    log.Error("Log server is empty, log can't be uploaded");
                    return;
                }

                if (STR_CLIENT_TYPE == "Bruce")
                    packLocalEvtLogRecord();
                // Copies only the top-level files of the log folder into the staging folder, then
                // zips the staging folder into the archive path inside it.
                CopyFiles(STR_LOG_FOLDER, STR_LOG_UPLOAD_FOLDER);
                CompressDirectory(STR_LOG_UPLOAD_FOLDER, STR_LOG_UPLOAD_ZIP_PATH);
            }
            catch (Exception e)
            {
                log.Error("startZipUploadLogs exception: " + e);
            }

            // Sends the archive only if compression actually produced it; isCrashed is false, so
            // dataType is "serverTrigger" or "userSubmit".
            if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
            {
                if (File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                {
                    startSendCommands(comments, true, true, false);
                }
            }
        }

        private void packLocalContactDB()
        {
            try
            {
                if (Directory.Exists(STR_LOG_FOLDER))
                {
                    // With the trailing backslash, FileInfo's Directory is the log folder itself
                    // and its Parent is the app data folder, e.g. "C:\\data\\log\\" gives
                    // "C:\\data".
                    string path = new FileInfo(STR_LOG_FOLDER).Directory.Parent.FullName;
                    if (Directory.Exists(path.ToString()) && File.Exists(path + "\\" + "database.db"))
                    {
                        File.Copy(path + "\\" + "database.db", STR_LOG_UPLOAD_FOLDER, true);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("copy file exception: ", e);
            }
        }

        /// <summary>
        /// Zips every file under sInDir with entry names relative to it. The file list is taken
        /// before the archive is created, so an archive written inside sInDir that did not exist
        /// beforehand is not listed as its own entry.
        /// </summary>
        private void CompressDirectory(string sInDir, string sOutFile)
        {
            string[] sFiles = Directory.GetFiles(sInDir, "*.*", System.IO.SearchOption.AllDirectories);
            // Chooses the prefix length to strip. With "C:\\a\\" (6 characters) entries start at
            // index 6; with "C:\\a" (4 characters) the +1 also skips the separator, so both yield
            // "f.log".
            int iDirLen = (sInDir[sInDir.Length - 1] == Path.DirectorySeparatorChar) ? sInDir.Length : sInDir.Length + 1;

            using (ZipFile zipObj = ZipFile.Create(sOutFile))
            {
                try
                {
                    foreach (string filename in sFiles)
                    {
                        string entryName = filename.Substring(iDirLen);
                        // Each file is committed separately. If an exception occurs, the loop
                        // stops, the files already committed stay in the archive, and the using
                        // block still closes it.
                        zipObj.BeginUpdate();
                        zipObj.Add(filename, entryName);
                        zipObj.CommitUpdate();
                    }
                }
                catch (Exception e)
                {
                    log.Warn("fail to compress directory " + e.Message);
                }
            }
        }

        /// <summary>
        /// withLog checks the archive, enforces the size cap and computes the MD5; inWifi gates the
        /// network post. Both are passed as true by every caller shown.
        /// </summary>
        private void startSendCommands(string comments, bool withLog, bool inWifi, bool isCrashed)
        {
            string md5 = string.Empty;
            if (withLog)
            {
                if (!File.Exists(STR_LOG_UPLOAD_ZIP_PATH))
                {
                    mCallbacks.onLogUploadResult(mCurLogType, false, -1);
                    return;
                }

                try
                {
                    using (FileStream fs = new FileStream(STR_LOG_UPLOAD_ZIP_PATH, FileMode.Open, FileAccess.Read))
                    {
                        // The cap is 300 MB (314,572,800 bytes). Over the cap, the staging folder
                        // and all pending dumps are deleted so they are not retried, and no result
                        // callback is raised.
                        if (fs.Length > 1024 * 1024 * 300)
                        {
                            // The stream is closed before the folder that contains the file is
                            // deleted; the later dispose by using does no further harm.
                            fs.Close();
                            if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
                            {
                                Directory.Delete(STR_LOG_UPLOAD_FOLDER, true);
                            }

                            List<string> paths = getUnloadCrashfiles();
                            if (paths != null)
                            {
                                foreach (string filePath in paths)
                                {
                                    try
                                    {
                                        File.Delete(filePath);
                                    }
                                    catch (Exception e)
                                    {
                                        log.Warn("delete " + filePath + " failed: !!" + e);
                                    }
                                }
                            }

                            log.Warn("upload log failed: beyond max log size 300M.");
                            return;
                        }

                        try
                        {
                            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
                            // Hashes from the start of the stream, since only Length has been read
                            // so far.
                            byte[] hashedDataBytes = md5Hasher.ComputeHash(fs);
                            // Produces uppercase hex with no separators, e.g. bytes 0x0A,0xFF give
                            // "0A-FF" and then "0AFF".
                            md5 = BitConverter.ToString(hashedDataBytes);
                            md5 = md5.Replace("-", "");
                            md5Hasher.Clear();
                        }
                        catch (Exception e)
                        {
                            log.Warn("failed to calc md5 with MD5CryptoServiceProvider, fallback, ex: ", e);
                            md5 = VellaLix.Utils.MD5.Instance.ComputeFileHash(STR_LOG_UPLOAD_ZIP_PATH, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is only logged; the post below still goes ahead, possibly with
                    // an empty md5.
                    log.Info("upload log exception:" + e);
                }
            }

            if (inWifi)
            {
                string urlWithData = mRestAPI.GetStandardLogUri().ToString();

                log.Info("<--log upload--> urlWithData:" + urlWithData);
                HttpPost request = new HttpPost(mRestAPI.GetStandardLogUri());

                // The same boundary must appear both in the Content-Type header and in the body
                // built by GetMultiPartData.
                String boundary = HttpRequest.GetBoundary();

                // add header
                request.Headers.Add(HttpRequest.HEADER_CONTENT_TYPE, HttpRequest.GetMultiPartContentType(boundary));

                // prepare the data
                StandardLog standardLog = GetStandardLog();
                standardLog.comments = comments;
                // Crash takes precedence; otherwise a console-triggered upload is "serverTrigger"
                // and anything else is "userSubmit".
                standardLog.dataType = isCrashed ? "crash" : uploadFromNconsole ? "serverTrigger" : "userSubmit";
                standardLog.crashType = "UI";
                standardLog.md5 = md5;
                
                // The archive is attached as a file part, and each public field of standardLog
                // becomes a form field.
                request.setData(HttpRequest.GetMultiPartData(boundary, new[] { STR_LOG_UPLOAD_ZIP_PATH }, ToDictionary(standardLog)));

                // Posted asynchronously, with handleLogUploadResult receiving the response.
                HttpConnector.postExecute(request, handleLogUploadResult,120,null, true);
            }
        }

        /// <summary>
        /// Reflects only public instance fields: properties are skipped, and null field values are
        /// kept as null entries.
        /// </summary>
        private Dictionary<string, object> ToDictionary(StandardLog standardLog)
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            FieldInfo[] infos = standardLog.GetType().GetFields();
            foreach (FieldInfo fieldInfo in infos)
            {
                if (!fieldInfo.IsStatic)
                {
                    dictionary[fieldInfo.Name] = fieldInfo.GetValue(standardLog);
                }
            }
            return dictionary;
        }

        private bool IsBruceDevice()
        {
            // Tests mDeviceType, not STR_CLIENT_TYPE, so this follows whatever value the public
            // field holds at call time.
            return mDeviceType == "Bruce";
        }

        /// <summary>
        /// Identity fields come from the provisioning data on Bruce devices and otherwise from
        /// loginData through null-conditional access, so fields come out null when no one is logged
        /// in.
        /// </summary>
        private StandardLog GetStandardLog()
        {
            StandardLog standardLog = new StandardLog()
            {
                sn = mRestAPI.GetNemoRoomSN(),

                userId = IsBruceDevice() ?  mRestAPI.getProvision().id : mRestAPI.loginData?.userProfile?.id.ToString(),
                deviceId = mRestAPI.getProvision().deviceId.ToString(),
                deviceType = mDeviceType,
                userDisplayName = IsBruceDevice() ? mRestAPI.getProvision().displayName : mRestAPI.loginData?.userProfile?.displayName,
                deviceDisplayName = IsBruceDevice() ? mRestAPI.getProvision().displayName : mRestAPI.loginData?.userDevice?.displayName,
                account = IsBruceDevice() ? mRestAPI.GetNemoRoomSN( ) : mRestAPI.loginData?.userProfile?.cellPhone,
                number = mRestAPI.getProvision().id,
                softwareVersion = VersionUtil.getSoftwareVersion(),
                osVersion = SysInfoUtil.GetOsCaption() + "," + SysInfoUtil.GetOsVersion(),
                deviceModel = SysInfoUtil.getManufacturer() + "," + SysInfoUtil.getModel(),
                emailAddr = mRestAPI.loginData?.userProfile?.email,
                crashTime = DateTimeUtil.CurrentTimeStamp(),
            };
            return standardLog;
        }

        /// <summary>
        /// Maps the response to a result code: null gives -1/-1, failure gives -1 with the HTTP
        /// code, and success gives 0/200 and marks the dumps as uploaded.
        /// </summary>
        private void handleLogUploadResult(HttpResponse httpResponse)
        {
            int lastResult = -1;
            int serverResponseCode = -1;

            // The staging folder and archive are removed whatever the outcome, so a failed upload
            // is not resent from this archive.
            if (Directory.Exists(STR_LOG_UPLOAD_FOLDER))
            {
                Directory.Delete(STR_LOG_UPLOAD_FOLDER, true);
            }

            if (httpResponse == null)
            {
                log.Info("<--log upload--> httpResponse is null:");
                lastResult = -1;
                serverResponseCode = -1;
            }
            else
            {
                if (!httpResponse.isSuccess())
                {
                    log.Info("<--log upload--> response is not success, code: " + httpResponse.Code);
                    lastResult = -1;
                    serverResponseCode = httpResponse.Code;
                }
                else
                {
                    log.Info("<--log upload--> response is success ");
                    lastResult = 0;
                    serverResponseCode = 200;
                    List<string> paths = getUnloadCrashfiles();
                    if (paths != null)
                    {
                        foreach (string filePath in paths)
                        {
                            string source = filePath;
                            // Strips the extension and appends the suffix, e.g.
                            // "C:\\d\\log\\x.dmp" becomes "C:\\d\\log\\x_upload.dmp". The uploaded
                            // flag therefore lives in the file name.
                            string target = filePath.Remove(source.LastIndexOf("."));
                            if (null != target)
                            {
                                target += unloadCrashfilePostFix;
                                try
                                {
                                    File.Move(source, target);
                                }
                                catch (Exception e)
                                {
                                    log.Error("copy " + filePath + " exception: !!" + e);
                                }
                            }
                        }
                    }
                }
            }

            // Server-triggered uploads complete silently. The flag is then cleared so the next
            // upload defaults to a user submission.
            if (!uploadFromNconsole)
            {
                // notify log upload result, means uploaded the log needed by user
                mCallbacks.onLogUploadResult(mCurLogType, lastResult == 0, serverResponseCode);
            }
            uploadFromNconsole = false;
        }

        /// <summary>
        /// Copies only the top-level files (not subfolders), overwriting existing ones and creating
        /// the target if needed. A file that fails to copy is logged and skipped, so the copy is
        /// best-effort.
        /// </summary>
        public void CopyFiles(String source, String target)
        {
            try
            {
                if (!Directory.Exists(source))
                {
                    log.Error("source directory isn't existing!!!");
                    return;
                }

                DirectoryInfo targetPath;
                string[] fileList;

                if (!Directory.Exists(target))
                    targetPath = Directory.CreateDirectory(target);

                fileList = Directory.GetFiles(source);

                if (fileList.Length != 0)
                {
                    foreach (string file in fileList)
                    {
                        try
                        {
                            // Uses the part of the path after the last backslash as the target
                            // file name.
                            File.Copy(file, target + "\\" + file.Substring(file.LastIndexOf("\\") + 1), true);
                        }
                        catch (Exception e)
                        {
                            log.Error("copy " + file + " exception: !!" + e);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("copy file exception: ", e);
            }
        }


        //////////////////////////////////////////////////////////////////////
        //Audio Enhancement Diagnosis 
        //
        private string mAEDataPath = String.Empty;
        /// <summary>
        /// The total comes from the archive length and the sent count is reset for each file in
        /// startSendFile; AeDataUploadLength accumulates it to compute progress.
        /// </summary>
        private long mAEDataToSendTotalLen = 0;
        private long mAEDataSendLen = 0;

        public void uploadAudioEnhancement(string path, string comment)
        {
            mHandler.postAction(() =>
            {
                uploadAudioEnhancementAction(path, comment);
            });
        }

        private void uploadAudioEnhancementAction(string path, string comment)
        {
            mComments = comment;
            mAEDataPath = path;
            // The type is AE diagnosis only when the comment equals the enum name text; any other
            // comment is treated as a user submission.
            mCurLogType = mComments == LogType.LOG_TYPE_AE_DIAGNOSIS.ToString() ? LogType.LOG_TYPE_AE_DIAGNOSIS : LogType.LOG_TYPE_USER_SUBMIT;
            log.Info("uploadAudioEnhancementAction, comment: " + comment);

            try
            {
                if (!Directory.Exists(path))
                {
                    log.Warn("uploadAudioEnhancementAction, not existed path: " + path);
                    mCallbacks.onLogUploadResult(mCurLogType, false, -1);
                    return;
                }

                // The archive is placed inside the folder being zipped, named after the comment,
                // e.g. "D:\\ae" with comment "c1" gives "D:\\ae\\c1.zip".
                string zipName = (path[path.Length - 1] == Path.DirectorySeparatorChar ? path + comment : path + "\\" + comment) + ".zip";

                // Deleted first so that an old archive is neither listed as an entry nor added
                // onto.
                if (File.Exists(zipName))
                {
                    File.Delete(zipName);
                }

                CompressDirectory(path, zipName);

                startSendFile(comment, zipName);
            }
            catch (Exception e)
            {
                log.Info("uploadAudioEnhancementAction, e: " + e);

                mCallbacks.onLogUploadResult(mCurLogType, false, -1);
            }
        }

        private void startSendFile(string comments, string file)
        {
            if (File.Exists(file))
            {
                try
                {
                    bool success = true;

                    FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
                    mAEDataToSendTotalLen = fs.Length;
                    mAEDataSendLen = 0;

                    long chunkSize = 40 * 1024 * 1024;      // 40M
                    long chunkStartPos = 0;
                    do
                    {
                        // Splits the file into 40 MB chunks with a smaller final chunk, e.g. a 100
                        // MB archive is sent as 40, 40 and 20 MB.
                        long thisChunkSize = (fs.Length - (chunkStartPos) > chunkSize) ? chunkSize : (fs.Length - chunkStartPos);
                        byte[] dataBuffer = new byte[thisChunkSize];

                        fs.Read(dataBuffer, 0, dataBuffer.Length);

                        // Each chunk is sent synchronously; the first failed or missing response
                        // reports failure and stops the loop.
                        HttpResponse sendCommandResult = this.startSendCommands(comments, dataBuffer);

                        if (sendCommandResult == null || !sendCommandResult.isSuccess())
                        {
                            mCallbacks.onLogUploadResult(mCurLogType, false, -1);
                            success = false;
                            break;
                        }

                        chunkStartPos += thisChunkSize;

                    } while (chunkStartPos < mAEDataToSendTotalLen);

                    fs.Close();

                    if (success)
                    {
                        // On success the whole source folder, including the archive, is deleted.
                        // The success callback comes from AeDataUploadLength, not from here.
                        Directory.Delete(mAEDataPath, true);
                    }
                }
                catch (Exception e)
                {
                    log.Info("upload audio diagnosis exception:" + e);
                }
            }
            else
            {
                mCallbacks.onLogUploadResult(mCurLogType, false, -1);
            }
        }

        /// <summary>
        /// Called with the byte counts reported by sendExecute. It reports the cumulative
        /// percentage, e.g. 20 MB of 100 MB gives 20, and raises the success result once the sent
        /// count reaches the total.
        /// </summary>
        private void AeDataUploadLength(long length)
        {
            mAEDataSendLen += length;

            mCallbacks.onLogUploadProgress(mCurLogType, (int)(mAEDataSendLen * 100 / mAEDataToSendTotalLen));

            if (mAEDataSendLen >= mAEDataToSendTotalLen)
            {
                // notify log upload result, means uploaded the log needed by user
                mCallbacks.onLogUploadResult(mCurLogType, true, 200);
            }
        }

        private HttpResponse startSendCommands(string comments, byte[] dataBuffer)
        {
            string urlWithData = mRestAPI.getLogUploadServerUri().ToString();
            // Produces a prefix such as "WinPC_feedback_<version>_c1". The metadata is sent in the
            // query string because the body carries only raw chunk bytes.
            string commentsStr = STR_CLIENT_TYPE + "_feedback_" + VersionUtil.getSoftwareVersion() + "_" + comments;
            if (STR_CLIENT_TYPE == "Bruce")
            {
                // Bruce requests identify the device by deviceId and SN; the other branch sends
                // userId and account from the login request.
                urlWithData = urlWithData + "&comments=" + commentsStr
                                        + "&dataType=audio data&deviceType=" + mDeviceType
                                        + "&deviceId=" + mRestAPI.getProvision().deviceId.ToString()
                                        + "&number=" + mRestAPI.getProvision().id
                                        + "&SN=" + mRestAPI.GetNemoRoomSN()
                                        + "&userDisplayName=" + mRestAPI.getProvision().displayName
                                        + "&deviceDisplayName=" + mRestAPI.getProvision().displayName;
            }
            else
            {
                urlWithData = urlWithData + "&comments=" + commentsStr
                                        + "&dataType=audio data&deviceType=" + mDeviceType
                                        + "&userId=" + mRestAPI.getProvision().id
                                        + "&number=" + mRestAPI.getProvision().id
                                        + "&account=" + mRestAPI.getLoginRequest().account
                                        + "&userDisplayName=" + mRestAPI.getProvision().displayName
                                        + "&deviceDisplayName=" + mRestAPI.getProvision().displayName;
            }

            log.Info("<--audio diagnosis upload--> urlWithData:" + urlWithData);
            HttpPost request = new HttpPost(ResourceHelper.CreateUri(urlWithData));
            request.setData(dataBuffer);
            return HttpConnector.sendExecute(request, 120, AeDataUploadLength);
        }

        // for bruce, sync local log record and upload
        private void packLocalEvtLogRecord()
        {
            // The previous exports are removed so each run writes fresh files into the log folder.
            if (File.Exists(STR_LOG_FOLDER + "system.evtx"))
            {
                File.Delete(STR_LOG_FOLDER + "system.evtx");
            }

            if (File.Exists(STR_LOG_FOLDER + "application.evtx"))
            {
                File.Delete(STR_LOG_FOLDER + "application.evtx");
            }

            EventLogSession evtLog = new EventLogSession();

            try
            {
                // Selects System log events whose TimeCreated lies within 86400000 ms (24 hours)
                // of now; "&lt;=" is the XML-escaped "<=" required inside the query text.
                string query1 = "<QueryList><Query Id=\"0\" Path=\"System\"><Select Path =\"System\">" +
                    "*[System[TimeCreated[timediff(@SystemTime) &lt;= 86400000]]]</Select>" +
                    " </Query></QueryList>";
                evtLog.ExportLogAndMessages("System", PathType.FilePath, query1, STR_LOG_FOLDER + "system.evtx", false, CultureInfo.CurrentCulture);
            }
            catch (Exception e)
            {
                // Most likely, the problem is that you don't have permission to read the log
                // in question. The logs recorded by the operating system are protected. If
                // this is the case, re-run the program elevated, as administrator.
            }

            try
            {
                string query2 = "<QueryList><Query Id=\"0\" Path=\"Application\"><Select Path =\"Application\">" +
                    "*[System[TimeCreated[timediff(@SystemTime) &lt;= 86400000]]]</Select>" +
                    " </Query></QueryList>";
                // Same 24-hour window for the Application log. A failure in either export is
                // ignored, so the upload proceeds without that file.
                evtLog.ExportLogAndMessages("Application", PathType.FilePath, query2, STR_LOG_FOLDER + "application.evtx", false, CultureInfo.CurrentCulture);
            }
            catch (Exception e)
            {
                // Most likely, the problem is that you don't have permission to read the log
                // in question. The logs recorded by the operating system are protected. If
                // this is the case, re-run the program elevated, as administrator.
            }
        }

    }
}
