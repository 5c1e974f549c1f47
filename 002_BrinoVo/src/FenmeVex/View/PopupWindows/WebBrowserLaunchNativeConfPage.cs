/*
 * Holds only a delegate type for a callback that receives the text of a prompt to show.
 */
namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// 发起会议页的提示回调类型：OShareWindow（分享会议窗口的基类）留着一个这种回调（Prompt），用来弹出提示文字
    /// </summary>
    public static class WebBrowserLaunchNativeConfPage
    {
        public delegate void PromptPopupNotify(string content);
    }
}
