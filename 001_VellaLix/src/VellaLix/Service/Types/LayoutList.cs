/*
 * Pairs a meeting id with an ordered list of layout URIs.
 */
using System;
using System.Collections.Generic;

namespace VellaLix.Service.Types
{
    public class LayoutList
    {
        public String meetingId = "";
        /// <summary>
        /// The list starts empty rather than null.
        /// </summary>
        public List<String> layoutUriList = new List<String>();
    }
}
