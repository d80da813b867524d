using System;
using System.Collections.Generic;
using SydaRex.Localization;

namespace SydaRex.ChannelModeUtil
{
    /// <summary>
    /// Speaker configurations; each is one bit of the driver's supported-mode mask and the number
    /// the driver's pins are configured with.
    /// </summary>
    public enum ChannelModeType
    {
        Invalid = 0,
        Stereo = 1,
        ChannelModeA = 2,
        ChannelModeB = 4,
        Surround = 8,
        Channel4 = 16,
    }

    /// <summary>
    /// Maps the supported modes to their keys, display names and combobox indexes, and the channel
    /// sliders to the driver's channel numbers.
    /// </summary>
    public class ChannelModeMngr
    {
        /// <summary>
        /// Slider names of AudioManagerView; the index is the driver's channel number (front left,
        /// front right, centre, low, rear left, rear right).
        /// </summary>
        private static readonly string[] ChannelNames = { "LeftFrontColumn", "RightFrontColumn", "CenterColumn", "LowColumn", "LeftRearColumn", "RightRearColumn" };

        private static object SyncRoot = new Object();
        private static ChannelModeMngr m_TheMngr;
        public static ChannelModeMngr TheMngr
        {
            get
            {
                lock (SyncRoot)
                {
                    if (m_TheMngr == null)
                    {
                        m_TheMngr = new ChannelModeMngr();
                    }
                }
                return m_TheMngr;
            }
        }

        /// <summary>
        /// Supported modes in combobox order.
        /// </summary>
        private List<ChannelMode> m_ChannelModes = new List<ChannelMode>();

        private ChannelModeMngr()
        {
        }

        /// <summary>
        /// Keeps the modes whose bit is set in supportChannelModeType, from two channels up to six.
        /// </summary>
        public void Init(int supportChannelModeType)
        {
            ChannelMode[] allModes =
            {
                new ChannelMode(ChannelModeKey.Stereo, ChannelModeType.Stereo),
                new ChannelMode(ChannelModeKey.ChannelModeA, ChannelModeType.ChannelModeA),
                new ChannelMode(ChannelModeKey.ChannelModeB, ChannelModeType.ChannelModeB),
                new ChannelMode(ChannelModeKey.Channel4, ChannelModeType.Channel4),
                new ChannelMode(ChannelModeKey.Surround51, ChannelModeType.Surround),
            };

            m_ChannelModes = new List<ChannelMode>();
            foreach (ChannelMode mode in allModes)
            {
                if ((supportChannelModeType & (int)mode.Type) != 0)
                {
                    m_ChannelModes.Add(mode);
                }
            }
        }

        /// <summary>
        /// The text in the current language; an unknown key gives an empty string.
        /// </summary>
        public string GetDisplayNameFromKey(string key)
        {
            if (key == ChannelModeKey.Stereo)
                return NortazoLanguageStringTable.NamedStrings.CM_Stereo;
            if (key == ChannelModeKey.ChannelModeA)
                return NortazoLanguageStringTable.NamedStrings.CM_31ChannelModeA;
            if (key == ChannelModeKey.ChannelModeB)
                return NortazoLanguageStringTable.NamedStrings.CM_31ChannelModeB;
            if (key == ChannelModeKey.Channel4)
                return NortazoLanguageStringTable.NamedStrings.CM_4Channel;
            if (key == ChannelModeKey.Surround51)
                return NortazoLanguageStringTable.NamedStrings.CM_51Surround;
            return string.Empty;
        }

        /// <summary>
        /// An unsupported mode gives an empty string.
        /// </summary>
        public string GetDisplayNameFromType(ChannelModeType type)
        {
            ChannelMode mode = m_ChannelModes.Find(item => item.Type == type);
            return (mode != null) ? mode.DisplayName : string.Empty;
        }

        /// <summary>
        /// Invalid for an index outside the list, including -1.
        /// </summary>
        public ChannelModeType GetChannelModeTypeFromIndex(int index)
        {
            return (index >= 0 && index < m_ChannelModes.Count) ? m_ChannelModes[index].Type : ChannelModeType.Invalid;
        }

        /// <summary>
        /// -1 for a name that is no channel slider.
        /// </summary>
        public int GetChannelIndexFromName(string name)
        {
            return Array.IndexOf(ChannelNames, name);
        }

        /// <summary>
        /// An empty string past the last channel.
        /// </summary>
        public string GetChannelNameFromIndex(int index)
        {
            return (index >= 0 && index < ChannelNames.Length) ? ChannelNames[index] : string.Empty;
        }
    }
}
