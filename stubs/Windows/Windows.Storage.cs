// Stand-in for the Windows Runtime namespaces Windows.Storage and Windows.Storage.Streams: the app's
// local settings are a working in-memory container that lives as long as the process.
using System;
using System.Collections.Generic;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    public sealed class ApplicationDataContainer
    {
        public ApplicationDataContainerSettings Values { get; } = new ApplicationDataContainerSettings();
    }

    public sealed class ApplicationDataContainerSettings : Dictionary<string, object>
    {
    }

    public sealed class ApplicationDataCompositeValue : Dictionary<string, object>
    {
    }

    public sealed class SystemDataPaths
    {
        public static SystemDataPaths GetDefault()
        {
            return new SystemDataPaths();
        }

        /// <summary>
        /// The machine's common application-data folder.
        /// </summary>
        public string ProgramData
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData); }
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IRandomAccessStream : IDisposable
    {
    }

    public sealed class InMemoryRandomAccessStream : IRandomAccessStream
    {
        public void Dispose()
        {
        }
    }
}
