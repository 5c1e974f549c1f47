/*
 * Returns the runtime's OS description: platform name plus version and service pack.
 */
namespace VellaLix.Utils.Common
{
    using System;

    public static class OperationSystem
    {
        public static string getOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
