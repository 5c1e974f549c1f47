using System;
using System.Text;

namespace VellaLix.Utils
{
    /// <summary>
    /// Base64 编码 (助手登录时密码以 Base64 提交)
    /// </summary>
    public static class Base64Helper
    {
        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
