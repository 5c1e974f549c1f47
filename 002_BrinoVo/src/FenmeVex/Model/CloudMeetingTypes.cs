namespace FenmeVex.Model
{
    /// <summary>
    /// 云会议室允许入会范围（CloudMeetingRoom.configs.allowCallScope 的取值，CloudMeetingViewModel.InitAllowCallModeList 按 1/2/其它 读回）
    /// </summary>
    public enum CallScopeType
    {
        ALL = 1,
        ENTERPRISE_BOOK = 2,
        REGISTERED_USER = 3
    }

    /// <summary>
    /// 云会议室资源类型（CloudMeetingResource.type）：固定会议室 / 云会议室
    /// </summary>
    public enum MeetingType
    {
        FIXED = 1,
        CLOUD = 2
    }
}
