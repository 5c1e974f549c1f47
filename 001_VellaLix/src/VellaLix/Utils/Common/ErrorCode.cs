/*
 * Maps error-code strings to user-facing notice text in one of three languages, loaded from a JSON
 * file in the app data folder. A single shared instance comes from GetInstance. SetLanguage picks
 * the language and the fallback text, Init fixes the file paths and loads the file, and
 * DownloadErrorCodeFile can fetch a newer version in the background. A download goes to a
 * temporary file and is checked against an md5 value taken from the URL query. It then replaces
 * the stored file and is read again, so the loaded table is swapped in one step under a lock that
 * GetErrorCodeNotifyText also takes.
 */
using log4net;
using VellaLix.Utils.http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace VellaLix.Utils.Common
{
    public class ErrorCode
    {
        /// <summary>
        /// Selects which per-language table GetErrorCodeNotifyText reads; each value is a key of
        /// ErrorCodeData.errorCodeMap.
        /// </summary>
        public enum ErrorCodeLanguage
        {
            ErrorCode_ZH_CN,
            ErrorCode_ZH_TW,
            ErrorCode_EN_US,
        }

        /// <summary>
        /// Shape of the JSON file: a version string and one code-to-text table per language,
        /// matched to the JSON keys by field name.
        /// </summary>
        public class ErrorCodeData
        {
            /// <summary>
            /// Compared with the version passed to DownloadErrorCodeFile to decide whether a new
            /// download is needed.
            /// </summary>
            public string version;
            public Dictionary<string, string> zh_CN;
            public Dictionary<string, string> zh_TW;
            public Dictionary<string, string> en_US;

            /// <summary>
            /// Filled by ReadErrorCodeFile after deserializing, pointing each enum value at the
            /// matching table; ignored by the serializer, so it never comes from the file.
            /// </summary>
            [JsonIgnore]
            public Dictionary<ErrorCodeLanguage, Dictionary<string, string>> errorCodeMap;
        }

        public const string DUAL_STREAM_REASON_SHARINGSESSIONEXCEED = "SIG:479";
        public const string RECORD_REASON_OK = "REC:200";
        public const string RECORD_REASON_PERMISSION_DENY = "REC:460";
        public const string SIG_REASON_CANCEL = "SIG:487";
        public const string DUAL_STREAM_REASON_TIMEOUT = "SIG:408";
        public const string SIG_REASON_REJECTCAll = "SIG:486";
        public const string CALL_STATE_OK = "STATE:200";
        public const string MEDIA_TIMEOUT = "SIG:496";
        public const string LOCAL_NET_DISCONNECT = "SIG:499";
        public const string UNKONWNSIG491 = "SIG:491";
        public const string CHARGE_MEETING_IN_PROGRESS = "CHARGE:670";
        public const string CHARGE_MEETING_NOT_START = "CHARGE:671";

        /// <summary>
        /// Created by the first GetInstance call and reused afterwards; the constructor is private,
        /// so this is the only way to obtain an instance.
        /// </summary>
        private static ErrorCode mInstance;
        public static ErrorCode GetInstance()
        {
            if (mInstance == null)
                mInstance = new ErrorCode();
            return mInstance;
        }

        private ILog log = LogManager.GetLogger(typeof(ErrorCode).Name);
        private string mFileStorePath = string.Empty;
        private string mTempStorePath = string.Empty;
        private ErrorCodeData mErrorCode = null;
        private Task mTask = null;

        /// <summary>
        /// Until SetLanguage is called, lookups use the ErrorCode_ZH_CN table and fall back to an
        /// empty string.
        /// </summary>
        private ErrorCodeLanguage mLanguage = ErrorCodeLanguage.ErrorCode_ZH_CN;
        private string mDefaultNotify = string.Empty;

        private ErrorCode()
        {
        }

        public void SetLanguage(ErrorCodeLanguage language, string defaultNotify)
        {
            mLanguage = language;
            mDefaultNotify = defaultNotify;
        }

        /// <summary>
        /// Must run before DownloadErrorCodeFile, because until then both paths are empty. The
        /// folder is joined with a backslash, e.g. a folder X gives X\errorCode.txt and
        /// X\errorCodeTemp.txt.
        /// </summary>
        public void Init(string appDataPath)
        {
            mFileStorePath = appDataPath + @"\errorCode.txt";
            mTempStorePath = appDataPath + @"\errorCodeTemp.txt";

            //读取错误码文件
            ReadErrorCodeFile();
        }

        /// <summary>
        /// A missing or unparsable file leaves any table already loaded in place, so a bad file
        /// never clears earlier text.
        /// </summary>
        private void ReadErrorCodeFile()
        {
            //检查错误码文件是否存在，存在则读取
            if (!File.Exists(mFileStorePath)) {
                log.Error("error code file not existed, file: " + mFileStorePath);
                return;
            }

            try {
                string jsonString = File.ReadAllText(mFileStorePath);
                ErrorCodeData errorCode = JsonConvert.DeserializeObject(jsonString, typeof(ErrorCodeData), new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                }) as ErrorCodeData;
                errorCode.errorCodeMap = new Dictionary<ErrorCodeLanguage, Dictionary<string, string>>{
                    { ErrorCodeLanguage.ErrorCode_ZH_CN, errorCode.zh_CN },
                    { ErrorCodeLanguage.ErrorCode_ZH_TW, errorCode.zh_TW },
                    { ErrorCodeLanguage.ErrorCode_EN_US, errorCode.en_US },
                };

                // Only the reference swap is locked; parsing happens outside the lock, so readers
                // wait just for the assignment.
                lock (this)
                {
                    mErrorCode = errorCode;
                }
            }
            catch (Exception ex)
            {
                log.Error("ReadErrorCodeFile, ex: ", ex);
            }
        }

        /// <summary>
        /// 开启一个线程下载文件
        /// </summary>
        /// <param name="url">文件地址</param>
        public void DownloadErrorCodeFile(string url, string version)
        {
            lock (this)
            {
                // A download starts when nothing is loaded yet or the loaded version differs from
                // the requested one; a matching version skips the network entirely.
                if (mErrorCode == null || !(version.Equals(mErrorCode.version)))
                {
                    // Runs as a background task, so the caller returns at once; any failure is
                    // only logged inside DownloadFile.
                    mTask = new Task(() =>
                    {
                        DownloadFile(url);
                    });

                    mTask.Start();
                }
            }
        }

        private void DownloadFile(string url)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
                {
                    log.Error("DownloadErrorCodeFile, failed to parse url: " + url);
                    return;
                }

                log.Info("DownloadFile:" + LogUtil.Base64Log(url));

                // The expected checksum travels as the md5 query parameter of the download URL
                // itself.
                var query = HttpUtility.ParseQueryString(uri.Query);
                string md5Served = query["md5"];
                string md5File = string.Empty;

                if (File.Exists(mTempStorePath))
                    File.Delete(mTempStorePath);

                Uri theUri = new Uri(url);
                HttpWebRequest theRequest = HttpConnector.createWebRequest(url, false);
                // -1 is Timeout.Infinite, so the request waits with no time limit on this
                // background task.
                theRequest.Timeout = -1;
                WebResponse theResponse = theRequest.GetResponse();

                //下载文件到本地
                using (Stream stream = theResponse.GetResponseStream())
                {
                    //读写方式：覆盖写
                    using (FileStream fileStream = new FileStream(mTempStorePath, FileMode.Create))
                    {
                        stream.CopyTo(fileStream);
                        fileStream.Flush();
                    }
                }

                //验证文件md5
                FileStream fileStreamForMD5 = new FileStream(mTempStorePath, FileMode.Open);
                // Hashes the downloaded temp file and writes each byte as two lowercase hex
                // digits, giving a 32-character string.
                System.Security.Cryptography.MD5 md5 = new MD5CryptoServiceProvider();
                byte[] result = md5.ComputeHash(fileStreamForMD5);
                var strResult = new StringBuilder();
                for (int i = 0; i < result.Length; i++)
                {
                    strResult.Append(result[i].ToString("x2"));
                }
                md5File = strResult.ToString();
                fileStreamForMD5.Close();

                //验证成功则复制到文件路径
                if (string.IsNullOrEmpty(md5Served) || string.IsNullOrEmpty(md5File) || (string.Compare(md5Served, md5File, true) == 0))
                {
                    if (File.Exists(mFileStorePath))
                        File.Delete(mFileStorePath);

                    // The old file is deleted first because File.Move fails when the destination
                    // exists; the new content is then loaded into memory.
                    File.Move(mTempStorePath, mFileStorePath);
                    ReadErrorCodeFile();
                }
                else
                {
                    log.Error("md5 not match, url md5: " + md5Served + ", file Md5: " + md5File);
                }
            }
            catch (Exception ex)
            {
                log.Error("DownloadFile file failed: " + url, ex);
            }
        }

        /// <summary>
        /// Looks up the code in the table for the current language. A missing code, an empty entry
        /// or no loaded table all yield the fallback text given to SetLanguage.
        /// </summary>
        public string GetErrorCodeNotifyText(string errocode)
        {
            string notifyText = string.Empty;

            lock (this)
            {
                if (mErrorCode != null && mErrorCode.errorCodeMap != null)
                {
                    mErrorCode.errorCodeMap[mLanguage].TryGetValue(errocode, out notifyText);
                }
            }

            if (string.IsNullOrEmpty(notifyText))
            {
                notifyText = mDefaultNotify;
            }

            return notifyText;
        }
    }
}
