/*
 * Data-contract payload that starts or stops a remote page. A non-null url means start and a null
 * url means stop. The initialize methods fill it for sending, and GetSize reads prop as a
 * WIDTHxHEIGHT string.
 */
using System;
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class StartOrStopData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public object url { get; set; }
        [DataMember(IsRequired = false)]
        public int media { get; set; }
        [DataMember(IsRequired = false)]
        public string prop { get; set; }

        /// <summary>
        /// Start or stop is decided by url alone; type and media are not consulted.
        /// </summary>
        public bool IsStart()
        {
            bool start = false;
            if(url!=null)
            {
                start = true;
            }
            return start;
        }

        public void InitializeAsStartData(string targetUrl, int mediaType)
        {
            // Both start overloads set type to 0; this one sends an empty prop, so the receiver's
            // GetSize falls back to 1280x720.
            type = 0;
            url = targetUrl;
            media = mediaType;
            prop = "";
        }

        public void InitializeAsStartData(string targetUrl, int mediaType, string detailProp)
        {
            type = 0;
            url = targetUrl;
            media = mediaType;
            prop = detailProp;
        }


        /// <summary>
        /// Only type and url are reset; media and prop keep any earlier values.
        /// </summary>
        public void InitializeAsStopData()
        {
            type = 0;
            url = null;
        }

        /// <summary>
        /// get width and height of remoting page.
        /// </summary>
        public bool GetSize(out int width, out int height)
        {
            // Returns false when prop is empty, has no x, or has a part that fails to parse; the
            // out values then hold the defaults or the partial parse.
            bool hasProp = false;
            width = 1280;
            height = 720;
            if (!string.IsNullOrEmpty(prop))
            {
                string[] propStrings = prop.Split('x');
                if (propStrings.Length >= 2)
                {
                    // Height is parsed only after width succeeds, so abcx720 leaves height at 720
                    // and returns false.
                    hasProp = int.TryParse(propStrings[0], out width) && int.TryParse(propStrings[1], out height);
                }
            }
            return hasProp;
        }
    }
}
