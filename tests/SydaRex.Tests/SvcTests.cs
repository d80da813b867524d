using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using SydaRex.Svc;
using SydaRex.Svc.RegistryUtil;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using Xunit;

namespace SydaRex.Tests
{
    public class SvcTests
    {
        class StartedService : SydaRexService
        {
            public readonly ManualResetEvent Started = new ManualResetEvent(false);
            public readonly ManualResetEvent StopNow = new ManualResetEvent(false);

            /// <summary>
            /// Starts, and later stops, on one thread of its own, as mono-service does.
            /// </summary>
            public void Run()
            {
                OnStart(new string[0]);
                Started.Set();
                StopNow.WaitOne();
                OnStop();
            }
        }

        const string UwpKey = @"SOFTWARE\Nortazo\UWP";

        static void SendToService(UwpRequestType type, int value)
        {
            ListenerProbe.SendRequest("A3981C47-6791-4744-9D79-0882448A74A0", type, value);
        }

        static int WaitForAgcStatus(int expected)
        {
            int agc = -1;
            for (int i = 0; i < 50 && agc != expected; i++)
            {
                Thread.Sleep(100);
                RegistryUtils.Read(RegistryHive.LocalMachine, UwpKey, "AGCStatus", ref agc);
            }
            return agc;
        }

        static int CountLogEntries(string folder, string text)
        {
            int count = 0;
            foreach (string file in Directory.GetFiles(folder, "*.log", SearchOption.AllDirectories))
            {
                count += File.ReadAllText(file).Contains(text) ? 1 : 0;
            }
            return count;
        }

        [Fact]
        public void ServiceWritesAgcRequestsAndIgnoresUnknownOnes()
        {
            // The service looks for the app's folder under this path, which Mono takes as relative.
            const string appsFolder = @"C:\Program Files\WindowsApps\";
            string evlog = Path.Combine(Path.GetTempPath(), "sydarex-evlog-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + evlog);
            Directory.CreateDirectory(Path.Combine(appsFolder, "NortazoSA2_1.0.0.0_x64__test"));
            StartedService service = new StartedService();
            Thread main = new Thread(service.Run) { IsBackground = true };
            main.Start();
            service.Started.WaitOne();
            try
            {
                Assert.True(CountLogEntries(evlog, "Uwp latest path:" + appsFolder + "NortazoSA2_1.0.0.0_x64__test") > 0);

                SendToService(UwpRequestType.MSG_TYPE_SET_AGC_STATUS, 1);
                Assert.Equal(1, WaitForAgcStatus(1));
                SendToService(UwpRequestType.MSG_TYPE_SET_AGC_STATUS, 0);
                Assert.Equal(0, WaitForAgcStatus(0));

                SendToService((UwpRequestType)99, 1);
                Thread.Sleep(500);
                Assert.Equal(0, WaitForAgcStatus(0));
                SendToService(UwpRequestType.MSG_TYPE_SET_AGC_STATUS, 1);
                Assert.Equal(1, WaitForAgcStatus(1));

                // Here each tick of the alive timer fails on a Windows call; the next ticks still
                // try to start the app.
                for (int i = 0; i < 100 && CountLogEntries(evlog, "_aliveTimer_Elapsed exception") < 2; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.True(CountLogEntries(evlog, "_aliveTimer_Elapsed exception") > 1);

                // OnStop runs on the thread that OnStart named and releases what Init took.
                service.StopNow.Set();
                main.Join();
                Assert.Equal(1, CountLogEntries(evlog, "Service ReleaseServiceResource handle done"));
            }
            finally
            {
                Registry.LocalMachine.OpenSubKey(UwpKey, true)?.DeleteValue("AGCStatus", false);
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                Directory.Delete(appsFolder, true);
                Directory.Delete(evlog, true);
            }
        }

        [Fact]
        public void RegistryMonitorReportsValueBeforeAndAfter()
        {
            const string key = @"Software\SydaRexTests\Monitor";
            try
            {
                RegistryUtils.Write(RegistryHive.CurrentUser, key, "Watched", 1);
                RegistryMonitor<int> monitor = new RegistryMonitor<int>(RegistryHive.CurrentUser, key, "Watched");
                List<RegistryMonitor<int>.RegistryValueEventArgs> changes = new List<RegistryMonitor<int>.RegistryValueEventArgs>();
                monitor.RegistryKeyChangedEvent += (sender, e) => changes.Add((RegistryMonitor<int>.RegistryValueEventArgs)e);

                RegistryUtils.Write(RegistryHive.CurrentUser, key, "Other", 5);
                monitor.CheckValue();
                Assert.Empty(changes);

                RegistryUtils.Write(RegistryHive.CurrentUser, key, "Watched", 2);
                monitor.CheckValue();
                Registry.CurrentUser.OpenSubKey(key, true).DeleteValue("Watched");
                monitor.CheckValue();
                RegistryUtils.Write(RegistryHive.CurrentUser, key, "Watched", 3);
                monitor.CheckValue();

                Assert.Equal(3, changes.Count);
                Assert.Equal(new object[] { EventType.ValueModified, 1, 2 }, new object[] { changes[0].type, changes[0].valueBefore, changes[0].valueAfter });
                Assert.Equal(new object[] { EventType.ValueDeleted, 2, 0 }, new object[] { changes[1].type, changes[1].valueBefore, changes[1].valueAfter });
                Assert.Equal(new object[] { EventType.ValueAdded, 0, 3 }, new object[] { changes[2].type, changes[2].valueBefore, changes[2].valueAfter });
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\SydaRexTests", false);
            }
        }
    }
}
