/*
 * Drives application start-up and shutdown. Start-up hands any launch link to AppService, opens
 * the local TCP channel, runs data migration and language setup before the engine is created with
 * AppUIState as its callback sink, then fires the network-time and latest-version requests and
 * finally routes the launch link by kind. Exit shuts the engine down, closes the socket and
 * removes the notify icon. RunOnUIThread and ShowToast let other code marshal work onto the
 * dispatcher and show a toast on an open IMainView window.
 */
using FenmeVex.Common;
using FenmeVex.Service;
using FenmeVex.View;
using FenmeVex.View.PopupWindows.Dialog;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel.Data;
using log4net;
using System;
using System.Linq;
using System.Windows;
using VellaLix.Service;
using VellaLix.Service.Types;

namespace FenmeVex
{
    /// <summary>
    /// 程序入口: 按各模块的要求依次启动, 退出时关闭引擎
    /// </summary>
    public partial class App : Application
    {
        private static ILog log = LogManager.GetLogger("App");

        protected override void OnStartup(StartupEventArgs e)
        {
            // The argument search below passes null to OnReceiveLink when no argument is
            // recognised as a link.
            base.OnStartup(e);

            // 启动链接 (torrera-obnenia://...) 与 Outlook 插件的本地通道
            AppService.GetService().OnReceiveLink(e.Args.FirstOrDefault(arg => AppService.GetService().IsTorreRa(arg)));
            TcpSocket.GetInstance().Init(true, 10001);

            // 数据库迁移须在引擎打开数据库之前
            UpdateService.GetService().CheckUpdate();
            LanguageService.GetService().InitLanguageConfig();

            // AppUIState 接收引擎的全部回调
            NemoServiceFactory.createNemoService(AppUIState.getIntance(), AppPathUtils.GetAppDataPath(), false, WinDeviceType.PC_CLIENT);
            // s_IsPub is the inverse of the private-cloud switch, so with that switch false it is
            // true.
            AppUtils.s_IsPub = !VellaLix.Utils.Common.VersionUtil.IsPrivateCloudVersion();
            AppUIState.getIntance().init();

            AppUIState.getIntance().IsOutlookAddin = AppService.GetService().IsOutlookLink();

            // init 读出登录历史后 (onDBGetLoginUserListResult) 查询区域域名, 之后打开登录窗口;
            // 版本检查的结果 (onRestUpgradeEvent) 决定升级提示与自动登录
            NetworkService.GetService().RestCheckWssTime();
            UpgradeService.GetService().RestGetLatestVersion("desktop_pc");

            // Dispatched last, after the engine and AppUIState are initialised, because each
            // branch calls into AppUIState.
            DispatchStartLink();
        }

        /// <summary>
        /// 按启动链接的种类交给相应的处理: 入会、token 登录、第三方认证、批注呼叫
        /// </summary>
        private void DispatchStartLink()
        {
            // Branches are tested in order and only the first match runs; a link of none of the
            // four kinds is only logged.
            AppService service = AppService.GetService();
            string url = service.LinkUrl;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            // Only the link's host goes to the log, not the whole link.
            log.Info("start link: " + service.Link.Host);
            if (service.IsTokenLogin())
            {
                string baseUrl;
                // ParseUrl splits the link into query parameters, kept on AccountService for the
                // token login, and a base URL that is discarded here.
                AccountService.GetService().NameValueCollection = AppUtils.ParseUrl(url, out baseUrl);
                AppUIState.getIntance().LinkTokenLoginStart(url);
            }
            else if (service.IsJoinMeetingLink() || service.IsWxWorkLink())
            {
                // 启动时尚未登录: 以匿名方式入会
                AppUIState.getIntance().SchemeCall(url, service.IsPubLink(), !AccountService.GetService().IsLoginSuccessed);
            }
            else if (service.IsThirdAuthLink())
            {
                // The null-conditional skips the third-party login when no login window exists
                // yet.
                AppUIState.getIntance().LoginWindow?.ThirdAuthLoginCall();
            }
            else if (service.IsAnnoCallLink())
            {
                AppUIState.getIntance().AnonymousCallNotify(url);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            log.Info("App exit");
            // The ?. skips engine shutdown when no engine exists.
            NemoServiceFactory.getNemoService()?.shutdown();
            TcpSocket.GetInstance().UnInit();
            AppUIState.getIntance().NotifyIconDelete();
            base.OnExit(e);
        }

        public static void RunOnUIThread(Action action)
        {
            // Runs inline when already on the UI thread, so the action has finished on return;
            // otherwise BeginInvoke queues it and returns at once, so callers cannot rely on it
            // having run.
            if (Current.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Current.Dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// 在当前主界面上显示提示
        /// </summary>
        public static void ShowToast(string message, long time)
        {
            RunOnUIThread(() =>
            {
                // Only the first open window implementing IMainView gets the toast; with none open
                // the message is dropped, and time is passed through unchanged.
                IMainView mainView = Current.Windows.OfType<IMainView>().FirstOrDefault();
                mainView?.ShowToast(message, ToastLocation.Center, time);
            });
        }
    }
}
