/*
 * Declares constant setting-key strings. Because they are consts, callers compile the values in,
 * so changing one means rebuilding dependent assemblies.
 */
namespace SydaRex.Util.Definitions
{
    public static class UwpSettings
    {
        public const string Key_SelectedLanguageLocal = "SelectedLanguageLocal";
        public const string Key_EnableAGC = "EnableAGC";
        public const string Key_SupportUAJ = "SupportUAJ";
        public const string Key_CheckJackTypeRetryCount = "CheckJackTypeRetryCount";
    }
}
