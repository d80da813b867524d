namespace SydaRex.Util.Definitions
{
    /// <summary>
    /// Registry key paths and value names shared between the app and the service.
    /// </summary>
    public class RegistryDefinition
    {
        public RegistryDefinition() { }

        // UWP 관련 정보
        public sealed class UWP
        {
            public UWP() { }
            /// <summary>
            /// Relative path, so the hive is chosen by the caller.
            /// </summary>
            public static string Key = @"System\CurrentControlSet\Control\Nortazo\UWP";
            public static string EnableAGC = "EnableAGC";
            public static string DriverVersion = "DriverVersion";
            public static string CheckJackTypeRetryCount = "CheckJackTypeRetryCount";
            public static string CheckJackTypeSleepMilliSec = "CheckJackTypeSleepMilliSec";
            public static string SelectedLanguageLocalIndex = "SelectedLanguageLocalIndex";
            public static string SupportUAJ = "SupportUAJ";
        }

        // BranoTraSvc 관련 정보
        public sealed class Service
        {
            public Service() { }
            /// <summary>
            /// Relative path, so the hive is chosen by the caller.
            /// </summary>
            public static string Key = @"System\CurrentControlSet\Control\Nortazo\Service";
            public static string UWPInstalledPath = "InstalledPath";
            public static string UWPState = "UWPState";
            public static string TimerInterval = "TimerInterval";
        }
    }
}
