/*
 * Exposes one shared profile view model whose name and number are read from MainViewModel on every
 * get. The images fall back in a chain: SmallPreviewImage uses UserHeaderImage when unset, which
 * in turn uses MainViewModel's RoundImage, so assigning null restores the fallback. The
 * constructor is private, and the nested holder's static field supplies the single instance that
 * GetInstance returns.
 */
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;

namespace FenmeVex.ViewModel
{
    public class ProfileViewModel : ObservableObject
    {
        private ProfileViewModel()
        {
        }

        public static ProfileViewModel GetInstance()
        {
            return InstanceHolder.Instance;
        }


        /// <summary>
        /// No change notification is raised for this property, so bindings only update when they
        /// read it again.
        /// </summary>
        public string UserName => MainViewModel.GetInstance().UserDisplayName;

        public string UserPhoneNumber => MainViewModel.GetInstance().UserNumber;

        private BitmapImage mCurrentHeaderImage;
        public BitmapImage UserHeaderImage
        {
            get => mCurrentHeaderImage ?? MainViewModel.GetInstance().RoundImage;
            set
            {
                mCurrentHeaderImage = value;
                RaisePropertyChanged("UserHeaderImage");
            }
        }

        private BitmapImage smallPreviewImage;
        public BitmapImage SmallPreviewImage
        {
            get => smallPreviewImage ?? UserHeaderImage;
            set
            {
                smallPreviewImage = value;
                RaisePropertyChanged("SmallPreviewImage");
            }
        }

        private bool isZoomButtonEnable = false;
        public bool IsZoomButtonEnable
        {
            get => isZoomButtonEnable;
            set
            {
                isZoomButtonEnable = value;
                RaisePropertyChanged("IsZoomButtonEnable");
            }
        }

        private static class InstanceHolder
        {
            public static readonly ProfileViewModel Instance = new ProfileViewModel();
        }

    }



}
