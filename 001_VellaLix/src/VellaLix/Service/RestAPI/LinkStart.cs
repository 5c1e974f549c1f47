/*
 * Constants for building and matching the application's custom-scheme links. Each UriPrefix value
 * is a scheme, then "://", then a host, and each Key value names a query parameter such a link can
 * carry. Because they are const, they can be used in switch cases and attribute arguments.
 */
using VellaLix.Module.RestAPI;
using System.Web;

namespace VellaLix.Service.RestAPI
{
    public partial class LinkStart
    {
        #region private uri
        /// <summary>
        /// Two schemes share the host names; only joinMeeting also has a prefix under the private
        /// scheme.
        /// </summary>
        public const string XyScheme = "torrera";
        public const string XyPrivateScheme = "torrera-private";
        public const string SchemeHostHyphen = "://";
        public const string HostJoinMeeting = "joinMeeting";
        public const string HostWxwork = "wxworklocal";
        public const string HostThirdAuth = "thirdAuth";
        public const string HostAnnoCall = "annoCall";
        public const string HostOutlook = "OutlookAddin";
        public const string UriPrefixJoinMeeting = XyScheme + SchemeHostHyphen + HostJoinMeeting;
        public const string UriPrefixJoinMeetingPri = XyPrivateScheme + SchemeHostHyphen + HostJoinMeeting;
        public const string UriPrefixWxwork = XyScheme + SchemeHostHyphen + HostWxwork;
        public const string UriPrefixThirdAuth = XyScheme + SchemeHostHyphen + "thridAuth";
        public const string UriPrefixAnnoCall = XyScheme + SchemeHostHyphen + HostAnnoCall;
        public const string UriPrefixOutlook = XyScheme + SchemeHostHyphen + HostOutlook;
        public const string LoginTypeMeeting = "meeting";
        public const string LoginTypeLogin = "login";
        public const string KeyUserName = "username";
        public const string KeyUserPwd = "userpwd";
        public const string KeyNumber = "number";
        public const string KeyTopic = "topic";
        public const string KeyPwd = "pwd";
        public const string KeyDisplayName = "displayName";
        public const string KeyLoginType = "loginType";
        public const string KeyLoginPath = "loginPath";
        /// <summary>
        /// KeyLoginToken, KeyLoginPath, KeyLoginType, KeyAccessServer and KeyWithMcuDetect match
        /// the property names of LinkTokenLogin exactly, including case.
        /// </summary>
        public const string KeyLoginToken = "loginToken";
        public const string KeyAccessServer = "accessServer";
        public const string KeyAutoAudioMute = "autoAudioMute";
        public const string KeyAutoVideoMute = "autoVideoMute";
        public const string KeyQuitWhenCallFinish = "quitWhenCallFinish";
        public const string KeyWithMcuDetect = "withMcuDetect";
        public const string KeyParam = "param";
        #endregion
    }
}
