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
            return int.TryParse(value, out result) ? result : defaultValue;
        }
    }
}
