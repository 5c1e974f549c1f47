/*
 * Computes a file's MD5 digest as 32 hex characters, upper-case as BitConverter emits them or
 * lower-cased on request, through one shared instance.
 */
using System;
using System.IO;

namespace VellaLix.Utils
{
    /// <summary>
    /// 文件的 MD5 (LogUploader 上传日志时用).
    /// </summary>
    public sealed class MD5
    {
        public static MD5 Instance { get; } = new MD5();

        public string ComputeFileHash(string filePath, bool upperCase)
        {
            // Throws if the file is missing or cannot be opened for reading; the stream and the
            // hasher are disposed on every path, including exceptions.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // BitConverter gives dash-separated pairs such as "0F-A3"; removing the dashes
                // leaves "0FA3".
                string hash = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                return upperCase ? hash : hash.ToLower();
            }
        }
    }
}
