/*
 * Starts the program as a single instance. It logs the current user, then decides whether this is
 * the first instance from a named mutex, a count of processes with the same name and a check of
 * their thread states. It parses the command line before branching. A first instance starts a
 * background update task and creates the CoreMsgListener with the registered window message. It
 * builds MainWindow with the listener's handle and shows it only for a launch without arguments. A
 * later instance brings the existing window forward or broadcasts an activate message, then exits
 * after one second.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;
using SydaRex.Util;
using SydaRex.UpdateCenter;
using SydaRex.WindowsEventListener;
using System.Security.Principal;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using SydaRex.AudioConfig;

namespace SydaRex
{
    public partial class App : Application
    {
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "RegisterWindowMessage")]
        private static extern int RegisterWindowMessage(string message);
        private const string CompanyIdentifierUp = "SENARYTECHNOLOGYLIMITED.SENARYSMARTAUDIO";
        bool isSvcCalled = false;
        /// <summary>
        /// True only when there are no command-line arguments. It decides whether the first
        /// instance shows its window and whether a later instance tries to bring one forward.
        /// </summary>
        bool isUserClicked = false;
        public static MainWindow window;
        public static bool isShow = true;//是否显示MainWindow界面
        private string AppMutexName = "SydaRex";
        /// <summary>
        /// RegisterWindowMessage returns the same id for the same string in every process of the
        /// session, so a later instance's broadcast carries the id that the first instance's
        /// listener filters on.
        /// </summary>
        public static int NORTAZO_INTERNAL_MSG = RegisterWindowMessage("WM_NORTAZO_INTERNAL_MSG");
        CoreMsgListener listener = null;

        WindowsEventsListener windowsEventsListener;
        /// <summary>
        /// Starts as the mutex result, is narrowed by the process count and may be forced true by
        /// ProcessNoRunningMonitor; this final value alone picks the first-instance branch.
        /// </summary>
        bool createdNew = false;
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                //Record general OS information.
                WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
                string userName = windowsIdentity.Name;
                string userIdentity = windowsIdentity.User.ToString();
                string dirPath = Assembly.GetExecutingAssembly().Location;
                CalmeVo.LogInfo("CurrentWorkingDir:" + dirPath, "OnStartup");
                CalmeVo.LogInfo("UserName:" + userName + ", UserIdentity:" + userIdentity, "OnStartup");

                //Check if same program instance is running.
                Mutex instance = new Mutex(true, AppMutexName, out createdNew);
                // createdNew is false when another process already holds a mutex of this name.
                CalmeVo.LogInfo("Mutex create created new:" + createdNew.ToString(), "OnStartup");
                Process[] myProcess = Process.GetProcessesByName(AppMutexName);
                // A new mutex still counts as a later instance if more than one process has this
                // name; for example, 2 processes found turns createdNew false.
                if (createdNew)
                {
                    createdNew = myProcess.Length <= 1;
                }
                // With at most one process of this name, any process with a waiting thread is
                // taken as resumable, and this start is treated as the first. For example, one
                // process found with one thread in Wait state forces createdNew true.
                if (myProcess.Length < 2)
                {
                    if (ProcessNoRunningMonitor(AppMutexName))
                    {
                        CalmeVo.LogInfo("Application resume:" + true.ToString(), "OnStartup");
                        createdNew = true;
                    }
                }
                // Must run before the branch, because both branches read isUserClicked.
                ParseArguments(e.Args);

                if (createdNew)//Application start first time.
                {
                    // The task is not awaited, so startup goes on while the update runs.
                    Task.Run(() =>
                    {
                        UwpUpdateMngr.TheMngr.UpdateUwpAsync();
                    });

                    //Msg pump init
                    listener = new CoreMsgListener();
                    // The listener is created before the window because Init below needs its
                    // handle, and Init puts the registered id into the set WndProc filters on.
                    listener.AppShutdownEvent += OnAppShutdown;
                    IList<int> internalMsgs = new List<int>();
                    internalMsgs.Add(NORTAZO_INTERNAL_MSG);
                    listener.Init(internalMsgs);

                    //Initialize the main window 
                    window = new MainWindow();
                    // Ear protection stays off during startup and is enabled only after the try
                    // block completes without exception.
                    window.setShowEarProtection(false);
                    window.Init(listener.Handle, ConfigMngr.TheMngr.IsUwpApp, GetStartWithoutResetVolume(e.Args));
                    // Setting the title to AppMutexName lets a later instance find this window
                    // with FindWindow by title.
                    window.Title = AppMutexName;
                    window.Opacity = 1;

                    windowsEventsListener = new WindowsEventsListener();
                    // A session event from this listener runs the same shutdown path as a service
                    // shutdown message.
                    windowsEventsListener.OnSessionEvent += WindowsEventsListener_OnSessionEvent;

                    //Show windows application based on caller.
                    if (isUserClicked)
                        window.Show();

                    base.OnStartup(e);
                }
                else
                {
                    if (isUserClicked)
                    {
                        // A null class name matches a window of any class with this title.
                        IntPtr hWnd = WindowHelper.FindWindow(null, AppMutexName);
                        if (hWnd != IntPtr.Zero)
                        {
                            // Show command 1 is SW_SHOWNORMAL, which restores the window before it
                            // is brought to the foreground.
                            WindowHelper.ShowWindow(hWnd, 1);
                            WindowHelper.SetForegroundWindow(hWnd);
                        }
                        else
                        {
                            var wParam = (int)NortazoCoreMsgType.NORTAZO_SERVICE_PREPARE_ACTIVE;
                            // wParam is the listener's activate message, so a hidden first instance
                            // shows its window; lParam, the close marker, is not read for it.
                            var lParam = (int)CloseUwpCode.VERIFY_CODE;
                            WindowHelper.PostMessage((IntPtr)WindowHelper.HWND_BROADCAST, App.NORTAZO_INTERNAL_MSG, new IntPtr(wParam), new IntPtr(lParam));
                        }
                    }
                    // Keeps this process alive for one second after the lookup or broadcast before
                    // ending it with code 0.
                    Thread.Sleep(1000);
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // The listener is null when the failure came before it was created; otherwise its
                // handle is released and destroyed before the process exits.
                if (listener != null)
                {
                    listener.ReleaseHandle();
                    listener.DestroyHandle();
                }
                CalmeVo.LogError("Exception:" + ex.Message);
                CalmeVo.LogError("Stack:" + ex.StackTrace);
                Thread.Sleep(1000);
                Environment.Exit(0);
            }

            // Only the first instance reaches this line, because every other path calls
            // Environment.Exit.
            CalmeVo.LogInfo("OnStartup Finish");

            //Enable show ear protection
            window.setShowEarProtection(true);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Runs on normal application exit and uninitializes only the jack control, whereas
            // OnAppShutdown also releases the line control.
            CalmeVo.LogInfo("******************************OnExit**********************************");
            CalmeVo.LogInfo("OnExit:" + e.ApplicationExitCode.ToString());

            DriverHelper.UnInitializeJackCtl();
            base.OnExit(e);
        }

        private void ParseArguments(String[] args)
        {
            // Any argument at all makes the launch a non-user one, even one unrelated to the
            // service. An argument containing "service" in any letter case also sets isSvcCalled.
            if (args == null || args.Length == 0)
                isUserClicked = true;
            else
            {
                foreach (String arg in args)
                {
                    if (arg.ToLower().Contains("service"))
                    {
                        isSvcCalled = true;
                    }
                }
             }
        }


        //参数startwithoutresetvolume:true/StartWithoutResetVolume:true/启动时是否不初始化驱动音量
        private bool GetStartWithoutResetVolume(String[] args)
        {
            // Each argument containing the switch name is split on '/', and each piece containing
            // it is split on ':'. The text after the first colon is parsed as a bool, so
            // "/StartWithoutResetVolume:true" gives pieces "" and "StartWithoutResetVolume:true",
            // then true. A later match overwrites an earlier one, and a piece without ':' leaves
            // the value unchanged. A value other than true or false makes Boolean.Parse throw,
            // which OnStartup's catch turns into exit.
            bool isStartWithoutResetVolume = false;
            string param = "startwithoutresetvolume";

            if (args != null && args.Length != 0)
            {
                foreach (String arg in args)
                {
                    if (arg.ToLower().Contains(param))
                    {
                        String[] args_str = arg.Trim().Split('/');
                        if (args_str != null)
                        {
                            foreach (var item in args_str)
                            {
                                if (item.ToLower().Contains(param))
                                {
                                    String[] value_temp_str = item.Trim().Split(':');
                                    if (value_temp_str != null && value_temp_str.Length > 1)
                                    {
                                        isStartWithoutResetVolume = Boolean.Parse(value_temp_str[1]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return isStartWithoutResetVolume;
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            // Routes an exit event into the same shutdown path.
            OnAppShutdown();
        }

        private void WindowsEventsListener_OnSessionEvent()
        {
            // Unsubscribing first means a repeated session event does not run shutdown again
            // through this handler.
            windowsEventsListener.OnSessionEvent -= WindowsEventsListener_OnSessionEvent;
            OnAppShutdown();
        }

        private void OnAppShutdown()
        {
            // Can be raised from the listener's worker thread, so disposing the window and calling
            // Shutdown are queued to the UI dispatcher at Send priority.
            CalmeVo.LogInfo("******************************OnAppShutdown**********************************");

            DriverHelper.UnInitializeJackCtl();
            DriverHelper.UnInitializeLineCtl();
            // Detaching before Dispose removes the listener's reference to this handler.
            listener.AppShutdownEvent -= OnAppShutdown;
            listener.Dispose();

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => {
                window.Dispose();
                Application.Current.Shutdown();
            }));

            CalmeVo.LogInfo("******************************CompletedAppShutdown**********************************");

            // Ends the process with code 0 right after the dispatcher work is queued.
            Environment.Exit(0);
        }

        //接近实时监听获取进程状态，如果进程没在运行返回true
        private bool ProcessNoRunningMonitor(String procName)
        {
            // Returns true for the first process of this name that has no threads or at least one
            // thread in Wait state, and logs it. For example, 5 threads with 2 waiting returns
            // true at once, and later processes are not checked. Returns false when none qualify
            // or none exist.
            bool isNoRunning = false;
            Process[] myProcess = Process.GetProcessesByName(procName);
            if (myProcess != null && myProcess.Length > 0)
            {
                foreach (var proc in myProcess)
                {
                    int allthreads = proc.Threads.Count;
                    int waitThreads = 0;
                    if (allthreads == 0)
                    {
                        isNoRunning = true;
                    }
                    else
                    {
                        for (int i = 0; i < allthreads; i++)
                        {
                            // Each thread's state is read by index from the process snapshot taken
                            // above.
                            System.Diagnostics.ThreadState threadState = proc.Threads[i].ThreadState;
                            if (threadState == System.Diagnostics.ThreadState.Wait)
                            {
                                waitThreads++;
                            }
                        }
                    }
                    if (isNoRunning || waitThreads > 0)
                    {
                        CalmeVo.LogInfo(String.Format("Have suspended process,name:{0},id:{1},threads count:{2},wait threads count:{3}.",
                            proc.ProcessName, proc.Id, proc.Threads.Count, waitThreads));
                        return true;
                    }
                }
            }
            
            return isNoRunning;
        }
    }
}
