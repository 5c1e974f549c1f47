/*
 * Holds string constants for the commands that pause and resume recording, and for the recording
 * state values.
 */
using System;

namespace VellaLix.Service.Types
{
    public class OperateRecordType
    {
        public const String PAUSE_RECORD = "PAUSE_RECORD";
        public const String RESUME_RECORD = "RESUME_RECORD";
    }
    /// <summary>
    /// Each constant's string value differs from its own name, so compare states against these
    /// constants and not against the names.
    /// </summary>
    public class RecordingStatus
    {
        public const String RECORDING = "RECORDING_STATE_ACTING";
        public const String PAUSED = "RECORDING_STATE_PAUSED";
    }
    
}
