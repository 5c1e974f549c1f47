using System;
using System.Drawing;
using System.Windows.Media;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 共享列表里的一项：屏幕(category 0)、白板(1)、其他视频(2)、媒体文件(3)、应用窗口(4)、区域共享(5)
    /// </summary>
    public class AppInfoManagedWrapped
    {
        public IntPtr HAppMainWnd { get; set; }
        public string AppName { get; set; }
        public uint ProcessId { get; set; }
        public string ProcessName { get; set; }
        public ImageSource Thumbnail { get; set; }
        public int category { get; set; }
        public string categeryDescription { get; set; }
        public Rectangle monitorRect { get; set; }
        /// <summary>
        /// "hide" 时不在共享窗口列表中显示
        /// </summary>
        public string IsVisible { get; set; } = "";
    }
}
