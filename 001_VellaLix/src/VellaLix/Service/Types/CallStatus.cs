/*
 * Plain data holders for placing a call, accepting one, adding callees to a call and cancelling
 * added callees. Each class only carries values and has no behaviour of its own. String fields
 * start as String.Empty, but array fields start as null. Code that reads the arrays must therefore
 * check for null before it enumerates them.
 */
using System;

namespace VellaLix.Service.Types
{
    public class CalleeInfo
    {
        public String[] uri_alias;
        public String uri = String.Empty;
    }

    public class MakeCallInfo
    {
        /// <summary>
        /// Unlike the string fields, this array and group_call have no initializer, so they stay
        /// null unless a caller assigns them.
        /// </summary>
        public String[] callee_uri_alias;

        public CalleeInfo[] group_call;

        public int call_index = 0;
        public String call_id = String.Empty;
        public int call_mode = 0;

        public String callee_uri = String.Empty;
        public String append = String.Empty;
        public String associated_entity = String.Empty;
        public String local_type = String.Empty;
        public String live_id = String.Empty;
        public String hide_id = String.Empty;
        public String password = String.Empty;
        public String scheduledEventId = String.Empty;
        public String local_display_name = String.Empty;
    }

    public class AcceptCallInfo
    {
        public int call_index = 0;
        public int call_mode = 0;
        public String callee_uri = String.Empty;
        public String associated_entity = String.Empty;
        public String hide_id = String.Empty;
        public bool replace = false;
    }

    public class AddOtherCalleeInfo
    {
        public CalleeInfo[] call_added_uris;
        public int call_index = 0;
        public String append = String.Empty;
    }

    public class CancelAddCallee
    {
        /// <summary>
        /// Callees to cancel are plain URI strings here, while AddOtherCalleeInfo takes CalleeInfo
        /// objects.
        /// </summary>
        public String[] call_added_uris;
        public int call_index = 0;
    }
}
