using VellaLix.Module.DataCenter;
using VellaLix.Module.Log;
using VellaLix.Module.RestAPI;
using VellaLix.Module.WebSocket;
using WinXYSDK;

namespace VellaLix.Service
{
    /// <summary>
    /// 引擎的回调接口合在一起 (AppUIState 实现它): NemoServiceImpl 把它交给 DatabaseMgr, RestAPI
    /// 和各个 EventConverter (Access, LogUpload, Whiteboard, Annotation, WinXYSDK, NativeMedia).
    /// </summary>
    public interface INemoServiceObserver : IRestAPICallBacks, IDatabaseMgrCallbacks, IAccessMgrCallbacks,
        ILogUploaderCallbacks, IWhiteboardMgrCallbacks, IAnnotationMgrCallbacks, IWinXYSDKCallbacks, INativeMediaCallbacks
    {
    }
}
