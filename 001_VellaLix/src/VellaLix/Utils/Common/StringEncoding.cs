/*
 * Guesses which encoding a string's bytes were in and returns that encoding along with the text
 * decoded by it. The string is first turned back into bytes with Encoding.Default. The bytes are
 * then tested in order: byte-order marks, a UTF-8 validity scan, a zero-byte count for UTF-16, and
 * a charset= or encoding= declaration in the text. The first test that matches wins; if none does,
 * Encoding.Default and its decoding are returned.
 */
namespace VellaLix.Utils.Common
{
    using System;
    using System.Text;

    public class StringEncoding
    {
        public static Encoding DetectStringEncoding(string str, out string text, int taster = 1000)
        {
            // All detection works on these bytes, so the result depends on what Encoding.Default
            // is on the running system.
            byte[] encodedBytes = Encoding.Default.GetBytes(str);

            // UTF-32 marks are tested before UTF-16 ones, because FF FE 00 00 also begins with the
            // UTF-16 little-endian mark FF FE. When a mark matches, text is decoded without the
            // mark bytes.
            if (encodedBytes.Length >= 4 && encodedBytes[0] == 0x00 && encodedBytes[1] == 0x00 && encodedBytes[2] == 0xfe && encodedBytes[3] == 0xff)
            {
                text = Encoding.GetEncoding("utf-32BE").GetString(encodedBytes, 4, encodedBytes.Length - 4);
                return Encoding.GetEncoding("utf-32BE");
            }
            else if (encodedBytes.Length >= 4 && encodedBytes[0] == 0xff && encodedBytes[1] == 0xfe && encodedBytes[2] == 0x00 && encodedBytes[3] == 0x00)
            {
                text = Encoding.UTF32.GetString(encodedBytes, 4, encodedBytes.Length - 4);
                return Encoding.UTF32;
            }
            else if (encodedBytes.Length >= 2 && encodedBytes[0] == 0xfe && encodedBytes[1] == 0xff)
            {
                text = Encoding.BigEndianUnicode.GetString(encodedBytes, 2, encodedBytes.Length - 2);
                return Encoding.BigEndianUnicode;
            }
            else if (encodedBytes.Length >= 2 && encodedBytes[0] == 0xff && encodedBytes[1] == 0xfe)
            {
                text = Encoding.Unicode.GetString(encodedBytes, 2, encodedBytes.Length - 2);
                return Encoding.Unicode;
            }
            else if (encodedBytes.Length >= 3 && encodedBytes[0] == 0xef && encodedBytes[1] == 0xbb && encodedBytes[2] == 0xbf)
            {
                text = Encoding.UTF8.GetString(encodedBytes, 3, encodedBytes.Length - 3);
                return Encoding.UTF8;
            }
            else if (encodedBytes.Length >= 3 && encodedBytes[0] == 0x2b && encodedBytes[1] == 0x2f && encodedBytes[2] == 0x76)
            {
                text = Encoding.UTF7.GetString(encodedBytes, 3, encodedBytes.Length - 3);
                return Encoding.UTF7;
            }
            // Only the first taster bytes are examined; 0 or a value past the end means all bytes,
            // and the default is 1000.
            if (taster == 0 || taster > encodedBytes.Length)
                taster = encodedBytes.Length;

            int i = 0;
            bool utf8 = false;
            // The scan stops four bytes before the end, so the lookahead at i+3 stays in range,
            // and inputs of four bytes or fewer skip it entirely. utf8 becomes true only after a
            // valid multi-byte sequence and is reset by any invalid byte, so pure ASCII falls
            // through to the later tests. For example, 41 C3 A9 42 ... contains one two-byte
            // sequence and sets utf8.
            while (i < taster - 4)
            {
                if (encodedBytes[i] <= 0x7F)
                { i += 1; continue; }

                if (encodedBytes[i] >= 0xC2 && encodedBytes[i] <= 0xDF
                    && encodedBytes[i + 1] >= 0x80 && encodedBytes[i + 1] < 0xC0)
                {
                    i += 2;
                    utf8 = true; continue;
                }

                if (encodedBytes[i] >= 0xE0 && encodedBytes[i] <= 0xF0
                    && encodedBytes[i + 1] >= 0x80 && encodedBytes[i + 1] < 0xC0
                    && encodedBytes[i + 2] >= 0x80 && encodedBytes[i + 2] < 0xC0)
                {
                    i += 3;
                    utf8 = true; continue;
                }
                if (encodedBytes[i] >= 0xF0 && encodedBytes[i] <= 0xF4
                    && encodedBytes[i + 1] >= 0x80 && encodedBytes[i + 1] < 0xC0
                    && encodedBytes[i + 2] >= 0x80 && encodedBytes[i + 2] < 0xC0
                    && encodedBytes[i + 3] >= 0x80 && encodedBytes[i + 3] < 0xC0)
                {
                    i += 4;
                    utf8 = true; continue;
                }
                utf8 = false; break;
            }
            if (utf8 == true)
            {
                text = Encoding.UTF8.GetString(encodedBytes);
                return Encoding.UTF8;
            }

            // If zero bytes make up more than 10% of the sample, the text is treated as UTF-16.
            double threshold = 0.1;

            int count = 0;
            // Zeros at even offsets mean the high byte comes first, which is big-endian. Only half
            // the positions are counted but the count is divided by taster, so with taster 100 at
            // least 11 of the 50 even bytes must be zero. An empty string gives 0/0, which is NaN
            // and compares false.
            for (int n = 0; n < taster; n += 2)
                if (encodedBytes[n] == 0x00)
                    count++;
            if (((double)count) / taster > threshold)
            {
                text = Encoding.BigEndianUnicode.GetString(encodedBytes);
                return Encoding.BigEndianUnicode;
            }

            count = 0;
            // Zeros at odd offsets select little-endian UTF-16.
            for (int n = 1; n < taster; n += 2)
                if (encodedBytes[n] == 0x00)
                    count++;
            if (((double)count) / taster > threshold)
            {
                text = Encoding.Unicode.GetString(encodedBytes);
                return Encoding.Unicode;
            }

            // Looks for charset= or encoding=, ignoring case; the bound n < taster - 9 keeps the
            // nine-byte comparison in range.
            for (int n = 0; n < taster - 9; n++)
            {
                if ((((encodedBytes[n + 0] == 'c' || encodedBytes[n + 0] == 'C') &&
                      (encodedBytes[n + 1] == 'h' || encodedBytes[n + 1] == 'H') &&
                      (encodedBytes[n + 2] == 'a' || encodedBytes[n + 2] == 'A') &&
                      (encodedBytes[n + 3] == 'r' || encodedBytes[n + 3] == 'R') &&
                      (encodedBytes[n + 4] == 's' || encodedBytes[n + 4] == 'S') &&
                      (encodedBytes[n + 5] == 'e' || encodedBytes[n + 5] == 'E') &&
                      (encodedBytes[n + 6] == 't' || encodedBytes[n + 6] == 'T') &&
                      encodedBytes[n + 7] == '=')) ||
                      (((encodedBytes[n + 0] == 'e' || encodedBytes[n + 0] == 'E') &&
                        (encodedBytes[n + 1] == 'n' || encodedBytes[n + 1] == 'N') &&
                        (encodedBytes[n + 2] == 'c' || encodedBytes[n + 2] == 'C') &&
                        (encodedBytes[n + 3] == 'o' || encodedBytes[n + 3] == 'O') &&
                        (encodedBytes[n + 4] == 'd' || encodedBytes[n + 4] == 'D') &&
                        (encodedBytes[n + 5] == 'i' || encodedBytes[n + 5] == 'I') &&
                        (encodedBytes[n + 6] == 'n' || encodedBytes[n + 6] == 'N') &&
                        (encodedBytes[n + 7] == 'g' || encodedBytes[n + 7] == 'G') &&
                         encodedBytes[n + 8] == '=')))
                {
                    // Moves n just past the =, then skips one opening quote if present.
                    if (encodedBytes[n] == 'c' || encodedBytes[n] == 'C')
                        n += 8;
                    else
                        n += 9;
                    if (encodedBytes[n] == '"' || encodedBytes[n] == '\'')
                        n++;
                    int l = n;
                    // The name is the run of letters, digits, _ and - that follows; for
                    // charset="utf-8" it is utf-8.
                    while (n < taster &&
                        (encodedBytes[n] == '_' ||
                         encodedBytes[n] == '-' ||
                         (encodedBytes[n] >= '0' && encodedBytes[n] <= '9') ||
                         (encodedBytes[n] >= 'a' && encodedBytes[n] <= 'z') ||
                         (encodedBytes[n] >= 'A' && encodedBytes[n] <= 'Z')))
                    {
                        n++;
                    }
                    byte[] b = new byte[n - l];
                    Array.Copy(encodedBytes, l, b, 0, n - l);

                    // An unknown name makes GetEncoding throw, which ends the search at the first
                    // declaration and falls back to the default.
                    try
                    {
                        string encoding = Encoding.ASCII.GetString(b);
                        text = Encoding.GetEncoding(encoding).GetString(encodedBytes);
                        return Encoding.GetEncoding(encoding);
                    }
                    catch
                    {
                        break;
                    }
                }
            }
            //Default Encoding
            text = Encoding.Default.GetString(encodedBytes);
            return Encoding.Default;
        }
    }
}
