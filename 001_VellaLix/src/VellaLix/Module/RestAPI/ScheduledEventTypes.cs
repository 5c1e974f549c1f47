namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// 日程的类型 (ScheduledEvent.type): 会议 / 直播
    /// </summary>
    public enum ScheduledEventTypes
    {
        ScheduledEvent_Conference = 0,
        ScheduledEventType_Live = 1
    }
}
