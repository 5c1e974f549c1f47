/*
 * Shows a custom-styled message box window in two ways. The static Show overloads create a dialog,
 * fill its title and message text, pick a start position, block in ShowDialog until the window
 * closes, and return its Result. CreateMessageBox and the action-taking Show instead build a box
 * tied to an optional owner window and pass the outcome through OkAction and CancelAction. Each
 * button handler records Result, closes the window and then runs the matching action, and an owned
 * box cancels itself when its owner closes.
 */
using FenmeVex.View.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FenmeVex.View
{
    /// <summary>
    /// CustomMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class CustomMessageBox : Window
    {
        /// <summary>
        /// Holds the dialog most recently created by a blocking Show overload; each call replaces
        /// it, and it is read only to fetch Result after ShowDialog returns.
        /// </summary>
        private static CustomMessageBox mDialog = null;

        /// <summary>
        /// Run by the close-button and cancel handlers after the window has closed; when null,
        /// nothing runs.
        /// </summary>
        public Action CancelAction { get; set; }
        public Action OkAction { get; set; }

        /// <summary>
        /// Set from the Closed event, so a caller holding a box can tell whether it has already
        /// been closed.
        /// </summary>
        public Boolean IsClosed { get; private set; }
        internal MessageBoxResult Result
        {
            get { return mResult; }
            set { mResult = value; }
        }

        /// <summary>
        /// Starts as None and stays None if the window closes without passing through a button
        /// handler, so a blocking Show returns None in that case.
        /// </summary>
        private MessageBoxResult mResult = MessageBoxResult.None;

        /// <summary>
        /// Private, so boxes are only built by the static factory methods below.
        /// </summary>
        private CustomMessageBox()
        {
            this.InitializeComponent();

            this.Closed += ((object sender, EventArgs args) =>
            {
                this.IsClosed = true;
            });


        }

        /// <summary>
        /// Centres on screen with no owner and blocks until closed; the returned value is whatever
        /// a button handler stored, or None.
        /// </summary>
        public static MessageBoxResult Show(string title, string message)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            mDialog.ShowDialog();
            result = mDialog.Result;
            return result;


        }
        /// <summary>
        /// Owned by parent and centred over it; still blocking until the box closes.
        /// </summary>
        public static MessageBoxResult Show(string title, string message, Window parent)
        {
            MessageBoxResult result = MessageBoxResult.None;

            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.Owner = parent;
            mDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            mDialog.ShowDialog();
            result = mDialog.Result;

            return result;
        }

        /// <summary>
        /// Returns an unshown box, leaving the choice between Show and ShowDialog to the caller.
        /// With a parent, closing the parent cancels the box: Result becomes Cancel, the box closes
        /// and CancelAction runs.
        /// </summary>
        public static CustomMessageBox CreateMessageBox(string titleText, string messageText, Window parent)
        {
            CustomMessageBox box = new CustomMessageBox();

            box.title.Text = titleText;
            box.message.Text = messageText;
            if (null != parent)
            {
                box.Owner = parent;
                EventHandler onParentClosed = ((object sender, EventArgs args) =>
                {
                    box.Cancel_Button_Click(null, null);
                });
                parent.Closed += onParentClosed;
                // The parent hook is detached once the box has closed with a Result set, i.e.
                // after a button handler ran.
                box.Closed += ((object sender, EventArgs args) => { if (box.Result != MessageBoxResult.None) parent.Closed -= onParentClosed; });

                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return box;

        }
        /// <summary>
        /// Non-blocking: the box is shown modelessly and the method returns at once, so the outcome
        /// reaches the caller only through okAction or cancleAction.
        /// </summary>
        public static void Show(string titleText, string messageText, Window parent, Action okAction, Action cancleAction)
        {
            CustomMessageBox box = new CustomMessageBox();

            box.title.Text = titleText;
            box.message.Text = messageText;
            if (null != parent)
            {
                box.Owner = parent;

                EventHandler onParentClosed = ((object sender, EventArgs args) =>
                {
                    box.Cancel_Button_Click(null, null);
                });
                parent.Closed += onParentClosed;
                box.Closed += ((object sender, EventArgs args) => { if (box.Result != MessageBoxResult.None) parent.Closed -= onParentClosed; });
                box.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                box.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            box.CancelAction = cancleAction;
            box.OkAction = okAction;
            box.Show();
        }

        /// <summary>
        /// DragMove requires the left button to be down, so dragging starts only while it is
        /// pressed.
        /// </summary>
        private void TitleBar_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// The title-bar close button counts as Cancel.
        /// </summary>
        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
            CancelAction?.Invoke();
        }

        /// <summary>
        /// Result is set before Close so a ShowDialog caller sees OK when it resumes; OkAction then
        /// runs after the window is already closed.
        /// </summary>
        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.OK;
            this.Close();
            OkAction?.Invoke();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.Result = MessageBoxResult.Cancel;
            this.Close();
            CancelAction?.Invoke();
        }
        /// <summary>
        /// Places the topmost dialog at the top edge of locateControl instead of centring it.
        /// PointToScreen gives physical pixels, so they are divided by the DPI scale to get WPF
        /// units; e.g. at 144 DPI the scale is 1.5, and a control at screen x 600 that is 200 wide
        /// gives Left = 400 + 100 - 190 = 310.
        /// </summary>
        public static MessageBoxResult Show(string title, string message, Control locateControl)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.Topmost = true;
            if (locateControl != null)
            {
                mDialog.WindowStartupLocation = WindowStartupLocation.Manual;
                Point p = locateControl.PointToScreen(new Point(0, 0));
                double scale = GetSystemScale();
                mDialog.Left = p.X / scale + locateControl.ActualWidth / 2 - 190;
                mDialog.Top = p.Y / scale;
            }
            else
            {
                mDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            mDialog.ShowDialog();
            result = mDialog.Result;

            return result;
        }

        /// <summary>
        /// Same placement as the Control overload, plus offsetY added to Top and an option to
        /// collapse the cancel button so only the confirm choice remains.
        /// </summary>
        public static MessageBoxResult Show(string title, string message, FrameworkElement locateControl, bool showCancel = true, double offsetY = 0)
        {
            MessageBoxResult result = MessageBoxResult.None;
            mDialog = new CustomMessageBox();
            mDialog.title.Text = title;
            mDialog.message.Text = message;
            mDialog.Topmost = true;
            if (locateControl != null)
            {
                mDialog.WindowStartupLocation = WindowStartupLocation.Manual;
                Point p = locateControl.PointToScreen(new Point(0, 0));
                double scale = GetSystemScale();
                mDialog.Left = p.X / scale + locateControl.ActualWidth / 2 - 190;
                mDialog.Top = p.Y / scale + offsetY;
            }
            else
            {
                mDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            if (!showCancel)
            {
                mDialog.BtnCancel.Visibility = Visibility.Collapsed;
            }
            mDialog.ShowDialog();
            result = mDialog.Result;

            return result;
        }

        /// <summary>
        /// Reads the horizontal DPI of the screen device context (window handle zero) and divides
        /// by 96, the DPI at which WPF units equal pixels; 96 gives 1.0, 120 gives 1.25.
        /// </summary>
        public static double GetSystemScale()
        {
            double scale = 1;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scale = g.DpiX / 96;
            }
            return scale;
        }
    }
}
