/*
 * Extension methods that compare only the OS build number against an OSVersions value cast to int,
 * so each OSVersions value is read as a build number. IsAtLeast includes equality, while
 * IsGreaterThan and IsLessThan exclude it.
 */
using System;
using SydaRex.Util.Utils;

namespace SydaRex.WinOSControl
{

    public static class OperatingSystemExtensions
    {
        // Specify targeted platform version directly in method
        public static bool IsAtLeast(this OperatingSystem os, OSVersions version) =>
            os.Version.Build >= ((int)version);
        public static bool IsGreaterThan(this OperatingSystem os, OSVersions version) =>
            os.Version.Build > ((int)version);
        public static bool IsLessThan(this OperatingSystem os, OSVersions version) =>
            os.Version.Build < ((int)version);
    }
}
