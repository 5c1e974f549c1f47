/*
 * Computes a margin with top 3 and a left offset from three bound widths, for positioning an
 * element; ConvertBack is not supported.
 */
using log4net;
using FenmeVex.Model;
using FenmeVex.Util;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace FenmeVex.View.Utils
{
    public class MettingNumConverter : IMultiValueConverter
    {
        ILog log = LogManager.GetLogger(typeof(MettingNumConverter).Name);
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Thickness margin = new Thickness(0, 3, 0, 0);
            // With fewer than three values, Left stays 0.
            if (values == null || values.Length < 3)
            {
                return margin;
            }
            double w1 = StringHelper.ToDouble(values[0].ToString());
            double w2 = StringHelper.ToDouble(values[1].ToString());
            double w3 = StringHelper.ToDouble(values[2].ToString());
            double wMax = Math.Max(w2, w3);
            // Half of the first width plus half of the larger of the other two, minus 2. Example:
            // 100, 40, 60 gives 50 + 30 - 2 = 78. Negative results are clamped to 0.
            double left = w1 / 2 + wMax / 2-2;
            margin.Left = Math.Max(left, 0);
            log.Debug($"MettingNumConverter margin:left:{margin.Left};top:{margin.Top};bottom:{margin.Bottom};right:{margin.Right}");
            return margin;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
