/*
 * Converts a bound value to an image stretch mode in XAML, and can be used directly as a markup
 * extension because ProvideValue returns the instance itself.
 */
using System;
using System.Windows.Data;
using System.Windows;


namespace FenmeVex.ViewModel
{
    public class StringToStretchConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        /// <summary>
        /// A value whose text is "4" gives Stretch.None and anything else gives Stretch.Fill; a
        /// null value throws on ToString, and ConvertBack returns null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.ToString() == "4")
            {
                return System.Windows.Media.Stretch.None;
            }
            return System.Windows.Media.Stretch.Fill;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
