/*
 * Stores onlyScheduledCall as the text "true" or "false", built from the bool passed to the
 * constructor.
 */
namespace VellaLix.Module.RestAPI
{
    public class ConferenceConfigData
    {
        public string onlyScheduledCall { get; set; }

        public ConferenceConfigData(bool flag)
        {
            this.onlyScheduledCall = flag ? "true" : "false";
        }
    }
}
