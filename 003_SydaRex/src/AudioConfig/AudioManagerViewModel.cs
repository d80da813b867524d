using System.Collections.Generic;
using SydaRex.ChannelModeUtil;
using SydaRex.Util;
using SydaRex.Util.Utils;

namespace SydaRex.AudioConfig
{
    /// <summary>
    /// DataContext of AudioManagerView: the selected channel mode and the list of modes the driver
    /// supports.
    /// </summary>
    public class AudioManagerViewModel
    {
        /// <summary>
        /// Whether OS volume changes save the speaker's channel volumes; a mode change stops that.
        /// </summary>
        private bool m_bRemSpkVolume = true;

        public AudioManagerViewModel()
        {
            ChannelMode = ConfigMngr.TheMngr.CurrentChannelMode;
        }

        /// <summary>
        /// The driver's mask of supported modes, one ChannelModeType bit each.
        /// </summary>
        public int SupportChannelModeType
        {
            get
            {
                int support = 0;
                DriverHelper.SupportMultiChannelModeSelection(ref support);
                return support;
            }
        }

        public ChannelModeType ChannelMode { get; set; }

        public List<string> ChannelModeDisplayList { get; } = new List<string>();

        public void SetBRemSpkVolume(bool bRemSpkVolume)
        {
            m_bRemSpkVolume = bRemSpkVolume;
        }

        public bool GetBRemSpkVolume()
        {
            return m_bRemSpkVolume;
        }

        /// <summary>
        /// Configures the driver's pins for ChannelMode.
        /// </summary>
        public void OnPinConfigChanged(int pinConfig)
        {
            int ret = DriverHelper.SetChannelMode((int)ChannelMode);
            CalmeVo.LogInfo("Pin config:" + pinConfig + ", Mode:" + ChannelMode.ToString() + ", Ret:" + ret, "OnPinConfigChanged");
        }

        /// <summary>
        /// Display names of the supported modes, in the order of the combobox indexes.
        /// </summary>
        public void BuildChannelModeDisplayList()
        {
            ChannelModeDisplayList.Clear();
            ChannelModeType type;
            for (int i = 0; (type = ChannelModeMngr.TheMngr.GetChannelModeTypeFromIndex(i)) != ChannelModeType.Invalid; i++)
            {
                ChannelModeDisplayList.Add(ChannelModeMngr.TheMngr.GetDisplayNameFromType(type));
            }
        }
    }
}
