using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
	/// <summary>
	/// This interface represents a conference that has been scheduled.
    /// 冲突即时会议
	/// </summary>
	public class ConferenceConflictInfo
	{   
        /// <summary>
		/// 会议id
        /// </summary>
        public string meetingId{ get; set;}

        /// <summary>
		/// The Nemo number of this conference.
        /// 会议号
        /// </summary>
        public string meetingNumber { get; set;}

        /// <summary>
		/// Returns the subject of this conference.
        /// 会议标题
        /// </summary>
        public string displayName { get; set;}

        /// <summary>
        /// 主持人id
        /// </summary>
        public string adminUserId { get; set;}

        /// <summary>
        /// 一天内是否有效
        ///true 一天内；false 一天后退会
        /// </summary>
        public string permanent { get; set; }

    }
}
