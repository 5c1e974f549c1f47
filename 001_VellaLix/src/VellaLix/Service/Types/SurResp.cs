using System;
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    /// <summary>
    /// One entry in a surveillance layout, with the ids of its source and its status.
    /// </summary>
    public class SurRespItemModel
    {
        public String participantId;
        public String dataSourceID;
        public String deviceID;
        public String displayName;
        public String enterpriseID;
        public String platformID;
        public String playbackID;
        public String shuttleID;
        public SurveillanceStatus status;
        public Int64 viewHandler;
    }
    public class SurResp
    {
        public Int32 survId;
        /// <summary>
        /// The list starts empty rather than null, so a new response can be enumerated at once.
        /// </summary>
        public List<SurRespItemModel> layoutList = new List<SurRespItemModel>();
    }
    
}
