/*
 * Plain data holders with public fields and no behaviour: ScheduleMeetingResult pairs a
 * ScheduleResult (status flag, error code, creation-permission flag and a MeetingInfo with number,
 * id and title) with a ShareInfo carrying the number, password, links and organiser details.
 */
namespace FenmeVex.OutlookPlugin.Beans
{
    public class ScheduleMeetingResult
    {
        public ScheduleResult meeting;
        public ShareInfo shareInfo;
    }

    public class ScheduleResult
    {
        public bool status;
        public int errorCode;
        public MeetingInfo data;
        public bool createPermission;
    }

    public class MeetingInfo
    {
        public string number;
        public string scheduledMeetingId;
        public string title;
    }

    public class ShareInfo
    {
        public string number;
        public string password;
        public string shareUrl;
        public string inviteUrl;
        public string invokSchema;
        public string displayName;
        public string linkNumber;
        public string pstnNumber;
        public string voiceNumber;
        public string userName;
        public string userAvatar;
        public string userProfileId;
    }
}
