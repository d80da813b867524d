// Stand-in for the Windows Runtime namespace Windows.Services.Store. The Store here has no updates
// for the app and downloads nothing.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.Services.Store
{
    public enum StorePackageUpdateState
    {
        Pending = 0,
        Downloading = 1,
        Deploying = 2,
        Completed = 3,
        Canceled = 4,
        OtherError = 5,
        ErrorLowBattery = 6,
        ErrorWiFiRecommended = 7,
        ErrorWiFiRequired = 8,
    }

    public sealed class StorePackageUpdate
    {
    }

    public sealed class StorePackageUpdateResult
    {
        public StorePackageUpdateState OverallState { get; internal set; }
    }

    public sealed class StoreContext
    {
        public static StoreContext GetDefault()
        {
            return new StoreContext();
        }

        public bool CanSilentlyDownloadStorePackageUpdates
        {
            get { return false; }
        }

        public Task<IReadOnlyList<StorePackageUpdate>> GetAppAndOptionalStorePackageUpdatesAsync()
        {
            return Task.FromResult<IReadOnlyList<StorePackageUpdate>>(new List<StorePackageUpdate>());
        }

        public Task<StorePackageUpdateResult> TrySilentDownloadStorePackageUpdatesAsync(IEnumerable<StorePackageUpdate> storePackageUpdates)
        {
            return Task.FromResult(new StorePackageUpdateResult { OverallState = StorePackageUpdateState.OtherError });
        }

        public Task<StorePackageUpdateResult> TrySilentDownloadAndInstallStorePackageUpdatesAsync(IEnumerable<StorePackageUpdate> storePackageUpdates)
        {
            return Task.FromResult(new StorePackageUpdateResult { OverallState = StorePackageUpdateState.OtherError });
        }
    }
}
