using WinXYSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 联网测试的一条收/发结果（BwTestResultManaged.recvDetail / sendDetail 中的一项），供 NetTestDetailWindow 列表显示
    /// </summary>
    public class NetTestResult
    {
        public NetTestResult(BwTestDetailManaged detail)
        {
            Bandwidth = detail.bandwidth;
            SetBandwidth = detail.setBandwidth;
            Jitter = detail.jitter;
            LostRate = detail.lostRate;
            Missorder = detail.missorder;
            PktNum = detail.pktNum;
            Rtt = detail.rtt;
        }

        public uint Bandwidth { get; private set; }
        public uint SetBandwidth { get; private set; }
        public uint Jitter { get; private set; }
        public float LostRate { get; private set; }
        public uint Missorder { get; private set; }
        public uint PktNum { get; private set; }
        public uint Rtt { get; private set; }

        public override string ToString()
        {
            return string.Format("bandwidth:{0}, setBandwidth:{1}, jitter:{2}, lostRate:{3}, missorder:{4}, pktNum:{5}, rtt:{6}",
                Bandwidth, SetBandwidth, Jitter, LostRate, Missorder, PktNum, Rtt);
        }
    }
}
