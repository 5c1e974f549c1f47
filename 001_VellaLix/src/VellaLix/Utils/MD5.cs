using System;
using System.IO;
using System.Text;

namespace VellaLix.Utils
{
    /// <summary>
    /// 文件的 MD5 (RFC 1321), 自己计算, 不依赖系统的 MD5CryptoServiceProvider (FIPS 策略下它不可用).
    /// </summary>
    public sealed class MD5
    {
        private static readonly int[] SHIFTS =
        {
            7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21
        };
        private static readonly uint[] SINES = new uint[64];

        public static MD5 Instance { get; } = new MD5();

        static MD5()
        {
            for (int i = 0; i < 64; i++)
            {
                SINES[i] = (uint)(long)(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
            }
        }

        private MD5()
        {
        }

        public string ComputeFileHash(string filePath, bool upperCase)
        {
            uint[] state = { 0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476 };
            byte[] block = new byte[64];
            long length = 0;
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                int count;
                while ((count = ReadBlock(fs, block)) == 64)
                {
                    Transform(state, block);
                    length += 64;
                }
                length += count;
                block[count] = 0x80;
                Array.Clear(block, count + 1, 63 - count);
                if (count >= 56)
                {
                    Transform(state, block);
                    Array.Clear(block, 0, 64);
                }
                ulong bits = (ulong)length * 8;
                for (int i = 0; i < 8; i++)
                {
                    block[56 + i] = (byte)(bits >> (8 * i));
                }
                Transform(state, block);
            }

            StringBuilder hex = new StringBuilder(32);
            foreach (uint word in state)
            {
                for (int i = 0; i < 4; i++)
                {
                    hex.Append(((byte)(word >> (8 * i))).ToString(upperCase ? "X2" : "x2"));
                }
            }
            return hex.ToString();
        }

        private static int ReadBlock(Stream stream, byte[] block)
        {
            int total = 0;
            int read;
            while (total < block.Length && (read = stream.Read(block, total, block.Length - total)) > 0)
            {
                total += read;
            }
            return total;
        }

        private static void Transform(uint[] state, byte[] block)
        {
            uint a = state[0], b = state[1], c = state[2], d = state[3];
            for (int i = 0; i < 64; i++)
            {
                uint f;
                int g;
                if (i < 16)
                {
                    f = (b & c) | (~b & d);
                    g = i;
                }
                else if (i < 32)
                {
                    f = (d & b) | (~d & c);
                    g = (5 * i + 1) % 16;
                }
                else if (i < 48)
                {
                    f = b ^ c ^ d;
                    g = (3 * i + 5) % 16;
                }
                else
                {
                    f = c ^ (b | ~d);
                    g = (7 * i) % 16;
                }
                uint m = BitConverter.ToUInt32(block, g * 4);
                uint sum = a + f + SINES[i] + m;
                int s = SHIFTS[(i / 16) * 4 + i % 4];
                a = d;
                d = c;
                c = b;
                b = b + ((sum << s) | (sum >> (32 - s)));
            }
            state[0] += a;
            state[1] += b;
            state[2] += c;
            state[3] += d;
        }
    }
}
