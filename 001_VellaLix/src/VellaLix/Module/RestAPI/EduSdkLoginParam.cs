/*
 * Login parameters: enterprise id, display name, external user id, device type.
 */
namespace VellaLix.Module.RestAPI
{
    public class EduSdkLoginParam
    {
        public string enterpriseId;
       
        public string disPlayName;
       
        public string externalUserId;
        
        public int deviceType;
    }
}
