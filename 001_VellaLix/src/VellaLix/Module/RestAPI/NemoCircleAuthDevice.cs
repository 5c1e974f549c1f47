/*
 * Plain data holder with public fields for a device's id, display and admin names, number, avatar
 * and community authority rules.
 */
using System;
using System.Collections.Generic;
using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
    public class NemoCircleAuthDevice
    {
        public long id;
        public String displayName;
        public IList<CommunityRules> authorityRules;
        public String adminDisplayName;
        public String nemoNumber;
        public String avatar;
    }
}
