/*
 * Holds two bindable text properties that raise change events, plus two plain classes forming a
 * response envelope (code, msg, data) around folder and profile details. Only CommonNotifyDataInfo
 * has setter logic; the other two classes use bare auto-properties.
 */
using System.Collections.Generic;
using System.ComponentModel;


namespace FenmeVex.ViewModel
{
    public class CommonNotifyDataInfo : INotifyPropertyChanged
    {
        private string title;
        public string CommonTitle
        {
            // Every assignment raises PropertyChanged, even when the value is unchanged. The event
            // name string must match the property name exactly, or bound views will not refresh.
            set
            {
                title = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CommonTitle"));
                }
            }
            get { return title; }
        }

        private string caption;
        public string CommonCaption
        {
            set
            {
                caption = value;
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("CommonCaption"));
                }
            }
            get { return caption; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class VodFolderinfo
    {
        public string cloudDomainName { get; set; }
        /// <summary>
        /// Typed as a list of object, so its items have no shape here.
        /// </summary>
        public List<object> nemos { get; set; }
        public string enterpriseShareCenterId { get; set; }
        public string enterpriseShareCenterDisplayName { get; set; }
        public long userProfileId { get; set; }
        public string clientVersion { get; set; }
        public object customizedConfig { get; set; }
        public int ownerType { get; set; }
        public bool dev { get; set; }
        public bool manager { get; set; }
    }

    public class VodFolderData
    {
        public VodFolderinfo data { get; set; }
        public int code { get; set; }
        public string msg { get; set; }
    }

}
