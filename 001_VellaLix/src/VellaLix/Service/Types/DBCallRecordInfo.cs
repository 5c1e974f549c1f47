/*
 * One call-history row as it is kept in the database, with every field set to an empty or zero
 * default.
 */
namespace VellaLix.Service.Types
{
    public class DBCallRecordInfo
    {
        public string id = "";
        public string userID = "";
        public string displayName = "";
        public string dialNumber = "";
        public string portrailUrl = "";
        public bool needPassword = false;
        public int type = 0;
        /// <summary>
        /// The field is a long that starts at 0, and nothing shown here fixes its unit or epoch.
        /// </summary>
        public long date = 0;
        public int category = 0;
    }
}
