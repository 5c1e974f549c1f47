/*
 * Holds string constants for the notification protocol: short id prefixes, the event type names
 * that arrive in an event's type field, and the JSON key names of a notification record such as
 * the sample in the comment before the class. Because each value is a const, it is copied into the
 * code that uses it at compile time, so changing a value means rebuilding every assembly that
 * references it. NotificationMgr dispatches by comparing incoming type strings against the nested
 * Type constants with exact, case-sensitive matching.
 */
using System;
using VellaLix.Service.Types;

namespace VellaLix.Module.RestAPI
{
    // {"actionText":"friend request.","content":{"message":"aaaa","nemoId":178422,"requesterDisplayName":"aaaaaa","requesterProfilePic":""},
    // "deviceId":146,"id":"1","needSysNotify":"1","picture":"/Img/FriendPictures/20140218_15137.png","readStatus":"1","timestamp":1392174135,"type":"FRIEND_REQ","userId":15137}

    // {"nemoId":178422,"requesterProfilePic":"","timestamp":1392280120,"requesterDisplayName":"aaaaaa"},"timestamp":1392280120}

    public class NotificationDefs
    {

        /// <summary>
        /// The four PREFIX values are distinct two-character strings ending in an underscore, so
        /// none of them is a prefix of another.
        /// </summary>
        public const String PREFIX_FRIEND_REQ = "f_";

        /// <summary>
        /// 设备请求加我为朋友
        /// </summary>
        public const String PREFIX_NEMO_REQ = "n_";
        public const String PREFIX_FRIEND_INVITE = "i_";
        public const String PREFIX_MEMBER_REQ = "m_";
        /// <summary>
        /// Wire names of event types, grouped in a sealed class that holds only consts.
        /// NotificationMgr compares info.type against these values, and for the vote constants it
        /// also compares info.action.
        /// </summary>
        public sealed class Type
		{
		    public const String FRIEND_REQ = "FRIEND_REQ";
		    public const String FRIEND_NEW = "FRIEND_NEW";
		    public const String FRIEND_REQ_FINISHED = "FRIEND_REQ_FINISHED";

            public const String MEMBER_REQ_FINISHED = "MEMBER_REQ_FINISHED";

		    public const String FRIEND_REMOVED = "FRIEND_REMOVED";
		    
		    public const String FRIEND_UPDATED = "FRIEND_UPDATED";
            public const String DEVICE_ADDED = "DEVICE_ADDED";
            public const String DEVICE_REMOVED = "DEVICE_REMOVED";
            public const String DEVICE_PRESENCE = "DEVICE_PRESENCE";
            public const String VOD_NEW = "VOD_NEW";
            public const String VOD_STORAGE_SPACE = "VOD_STORAGE_SPACE";
            public const String METADATA_READY = "METADATA_READY";
            public const String MP4_FILE_READY = "MP4_FILE_READY";
            /// <summary>
            /// NEMO_CIRCLE_CHANGE, YOU_ENTER_A_CIRCLE and YOU_EXIT_A_CIRCLE, like DEVICE_ADDED,
            /// only mark the device list for a refetch in NotificationMgr, and that refetch runs at
            /// most once per batch.
            /// </summary>
            public const String NEMO_CIRCLE_CHANGE = "NEMO_CIRCLE_CHANGE";
            public const String YOU_EXIT_A_CIRCLE = "YOU_EXIT_A_CIRCLE";
            public const String YOU_ENTER_A_CIRCLE = "YOU_ENTER_A_CIRCLE";
            public const String NEMO_CHANGED = "NEMO_CHANGED";
            public const String VOD_METADATA_REMOVED = "VOD_METADATA_REMOVED";
            /// <summary>
            /// 设备请求加我为朋友
            /// </summary>
            public const String NEMO_REQ = "NEMO_REQ";
            public const String AUTHORITY_RULES_CHANGE = "AUTHORITY_RULES_CHANGE";
            public const String NEMO_REQ_FINISHED = "NEMO_REQ_FINISHED";

            public const String ADD_RECORD_TO_ALBUM = "ADD_RECORD_TO_ALBUM";
            public const String ADD_FAVORITE_VOD = "ADD_FAVORITE_VOD";
            public const String REMOVE_FAVORITE_VOD = "REMOVE_FAVORITE_VOD";
            public const String DELETE_RECORD_FROM_ALBUM = "DELETE_RECORD_FROM_ALBUM";

