/*
 * Shows a small topmost notification window near the lower-right of the work area, choosing an
 * icon and a Chinese or English message from a numeric status. The window closes itself after five
 * seconds or earlier on a mouse click. The constructor sets position, icon and text, then starts a
 * DispatcherTimer whose single tick stops and detaches itself before closing the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SydaRex
{
    /// <summary>
    /// PlugBox.xaml 的交互逻辑
    /// </summary>
    public partial class PlugBox : Window
    {
        /// <summary>
        /// Pack URIs resolve against the assembly named SydaRex, so the images must stay embedded
        /// as resources under its Image folder.
        /// </summary>
        const string headPhoneImg = "pack://application:,,,/SydaRex;component/Image/ic_connection_headphone_128.png";
        const string headSetImg = "pack://application:,,,/SydaRex;component/Image/ic_connection_headset_128.png";
        const string microPhoneImg = "pack://application:,,,/SydaRex;component/Image/ic_mic_128.png";

        public PlugBox(int status, string local= "zh-hans")
        {
            // Topmost is set before the XAML loads, while the named elements icon and description
            // can be filled only after InitializeComponent.
            Topmost = true;
            InitializeComponent();
            // Only the exact string "zh-hans" selects Chinese text; any other value, including
            // "zh-Hans" with a different case, falls to the English branch.
            if (local == "zh-hans")
            {
                ShowInTaskbar = false;

                // The position is computed from the work area's Height and Width, not its Bottom
                // and Right; for example, a 1040-high, 1920-wide work area gives Top 935 and Left
                // 1505.
                Top = SystemParameters.WorkArea.Height - 105;
                Left = SystemParameters.WorkArea.Width - 415;
                // Status 2, 1 and 128 map to the headphone, microphone and headset icons with one
                // shared message, and any other status leaves icon and description unchanged.
                if (status == 2)
                {
                    // Each status has the same icon as in the English branch.
                    icon.Source = new BitmapImage(new Uri(headPhoneImg));
                    description.Text = "音频设备已插入";
                }
                else if (status == 1)
                {
                    icon.Source = new BitmapImage(new Uri(microPhoneImg));
                    description.Text = "音频设备已插入";
                }
                else if (status == 128)
                {
                    icon.Source = new BitmapImage(new Uri(headSetImg));
                    description.Text = "音频设备已插入";
                }
            }
            else
            {
                ShowInTaskbar = false;

                Top = SystemParameters.WorkArea.Height - 105;
                Left = SystemParameters.WorkArea.Width - 415;
                if (status == 2)
                {
                    icon.Source = new BitmapImage(new Uri(headPhoneImg));
                    description.Text = "Audio device is plugged";
                }
                else if (status == 1)
                {
                    icon.Source = new BitmapImage(new Uri(microPhoneImg));
                    description.Text = "Audio device is plugged";
                }
                else if (status == 128)
                {
                    icon.Source = new BitmapImage(new Uri(headSetImg));
                    description.Text = "Audio device is plugged";
                }
            }            

            // The timer starts for every status, so each window closes itself about five seconds
            // after construction unless it is clicked first.
            StartCloseTimer();
        }

        private void StartCloseTimer()
        {
            // The timer is kept only in this local, and the Tick handler reaches it again through
            // sender.
            DispatcherTimer timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(5)
            };
            timer.Tick += new EventHandler(TimerTick);
            timer.Start();
        }

        void TimerTick(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = (DispatcherTimer)sender;
            // Stopping and detaching makes the tick fire once and drops the timer's reference to
            // this window.
            dispatcherTimer.Stop();
            dispatcherTimer.Tick -= TimerTick;
            // IsLoaded keeps Close from running on a window that was already closed, for example
            // by a click before the five seconds ran out.
            if (IsLoaded)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Closes the notification early on a mouse-button event, with the same IsLoaded guard as
        /// the timer.
        /// </summary>
        private void Click(object sender, MouseButtonEventArgs e)
        {
            if (this.IsLoaded)
            {
                this.Close();
            }
        }
    }
}
