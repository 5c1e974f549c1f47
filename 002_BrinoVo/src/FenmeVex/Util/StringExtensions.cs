/*
 * Two string helpers: parsing to int with a fallback value, and a digits-only check.
 */
namespace FenmeVex.Util
{
    public static class StringExtensions
    {
        /// <summary>
        /// 转成整数，不是整数时返回 defaultValue (如会中人数 MeetingPeopleNumber)
        /// </summary>
        public static int ToInt(this string value, int defaultValue)
        {
            int result;
            // int.TryParse accepts a sign and surrounding whitespace and fails on null or
            // overflow, e.g. "12" gives 12 while "abc" or "99999999999" give defaultValue.
            return int.TryParse(value, out result) ? result : defaultValue;
        }

        /// <summary>
        /// 是否为非负整数 (只含数字 0-9，如 6 位会议密码)
        /// </summary>
        public static bool IsUIntegerNumber(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            foreach (char c in value)
            {
                // Only ASCII 0–9 pass; full-width or other Unicode digits fail here. Length is not
                // checked, so "0000000" passes.
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }
    }
}
