namespace FenmeVex.View
{
    /// <summary>
    /// 通话统计表格的一行(最多 6 列)
    /// </summary>
    public class CallStatictisLineItems
    {
        public string mItem1 { get; set; }
        public string mItem2 { get; set; }
        public string mItem3 { get; set; }
        public string mItem4 { get; set; }
        public string mItem5 { get; set; }
        public string mItem6 { get; set; }
    }
}
