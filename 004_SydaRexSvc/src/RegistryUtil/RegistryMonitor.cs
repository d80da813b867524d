using System;
using System.ComponentModel;
using System.Threading;
using SydaRex.Util.Utils;

namespace SydaRex.Svc.RegistryUtil
{
    /// <summary>
    /// Watches one registry value from its own background thread and raises RegistryKeyChangedEvent
    /// with the value before and after each change of it; changes to other values of the key are
    /// not reported.
    /// </summary>
    public class RegistryMonitor<T>
    {
        public class RegistryValueEventArgs : EventArgs
        {
            public EventType type;
            public T valueBefore;
            public T valueAfter;
        }

        public event EventHandler RegistryKeyChangedEvent;

        private Microsoft.Win32.RegistryHive m_Hive;
        private string m_KeyPath;
        private string m_ValueName;
        private T m_Value = default(T);
        private bool m_ValueExists = false;
        private Thread m_MonitorThread = null;

        /// <summary>
        /// The value read here is the "before" of the first change reported.
        /// </summary>
        public RegistryMonitor(Microsoft.Win32.RegistryHive hive, string keyPath, string valueName)
        {
            m_Hive = hive;
            m_KeyPath = keyPath;
            m_ValueName = valueName;
            m_ValueExists = RegistryUtils.Read<T>(m_Hive, m_KeyPath, m_ValueName, ref m_Value);
        }

        /// <summary>
        /// Returns at once; the key is watched on a background thread until the process ends.
        /// </summary>
        public void Start()
        {
            m_MonitorThread = new Thread(MonitorKey);
            m_MonitorThread.IsBackground = true;
            m_MonitorThread.Name = "RegistryMonitorThread";
            m_MonitorThread.Start();
        }

        private void MonitorKey()
        {
            IntPtr keyHandle = IntPtr.Zero;
            try
            {
                int result = RegistryUtils.OpenKeyForNotification(m_Hive, m_KeyPath, ref keyHandle);
                if (result != 0)
                {
                    throw new Win32Exception(result);
                }

                using (AutoResetEvent keyChanged = new AutoResetEvent(false))
                {
                    while (true)
                    {
                        // A registration fires once, so it is renewed before every wait.
                        result = RegistryUtils.RegisterForKeyNotification(keyHandle, keyChanged.SafeWaitHandle);
                        if (result != 0)
                        {
                            throw new Win32Exception(result);
                        }

                        keyChanged.WaitOne();
                        CheckValue();
                    }
                }
            }
            catch (Exception ex)
            {
                NortazoEventLog.LogError(string.Format("RegistryMonitor::MonitorKey() Key:{0}\\{1} Exception:{2}", m_KeyPath, m_ValueName, ex.Message));
            }
            finally
            {
                if (keyHandle != IntPtr.Zero)
                {
                    RegistryUtils.CloseKey(keyHandle);
                }
            }
        }

        /// <summary>
        /// Reads the value again and raises the event if it was added, deleted or modified since the
        /// last read.
        /// </summary>
        internal void CheckValue()
        {
            T valueAfter = default(T);
            bool existsAfter = RegistryUtils.Read<T>(m_Hive, m_KeyPath, m_ValueName, ref valueAfter);

            EventType type = EventType.NoChange;
            if (!m_ValueExists && existsAfter)
            {
                type = EventType.ValueAdded;
            }
            else if (m_ValueExists && !existsAfter)
            {
                type = EventType.ValueDeleted;
            }
            else if (existsAfter && !object.Equals(m_Value, valueAfter))
            {
                type = EventType.ValueModified;
            }

            if (type != EventType.NoChange)
            {
                RegistryValueEventArgs args = new RegistryValueEventArgs() { type = type, valueBefore = m_Value, valueAfter = valueAfter };
                m_Value = valueAfter;
                m_ValueExists = existsAfter;
                RegistryKeyChangedEvent?.Invoke(this, args);
            }
        }
    }
}
