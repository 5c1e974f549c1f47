/*
 * Closes the meeting management window when an invite notification arrives while the current call
 * is not in the VERIFIED state. Notifications are handled on the dispatcher, and the handler
 * closes the embedded web content before closing the window itself.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using Newtonsoft.Json;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.View;
using FenmeVex.View.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Service.RestAPI.Rx;
using System.Reactive.Linq;
using UICommons.Utils;
using WinXYSDK;

namespace FenmeVex.ViewModel.Call.MgmtInteract
{
    public class MeetingManagerViewModel : XyBaseWindowViewModel<MeetingMgrView>
    {
        public MeetingManagerViewModel(MeetingMgrView view) : base(view)
        {
            CallService.GetService().InviteCallNotifyEventObs.ObserveOnDispatcher().XySubscribe(OnInviteCallNotify);
        }

        private void OnInviteCallNotify(InviteCallNotifyEventArgs args)
        {
            if (CallService.GetService().CurrentCallState != CallStateManaged.VERIFIED)
            {
                view.CloseMeetingMgrWeb();
                view.Close();
            }
        }
    }
}
