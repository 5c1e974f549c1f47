namespace FenmeVex.Service
{
    /// <summary>
    /// 内容共享的发言权控制（BFCP）；目前只被 ScanQrCodeWindow 以 using static 引入，没有成员被调用
    /// </summary>
    public static class BFCPService
    {
    }
}
