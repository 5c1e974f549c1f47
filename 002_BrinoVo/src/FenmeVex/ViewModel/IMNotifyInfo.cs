namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 会中 IM 通知的消息体(JSON)，ccs 为正在等待的客服
    /// </summary>
    public class IMNotifyInfo
    {
        public string[] ccs { get; set; }
    }
}
