/*
 * Holds an abstract base for notification windows and the ear-protection prompt window. The base
 * subscribes a virtual hook, empty by default, to the main window's language-changed event for
 * derived classes to override. The prompt, which derives from Window rather than from that base,
 * rewrites its title, message and button captions on each language change. On a button click it
 * raises a static status event with the clicked button's name, then unsubscribes and closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using SydaRex.Localization;

namespace SydaRex.FunctionWindow
{
    public abstract class NotificationWindow
    {
        /// <summary>
        /// Because the hook is virtual, the event calls the most derived override even though the
        /// subscription is made in the base constructor.
        /// </summary>
        public NotificationWindow()
        {
            MainWindow.OnLanguageChanged += OnLanguageChangedEvent;
        }


        protected virtual void OnLanguageChangedEvent(string language)
        {

        }
    }

    /// <summary>
    /// EarProtectionNotification.xaml 的交互逻辑
    /// </summary>
    public partial class EarProtectionNotification : Window
    {

        public delegate void EarProtectionFunctionStatusChangedHandler(object sender, string args);
        /// <summary>
        /// Static, so one delegate is shared by every prompt instance; subscribers receive the
        /// clicked button's name, such as epAllowBtn or epDontAllowBtn.
        /// </summary>
        public static EarProtectionFunctionStatusChangedHandler EarProtectionFuncStatusChangedEvent;


        public EarProtectionNotification() 
        {
            InitializeComponent();

            MainWindow.OnLanguageChanged += OnLanguageChangedEvent;
            Closed += (sender, e) => MainWindow.OnLanguageChanged -= OnLanguageChangedEvent;
        }

        private void BtnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string args = btn.Name;

            // With no subscribers nothing is raised, and the window still unsubscribes and closes.
            if (EarProtectionFuncStatusChangedEvent != null)
            {
                EarProtectionFuncStatusChangedEvent(sender, args);
            }

            MainWindow.OnLanguageChanged -= OnLanguageChangedEvent;

            Close();
        }

        /// <summary>
        /// Sets the texts directly on the raising thread from the string table's current values.
        /// </summary>
        private void OnLanguageChangedEvent(string language)
        {
            this.epTitle.Text = NortazoLanguageStringTable.NamedStrings.EP_Title;
            this.epMsg.Text = NortazoLanguageStringTable.NamedStrings.EP_Msg;
            epAllowBtn.Content = NortazoLanguageStringTable.NamedStrings.EP_Allow;
            epDontAllowBtn.Content = NortazoLanguageStringTable.NamedStrings.EP_DontAllow;
        }
    }
}
