/*
 * Runs as a Windows service that finds an installed packaged app, launches it through a launcher
 * executable when the current session's user has no running instance, and passes settings between
 * that app and the machine. Init resolves the install folder, starts a registry monitor and a
 * request pipe server, and arms an alive timer whose ticks call CallApps until the app runs or the
 * attempt limit is reached. Session changes, process exits and uninstall requests stop instances
 * through TerminateProcess, reset the shared flags with ClearFlags and re-arm the timer. Pipe
 * requests write the AGC registry value, set the driver APO state or restart the Windows audio
 * service, and AGC registry changes are forwarded to the app over a client pipe. Stop and shutdown
 * undo these pieces through ReleaseServiceResource.
 */
using SydaRex.Svc.RegistryUtil;
using SydaRex.Svc.Util;
using SydaRex.Util.Communication;
using SydaRex.Util.Model;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.System;

namespace SydaRex.Svc
{
    /// <summary>
    /// The fields below are shared by the service control thread, timer callbacks, pipe callbacks
    /// and background tasks. Only the InTimer flag is switched atomically, and SyncRoot serializes
    /// just the launch step.
    /// </summary>
    public class SydaRexService : ServiceBase
    {
        #region Service options and values
        private const string m_sDefaultPublisher = "pegbber7qwxja";

        /// <summary>
        /// Limits the alive timer's tick counter. The timer is disposed when the counter reaches
        /// this value, and CallApps runs its driver checks only while the counter is below it.
        /// </summary>
        private const int MAX_START_TIMES = 10;
        /// <summary>
        /// Serves as the process name for existence checks, Exited hooks and kills, and as the
        /// application id after the '!' in the launch id.
        /// </summary>
        private string AppName = "SydaRex";
        private string _serviceName = "SydaRex.Svc";
        private const string PID_UWP = "SydaRex";
        private string AppExeName = "SydaRex.exe";
        private const string CompanyIdentifier = "NortazoTechnologyLimited.NortazoSmartAudio";
        private const string CompanyIdentifierSDCA = "NortazoTechnologyLimited.NortazoSA2";
        private string LauncherExeName = "SydaRex.Launcher.exe";
        /// <summary>
        /// Filled by Init with the folder of the running service assembly; LaunchUwpApp looks for
        /// the launcher executable there.
        /// </summary>
        private string CurrentWorkingDir = string.Empty;

        private string UWPPackageMasterName = "NortazoSmartAudio";
        private string SDCAUWPPackageMasterName = "NortazoSA2";
        /// <summary>
        /// Selects the SDCA package name and identifier in the install search and in AppxPfn, and
        /// makes CallApps require SDCA support from the driver before launching.
        /// </summary>
        private bool IsSDCA = true;

        /// <summary>
        /// Prefix added to the bare package folder names that the three search methods return,
        /// turning them into full install folders.
        /// </summary>
        private string defaultWindowsAppPath = @"C:\Program Files\WindowsApps\";

        private IComService BranoTraSvc;
        private RegistryMonitor<int> AGCRegistryMonitor;

        /// <summary>
        /// Counts alive-timer ticks since the last ClearFlags. It sets the back-off interval and,
        /// at MAX_START_TIMES, stops the timer.
        /// </summary>
        private volatile int m_TimerEleapsedCounter = 0;
        /// <summary>
        /// Held in CallSydaRex around the launch and the recheck that follows it.
        /// </summary>
        private static object SyncRoot = new object();
        private static object TimerSyncRoot = new object();
        private string AppFullName = string.Empty;
        /// <summary>
        /// Interval base used once the app is known to be started and no speed-up is asked for: 10
        /// seconds becomes a 10000 ms timer interval.
        /// </summary>
        private int Timer_Sleep_Seconds = 10;
        private System.Timers.Timer _aliveTimer = null;
        /// <summary>
        /// Set by CallSydaRex from the final existence check and cleared by ClearFlags. When false,
        /// EnableAliveTimer always picks the 3000 ms interval.
        /// </summary>
        private bool isAppStarted = false;
        /// <summary>
        /// True from Init until the first ClearFlags. While it is set, OnSessionChange ignores
        /// logon and console connect events.
        /// </summary>
        private bool isServiceStartInit = false;
        /// <summary>
        /// Stored by EnableAliveTimer and read on each tick as the launch argument; ClearFlags
        /// resets it to false.
        /// </summary>
        private bool m_StartWithoutResetVolume = false;

        private AppDiagnosticInfoWatcher NortazoAppWatcher = null;
        /// <summary>
        /// Publisher ids matched against the install path. AppxPfn uses the first one found to
        /// build the family name, and IsVerifyInstalled accepts a path only if it contains one of
        /// them.
        /// </summary>
        private List<string> m_PublisherIDs = new List<string>() { "pegbber7qwxja", "dqz7eftfn33jw" };
        /// <summary>
        /// Filled by CallSydaRex from the current session; OnSessionChange compares it with the
        /// user of a lock or unlock event.
        /// </summary>
        private string _sessionUserName = string.Empty;
        /// <summary>
        /// Session id from the latest session-change event, overwritten at the end of each
        /// OnSessionChange. It stays 0 until the first event and is the session that the force
        /// kills and logs refer to.
        /// </summary>
        private int _sessionId = 0;
        /// <summary>
        /// Last family name built by AppxPfn, returned again when no publisher id matches the
        /// current install path.
        /// </summary>
        private string _appxPfn = string.Empty;
        /// <summary>
        /// Server end of the request pipe named by SvcPipeUUID; its DoWork event feeds
        /// OnPipeSrvRecvMsg.
        /// </summary>
        private RequestServer _ReqSrv;

        public SydaRexService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the family name on each read from InstalledPath, so it is empty until
        /// GetUwpPath has set a path containing one of the publisher ids.
        /// </summary>
        private string AppxPfn
        {
            get
            {
                if (!string.IsNullOrEmpty(InstalledPath))
                {
                    foreach (var item in m_PublisherIDs)
                    {
                        // Matching ignores case here, unlike the case-sensitive check in
                        // IsVerifyInstalled.
                        if (InstalledPath.IndexOf(item, 0, StringComparison.CurrentCultureIgnoreCase) != -1)
                        {
                            string prex = "";
                            if (!IsSDCA)
                                prex = CompanyIdentifier;
                            else
                                prex = CompanyIdentifierSDCA;

                            // The family name is the identifier constant, an underscore and the
                            // publisher id, e.g. identifier "A.B" with id "xyz" gives "A.B_xyz".
                            _appxPfn = prex + "_" + item;
                            NortazoEventLog.LogInfo("AppxPfn:" + _appxPfn);
                            break;
                        }
                    }
                }
                // If nothing matched, the value cached by an earlier read comes back unchanged, or
                // an empty string on the first read.
                return _appxPfn;
            }
        }

        private string m_InstalledPath = string.Empty;

