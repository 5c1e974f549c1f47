/*
 * Callbacks for log output, meeting-schedule result data, and messages from H5.
 */
namespace FenmeVex.View
{
    public interface IScriptInterOp
    {
        void PrintLog(object logStr);
        void ScheduleMeetingResult(string dataStr);
        void messageFromH5(string msg);
    }
}
