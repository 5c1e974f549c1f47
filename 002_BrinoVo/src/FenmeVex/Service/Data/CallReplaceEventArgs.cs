/*
 * Payload for a call-replace notification. Every field is initialized to null or false, so
 * receivers see those values for anything the sender leaves unset.
 */
using System;
using WinXYSDK;
using FenmeVex.ViewModel;

namespace FenmeVex.Service.Data
{

    public class CallReplaceEventArgs : EventArgs
    {
        #region Properties

        public CallReplaceInfoManaged ReplaceInfo = null;
        public ConfAuxProperties Properties = null;
        public string DisplayNumber = null;
        public bool NeedChangedDevNumber = false;

        #endregion
    }

}
