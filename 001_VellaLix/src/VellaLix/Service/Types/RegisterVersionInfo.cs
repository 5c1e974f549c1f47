/*
 * Holds the version, OS, hardware, location, network and last-shutdown details of a device, sent
 * together as one registration record.
 */
using System;

namespace VellaLix.Service.Types
{
    public class RegisterVersionInfo
    {
        public String version { get; set; }
        public long floor { get; set; }
        public String osVersion { get; set; }
        public String sysType { get; set; }

        public String hwVersion { get; set; }
        public double longitude { get; set; }
        public double latitude { get; set; }
        public String location { get; set; }
        public String address { get; set; }
        public String innerIp { get; set; }
        /// <summary>
        /// The property keeps its spelling as written, so anything that maps it by name must use
        /// this spelling.
        /// </summary>
        public String cutsomKey { get; set; }
        public String language { get; set; }
        public int lastDisconnectCode { get; set; }
        public String lastDisconnectMessage { get; set; }
        public String lastShutDownReason { get; set; }
        public String networkType { get; set; }
        public String networkName { get; set; }
        public int networkLevel { get; set; }
        public String macAddress { get; set; }
        public bool hiddenAP { get; set; }
        public bool isprivacy { get; set; }
        public bool hasBattery { get; set; }
        public String locale { get; set; }
        public String appType { get; set; }
    

        /// <summary>
        /// Only version gets a value, "1.2". Every other property keeps its type default: null for
        /// strings, 0 for numbers and false for flags. A caller must fill in the rest before use.
        /// </summary>
        public RegisterVersionInfo()
        {
            version = "1.2";
        }
    }
}
