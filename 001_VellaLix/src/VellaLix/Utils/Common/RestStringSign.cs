/*
 * Produces 32-byte SHA-256 signatures over a URL path plus at most the first 100 body bytes. The
 * keyed overload hashes the path, key and body prefix in managed code; the unkeyed overload passes
 * the path and body prefix to the native getSHA256Signature.
 */
namespace VellaLix.Utils.Common
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    class RestStringSign
    {
        [DllImport("WinXYSDK.dll", EntryPoint = "getSHA256Signature", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetSHA256Signature(Byte[] uri, int uriLen, Byte[] data, int dataLen, [Out] Byte[] sig);

        /// <summary>
        /// Hash input is the UTF-8 path, then the UTF-8 key, then at most 100 data bytes: a
        /// 250-byte body contributes bytes 0..99, and null data contributes nothing. Any exception
        /// yields null instead of a hash.
        /// </summary>
        public static byte[] sign(string urlPath, byte[] dataBytes, string key)
        {
            Byte[] uriBytes = Encoding.UTF8.GetBytes(urlPath);
            Byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (MemoryStream stream = new MemoryStream())
            {
                try
                {
                    stream.Write(uriBytes, 0, uriBytes.Length);
                    stream.Write(keyBytes, 0, keyBytes.Length);
                    if (dataBytes != null)
                    {
                        int copyLength = Math.Min(dataBytes.Length, 100);
                        stream.Write(dataBytes, 0, copyLength);
                    }

                    // Rewind, so ComputeHash reads the stream from the start.
                    stream.Position = 0;
                    using (SHA256 sha256Hash = SHA256.Create())
                    {
                        return sha256Hash.ComputeHash(stream);
                    }
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        public static byte[] sign(string urlPath, byte[] dataBytes)
        {
            Byte[] uriBytes = Encoding.UTF8.GetBytes(urlPath);
            // SHA-256 output is 32 bytes, so the native call fills this fixed-size buffer.
            Byte[] sigStore = new Byte[32];
            // Null data is passed with a length of 0, and longer data is cut to 100 bytes.
            int copyLength = Math.Min(100, dataBytes == null ? 0 : dataBytes.Length);
            GetSHA256Signature(uriBytes, uriBytes.Length, dataBytes, copyLength, sigStore);

            return sigStore;
        }
    }
}
