/*
 * Debug window that switches on an audio diagnostics config file by creating or deleting
 * aelog.config in the user's profile folder. On opening, the checkbox shows whether the file is
 * present and the profile path is displayed. Yes writes the fixed three-line content when the box
 * is checked, deletes the file otherwise, and then closes the window. The path button opens that
 * folder in Explorer. No other state is kept: the presence of the file alone carries the setting
 * between runs.
 */
using log4net;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace FenmeVex.View
{
    public partial class AecDebugWindow : Window
    {
        private static ILog log = LogManager.GetLogger(typeof(AecDebugWindow).Name);
        /// <summary>
        /// The %USERPROFILE% variable is expanded once, when the class is first used, and is shared
        /// by every instance.
        /// </summary>
        private static String USERPROFILE_PATH = Environment.ExpandEnvironmentVariables("%USERPROFILE%");
        private static String AEC_FILE_PATH = USERPROFILE_PATH + "\\aelog.config";
        /// <summary>
        /// Three newline-separated lines are written verbatim whenever the debug switch is saved as
        /// on.
        /// </summary>
        private static String AEC_FILE_CONTEXT = "Enabled 1\nDumpMask 3\nAll 3\n";
        private Boolean? isDebugChecked = false;

        public AecDebugWindow()
        {
            InitializeComponent();
            // The checkbox starts from the file's presence on disk, so reopening the window shows
            // the last saved choice.
            cbDebug.IsChecked = IsAecDebugFileExist();
            tbUserPrifile.Text = USERPROFILE_PATH;
        }

        private void TitleBar_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnMainClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            log.Debug("debug switch is :" + cbDebug.IsChecked.Value.ToString());
            if (cbDebug.IsChecked.Value)
                WriteConfigurationFile();
            else
                DeleteConfigurationFile();
            this.Close();
        }

        private bool IsAecDebugFileExist()
        {
            if (File.Exists(AEC_FILE_PATH))
                return true;
            else
                return false;
            
        }

        private void WriteConfigurationFile()
        {
            // WriteAllText replaces any existing file, so saving again just rewrites the same
            // content.
            File.WriteAllText(AEC_FILE_PATH, AEC_FILE_CONTEXT, Encoding.Default);
        }
        
        private void DeleteConfigurationFile()
        {
            // The existence check makes unchecking the box a no-op when there is no file.
            if (File.Exists(AEC_FILE_PATH))
                File.Delete(AEC_FILE_PATH);
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("Explorer.exe", USERPROFILE_PATH);
        }
    }
}
