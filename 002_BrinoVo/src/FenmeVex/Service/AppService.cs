/*
 * Keeps the launch URL given to OnReceiveLink only when it begins with one of two scheme prefixes,
 * and parses it into a LinkStart. Every predicate reads that parsed Link and returns false while
 * it is null, so OnReceiveLink has to run first. SchemeCall raises an observable event with the
 * current Link, then on the UI thread, during a logged-in meeting, either asks the user to confirm
 * joining or clears the meeting flag.
 */
using log4net;
using FenmeVex.Common;
using FenmeVex.View;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using FenmeVex.Locator;
using VellaLix.Module;
using VellaLix.Service;
using VellaLix.Service.RestAPI;
using VellaLix.Utils;
using System;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows;


namespace FenmeVex.Service
{
    public class AppService
    {
        /// <summary>
        /// Public mutable field that starts at Login; this class only initializes it.
        /// </summary>
        public ClientWindowState ClientWindowStatus = ClientWindowState.Login;
        private static readonly ILog Log = LogManager.GetLogger("AppService");
        private static readonly Lazy<AppService> Lazy = new Lazy<AppService>(() => new AppService());

        private const string TorreRaPub = "torrera-obnenia";
        private const string TorreRaPri = "torrera-private-obnenia";

        public static AppService GetService()
        {
            return Lazy.Value;
        }

        public string LinkUrl { get; private set; }
        public LinkStart Link { get; private set; }

        private AppService()
        {
        }

        public void OnReceiveLink(string url)
        {
            // The prefix test is case-sensitive. A rejected URL leaves the earlier LinkUrl and
            // Link unchanged, so the predicates keep answering for the last valid link.
            if (string.IsNullOrEmpty(url) || (!url.StartsWith(TorreRaPub) && !url.StartsWith(TorreRaPri)))
            {
                Log.Warn("url is invalid:" + url);
                return;
            }
            LinkUrl = url;
            Link = LinkStart.ParseLinkUrl(url);
        }

        /// <summary>
        /// Same prefix test as OnReceiveLink without storing anything; null gives false.
        /// </summary>
        public bool IsTorreRa(string url)
        {
            return url != null &&
                  (url.StartsWith(TorreRaPub) || url.StartsWith(TorreRaPri));
        }

        public bool IsLinkHasParams() => Link != null && !string.IsNullOrEmpty(Link.Query);

        //PUB：发布端
        public bool IsPubLink() => Link != null && TorreRaPub == Link.Scheme;

        /// <summary>
        /// string.Compare with ignoreCase true returns 0 for equal text in any casing, and also
        /// when both arguments are null.
        /// </summary>
        public bool IsStringEqualCasInsensescies(string strOne, string strTwo) => string.Compare(strOne, strTwo, true) == 0;

        //PRI：独立客户端
        public bool IsPriLink() => Link != null && IsStringEqualCasInsensescies(TorreRaPri, Link.Scheme);

        //判断是否为加入会议链接
        public bool IsJoinMeetingLink() => Link != null && IsStringEqualCasInsensescies("joinMeeting", Link.Host);
        //发布端 加入会议链接
        public bool IsPubJoinMeetingLink() => Link != null && TorreRaPub == Link.Scheme && IsStringEqualCasInsensescies("joinMeeting", Link.Host);
        //独立客户端 加入会议链接
        public bool IsPriJoinMeetingLink() => Link != null && TorreRaPri == Link.Scheme && IsStringEqualCasInsensescies("joinMeeting", Link.Host);

        //外部认证启动认证链接
        public bool IsThirdAuthLink() => Link != null && TorreRaPub == Link.Scheme && IsStringEqualCasInsensescies("thridAuth", Link.Host);

        //是否为outlook邮件会议链接
        public bool IsOutlookLink() => Link != null && IsStringEqualCasInsensescies(TorreRaPub, Link.Scheme) && IsStringEqualCasInsensescies("OutlookAddin", Link.Host);

        public bool IsWxWorkLink() => Link != null && IsStringEqualCasInsensescies(TorreRaPub, Link.Scheme) && IsStringEqualCasInsensescies("wxworklocal", Link.Host);
        //批注呼叫携带链接
        public bool IsAnnoCallLink() => Link != null && IsStringEqualCasInsensescies(TorreRaPub, Link.Scheme) && IsStringEqualCasInsensescies("annoCall", Link.Host);

        //Token 登录链接
        public bool IsTokenLogin() => Link != null
            && !string.IsNullOrEmpty(Link.LoginToken)
            && !string.IsNullOrEmpty(Link.LoginPath)
            && !string.IsNullOrEmpty(Link.LoginType)
            && Link.LoginType == "login" && string.IsNullOrEmpty(Link.Number);


        private event Action<LinkStart> SchemeCallEvent;
        /// <summary>
        /// Each subscription attaches its handler to the private event, and disposing it detaches
        /// the handler. With no subscribers, the ?.Invoke in SchemeCall does nothing.
        /// </summary>
        public IObservable<LinkStart> SchemeCallEventObservable => Observable.FromEvent<LinkStart>(action => SchemeCallEvent += action, action => SchemeCallEvent -= action);

        public void SchemeCall()
        {
            // Subscribers are invoked on the calling thread before the meeting check is handed to
            // the UI thread.
            SchemeCallEvent?.Invoke(Link);
           
            App.RunOnUIThread(() => {
                if (CallService.GetService().IsMeeting && AccountService.GetService().IsLoginSuccessed) {
                    var callSessionWindow = WindowHelper.FindWindow<CallSessionWindow>();
                    if (callSessionWindow != null && callSessionWindow.IsVisible)
                    {
                        var title = Res.GetString("JoinMeeting");
                        var message = Res.GetString("confirmJoinMeetingHint");
                        // Any answer other than OK returns without touching the meeting or login
                        // state.
                        if (MessageBoxResult.OK == CustomMessageBox.Show(title, message, callSessionWindow))
                        {
                            // AnonymousLogin is saved before CloseMeetingChatWindow and written
                            // back afterwards, so whatever value it had survives closing the chat
                            // window.
                            var tmpLogin = AccountService.GetService().AnonymousLogin;
                            CallService.GetService().EndCallForLinkJoinMeeting = true;
                            ViewModelLocator.Instance.CallSessionVM?.CloseMeetingChatWindow();
                            AccountService.GetService().AnonymousLogin = tmpLogin;

                        }
                        else
                            return;
                    }
                    else //if window is hidden, force quit for link input again
                    {
                        CallService.GetService().IsMeeting = false;                                                   
                    }
                }
             });
           
            
        }
    }
}
