/*
 * Shows media statistics fetched from the Nemo service and lets the user save a dump or choose
 * which media streams get dumped. Refresh fills a fresh statistics object and copies its fields
 * into text blocks. The roster arrives Base64-encoded and is decoded before display. Closing only
 * hides the window, so the same instance and its checkbox choices can be shown again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using VellaLix.Service;
using WinXYSDK;
using Convert = System.Convert;

namespace FenmeVex.View
{
    /// <summary>
    /// Interaction logic for Windowstatistics.xaml
    /// </summary>
    public partial class WindowStatistics : Window
    {
        #region 构造函数

        public WindowStatistics()
        {
            InitializeComponent();
            Refresh();

            Notes.Text = "Better to update dump flags before a call. After a call, retrieve dump files from your LOG folder";
        }
        #endregion

        #region 函数实现

        /// <summary>
        /// Called from the constructor and the refresh button. If no service is available, the
        /// object is displayed as it was constructed.
        /// </summary>
        private void Refresh()
        {
            XYSDKStatisticsManaged xysStatMgd = new XYSDKStatisticsManaged();
            NemoServiceFactory.getNemoService()?.getStatistics(xysStatMgd);


            txtblk_staDBA.Text = xysStatMgd.staDBA;
            txtblk_staETC.Text = xysStatMgd.staETC;
            txtblk_staARX.Text = xysStatMgd.staARX;
            txtblk_staATX.Text = xysStatMgd.staATX;
            txtblk_staVRX.Text = xysStatMgd.staVRX;
            txtblk_staVTX.Text = xysStatMgd.staVTX;
            txtblk_staCARX.Text = xysStatMgd.staCARX;
            txtblk_staCATX.Text = xysStatMgd.staCATX;
            txtblk_staCVRX.Text = xysStatMgd.staCVRX;
            txtblk_staCVTX.Text = xysStatMgd.staCVTX;
            // FromBase64String throws FormatException on text that is not valid Base64, and
            // ArgumentNullException on null.
            var base64EncodedBytes = Convert.FromBase64String(xysStatMgd.staRoster);
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding(false);
            txtblk_staRoster.Text = encoding.GetString(base64EncodedBytes);
        }
        #endregion

        #region Events
        private void Btn_Refresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        private void Btn_Dump_Click(object sender, RoutedEventArgs e)
        {
            NemoServiceFactory.getNemoService()?.saveDump();
        }

        /// <summary>
        /// Cancelling the close and hiding keeps the window alive for reuse.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            e.Cancel = true;
        }


        /// <summary>
        /// Builds the mask from scratch on each click, so unchecked boxes clear their bits. A null
        /// IsChecked counts as unchecked. For example, only DecInputPVRX and DecInputCVRX checked
        /// gives 0x400 | 0x8 = 0x408, and no boxes checked sends 0.
        /// </summary>
        private void UpdateDumpFlags_Click(object sender, RoutedEventArgs e)
        {
            uint mask = 0;
            if (DecInputPVRX.IsChecked.HasValue && DecInputPVRX.IsChecked.Value)
                mask |= 0x00000400;     //The masked bits for DEC_IN_PVRX dumping
            if (DecInputCVRX.IsChecked.HasValue && DecInputCVRX.IsChecked.Value)
                mask |= 0x00000008;     //The masked bits for DEC_IN_CVRX dumping
            if (EncOutputPVTX.IsChecked.HasValue && EncOutputPVTX.IsChecked.Value)
                mask |= 0x00000200;     //The masked bits for ENC_OUT_PVTX dumping
            if (EncOutputCVTX.IsChecked.HasValue && EncOutputCVTX.IsChecked.Value)
                mask |= 0x00000004;     //The masked bits for ENC_OUT_CVTX dumping
            if (RTPInputPVRX.IsChecked.HasValue && RTPInputPVRX.IsChecked.Value)
                mask |= 0x00001000;     //The masked bits for RTP_IN_PVRX dumping
            if (RTPInputCVRX.IsChecked.HasValue && RTPInputCVRX.IsChecked.Value)
                mask |= 0x00000020;     //The masked bits for RTP_IN_CVRX dumping
            if (RTPOutputPVTX.IsChecked.HasValue && RTPOutputPVTX.IsChecked.Value)
                mask |= 0x00002000;     //The masked bits for RTP_OUT_PVTX dumping
            if (RTPOutputCVTX.IsChecked.HasValue && RTPOutputCVTX.IsChecked.Value)
                mask |= 0x00000040;     //The masked bits for RTP_OUT_CVTX dumping


            NemoServiceFactory.getNemoService()?.setMediaDumpMask(mask);
        }
        #endregion

    }
}
