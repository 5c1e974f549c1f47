using WinXYSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 设备下拉列表（摄像头、麦克风、扬声器）的一项：包着 SDK 的设备信息，显示设备名
    /// </summary>
    public class CameraListItem
    {
        public MediaDevInfoManaged devinfo;

        public CameraListItem(MediaDevInfoManaged info)
        {
            devinfo = info;
        }

        public string DeviceName
        {
            get { return devinfo?.devFriendlyName ?? string.Empty; }
        }

        public override string ToString()
        {
            return DeviceName;
        }
    }
}
