/*
 * Response holding a keys string array, null when the JSON omits it.
 */
namespace VellaLix.Module.RestAPI
{
    public class FraudKeysResponse
    {
        public string[] keys;
    }
}
