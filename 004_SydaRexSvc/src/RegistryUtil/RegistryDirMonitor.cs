using System;

namespace SydaRex.Svc.RegistryUtil
{
    /// <summary>
    /// Watches the subkeys of a registry key; only its event arguments are used by the service.
    /// </summary>
    public class RegistryDirMonitor<T>
    {
        public class RegistryDirValueEventArgs : EventArgs
        {
            public EventType type;
        }
    }
}
