/*
 * Record for one selectable window thumbnail whose values are fixed by the constructor;
 * ThumbnailHandle is the only settable member, so it can be assigned after construction.
 */
using System;
using System.Windows.Media;
using FenmeVex.ViewModel;

namespace FenmeVex.View.CallWindows
{
    /// <summary>
    /// 共享选择窗口中的一个缩略图格子：序号、源窗口句柄、DWM 缩略图句柄
    /// </summary>
    public class ListItemTemplate
    {
        public ListItemTemplate(int id, IntPtr handle, string windowName, ImageSource thumbnail, AppInfoManagedWrapped selectedAppinfo)
        {
            Id = id;
            Handle = handle;
            WindowName = windowName;
            Thumbnail = thumbnail;
            this.selectedAppinfo = selectedAppinfo;
        }

        public int Id { get; }
        public IntPtr Handle { get; }
        public string WindowName { get; }
        public ImageSource Thumbnail { get; }
        public AppInfoManagedWrapped selectedAppinfo { get; }
        /// <summary>
        /// Stays IntPtr.Zero until a caller sets it.
        /// </summary>
        public IntPtr ThumbnailHandle { get; set; }
    }
}
