/*
 * Holds the speaker level as a GridLength, starting at zero pixels, so a grid column or row size
 * can bind to it; each set raises change notification for SpeakerValue.
 */
using System.Windows;
using FenmeVex.View;

namespace FenmeVex.Model
{
    /// <summary>
    /// 会中工具栏的数据：扬声器音量条
    /// </summary>
    public class ToolBarDataModel : XyObservableObject
    {
        private GridLength mSpeakerValue = new GridLength(0);

        public GridLength SpeakerValue
        {
            get { return mSpeakerValue; }
            set
            {
                mSpeakerValue = value;
                RaisePropertyChanged("SpeakerValue");
            }
        }
    }
}
