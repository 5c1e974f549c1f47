namespace FenmeVex
{
    /// <summary>
    /// Outlook 插件与客户端之间（TcpSocket）的一条消息，JSON：type（来源，如 TorreraOutlookPlugin / exit）、subtype（MessageType）、data
    /// </summary>
    public class NamedPipeProtocol
    {
        public string type { get; set; }
        public string subtype { get; set; }
        public string data { get; set; }
    }

    /// <summary>
    /// Outlook 插件消息的 subtype
    /// </summary>
    public static class MessageType
    {
        public const string GetShareInfo = "getShareInfo";
        public const string CreateMeeting = "createMeeting";
        public const string CancelMeeting = "cancelMeeting";
        public const string StartMeeting = "startMeeting";
    }
}
