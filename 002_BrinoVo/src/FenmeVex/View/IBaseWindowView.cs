/*
 * Window contract that mirrors a WPF Window's show, hide and close methods and its lifecycle
 * events, plus IsClosed and IsShowing flags, so callers can work with views through an interface.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace FenmeVex.View
{
    public interface IBaseWindowView
    {
        void Close();
        void Show();
        void Hide();

        bool IsClosed { get; }
        bool IsShowing { get; }

        event EventHandler SourceInitialized;
        event RoutedEventHandler Loaded;
        event EventHandler ContentRendered;
        event EventHandler Activated;
        event EventHandler Deactivated;
        event CancelEventHandler Closing;
        event EventHandler Closed;
        event RoutedEventHandler Unloaded;
    }
}
