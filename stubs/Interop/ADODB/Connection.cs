// Stand-in for the COM interop assembly ADODB (Microsoft ActiveX Data Objects), the members DatabaseMgr calls.
// On Windows ADODB opens the Access file desk.mdb through the Jet OLE DB provider. No OLE DB provider exists
// on this platform, so Open fails the way ADO fails when the provider is not installed (error 3706).
using System;
using System.Runtime.InteropServices;

namespace ADODB
{
    public class Connection
    {
        private const int adErrProviderNotFound = unchecked((int)0x800A0E7A);

        private string mConnectionString = "";

        public void Open(string ConnectionString = "", string UserID = "", string Password = "", int Options = -1)
        {
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                mConnectionString = ConnectionString;
            }
            string provider = ProviderOf(mConnectionString);
            throw new COMException("Provider cannot be found. It may not be properly installed. (" + provider + ")", adErrProviderNotFound);
        }

        // nothing was opened (Open always fails here)
        public void Close()
        {
        }

        private static string ProviderOf(string connectionString)
        {
            foreach (string part in (connectionString ?? "").Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Provider", StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(eq + 1).Trim();
                }
            }
            return "MSDASQL";
        }
    }
}
