/*
 * Static helpers that style a caption's OutlinedText from a CaptionNotify message. GetSplitCount
 * counts the lines, and UpdateCaptionFontSize uses that count to pick a font size and text box
 * limits. The background and foreground methods turn the message's colour strings into brushes,
 * with fixed styles as the fallback when a value is missing or malformed.
 */
using VellaLix.Module.RestAPI;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UICommons.Base;
using log4net;
using System.Windows.Interop;

namespace FenmeVex.View.Utils
{
    public class CaptionUtil
    {
        /// <summary>
        /// Private constructor: the class is used only through its static members.
        /// </summary>
        private CaptionUtil() { }

        private static readonly ILog Log = log4net.LogManager.GetLogger(nameof(CaptionUtil));

        public static int GetSplitCount(CaptionNotify caption)
        {

            string[] splitNewLine = { "\r\n" };
            string[] strList = caption.content.Split(splitNewLine, StringSplitOptions.None);
            // The result is one more than the number of lines. CRLF is tried first, and if that
            // leaves a single piece, bare LF is tried. Example: "a\nb" gives one CRLF piece and
            // then two LF pieces, so 3; "a" gives 2.
            int splitCount = 1 + strList.Length;
            if (splitCount == 2)
            {
                if (caption.content.Contains('\n'))
                {
                    string[] split = { "\n" };
                    strList = caption.content.Split(split, StringSplitOptions.None);
                    splitCount = 1 + strList.Length;
                }
            }
            return splitCount;
        }

        public static void UpdateCaptionFontSize(Double ownerWidth, CaptionNotify caption, OutlinedText captioContent, int splitCount)
        {
            if (!String.IsNullOrEmpty(caption.fontSize))
            {
                captioContent.MaxTextWidth = ownerWidth;

                // Ordinal, case-sensitive match: "big" gives 26, "middle" 22, "small" 18, and any
                // other non-empty value 22.
                if (string.CompareOrdinal(caption.fontSize, "big") == 0)
                {
                    captioContent.FontSize = 26;
                }
                else if (string.CompareOrdinal(caption.fontSize, "middle") == 0)
                {
                    captioContent.FontSize = 22;
                }
                else if (string.CompareOrdinal(caption.fontSize, "small") == 0)
                {
                    captioContent.FontSize = 18;
                }
                else
                {
                    captioContent.FontSize = 22;
                }
                var fFormat = new FontFamily("Microsoft YaHei Bold");
                // Line height is the font size times the family's line spacing, rounded up. For
                // example, 22 with a spacing of 1.32 gives 30.
                double lineHeight = System.Math.Ceiling(captioContent.FontSize * fFormat.LineSpacing);

                // More lines get height times the count, which leaves room for one extra line
                // because the count is lines plus one.
                if (splitCount == 2) // for one line, display bigger
                    captioContent.MaxTextHeight = lineHeight + 18;
                else
                    captioContent.MaxTextHeight = lineHeight * splitCount;
            }
            else
            {
                // With no font size, only the size is set, to 36; the width and height limits keep
                // their previous values.
                Log.Warn("parse caption font size failed " + caption.fontSize + " , user default fontsize");
                captioContent.FontSize = 36;
            }
        }

        public static void UpdateCaptionBackground(CaptionNotify caption, OutlinedText captioContent, VideoLabel win)
        {
            if (win == null)
            {
                Log.Error("VideoLabel is Null,return");
                return;
            }

            // With no background colour, the text gets a 1-unit outline in the resource colour,
            // and both the label window and its Grid become transparent.
            if (String.IsNullOrEmpty(caption.backgroundRGB))
            {
                // custom the caption border color
                captioContent.Stroke = (Brush)Application.Current.FindResource("WindowContentFontColor");
                captioContent.StrokeThickness = 1;
                Log.Warn("parse caption background rgb:" + caption.backgroundRGB);
                win.Background = Brushes.Transparent;
                if ((Grid)win.Content == null)
                {
                    Log.Error("(Grid)win.Content is Null,return");
                    return;
                }
                ((Grid)win.Content).Background = Brushes.Transparent;
            }
            else
            {
                captioContent.StrokeThickness = 0;
                // With a colour, the outline is removed and the colour goes on the Grid content,
                // not on the window.
                var iBackgroundColor = ColorConverter.ConvertFromString(caption.backgroundRGB);
                if (iBackgroundColor == null)
                    Log.Warn("parse caption background rgb:" + caption.backgroundRGB);
                else
                {
                    var color = new SolidColorBrush((Color)iBackgroundColor);
                    if ((Grid)win.Content == null)
                    {
                        Log.Error("(Grid)win.Content is Null,return");
                        return;
                    }
                    ((Grid)win.Content).Background = color;

                    double d = 0;
                    // Alpha is a percentage from 0 to 100, rounded to two decimals, so "55" gives
                    // 0.55. A value out of range or unparsable leaves the brush at its default
                    // full opacity.
                    if (Double.TryParse(caption.backgroundAlpha, out d)
                        && d >= 0 && d <= 100)
                    {
                        color.Opacity = Convert.ToDouble((Convert.ToDouble(caption.backgroundAlpha) / 100.0).ToString("0.00"));
                    }
                    else
                    {
                        Log.Warn("parse caption background  alpha:" + caption.backgroundAlpha);
                    }
                }
            }
        }

        public static void UpdateCaptionForeground(CaptionNotify caption, OutlinedText captioContent)
        {
            // custom the node foreground
            Brush iFontColor = null;
            // Only #RGB or #RRGGBB passes, so a value with an alpha channel or a named colour
            // falls back to white fill.
            if (!String.IsNullOrEmpty(caption.fontRGB) && Regex.IsMatch(caption.fontRGB, @"^#([0-9a-fA-F]{6}|[0-9a-fA-F]{3})$"))
            {
                var colorObj = ColorConverter.ConvertFromString(caption.fontRGB);
                if (colorObj is Color com)
                {
                    iFontColor = new SolidColorBrush(com);
                }
            }
            captioContent.Fill = iFontColor ?? Brushes.White;
        }
    }
}
