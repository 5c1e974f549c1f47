/*
 * Backs an incoming-call window by exposing the caller device's image and name and a command that
 * rejects the ringing call. Rejection goes through CallService, and the shared IncomingCallSession
 * is cleared afterwards in every case.
 */
using GalaSoft.MvvmLight.Command;
using log4net;
using Newtonsoft.Json;
using FenmeVex;
using FenmeVex.Service;
using FenmeVex.Service.Data;
using FenmeVex.Util;
using FenmeVex.View;
using FenmeVex.View.Call;
using FenmeVex.ViewModel.Data;
using VellaLix.Module.RestAPI;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Utils.Common;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using UICommons.Utils;
using WinXYSDK;

namespace FenmeVex.ViewModel.Main.Conf
{
    public class IncomingCallWindowViewModel : XyBaseViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(IncomingCallWindowViewModel).Name);

        private BitmapImage mIncomingDeviceImage = View.Utils.Res.GetBitmapImage("imageDefaulContact104");
        private string mIncomingDeviceName = string.Empty;

        public ICommand DropIncomingCall
        {
            // A new RelayCommand is built on every read of this property.
            get => new RelayCommand(DropIncomingCallExecute);
        }

        public void DropIncomingCallExecute()
        {
            Log.Info("DropIncomingCallExecute");
            var incomingCallSession = CallService.GetService().IncomingCallSession;
            // Both a missing session and index -1 fall to the warning; any other index, 0
            // included, is rejected.
            if (incomingCallSession != null && incomingCallSession.mCallIndex != -1)
            {
                string includeName = string.Empty;
                var JsonObject = JsonUtil.toAnonymousObject(CallService.GetService().IncomingCallSession.mCallInfoManaged?.commonStr, new { displayNum = "" });
                if (JsonObject != null)
                {
                    includeName = JsonObject.displayNum;
                }
                CallService.GetService().RejectIncomingCall(CallService.GetService().IncomingCallSession);
            }
            else
            {
                Log.Warn("DropIncomingCallExecute invalid callIndex ");
            }
            // Cleared whether or not a reject was sent, so later reads of IncomingCallSession find
            // no session.
            CallService.GetService().IncomingCallSession = null;
        }

        public BitmapImage IncomingDeviceImage
        {
            get { return mIncomingDeviceImage; }
            set
            {
                // A null image is ignored, keeping the default contact image or the last one set.
                if (value != null)
                {
                    mIncomingDeviceImage = value;
                    RaisePropertyChanged("IncomingDeviceImage");
                }
            }
        }

        public string IncomingDeviceName
        {
            get { return mIncomingDeviceName; }
            set
            {
                // Null is ignored, so the name starts and stays non-null; an empty string is
                // accepted.
                if (value != null)
                {
                    mIncomingDeviceName = value;
                    RaisePropertyChanged("IncomingDeviceName");
                }
            }
        }
    }
}
