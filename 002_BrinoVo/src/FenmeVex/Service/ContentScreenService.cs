namespace FenmeVex.Service
{
    /// <summary>
    /// BaseCallWindow 以 using static 引入的内容共享服务; 日志用 BaseCallWindow 自己的 log
    /// </summary>
    public static class ContentScreenService
    {
    }
}
