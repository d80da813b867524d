/*
 * Models one audio endpoint as a volume property and a mute property that share the endpoint's
 * factor. Initialize asks DriverHelper whether the endpoint is active and, only if it is, reads
 * the current volume and mute into those two properties. Callers must call Initialize after
 * construction, because until then IsActive is false and both values are 0.
 */
using SydaRex.Util;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;

namespace SydaRex.Model
{
    public class AudioEndpoint
    {
        private string m_EndpointVolKey = null;
        private string m_EndpointMuteKey = null;
        public string Name;
        public EndpointProperty VolProperty;
        public EndpointProperty MuteProperty;
        public bool IsActive = false;
        public bool Reset = false;
        public NortazoEndpointFactorEx EndpointFactor = NortazoEndpointFactorEx.NONE;
        /// <summary>
        /// Each property key is the endpoint name plus a suffix, so a name of "Spk" gives the keys
        /// "SpkVolKey" and "SpkMuteKey".
        /// </summary>
        public AudioEndpoint(NortazoEndpointFactorEx factor, string endpointName)
        {
            Name = endpointName;
            m_EndpointVolKey = endpointName + "VolKey";
            m_EndpointMuteKey = endpointName + "MuteKey";
            this.EndpointFactor = factor;
            VolProperty = new EndpointProperty(EndpointFactor, m_EndpointVolKey);
            MuteProperty = new EndpointProperty(EndpointFactor, m_EndpointMuteKey);
        }

        public void Initialize()
        {
            int active = 0;
            // The driver reports activity through the ref argument, and only the value 1 counts as
            // active.
            DriverHelper.IsEndpointActive((int)this.EndpointFactor, ref active);
            bool isActive = (active == 1);

            int vol = 0, mute = 0;
            if (isActive)
            {
                DriverHelper.GetVolume((int)this.EndpointFactor, ref vol);
                DriverHelper.GetMute((int)this.EndpointFactor, ref mute);
            }
            // The values are written even when the endpoint is inactive, so a later call on an
            // inactive endpoint resets volume and mute to 0 instead of keeping old readings.
            this.IsActive = isActive;
            VolProperty.Value = vol;
            VolProperty.IsActive = this.IsActive;
            MuteProperty.Value = mute;
            MuteProperty.IsActive = this.IsActive;

            CalmeVo.LogVerbose("Endpoint:" + this.Name +
                ", Active:" + isActive + ", Vol:" + vol + ", Mute:" + mute, "Initialize");
        }
    }
}
