/*
 * One point of a drawn line as serialized in whiteboard and annotation messages.
 */
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// 白板/批注线条上的一个点, 坐标为相对画布的比例值(0~1000).
    /// 线条的第一个点带颜色(c)和线宽(w); 线条最后一个点的 w 为 0, 表示线条结束; 其余点不带 c/w.
    /// </summary>
    [DataContract]
    public class WhiteboardPoint
    {
        [DataMember(IsRequired = false)]
        public double x { get; set; }
        [DataMember(IsRequired = false)]
        public double y { get; set; }
        /// <summary>
        /// Nullable, so an unset width is left out of the JSON, while an explicit 0 is not null and
        /// is still written.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public int? w { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string c { get; set; }
    }
}
