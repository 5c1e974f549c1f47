namespace VellaLix.Proxy.Types
{
    /// <summary>
    /// 代理相关的结构定义; DatabaseMgr 以 using static 引入, 目前未用到其中成员
    /// </summary>
    public static class Structures
    {
    }
}
