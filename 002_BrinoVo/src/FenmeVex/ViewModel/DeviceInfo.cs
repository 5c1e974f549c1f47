/*
 * Models a callable entry and a display wrapper that picks WPF image resources by the entry's
 * type. DeviceInfo holds an id, name, number, avatar, type and password, plus a NeedPassword flag.
 * It can be built from an EDeviceType value or from a text number type that it maps to one.
 * Equals, GetHashCode and Clone all use these same seven properties. DeviceDetail reads Info.Type
 * only in its constructor, so replacing Info later does not change the chosen images.
 */
using System;
using System.Windows.Media.Imaging;

namespace FenmeVex.ViewModel
{
    class DeviceDetail
    {
        private DeviceInfo info;
        private BitmapImage image;
        private BitmapImage frameImage;
        private bool listTitle;
        private bool noCallFunction;
		
        /// <summary>
        /// Resources are looked up on Application.Current, which must be set. FindResource throws
        /// when a key is missing, and the cast throws if the resource is not a BitmapImage. Only
        /// EDTNemo also gets an Image; every other type leaves Image null.
        /// </summary>
        public DeviceDetail(DeviceInfo info)
        {
            Info = info;
            if (info.Type == EDeviceType.EDTNemo)
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageNemoBG");
                Image = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
            }
            else if (info.Type == EDeviceType.EDTCloudMeetingRoom)
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulConference");
            }
            else if (info.Type == EDeviceType.EDTH323)
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageH323BG");
            }
            else if (info.Type == EDeviceType.EDTBRUCE)
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageBruceBG");
            }
            else if (info.Type == EDeviceType.EDTTVBOX)
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageBruceBG");
            }
            else if (info.Type == EDeviceType.EDTGroup)
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageGroupBG");
            }
            else
            {
                FrameImage = (BitmapImage)System.Windows.Application.Current.FindResource("imageDefaulContact104");
            }
            listTitle = false;
            noCallFunction = false;
		}
		
        public DeviceInfo Info
        {
            set { info = value; }
            get { return info; }
        }
        public BitmapImage Image
        {
            set { image = value; }
            get { return image; }
        }

        public BitmapImage FrameImage
        {
            set { frameImage = value; }
            get { return frameImage; }
        }

        public bool ListTitle
        {
            set { listTitle = value; }
            get { return listTitle; }
        }

        public bool NoCallFunction
        {
            set { noCallFunction = value; }
            get { return noCallFunction; }
        }
    }

    public class DeviceInfo
    {
        public string Id { set; get; }
        public string DisplayName { set; get; }
        public string Number { set; get; }
        public string AvatarUrl { set; get; }
        public bool NeedPassword { set; get; }
        public string Password { set; get; }
        public EDeviceType Type { set; get; }

        /// <summary>
        /// Only the password is replaced with an empty string when null, and NeedPassword is always
        /// false. Equals and GetHashCode call methods on each string property, so they expect
        /// non-null values.
        /// </summary>
        public DeviceInfo(string id, string displayName, string number, string url, EDeviceType type,string password)
        {
            Id = id;
            DisplayName = displayName;
            Number = number;
            AvatarUrl = url;
            Type = type;
            Password = password==null ? string.Empty : password;
            NeedPassword = false;
        }

        /// <summary>
        /// Each null string becomes empty, so later Equals and GetHashCode calls work on non-null
        /// values.
        /// </summary>
        public DeviceInfo(string id, string displayName, string number, string url, EDeviceType type, string password, bool needPassword)
        {
            Id = id==null ? string.Empty : id;
            DisplayName = displayName==null ? string.Empty : displayName;
            Number = number==null ? string.Empty : number;
            AvatarUrl = url==null ? string.Empty : url;
            Type = type;
            Password = password==null ? string.Empty : password;
            NeedPassword = needPassword;
        }
        

        public DeviceInfo(string id, string displayName, string number, string url, string numberType, string password, bool needPassword)
        {
            Id = id==null ? string.Empty : id;
            DisplayName = displayName==null ? string.Empty : displayName;
            Number = number==null ? string.Empty : number;
            AvatarUrl = url==null ? string.Empty : url;
            Password = password==null ? string.Empty : password;
            NeedPassword = needPassword;
            Type = EDeviceType.EDTUnknown;
            // Matching is exact and case-sensitive, and a null numberType matches nothing. For
            // example, "NEMO" gives EDTNemo, while "nemo" leaves EDTUnknown. CONFERENCE and CONFNO
            // both map to the cloud meeting room type.
            if ("CONFERENCE".Equals(numberType) || "CONFNO".Equals(numberType))
            {
                Type = EDeviceType.EDTCloudMeetingRoom;
            }
            else if ("H323".Equals(numberType))
            {
                Type = EDeviceType.EDTH323;
            }
            else if ("APP".Equals(numberType))
            {
                Type = EDeviceType.EDTAPP;
            }
            else if ("NEMO".Equals(numberType))
            {
                Type = EDeviceType.EDTNemo;
            }
            else if ("BRUCE".Equals(numberType))
            {
                Type = EDeviceType.EDTBRUCE;
            }
            else if ("TVBOX".Equals(numberType))
            {
                Type = EDeviceType.EDTTVBOX;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The as-cast yields null for any other type, so such comparisons return false rather
            // than throwing.
            DeviceInfo other = obj as DeviceInfo;
            if (other == null)
            {
                return false;
            }
            else
            {
                return Id.Equals(other.Id) && DisplayName.Equals(other.DisplayName) && Number.Equals(other.Number)
                    && AvatarUrl.Equals(other.AvatarUrl) && Type == other.Type && Password.Equals(other.Password)
                    && NeedPassword == other.NeedPassword;
            }
        }

        public DeviceInfo Clone()
        {
            // Passes the same seven values through the null-replacing constructor, so the copy is
            // Equal to the original and hashes alike.
            return new DeviceInfo(Id, DisplayName, Number, AvatarUrl, Type, Password, NeedPassword);
        }

        public override int GetHashCode()
        {
            // Combines the same seven values that Equals compares, so equal entries hash alike.
            // The bool adds 1 or 0, so entries differing only in NeedPassword differ in the lowest
            // bit, e.g. 6 ^ 1 = 7.
            return Id.GetHashCode() ^ DisplayName.GetHashCode() ^ Number.GetHashCode()
                ^ AvatarUrl.GetHashCode() ^ (int)Type ^ Password.GetHashCode() ^ (NeedPassword ? 1 : 0);
        }
    }
}
