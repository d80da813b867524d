using SydaRex.CoreAudioWrapper.CoreAudio.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace SydaRex.CoreAudioWrapper.Wrapper
{
    /// <summary>
    /// Simple class to control the volume of an audio session.
    /// </summary>
    public sealed class AudioSessionVolume : IAudioSessionVolume
    {
        #region Properties

        /// <summary>
        /// The session volume
        /// </summary>
        private ISimpleAudioVolume sAudioVol { get; set; }

        #endregion

        /// <summary>
        /// Creates the volume control for an audio session.
        /// </summary>
        /// <param name="sessionControl"></param>
        public AudioSessionVolume(IAudioSessionControl2 sessionControl)
        {
            // The cast queries the COM object for ISimpleAudioVolume and throws
            // InvalidCastException if the session does not expose it.
            this.sAudioVol = (ISimpleAudioVolume)sessionControl;
        }

        #region Methods

        /// <summary>
        /// Returns the current master volume
        /// </summary>
        /// <returns></returns>
        public float GetVolume()
        {

            float result = 0f;
            // A failing HRESULT becomes a managed exception.
            Marshal.ThrowExceptionForHR(this.sAudioVol.GetMasterVolume(out result));
            return result;

        }

        /// <summary>
        /// Sets a new master volume 
        /// </summary>
        /// <param name="newVolume">New volume (0-100)</param>
        public void SetVolume(int newVolume, ref Guid context)
        {
            // Clamps to 0–100, so 150 becomes 100 and -5 becomes 0.
            newVolume = ConstraintVolume(newVolume);
            int curVolume = -1;
            try
            {
                // The 0.0–1.0 scalar is scaled to a percent and rounded, so 0.456 becomes 46. If
                // the read throws, curVolume stays -1, which never matches, and the set is always
                // attempted.
                curVolume = Convert.ToInt32(GetVolume() * 100);
            }
            catch { }
            // Skips the COM call when the rounded level already matches.
            if (curVolume != newVolume)
            {
                // Example: 46 becomes 0.46f.
                float volNormalization = (float)newVolume / 100;
                Marshal.ThrowExceptionForHR(this.sAudioVol.SetMasterVolume(volNormalization, ref context));

            }
           
        }

        /// <summary>
        /// Gets the current state of the session mute
        /// </summary>
        /// <returns>True if the session is muted.False if the session is unmuted.</returns>
        public bool GetMute()
        {
            bool result;
            Marshal.ThrowExceptionForHR(this.sAudioVol.GetMute(out result));
            return result;
        }

        /// <summary>
        /// Sets a new state of the mute 
        /// </summary>
        /// <param name="newState">New mute state</param>
        public void SetMute(bool newState)
        {
            // Mute changes always carry the fixed VolumeGUID as event context, while SetVolume
            // uses the caller's context.
            Marshal.ThrowExceptionForHR(this.sAudioVol.SetMute(newState, ref GuidValue.Internal.VolumeGUID));
        }

        #endregion
        private static int ConstraintVolume(int vol)
        {
            return vol < 0 ? 0 : vol > 100 ? 100 : vol;
        }

    }
}
