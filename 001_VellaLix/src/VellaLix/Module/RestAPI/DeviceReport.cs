using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
    /// <summary>
    /// collection is preset to "deviceinfo" and content is created up front, so a new report has no
    /// null parts until something replaces them.
    /// </summary>
    public class DeviceReport
    {

        /// <summary>
        /// normalMongo
        /// </summary>
        public string collection = "deviceinfo";

        public DeviceReportContent content = new DeviceReportContent();
    }

    public class DeviceReportContent
    {
        /// <summary>
        /// 用户的标志 ID
        /// </summary>
        public long userId;

        /// <summary>
        /// 设备类型
        /// </summary>
        public long deviceType;

        /// <summary>
        /// Stays 0 until the caller sets it, since nothing in these classes stamps the time.
        /// </summary>
        public long createTime;

        /// <summary>
        /// 设备唯一标识,由windows SDK生成
        /// </summary>
        public string deviceId = "";

        /// <summary>
        /// 设备信息
        /// </summary>
        public DeviceReportDetail msg = new DeviceReportDetail();

        /// <summary>
        /// 带分隔符的设备号
        /// </summary>
        public string sn = "";
    }

    /// <summary>
    /// 设备信息
    /// </summary>
    public class DeviceReportDetail
    {
        /// <summary>
        /// 软件主要版本号
        /// </summary>
        public int version;

        /// <summary>
        /// 操作系统
        /// </summary>
        public string hwVersion = "";

        /// <summary>
        /// 经度
        /// </summary>
        public double longitude = 0.000000;

        /// <summary>
        /// 纬度
        /// </summary>
        public double latitude = 0.000000;

        /// <summary>
        /// 位置信息
        /// </summary>
        public string location = "";

        /// <summary>
        /// 软件小版本号
        /// </summary>
        public string osVersion = "";

        /// <summary>
        /// 系统类型
        /// </summary>
        public string sysType = "windows-app";
    }
}
