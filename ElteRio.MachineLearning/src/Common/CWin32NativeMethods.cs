namespace ElteRio.Common
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Class CWin32NativeMethods holds the user32 calls the dialogs make.
    /// </summary>
    public static class CWin32NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPosNative(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        /// <summary>
        /// Changes the size, position and z-order of a window. hWndInsertAfter takes the HWND_*
        /// values such as -1 (HWND_TOPMOST), widened to a handle.
        /// </summary>
        public static bool SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags)
        {
            return SetWindowPosNative(hWnd, new IntPtr(hWndInsertAfter), X, Y, cx, cy, (uint)uFlags);
        }
    }
}
