/*
 * Defines the log categories and the callback interface that reports the result and progress of a
 * log upload for each category.
 */
namespace  VellaLix.Module.Log
{
    public enum LogType
    {
        LOG_TYPE_APP,
        LOG_TYPE_APP_CRASH,
        LOG_TYPE_AE_DIAGNOSIS,
        LOG_TYPE_AE_DUMPER,
        LOG_TYPE_USER_SUBMIT,
        // 程序对音频增强(AE)日志的写法, 上传时按这个值识别 AE 日志
        AE = LOG_TYPE_AE_DIAGNOSIS,
        /// <summary>
        /// AE and this name are aliases of LOG_TYPE_AE_DIAGNOSIS (value 2), so a switch can list
        /// only one of the three, and ToString may return any of these names.
        /// </summary>
        LOGTYPE_AUDIO_ENGINE = LOG_TYPE_AE_DIAGNOSIS,
    }

    public interface ILogUploaderCallbacks
    {
        //FrameWork 模块
        void onLogUploadResult(LogType type, bool result, int errorCode);
        void onLogUploadProgress(LogType type, int progress);
    }

}
