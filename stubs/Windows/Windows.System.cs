// Stand-in for the Windows Runtime namespace Windows.System. No packaged app is installed here, so
// no URI is reported as handled, and the diagnostic watcher never reports an app.
using System;
using System.Threading.Tasks;
using Windows.ApplicationModel;

namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri = 0,
        UriForResults = 1,
    }

    public enum LaunchQuerySupportStatus
    {
        Available = 0,
        AppNotInstalled = 1,
        AppUnavailable = 2,
        NotSupported = 3,
        Unknown = 4,
    }

    public static class Launcher
    {
        public static Task<LaunchQuerySupportStatus> QueryUriSupportAsync(Uri uri, LaunchQuerySupportType launchQuerySupportType, string packageFamilyName)
        {
            return Task.FromResult(LaunchQuerySupportStatus.AppNotInstalled);
        }
    }

    public sealed class AppDiagnosticInfoWatcher
    {
    }

    public sealed class AppDiagnosticInfoWatcherEventArgs
    {
        public AppDiagnosticInfo AppDiagnosticInfo { get; }
    }

    public sealed class AppDiagnosticInfo
    {
        public AppInfo AppInfo { get; }
    }
}
