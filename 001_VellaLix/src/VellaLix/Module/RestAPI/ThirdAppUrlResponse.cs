/*
 * Response envelope with status, errorCode, errorMessage and a body holding messgae, version and
 * url.
 */
namespace VellaLix.Module.RestAPI
{
    public class ThirdAppUrlRespBody
    {
        public string messgae;

        public string version;

        public string url;
    }

    public class ThirdAppUrlResponse
    {
        public int status;

        public int errorCode;

        public string errorMessage;

        public ThirdAppUrlRespBody body;
    }
}
