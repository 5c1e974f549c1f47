/*
 * Whiteboard color that keeps the text it was built from alongside the WPF Color made from it.
 */
using System.Windows.Media;

namespace FenmeVex.View
{
    public class WhiteboardColorData
    {
        private string mRgbaStr;
        private Color mColor;
        public string RgbaStr
        {
            get { return mRgbaStr; }
        }
        public Color Color
        {
            get { return mColor; }
        }

        public WhiteboardColorData(string rgbaStr)
        {
            mRgbaStr = rgbaStr;
            var drawColor = System.Drawing.ColorTranslator.FromHtml(mRgbaStr);
            // The parsed channels are rotated: parsed blue becomes alpha, alpha becomes red, red
            // becomes green and green becomes blue. Example: parsed A=FF R=00 G=00 B=80 gives
            // alpha 80, red FF, green 00, blue 00, matching a string written in RGBA order.
            mColor = Color.FromArgb(drawColor.B, drawColor.A, drawColor.R, drawColor.G);
        }

        public WhiteboardColorData(string rgbaStr, Color color)
        {
            mRgbaStr = rgbaStr;
            mColor = color;
        }
    }
}
