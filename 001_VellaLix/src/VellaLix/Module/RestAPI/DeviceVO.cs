/*
 * Gives codes for the kinds of meeting-room call and for the device changes listed, from removal
 * to avatar or name edits.
 */
namespace VellaLix.Module.RestAPI
{
    public enum CallInfoType
    {
        NORMAL     = 0,          //会议室普通呼叫
        ANONYMOUS  = 1,          //会议室匿名呼叫
        INCOMING   = 2,          //会议室主动来电呼叫
        PAIRQUERY  = 3,          //配对应答类型
    }
    public enum DeviceUpdateOp
    {
        DEVICE_REMOVED,
        DEVICE_MODIFY_AVTAR,
        DEVICE_MODIFY_NAME,
        /// <summary>
        /// The members have implicit values 0 to 3, so this last member is 3.
        /// </summary>
        DEVICE_MODIFY_MAX
    }
}
