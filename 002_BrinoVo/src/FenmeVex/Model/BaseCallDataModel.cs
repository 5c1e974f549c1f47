/*
 * Holds the bindable state of a call session window: title bar height, window size, network
 * quality image and text, the hold overlay, the encryption tip and images, and the local and
 * business names. Many fields take their first value while the object is being constructed. Those
 * values come from application resources, the main view model singleton and the account service,
 * so all of these must be ready before an instance is created. Setters store the value and raise
 * PropertyChanged with the property name, and a few filter their input first, as noted at each.
 */
using FenmeVex.View;
using FenmeVex.View.Call;
using System.Windows;
using System.Windows.Media.Imaging;
using FenmeVex.View.Utils;
using Utils = FenmeVex.View.Utils;
using System.Windows.Media;
using UICommons.TableView;

using System;
using GalaSoft.MvvmLight.Command;
using FenmeVex;
using UICommons.Utils;
using Microsoft.Win32;
using FenmeVex.Service.Data;
using FenmeVex.ViewModel;
using FenmeVex.ViewModel.Data;
using FenmeVex.Service;
using WinXYSDK;
using FenmeVex.View.Call.UserInteract;
using VellaLix.Utils.Common;
using Newtonsoft.Json;
using VellaLix.Service.RestAPI.Rx;
using VellaLix.Service;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace FenmeVex.Model
{
    public class BaseCallDataModel : XyObservableObject
    {
        /// <summary>
        /// Captured once at construction and has no setter, so a later change on the main view
        /// model is not seen here.
        /// </summary>
        private string businessName = MainViewModel.GetInstance().BusinessName;
        public string BusinessName { get { return businessName;  } }

        /// <summary>
        /// Starts as a copy of the main view model's value at construction and can then be replaced
        /// through the setter on its own.
        /// </summary>
        private string whiteBoardownerName = MainViewModel.GetInstance().WhiteBoardownerName;
        public string WhiteBoardownerName {
            get
            {
                return whiteBoardownerName;
            }
            set
            {
                whiteBoardownerName = value;
                RaisePropertyChanged("WhiteBoardownerName");
            }
        }

        /// <summary>
        /// 会议网络质量图片
        /// </summary>
        private BitmapImage mNetworkStImg = (BitmapImage)Application.Current.FindResource("imgNetStateNormal04");
        /// <summary>
        /// Starts with the image found under the field's resource key. FindResource throws when the
        /// key is missing, so construction fails instead of yielding null.
        /// </summary>
        public BitmapImage NetworkStImg
        {
            get
            {
                return mNetworkStImg;
            }
            set
            {
                mNetworkStImg = value;
                RaisePropertyChanged("NetworkStImg");
            }
        }

        /// <summary>
        /// Nothing links this to NetworkStImg, so each image is updated only by its own setter.
        /// </summary>
        private BitmapImage mNetworkStHoverImg = (BitmapImage)Application.Current.FindResource("imgNetStateHover04");
        public BitmapImage NetworkStHoverImg
        {
            get
            {
                return mNetworkStHoverImg;
            }
            set
            {
                mNetworkStHoverImg = value;
                RaisePropertyChanged("NetworkStHoverImg");
            }
        }

        /// <summary>
        /// 网络质量字符串
        /// </summary>
        private string netWorkString = Utils.Res.GetString("NetworkQualityWell");
        /// <summary>
        /// Starts from the localized string resource. The field and property names differ, and the
        /// notification uses the property name.
        /// </summary>
        public string NetWorkStatusString
        {
            get
            {
                return netWorkString;
            }
            set
            {
                netWorkString = value;
                RaisePropertyChanged("NetWorkStatusString");
            }
        }

        
        /// <summary>
        /// Defaults to a fixed 30-pixel row. A binding can set another GridLength, such as zero
        /// height, to collapse the title bar row.
        /// </summary>
        private GridLength mTitleBarRowHeight = new GridLength(30);
        //标题栏是否显示
        public GridLength TitleBarRowHeight
        {
            get
            {
                return mTitleBarRowHeight;
            }
            set
            {
                mTitleBarRowHeight = value;
                RaisePropertyChanged("TitleBarRowHeight");
            }
        }

        /// <summary>
        /// Visible by default, like LayoutGridVisibility.
        /// </summary>
        private Visibility mDeviceNoVisibility = Visibility.Visible;
        public Visibility DeviceNoVisibility
        {
            get
            {
                return mDeviceNoVisibility;
            }
            set
            {
                mDeviceNoVisibility = value;
                RaisePropertyChanged("DeviceNoVisibility");
            }
        }


        private string mPassword = string.Empty;
        public string Password
        {
            get
            {
                return mPassword;
            }
            set
            {
                // Null and an unchanged value are both ignored without notification, so the field
                // never becomes null and setting the same text raises nothing.
                if (value == null || value.Equals(mPassword))
                {
                    return;
                }
                mPassword = value;
                RaisePropertyChanged("Password");
            }
        }

        private double mWindowWidth = (double)Utils.Res.GetDimension("minCallSessionWindowWidth");
        public double WindowWidth
        {
            get
            {
                return mWindowWidth;
            }
            set
            {
                // The minimum is read again on each set, and smaller values are raised to it. If
                // the resource gives 600, setting 450 stores 600, while larger values pass
                // unchanged.
                var minWidth = (double)Utils.Res.GetDimension("minCallSessionWindowWidth");
                if (value < minWidth)
                {
                    value = minWidth;
                }
                mWindowWidth = value;
                RaisePropertyChanged("WindowWidth");
            }
        }


        private double mWindowHeight = (double)Utils.Res.GetDimension("minCallSessionWindowHeight");
        public double WindowHeight
        {
            get
            {
                return mWindowHeight;
            }
            set
            {
                // Unlike WindowWidth, no minimum is enforced here; only the initial value comes
                // from the minimum height resource.
                mWindowHeight = value;
                RaisePropertyChanged("WindowHeight");
            }
        }

        /// <summary>
        /// Defaults to false, so the window is not kept on top until this is set.
        /// </summary>
        bool topmost;
        /// <summary>
        /// 窗口置顶
        /// </summary>
        public bool Topmost
        {
            get
            {
                return topmost;
            }
            set
            {
                topmost = value;
                RaisePropertyChanged("Topmost");
            }
        }

        /// <summary>
        /// Copied from the account service when the object is constructed. Later changes there are
        /// not reflected unless this setter is called.
        /// </summary>
        string localDisplayName = AccountService.GetService().DisplayName;
        /// <summary>
        /// 本端displayname
        /// </summary>
        public string LocalDisplayName
        {
            get
            {
                return localDisplayName;
            }
            set
            {
                localDisplayName = value;
                RaisePropertyChanged("LocalDisplayName");
            }
        }

        private Visibility layoutGridVisibility = Visibility.Visible;
        public Visibility LayoutGridVisibility
        {
            get
            {
                return layoutGridVisibility;
            }
            set
            {
                layoutGridVisibility = value;
                RaisePropertyChanged("LayoutGridVisibility");
            }
        }

        private BitmapImage mholdStateIconImg = Utils.Res.GetBitmapImage("imgDefaultContactBig");
        /// <summary>
        /// 等待插播图片
        /// </summary>
        public BitmapImage HoldStateIconImg
        {
            get
            {
                return mholdStateIconImg;
            }
            set
            {
                // A null image is ignored, so the default contact image or the last one set stays
                // shown.
                if(value != null)
                {
                    mholdStateIconImg = value;
                    RaisePropertyChanged("HoldStateIconImg");
                }
            }
        }
        /// <summary>
        /// 等待插播遮罩元素
        /// </summary>
        private Visibility mOnHoldElementVisibility = Visibility.Collapsed;
        /// <summary>
        /// Collapsed by default, so the hold overlay appears only after something sets it to
        /// Visible.
        /// </summary>
        public Visibility OnHoldElementVisibility
        {
            get
            {
                return mOnHoldElementVisibility;
            }
            set
            {
                mOnHoldElementVisibility = value;
                RaisePropertyChanged("OnHoldElementVisibility");
            }
        }

        string title;
        public string CommonTitle
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
                RaisePropertyChanged("CommonTitle");
            }
        }

        string caption;
        public string CommonCaption
        {
            get
            {
                return caption;
            }

            set
            {
                caption = value;
                RaisePropertyChanged("CommonCaption");
            }
        }

        /// <summary>
        /// EncryptTip and the two encryption images below start null and have no default. The view
        /// has nothing to show for them until a setter runs.
        /// </summary>
        string encryptTip;
        public string EncryptTip
        {
            get
            {
                return encryptTip;
            }
            set
            {
                encryptTip = value;
                RaisePropertyChanged("EncryptTip");
            }
        }

        ImageSource encryptNormalImage;
        public ImageSource EncryptNormalImage
        {
            get
            {
                return encryptNormalImage;
            }
            set
            {
                encryptNormalImage = value;
                RaisePropertyChanged("EncryptNormalImage");
            }
        }

        ImageSource encryptHoverImage;
        public ImageSource EncryptHoverImage
        {
            get
            {
                return encryptHoverImage;
            }
            set
            {
                encryptHoverImage = value;
                RaisePropertyChanged("EncryptHoverImage");
            }
        }

    }
}
