using System.Windows;
using GalaSoft.MvvmLight;

namespace FenmeVex.Model
{
    /// <summary>
    /// 会中工具栏的数据：扬声器音量条的宽度
    /// </summary>
    public class ToolBarDataModel : ObservableObject
    {
        private GridLength mSpeakerValue = new GridLength(0);
        public GridLength SpeakerValue
        {
            get { return mSpeakerValue; }
            set { mSpeakerValue = value; RaisePropertyChanged("SpeakerValue"); }
        }
    }
}
