/*
 * Registers three attached image properties, each defaulting to null, with the static Get and Set
 * accessor pairs that XAML uses to read and set them on any element. The class holds no state of
 * its own; each element carries its own three values.
 */
using System.Windows;
using System.Windows.Media;

namespace FenmeVex.View
{
    /// <summary>
    /// 按钮在正常/悬停/按下三种状态下的图片(附加属性，按钮模板绑定它们)
    /// </summary>
    public class ButtonImageDependencyObject : DependencyObject
    {
        /// <summary>
        /// The accessor names must be Get or Set plus the registered name, e.g. GetNormalImage for
        /// "NormalImage", for XAML to find them.
        /// </summary>
        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.RegisterAttached(
            "NormalImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new PropertyMetadata(null));
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.RegisterAttached(
            "HoverImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new PropertyMetadata(null));
        public static readonly DependencyProperty ClickImageProperty = DependencyProperty.RegisterAttached(
            "ClickImage", typeof(ImageSource), typeof(ButtonImageDependencyObject), new PropertyMetadata(null));

        /// <summary>
        /// An element on which the property was never set returns the null default.
        /// </summary>
        public static ImageSource GetNormalImage(DependencyObject obj) { return (ImageSource)obj.GetValue(NormalImageProperty); }
        public static void SetNormalImage(DependencyObject obj, ImageSource value) { obj.SetValue(NormalImageProperty, value); }
        public static ImageSource GetHoverImage(DependencyObject obj) { return (ImageSource)obj.GetValue(HoverImageProperty); }
        public static void SetHoverImage(DependencyObject obj, ImageSource value) { obj.SetValue(HoverImageProperty, value); }
        public static ImageSource GetClickImage(DependencyObject obj) { return (ImageSource)obj.GetValue(ClickImageProperty); }
        public static void SetClickImage(DependencyObject obj, ImageSource value) { obj.SetValue(ClickImageProperty, value); }
    }
}
