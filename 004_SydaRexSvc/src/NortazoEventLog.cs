/*
 * Writes service messages to a Windows event log, tagging each with the calling thread's managed
 * ID. A static constructor opens the log and registers its source on first use. After that, the
 * info, warning and error writers all share that single EventLog instance.
 */
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using SydaRex.Util;

namespace SydaRex.Svc
{
    public class NortazoEventLog
    {
        private const string NortazoEventLogName = "NortazoSvcEventLog";
        private const string NortazoEventLogSource = "NortazoSvcEventSource";

        private static EventLog evtLog = null;

        /// <summary>
        /// Runs once before the first logging call; if source creation throws, the type fails to
        /// initialize and every later call throws too.
        /// </summary>
        static NortazoEventLog()
        {
            evtLog = new EventLog(NortazoEventLogName);
            evtLog.Source = NortazoEventLogSource;
            if (!EventLog.SourceExists(NortazoEventLogSource))
            {
                EventLog.CreateEventSource(NortazoEventLogSource, NortazoEventLogName);
            }
        }

        public static void LogInfo(string msg)
        {
            // Only info entries also carry the thread name, which comes out as empty text when the
            // thread has none.
            string strMsg = "ThreadID:" + Thread.CurrentThread.ManagedThreadId.ToString() + ", Name:" + Thread.CurrentThread.Name + ", " + msg;
            evtLog.WriteEntry(strMsg, EventLogEntryType.Information);
        }

        /// <summary>
        /// Lets callers gate verbose messages; when the condition is false, nothing is built or
        /// written.
        /// </summary>
        public static void LogInfo(bool condition, string msg)
        {
            if (condition)
            {
                LogInfo(msg);
            }
        }

        public static void LogWarn(string msg)
        {
            string strMsg = "ThreadID:" + Thread.CurrentThread.ManagedThreadId.ToString() + ", " + msg;
            evtLog.WriteEntry(strMsg, EventLogEntryType.Warning);
        }

        public static void LogError(string msg)
        {
            string strMsg = "ThreadID:" + Thread.CurrentThread.ManagedThreadId.ToString() + ", " + msg;
            evtLog.WriteEntry(strMsg, EventLogEntryType.Error);
        }
    }
}
