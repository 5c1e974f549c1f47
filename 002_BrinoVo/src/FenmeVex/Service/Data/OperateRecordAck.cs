namespace FenmeVex.Service.Data
{
    /// <summary>
    /// SDK onOperateRecordAck 送来的 JSON：对录制操作（PAUSE_RECORD / RESUME_RECORD ...）的应答
    /// </summary>
    public class OperateRecordAck
    {
        public int callIndex { get; set; }
        public string operType { get; set; }
    }
}
