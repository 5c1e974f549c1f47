/*
 * Holds call information for JSON, with the three enum members written and read as their names
 * instead of numbers. These members hide the base members of the same name, so Converter must be
 * called before the object is used as CallInfoManaged; otherwise the base members keep their old
 * values.
 */
using System;
using WinXYSDK;

using Newtonsoft.Json;

namespace FenmeVex.ViewModel
{
    public class CallInfoPureManaged : CallInfoManaged, IConverterTo<CallInfoManaged> 
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CallModeManaged callMode { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CallStateManaged callState;

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PeerTypeManaged peerType;

        public bool CallBySchedule { get; set; }

        /// <summary>
        /// Copies callState, callMode and peerType into the hidden base members and returns this
        /// same instance as the base type, not a new object.
        /// </summary>
        public CallInfoManaged Converter()
        {
            base.callState = callState;
            base.callMode = callMode;
            base.peerType = peerType;
            return this;
        }

        public override string ToString()
        {
            return string.Format("CallInfoPureManaged items:append:{0},autoAnswer:{1},caller:{2},callMode:{3},callRate:{4},callState:{5},disconnectReason:{6},groupvc:{7},meetingId:{8},PeerTypeManaged:{9},remoteDeviceType:{10},remoteName:{11},remoteTel:{12},remoteURI:{13},vcNumber:{14}"
                , append, autoAnswer, caller, callMode.ToString(), callRate, callState.ToString(), disconnectReason, groupvc, meetingId, peerType.ToString(), remoteDeviceType, remoteName, remoteTel,remoteURI,  vcNumber);
        }


    }

}
