/*
 * Holds volume and mute settings for headphone, rear headphone and speaker outputs. Static fields
 * pair each setting with a string key and an endpoint type, and volume and mute for the same
 * output share one type, while instance fields hold one set of values.
 */
using SydaRex.Util.Types;

namespace SydaRex.CustomFunctions
{
    public class MultiUserVolumeSettings
    {
        /// <summary>
        /// These static fields are not readonly, so any reassignment changes the key or type seen
        /// by every instance.
        /// </summary>
        public static string HpVolumeKey = "HpVolumeKey";
        public static NortazoEndpointFactorEx HpVolumeType = NortazoEndpointFactorEx.OutputHeadphone;
        public static string HpMuteKey = "HpMuteKey";
        public static NortazoEndpointFactorEx HpMuteType = NortazoEndpointFactorEx.OutputHeadphone;
        public static string RearHpVolumeKey = "RearHpVolumeKey";
        public static NortazoEndpointFactorEx RearHpVolumeType = NortazoEndpointFactorEx.OutputRearheadphone;
        public static string RearHpMuteKey = "RearHpMuteKey";
        public static NortazoEndpointFactorEx RearHpMuteType = NortazoEndpointFactorEx.OutputRearheadphone;
        public static string SpkVolumeKey = "SpkVolumeKey";
        public static NortazoEndpointFactorEx SpkVolumeType = NortazoEndpointFactorEx.OutputSpeaker;
        public static string SpkMuteKey = "SpkMuteKey";
        public static NortazoEndpointFactorEx SpkMuteType = NortazoEndpointFactorEx.OutputSpeaker;

        /// <summary>
        /// Mute is an int like volume, not a bool. The class enforces no range, so unset fields
        /// stay zero.
        /// </summary>
        public int HpVolume;
        public int HpMute;
        public int RearHpVolume;
        public int RearHpMute;
        public int SpkVolume;
        public int SpkMute;
    }
}
