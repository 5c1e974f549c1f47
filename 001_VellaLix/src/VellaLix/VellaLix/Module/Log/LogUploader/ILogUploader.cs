namespace  VellaLix.Module.Log
{
    public enum LogType
    {
        LOG_TYPE_APP,
        LOG_TYPE_APP_CRASH,
        LOG_TYPE_AE_DIAGNOSIS,
        LOG_TYPE_AE_DUMPER,
        LOG_TYPE_USER_SUBMIT,
    }

    public interface ILogUploaderCallbacks
    {
        //FrameWork 模块
        void onLogUploadResult(LogType type, bool result, int errorCode);
        void onLogUploadProgress(LogType type, int progress);
    }

}
