/*
 * Holds a securityKey and a set of page and service URL strings. Each field starts as an empty
 * string, so a value left out of the JSON reads as empty rather than null. An explicit JSON null
 * still overwrites that default.
 */
namespace VellaLix.Module.RestAPI
{
    public class Html5Urls
    {
        public string securityKey = string.Empty;

        public string participantControlUrl = string.Empty;

        public string meetingControlUrl = string.Empty;

        public string shareCenterUrl = string.Empty;

        public string liveListUrl = string.Empty;

        public string liveInfoUrl = string.Empty;

        public string liveHostUrl = string.Empty;

        public string pcScheduledMeetingUrl = string.Empty;

        public string pcEditScheduledMeetingUrl = string.Empty;

        public string pcJoinMeetingUrl = string.Empty;

        public string pcInviteMeetingUrl = string.Empty;

        public string pcHostMeetingUrl = string.Empty;

        public string pcEditLiveUrl = string.Empty;

        public string pcCalendarUrl = string.Empty;

        public string pcContactUrl = string.Empty;

        public string webServerUrl = string.Empty;

        public string dispatchUrl = string.Empty;

        public string pcMeetingDetailUrl = string.Empty;
    }
}
