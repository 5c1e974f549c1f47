/*
 * Data item for one shareable source, with a name, a rectangle and an original-list flag. Only
 * IsCanUse raises PropertyChanged, so bound views follow availability changes but not changes to
 * the other properties.
 */
using System.ComponentModel;
using System.Drawing;

namespace FenmeVex.View
{
    /// <summary>
    /// 可共享的屏幕（或文件、视频、白板）
    /// </summary>
    public class ScreenInfo : INotifyPropertyChanged
    {
        private bool mIsCanUse = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public string name { get; set; } = string.Empty;

        public Rectangle rect { get; set; }

        /// <summary>
        /// "1" 表示原始列表中的项
        /// </summary>
        public string IsOriginal { get; set; } = string.Empty;

        public bool IsCanUse
        {
            get { return mIsCanUse; }
            set
            {
                // The event is raised on every set, even when the value does not change.
                mIsCanUse = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsCanUse)));
            }
        }
    }
}
