namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 服务端时间响应数据格式。
    /// </summary>
    public class WssTimeResponse
    {
        /// <summary>
        /// 服务端时间。
        /// </summary>
        public long time;
    }

    /// <summary>
    /// 屏保信息
    /// </summary>
    public class ScreenSaverResponse
    {
        /// <summary>
        /// 屏保图片列表
        /// </summary>
        /// <value>The images.</value>
        public string[] images;
    }
}
