/*
 * String extension helpers that remove characters or return a suffix.
 */
namespace VellaLix.Utils.Common
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class StringExtends
    {
        public static string RemoveSpecialCharacters(this string str)
        {
            StringBuilder sb = new StringBuilder();
            // Drops every #, \, & and ? character and keeps the rest in order; for example a#b?c
            // becomes abc.
            foreach (char c in str)
            {
                if (c != '#' && c != '\\' && c != '&' && c != '?')
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public static string GetLast(this string source, int tail_length)
        {
            // A length at or above the string's length returns the whole string, and "abcdef" with
            // 2 gives "ef". A negative length makes Substring throw.
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }

        public static string RemoveWhiteSpace(this string origin)
        {
            // \s matches any Unicode whitespace, including tabs and line breaks, and all of it is
            // removed.
            return Regex.Replace(origin, @"\s", "");
        }
    }
}