        private string InstalledPath
        {
            get { return m_InstalledPath; }
            set { m_InstalledPath = value; }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Process exist. </summary>
        /// <param name="name">                 The name. </param>
        /// <param name="currentSessionUserName">   name of the current session user. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------------------------------------
        private bool ProcessExist(string name, string currentSessionUserName)
        {
            // Returns true as soon as one process with this name runs in a session whose user name
            // equals the given one. The user name is looked up from the process's session id, not
            // from the process owner.
            bool isExist = false;
            Process[] processList = Process.GetProcessesByName(name);
            if (processList != null && processList.Count() != 0)
            {
                foreach (Process p in processList)
                {
                    string userName = string.Empty;
                    ProcessHelper.GetProcessUserName(p.SessionId, ref userName);

                    if (userName == currentSessionUserName)
                    {
                        isExist = true;
                        break;
                    }
                }
            }
            return isExist;
        }

        /// <summary>   Process exist ex. </summary>
        /// <param name="name"> The name. </param>
        /// <returns>   True if yes, false if no. </returns>
        private bool ProcessExistEx(string name)
        {
            bool isExist = false;
            Process[] processList = Process.GetProcessesByName(name);
            if (processList != null && processList.Count() != 0)
            {
                isExist = true;
            }
            return isExist;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Process exist. </summary>
        /// <param name="name">                 The name. </param>
        /// <param name="millisecondTimeout">   The millisecond timeout. </param>
        /// <param name="currentSessionUserName">   name of the current session user. </param>
        /// <returns>   True if it succeeds, false if it fails. </returns>
        ///-------------------------------------------------------------------------------------------------
        private bool ProcessExist(string name, int millisecondTimeout, string currentSessionUserName)
        {
            // Polls every 300 ms until the process is seen or the time runs out. The stopwatch is
            // started and stopped around each check and sleep, so the elapsed time adds up across
            // passes. With a 1000 ms limit, about four checks run before the loop gives up.
            bool ret = false;
            Stopwatch st = new Stopwatch();
            while (!ret)
            {
                st.Start();
                ret = ProcessExist(name, currentSessionUserName);
                Thread.Sleep(300);
                st.Stop();

                if (st.Elapsed.TotalMilliseconds > millisecondTimeout)
                {
                    break;
                }
            }
            return ret;
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Force kill process. </summary>
        /// <param name="name"> The name. </param>
        ///-------------------------------------------------------------------------------------------------
        private void ForceKillProcess(string name)
        {
            Process[] processList = Process.GetProcessesByName(name);
            if (processList != null && processList.Count() != 0)
            {
                foreach (Process p in processList)
                {
                    p.Kill();
                    NortazoEventLog.LogWarn("Process:" + name + " has been killed.");
                }
            }
        }

        private bool isSydaRexRan = false;

        #endregion

        #region Audio App

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   UWP application remove hand. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="args">     The arguments. </param>
        ///-------------------------------------------------------------------------------------------------
        private void OnSydaRexRemoved(AppDiagnosticInfoWatcher sender, AppDiagnosticInfoWatcherEventArgs args)
        {
            // Returns quietly on missing arguments; any other failure while reading the package
            // info is only logged.
            if (args == null)
                return;
            try
            {
                if (args.AppDiagnosticInfo != null)
                {
                    string appName = args.AppDiagnosticInfo.AppInfo.PackageFamilyName;
                    if (appName.Contains("Nortazo"))
                    {
                        Thread.CurrentThread.Name = "AppRemovedThread";

                        NortazoEventLog.LogWarn(appName + " has been REMOVED.");

                        NortazoEventLog.LogWarn("Now disable timer.");
                    }
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(ex.Message);
            }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   UWP application add hand. </summary>
        /// <param name="sender">   The sender. </param>
        /// <param name="args">     The arguments. </param>
        ///-------------------------------------------------------------------------------------------------
        private void OnSydaRexAdded(AppDiagnosticInfoWatcher sender, AppDiagnosticInfoWatcherEventArgs args)
        {
            if (args == null)
                return;
            try
            {
                if (args.AppDiagnosticInfo != null)
                {
                    string appName = args.AppDiagnosticInfo.AppInfo.PackageFamilyName;
                    if (appName.Contains("Nortazo"))
                    {
                        Thread.CurrentThread.Name = "AppAddedThread";

                        NortazoEventLog.LogInfo(appName + " has been ADDED.");
                        NortazoEventLog.LogInfo("Now enable timer.");
                    }
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(ex.Message);
            }
        }

        /// <summary>
        /// Runs once from OnStart. Any exception skips the remaining setup steps and is only
        /// logged, so the monitor, pipe server or timer may be left unset.
        /// </summary>
        private void Init()
        {
            isServiceStartInit = true;

            // The launcher is looked up next to the service binary, so this folder has to be known
            // before the first timer tick reaches LaunchUwpApp.
            CurrentWorkingDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            try
            {
                // Empty when the app is not installed. CallSydaRex resolves the path again on
                // every attempt, so a later install is still picked up.
                AppFullName = GetUwpPath();

                // Watches the AGCStatus value under the HKLM key; its change handler forwards each
                // new value to the app.
                AGCRegistryMonitor = new RegistryMonitor<int>(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Nortazo\\UWP", "AGCStatus");
                AGCRegistryMonitor.RegistryKeyChangedEvent += AGCRegistryMonitor_RegistryKeyChangedEvent;
                AGCRegistryMonitor.Start();

                // The server is initialized before its DoWork handler is attached;
                // OnPipeSrvRecvMsg handles every request it raises.
                _ReqSrv = new RequestServer(SvcPipeUUID);
                _ReqSrv.Initialize();

                _ReqSrv.DoWork += OnPipeSrvRecvMsg;

                // The speed-up flag gives the first attempt a 3000 ms interval even before
                // anything has started.
                EnableAliveTimer(true);
                // Turning AutoLog off stops ServiceBase from writing its own start and stop
                // entries to the event log; this class writes its own messages.
                this.AutoLog = false;
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo("Exception:" + ex.Message);
            }
        }

        /// <summary>
        /// Only value events carrying the integer before and after values are acted on; other event
        /// argument types are ignored.
        /// </summary>
        private void AGCRegistryMonitor_RegistryKeyChangedEvent(object sender, EventArgs e)
        {
            try
            {
                if (e != null && e is RegistryMonitor<int>.RegistryValueEventArgs)
                {
                    RegistryMonitor<int>.RegistryValueEventArgs args = e as RegistryMonitor<int>.RegistryValueEventArgs;
                    NortazoEventLog.LogInfo(string.Format("Reg Key Changed. Type:{0} Before:{1} After:{2}", args.type.ToString(), args.valueBefore, args.valueAfter));

                    // A fresh client is opened for each change and closed after the single send,
                    // so no pipe connection is kept between changes.
                    RequestClient _client = new RequestClient(ClientPipeUUID);
                    _client.Initialize();

                    UwpRequest request = new UwpRequest();
                    request.ReqType = (int)UwpRequestType.MSG_TYPE_SET_AGC_STATUS;
                    // The app receives only the new value, sent as a MSG_TYPE_SET_AGC_STATUS
                    // request.
                    request.Value = args.valueAfter;

                    _client.SendMessage(request);

                    _client.Uninitailze();
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(string.Format("Service  AGCRegistryMonitor_RegistryKeyChangedEvent exception:{0}", ex.Message));
            }
        }

        private void DriverVersionRegistryMonitor_RegistryKeyChangedEvent(object sender, EventArgs e)
        {
            if (e != null && e is RegistryDirMonitor<string>.RegistryDirValueEventArgs)
            {
                RegistryDirMonitor<string>.RegistryDirValueEventArgs args = e as RegistryDirMonitor<string>.RegistryDirValueEventArgs;
                switch (args.type)
                {
                    case EventType.ValueModified:
                    case EventType.DirAdded:
                        NortazoEventLog.LogInfo("TerminateProcess 0:" + _sessionId.ToString());
                        TerminateProcess(AppName, _sessionId, true);
                        Thread.Sleep(2000);
                        EnableAliveTimer(true);
                        break;
                    case EventType.ValueAdded:
                        break;
                    case EventType.ValueDeleted:
                        break;
                    case EventType.DirDeleted:
                        break;
                    case EventType.NoChange:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the full path of the app executable inside the install folder, or an empty
        /// string when no install was found. As a side effect it updates InstalledPath, which
        /// AppxPfn reads.
        /// </summary>
        private string GetUwpPath()
        {
            string path = string.Empty;

            InstalledPath = GetUWPInstalledPath();
            if (!string.IsNullOrEmpty(InstalledPath))
            {
                path = InstalledPath.Trim() + "\\" + AppExeName;
                NortazoEventLog.LogInfo("UwpPath:" + path);
            }

            return path;
        }

        /// <summary>   Gets an uwp installed path. </summary>
        /// <returns>   The uwp installed path. </returns>
        private string GetUWPInstalledPath()
        {
            string retPath = string.Empty;
            string foundPackages = string.Empty;
            List<string> lPaths = new List<string>();
            /* Find installed UWP AppName.exe Start */
            /* 1.Find UWP AppName.exe installed path By Registry. */
            #region find by Registry
            try
            {
                if (string.IsNullOrEmpty(foundPackages))
                {
                    foundPackages = FindUWPInstallPathByRegistry();
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo("FindUWPInstallPathByRegistry Exception:" + ex.Message);
            }
            #endregion
            /*****************************/
            /* 2.Not found by Registry, Find UWP AppName.exe installed path By File path. */
            try
            {
                if (string.IsNullOrEmpty(foundPackages))
                {
                    foundPackages = FindUWPInstallPathByFilePath();
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo("FindUWPInstallPathByFilePath Exception:" + ex.Message);
            }
            /*****************************/
            /* 3.Not found by FilePath, Find UWP AppName.exe installed path By Script. */
            try
            {
                if (string.IsNullOrEmpty(foundPackages))
                {
                    foundPackages = FindUWPInstallPathByRunScript();
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo("FindUWPInstallPathByRunScript Exception:" + ex.Message);
            }
            /*****************************/
            /* Find installed UWP AppName.exe End */

            if (!string.IsNullOrEmpty(foundPackages))
            {
                // The raw result may hold several entries separated by newlines or colons; each
                // piece is tested on its own.
                string[] paths = foundPackages.Split(new char[] { ':', '\n' });
                foreach (var item in paths)
                {
                    // Only pieces whose upper-cased text contains the marker checked here are kept
                    // as candidate package folder names.
                    if (item.ToUpper().Contains("NORTAZO"))
                    {
                        NortazoEventLog.LogInfo("Uwp Path:" + item);
                        lPaths.Add(item);
                    }
                }
            }

            if (lPaths.Count > 0)
            {
                // With several candidates, the highest version wins; with one, it is used
                // directly. Both are joined to the WindowsApps prefix.
                if (lPaths.Count > 1)
                {
                    // Trim removes spaces and the carriage returns left by splitting on '\n'
                    // alone.
                    retPath = defaultWindowsAppPath + GetLatestInstalledPath(lPaths).Trim();
                }
                else
                {
                    retPath = defaultWindowsAppPath + lPaths[0].Trim();
                }
            }
            else
            {
                // The empty return value is what callers test for "not installed".
                NortazoEventLog.LogInfo("SydaRex NOT INSTALLED");
            }
            NortazoEventLog.LogInfo("Uwp latest path:" + retPath);

            return retPath;
        }

        /// <summary>
        /// Folds the list pairwise through CompareUwpVersion, carrying the winner forward. It
        /// returns an empty string for fewer than two entries, so callers handle the single-entry
        /// case themselves.
        /// </summary>
        private string GetLatestInstalledPath(List<string> paths)
        {
            string retPath = string.Empty;
            if (paths.Count > 1)
            {
                string path = paths[0];
                for (int index = 1; index < paths.Count; index++)
                {
                    CompareUwpVersion(path, paths[index], out path);
                }
                NortazoEventLog.LogInfo("LatestPath:" + path);
                retPath = path;
            }
            return retPath;
        }

        private string GetUwpVersionStr(string path)
        {
            string retVersion = string.Empty;
            if (!string.IsNullOrEmpty(path))
            {
                if (path.ToUpper().Contains("NORTAZO"))
                {
                    try
                    {
                        int packageVersionIndex = path.IndexOf('_');
                        int packageVersionEndIndex = path.Substring(packageVersionIndex + 1).IndexOf('_');
                        // Without a second underscore the end index is -1 and Substring throws.
                        // The exception is logged and the version stays empty.
                        retVersion = path.Substring(packageVersionIndex + 1, packageVersionEndIndex);
                        NortazoEventLog.LogInfo("Uwp Version:" + retVersion);
                    }
                    catch (Exception ex1)
                    {
                        NortazoEventLog.LogInfo("GetVersion:" + ex1.Message);
                        NortazoEventLog.LogInfo("Stack: " + ex1.StackTrace);
                    }
                }
            }
            NortazoEventLog.LogInfo(string.IsNullOrEmpty(retVersion), "path:" + path);
            return retVersion;
        }

        /// <summary>
        /// Sets latest to whichever path has the higher dotted version and defaults to path1. Equal
        /// versions, an unreadable version on either side, or a parse failure keep path1.
        /// </summary>
        private void CompareUwpVersion(string path1, string path2, out string latest)
        {
            latest = path1;
            NortazoEventLog.LogInfo("Path1:" + path1 + ",       Path2:" + path2);
            try
            {
                if (!string.IsNullOrEmpty(path1) && !string.IsNullOrEmpty(path2))
                {
                    string version1 = GetUwpVersionStr(path1);
                    string version2 = GetUwpVersionStr(path2);

                    if (!string.IsNullOrEmpty(version1) && !string.IsNullOrEmpty(version2))
                    {
                        string[] vers1 = version1.Split(new char[] { '.' });
                        string[] vers2 = version2.Split(new char[] { '.' });
                        for (int i = 0; i < vers1.Length || i < vers2.Length; i++)
                        {
                            // A non-numeric part makes int.Parse throw; the catch below logs it
                            // and latest keeps the value it had.
                            int v1 = i < vers1.Length ? int.Parse(vers1[i]) : 0;
                            int v2 = i < vers2.Length ? int.Parse(vers2[i]) : 0;
                            if (v1 > v2)
                            {
                                latest = path1;
                                break;
                            }
                            else if (v1 < v2)
                            {
                                latest = path2;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // When one path is empty, the other one wins without any version check.
                    if (string.IsNullOrEmpty(path1))
                    {
                        latest = path2;
                    }
                    else
                    {
                        latest = path1;
                    }
                }
                NortazoEventLog.LogInfo("Latest path:" + latest);
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(ex.Message);
            }
        }

        /// <summary>
        /// Setup work is done by Init; an exception here is logged and the service still reports as
        /// started.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                Thread.CurrentThread.Name = "MainThread";

                NortazoEventLog.LogInfo(string.Format("Service OnStart,CanShutdown:{0}", CanShutdown));
                if (!CanShutdown)
                {
                    CanShutdown = true;
                }
                // Init arms the alive timer, so launch attempts begin shortly after start even
                // before any session event.
                Init();
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(string.Format("Service  OnStart exception:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Tears down the app instances, pipe, registry hook and timer through
        /// ReleaseServiceResource, and logs any exception instead of rethrowing it.
        /// </summary>
        protected override void OnStop()
        {
            try
            {
                // OnStart may already have named this thread, and a name can be set only once.
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "MainThread";
                NortazoEventLog.LogInfo(string.Format("[{0}]Service OnStop.", DateTime.Now));

                ReleaseServiceResource();
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(string.Format("Service  OnStop exception:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns true only when CallSydaRex finds or starts the app. The driver checks run only
        /// while the tick counter is below MAX_START_TIMES.
        /// </summary>
        private bool CallApps(bool startWithoutResetVolume = false)
        {
            bool ret = false;
            bool ret1 = false;
            if (m_TimerEleapsedCounter < MAX_START_TIMES)
            {
                string version = string.Empty;
                // A failed driver version query sets ret, which blocks the launch for this tick;
                // the timer then tries again on the next one.
                if (!DriverHelper.InteropGetDriverVersion(ref version))
                {
                    ret = true;
                }

                int sdca = 0;
                DriverHelper.SvcGetSDCASupported(ref sdca);
                // With IsSDCA set and a driver reporting no SDCA support, the call returns false
                // without a launch.
                if (IsSDCA && sdca == 0)
                    return ret1;
            }

            // Launching also requires a logged-on user; otherwise false is returned and the timer
            // keeps retrying.
            if (ProcessHelper.IsUserLoggedOn() && !ret)
            {
                ret1 = CallSydaRex(startWithoutResetVolume);
            }
            return ret1;
        }

        /// <summary>
        /// Re-resolves and verifies the install, checks for an instance under the current session's
        /// user, launches one if missing, then hooks Exited on every running instance. The result
        /// is mirrored into isAppStarted.
        /// </summary>
        private bool CallSydaRex(bool startWithoutResetVolume = false)
        {
            bool retProcExist = false;
            if (string.IsNullOrEmpty(AppFullName))
            {
                AppFullName = GetUwpPath();
            }
            // IsVerifyInstalled recomputes AppFullName itself, so the check uses the current
            // install path, not the value just assigned.
            if (IsVerifyInstalled(AppFullName))
            {
                ProcessHelper.GetProcessUserName(ProcessHelper.GetCurrentSessionId(), ref _sessionUserName);

                // Waits up to about a second for an instance owned by the session's user before
                // deciding to launch.
                retProcExist = ProcessExist(AppName, 1000, _sessionUserName);
                if (retProcExist == false)
                {
                    lock (SyncRoot)
                    {
                        // The bool is printed by ToString, e.g.
                        // "/service/StartWithoutResetVolume:False".
                        string parm = "/service/StartWithoutResetVolume:" + startWithoutResetVolume.ToString();
                        // Launch id in package family name '!' application id form, built from the
                        // family name that AppxPfn derives from the install path.
                        string aumid = AppxPfn + "!" + AppName;
                        LaunchUwpApp(aumid, parm);

                        retProcExist = ProcessExist(AppName, 1000, _sessionUserName);
                    }
                }

                if (retProcExist)
                {
                    try
                    {
                        // Every process with this name is hooked, whatever its session, and each
                        // call hooks fresh Process objects, so ProcessExited can run for more than
                        // one instance.
                        Process[] plist = Process.GetProcessesByName(AppName);
                        foreach (Process p in plist)
                        {
                            // FileName is set only so that ProcessExited can name the process in
                            // its log.
                            p.StartInfo.FileName = AppName;
                            p.EnableRaisingEvents = true;
                            p.Exited += ProcessExited;

                            NortazoEventLog.LogInfo(string.Format("CallSydaRex() BindProcExit:{0}", p.Id));
                        }
                        NortazoEventLog.LogInfo(string.Format("CallSydaRex() AppStarted:{0} StartTimes:{1}", retProcExist, m_TimerEleapsedCounter));
                    }
                    catch (Exception ex)
                    {
                        NortazoEventLog.LogError("CallSydaRex() Exception:" + ex.Message);
                        NortazoEventLog.LogError("CallSydaRex() Stack:" + ex.StackTrace);
                    }
                }
            }
            isAppStarted = retProcExist;
            return retProcExist;
        }

        /// <summary>
        /// On any hooked instance exiting, the shared flags are reset at once; after a 10 second
        /// delay a background task re-arms the alive timer with the fast interval.
        /// </summary>
        private void ProcessExited(object sender, EventArgs e)
        {
            if (sender is Process)
            {
                Process proc = sender as Process;

                NortazoEventLog.LogWarn(string.Format("{0} process is exited,ExitTime:[{1}] ProcessID:[{2}]",
                    proc.StartInfo.FileName, proc.ExitTime.ToString("yyyy-MM-dd HH:mm:ss: fff"),proc.Id));

                // clear flags when exited
                ClearFlags();

                new Task(() =>
                {
                    Thread.Sleep(10000);

                    NortazoEventLog.LogInfo(string.Format("{0} process is exited,restart UWP.", proc.StartInfo.FileName));
                    EnableAliveTimer(true);
                    proc.Kill();
                }).Start();
            }
        }

        /// <summary>
        /// With force, every process of that name is killed in all sessions and exceptSessionId is
        /// ignored. Without force, each instance outside exceptSessionId gets a graceful close
        /// attempt and is then killed if it is still running.
        /// </summary>
        private void TerminateProcess(string processName, int exceptSessionId, bool force = false)
        {
            Process[] processList = Process.GetProcessesByName(processName);
            if (processList != null && processList.Count() != 0)
            {
                foreach (Process p in processList)
                {
                    if (!force)
                    {
                        NortazoEventLog.LogWarn("TerminateProcess sessionId = " + p.SessionId.ToString() + " _____exceptSessionId=: " + exceptSessionId.ToString());
                        if (p.SessionId != exceptSessionId)
                        {
                            try
                            {
                                // CloseMainWindow returns false when the process has no usable
                                // main window; in that case a close request is sent over the
                                // client pipe instead.
                                bool ret = p.CloseMainWindow();
                                if (ret)
                                {
                                    p.Close();
                                }
                                else
                                {
                                    // 发送命令关闭
                                    RequestClient _client = new RequestClient(ClientPipeUUID);
                                    _client.Initialize();

                                    UwpRequest request = new UwpRequest();
                                    request.ReqType = (int)UwpRequestType.MSG_TYPE_CLOSE_UWP;
                                    // The close request carries the VERIFY_CODE value as its
                                    // payload.
                                    request.Value = (int)CloseUwpCode.VERIFY_CODE;

                                    _client.SendMessage(request);

                                    _client.Uninitailze();
                                }

                                NortazoEventLog.LogWarn("CxService:: TerminateProcess Name = " + processName + ", sessionId = " + p.SessionId.ToString() + ", Closed:" + ret.ToString());

                                // Gives the process 200 ms to exit after the close request before
                                // the kill check that follows.
                                Thread.Sleep(200);
                                // 确认进程是否退出
                                if (!p.HasExited)
                                {
                                    // 执行强制退出
                                    p.Kill();
                                }

                            }
                            catch (Exception ex)
                            {
                                NortazoEventLog.LogError("CxService:: TerminateProcess Name = " + processName + ", ExceptSessionId = " + exceptSessionId.ToString());
                                NortazoEventLog.LogError("Exception:" + ex.ToString());
                                NortazoEventLog.LogError("StackTrace:" + ex.StackTrace);
                            }
                        }
                    }
                    else
                    {
                        // The forced branch has no try block, so a kill that throws ends the loop
                        // and reaches the caller's handler.
                        p.Kill();
                    }
                }
            }
        }

        /// <summary>
        /// Name of the pipe this service serves requests on.
        /// </summary>
        private const string SvcPipeUUID = "A3981C47-6791-4744-9D79-0882448A74A0";
        /// <summary>
        /// Name of the pipe the service sends requests to the app on.
        /// </summary>
        private const string ClientPipeUUID = "3B07FD3A-FC1E-423A-83A6-59DDF35CF7EA";

        /// <summary>
        /// 通过执行命令获取Senary应用的安装路径
        /// </summary>
        /// <returns></returns>
        private string FindUWPInstallPathByRunScript()
        {
            try
            {
                // Runs Get-appxpackage with AllUsers through ShellExecutor. Output lines
                // containing the marker text are joined with newlines into one string, which is
                // empty when none match.
                string cmd = "Get-appxpackage";
                string allUsers = "AllUsers";
                List<string> outPutStrings = new List<string>();
                StringBuilder sb = new StringBuilder();
                string installPath = string.Empty;

                using (var shellExecutor = new ShellExecutor())
                {
                    /* UWP 程序搜索全部用户 */
                    shellExecutor.RunShell(cmd, allUsers, outPutStrings);
                }
                foreach (var item in outPutStrings)
                {
                    if (item.ToUpper().Contains("NORTAZO"))
                    {
                        sb.AppendLine(item);
                        NortazoEventLog.LogInfo(string.Format("FindUWPInstallPathByRunScript UWP SoftWare install package name:{0}", item));
                    }
                }
                installPath = sb.ToString();
                sb.Clear();

                if (string.IsNullOrEmpty(installPath))
                {
                    NortazoEventLog.LogInfo("FindUWPInstallPathByRunScript UWP SoftWare install package not finded.");
                }
                return installPath;
            }
            catch (Exception)
            {
                // Exceptions are rethrown so that GetUWPInstalledPath logs them and moves on to
                // its next search.
                throw;
            }
        }

        ///-------------------------------------------------------------------------------------------------
        /// <summary>   Searches for the first UWP install path by registry. </summary>
        /// <returns>   The found UWP install path by registry. </returns>
        ///-------------------------------------------------------------------------------------------------
        private string FindUWPInstallPathByRegistry()
        {
            try
            {
                // 判断是否安装APP
                string packageMasterName = "";
                // The package name searched for depends on IsSDCA, so the registry and folder
                // searches look for one package name or the other, never both.
                if (!IsSDCA)
                    packageMasterName = UWPPackageMasterName;
                else
                    packageMasterName = SDCAUWPPackageMasterName;
                List<string> findedPackageList = new List<string>();
                string child = string.Empty;
                // RegistryUtils returns a registry path found under the package repository key
                // from the Path value and package name. It is accepted only if it contains the
                // package name, ignoring case.
                string strKeyPath1 = RegistryUtils.GetRegistryFullPathByKeyValue<string>(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\PackageRepository\Packages", @"Path", packageMasterName);
                if (!string.IsNullOrEmpty(strKeyPath1) && strKeyPath1.ToLower().Contains(packageMasterName.ToLower()))
                {
                    DirectoryInfo dirInfo = new System.IO.DirectoryInfo(strKeyPath1);
                    string appName = dirInfo.Name;
                    if (appName.ToLower().Contains(packageMasterName.ToLower()))
                    {
                        child = appName;
                        NortazoEventLog.LogInfo(string.Format("FindUWPInstallPathByRegistry UWP SoftWare install package name:{0}", appName));
                    }
                }
                // Any result not containing the package name is turned into an empty string, which
                // tells the caller to try the next search.
                if (string.IsNullOrEmpty(child) || !child.ToLower().Contains(packageMasterName.ToLower()))
                {
                    child = string.Empty;
                    NortazoEventLog.LogInfo("FindUWPInstallPathByRegistry UWP SoftWare install package not finded.");
                }
                return child;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 通过文件搜索Senary应用的安装路径
        /// </summary>
        /// <returns></returns>
        private string FindUWPInstallPathByFilePath()
        {
            try
            {
                string packageMasterName = "";
                if (!IsSDCA)
                    packageMasterName = UWPPackageMasterName;
                else
                    packageMasterName = SDCAUWPPackageMasterName;
                // With an empty pattern FindFiles lists folder names under WindowsApps containing
                // the package name, and the first one is taken. Null is returned when none match,
                // and listing the folder may throw when access is refused.
                string entryPath = FindFiles(new DirectoryInfo(defaultWindowsAppPath), packageMasterName, string.Empty).Find(x => x.ToLower().Contains(packageMasterName.ToLower()));

                if (string.IsNullOrEmpty(entryPath))
                {
                    NortazoEventLog.LogInfo("FindUWPInstallPathByFilePath UWP SoftWare install package not finded.");
                }
                else
                {
                    NortazoEventLog.LogInfo(string.Format("FindUWPInstallPathByFilePath UWP SoftWare install package name:{0}", entryPath));
                }

                return entryPath;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns bare names, not full paths, of entries in the directory whose names contain
        /// subName, ignoring case. A missing directory gives an empty list.
        /// </summary>
        public static List<string> FindFiles(DirectoryInfo directory, string subName, string pattern)  //参数directory为指定的目录，参数pattern为指定的文件名 
        {
            try
            {
                List<string> tmpPathList = new List<string>();
                if (!directory.Exists)
                {
                    NortazoEventLog.LogInfo(string.Format("Directory:{0} is not exists.", directory.FullName));
                    return tmpPathList;
                }

                // An empty pattern selects folders; a non-empty one selects files matching that
                // pattern.
                if ("" == pattern && directory.GetDirectories() != null)  //如果没有指定文件名，返回当前目录下名称匹配的文件夹
                {
                    foreach (var d in directory.GetDirectories())     //GetDirectories方法返回当前目录下的所有文件夹
                    {
                        if (d.Name.Contains(subName) || d.Name.ToLower().Contains(subName.ToLower()))
                            tmpPathList.Add(d.Name);
                    }
                }
                else if (pattern.Trim() != string.Empty && directory.GetFiles(pattern).Length != 0)                     //判断该文件夹下是否存在文件
                {
                    foreach (FileInfo f in directory.GetFiles(pattern))  //GetFiles方法返回当前目录下的所有pattern的文件
                    {
                        if (f.Name.Contains(subName) || f.Name.ToLower().Contains(subName.ToLower()))
                            tmpPathList.Add(f.Name.Substring(0, f.Name.Length - pattern.Length + 1));
                    }
                }

                return tmpPathList;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The argument is only logged as the old path. The path is always resolved again, and it
        /// counts as verified only if it contains one of the publisher ids.
        /// </summary>
        private bool IsVerifyInstalled(string appName)
        {
            bool bIsVerfyed = false;
            AppFullName = GetUwpPath();
            NortazoEventLog.LogInfo(string.Format("UwpPathChanged. Old:{0}, New={1}", appName, AppFullName));
            appName = AppFullName;
            if (!string.IsNullOrEmpty(appName))
            {
                foreach (var item in m_PublisherIDs)
                {
                    // This check is case-sensitive, while AppxPfn matches the same ids ignoring
                    // case.
                    if (appName.Contains(item))
                    {
                        bIsVerfyed = true;
                        break;
                    }
                }
            }
            return bIsVerfyed;
        }

        /// <summary>
        /// Returns false when the launcher is missing or an exception occurs; otherwise it returns
        /// the result of ProcessStartByUserContext.
        /// </summary>
        private bool LaunchUwpApp(string aumid,string arg)
        {
            NortazoEventLog.LogInfo(string.Format("LaunchUwpApp() aumid={0},args={1}", aumid, arg));

            bool retLauReturn = false;
            try
            {
                // The launcher has to sit in the same folder as the service assembly, as recorded
                // by Init.
                string launcherExe = System.IO.Path.Combine(CurrentWorkingDir, LauncherExeName);
                if (File.Exists(launcherExe))
                {
                    // The launch id and the option string are joined with a single space into the
                    // launcher's command line.
                    retLauReturn = ProcessHelper.ProcessStartByUserContext(launcherExe, aumid + " " + arg);
                }
                else
                {
                    NortazoEventLog.LogInfo(string.Format("LauncherExe not existed. Dir:{0} Exe:{1} Path:{2}", CurrentWorkingDir, LauncherExeName, launcherExe));
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo("LaunchUwpApp() Exception:" + ex.Message);
            }

            return retLauReturn;
        }

        #endregion

        #region Event Handle
        /// <summary>
        /// Handles session events only when CanHandleSessionChangeEvent is set, which
        /// InitializeComponent does. Each branch decides whether to close instances, reset flags or
        /// re-arm the timer; afterwards the event's session id becomes the stored one.
        /// </summary>
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            try
            {
                Thread.CurrentThread.Name = "SessionChangeThread";

                string changedUserName = string.Empty;
                // The user name is read for the session ProcessHelper reports as current, which
                // may differ from the event's session id.
                ProcessHelper.GetProcessUserName(ProcessHelper.GetCurrentSessionId(), ref changedUserName);

                string info = string.Format("OnSessionChange() SessionId = {0}, ChangedSessionId={1}, LastUserName = {2}, ChangedUserName={3}, Reason:{4}", _sessionId, changeDescription.SessionId, _sessionUserName, changedUserName, changeDescription.Reason.ToString());
                NortazoEventLog.LogInfo(info);

                switch (changeDescription.Reason)
                {
                    case SessionChangeReason.ConsoleConnect:
                    case SessionChangeReason.SessionLogon:
                        {
                            // Logon right after service start is skipped, because Init has already
                            // armed the timer and isServiceStartInit is only cleared by
                            // ClearFlags.
                            if (!isServiceStartInit)
                            {
                                if (_sessionId != 0 || _sessionId != changeDescription.SessionId)
                                {
                                    NortazoEventLog.LogInfo("TerminateProcess 1:" + changeDescription.SessionId.ToString());
                                    TerminateProcess(AppName, changeDescription.SessionId);
                                }
                                // Clearing the flags resets the tick counter, giving the new
                                // session the full number of attempts at the fast interval.
                                ClearFlags();
                                EnableAliveTimer(true);
                            }
                        }
                        break;
                    case SessionChangeReason.ConsoleDisconnect:
                    case SessionChangeReason.SessionLogoff:
                        {
                            // The event's session id is passed as the excepted session, so
                            // instances in every other session are asked to close.
                            NortazoEventLog.LogInfo("TerminateProcess 2:" + changeDescription.SessionId.ToString());
                            TerminateProcess(AppName, changeDescription.SessionId);
                            ClearFlags();
                        }
                        break;
                    /*
                     * Session::Unlock and Session:Lock.   special case.
                     * The SessionID may be changed, when UEM and AD linked. 
                     * So, we only consider username of session,not SessionId.
                     * 特殊情况处理，避免SessionId不匹配的情况。
                     * 只比较Session用户名情况。
                     */
                    case SessionChangeReason.SessionUnlock:
                        {
                            // Unlock re-arms the timer only when both the session id and the user
                            // name match the stored ones, so that a different user unlocking does
                            // not restart the app.
                            if (_sessionId == changeDescription.SessionId && _sessionUserName.Equals(changedUserName))
                            {
                                ClearFlags();
                                EnableAliveTimer(true);
                            }
                        }
                        break;
                    case SessionChangeReason.SessionLock:
                        {
                            // Lock stops the timer without disposing it; a matching unlock then
                            // restarts it through EnableAliveTimer.
                            if (_sessionId == changeDescription.SessionId && _sessionUserName.Equals(changedUserName))
                            {
                                if (_aliveTimer != null)
                                {
                                    _aliveTimer.Stop();
                                }
                            }
                        }
                        break;
                    case SessionChangeReason.RemoteConnect:
                    case SessionChangeReason.RemoteDisconnect:
                    case SessionChangeReason.SessionRemoteControl:
                        break;
                    default:
                        break;
                }

                // Stored after the switch, so the comparisons above always see the session from
                // the previous event.
                _sessionId = changeDescription.SessionId;
                info = string.Format("OnSessionChange()_end SessionId = {0}, LastUserName = {1}, ChangedUserName={2}, Reason:{3}", _sessionId, _sessionUserName, changedUserName, changeDescription.Reason.ToString());
                NortazoEventLog.LogInfo(info);
                base.OnSessionChange(changeDescription);
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(string.Format("Service  OnSessionChange exception:{0}", ex.Message));
            }
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            // Only names the thread; the power status is handled by ServiceBase.
            Thread.CurrentThread.Name = "PowerEventThread";
            return base.OnPowerEvent(powerStatus);
        }

        #endregion

        #region Public function

        protected override void OnShutdown()
        {
            try
            {
                NortazoEventLog.LogInfo(string.Format("[{0}]Service OnShutdown begin.", DateTime.Now));
                // Releases the app, pipe, registry hook and timer first, then stops and
                // unregisters the companion service if one was created.
                ReleaseServiceResource();
                StopBranoTraSvc();
                base.OnShutdown();
                NortazoEventLog.LogInfo(string.Format("[{0}]Service OnShutdown end.", DateTime.Now));
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(string.Format("Service  OnShutdown exception:{0}", ex.Message));
            }
        }
        #endregion

        #region Alive timer
        /// <summary>
        /// Creates the timer on first use, or stops and restarts the existing one so the new
        /// interval counts from now. The interval is 3000 ms when the app is not started or
        /// speed-up is asked for, else Timer_Sleep_Seconds * 1000, i.e. 10000 ms.
        /// </summary>
        private void EnableAliveTimer(bool isSpeedUp = false, bool startWithoutResetVolume = false)
        {
            try
            {
                // Stored before the timer starts, so the next tick launches with this option.
                m_StartWithoutResetVolume = startWithoutResetVolume;
                if (_aliveTimer == null)
                {
                    _aliveTimer = new System.Timers.Timer();
                    _aliveTimer.Elapsed += AliveTimerElapsed;
                    _aliveTimer.Interval = (!isAppStarted || isSpeedUp) ? 3000 : Timer_Sleep_Seconds * 1000;
                    _aliveTimer.Start();
                }
                else
                {
                    // Restarting also resumes a timer that a session lock or uninstall request had
                    // stopped.
                    _aliveTimer.Stop();
                    _aliveTimer.Interval = (!isAppStarted || isSpeedUp) ? 3000 : Timer_Sleep_Seconds * 1000;
                    _aliveTimer.Start();
                }

                NortazoEventLog.LogInfo("The AliveTimer start.");
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogError(string.Format("Service  EnableAliveTimer exception:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Static flag that lets only one tick run at a time; a tick that fires while another is
        /// still in progress does nothing.
        /// </summary>
        private static int InTimer = 0;
        private void AliveTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Exchange returns the old value: 0 means this tick took the flag, 1 means a tick
                // is already running.
                if (Interlocked.Exchange(ref InTimer, 1) == 0)
                {
                    Thread.CurrentThread.Name = "TimerThread";

                    bool ret = CallApps(m_StartWithoutResetVolume);
                    // The counter grows on each tick that runs, whether the app started or not.
                    m_TimerEleapsedCounter++;

                    // Worked case: if the app never starts, ticks 1 to 5 leave a 3 s interval,
                    // ticks 6 to 9 a 60 s interval, and tick 10 disposes the timer.
                    if ( ret || m_TimerEleapsedCounter == MAX_START_TIMES)
                    {
                        NortazoEventLog.LogInfo(string.Format("Timer Dispose,EleapsedCounter:{0} retValue:{1}", m_TimerEleapsedCounter, ret));
                        AliveTimerDispose();
                    }
                    else
                    {
                        if (_aliveTimer != null)
                        {
                            // Back-off: after more than five failed attempts the interval grows to
                            // one minute.
                            if (m_TimerEleapsedCounter > 5)
                            {
                                _aliveTimer.Interval = 60000;
                            }
                            else
                            {
                                _aliveTimer.Interval = 3000;
                            }
                        }
                    }
                    // Releasing the flag lets the next tick run; the catch block releases it as
                    // well, so an exception cannot leave ticks blocked.
                    Interlocked.Exchange(ref InTimer, 0);
                }
            }
            catch (Exception ex)
            {
                Interlocked.Exchange(ref InTimer, 0);
                NortazoEventLog.LogInfo(string.Format("Service  _aliveTimer_Elapsed exception:{0}", ex.Message));
            }
        }

        /// <summary>
        /// Setting the field to null makes the next EnableAliveTimer create a new timer.
        /// </summary>
        private void AliveTimerDispose()
        {
            if (_aliveTimer != null)
            {
                _aliveTimer.Stop();
                _aliveTimer.Close();
                _aliveTimer.Dispose();
                _aliveTimer = null;
                NortazoEventLog.LogInfo("AliveTimer Dispose.");
            }
        }
        #endregion

        #region TimerRunFunc
        private void ServicePrivateMemoryMonitor(string svcName)
        {
            Process[] proc = Process.GetProcessesByName(svcName);

            if (proc != null && proc.Length > 0)
            {
                foreach (var item in proc)
                {
                    NortazoEventLog.LogInfo(string.Format("The program [{0}] private memory:[{1}]", item.ProcessName, item.PrivateMemorySize64));
                }
            }
        }
        #endregion

        #region Com service
        private void RunBranoTraSvc()
        {
            try
            {
                NortazoEventLog.LogInfo("Sevice::RunBranoTraSvc()");

                string svcName = "BranoTraSvc";
                string exePath = Path.Combine(CurrentWorkingDir, svcName);

                BranoTraSvc = new ComService(svcName, exePath);
                if (!BranoTraSvc.IsRegisted())
                {
                    NortazoEventLog.LogInfo("Sevice::RunBranoTraSvc()Is Not Registed.");
                    BranoTraSvc.RegisterToSys();
                }
                if (!BranoTraSvc.IsRunning())
                {
                    NortazoEventLog.LogInfo("Sevice::RunBranoTraSvc() Is Not Running.");
                    BranoTraSvc.Start();
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo("RunBranoTraSvc()  Exception:" + ex.Message);
            }
        }

        private void StopBranoTraSvc()
        {
            // The field is set only by RunBranoTraSvc; when it is null, only the log line is
            // written.
            if (BranoTraSvc != null)
            {
                if (BranoTraSvc.IsRunning())
                {
                    BranoTraSvc.Stop();
                }
                // Unregistration happens even when the companion was not running.
                BranoTraSvc.UnregisterFromSys();
            }
            NortazoEventLog.LogInfo(string.Format("[{0}]Service StopBranoTraSvc done.", DateTime.Now));
        }

        #endregion

        #region pipeutils
        /// <summary>
        /// Returns the service to the state of a fresh launch cycle: a zero tick counter for the
        /// full attempt budget, app not started for the fast interval, and logon events handled
        /// again.
        /// </summary>
        private void ClearFlags()
        {
            isServiceStartInit = false;
            isAppStarted = false;
            m_TimerEleapsedCounter = 0;
            m_StartWithoutResetVolume = false;
        }

        private static void PipeServerProcessing()
        {
            using (var pipeServer = new System.IO.Pipes.NamedPipeServerStream("NortazoPipe", System.IO.Pipes.PipeDirection.InOut, 1))
            {
                NortazoEventLog.LogInfo("Waiting for connection...");
                pipeServer.WaitForConnection();

                try
                {
                    byte[] rxBuffer = new byte[256];
                    int rxLength = pipeServer.Read(rxBuffer, 0, rxBuffer.Length);
                    byte[] rxData = new byte[rxLength];
                    Array.Copy(rxBuffer, rxData, rxLength);
                    string msg = System.Text.Encoding.UTF8.GetString(rxData);
                    NortazoEventLog.LogInfo("MsgFromClient. " + msg);
                }
                catch (Exception ex)
                {
                    NortazoEventLog.LogError("Exception: " + ex.Message);
                    NortazoEventLog.LogError("Stack: " + ex.StackTrace);
                }
                pipeServer.Close();
            }
        }

        /// <summary>
        /// Handles requests arriving on the service pipe. Data must be a UwpRequest; a failed cast
        /// or any handler exception is logged, and the request is dropped.
        /// </summary>
        private void OnPipeSrvRecvMsg(object sender, EventArgs args)
        {
            RequestEventArgs _args = args as RequestEventArgs;
            if (_args != null)
            {
                try
                {
                    UwpRequest request = (UwpRequest)_args.Data;
                    UwpRequestType reqType = (UwpRequestType)request.ReqType;
                    NortazoEventLog.LogInfo(string.Format("Svc received message type:{0}", reqType.ToString()));

                    switch (reqType)
                    {
                        case UwpRequestType.MSG_TYPE_SET_AGC_STATUS:
                            {
                                // Detaching the change handler during the write keeps a change
                                // raised in that window from being sent back to the app over the
                                // client pipe.
                                AGCRegistryMonitor.RegistryKeyChangedEvent -= AGCRegistryMonitor_RegistryKeyChangedEvent;

                                RegistryUtils.Write(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\Nortazo\\UWP", "AGCStatus", request.Value);
                                NortazoEventLog.LogInfo(string.Format("Sevice::RegWrite Key:{0} Value:{1}", "AGCStatus", request.Value.ToString()));

                                AGCRegistryMonitor.RegistryKeyChangedEvent += AGCRegistryMonitor_RegistryKeyChangedEvent;
                            }
                            break;
                        case UwpRequestType.MSG_TYPE_SET_APO_STATUS:
                            {
                                // Any non-zero value counts as enabled, e.g. 5 is passed to the
                                // driver as 1.
                                int value = (request.Value == 0) ? 0 : 1;

                                DriverHelper.SetDefaultAPOStatus(value);

                                NortazoEventLog.LogInfo(string.Format("Msg Key:{0} Value:{1}", reqType.ToString(), request.Value.ToString()));
                            }
                            break;
                        case UwpRequestType.MSG_TYPE_DRIVER_CMD_UNINSTALL:
                            // Runs on a background task: stops retries, kills all instances, waits
                            // 10 seconds, then resets the flags and re-arms the fast timer so the
                            // app is launched again.
                            new Task(() =>
                            {
                                if (_aliveTimer != null)
                                {
                                    _aliveTimer.Stop();
                                }
                                NortazoEventLog.LogInfo("TerminateProcess 3:" + _sessionId.ToString());
                                TerminateProcess(AppName, _sessionId, true);
                                Thread.Sleep(10000);
                                ClearFlags();
                                EnableAliveTimer(true);
                                NortazoEventLog.LogInfo("Service driver uninstall restart UWP done.");
                            }).Start();
                            break;
                        case UwpRequestType.MSG_TYPE_RESTART_AUDIOSVC:
                            // Runs on the pipe callback and blocks it until the audio service is
                            // running again.
                            RestartAudioSvc();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    NortazoEventLog.LogError("Exception in OnPipeSrvRecvMsg."+ex.Message);
                    NortazoEventLog.LogError("StackTrace." + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Restarts the Windows audio service "Audiosrv", stopping it first only if it is running.
        /// WaitForStatus without a timeout waits as long as the service takes.
        /// </summary>
        private void RestartAudioSvc()
        {
            NortazoEventLog.LogInfo("Enter AudioSvc restart.");
            ServiceController sc = new ServiceController("Audiosrv");
            if (sc.Status == ServiceControllerStatus.Running)
            {
                sc.Stop();
                sc.WaitForStatus(ServiceControllerStatus.Stopped);
            }
            sc.Start();
            sc.WaitForStatus(ServiceControllerStatus.Running);
            NortazoEventLog.LogInfo("AudioSvc restart end.");
        }

        /// <summary>
        /// Steps run in order, and the first exception skips the rest and returns false. The app is
        /// killed before the hooks are removed, and the timer is stopped last.
        /// </summary>
        private bool ReleaseServiceResource()
        {
            try
            {
                // Forced termination kills every instance of the app in all sessions.
                TerminateProcess(AppName, _sessionId, true);
                ClearFlags();
                NortazoEventLog.LogInfo(string.Format("[{0}]Service TerminateProcess UWP handle done", DateTime.Now));

                // Fails if Init did not get as far as creating the monitor, and then the pipe and
                // timer steps are skipped too.
                AGCRegistryMonitor.RegistryKeyChangedEvent -= AGCRegistryMonitor_RegistryKeyChangedEvent;
                NortazoEventLog.LogInfo(string.Format("[{0}]Service Release RegistryKeyChangedEvent handle done", DateTime.Now));

                _ReqSrv.DoWork -= OnPipeSrvRecvMsg;
                _ReqSrv.Uninitialize();
                NortazoEventLog.LogInfo(string.Format("[{0}]Service Release Pipe handle done", DateTime.Now));

                if (_aliveTimer != null)
                {
                    _aliveTimer.Stop();
                    _aliveTimer.Dispose();
                }
                NortazoEventLog.LogInfo(string.Format("[{0}]Service ReleaseServiceResource handle done", DateTime.Now));

                return true;
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogInfo(string.Format("Service  ReleaseServiceResource exception:{0}", ex.Message));
                return false;
            }

        }
        #endregion
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer pattern: components are disposed only on an explicit Dispose, then
            // ServiceBase releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            //
            // SydaRexService
            //
            this.ServiceName = "SydaRexService";
            this.CanHandlePowerEvent = true;
            this.CanShutdown = true;
            this.CanHandleSessionChangeEvent = true;
        }

        #endregion
    }
}
