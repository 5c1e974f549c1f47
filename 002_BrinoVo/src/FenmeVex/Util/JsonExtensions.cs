/*
 * Lets any object be serialized as obj.toJson(), delegating to JsonUtil.toJson.
 */
using VellaLix.Utils.Common;

namespace FenmeVex.Util
{
    public static class JsonExtensions
    {
        /// <summary>
        /// 日志里打印对象用
        /// </summary>
        public static string toJson(this object obj)
        {
            return JsonUtil.toJson(obj);
        }
    }
}
