/*
 * Payload shapes for notifications and friend entries. Content pairs a requestId with text.
 * UploadLogNotificationContent declares its own nested Content holding only requestId, and inside
 * that class this nested type hides the outer one.
 */
namespace VellaLix.Module.RestAPI
{
    public class Content
    {
        public string requestId;
        
        public string requestContent;
    }

    /// <summary>
    /// 上传日志通知实体
    /// </summary>
    public class UploadLogNotificationContent
    {
        public int subType;
        
        public Content content;
    
        /// <summary>
        /// 子类型
        /// </summary>
        public class Content
        {
            public string requestId;
        }
    }
    
    public class FriendInfo
    {
        public string friendid;
        public string displayname;
        public string profilepicture;
    }

}
