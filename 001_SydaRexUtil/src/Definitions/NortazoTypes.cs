/*
 * Log severity levels with explicit numbers, and an app's install state.
 */
namespace SydaRex.Util.Definitions
{
    public enum EvtLogLevel
    {
        LOG_ERROR = 1,
        LOG_WARN = 2,
        LOG_INFO = 4,
        LOG_INVALID = 5
    };

    public enum UWPState
    {
        NotInstalled,
        Installed
    }
}
