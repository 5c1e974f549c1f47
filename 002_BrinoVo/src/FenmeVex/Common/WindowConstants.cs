namespace FenmeVex.Common
{
    /// <summary>
    /// 窗口常量（AppUIState 以别名引入）
    /// </summary>
    public static class WindowConstants
    {
    }
}
