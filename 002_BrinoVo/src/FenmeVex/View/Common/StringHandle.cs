/*
 * Static helpers that cut values out of query-like strings and decode Base64 text; a missing key
 * gives an empty string and bad Base64 gives the input back, instead of throwing.
 */
using System;
using System.Text;

namespace FenmeVex.View.Common
{
    class StringHandle
    {
        static public string AnalysisSubString(string src, string filter)
        {
            string result = string.Empty;
            int subLen = filter.Length;
            // Only the first match counts, and an empty filter matches at 0, so all of src comes
            // back. Example: "a=1&b=2" with "b=" gives "2".
            int index = src.IndexOf(filter);
            if (index != -1)
                result = src.Substring(index + subLen);
            return result;
        }

        static public string AnalysisCommon(string src, string filter)
        {
            string result = string.Empty;
            int subLen = filter.Length;
            int index = src.IndexOf(filter);
            if (index != -1)
            {
                result = src.Substring(index + subLen);
                // The value ends at the next "&": "x?id=5&t=1" with "id=" gives "5", and with "t="
                // gives "1".
                index = result.IndexOf("&");
                if (index != -1)
                    result = result.Substring(0, index);
            }
            return result;
        }
        
        static public string DecodeBase64(System.Text.Encoding encode, string result)
        {
            string decode = string.Empty;
            try
            {
                byte[] bytes = Convert.FromBase64String(result);
                decode = encode.GetString(bytes);
            }
            catch
            {
                // Text that is not valid Base64 is returned unchanged rather than failing.
                decode = result;
            }
            return decode;
        }
    }
}
