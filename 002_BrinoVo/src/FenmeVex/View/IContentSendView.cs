namespace FenmeVex.View
{
    /// <summary>
    /// 发送双流(共享内容)时的工具栏窗口
    /// </summary>
    public interface IContentSendView : IBaseWindowView
    {
    }
}
