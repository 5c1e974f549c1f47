/*
 * Static string checks and conversions: emptiness, a Base64 shape test confirmed by actually
 * decoding, invariant-culture double parsing, and a lenient boolean reading of config values.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FenmeVex.Util
{
    public static class StringHelper
    {
        public static bool IsEmpty(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// 是否是 Base64 编码的字符串
        /// </summary>
        public static bool IsBase64Encode(string str)
        {
            // Cheap filters first: length a multiple of 4, only standard-alphabet characters, at
            // most two trailing '='; e.g. "abc" fails on length and "YWJj" passes on to decoding.
            if (string.IsNullOrEmpty(str) || str.Length % 4 != 0
                || !Regex.IsMatch(str, @"^[a-zA-Z0-9\+/]*={0,2}$"))
            {
                return false;
            }
            try
            {
                // The decoded bytes are discarded; only whether decoding succeeds matters.
                Convert.FromBase64String(str);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// 转为 double，不是数字时为 0
        /// </summary>
        public static double ToDouble(string str)
        {
            double value;
            // Invariant culture fixes '.' as the decimal separator whatever the system locale,
            // e.g. "1.5" gives 1.5, while "1,5", null or "abc" give 0.
            return double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// 服务器配置中的开关值："1" 或 "true" 为开
        /// </summary>
        public static bool ToBool(this string str)
        {
            // Only "true" is compared case-insensitively; null, "0", "yes" or " 1" read as false.
            return str == "1" || string.Equals(str, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
