/*
 * Maps the allowed call-in scopes to numeric codes 1 to 3.
 */
namespace FenmeVex.Model
{
    /// <summary>
    /// 云会议室允许呼入的范围（configs.allowCallScope）
    /// </summary>
    public enum CallScopeType
    {
        ALL = 1,
        ENTERPRISE_BOOK = 2,
        REGISTERED_USER = 3
    }
}
