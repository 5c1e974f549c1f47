// Stands in for the native media SDK's managed wrapper (WinXYSDK): WinNetTool, the bandwidth test.
// Plain stand-in: it sends no packets; start answers at once with the rates the request asked for and completes.
namespace WinXYSDK
{
    public class WinNetTool
    {
        private readonly IWinNetToolCallbacks mCallbacks;

        public WinNetTool(IWinNetToolCallbacks callbacks)
        {
            mCallbacks = callbacks;
        }

        public void start(ClientParamManaged param)
        {
            BwTestResultManaged result = new BwTestResultManaged
            {
                recvDetail = new[] { new BwTestDetailManaged { bandwidth = param.downloadBitrate, setBandwidth = param.downloadBitrate, pktNum = param.downloadPkgSize } },
                sendDetail = new[] { new BwTestDetailManaged { bandwidth = param.uploadBitrate, setBandwidth = param.uploadBitrate, pktNum = param.uploadPkgSize } },
                result = new BwTestQualityManaged { recvQualityLevel = 1, sendQualityLevel = 1 },
            };
            mCallbacks?.oBwTestResult(result);
            mCallbacks?.onComplete();
        }

        public void stop() { }
    }
}
