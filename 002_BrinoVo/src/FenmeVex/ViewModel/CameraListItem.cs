/*
 * Wraps one media device for a device selection list.
 */
using WinXYSDK;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 设备下拉框中的一项（摄像头、麦克风、扬声器）
    /// </summary>
    public class CameraListItem
    {
        public MediaDevInfoManaged devinfo;

        public CameraListItem(MediaDevInfoManaged info)
        {
            devinfo = info;
        }

        public override string ToString()
        {
            // Empty when devinfo or its name is null.
            return devinfo?.devFriendlyName ?? string.Empty;
        }
    }
}
