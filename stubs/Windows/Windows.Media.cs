// Stand-in for the Windows Runtime namespaces Windows.Media.Capture and Windows.Media.MediaProperties.
// There is no capture device here: initialising, recording and stopping complete without sound.
using System;
using System.Threading.Tasks;
using Windows.Media.MediaProperties;
using Windows.Storage.Streams;

namespace Windows.Media.Capture
{
    public enum StreamingCaptureMode
    {
        AudioAndVideo = 0,
        Audio = 1,
        Video = 2,
    }

    public sealed class MediaCaptureInitializationSettings
    {
        public StreamingCaptureMode StreamingCaptureMode { get; set; }
    }

    public sealed class MediaCaptureFailedEventArgs
    {
        public uint Code { get; }
        public string Message { get; }
    }

    public delegate void RecordLimitationExceededEventHandler(MediaCapture sender);
    public delegate void MediaCaptureFailedEventHandler(MediaCapture sender, MediaCaptureFailedEventArgs errorEventArgs);

    public sealed class MediaCapture : IDisposable
    {
        public event RecordLimitationExceededEventHandler RecordLimitationExceeded;
        public event MediaCaptureFailedEventHandler Failed;

        public Task InitializeAsync(MediaCaptureInitializationSettings mediaCaptureInitializationSettings)
        {
            return Task.CompletedTask;
        }

        public Task StartRecordToStreamAsync(MediaEncodingProfile encodingProfile, IRandomAccessStream stream)
        {
            return Task.CompletedTask;
        }

        public Task StopRecordAsync()
        {
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            RecordLimitationExceeded = null;
            Failed = null;
        }
    }
}

namespace Windows.Media.MediaProperties
{
    public enum AudioEncodingQuality
    {
        Auto = 0,
        High = 1,
        Medium = 2,
        Low = 3,
    }

    public sealed class MediaEncodingProfile
    {
        public static MediaEncodingProfile CreateMp3(AudioEncodingQuality quality)
        {
            return new MediaEncodingProfile();
        }
    }
}
