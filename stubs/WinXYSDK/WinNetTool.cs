// Stands in for the native media SDK's managed wrapper (WinXYSDK): WinNetTool, the bandwidth test.
// Plain stand-in: start tests, on a thread of its own, against the net-tool server the request names (the cloud
// stand-in's POST /nettool): a second's worth of the upload rate asked for goes up in one request, a second's worth of
// the download rate comes back in its answer. Each direction reports the rate measured (at most the rate asked for)
// and a quality level by the share of the asked rate reached (1 best .. 5 worst). A server that does not answer gives
// level 5 and the exception the test window shows (5 timed out, 1 failed).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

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
            Task.Run(() => Test(param));
        }

        public void stop() { }

        private void Test(ClientParamManaged param)
        {
            byte[] upload = new byte[param.uploadBitrate / 8];
            long download = param.downloadBitrate / 8, sent = 0, received = 0;
            double sendSeconds = 0, recvSeconds = 0;
            int error = 0;
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp($"http://{param.serverIp}:{param.serverPort}/nettool?download={download}");
                request.Method = "POST";
                request.Timeout = request.ReadWriteTimeout = 10000;
                request.ServicePoint.Expect100Continue = false;
                Stopwatch watch = Stopwatch.StartNew();
                using (Stream up = request.GetRequestStream())
                {
                    up.Write(upload, 0, upload.Length);
                }
                using (WebResponse response = request.GetResponse())
                {
                    sent = upload.Length;
                    sendSeconds = watch.Elapsed.TotalSeconds;   // the server answers once it has the whole upload
                    MemoryStream down = new MemoryStream();
                    response.GetResponseStream().CopyTo(down);
                    received = down.Length;
                    recvSeconds = watch.Elapsed.TotalSeconds - sendSeconds;
                }
            }
            catch (Exception e) when (e is WebException || e is IOException)
            {
                error = (e as WebException)?.Status == WebExceptionStatus.Timeout ? 5 : 1;
            }
            BwTestDetailManaged recv = Detail(param.downloadBitrate, received, recvSeconds, param.downloadPkgSize);
            BwTestDetailManaged send = Detail(param.uploadBitrate, sent, sendSeconds, param.uploadPkgSize);
            mCallbacks?.oBwTestResult(new BwTestResultManaged
            {
                recvDetail = new[] { recv },
                sendDetail = new[] { send },
                result = new BwTestQualityManaged { recvQualityLevel = Level(recv), sendQualityLevel = Level(send) },
            });
            if (error != 0)
                mCallbacks?.onBwTestException(new BwTestExceptionManaged { errorCode = error });
            else
                mCallbacks?.onComplete();
        }

        // the rate measured (bits/s, at most the rate asked for) and the packets of the test's size it took
        private static BwTestDetailManaged Detail(uint asked, long bytes, double seconds, uint pkgSize)
        {
            uint rate = seconds > 0 ? (uint)Math.Min(asked, bytes * 8 / seconds) : 0;
            return new BwTestDetailManaged { bandwidth = rate, setBandwidth = asked, pktNum = (uint)(bytes / pkgSize) };
        }

        // 1 from 90% of the rate asked for, 2 from 70%, 3 from 50%, 4 from 30%, else 5
        private static int Level(BwTestDetailManaged detail)
        {
            double share = (double)detail.bandwidth / detail.setBandwidth;
            return 5 - new[] { 0.3, 0.5, 0.7, 0.9 }.Count(t => share >= t);
        }
    }
}
