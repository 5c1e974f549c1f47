/*
 * Declares a single member, which takes the value 0.
 */
namespace VellaLix.Service.Types
{
    /// <summary>
    /// 监控布局中每一路的状态
    /// </summary>
    public enum SurveillanceStatus
    {
        SURVEILLANCE_STATUS_STREAM_RECEIVED
    }
}
