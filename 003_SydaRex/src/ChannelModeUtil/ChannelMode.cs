/*
 * Pairs a fixed string key with a speaker layout type that can change, and holds a set of key
 * strings for named layouts. The display name is not stored; it is looked up from the key through
 * ChannelModeMngr.TheMngr. Setting Type raises a change notice named "Type" through the
 * NotifyProperty base.
 */
using System;

using SydaRex.AudioCore;

namespace SydaRex.ChannelModeUtil
{
    internal class ChannelModeKey
    {
        public ChannelModeKey()
        {

        }

        public static string Surround51 = "5.1Surround";
        public static string Channel4 = "4Channel";
        public static string ChannelModeA = "3.1ChannelModeA";
        public static string ChannelModeB = "3.1ChannelModeB";
        public static string Stereo = "Stereo";
    }

    /// <summary>
    /// A Type of Speaker Configuration 
    /// </summary>
    public class ChannelMode : NotifyProperty
    {
        private ChannelModeType m_Type;
        private string m_Key = "";

        public ChannelMode(string key, ChannelModeType type)
        {
            m_Key = key;
            m_Type = type;
        }

        /// <summary>
        /// A key value
        /// </summary>
        public string Key
        {
            get { return m_Key; }
        }

        /// <summary>
        /// dynamic name
        /// </summary>
        public string DisplayName
        {
            // Computed on every read rather than cached, and no change notice is raised for it, so
            // bound views see a new name only when they read it again.
            get { return ChannelModeMngr.TheMngr.GetDisplayNameFromKey(Key); }
        }


        /// <summary>
        /// output channel mode type
        /// </summary>
        public ChannelModeType Type
        {
            get {
                return m_Type; 
            }

            set {
                // The notice fires even when the assigned value equals the current one.
                m_Type = value;
                RaisePropertyChanged("Type");
            }
        }
    }
}
