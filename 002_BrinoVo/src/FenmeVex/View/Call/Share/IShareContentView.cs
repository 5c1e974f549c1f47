namespace FenmeVex.View.Call.Share
{
    /// <summary>
    /// 选择共享内容的窗口
    /// </summary>
    public interface IShareContentView : IBaseWindowView
    {
    }
}
