/*
 * Converts a bound value to a Visibility in XAML, and can be used directly as a markup extension
 * because ProvideValue returns the instance itself.
 */
using System;
using System.Windows.Data;
using System.Windows;


namespace FenmeVex.ViewModel
{
    public class StringToVisibilityConverter : System.Windows.Markup.MarkupExtension, IValueConverter
    {
        /// <summary>
        /// Only text equal to "Collapsed" gives Collapsed; every other value, including "Hidden",
        /// gives Visible. A null value throws on ToString, and ConvertBack returns null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.ToString() == Visibility.Collapsed.ToString())
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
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
