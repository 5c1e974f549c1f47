using System.Drawing;
using GalaSoft.MvvmLight;

namespace FenmeVex.View
{
    /// <summary>
    /// 可共享的屏幕/内容项；IsOriginal 为 "1" 表示本机屏幕或文件/视频共享项
    /// </summary>
    public class ScreenInfo : ObservableObject
    {
        public string name { get; set; }
        public Rectangle rect { get; set; }
        public string IsOriginal { get; set; } = "";

        private bool mIsCanUse = true;
        public bool IsCanUse
        {
            get { return mIsCanUse; }
            set { mIsCanUse = value; RaisePropertyChanged("IsCanUse"); }
        }
    }
}
