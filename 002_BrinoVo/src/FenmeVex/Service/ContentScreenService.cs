using log4net;

namespace FenmeVex.Service
{
    /// <summary>
    /// 内容共享窗口的日志
    /// </summary>
    public static class ContentScreenService
    {
        public static readonly ILog log = LogManager.GetLogger("ContentScreenService");
    }
}
