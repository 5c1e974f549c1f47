namespace FenmeVex.Controls
{
    /// <summary>
    /// Direction of the Marquee Animation
    /// </summary>
    public enum MarqueeType
    {
        /// <summary>
        /// LeftToRight is the default value, since it is zero.
        /// </summary>
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }
}
