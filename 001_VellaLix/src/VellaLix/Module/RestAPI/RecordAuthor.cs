namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// authorize defaults to false and recordingUrl to null when the reply omits them.
    /// </summary>
    public class RecordAuthor
    {
        /// <summary>
        /// 是否可以开启录制 true：表示可以，false：不可以
        /// </summary>
        public bool authorize;

        /// <summary>
        /// url地址
        /// </summary>
        public string recordingUrl;
    }
}
