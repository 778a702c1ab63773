using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BelleLix.Utilities
{
    public static class WinApi
    {
        private const int GWL_STYLE = -16;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);

        /// <summary>
        /// Takes the minimize and maximize buttons off the window's title bar; call it once the
        /// window has its handle (SourceInitialized).
        /// </summary>
        public static void HideMinimizeAndMaximizeButtons(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            int style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, style & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX);
        }
    }
}
