/*
 * Wraps native protect and unprotect calls: protect turns a UTF-8 password into Base64 of the
 * native output, and unprotect reverses it. The output buffer is sized at twice the input length,
 * and only the byte count the native call returns is used.
 */
namespace VellaLix.Utils.Common
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    public class PasswordProtection
    {
        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int protectPassword(byte[] plain, int len, byte[] output);

        [DllImport("WinXYSDK.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int unprotectPassword(byte[] encrypted, int len, byte[] output);

        public static String protect(string password)
        {
            // Null or empty passwords return empty without calling native code.
            if (string.IsNullOrEmpty(password))
            {
                return string.Empty;
            }
            byte[] array = Encoding.UTF8.GetBytes(password);
            int cbOutput = array.Length * 2;
            byte[] output = new byte[cbOutput];
            int count = protectPassword(array, array.Length, output);
            return Convert.ToBase64String(output, 0, count);
        }

        public static String unprotect(string encrypted)
        {
            // There is no null check: null or non-Base64 text makes Convert.FromBase64String
            // throw, and the exception reaches the caller.
            byte[] bytes = Convert.FromBase64String(encrypted);
            int cbOutput = bytes.Length * 2;
            byte[] output = new byte[cbOutput];
            int count = unprotectPassword(bytes, bytes.Length, output);
            return Encoding.UTF8.GetString(output, 0, count);
        }
    }
}
