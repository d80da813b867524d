// Stand-in for the Windows Runtime namespace Windows.ApplicationModel. No packages are installed
// here, so the catalog never raises its event.
using System;
using Windows.Foundation;

namespace Windows.ApplicationModel
{
    public sealed class AppInfo
    {
        public string PackageFamilyName { get; }
    }

    public sealed class PackageId
    {
    }

    public sealed class Package
    {
        public PackageId Id { get; } = new PackageId();
    }

    public sealed class PackageUninstallingEventArgs
    {
        public Guid ActivityId { get; }
        public Package Package { get; }
    }

    public sealed class PackageCatalog
    {
        public event TypedEventHandler<PackageCatalog, PackageUninstallingEventArgs> PackageUninstalling;

        public static PackageCatalog OpenForCurrentUser()
        {
            return new PackageCatalog();
        }
    }
}
