/*
 * Holds media settings: encoder group lists, frame rates, resolution strings and several
 * object-typed values. Resolutions are text such as "1920_1080". The fields initialised to 30 or
 * "1920_1080" keep those values when the JSON omits them; the other ints default to 0 and the
 * other strings to null.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class MediaConfigs
    {
        /// <summary>
        /// Declared as object, so the runtime type after deserialization depends on the JSON value.
        /// </summary>
        public object pvtxEncoderGroups265;

        public object cvtxEncoderGroups;

        public List<string> pvtxEncoderGroups = new List<string>();
        public List<string> pvtxEncoderGroups265V2 = new List<string>();

        public int cvtxFrameRate = 30;
        public int pvrxFrameRate265;
        public int pvtxFrameRate265;

        public int pvtxFrameRate;

        public int pvrxFrameRate;

        public int cvrxFrameRate = 30;
        public int pvrxMaxRecvStream;

        public object enableArbitraryResolutionNew;

        public string pvtxResolution;

        public string pvrxResolution;

        public string pvrxResolution265;
        public string pvtxResolution265;

        public object enableLowBandwidthContentPrefer;

        public object enableArbitraryResolution;

        public string cvrxResolution = "1920_1080";

        public string cvtxResolution = "1920_1080";
        public int pvtxFrameRate265V2;

        public int pvrxFrameRate265V2;

        public string pvtxResolution265V2;

        public string pvrxResolution265V2;
    }
}
