using System;
using System.Windows;
using System.Windows.Controls;

using Windows.Foundation;
using Windows.Media.Capture;
using Windows.Media.MediaProperties;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.System;
using Windows.ApplicationModel;


namespace SydaRex.Launcher
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        MediaCapture capture = null;
        InMemoryRandomAccessStream buffer = null;
        bool record = false;

        string filename = null;
        string audioFile = ".MP3";

        public MainWindow()
        {
            InitializeComponent();
            // Subscribes for the window's lifetime. Only uninstall events are reported, and they
            // go to Msg.
            var catalog = Windows.ApplicationModel.PackageCatalog.OpenForCurrentUser();
            catalog.PackageUninstalling += MainWindow_PackageUninstalling;
        }

        private void MainWindow_PackageUninstalling(PackageCatalog sender, PackageUninstallingEventArgs args)
        {
            Msg.Text = "PackageUninstalling...";
            if (args != null)
            {
                Msg.Text = "PackageUninstalling...Activity ID : " + args.ActivityId.ToString() + ", Package : " + args.Package.Id.ToString();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                uint pid = 0;
                ApplicationActivationManager appActiveManager = new ApplicationActivationManager();
                IntPtr result = IntPtr.Zero;
                // With no argument, null is passed and error UI is suppressed. Text is passed
                // unquoted with ActivateOptions.None, unlike the command-line path, so a failure
                // may show a system dialog.
                if (string.Empty == CommandLineArg.Text)
                {
                    result = appActiveManager.ActivateApplication(AUMID.Text, null, ActivateOptions.NoErrorUI, out pid);
                }
                else
                {
                    result = appActiveManager.ActivateApplication(AUMID.Text, CommandLineArg.Text, ActivateOptions.None, out pid);
                }
                // Same success rule as LaunchUwpApp: only a zero return counts as launched.
                Msg.Text = (IntPtr.Zero == result) ? "Message:UWP launch return succeed" : "Message:UWP launch failed";
            }
            catch (Exception ex)
            {
                Msg.Text = ex.Message;
            }
        }

        /// <summary>
        /// UWP$B%"%W%j$N>uBV3NG'(B
        /// </summary>
        private async void PFN_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text that is not a valid absolute URI throws here, and the message is shown in
                // Msg.
                var status = await Windows.System.Launcher.QueryUriSupportAsync(new Uri(_URI.Text), LaunchQuerySupportType.Uri, PFN.Text);
                Msg.Text = PFN.Text + " " + status.ToString();
            }
            catch (Exception ex)
            {
                Msg.Text = ex.Message;
            }
        }

        /// <summary>
        /// UWP SilentRecordApp$B%"%W%j0z?t(B
        /// </summary>
        private async void SilentRecord_Button_Click(object sender, RoutedEventArgs e)
        {
            App app = Application.Current as App;
            Msg.Text = "";
            // Passing false keeps the window open. The result goes only to debug output, so Msg
            // stays empty.
            app.SilentRecord(1000, false);
        }
    }
}
