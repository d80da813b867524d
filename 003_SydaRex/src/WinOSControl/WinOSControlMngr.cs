using System;
using System.Runtime.InteropServices;
using SydaRex.Util;
using SydaRex.Util.Utils;

namespace SydaRex.WinOSControl
{
    /// <summary>
    /// Restarts Windows; the process first enables its shutdown privilege, which ExitWindowsEx
    /// requires.
    /// </summary>
    public static class WinOSControlMngr
    {
        private const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const uint TOKEN_QUERY = 0x0008;
        private const uint SE_PRIVILEGE_ENABLED = 0x00000002;
        private const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";
        // Planned restart for an application's installation (the driver was removed).
        private const uint SHTDN_REASON = 0x80000000 | 0x00040000 | 0x00000002;

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct TOKEN_PRIVILEGES
        {
            public int PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint flags, uint reason);

        public static void Reboot()
        {
            IntPtr token;
            if (OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
            {
                TOKEN_PRIVILEGES privileges = new TOKEN_PRIVILEGES();
                privileges.PrivilegeCount = 1;
                privileges.Attributes = SE_PRIVILEGE_ENABLED;
                if (LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, out privileges.Luid))
                {
                    AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero);
                }
                CloseHandle(token);
            }

            if (!ExitWindowsEx((uint)WinOSExitFlags.EWX_REBOOT, SHTDN_REASON))
            {
                CalmeVo.LogError("ExitWindowsEx failed. Error:" + Marshal.GetLastWin32Error(), "Reboot");
            }
        }
    }
}
