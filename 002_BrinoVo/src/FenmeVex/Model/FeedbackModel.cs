/*
 * Holds bindable text, images and visibility flags for a feedback and customer-service page, with
 * two hint texts and a QR image loaded from resources when an instance is constructed. Three
 * contact setters ignore blank input, so an existing value survives an empty update. The
 * customer-service visibility is forced to Collapsed whenever the address info reports the account
 * outside the default partition. Other setters store the value and raise a change notification
 * named after the property.
 */
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using FenmeVex.Service;
using FenmeVex.View.Utils;
using log4net;
using System.Windows;

namespace FenmeVex.Model
{
    public class FeedbackModel : ObservableObject
    {
        private ILog log = LogManager.GetLogger("FeedbackModel");

        private string mCustomServiceNemo = string.Empty;

        public string CustomServiceNemo
        {
            get { return mCustomServiceNemo; }
            set
            {
                // Null, empty or whitespace-only values return early: the field keeps its previous
                // text and no notification is raised, so a caller cannot clear this property by
                // assigning an empty string.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                mCustomServiceNemo = value;
                RaisePropertyChanged("CustomServiceNemo");
            }
        }

        private string mCustomerServicePhone = string.Empty;

        public string CustomerServicePhone
        {
            get { return mCustomerServicePhone; }
            set
            {
                // Same blank-input rule as CustomServiceNemo.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                mCustomerServicePhone = value;
                RaisePropertyChanged("CustomerServicePhone");
            }
        }

        private string mOfficialSite = string.Empty;

        public string OfficialSite
        {
            get { return mOfficialSite; }
            set
            {
                // Same rule: blank values are dropped silently.
                if (string.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                mOfficialSite = value;
                RaisePropertyChanged("OfficialSite");
            }
        }

        private string mFeedbackContent = string.Empty;

        public string FeedbackContent
        {
            get { return mFeedbackContent; }

            set
            {
                mFeedbackContent = value;
                RaisePropertyChanged("FeedbackContent");
            }
        }

        /// <summary>
        /// Resource lookups in field initializers run once per instance, so these defaults reflect
        /// the resource values current at construction.
        /// </summary>
        private string mCustomNemoNumberHint = Res.GetString("feedbackNemoNumber");
        public string CustomNemoNumberHint
        {
            get { return mCustomNemoNumberHint; }
            set
            {
                if (string.IsNullOrWhiteSpace(mCustomNemoNumberHint) 
                    || value.Equals(mCustomNemoNumberHint))
                {
                    return;
                }

                mCustomNemoNumberHint = value;
                RaisePropertyChanged("CustomNemoNumberHint");
            }
        }

        private string mLogUploadProgress = string.Empty;
        public string LogUploadProgress
        {
            get { return mLogUploadProgress; }
            set
            {
                mLogUploadProgress = value;
                RaisePropertyChanged("LogUploadProgress");
            }
        }

        /// <summary>
        /// Unlike the contact setters, this one accepts any value, including null or empty.
        /// </summary>
        private string mWechatName = Res.GetString("feedbackWechatNumber");
        public string WeChatName
        {
            get { return mWechatName; }
            set
            {
                mWechatName = value;
                RaisePropertyChanged("WeChatName");
            }
        }

        private Visibility mCustomServiceNemoVisibility = Visibility.Visible;

        public Visibility CustomServiceNemoVisibility
        {
            get
            {
                // The getter writes the field as well as reading it: outside the default partition
                // the stored value becomes Collapsed and stays so, whatever was assigned before.
                if (!DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                {
                    mCustomServiceNemoVisibility = Visibility.Collapsed;
                }

                // 定制版不显示，其他版本均需显示
                return mCustomServiceNemoVisibility;
            }

            set
            {
                // The assigned value is stored first and then overridden, so assigning Visible
                // outside the default partition still ends as Collapsed, and a notification is
                // raised either way.
                mCustomServiceNemoVisibility = value;
                if (!DatabaseService.GetService().AddressInfo.isInDefaultPartition)
                {
                    mCustomServiceNemoVisibility = Visibility.Collapsed;
                }

                RaisePropertyChanged("CustomServiceNemoVisibility");
            }
        }

        private Visibility mOfficialSiteVisibility = Visibility.Visible;

        public Visibility OfficialSiteVisibility
        {
            get { return mOfficialSiteVisibility; }

            set
            {
                mOfficialSiteVisibility = value;
                RaisePropertyChanged("OfficialSiteVisibility");
            }
        }

        private Visibility mCustomeServicePhoneVisiBility = Visibility.Visible;

        public Visibility CustomeServicePhoneVisiBility
        {
            get { return mCustomeServicePhoneVisiBility; }

            set
            {
                mCustomeServicePhoneVisiBility = value;
                RaisePropertyChanged("CustomeServicePhoneVisiBility");
            }
        }

        private Visibility mQrCodeVisible = Visibility.Visible;

        public Visibility QRCodeVisible
        {
            get { return mQrCodeVisible; }

            set
            {
                mQrCodeVisible = value;
                RaisePropertyChanged("QRCodeVisible");
            }
        }

        /// <summary>
        /// Starts Collapsed, unlike the other visibility flags in this model, so the hint area is
        /// hidden until a caller shows it.
        /// </summary>
        private Visibility mFeedbackHintBdVisibility = Visibility.Collapsed;

        public Visibility FeedbackHintBdVisibility
        {
            get { return mFeedbackHintBdVisibility; }

            set
            {
                mFeedbackHintBdVisibility = value;
                RaisePropertyChanged("FeedbackHintBdVisibility");
            }
        }

        private Visibility mServiceInfoVisible= Visibility.Visible;

        public Visibility ServiceInfoVisible
        {
            get{ return mServiceInfoVisible; }

            set
            {
                mServiceInfoVisible = value;
                RaisePropertyChanged("ServiceInfoVisible");
            }
        }

        /// <summary>
        /// Loaded once when the model is constructed; assigning a new image raises WeChatImage so
        /// the bound view swaps it.
        /// </summary>
        private BitmapImage mWechatImage = Res.GetBitmapImage("imgSettingsWechatTorreRa");
        public BitmapImage WeChatImage
        {
            get { return mWechatImage; }
            set
            {
                mWechatImage = value;
                RaisePropertyChanged("WeChatImage");
            }
        }
    }
}
