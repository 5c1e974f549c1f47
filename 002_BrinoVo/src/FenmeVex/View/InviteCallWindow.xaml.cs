/*
 * Invite window bound to a view model passed in by the caller. One button copies the displayed
 * share link to the clipboard; the other adds the typed number, trimmed, as a callee of the
 * current call and closes the window.
 */
using System.ComponentModel;
using System.Windows;
using FenmeVex.ViewModel.Data;
using log4net;
using UICommons.Base;
using VellaLix.Service.Types;

namespace FenmeVex.View
{
    /// <summary>
    /// 会中邀请：复制会议链接(ShareConfInfoModel.ShareUrl)，或输入号码把对方加入当前通话
    /// </summary>
    public partial class InviteCallWindow : OWindow
    {
        private static ILog log = LogManager.GetLogger("InviteCallWindow");

        public InviteCallWindow(INotifyPropertyChanged viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void CopyLinkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ShareUrlTb.Text))
            {
                // Cleared first so that only the link text is left on the clipboard; nothing
                // happens when the link is empty.
                Clipboard.Clear();
                Clipboard.SetDataObject(ShareUrlTb.Text);
            }
        }

        private void InviteBtn_Click(object sender, RoutedEventArgs e)
        {
            // Input made only of whitespace trims to empty and is ignored, and the window stays
            // open.
            string number = CalleeNumberTb.Text.Trim();
            if (string.IsNullOrEmpty(number))
            {
                return;
            }
            log.Info("invite callee");
            AddOtherCalleeInfo info = new AddOtherCalleeInfo
            {
                call_index = CallService.GetService().CallIndex,
                call_added_uris = new[] { new CalleeInfo { uri = number } }
            };
            CallService.GetService().AddOtherCallee(info);
            Close();
        }
    }
}
