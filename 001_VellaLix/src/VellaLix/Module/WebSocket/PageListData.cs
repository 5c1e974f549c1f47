/*
 * Data-contract payload that lists pages, each with a url, a media value and a prop size string
 * such as 1920x1080. GetSize picks the size from the first page whose prop splits into at least
 * two parts.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class PageListData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public Page[] p { get; set; }
        [DataMember(IsRequired = false)]
        public int c { get; set; }

        /// <summary>
        /// get width and height of remoting page.
        /// </summary>
        public void GetSize(out int width, out int height)
        {
            // 1280x720 is returned when there are no pages or no page has a usable prop.
            width = 1280;
            height = 720;
            if (p != null)
            {
                foreach (Page item in p)
                {
                    if (!string.IsNullOrEmpty(item.prop))
                    {
                        // A prop of 1920x1080 splits into 1920 and 1080; a prop with no x gives
                        // one part and that page is skipped.
                        string[] propStrings = item.prop.Split('x');
                        if (propStrings.Length < 2)
                        {
                            continue;
                        }
                        // A part that fails to parse leaves that dimension at 0, so 1920xabc
                        // yields 1920 by 0, and the search still stops at this page.
                        int.TryParse(propStrings[0], out width);
                        int.TryParse(propStrings[1], out height);
                        break;
                    }
                }
            }
        }
    }

    [DataContract]
    public class Page
    {
        [DataMember(IsRequired = false)]
        public String url { get; set; }
        [DataMember(IsRequired = false)]
        public int media { get; set; }
        [DataMember(IsRequired = false)]
        public String prop { get; set; }
    }
}
