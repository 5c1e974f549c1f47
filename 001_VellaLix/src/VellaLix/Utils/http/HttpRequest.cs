/*
 * Holds the parts of an outgoing HTTP request: target URI, method, header map, body bytes and
 * caller data for the response callback. The static constructor fills a table of default headers
 * once, with charset, current culture and a cached client-identity string. That table is copied
 * into each instance when it is created, so later setHeader calls reach only requests built
 * afterwards. Static helpers also produce the identity line plus a browser version read from the
 * registry, and build multipart/form-data bodies from form fields and files with a tick-based
 * boundary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using log4net;
using Microsoft.Win32;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP请求
    /// </summary>
    public class HttpRequest : Request
    {
        private static ILog log = LogManager.GetLogger(typeof(HttpRequest).Name);

        /// <summary>
        /// GZIP压缩编码
        /// </summary>
        public static readonly string ENCODING_GZIP = "gzip";

        /// <summary>
        /// JSON格式正文类型
        /// </summary>
        public static readonly string CONTENT_TYPE_JSON = "application/json;charset=UTF-8";

        /// <summary>
        /// 头字段：正文类型
        /// </summary>
        public static readonly string HEADER_CONTENT_TYPE = "Content-Type";

        /// <summary>
        /// 头字段：压缩编码
        /// </summary>
        public static readonly string HEADER_CONTENT_ENCODING = "Content-Encoding";

        /// <summary>
        /// GET方法
        /// </summary>
        public static readonly string METHOD_GET = "GET";

        /// <summary>
        /// PUT方法
        /// </summary>
        public static readonly string METHOD_PUT = "PUT";

        /// <summary>
        /// POST方法
        /// </summary>
        public static readonly string METHOD_POST = "POST";

        /// <summary>
        /// DELETE方法
        /// </summary>
        public static readonly string METHOD_DELETE = "DELETE";

        /// <summary>
        /// Opaque value carried with the request; the constructor resets it to null.
        /// </summary>
        public object RespCallbackData { get; set; }

        /// <summary>
        /// Stored here for the code that sends the request; nothing in this class reads it.
        /// </summary>
        public bool Bypassproxy { get; set; } = false;

        //客户端标识
        private static string mNuaHeaderVal = string.Empty;

        /// <summary>
        /// 编码
        /// </summary>
        public static readonly string CHARSET = "UTF-8";

        /// <summary>
        /// Shared by all requests. setHeader uses Add, so repeating a name, including the three
        /// added in the static constructor, throws ArgumentException.
        /// </summary>
        private static Dictionary<string, string> DEFAULT_HEADERS = new Dictionary<string, string>();

        /// <summary>
        /// Built once and then cached, where an empty cache means not built yet. Fields are joined
        /// as key=value pairs with ampersands, starting with PL=Windows.
        /// </summary>
        private static string GetNuaHeaderVal()
        {
            if (mNuaHeaderVal.Length == 0) {
                mNuaHeaderVal = "PL=Windows";
                //AV
                string version = Common.VersionUtil.getSoftwareVersion();
                // A version with at least four dot-separated parts gives AV as the major part
                // followed by the next two padded to two digits, and DR as the fourth part. E.g.
                // 3.5.7.1200 gives AV=30507 and DR=1200, while fewer parts leave both out.
                if (version.Contains(".")) {
                    string[] versionsections = version.Split('.');
                    if (versionsections.Length >= 4) {
                        string major = versionsections[0];
                        string build = string.Format("{0:D2}", Convert.ToInt32(versionsections[1]));
                        string fixv = string.Format("{0:D2}", Convert.ToInt32(versionsections[2]));
                        string dr = versionsections[3];
                        mNuaHeaderVal += "&AV=" + major + build + fixv;
                        mNuaHeaderVal += "&DR=" + dr;
                    }
                }
                //MF
                mNuaHeaderVal += "&MF=" + Common.SysInfoUtil.getManufacturer();
                //MO
                mNuaHeaderVal += "&MO=" + Common.SysInfoUtil.getModel();
                //OS
                mNuaHeaderVal += "&OS=" + Common.OperationSystem.getOSVersion();
                //CK
                mNuaHeaderVal += "&CK=" + Common.VersionUtil.CustomerizedKey;
            }
            return mNuaHeaderVal;
        }

        /// <summary>
        /// Returns the n-ua line and, when the registry read succeeds, a second CRLF-separated
        /// browser-version line. Any failure, such as OpenSubKey returning null for an absent key,
        /// leaves only the first line.
        /// </summary>
        public static string GetAdditionalHeaders()
        {
            string host = "n-ua: " + HttpRequest.GetNuaHeaderVal();

            try {
                // Opens the registry view that matches the OS bitness, so a 32-bit process still
                // reads the 64-bit hive on 64-bit Windows.
                RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey regKey = registryKey.OpenSubKey("SOFTWARE\\Microsoft\\Internet Explorer");
                string value = regKey.GetValue("Version") as string;
                string value2 = regKey.GetValue("svcVersion") as string;
                // Keeps whichever of Version and svcVersion is present, or the one that sorts
                // first when both are. E.g. Version 9.11.0 and svcVersion 11.0.0 give 11.0.0,
                // because 1 sorts before 9; neither present gives an empty value.
                if (value == null && value2 == null) {
                    value = string.Empty;
                } else {
                    if (value2 != null) {
                        if (value == null) {
                            value = value2;
                        } else if (string.Compare(value, value2) > 0) {
                            value = value2;
                        }
                    }
                }
                host = host + "\r\nbrowser-version: " + value;
            } catch (Exception) {
                HttpRequest.log.Warn((object)"failed to get browser version.");
            }

            return host;
        }

        public static void setHeader(string name, string value)
        {
            HttpRequest.DEFAULT_HEADERS.Add(name, value);
        }

        /// <summary>
        /// Runs after the static field initializers, so mNuaHeaderVal is already empty when
        /// GetNuaHeaderVal is called here.
        /// </summary>
        static HttpRequest()
        {
            DEFAULT_HEADERS.Add("Accept-Charset", CHARSET);
            // Takes the culture of whichever thread first touches the class, e.g. en-US.
            DEFAULT_HEADERS.Add("Accept-Language", Thread.CurrentThread.CurrentCulture.ToString());
            DEFAULT_HEADERS.Add("n-ua", GetNuaHeaderVal());
        }

        private Uri uri = null;
        /// <summary>
        /// Copied per instance, so changing one request's headers leaves the defaults and other
        /// requests alone; replacing the map through Headers drops the defaults.
        /// </summary>
        private Dictionary<string, string> headers = new Dictionary<string, string>(DEFAULT_HEADERS);

        public HttpRequest(Uri uri)
        {
            Uri = uri;
            RespCallbackData = null;
        }

        /// <summary>
        /// 请求地址
        /// </summary>
        public Uri Uri
        {
            get { return uri; }
            set { uri = value; }
        }

        /// <summary>
        /// 头字段
        /// </summary>
        public Dictionary<string, string> Headers
        {
            get { return headers; }
            set { headers = value; }
        }

        private byte[] data;

        /// <summary>
        /// 请求正文
        /// </summary>
        public byte[] Data
        {
            set { data = value; }
            get { return data; }
        }

        /// <summary>
        /// 获取正文
        /// </summary>
        /// <returns>正文数据</returns>
        public byte[] getData()
        {
            return Data;
        }

        /// <summary>
        /// 置文本格式正文
        /// </summary>
        /// <param name="text">正文数据</param>
        public void setData(String text)
        {
            try {
                data = Encoding.UTF8.GetBytes(text);
            }
            catch (EncoderFallbackException ex) {
                log.Warn("http request setData error", ex);
            }
        }

        /// <summary>
        /// 置正文格式正文
        /// </summary>
        /// <param name="data">正文数据</param>
        public void setData(byte[] data)
        {
            try {
                this.data = data;
            }
            catch (EncoderFallbackException ex) {
                log.Warn("http request setData error", ex);
            }
        }

        private string method;

        /// <summary>
        /// 请求方法
        /// </summary>
        public string Method
        {
            set { method = value; }
            get { return method; }
        }

        /// <summary>
        /// 是否有正文
        /// </summary>
        /// <returns>是否有正文</returns>
        public bool hasData()
        {
            // An empty array still counts as a body; only null means none.
            return data != null;
        }

        /// <summary>
        /// 生成边界符
        /// </summary>
        /// <returns>边界符</returns>
        public static String GetBoundary()
        {
            // Appends the current tick count in hex after a run of dashes, so boundaries made at
            // different moments differ.
            return String.Format("----------------------------{0:X}", DateTime.Now.Ticks);
        }

        /// <summary>
        /// 获取多部分类型
        /// </summary>
        /// <param name="boundary">边界符</param>
        /// <returns>类型</returns>
        public static String GetMultiPartContentType(String boundary)
        {
            return "multipart/form-data; boundary=" + boundary;
        }

        /// <summary>
        /// 获取多部分正文
        /// </summary>
        /// <param name="boundary">边界符</param>
        /// <param name="files">文件</param>
        /// <param name="formFields">表单字段</param>
        /// <returns>多部分正文</returns>
        public static byte[] GetMultiPartData(String boundary, String[] files, Dictionary<String, Object> formFields)
        {
            // Every part, the first included, is preceded by CRLF, two dashes and the boundary;
            // the closing marker adds two trailing dashes.
            byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] endBoundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
            String parameterPatten = "\r\n--" + boundary + "\r\n"
                                        + "Content-Disposition: form-data; name=\"{0}\";\r\n\r\n"
                                        + "{1}";
            byte[] data;
            using (System.IO.MemoryStream mem = new System.IO.MemoryStream()) {
                // Form fields are written before any file. With no fields and no files, nothing is
                // written and the result is an empty array.
                if (formFields != null) {
                    foreach (String key in formFields.Keys) {
                        // Values go through String.Format, so objects appear as their ToString
                        // text and null as an empty string.
                        String parameterSection = String.Format(parameterPatten, key, formFields[key]);
                        byte[] parameterBytes = Encoding.UTF8.GetBytes(parameterSection);
                        mem.Write(parameterBytes, 0, parameterBytes.Length);
                    }
                }
                if (files != null && files.Length > 0) {
                    foreach (String file in files) {
                        mem.Write(boundaryBytes, 0, boundaryBytes.Length);
                        System.IO.FileInfo info = new System.IO.FileInfo(file);
                        // Every file part uses the field name file and the file's name without its
                        // folder, followed by the raw file bytes copied in 1 KB chunks.
                        String headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"" + "\r\n" + "Content-Type: multipart/form-data" + "\r\n\r\n";
                        String header = String.Format(headerTemplate, "file", info.Name);
                        byte[] headerbytes = Encoding.UTF8.GetBytes(header);
                        mem.Write(headerbytes, 0, headerbytes.Length);
                        using (System.IO.FileStream fileStream = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
                            byte[] buffer = new byte[1024];
                            int bytesRead = 0;
                            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0) {
                                mem.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                }
                // The end boundary is added only if some part was written.
                if (mem.Length > 0) {
                    mem.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                }
                // Rewinds the stream before copying it out into an array of exactly the written
                // length.
                mem.Position = 0;
                data = new byte[mem.Length];
                mem.Read(data, 0, data.Length);
                mem.Close();
            }
            return data;
        }
    }
}
