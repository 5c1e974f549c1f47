namespace FenmeVex.Model
{
    /// <summary>
    /// 云会议室资源的类型（CloudMeetingResource.type）：固定会场数 / 云会议
    /// </summary>
    public enum MeetingType
    {
        FIXED = 1,
        CLOUD = 2
    }
}
