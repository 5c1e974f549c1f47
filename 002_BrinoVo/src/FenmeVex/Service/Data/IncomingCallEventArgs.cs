/*
 * Payload for an incoming call that pairs the SDK incoming-call info with its CallSession.
 * IsConfCall defaults to false.
 */
using System;
using WinXYSDK;

namespace FenmeVex.Service.Data
{

    public class IncomingCallEventArgs : EventArgs
    {
        #region Properties

        public IncomingCallInfoManaged CallInfo { get; set; }

        public CallSession CallSession { get; set; }

        public bool IsConfCall { get; set; } = false;

        #endregion
    }

}
