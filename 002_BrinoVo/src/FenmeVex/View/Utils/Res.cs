/*
 * Typed lookups of application resources by key. Each getter calls TryFindResource on the current
 * application and returns the value when its runtime type matches. Otherwise it logs an error and
 * returns a fallback of empty string, 0, null or default, so a missing key does not throw. The two
 * brush methods parse color text instead.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using log4net;
using System.Windows.Controls;
using UICommons;

namespace FenmeVex.View.Utils
{
    public class Res
    {
        private static readonly ILog Log = LogManager.GetLogger("Res");

        /// <summary>
        /// One BrushConverter, created on first use and shared by ToBrush.
        /// </summary>
        private static readonly Lazy<BrushConverter> BrushConverterLazy = new Lazy<BrushConverter>(() => new BrushConverter());
        private Res()
        {
        }

        public static string GetString(string key)
        {
            object value = Application.Current.TryFindResource(key);
            if (value is string)
            {
                return value.ToString();
            }

            Log.Error(string.Format("{0} is not found or value:{1} is not string!", key, value));
            return string.Empty;
        }

        public static double GetDimension(string key)
        {
            object value = Application.Current.TryFindResource(key);
            // Only a boxed double passes; a resource stored as another numeric type returns 0.
            if (value is double)
            {
                return (double)value;
            }

            Log.Error(string.Format("{0} is not found or value:{1} is not double!", key, value));
            return 0;
        }

        public static BitmapImage GetBitmapImage(string key)
        {
            object value = Application.Current.TryFindResource(key);
            if (value is BitmapImage)
            {
                return value as BitmapImage;
            }

            Log.Error(string.Format("{0} is not found or value:{1} is not BitmapImage!", key, value));
            return null;
        }

        public static Brush GetBrush(string key)
        {
            object value = Application.Current.TryFindResource(key);
            if (value is Brush)
            {
                return value as Brush;
            }

            Log.Error(string.Format("{0} is not found or value:{1} is not Brush!", key, value));
            return null;
        }

        public static Brush ConvertStringToBrush(string brushText)
        {
            // A new converter is made on each call, and text it cannot parse throws instead of
            // returning null.
            return new BrushConverter().ConvertFromString(brushText) as Brush;
        }

        public static T[] GetArray<T>(string key)
        {
            object value = Application.Current.TryFindResource(key);
            // Array covariance lets an array of a derived reference type match as well, for
            // example a string[] when T is object.
            if (value is T[])
            {
                return value as T[];
            }

            Log.Error(string.Format("{0} is not found or value:{1} is not {2} array!", key, value, typeof(T)));
            return null;
        }

        public static T GetObject<T>(string key)
        {
            object value = Application.Current.TryFindResource(key);
            if (value is T)
            {
                return (T)value;
            }

            Log.Error(string.Format("{0} is not found or value:{1} is not {2}!", key, value, typeof(T)));
            // default(T) is null for reference types and zero for numeric ones, so a missing
            // numeric key cannot be told apart from a stored 0.
            return default(T);
        }

        public static Brush ToBrush(string color)
        {
            // Text the converter cannot parse throws here, unlike in the getters.
            return (Brush)BrushConverterLazy.Value.ConvertFromString(color);
        }


    }

}
