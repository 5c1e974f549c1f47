/*
 * Encodes text as Base64 of its UTF-8 bytes so log lines carry it in encoded form; null or empty
 * input yields an empty string.
 */
namespace VellaLix.Utils
{
    using System;
    using System.Text;

    /// <summary>
    /// 日志中的敏感内容(地址、应答)以 Base64 写出
    /// </summary>
    public static class LogUtil
    {
        public static string Base64Log(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
