/*
 * Plain data shapes for meeting reminder settings and waiting-room state, plus string constants
 * for watermark modes, special numbers and scheme and host words. Every constant is a compile-time
 * string, so callers compare text rather than numbers.
 */
namespace FenmeVex.ViewModel
{
    public class ReminderConfig
    {
        /// <summary>
        /// Typed as a plain string rather than as the ConfAuxProperties class below, so nothing
        /// here links the two.
        /// </summary>
        public string confAuxProperties { get; set; }
        public waitingRoomProp waitingRoomProps { get; set; }
    }

    public class ConfAuxProperties
    {
        public string forceVideoOn { get; set; }

        public string inoutReminder { get; set; }

        public string watermark { get; set; }
    }

    /// <summary>
    /// Values are strings, so they can be compared directly with the string watermark property of
    /// ConfAuxProperties.
    /// </summary>
    public class WatermarkType
    {
        /// <summary>
        /// 未开启
        /// </summary>
        public const string NotOpen = "0";
        /// <summary>
        /// 明水印
        /// </summary>
        public const string Apparent = "1";
        /// <summary>
        /// 暗水印
        /// </summary>
        public const string Concealed = "2";
        /// <summary>
        /// 明+暗
        /// </summary>
        public const string ApparentConcealed = "3";
    }

    public class SpecialNumber
    {
        public const string Service188 = "188188";
        public const string Service288 = "288288";
        public const string Service400100 = "400100";
    }

    public class H5Constant
    {
        /// <summary>
        /// Constants are grouped: a Scheme value followed by the host words listed under it.
        /// </summary>
        public const string SchemeObnerexClose = "obnerex-close";
        public const string HostSubmitEvaluation = "submitEvaluation";
        public const string HostSubmitAnswer = "submitAnswer";
        public const string HostNotSubmitAnswer = "noSubmitAnswer";
        public const string HostClosePublicAnswer = "closepublishanswe";

        public const string SchemeTorrera = "torrera";
        public const string HostTypeCall = "call";
        public const string HostCallUserRoom = "calluserroom";
        public const string HostAudioCall = "audiocall";
        public const string HostLog = "log";
        public const string HostHostMeeting = "hostmeeting";
        public const string ToMeetingDetail = "tomeetingdetail";
    }

    public class waitingRoomProp
    {
        public string reason { get; set; }
        /// <summary>
        /// A plain int with no named states defined here.
        /// </summary>
        public int waitingState { get; set; }
    }
}
