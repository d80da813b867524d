using System;
using System.Globalization;
using System.Windows;
using SydaRex.AudioConfig;
using SydaRex.CustomFunctions;
using SydaRex.FunctionWindow;
using SydaRex.Localization;
using SydaRex.NotificationMsg;
using SydaRex.Util;
using SydaRex.Util.Definitions;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;

namespace SydaRex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// Hosts AudioManagerView and joins the listener's driver and service messages to the driver,
    /// the volume memory, the pop-ups and the language.
    /// </summary>
    public partial class MainWindow : Window
    {
        public delegate void LanguageChangedHandler(string language);
        /// <summary>
        /// Raised on the UI thread once Resources.Culture is set; language is the mapped local name,
        /// e.g. "zh-cn".
        /// </summary>
        public static event LanguageChangedHandler OnLanguageChanged;

        /// <summary>
        /// False while App starts, so a headphone found plugged at start-up asks nothing.
        /// </summary>
        private bool m_ShowEarProtection = false;
        private string m_MappedLocal = LocalizationMngr.Local_English;

        public MainWindow()
        {
            InitializeComponent();
        }

        public void setShowEarProtection(bool show)
        {
            m_ShowEarProtection = show;
        }

        /// <summary>
        /// hwnd is the listener's window, to which the driver posts its jack and line messages.
        /// </summary>
        public void Init(IntPtr hwnd, bool isUwpApp, bool startWithoutResetVolume)
        {
            DriverHelper.InteropInitializeJackCtl(hwnd);
            DriverHelper.InteropInitializeLineCtl(hwnd);

            MultiUserVolumeConfigurationMngr.Instance.SetVolumeResetFlag(!startWithoutResetVolume);
            MultiUserVolumeConfigurationMngr.Instance.Initialize();

            ApplyLanguage(isUwpApp);
            audioManagerView.InitChannelMode();

            CoreMsgListener.ActiveAppEvent += OnActiveApp;
            CoreMsgListener.SysVolumeChangedEvent += OnSysVolumeChanged;
            CoreMsgListener.JackStatusChangedEvent += OnJackStatusChanged;
            CoreMsgListener.JackTypeChangedEvent += OnJackTypeChanged;
            CoreMsgListener.AGCStateChangedEvent += OnAGCStateChanged;
            CoreMsgListener.DriverUninstallEvent += OnDriverUninstall;
            EarProtectionNotification.EarProtectionFuncStatusChangedEvent += OnEarProtectionAnswered;
        }

        public void Dispose()
        {
            CoreMsgListener.ActiveAppEvent -= OnActiveApp;
            CoreMsgListener.SysVolumeChangedEvent -= OnSysVolumeChanged;
            CoreMsgListener.JackStatusChangedEvent -= OnJackStatusChanged;
            CoreMsgListener.JackTypeChangedEvent -= OnJackTypeChanged;
            CoreMsgListener.AGCStateChangedEvent -= OnAGCStateChanged;
            CoreMsgListener.DriverUninstallEvent -= OnDriverUninstall;
            EarProtectionNotification.EarProtectionFuncStatusChangedEvent -= OnEarProtectionAnswered;

            NotificationMsgManager.TheManager.Dispose();
        }

        /// <summary>
        /// The saved language wins; else the OS UI culture when it is offered, else the first
        /// language offered.
        /// </summary>
        private void ApplyLanguage(bool isUwpApp)
        {
            string mappedLocal = new UwpSettingsDataConfig<string>(UwpSettings.Key_SelectedLanguageLocal, isUwpApp).Value as string;
            if (string.IsNullOrEmpty(mappedLocal))
            {
                LocalInfo info = LocalizationMngr.GetMappedLocalInfo(CultureInfo.CurrentUICulture.Name.ToLower());
                mappedLocal = (info != null) ? info.MappedLocalName : LocalizationMngr.GetMappedLocalStr(LocalizationMngr.LanguageList[0]);
            }

            m_MappedLocal = mappedLocal;
            SydaRex.Properties.Resources.Culture = new CultureInfo(mappedLocal);
            NortazoLanguageStringTable.RefreshStrings(NortazoLanguageStringTable.NamedStrings);
            CalmeVo.LogInfo("Language:" + mappedLocal, "ApplyLanguage");

            OnLanguageChanged?.Invoke(mappedLocal);
        }

        private void OnActiveApp()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Show();
                Activate();
            }));
        }

        /// <summary>
        /// type is the endpoint factor; the view marshals to the UI thread and the volume memory
        /// locks for itself.
        /// </summary>
        private void OnSysVolumeChanged(int type, int volume)
        {
            audioManagerView.OSSpkVolumeChanged(type, volume);
            MultiUserVolumeConfigurationMngr.Instance.StoreMuteAndVolume(type, volume);
        }

        private void OnJackStatusChanged(int id, JackStatus jackStatus)
        {
            CalmeVo.LogInfo("Id:" + id + ", JackStatus:" + jackStatus.ToString(), "OnJackStatusChanged");
            if (jackStatus != JackStatus.Unknown)
            {
                NotificationMsg.NotificationMsg msg = new NotificationMsg.NotificationMsg();
                msg.Msg = (jackStatus == JackStatus.Plug) ? NortazoLanguageStringTable.NamedStrings.PlugIn_Msg : NortazoLanguageStringTable.NamedStrings.PlugOut_Msg;
                msg.TagID = "Jack" + id;
                NotificationMsgManager.TheManager.Add(msg);
            }
        }

        /// <summary>
        /// A plugged device shows the plug pop-up; a headphone or headset may also ask for ear
        /// protection.
        /// </summary>
        private void OnJackTypeChanged(int id, JackType jackType)
        {
            CalmeVo.LogInfo("Id:" + id + ", JackType:" + jackType.ToString(), "OnJackTypeChanged");
            if (jackType != JackType.Unplug)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // PlugBox knows 1 microphone, 2 headphone and 128 headset, and speaks Chinese
                    // for "zh-hans", the parent culture of zh-CN.
                    int status = (jackType == JackType.Headset) ? 128 : (int)jackType;
                    new PlugBox(status, new CultureInfo(m_MappedLocal).Parent.Name.ToLower()).Show();

                    if (jackType == JackType.Headphone || jackType == JackType.Headset)
                    {
                        ShowEarProtection();
                    }
                }));
            }
        }

        private void ShowEarProtection()
        {
            int support = 0;
            if (m_ShowEarProtection && DriverHelper.InteropSupportEarProtection(ref support) && support == 1)
            {
                new EarProtectionNotification().Show();
                // The dialog takes its texts from the language event.
                OnLanguageChanged?.Invoke(m_MappedLocal);
            }
        }

        /// <summary>
        /// args is the clicked button: epAllowBtn turns ear protection on at the driver's safe
        /// volume, epDontAllowBtn turns it off.
        /// </summary>
        private void OnEarProtectionAnswered(object sender, string args)
        {
            CalmeVo.LogInfo("EarProtection:" + args, "OnEarProtectionAnswered");
            if (args == "epAllowBtn")
            {
                int volume = 0;
                DriverHelper.SetEPVStatus(1);
                if (DriverHelper.InteropEarProtectionVolume(ref volume))
                {
                    DriverHelper.SetSecurityEPV(volume);
                }
            }
            else
            {
                DriverHelper.SetEPVStatus(0);
            }
        }

        private void OnAGCStateChanged(int id, int agcValue)
        {
            CalmeVo.LogInfo("AGC:" + agcValue, "OnAGCStateChanged");
            DriverHelper.InteropEnableAGC(ref agcValue);
        }

        /// <summary>
        /// The driver is gone, so Windows must restart; the dialog asks first.
        /// </summary>
        private void OnDriverUninstall(int id, int para)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                new ExitWinOSNotification().Show();
                OnLanguageChanged?.Invoke(m_MappedLocal);
            }));
        }
    }
}
