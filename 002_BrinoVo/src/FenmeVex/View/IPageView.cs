/*
 * Lets callers subscribe to a page's Loaded and Unloaded routed events.
 */
using System.Windows;

namespace FenmeVex.View
{
    public interface IPageView
    {
        event RoutedEventHandler Unloaded;
        event RoutedEventHandler Loaded;
    }
}
