/*
 * Event-argument payloads for call notifications: exception plus state-change info, an outgoing
 * message request, hold state, dual-stream state, encoder availability and speak requests. Each
 * class only carries public fields, with no logic or validation. Until the sender assigns them,
 * reference fields stay null, ints 0 and bools false.
 */
using System;
using WinXYSDK;

namespace FenmeVex.Service.Data
{

    public class CallExceptionEventArgs : EventArgs
    {
        #region Properties

        public CallExceptionInfoManaged ExceptionInfo;
        public CallStateChangedInfoManaged StateChangedInfo;
        #endregion
    }

    public class CallMsgSendRequestEventArgs : EventArgs
    {
        #region Properties
        public byte[] Info;
        public bool IsSurv;
        #endregion
    }

    public class HoldMediaEventArgs : EventArgs
    {
        #region Properties
        public int CallIndex;
        public bool IsOnHold;
        #endregion
    }

    public class DualStreamStateEventArgs : EventArgs
    {
        #region Properties
        public int CallIndex;
        public DualStreamStateManaged State;
        public DualStreamModeManaged Mode;
        /// <summary>
        /// Reason is a free-form string and stays null unless it is set.
        /// </summary>
        public string Reason;
        #endregion
    }

    public class EncoderCapabilityChangedEventArgs : EventArgs
    {
        #region Properties
        public VideoStreamNameManaged StreamName;
        public bool Available;
        #endregion
    }

    public class RequestSpeakInformationEventArgs : EventArgs
    {
        #region Properties
        public int CallIndex;
        public Information Info;
        #endregion
    }
}
