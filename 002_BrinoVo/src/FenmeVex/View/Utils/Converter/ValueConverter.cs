/*
 * Two one-way binding converters from a nullable bool to Visibility. One maps true to Visible, the
 * other maps false to Visible. Both return Collapsed for null or non-bool values. ConvertBack
 * throws, so neither supports two-way bindings.
 */
using FenmeVex.ViewModel;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenmeVex.View.Utils.Converter
{
    class NullBoolToVisiableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // `as bool?` yields null for both null and non-bool input. A string "true", for
            // example, gives Collapsed.
            var nullBool = value as bool?;
            if (nullBool.HasValue)
            {
                return nullBool.Value ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    class NullBoolReverseToVisiableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var nullBool = value as bool?;
            if (nullBool.HasValue)
            {
                // Null is not treated as false here, so it yields Collapsed rather than Visible.
                return nullBool.Value ? Visibility.Collapsed : Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any two-way or OneWayToSource binding using this converter throws when the target
            // value changes.
            throw new NotImplementedException();
        }
    }
}
