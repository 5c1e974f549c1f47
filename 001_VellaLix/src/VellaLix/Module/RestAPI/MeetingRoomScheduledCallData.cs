/*
 * String flags for scheduled calls, plus one constant reason string to compare against.
 */
namespace VellaLix.Module.RestAPI
{
    public class MeetingRoomScheduledCallData
    {
        public const string ReasonMeetingApprove = "meetingApprove";
        
        public string onlyScheduledCall { get; set; }
    
        public string disableUserUpdateOnlyScheduledCall { get; set; }
    
        public string disableUserUpdateOSCReason { get; set; }
    }
}
