using System;
using System.Runtime.InteropServices;
using System.Text;
using SydaRex.ChannelModeUtil;
using SydaRex.Util;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using Windows.Storage;

namespace SydaRex.AudioConfig
{
    /// <summary>
    /// Languages the driver lets the app offer; the numbers are the driver's SupportLanguage
    /// answer.
    /// </summary>
    public enum SupportLanguageType
    {
        Chinese = 1,
        English = 2,
        Ch_En = 3,
        All = 4,
    }

    /// <summary>
    /// Endpoint factors of the driver's channel controls.
    /// </summary>
    public enum AudioType
    {
        EP_AD_PXAX_SPEAKER = NortazoEndpointFactorEx._Speaker,
    }

    /// <summary>
    /// Singleton that answers the app's configuration from the driver; a value is read again on
    /// every access.
    /// </summary>
    public class ConfigMngr
    {
        /// <summary>
        /// GetCurrentPackageFullName answers this when the process has no package identity.
        /// </summary>
        private const int APPMODEL_ERROR_NO_PACKAGE = 15700;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

        private static object SyncRoot = new Object();
        private static ConfigMngr m_TheMngr;
        public static ConfigMngr TheMngr
        {
            get
            {
                lock (SyncRoot)
                {
                    if (m_TheMngr == null)
                    {
                        m_TheMngr = new ConfigMngr();
                    }
                }
                return m_TheMngr;
            }
        }

        private ConfigMngr()
        {
        }

        /// <summary>
        /// True when the app runs from its package, as the service starts it.
        /// </summary>
        public bool IsUwpApp
        {
            get
            {
                int length = 0;
                return GetCurrentPackageFullName(ref length, null) != APPMODEL_ERROR_NO_PACKAGE;
            }
        }

        public int ShowFourChannel
        {
            get
            {
                int support = 0;
                DriverHelper.GetUwpShowFourChannelSupported(ref support);
                return support;
            }
        }

        public bool SupportChannelModeSelection
        {
            get
            {
                int support = 0;
                return DriverHelper.SupportMultiChannelModeSelection(ref support) == 0 && support != 0;
            }
        }

        /// <summary>
        /// The mode the driver's pins are configured for.
        /// </summary>
        public ChannelModeType CurrentChannelMode
        {
            get
            {
                int mode = 0;
                DriverHelper.GetChannelMode(ref mode);
                return (ChannelModeType)mode;
            }
        }

        /// <summary>
        /// English only when the driver does not answer.
        /// </summary>
        public SupportLanguageType SupportLanguage
        {
            get
            {
                int support = (int)SupportLanguageType.English;
                DriverHelper.SupportLanguage(ref support);
                return (SupportLanguageType)support;
            }
        }

        /// <summary>
        /// Saves the speaker's channel volumes (0.0 to 1.0), keyed by channel name, in the app's
        /// local settings under the mode's name.
        /// </summary>
        public void SetSpkVolume(ChannelModeType mode)
        {
            ApplicationDataCompositeValue volumes = new ApplicationDataCompositeValue();
            string name;
            for (int i = 0; (name = ChannelModeMngr.TheMngr.GetChannelNameFromIndex(i)) != string.Empty; i++)
            {
                float volume = 0;
                DriverHelper.GetChannelVolume((int)AudioType.EP_AD_PXAX_SPEAKER, i, ref volume);
                volumes[name] = volume;
            }

            new UwpSettingsDataConfig<ApplicationDataCompositeValue>(mode.ToString()).Value = volumes;
            CalmeVo.LogInfo("Speaker volume saved. Mode:" + mode.ToString(), "SetSpkVolume");
        }
    }
}
