using System;

namespace SydaRex.Util.Utils
{
    /// <summary>
    /// Compares only the build number of the OS version, so major and minor versions play no part
    /// in these checks.
    /// </summary>
    public static class OperatingSystemExtensions
    {
        public static bool IsAtLeast(this OperatingSystem os, OSVersions version)
        {
            // Inclusive: a build equal to the enum value counts as at least that version.
            return os.Version.Build >= (int)version;
        }

        public static bool IsGreaterThan(this OperatingSystem os, OSVersions version)
        {
            return os.Version.Build > (int)version;
        }

        public static bool IsLessThan(this OperatingSystem os, OSVersions version)
        {
            return os.Version.Build < (int)version;
        }
    }
}
