/*
 * Hosts the chat web page in a WebBrowser whose script object forwards the page's calls to this
 * window through IScriptInterOp. The page reports new messages as JSON text, which messageFromH5
 * parses and raises again as ShowMsgInfo. IsAlive can hide the window while the page keeps
 * running.
 */
using System;
using System.Windows;
using log4net;
using Newtonsoft.Json.Linq;
using UICommons.Base;

namespace FenmeVex.View
{
    /// <summary>
    /// 会中聊天：承载 H5 的 IM 页面；页面通过 window.external.messageFromH5 报告新消息，窗口转成 ShowMsgInfo
    /// </summary>
    public partial class MeetingChatWindow : OWindow, IScriptInterOp
    {
        private static ILog log = LogManager.GetLogger("MeetingChatWindow");

        /// <summary>
        /// 新消息：发送者、接收者、内容、未读数
        /// </summary>
        public event Action<string, string, string, int> ShowMsgInfo;

        private bool mIsAlive;

        /// <summary>
        /// 窗口是否处于被用户打开查看的状态(此时不再弹出消息提示)：设为 true 显示窗口，false 隐藏(页面留在后台接收消息)
        /// </summary>
        public bool IsAlive
        {
            get { return mIsAlive; }
            set
            {
                mIsAlive = value;
                // Hidden rather than closed, so the window and its page stay alive.
                Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// 第一次显示前的可见性变化不算用户操作
        /// </summary>
        public bool FirstInvoke { get; private set; } = true;

        public MeetingChatWindow(string url)
        {
            InitializeComponent();
            ChatWebBrowser.ObjectForScripting = new ScrpitAccess { InterOp = this };
            // Deferred through the dispatcher, so other handlers of the first visibility change
            // still read FirstInvoke as true.
            IsVisibleChanged += (s, e) => Dispatcher.BeginInvoke(new Action(() => FirstInvoke = false));
            try
            {
                // A malformed URL throws from the Uri constructor; it is logged, and the window
                // stays without a page.
                ChatWebBrowser.Navigate(new Uri(url));
            }
            catch (Exception e)
            {
                log.Error("navigate IM page failed: " + e.Message);
            }
        }

        public void PrintLog(object logStr)
        {
            log.Info("H5: " + logStr);
        }

        /// <summary>
        /// Part of IScriptInterOp; this window ignores the call.
        /// </summary>
        public void ScheduleMeetingResult(string dataStr)
        {
        }

        public void messageFromH5(string msg)
        {
            try
            {
                JObject obj = JObject.Parse(msg);
                string content = (string)obj["content"];
                if (content == null)
                {
                    return;
                }
                // Example: {"content":"hi","sender":"a"} raises ("a", null, "hi", 0), because a
                // missing field reads as null and a missing msgCount becomes 0. A message without
                // content raises nothing, and invalid JSON is only logged.
                ShowMsgInfo?.Invoke((string)obj["sender"], (string)obj["receiver"], content, (int?)obj["msgCount"] ?? 0);
            }
            catch (Exception e)
            {
                log.Error("messageFromH5: " + e.Message);
            }
        }
    }
}
