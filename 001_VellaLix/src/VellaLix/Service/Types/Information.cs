using System;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// 会中点对点消息 (sendInformation / onInformation 的 json), type 取 InformationType 的值,
    /// name 是 base64 的显示名, startTime 是毫秒时间戳.
    /// </summary>
    public class Information
    {
        public String name;
        public String type;
        public String startTime;
        public String uri;
    }
}
