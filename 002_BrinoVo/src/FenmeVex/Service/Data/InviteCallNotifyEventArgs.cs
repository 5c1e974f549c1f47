/*
 * Payload pairing a call URL info response with a REST result. Both fields start out null.
 */
using System;
using RestAPI = VellaLix.Module.RestAPI;

namespace FenmeVex.Service.Data
{

    public class InviteCallNotifyEventArgs : EventArgs
    {
        #region Properties

        public RestAPI.CallUrlInfoResponse UrlInfo;
        public RestAPI.RestAPIResults Result;

        #endregion
    }

}
