/*
 * Holds one entry of the call history: the peer device, a timestamp in DateTime ticks, a category
 * (CALLING or CALLED), and the default avatar and frame images chosen by device type. A record is
 * built either from a live DeviceInfo or from a stored DBCallRecordInfo row, and
 * convertToCallRecordInfo maps it back to a row. getDeviceType and deviceTypeToInt32 translate the
 * device type between the row's integer and the enum. ShowTime formats the stored ticks against
 * the current time for display.
 */
using System;
using WinXYSDK;
using System.Windows.Media.Imaging;
using System.Windows;
using log4net;
using VellaLix.Service.Types;

namespace FenmeVex.ViewModel
{
    class CallRecord
    {
        /// <summary>
        /// Category codes stored in the category field and persisted unchanged in the database row;
        /// CALLING is the default when no category is given.
        /// </summary>
        public const int CALLING = 0;
        public const int CALLED = 1;

        private DeviceInfo peer;

        private Int64 date; //时间：Ticks:100纳秒

        private int category;   //类别：呼叫中，已接受

        private BitmapImage frameImage;    //头像图片

        private BitmapImage image;

        /// <summary>
        /// Keeps the result of device.Clone() and not the caller's instance, and stamps the record
        /// with the current time. Nemo devices get both a contact image and a frame; any other type
        /// gets only a frame and leaves image null.
        /// </summary>
        public CallRecord(DeviceInfo device, int category)
        {
            this.peer = device.Clone();
            this.date = DateTime.Now.Ticks;
            this.category = category;
            if (device.Type == EDeviceType.EDTNemo)
            {
                this.image = Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
                this.frameImage = Application.Current.FindResource("imageNemoBG") as BitmapImage;
            }
            else
            {
                this.frameImage = Application.Current.FindResource("imageDefaulConference") as BitmapImage;
            }
        }

        /// <summary>
        /// Same as the two-argument constructor with the category fixed to CALLING.
        /// </summary>
        public CallRecord(DeviceInfo device)
        {
            this.peer = device.Clone();
            this.date = DateTime.Now.Ticks;
            this.category = CALLING;
            if (device.Type == EDeviceType.EDTNemo)
            {
                this.image = Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
                this.frameImage = Application.Current.FindResource("imageNemoBG") as BitmapImage;
            }
            else
            {
                this.frameImage = Application.Current.FindResource("imageDefaulConference") as BitmapImage;
            }
        }

        /// <summary>
        /// Rebuilds a record from a stored row. Every string column is trimmed, so a null column
        /// throws; the numeric type goes through getDeviceType; and the stored date and category
        /// are kept rather than replaced by the current time.
        /// </summary>
        public CallRecord(DBCallRecordInfo info)
        {
            this.peer = new DeviceInfo(info.id.Trim(),
                info.displayName.Trim(), info.dialNumber.Trim(),
                info.portrailUrl.Trim(), getDeviceType(info.type),
                string.Empty,
                info.needPassword);
            this.date = info.date;
            this.category = info.category;

            if (peer.Type == EDeviceType.EDTNemo)
            {
                this.image = Application.Current.FindResource("imageDefaulContact104") as BitmapImage;
                this.frameImage = Application.Current.FindResource("imageNemoBG") as BitmapImage;
            }
            else
            {
                this.frameImage = Application.Current.FindResource("imageDefaulConference") as BitmapImage;
            }
        }

        public DBCallRecordInfo convertToCallRecordInfo()
        {
            DBCallRecordInfo info = new DBCallRecordInfo();
            info.displayName = this.peer.DisplayName;
            info.dialNumber = this.peer.Number;
            info.portrailUrl = this.peer.AvatarUrl;
            info.type = deviceTypeToInt32(this.peer.Type);
            info.needPassword = this.peer.NeedPassword;
            info.date = this.date;
            info.category = this.category;
            if (this.peer.Type == EDeviceType.EDTCloudMeetingRoom || this.peer.Type == EDeviceType.EDTNemo)
            {
                info.id = this.peer.Number + "@CONFNO";
            }
            return info;
        }

        public DeviceInfo Peer{ 
            get { return this.peer; } 
            set { this.peer = value; } }

        /// <summary>
        /// Chooses the format by comparing the stored time with now. A record from an earlier year
        /// shows year, month, day, hours and minutes. One from another day of this year shows
        /// month, day and time. One from today shows only hours and minutes. The setter ignores
        /// assignments.
        /// </summary>
        public string ShowTime
        {
            get
            {
                //转换成C#支持的datetime
                string time;
                DateTime now = new DateTime(DateTime.Now.Ticks);
                DateTime last = new DateTime(date);
                //当前时间的年与数据库里面的年份不同
                if (now.Year > last.Year)
                {
                    //返回年月日时分
                    time = String.Format("{0:yyyy-MM-dd HH:mm}", last);
                    return time;
                }

                //今年之内
                if ((now.Month > last.Month) || (last.Day != now.Day))
                {
                    //返回月日时分
                    time = String.Format("{0:MM-dd HH:mm}", last);
                }
                else
                {
                    //返回时分
                    time = String.Format("{0:HH:mm}", last);
                }

                return time;
            }

            set { }
        }

        public Int64 Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        public int Category
        {
            get { return this.category; }
            set { this.category = value; }
        }

        public BitmapImage Image {
            get { return this.image; }
            set { this.image = value; }
        }

        public BitmapImage FrameImage {
            get { return this.frameImage; }
            set { this.frameImage = value; }
        }

        /// <summary>
        /// Maps the stored integer to a device type: 1 is Nemo, 0 is cloud meeting room, and any
        /// other value is unknown. deviceTypeToInt32 is the inverse and writes -1 for every other
        /// type, which reads back as unknown.
        /// </summary>
        private EDeviceType getDeviceType(int type)
        {
            switch (type)
            {
                case 1:
                    return EDeviceType.EDTNemo;
                case 0:
                    return EDeviceType.EDTCloudMeetingRoom;
                default:
                    return EDeviceType.EDTUnknown;
            }
        }

        private int deviceTypeToInt32(EDeviceType type)
        {
            switch (type)
            {
                case EDeviceType.EDTCloudMeetingRoom:
                    return 0;
                case EDeviceType.EDTNemo:
                    return 1;
                default:
                    return -1;
            }
        }

    }
}
