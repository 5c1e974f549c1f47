namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// 呼出加入会议窗口按钮回复值
    /// </summary>
    public enum TipWindowResult
    {
        /// <summary>
        /// 取消
        /// </summary>
        RET_CLOSE,

        /// <summary>
        /// 确认， 查看二维码
        /// </summary>
        RET_CONFIRM
    };
}
