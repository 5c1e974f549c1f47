using VellaLix.Utils.Common;

namespace VellaLix.Module.RestAPI
{
	/// <summary>
	/// 对讲磁盘使用情况
	///type: -1:")未挂载 0:"内部存储 1:"外部存储 2:"HEADSET" 3:"USB device" 4:"BLUETOOTH Connection" 5:"HDMI device" 6:"TransMedium",
	/// </summary>
	public class PairDiskSpaceInfo
	{   
        /// <summary>
        /// -1:")未挂载 0:"内部存储 1:"外部存储 2:"HEADSET" 3:"USB device" 4:"BLUETOOTH Connection" 5:"HDMI device" 6:"TransMedium
        /// </summary>
        public int type { get ; set ;}

        /// <summary>
		/// 可以磁盘使用量
        /// </summary>
        public long avail { get ; set ;}

        /// <summary>
		/// 磁盘总量
        /// </summary>
        public long total { get ; set ;}
    }
}
