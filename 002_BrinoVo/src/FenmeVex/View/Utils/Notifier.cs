using GalaSoft.MvvmLight.Messaging;
using FenmeVex.Util;
using FenmeVex.View.Utils;
using FenmeVex.ViewModel;
using System.Windows;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// Raised by PopupInfo only when its popup's open state actually flips.
    /// </summary>
    delegate void StateChangedHandler(PopupInfo info);

    /// <summary>
    /// Stored as the helper's flow direction and reset to TopToBottom when the helper empties.
    /// </summary>
    enum PopupFlowDirection
    {
        /// <summary>
        /// top to bottom
        /// </summary>
        TopToBottom,

        /// <summary>
        /// bottom to top
        /// </summary>
        BottomToTop,

        /// <summary>
        /// left to right
        /// </summary>
        LeftToRight,

        /// <summary>
        /// Right to Left
        /// </summary>
        RightToLeft
    }
}
