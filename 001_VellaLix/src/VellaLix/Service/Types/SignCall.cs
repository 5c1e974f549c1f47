/*
 * Holds the data for a check-in: the sign-in request, the reply wrapper, and the reply's
 * attendance counts and time window.
 */
namespace VellaLix.Service.Types
{
    #region 签到

    public class SignVo
    {
        public string questionnaireId;
        public string deviceId;
        public string deviceType;
        public string sourceId;
        public string sourceType;
        public string sourceName;
        public int answerType;
        public string teamId;
        public string studentId;
        public string faceType;
        public bool lifeDetection;
        public string name;
        public string number;
        public string avatar;
    }

    /// <summary>
    /// data is a plain string, not a SignResponseData object, so any parsing into that type has to
    /// happen elsewhere.
    /// </summary>
    public class SignResponse
    {
        public string status;
        public string data;
    }

    public class SignResponseData
    {
        public string questionnaireId;
        public string conferenceNo;
        public string meetingId;
        public string status;
        public string open;
        public int invitedTotal;
        public int signedTotal;
        public int absentedTotal;
        /// <summary>
        /// timeStart and timeEnd are longs that start at 0, and nothing shown here fixes their
        /// unit.
        /// </summary>
        public long timeStart;
        public long timeEnd;
    }
    #endregion

}
