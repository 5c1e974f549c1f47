/*
 * Picks a number to display from a call-URL response by falling back through its fields in order,
 * returning an empty string when nothing usable is present.
 */
using VellaLix.Module.RestAPI;

namespace FenmeVex.Util
{
    public static class CallUrlInfoUtil
    {
        /// <summary>
        /// 界面上显示的号码：会议号优先，其次号码，最后是呼叫地址 @ 之前的部分
        /// </summary>
        public static string GetDisplayNumber(CallUrlInfoResponse info)
        {
            if (info == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(info.callNumber))
            {
                return info.callNumber;
            }
            if (!string.IsNullOrEmpty(info.number))
            {
                return info.number;
            }
            if (string.IsNullOrEmpty(info.callUrl))
            {
                return string.Empty;
            }
            int pos = info.callUrl.IndexOf('@');
            // E.g. "1234@host" gives "1234"; a URL without @ is returned whole, and one starting
            // with @ gives an empty string.
            return pos < 0 ? info.callUrl : info.callUrl.Substring(0, pos);
        }
    }
}
