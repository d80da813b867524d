using SydaRex.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Services.Store;

namespace SydaRex.UpdateCenter
{
    /// <summary>
    /// Class used to check and update Uwp
    /// </summary>
    public class UwpUpdateMngr
    {
        /// <summary>
        /// Lock object guarding lazy creation of the single manager instance.
        /// </summary>
        private static object SyncRoot = new Object();
        private static UwpUpdateMngr m_TheMngr;
        public static UwpUpdateMngr TheMngr
        {
            get
            {
                // The lock keeps concurrent first calls from creating two managers.
                lock (SyncRoot)
                {
                    if (m_TheMngr == null)
                    {
                        m_TheMngr = new UwpUpdateMngr();
                    }
                }
                return m_TheMngr;
            }           
        }
        /// <summary>
        /// Created lazily on the first update attempt and reused afterwards.
        /// </summary>
        private StoreContext m_StoreContext = null;

        /// <summary>
        /// Fire-and-forget: returns before the Store check finishes, and any outcome is only seen
        /// in the log.
        /// </summary>
        public void UpdateUwpAsync()
        {
            var rv = DownloadAndInstallAllUpdatesInBackgroundAsync();
            // The returned task is not awaited, so this call does not block or wait.
            Task.WhenAll(rv);
        }

        /// <summary>
        /// Silently download and install all app updates from the Microsoft Store in the background,
        /// without displaying any UI.
        /// </summary>
        /// <remarks>
        /// The TrySilentDownloadAndInstallStorePackageUpdatesAsync function may throw many
        /// exceptions. Most exceptions are unrecoverable and prevent Windows from silently downloading
        /// and installing updates, so they are handled internally and exceptions are not propagated to
        /// the caller.  The caller should not encounter any exceptions because of those unrecoverable
        /// exceptions. However, there are some recoverable exceptions, like out of memory, and some
        /// logic errors that can't be easily detected, so it is recommended that caller catch any
        /// exceptions thrown when invoking this function.  For example, the caller can log the
        /// exception details and schedule a retry for a later time.
        /// To learn more about exceptions, see:
        /// https://docs.microsoft.com/en-us/uwp/csharp-runtime/handling-exceptions
        /// </remarks>
        private async Task DownloadAndInstallAllUpdatesInBackgroundAsync()
        {
            try
            {
                // StoreContext.GetDefault gives the context for the current user; it is cached so
                // repeated checks share one instance.
                if (m_StoreContext == null)
                {
                    m_StoreContext = StoreContext.GetDefault();
                }

                // Find all app and optional package updates available to the user.
                // This may check for updates online, which can take a while, so the
                // function will run asynchronously on a background thread.
                // GetAppAndOptionalStorePackageUpdatesAsync is supported for desktop
                // apps as well as UWP apps.
                var updates = await m_StoreContext.GetAppAndOptionalStorePackageUpdatesAsync();

                // An empty list means no updates and nothing is downloaded.
                if (updates.Count > 0)
                {
                    // Silently install or download (if the app queries for confirmation) all
                    // available updates for the user in the background.
                    // This requires Windows 10 version 2004 or later for desktop apps.
                    // Use this function if you want to leverage the silent-install experience;
                    // Otherwise, use DownloadOnlyStorePackageUpdatesAsync.
                    if (m_StoreContext.CanSilentlyDownloadStorePackageUpdates)
                    {
                        StorePackageUpdateResult result =
                            await m_StoreContext.TrySilentDownloadStorePackageUpdatesAsync(updates);
                        // Installation is attempted only after the whole download completes; any
                        // other state just logs the reason.
                        switch (result.OverallState)
                        {
                            case StorePackageUpdateState.Completed:
                                CalmeVo.LogInfo("Uwp download Successfully. Begin to install...", "DownloadAndInstallAllUpdatesInBackgroundAsync");
                                CalmeVo.LogInfo("Available Uwp count:" + updates.Count, "DownloadAndInstallAllUpdatesInBackgroundAsync");
                                // Installation runs as a second silent request on the same update
                                // list, so a failure here is logged separately under
                                // InstallUpdate.
                                await InstallUpdate(updates);
                                break;
                            case StorePackageUpdateState.Canceled:
                            case StorePackageUpdateState.OtherError:
                            case StorePackageUpdateState.ErrorLowBattery:
                            case StorePackageUpdateState.ErrorWiFiRecommended:
                            case StorePackageUpdateState.ErrorWiFiRequired:
                                CalmeVo.LogInfo("Uwp download failed. Reason:" + result.OverallState.ToString(), "DownloadAndInstallAllUpdatesInBackgroundAsync");                                
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unrecoverable exceptions are handled internally inside this function and logged.
                CalmeVo.LogError("Uwp update exception:" + ex.Message, "DownloadAndInstallAllUpdatesInBackgroundAsync");
            }
        }

        /// <summary>
        /// Expects m_StoreContext to be already set; it is only called after a completed download.
        /// </summary>
        private async Task InstallUpdate(IReadOnlyList<StorePackageUpdate> storePackageUpdates)
        {
            // Download and install any updates silently, that is, without showing UI for the user to
            // confirm. Silent downloads work for both UWP and desktop apps on Windows 10 version 2004
            // and later.

            StorePackageUpdateResult result = await m_StoreContext.TrySilentDownloadAndInstallStorePackageUpdatesAsync(storePackageUpdates);
            // Only these three states are logged; other failure states pass silently.
            if (result.OverallState == StorePackageUpdateState.Canceled ||
                result.OverallState == StorePackageUpdateState.OtherError ||
                result.OverallState == StorePackageUpdateState.ErrorLowBattery)
            {
                CalmeVo.LogInfo("Uwp update failed. Reason:" + result.OverallState.ToString(), "InstallUpdate");
            }
        }
    }
}
