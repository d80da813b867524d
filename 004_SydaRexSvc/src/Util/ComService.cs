/*
 * Manages one program by its name and executable path, and tracks two flags: registered and
 * running. Registering and unregistering run the executable at FullName with a command-line
 * switch. Starting and stopping issue the PowerShell commands Start-Service and Stop-Service with
 * the name. Each action opens its own ShellExecutor and disposes it at the end of the using block.
 * A flag changes only when the shell call returns true, and for start and stop only when a
 * process-list lookup by the same name agrees.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace SydaRex.Svc.Util
{
    public class ComService : IComService
    {
        private ServiceController controller = null;
        /// <summary>
        /// Serves as the service name for Start-Service and Stop-Service and as the process name
        /// for GetProcessesByName, so the running flag tracks the service only if its process name,
        /// without extension, equals this name.
        /// </summary>
        private string Name = null;
        /// <summary>
        /// With the one-argument constructor this stays empty. RunShell then skips the empty
        /// command and returns false, so RegisterToSys and UnregisterFromSys never change the
        /// registered flag.
        /// </summary>
        private string FullName = String.Empty;
        private bool isRegisted = false;
        private bool isRunning = false;

        public ComService(string name) : this(name, string.Empty) { }
        public ComService(string name, string fullName)
        {
            NortazoEventLog.LogInfo("Sevice::ComService()");
            controller = new ServiceController();
            Name = name;
            FullName = fullName;
            isRunning = false;
            // Both the try and catch paths leave isRegisted false, so every new instance starts as
            // unregistered whatever the system state is.
            try
            {
                controller.ServiceName = name;
                isRegisted = false;
                NortazoEventLog.LogInfo("Sevice::ComService() FullName:" + fullName);
            }
            catch (System.InvalidOperationException e)
            {
                NortazoEventLog.LogInfo("Sevice::ComService() InvalidOperationException. Exception:" + e.Message);
                isRegisted = false;
            }
        }

        public bool IsRunning()
        {
            // Returns true when Start set the flag or when any process with this name exists,
            // including one launched outside this instance.
            return isRunning || System.Diagnostics.Process.GetProcessesByName(Name).Length > 0;
        }

        public void RegisterToSys()
        {
            // The flag guard means a second call on a registered instance does not run the
            // executable again. Success here only means the call raised no exception, because the
            // program's exit code is not read.
            if (isRegisted == false)
            {
                using (var shell = new ShellExecutor())
                {
                    NortazoEventLog.LogInfo("ComService::RegiterToSys() Register Service To System");
                    IList<string> paras = new List<string>();
                    var para = @"/Service";
                    paras.Add(para);
                    // Passing null for args makes the switch the only argument, giving "<FullName>
                    // /Service".
                    var results = shell.RunShell(FullName, paras, null);
                    if (results == true)
                    {
                        isRegisted = true;
                        NortazoEventLog.LogInfo("ComService::RegiterToSys() Service:" + Name + " Registered.");
                    }
                }
            }
        }
        public void Start()
        {
            // This only logs a message; the start attempt below still runs.
            if (isRegisted == false)
            {
                NortazoEventLog.LogInfo("ComService::Start() Service:" + Name + " NOT Registed");
            }

            using (var shell = new ShellExecutor())
            {               
                var cmd = @"Start-Service";
                IList<string> paras = new List<string>();
                IList<string> args = new List<string> { Name };
                // An empty paras list and the name in args produce "Start-Service <Name>".
                var results = shell.RunShell(cmd, paras, args);
                if (results == true)
                {
                    // The running flag is set only when a process with the service's name is found
                    // right after the start, so a service hosted under a different process name
                    // leaves it false.
                    System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(Name);
                    if (processes.Length > 0)
                    {
                        isRunning = true;
                        NortazoEventLog.LogInfo("ComService::Start() Service:" + Name + " is Started.");
                    }
                }
            }
        }
        public void Stop()
        {
            // Stops whatever IsRunning() reports live, also a service started outside this
            // instance.
            if (IsRunning() == true)
            {
                NortazoEventLog.LogInfo("Stop the Service:" + Name);
                using (var shell = new ShellExecutor())
                {
                    var cmd = @"Stop-Service";
                    IList<string> paras = new List<string>();
                    IList<string> args = new List<string> { Name };
                    var results = shell.RunShell(cmd, paras, args);
                    if (results == true)
                    {
                        // The flag clears only when no process with the name remains. If one
                        // lingers, isRunning stays true and a later Stop call tries again.
                        System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(Name);
                        if (processes == null || processes.Length == 0)
                        {
                            isRunning = false;
                            NortazoEventLog.LogInfo("ComService::Stop() Service:" + Name + " is Stopped.");
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Unlike RegisterToSys there is no flag guard, so every call runs the executable with the
        /// unregister switch.
        /// </summary>
        public void UnregisterFromSys()
        {
            NortazoEventLog.LogInfo("Unregister the Service:" + Name);
            using (var shell = new ShellExecutor())
            {
                NortazoEventLog.LogInfo("ComService::UnregiterFromSys() Unregister Service From System");
                IList<string> paras = new List<string>();
                var para = @"/UnRegServer";
                paras.Add(para);
                var results = shell.RunShell(FullName, paras, null);
                if (results == true)
                {
                    isRegisted = false;
                    NortazoEventLog.LogInfo("ComService::UnregiterFromSys() Service:" + Name + " Unregistered.");
                }
            }
        }
        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through an
        /// IComService reference.
        /// </summary>
        bool IComService.IsRegisted() { return isRegisted; }

    }
}
