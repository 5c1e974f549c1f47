/*
 * Wraps one network test detail so a list can show it; ToString serializes the held object to JSON
 * on every call.
 */
using VellaLix.Utils.Common;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 网络测试的一条收/发明细（BwTestResultManaged.recvDetail / sendDetail 中的一项）
    /// </summary>
    public class NetTestResult
    {
        public object Detail { get; private set; }

        public NetTestResult(object detail)
        {
            Detail = detail;
        }

        public override string ToString()
        {
            return JsonUtil.toJson(Detail);
        }
    }
}
