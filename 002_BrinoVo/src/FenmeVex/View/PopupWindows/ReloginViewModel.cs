/*
 * Holds the texts and the left-button visibility that the re-login window binds to. Each setter
 * stores the value and then raises a change notification, so bound controls refresh when the
 * window assigns these properties after InitializeComponent.
 */
using System.Windows;

namespace FenmeVex.View.PopupWindows
{
    /// <summary>
    /// Each setter notifies even when the new value equals the old one.
    /// </summary>
    public class ReloginViewModel : XyBaseViewModel
    {
        private Visibility leftBtnVisible;
        private string leftBtnText;
        private string rightBtnText;
        private string hintTitle;
        private string message;

        public string HintTitle
        {
            get { return hintTitle; }
            set
            {
                hintTitle = value;
                // The notified names are literal strings and must match the property names
                // exactly, or bindings will not update.
                this.RaisePropertyChanged("HintTitle");
            }
        }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                this.RaisePropertyChanged("Message");
            }
        }

        public Visibility LeftBtnVisible
        {
            get { return leftBtnVisible; }
            set
            {
                leftBtnVisible = value;
                this.RaisePropertyChanged("LeftBtnVisible");
            }
        }

        public string LeftBtnText
        {
            get { return leftBtnText; }
            set
            {
                leftBtnText = value;
                this.RaisePropertyChanged("LeftBtnText");
            }
        }

        public string RightBtnText
        {
            get { return rightBtnText; }
            set
            {
                rightBtnText = value;
                this.RaisePropertyChanged("RightBtnText");
            }
        }
    }
}
