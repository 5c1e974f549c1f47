/*
 * One notification event with type, timestamp and text fields; NotificationList pairs count with
 * the events list, null if absent.
 */
using System.Collections.Generic;

namespace VellaLix.Module.RestAPI
{
    public class NotificationInfo
    {
        public string type;

        public long timestamp;

        public string content;

        public string additional;

        public string dataCallbackUrl;

        public string action;
    }

    public class NotificationList
    {
        public int count;

        public List<NotificationInfo> events;
    }
}
