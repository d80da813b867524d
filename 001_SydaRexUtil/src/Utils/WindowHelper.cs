using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace SydaRex.Util.Utils
{
    /// <summary>
    /// Raw user32 window functions used to find, raise and post messages to app windows.
    /// </summary>
    public class WindowHelper
    {
        [DllImport("user32.dll")]
        public static extern void SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern void ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string classNmae, string windowName);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Passed as hwnd to PostMessage to send to all top-level windows; usually paired with a
        /// RegisterWindowMessage id.
        /// </summary>
        public static int HWND_BROADCAST = 0xffff;
    }
}
