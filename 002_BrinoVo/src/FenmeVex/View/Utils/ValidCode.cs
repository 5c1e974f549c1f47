/*
 * Generates a random code of uppercase letters and renders it as a PNG image stream. The code is
 * fixed at construction and exposed as CheckCode for comparison. Each call to CreateCheckCodeImage
 * draws the same code with new noise lines and new character offsets. The Random instance is
 * shared and locked because Random is not thread-safe.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace FenmeVex.View.Utils
{
    /// <summary>
    /// 登录窗口的图形验证码：随机生成 length 位字符（CheckCode），画成带干扰线的 PNG 图片流
    /// </summary>
    public class ValidCode
    {
        public enum CodeType
        {
            Alphas
        }

        // 去掉易混淆的 I、O
        private const string ALPHAS = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private static readonly Random mRandom = new Random();

        private readonly int mLength;
        private readonly CodeType mType;

        public string CheckCode { get; private set; }

        public ValidCode(int length, CodeType type)
        {
            mLength = length;
            mType = type;
            CheckCode = CreateCode();
        }

        private string CreateCode()
        {
            StringBuilder sb = new StringBuilder();
            lock (mRandom)
            {
                for (int i = 0; i < mLength; i++)
                {
                    sb.Append(ALPHAS[mRandom.Next(ALPHAS.Length)]);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 验证码图片（PNG）
        /// </summary>
        public Stream CreateCheckCodeImage()
        {
            // Each character gets an 18-pixel slot, plus a 10-pixel margin, so a 4-character code
            // makes an image 82 by 30.
            int width = mLength * 18 + 10;
            int height = 30;
            MemoryStream stream = new MemoryStream();
            using (Bitmap image = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(image))
            using (Font font = new Font("Arial", 14, FontStyle.Bold | FontStyle.Italic))
            {
                g.Clear(Color.White);
                lock (mRandom)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        g.DrawLine(Pens.Silver, mRandom.Next(width), mRandom.Next(height), mRandom.Next(width), mRandom.Next(height));
                    }
                    for (int i = 0; i < CheckCode.Length; i++)
                    {
                        // Characters sit at x = 5 + 18i with a random vertical offset of 0 to 5
                        // pixels.
                        g.DrawString(CheckCode[i].ToString(), font, Brushes.DarkBlue, 5 + i * 18, mRandom.Next(0, 6));
                    }
                }
                g.DrawRectangle(Pens.Silver, 0, 0, width - 1, height - 1);
                image.Save(stream, ImageFormat.Png);
            }
            // The stream is rewound so the caller reads the PNG from the start. The caller owns
            // the stream and disposes it.
            stream.Position = 0;
            return stream;
        }
    }
}
