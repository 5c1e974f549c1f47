// Stands in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell / .Core), which no registry serves here:
// the PropVariant and PropertyKey that the login window writes into the start-menu shortcut (System.AppUserModel.ID).
using System;
using System.Runtime.InteropServices;

namespace MS.WindowsAPICodePack.Internal
{
    // PROPVARIANT 的托管形式：vt + 联合体（这里只用 VT_LPWSTR 字符串）
    [StructLayout(LayoutKind.Explicit)]
    public sealed class PropVariant : IDisposable
    {
        private const ushort VT_LPWSTR = 31;

        [FieldOffset(0)]
        private ushort mValueType;
        [FieldOffset(8)]
        private IntPtr mPtr;
        [FieldOffset(16)]
        private IntPtr mPtr2;

        /// <summary>
        /// This stub has only a string constructor. The Code Pack class also builds values of many
        /// other types.
        /// </summary>
        public PropVariant(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            mValueType = VT_LPWSTR;
            mPtr = Marshal.StringToCoTaskMemUni(value);
        }

        public void Dispose()
        {
            PropVariantClear(this);
        }

        [DllImport("Ole32.dll", PreserveSig = false)]
        private static extern void PropVariantClear([In, Out] PropVariant pvar);
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct PropertyKey
    {
        private Guid mFormatId;
        private int mPropertyId;

        public PropertyKey(Guid formatId, int propertyId)
        {
            mFormatId = formatId;
            mPropertyId = propertyId;
        }
    }

    public static class SystemProperties
    {
        public static class System
        {
            public static class AppUserModel
            {
                // PKEY_AppUserModel_ID
                public static PropertyKey ID => new PropertyKey(new Guid("{9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3}"), 5);
            }
        }
    }
}

// 程序只导入此命名空间（using），不调用其中的成员；放一个空类型让命名空间存在
namespace Microsoft.WindowsAPICodePack.Dialogs
{
    internal static class NamespaceAnchor
    {
    }
}
