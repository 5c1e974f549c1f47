/*
 * Wraps the kernel32 GlobalMemoryStatusEx call behind a platform check, filling a caller-supplied
 * MEMORYSTATUSEX with memory load and physical, page-file and virtual memory figures.
 */
using System;
using System.Runtime.InteropServices;

namespace VellaLix.Utils
{
    /// <summary>
    /// Win32 调用: 内存状态 (DatabaseMgr.printMemoryUsage)
    /// </summary>
    public class User32
    {
        /// <summary>
        /// Declared as a class so it is passed by reference; the caller must set dwLength to the
        /// structure size (64 bytes: two uints and seven ulongs) before the call, or the native
        /// function fails.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        // kernel32 只在 Windows 上有; 其它平台与调用失败一样返回 false
        public static bool GlobalMemoryStatusEx(MEMORYSTATUSEX lpBuffer)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return false;
            }
            return NativeGlobalMemoryStatusEx(lpBuffer);
        }

        /// <summary>
        /// [In, Out] copies the filled fields back into the managed object after the call;
        /// SetLastError lets Marshal.GetLastWin32Error report why it returned false.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool NativeGlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);
    }
}
