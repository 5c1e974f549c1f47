namespace FenmeVex.View
{
    /// <summary>
    /// 持有窗口 view 的 view model
    /// </summary>
    public interface XyWindowViewModel<T> where T : IBaseWindowView
    {
    }
}
