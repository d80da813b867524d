using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SydaRex.Svc.Util
{
    /// <summary>
    /// Session and process helpers for a service running as LocalSystem in session 0: they look at
    /// the active console session and start programs in it with the logged-on user's token.
    /// </summary>
    public static class ProcessHelper
    {
        private static readonly IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;
        private const int WTSUserName = 5;
        private const uint INVALID_SESSION_ID = 0xFFFFFFFF;
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        private const int SecurityIdentification = 1;
        private const int TokenPrimary = 1;
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint NORMAL_PRIORITY_CLASS = 0x00000020;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, int wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes, int impersonationLevel, int tokenType, out IntPtr phNewToken);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, string lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes, bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        /// <summary>
        /// The active console session, or -1 when no session is attached to the console.
        /// </summary>
        public static int GetCurrentSessionId()
        {
            return (int)WTSGetActiveConsoleSessionId();
        }

        /// <summary>
        /// userName is left unchanged when the session cannot be queried.
        /// </summary>
        public static bool GetProcessUserName(int sessionId, ref string userName)
        {
            IntPtr buffer = IntPtr.Zero;
            int bytes = 0;
            if (!WTSQuerySessionInformation(WTS_CURRENT_SERVER_HANDLE, sessionId, WTSUserName, out buffer, out bytes))
            {
                NortazoEventLog.LogWarn(string.Format("ProcessHelper::GetProcessUserName() SessionId:{0} Error:{1}", sessionId, Marshal.GetLastWin32Error()));
                return false;
            }

            userName = Marshal.PtrToStringUni(buffer);
            WTSFreeMemory(buffer);
            return true;
        }

        /// <summary>
        /// True when the console session has a user; a session with no user name is the logon
        /// screen.
        /// </summary>
        public static bool IsUserLoggedOn()
        {
            string userName = string.Empty;
            uint sessionId = WTSGetActiveConsoleSessionId();
            return sessionId != INVALID_SESSION_ID && GetProcessUserName((int)sessionId, ref userName) && !string.IsNullOrEmpty(userName);
        }

        /// <summary>
        /// Starts exePath with args on the console session's desktop under the logged-on user's
        /// token and environment, so a service can start a program that the user sees.
        /// </summary>
        public static bool ProcessStartByUserContext(string exePath, string args)
        {
            bool ret = false;
            IntPtr userToken = IntPtr.Zero;
            IntPtr primaryToken = IntPtr.Zero;
            IntPtr environment = IntPtr.Zero;
            try
            {
                if (!WTSQueryUserToken(WTSGetActiveConsoleSessionId(), out userToken) ||
                    !DuplicateTokenEx(userToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityIdentification, TokenPrimary, out primaryToken) ||
                    !CreateEnvironmentBlock(out environment, primaryToken, false))
                {
                    NortazoEventLog.LogError("ProcessHelper::ProcessStartByUserContext() Token Error:" + Marshal.GetLastWin32Error());
                    return false;
                }

                STARTUPINFO startupInfo = new STARTUPINFO();
                startupInfo.cb = Marshal.SizeOf(typeof(STARTUPINFO));
                startupInfo.lpDesktop = "winsta0\\default";
                PROCESS_INFORMATION processInfo;
                string commandLine = string.Format("\"{0}\" {1}", exePath, args);

                ret = CreateProcessAsUser(primaryToken, null, commandLine, IntPtr.Zero, IntPtr.Zero, false,
                    CREATE_UNICODE_ENVIRONMENT | NORMAL_PRIORITY_CLASS, environment, Path.GetDirectoryName(exePath),
                    ref startupInfo, out processInfo);
                if (ret)
                {
                    NortazoEventLog.LogInfo(string.Format("ProcessHelper::ProcessStartByUserContext() Pid:{0} Cmd:{1}", processInfo.dwProcessId, commandLine));
                    CloseHandle(processInfo.hThread);
                    CloseHandle(processInfo.hProcess);
                }
                else
                {
                    NortazoEventLog.LogError("ProcessHelper::ProcessStartByUserContext() CreateProcessAsUser Error:" + Marshal.GetLastWin32Error());
                }
            }
            finally
            {
                if (environment != IntPtr.Zero)
                {
                    DestroyEnvironmentBlock(environment);
                }
                if (primaryToken != IntPtr.Zero)
                {
                    CloseHandle(primaryToken);
                }
                if (userToken != IntPtr.Zero)
                {
                    CloseHandle(userToken);
                }
            }
            return ret;
        }
    }
}
