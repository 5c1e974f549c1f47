/*
 * Builds absolute URIs; a relative or malformed string throws UriFormatException.
 */
namespace VellaLix.Utils
{
    using System;

    public static class ResourceHelper
    {
        public static Uri CreateUri(string uriString)
        {
            return new Uri(uriString, UriKind.Absolute);
        }
    }
}
