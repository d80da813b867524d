using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;


namespace SydaRex.Launcher
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        MediaCapture _capture = null;
        InMemoryRandomAccessStream _buffer = null;

        bool _record = false;

        /// <summary>
        /// Dispatches on the first argument. /gui takes precedence over /check, and /check over a
        /// launch. With no arguments nothing runs, and no window opens, because App.xaml sets no
        /// StartupUri.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            //—v $B%3%^%s%I%i%$%s$,$"$l$P(B
            if (e.Args.Length != 0)
            {
                try
                {
                    bool bShow = false;
                    bool bCheck = false;
                    bool bSilent = false;

                    // The switches are matched by substring within the first argument only. /gui
                    // and /silentrec ignore case, but /check must be lower case.
                    if (e.Args.Length >= 1 && e.Args[0].ToLower().Contains("/gui")) bShow = true;
                    if (e.Args.Length >= 1 && e.Args[0].Contains("/check")) bCheck = true;
                    if (e.Args.Length >= 1 && e.Args[0].ToLower().Contains("/silentrec")) bSilent = true;

                    //$BE,@Z$JBP1~(B ./SydaRex.Launcher.exe /gui
                    if (bShow)
                    {
                        MainWindow view = new MainWindow();
                        this.MainWindow = view;
                        this.MainWindow.ShowDialog();
                    }
                    //$BE,@Z$JBP1~(BSydaRex.Launcher.exe /check windowsmusic: "<PackageFamilyName>!App"
                    else if (bCheck)
                    {
                        // A missing argument becomes " ", which new Uri rejects. The catch then
                        // calls Shutdown(), so the exit code is 0.
                        string strURI = (e.Args.Length >= 2) ? (e.Args[1]) : (" ");
                        string strPFN = (e.Args.Length >= 3) ? (e.Args[2]) : (" ");
                        IsAppAvailable(new Uri(strURI), strPFN);
                    }
                    //$BE,@Z$JBP1~(B SydaRex.Launcher.exe  <PackageFamilyName>!App "windowsmusic:StartPlayback"
                    else if (bSilent == false)
                    {
                        string strAUMID = (e.Args.Length >= 1) ? (e.Args[0]) : (" ");
                        // The argument is wrapped in quotes so it arrives as one argument. The
                        // result is never empty, so LaunchUwpApp always takes its non-null branch
                        // from here.
                        string strArg = string.Format("\"{0}\"", ((e.Args.Length >= 2) ? (e.Args[1]) : (" ")));
                        LaunchUwpApp(strAUMID, strArg);
                    }
                    else
                    {
                        SilentRecord();
                    }
                    //—^ $B%3%^%s%I%i%$%s$,$"$l$P(B
                }
                catch (Exception ex)
                {
                    //—v $B%m%0=PNO(B
                    Debug.WriteLine("UwpLauncher() exception:" + ex.Message);
                    //—^ $B%m%0=PNO(B
                    Shutdown();
                }
            }
            // The async calls above return at their first await. The process stays alive until
            // they call Shutdown.
            base.OnStartup(e);
        }

        /// <summary>
        /// UWP$B>uBVJQ99(B
        /// </summary>
        /// <param name="uri">URI</param>
        /// <param name="pfn">Package Family Name</param>
        /// <param name="bShutdown">Whether shutdown</param>
        public async void IsAppAvailable(Uri uri, string pfn, bool bShutdown = true)
        {
            bool bRet = false;
            try
            {
                if (LaunchQuerySupportStatus.Available == await global::Windows.System.Launcher.QueryUriSupportAsync(uri, LaunchQuerySupportType.Uri, pfn))
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("IsAppAvailable() exception:" + ex.Message);
            }
            Debug.WriteLine(string.Format("IsAppAvailable\nURI : {0}\nPFN : {1}\nResult : {2}", uri, pfn, bRet));
            if (bShutdown) Shutdown((bRet) ? 1 : 0);
        }

        /// <summary>
        /// UWP$B5/F0(B
        /// </summary>
        /// <param name="strAumid">AUMID</param>
        /// <param name="strArg">$B%3%^%s%I%i%$%s0z?t(B</param>
        /// <param name="bShutdown">$B=*N;%U%i%0(B</param>
        public async void LaunchUwpApp(string strAumid, string strArg, bool bShutdown = true)
        {
            ApplicationActivationManager appActiveManager;
            uint pid;
            bool bRet = false;

            try
            {
                appActiveManager = new ApplicationActivationManager();
                IntPtr ptr = IntPtr.Zero;
                if (!string.IsNullOrEmpty(strArg))
                {
                    // Runs the activation call off the UI thread so the dispatcher keeps running
                    // while it waits.
                    ptr = await Task.Run(() => appActiveManager.ActivateApplication(strAumid, strArg, ActivateOptions.NoErrorUI, out pid));
                }
                else
                {
                    ptr = await Task.Run(() => appActiveManager.ActivateApplication(strAumid, null, ActivateOptions.NoErrorUI, out pid));
                }
                bRet = IntPtr.Zero == ptr;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("UwpLauncher::LaunchUwpApp() Exception:" + ex.Message);
            }
            Debug.WriteLine(string.Format("LaunchUwpApp\nAUMID : {0}\nArgument : {1}\nResult : {2}", strAumid, strArg, bRet));
            if (bShutdown) Shutdown((bRet) ? 1 : 0);
        }

        /// <summary>
        /// Replaces the buffer and capture with fresh ones on every call. It returns true even when
        /// initialization fails, so that failure shows up at the caller's first use of _capture.
        /// </summary>
        private async Task<bool> RecordProcess()
        {
            // Dispose any existing capture object before creating a new one.
            if (_buffer != null)
            {
                _buffer.Dispose();
            }
            if (_capture != null)
            {
                _capture.Dispose();
            }

            _buffer = new InMemoryRandomAccessStream();

            try
            {
                MediaCaptureInitializationSettings _initializationSettings = new MediaCaptureInitializationSettings();
                _initializationSettings.StreamingCaptureMode = StreamingCaptureMode.Audio;
                _capture = new MediaCapture();
                await _capture.InitializeAsync(_initializationSettings);

                // Add RecordLimitationExceeded and Failed event handlers.
                _capture.RecordLimitationExceeded += (sender) =>
                {
                    // Clears _record so a later SilentRecord can start. The throw runs in the
                    // event callback, outside SilentRecord's try.
                    _record = false;
                    throw new System.Exception("Record Limitation Exceeded ");
                };
                _capture.Failed += (sender, errorEventArgs) =>
                {
                    _record = false;
                    throw new System.Exception(string.Format("Code: {0}. {1}", errorEventArgs.Code, errorEventArgs.Message));
                };
            }
            catch (Exception exception)
            {
                Debug.WriteLine("UwpLauncher::MediaCaptureInitializationSettings() Exception:" + exception.Message);
            }

            return true;
        }

        /// <summary>
        /// Record
        /// </summary>
        public async void SilentRecord(int milliSec = 1000, bool bShutdown = true)
        {
            bool bRet = false;
            try
            {
                // A call made while a recording is running does nothing and exits with code 0.
                if (_record == false)
                {
                    await RecordProcess();

                    await _capture.StartRecordToStreamAsync(MediaEncodingProfile.CreateMp3(AudioEncodingQuality.Auto),
                        _buffer);

                    // Checked again after the awaits, since another call may have set _record
                    // while this one was suspended.
                    if (_record == true)
                    {
                        throw new InvalidOperationException();
                    }

                    // Recording state
                    _record = true;

                    // The recording lasts milliSec, so 1000 gives one second of MP3. It stays in
                    // _buffer in memory and is never written out.
                    await Task.Delay(milliSec);

                    await _capture.StopRecordAsync();
                    _record = false;

                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("UwpLauncher::SilentRecord() Exception:" + ex.Message);
            }

            if (bShutdown) Shutdown((bRet) ? 1 : 0);
        }
    }
}
