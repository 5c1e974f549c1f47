/*
 * Helpers that split Win32.RectThumbnail rectangles into equal columns or rows and then sort the
 * pieces in reading order. Splitting horizontally and then vertically gives a grid, and SortRects
 * orders it row by row.
 */
using System.Collections.Generic;
using System.Linq;
using UICommons.Base;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// 把共享选择窗口的区域切成缩略图格子
    /// </summary>
    public static class RectUtils
    {
        /// <summary>
        /// 每个矩形横向等分为 count 列
        /// </summary>
        public static List<Win32.RectThumbnail> SplitHorizontaly(List<Win32.RectThumbnail> rects, int count)
        {
            List<Win32.RectThumbnail> result = new List<Win32.RectThumbnail>();
            foreach (Win32.RectThumbnail rect in rects)
            {
                // Integer division drops the remainder, so the last column ends short of the right
                // edge. For example, a width of 100 split into 3 gives 33-pixel columns at 0, 33
                // and 66, ending at 99. A count of zero throws DivideByZeroException.
                int width = (rect.Right - rect.Left) / count;
                for (int i = 0; i < count; i++)
                {
                    int left = rect.Left + i * width;
                    result.Add(new Win32.RectThumbnail(left, rect.Top, left + width, rect.Bottom));
                }
            }
            return result;
        }

        /// <summary>
        /// 每个矩形纵向等分为 count 行
        /// </summary>
        public static List<Win32.RectThumbnail> SplitVertically(List<Win32.RectThumbnail> rects, int count)
        {
            List<Win32.RectThumbnail> result = new List<Win32.RectThumbnail>();
            foreach (Win32.RectThumbnail rect in rects)
            {
                // The same remainder and zero-count rules apply to rows.
                int height = (rect.Bottom - rect.Top) / count;
                for (int i = 0; i < count; i++)
                {
                    int top = rect.Top + i * height;
                    result.Add(new Win32.RectThumbnail(rect.Left, top, rect.Right, top + height));
                }
            }
            return result;
        }

        /// <summary>
        /// 按行(从上到下)再按列(从左到右)排序
        /// </summary>
        public static List<Win32.RectThumbnail> SortRects(List<Win32.RectThumbnail> rects)
        {
            // OrderBy and ThenBy are stable, so rectangles with equal Top and Left keep their
            // input order.
            return rects.OrderBy(r => r.Top).ThenBy(r => r.Left).ToList();
        }
    }
}
