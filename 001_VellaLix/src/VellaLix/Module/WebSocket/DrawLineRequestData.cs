/*
 * Serializable DRAW_LINE request built from screen points; the constructors mark the first point
 * with color and width, and the last point with width 0 when the line is finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using VellaLix.Utils.Common;

namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// DRAW_LINE 请求: 本端画的一段线. 服务器加上画线人(id)和线条序号(seq)后以 DrawLineResponseData 转发给白板/批注里的各端.
    /// </summary>
    [DataContract]
    public class DrawLineRequestData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }
        [DataMember(IsRequired = false)]
        public WhiteboardPoint[] p { get; set; }
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string cid { get; set; }

        // 线条的后续一段
        public DrawLineRequestData(List<Point> pointList, bool isComplete)
            : this(pointList, isComplete, null, 0)
        {
        }

        // 新线条的第一段: 第一个点带颜色和线宽
        public DrawLineRequestData(List<Point> pointList, bool isComplete, string color, int width)
        {
            type = (int)WhiteboardCommandType.DRAW_LINE;
            // Points are copied into new WhiteboardPoint objects that carry only x and y.
            p = pointList.Select(point => new WhiteboardPoint { x = point.X, y = point.Y }).ToArray();
            if (p.Length > 0)
            {
                // A null color, as passed by the two-argument constructor, leaves the first point
                // without c and w.
                if (color != null)
                {
                    p[0].c = color;
                    p[0].w = width;
                }
                if (isComplete)
                {
                    // This runs after the color step, so a complete one-point line with color
                    // "red" and width 3 ends up with c "red" and w 0.
                    p[p.Length - 1].w = 0;
                }
            }
        }

        public string ToJsonString()
        {
            return JsonUtil.toJson(this);
        }
    }
}
