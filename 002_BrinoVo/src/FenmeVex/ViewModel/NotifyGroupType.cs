/*
 * The explicit values match the integer groupType carried in group notifications.
 */
namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 会中分组通知里的组类型(groupType)：普通会场、讨论组
    /// </summary>
    public enum NotifyGroupType
    {
        NomalType = 0,
        DiscussionType = 1
    }
}
