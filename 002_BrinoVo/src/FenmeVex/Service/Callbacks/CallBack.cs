using System;

namespace FenmeVex.Service.Callbacks
{
    /// <summary>
    /// EnumWindows 的回调
    /// </summary>
    public delegate bool CallBack(int hwnd, IntPtr lParam);
}
