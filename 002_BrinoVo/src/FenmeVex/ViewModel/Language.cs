/*
 * Observable language entry holding an ID, Chinese and English display strings and a flag icon,
 * where each setter raises PropertyChanged so bound views refresh. Name has no backing field and
 * picks en_US or zh_CN from the language service's current setting each time it is read.
 */
using GalaSoft.MvvmLight;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    public class Language : ObservableObject
    {
        /// <summary>
        /// -1 means no known language; TranslatorModel leaves a blank Language at this value when
        /// its lookup finds no usable entry.
        /// </summary>
        private int id = -1;

        private string _zh_CN;

        private string _en_US;


        private BitmapImage icon = null;

        public int ID
        {
            get { return id; }
            set { id = value; RaisePropertyChanged("ID"); }
        }

        public string zh_CN
        {
            get { return _zh_CN; }
            set { _zh_CN = value; RaisePropertyChanged("zh_CN"); }
        }

        public string en_US
        {
            get { return _en_US; }
            set { _en_US = value; RaisePropertyChanged("en_US"); }
        }

        public string Name
        {
            get
            {
                if (FenmeVex.Common.LanguageService.GetService().IsEnglish())
                {
                    return en_US;
                }
                else
                {
                    return zh_CN;
                }
            }
        }

        public BitmapImage Icon
        {
            get { return icon; }
            set { icon = value; RaisePropertyChanged("Icon"); }
        }

    }
}
