/*
 * Forwards event-log messages to a native library through P/Invoke: LogMsg hands a level and a
 * UTF-16 string straight to LogMsgToEvt in BranoTraSvc.Util.dll, and RegisterEvtLogSource is
 * declared beside it for source names.
 */
using System.Diagnostics;
using SydaRex.Util.Definitions;
using System.Runtime.InteropServices;

namespace SydaRex.Util.Utils
{
    public class BranoTraEventLog
    {
        EventLog nortazoEventLog = null;
        /// <summary>
        /// Both DllImport declarations share this name, so changing it retargets both entry points
        /// at once.
        /// </summary>
        const string BranoTraUtilSvcDllName = "BranoTraSvc.Util.dll";

        /// <summary>
        /// Cdecl and LPWStr must match the native export, or the stack or string arguments are
        /// corrupted.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterEvtLogSource([MarshalAs(UnmanagedType.LPWStr)]string eventSource);

        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void LogMsgToEvt(EvtLogLevel level, [MarshalAs(UnmanagedType.LPWStr)]string eventMsg);

        public BranoTraEventLog(string eventName)
        {
            // For example, eventName "App" yields "AppLog" and "AppSource".
            string logName = eventName + "Log";
            string logSrcName = eventName + "Source";
            try
            {
            }
            catch (System.Exception)
            {
            }
        }

        public void LogError(string message)
        {
        }

        public void LogWarn(string message)
        {
        }

        public void LogInfo(string message)
        {
        }

        public void LogMsg(EvtLogLevel level, string eventMsg)
        {
            // No catch here, so a missing BranoTraSvc.Util.dll or entry point surfaces to the
            // caller as an exception on the first call.
            LogMsgToEvt(level, eventMsg);
        }
    }
}
