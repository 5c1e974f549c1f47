/*
 * Holds the speak-request information codes and the fields of a vote callback response.
 */
using System;

namespace VellaLix.Service.Types
{
    public class InformationType
    {
        public const String RequestSpeak = "requestSpeak";
        public const String CancelSpeak = "cancelSpeak";
    }

    public class VoteCallbackResponse
    {
        public bool isSupport;
        public String businessName;
        public String content;
    }
}
