/*
 * Data-contract types for JSON command payloads: one carries only a numeric type, the other a type
 * plus a cid, and every member is optional.
 */
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class CommandTypeMetaData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
    }

    [DataContract]
    public class NotifyRecvedCommandMetaData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public string cid { get; set; }
    }
}
