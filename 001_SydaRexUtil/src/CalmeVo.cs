/*
 * Forwards log messages to a function in a native library, tagging each with a numeric level and
 * the caller's member name and line number, which the compiler fills in through the caller-info
 * attributes. The plain methods each pick a fixed level, and the conditional variants check their
 * flag before delegating to them.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SydaRex.Util
{
    public class CalmeVo
    {
        const string BranoTraUtilSvcDllName = "BranoTraSvc.Util.dll";

        /// <summary>
        /// The Cdecl convention and wide-string marshalling have to match how the native export is
        /// declared.
        /// </summary>
        [DllImport(BranoTraUtilSvcDllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void NortazoFileLogMsg(int level, [MarshalAs(UnmanagedType.LPWStr)] string function, int lineNum, [MarshalAs(UnmanagedType.LPWStr)] string msg);

        public static void LogError(string message, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
            // Levels used here are 0 for error, 1 for warn and 2 for info.
            NortazoFileLogMsg(0, function, linenumber, message);
        }
        public static void LogWarn(string message, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
            NortazoFileLogMsg(1, function, linenumber, message);
        }
        public static void LogInfo(string message, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
            NortazoFileLogMsg(2, function, linenumber, message);
        }
        public static void LogInfoIf(bool condition, string msg, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
            // Passing function and linenumber on explicitly keeps the caller's location, instead
            // of the compiler filling in this method's own name and line.
            if (condition) LogInfo(msg, function, linenumber);
        }
        public static void LogWarnIf(bool condition, string msg, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
            if (condition) LogWarn(msg, function, linenumber);
        }
        public static void LogErrorIf(bool condition, string msg, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
            if (condition) LogError(msg, function, linenumber);
        }

        public static void LogVerbose(string msg, [CallerMemberName] string function = "", [CallerLineNumber] int linenumber = 0)
        {
        }
    }
}
