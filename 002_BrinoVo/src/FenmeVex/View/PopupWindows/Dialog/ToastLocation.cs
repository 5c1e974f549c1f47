using FenmeVex.ViewModel;
using System.Windows;
using UICommons.Base;
using UICommons.Controls;
using UICommons.DataContext.Base;
using UICommons.Dialog;

namespace FenmeVex.View.PopupWindows.Dialog
{
    /// <summary>
    /// Top is the first member and so has value zero. This makes default(ToastLocation) Top,
    /// matching ShowToast's default.
    /// </summary>
    public enum ToastLocation
    {
        /// <summary>
        ///  TOP
        /// </summary>
        Top,    

        /// <summary>
        /// BOTTOM
        /// </summary>
        Bottom,

        /// <summary>
        ///  Center
        /// </summary>
        Center,

        /// <summary>
        ///  ScreenCenter
        /// </summary>
        ScreenCenter
    }
}
