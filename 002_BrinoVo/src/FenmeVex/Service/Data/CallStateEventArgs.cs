/*
 * Payload for call state notifications: call index, call source, call info and device type, held
 * as settable properties with no logic.
 */
using System;
using FenmeVex.ViewModel;

namespace FenmeVex.Service.Data
{

    public class CallStateEventArgs : EventArgs
    {
        #region Properties

        public int CallIndex { get; set; }
        public ParticipateMeetingEnum CallSource { get; set; }
        public CallInfoPureManaged CallInfo { get; set; }
        public EDeviceType DeviceType { get; set; }

        #endregion
    }

}
