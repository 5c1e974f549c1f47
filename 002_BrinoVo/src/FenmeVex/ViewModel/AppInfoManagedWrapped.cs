/*
 * Describes one shareable source in the sharing list for binding. Only Thumbnail and IsVisible
 * raise PropertyChanged, so only they can change while the item is shown; the other properties are
 * plain auto-properties, and later changes to them are not pushed to bound views.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;

namespace FenmeVex.ViewModel
{
    /// <summary>
    /// 共享列表中的一项：SDK 的 AppInfoManaged / MonitorInfoManaged 加上界面用的分类
    /// category: 0 屏幕, 1 白板, 2 文件, 3 视频, 4 应用窗口, 5 区域共享
    /// </summary>
    public class AppInfoManagedWrapped : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty rather than "hide", so a new item is not hidden.
        /// </summary>
        private string mIsVisible = string.Empty;
        private ImageSource mThumbnail;

        public event PropertyChangedEventHandler PropertyChanged;

        public IntPtr HAppMainWnd { get; set; }

        public string AppName { get; set; } = string.Empty;

        public int ProcessId { get; set; }

        public string ProcessName { get; set; } = string.Empty;

        public int category { get; set; }

        public string categeryDescription { get; set; } = string.Empty;

        public Rectangle monitorRect { get; set; }

        public ImageSource Thumbnail
        {
            get { return mThumbnail; }
            set { mThumbnail = value; OnPropertyChanged(nameof(Thumbnail)); }
        }

        /// <summary>
        /// "hide" 时在列表中隐藏
        /// </summary>
        public string IsVisible
        {
            get { return mIsVisible; }
            set { mIsVisible = value; OnPropertyChanged(nameof(IsVisible)); }
        }

        private void OnPropertyChanged(string name)
        {
            // Does nothing when no view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
