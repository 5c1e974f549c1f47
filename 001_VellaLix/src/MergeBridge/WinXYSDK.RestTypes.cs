// Temporary bridge for the REST branch only: the WinXYSDK types that RestUris, RestAPI and
// DbOperation (DBAutoRecallInfo) name, with just the members they read, until stubs/WinXYSDK (the stand-in for the native
// media SDK wrapper) is merged. VellaLix.csproj compiles this file only while
// stubs/WinXYSDK/WinXYSDK.csproj does not exist; at the merge it drops out by itself.
namespace WinXYSDK
{
    public enum CallStateManaged
    {
        CallStateDisconnecting,
        CallStateOver
    }

    public class CallStateChangedInfoManaged
    {
        public string commonStr;
        public string vcnumber;
    }

    public class EventReportInfoManaged
    {
        public string reportInfo;
    }

    public class CDREventContentManaged
    {
        public long timestamp;
        public string device;
    }

    public class CDREventInfoManaged
    {
        public CDREventContentManaged content = new CDREventContentManaged();
    }
}