            public const String CHANGE_NEMO_CONFIG = "CHANGE_NEMO_CONFIG";
            public const String USER_CONFIG_CHANGE = "USER_CONFIG_CHANGE";
            public const String NEMO_NETTOOL_ADVICE = "NEMO_NETTOOL_ADVICE";
            public const String NEMO_AVATAR_CHANGED = "NEMO_AVATAR_CHANGED";

            /// <summary>
            /// NotificationMgr skips content decoding for this type and only sets the refresh bit
            /// for the cloud meeting list.
            /// </summary>
            public const String UPDATE_CLOUD_CONFERENCE = "UPDATE_CLOUD_CONFERENCE";

            /// <summary>
            /// In NotificationMgr the CREATED, UPDATED and DELETED triples for meetings and for
            /// events map to the Create, Update and Cancel operations.
            /// </summary>
            public const String SCHEDULED_MEETING_CREATED = "SCHEDULED_MEETING_CREATED";
            public const String SCHEDULED_MEETING_UPDATED = "SCHEDULED_MEETING_UPDATED";
            public const String SCHEDULED_MEETING_DELETED = "SCHEDULED_MEETING_DELETED";

            public const String SCHEDULED_EVENT_CREATED = "SCHEDULED_EVENT_CREATED";
            public const String SCHEDULED_EVENT_UPDATED = "SCHEDULED_EVENT_UPDATED";
            public const String SCHEDULED_EVENT_DELETED = "SCHEDULED_EVENT_DELETED";
            public const String DEVICE_CONFIG_CHANGED = "DEVICE_CONFIG_CHANGED";
            public const String NEMO_CIRCLE_REFRESH = "NEMO_CIRCLE_REFRESH";
            public const String VALIDATE_ENVNT_MAIL_SUCCESS = "VALIDATE_ENVNT_MAIL_SUCCESS";
            /// <summary>
            /// Matching uses the value SOFT_ENDPOINT_TIME, not the constant's name, so the name can
            /// change freely but the value must equal the incoming type text.
            /// </summary>
            public const String LICENSE_EXPDATE_UPDATE = "SOFT_ENDPOINT_TIME";
            public const String DEVICE_UIDISPLAY_CHANGED = "DEVICE_UIDISPLAY_CHANGED";
            public const String NEMO_SERVICE_CHANGE = "NEMO_SERVICE_CHANGE";

            public const String VOTE_SIGNATURE_STOP = "VOTE_SIGNATURE_STOP";
            public const String VOTE_SIGNATURE_START = "VOTE_SIGNATURE_START";
            /// <summary>
            /// Incoming types are matched character for character against these values, so a
            /// spelling must not be changed on this side alone.
            /// </summary>
            public const String VOTE_SIGNATURE_SACN_USER = "VOTE_SIGNATURE_SACN_USER";
            public const String RESULT_SHOW_CLOSE = "RESULT_SHOW_CLOSE";
            public const String BILL_DEVICE_ACCESS_CHANGE = "BILL_DEVICE_ACCESS_CHANGE";
            public const String VOTE_ANSWER_PUBLISH = "VOTE_ANSWER_PUBLISH";

            public const String LEAVE_ENTERPRISE = "LEAVE_ENTERPRISE";
            public const String ADDED_TO_ENTERPRISE = "ADDED_TO_ENTERPRISE";
            /// <summary>
            /// Start and stop share one handler in NotificationMgr, which passes true for start and
            /// false for stop.
            /// </summary>
            public const String INSPECTION_START = "INSPECTION_START";
            public const String INSPECTION_STOP = "INSPECTION_STOP";
            public const String USER_INFO_UPDATE = "USER_INFO_UPDATE";
            public const String UPLOAD_LOG = "UPLOAD_LOG";
		}

		/// <summary>
		/// Key names of a notification record. The keys id, readStatus, type, timestamp,
		/// actionText, content, picture and needSysNotify all appear in the sample record before
		/// the class.
		/// </summary>
		public const string ID_FIELD = "id";
		public const string READ_STATUS_FIELD = "readStatus";
		public const string TYPE_FIELD = "type";
		public const string TIMESTAMP_FIELD = "timestamp";
		public const string ACTION_TEXT_FIELD = "actionText";
        public const string DISPLAY_ACTION_BUTTON_FIELD = "displayActionButton";

        public const string NEED_SYS_NOTIFY_FIELD = "needSysNotify";
        public const string CONTENT_FIELD = "content";
        public const string PICTURE_FIELD = "picture";
        public const string REQUESTERUSERID_FIELD = "requesterUserId";
        public const string REQUESTEE_NEMO_DEVICE_ID_FIELD = "requesteeNemoDeviceId";
        
    }
}
