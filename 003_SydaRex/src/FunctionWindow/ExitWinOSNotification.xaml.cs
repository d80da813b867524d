/*
 * Confirmation window that offers to restart the operating system: a button whose name contains
 * "yes" in any letter case calls the reboot, any other button only closes the window, and the
 * texts follow the main window's language-changed event.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using SydaRex.Localization;
using SydaRex.WinOSControl;

namespace SydaRex.FunctionWindow
{
    /// <summary>
    /// ExitWinOSNotification.xaml 的交互逻辑
    /// </summary>
    public partial class ExitWinOSNotification : Window
    {
        public ExitWinOSNotification()
        {
            InitializeComponent();

            // The handler is removed when the window closes, by a button or any other way, so the
            // static event keeps no reference to it.
            MainWindow.OnLanguageChanged += OnLanguageChangedEvent;
            Closed += (sender, e) => MainWindow.OnLanguageChanged -= OnLanguageChangedEvent;
        }

        private void OnLanguageChangedEvent(string language)
        {
            // Queued on the application dispatcher at Render priority, so the event can be raised
            // from any thread and the controls are still updated on the UI thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                this.exitTitle.Text = NortazoLanguageStringTable.NamedStrings.ExitOS_Title;
                this.exitMsg.Text = NortazoLanguageStringTable.NamedStrings.ExitOS_Msg;
                this.exitYes.Content = NortazoLanguageStringTable.NamedStrings.ExitOS_Yes;
                this.exitNo.Content = NortazoLanguageStringTable.NamedStrings.ExitOS_No;
            }));
        }

        private void BtnClick(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;

            // The button name is upper-cased before the test, for example exitYes becomes EXITYES
            // and matches, while exitNo does not.
            if (fe.Name.ToUpper().Contains("YES"))
            {
                WinOSControlMngr.Reboot();
            }

            // Closed removes the handler again, and removing a delegate that is no longer
            // subscribed has no effect.
            MainWindow.OnLanguageChanged -= OnLanguageChangedEvent;

            Close();
        }
    }
}
