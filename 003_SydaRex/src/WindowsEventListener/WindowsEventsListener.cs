/*
 * Subscribes to the SystemEvents session-ending and session-ended notifications in its
 * constructor. It turns a logoff or shutdown into a call to the parameterless OnSessionEvent, with
 * banner log lines around that call. The power and session-switch handlers are public but are not
 * subscribed here, so they run only if other code attaches them.
 */
using Microsoft.Win32;
using SydaRex.Util;

namespace SydaRex.WindowsEventListener
{

    class WindowsEventsListener
    {
        public WindowsEventsListener()
        {
            // SystemEvents is a static class, so these subscriptions keep each listener attached
            // for the life of the process.
            SystemEvents.SessionEnding += OnSessionEndingEvent;
            SystemEvents.SessionEnded += OnSessionEndedEvent;
        }
        /// <summary>
        /// Handlers take no arguments, so subscribers learn only that a session is closing, not the
        /// reason.
        /// </summary>
        public delegate void OnSessionEventHandler();
        public event OnSessionEventHandler OnSessionEvent;

        public void OnSessionEndingEvent(object sender, SessionEndingEventArgs e)
        {
            // Only Logoff and SystemShutdown reach subscribers, and other reasons are ignored. One
            // logoff can reach subscribers twice, once from SessionEnding and once from
            // SessionEnded.
            switch (e.Reason)
            {
                case SessionEndReasons.Logoff: // 用户注销
                case SessionEndReasons.SystemShutdown: // 系统关机
                    CalmeVo.LogInfo("****************************************************************", "OnSessionEndingEvent");
                    // Subscribers run before the reason is logged, so any log lines they write
                    // fall between the two banners.
                    OnSessionEvent();
                    CalmeVo.LogInfo("OnSessionEndingEvent Reason:" + e.Reason.ToString(), "OnSessionEndingEvent");
                    CalmeVo.LogInfo("****************************************************************", "OnSessionEndingEvent");
                    break;
                default:
                    break;
            }
        }

        public void OnSessionEndedEvent(object sender, SessionEndedEventArgs e)
        {
            // Uses the same filter as the ending handler and repeats the same call to subscribers.
            switch (e.Reason)
            {
                case SessionEndReasons.Logoff:
                case SessionEndReasons.SystemShutdown:
                    CalmeVo.LogInfo("****************************************************************", "OnSessionEndedEvent");
                    OnSessionEvent();
                    CalmeVo.LogInfo("OnSessionEndedEvent Reason:" + e.Reason.ToString(), "OnSessionEndedEvent");
                    CalmeVo.LogInfo("****************************************************************", "OnSessionEndedEvent");
                    break;
                default:
                    break;
            }
        }

        public void OnPowerChangedEvent(object sender, PowerModeChangedEventArgs e)
        {
            // Resume is matched but does nothing, Suspend and StatusChange are only logged, and no
            // power mode raises OnSessionEvent.
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    break;
                case PowerModes.Suspend:
                    CalmeVo.LogInfo("OnPowerChangedEvent Suspend", "OnPowerChangedEvent");
                    break;
                case PowerModes.StatusChange:
                    CalmeVo.LogInfo("OnPowerChangedEvent StatusChange", "OnPowerChangedEvent");
                    break;
                default:
                    break;
            }
        }

        // 会话更改事件
        public void OnSessionChangedEvent(object sender, SessionSwitchEventArgs e)
        {
            // Console or remote disconnect and session logoff raise OnSessionEvent, while lock,
            // unlock, logon and reconnect fall to default and are ignored.
            switch (e.Reason)
            {
                case SessionSwitchReason.ConsoleDisconnect:
                case SessionSwitchReason.RemoteDisconnect:
                case SessionSwitchReason.SessionLogoff:
                    CalmeVo.LogInfo("****************************************************************", "OnSessionChangedEvent");
                    OnSessionEvent();
                    CalmeVo.LogInfo("OnSessionChangedEvent Reason:" + e.Reason.ToString(), "OnSessionChangedEvent");
                    CalmeVo.LogInfo("****************************************************************", "OnSessionChangedEvent");
                    break;
                default:
                    break;
            }
        }
        
    }

}
