/*
 * A relayed DRAW_LINE segment; its helpers read the end-of-line and style markers that the sender
 * put on its points.
 */
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// 服务器转发的 DRAW_LINE: 一条线的一段. id 为画线人的 uid, seq 为其线条序号 (id + seq 确定一条线), c 为所在页.
    /// </summary>
    [DataContract]
    public class DrawLineResponseData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public string id { get; set; }
        [DataMember(IsRequired = false)]
        public int seq { get; set; }
        [DataMember(IsRequired = false)]
        public int c { get; set; }
        [DataMember(IsRequired = false)]
        public WhiteboardPoint[] p { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string cid { get; set; }

        // 最后一个点线宽为0: 线条结束
        public bool IsLineEnd()
        {
            // Checks for a null array, an empty array and a null last point before testing w, so a
            // malformed segment reports false instead of throwing.
            return p != null && p.Length > 0 && p[p.Length - 1] != null && p[p.Length - 1].w == 0;
        }

        // 这一段是否带了线条的颜色和线宽(线条的第一段才带)
        public bool IsColorAndWidthDefined(out string color, out int width)
        {
            // These defaults are returned when no point qualifies.
            color = string.Empty;
            width = 0;
            if (p != null)
            {
                foreach (WhiteboardPoint point in p)
                {
                    // The first point with a non-null c and a w above zero wins; a null w fails
                    // the comparison, and w 0 (the end marker) never counts as a style.
                    if (point != null && point.c != null && point.w > 0)
                    {
                        color = point.c;
                        width = point.w.Value;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
