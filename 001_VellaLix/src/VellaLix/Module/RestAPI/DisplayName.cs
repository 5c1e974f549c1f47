/*
 * Builds a list of name/value fields; each name defaults to "displayName".
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class DisplayName
    {
        public string name { get; set; } = "displayName";
        
        public string value;
    }

    public class DisplayNameData
    {
        public List<DisplayName> fields = new List<DisplayName>();
    }
}
