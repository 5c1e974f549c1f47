/*
 * Dial-pad window: each key button's text is added to the digits shown on screen and sent as one
 * DTMF key on the current call.
 */
using System.Windows;
using System.Windows.Controls;
using FenmeVex.ViewModel.Data;
using log4net;
using UICommons.Base;
using VellaLix.Service;

namespace FenmeVex.View
{
    /// <summary>
    /// 会中拨号盘(DTMF)：按键发给当前通话的对端
    /// </summary>
    public partial class DTMFWindow : OWindow
    {
        private static ILog log = LogManager.GetLogger("DTMFWindow");

        public DTMFWindow()
        {
            InitializeComponent();
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            // Reads OriginalSource so one handler can serve all key buttons; any source whose
            // content is not a non-empty string is ignored.
            Button button = e.OriginalSource as Button;
            string key = button?.Content as string;
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            DialedTb.Text += key;
            string peerUri = CallService.GetService().ActiveCallSession?.mCallInfoManaged?.remoteURI;
            log.Info("dialDtmf: " + key);
            NemoServiceFactory.getNemoService()?.dialDtmf(CallService.GetService().CallIndex, peerUri, key);
        }
    }
}
