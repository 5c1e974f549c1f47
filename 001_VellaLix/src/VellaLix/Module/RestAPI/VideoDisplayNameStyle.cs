/*
 * Style for a displayed name: position, RGB colour strings, background alpha, font family and
 * size.
 */
namespace VellaLix.Module.RestAPI
{
    public class VideoDisplayNameStyle
    {
        public string position;
        
        public string TextForegroundRGB;
        
        public string TextBackgroundRGB;
        
        public double TextBackgroundAlpha;
        
        public string FontFamily;
        
        public int FontSize;
    }
}
