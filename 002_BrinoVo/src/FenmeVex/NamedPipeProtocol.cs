/*
 * Defines the message exchanged with the add-in as three string fields that default to empty
 * rather than null, plus the subtype names listed in MessageType.
 */
namespace FenmeVex
{
    /// <summary>
    /// 与 Outlook 插件之间的消息（JSON）
    /// </summary>
    public class NamedPipeProtocol
    {
        public string type { get; set; } = string.Empty;
        public string subtype { get; set; } = string.Empty;
        public string data { get; set; } = string.Empty;
    }

    /// <summary>
    /// Outlook 插件消息的 subtype
    /// </summary>
    public static class MessageType
    {
        public const string GetShareInfo = "GetShareInfo";
        public const string CreateMeeting = "CreateMeeting";
        public const string CancelMeeting = "CancelMeeting";
        public const string StartMeeting = "StartMeeting";
    }
}
