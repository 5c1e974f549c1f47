/*
 * One row of a six-column table held as plain string properties, each starting as an empty string,
 * so a binding sees null only if a caller assigns it.
 */
namespace FenmeVex.View
{
    /// <summary>
    /// 会中统计表格的一行
    /// </summary>
    public class CallStatictisLineItems
    {
        public string mItem1 { get; set; } = string.Empty;
        public string mItem2 { get; set; } = string.Empty;
        public string mItem3 { get; set; } = string.Empty;
        public string mItem4 { get; set; } = string.Empty;
        public string mItem5 { get; set; } = string.Empty;
        public string mItem6 { get; set; } = string.Empty;
    }
}
