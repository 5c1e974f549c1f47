/*
 * Renders a string as a QR code image for WPF, returning null if generation fails.
 */
using System;
using System.Windows.Media;
using global::QRCoder;
using log4net;

namespace FenmeVex.View.Utils
{
    public class QRUtil
    {

        private static readonly ILog Log = log4net.LogManager.GetLogger(nameof(QRUtil));
        private QRUtil() { }

        public static ImageSource CreateQrCode(string content, bool drawQuietZone = true, int defaultBoder = 20)
        {
            try
            {
                QRCodeGenerator qrCodeGenerator = new QRCodeGenerator();
                // Low error correction keeps the code as small as possible. With forceUtf8 false,
                // the library chooses the text encoding itself.
                QRCodeData qrCodeData = qrCodeGenerator.CreateQrCode(content, QRCodeGenerator.ECCLevel.L, forceUtf8: false);
                QRCode qrCode = new QRCode(qrCodeData);
                var clrDarkColor = System.Drawing.ColorTranslator.FromHtml("#393946");
                // defaultBoder is passed as the pixels-per-module size, so 20 draws each module 20
                // pixels wide. Light modules are transparent, and the quiet zone is drawn only
                // when asked for.
                System.Drawing.Bitmap qrCodeImage = qrCode.GetGraphic(defaultBoder, clrDarkColor, System.Drawing.Color.Transparent, drawQuietZone);

                var memoryStream = new System.IO.MemoryStream();
                // PNG keeps the transparent background when the bitmap is handed to the
                // ImageSourceConverter.
                qrCodeImage.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                ImageSourceConverter converterImage = new ImageSourceConverter();
                return (ImageSource)converterImage.ConvertFrom(memoryStream);

            }
            catch (Exception e)
            {
                // Any failure is logged along with the content and turned into a null result.
                Log.Error($"CreateQrCode, content: {content}, e: {e}");
                return null;
            }
        }
    }
}
