/*
 * Serves localized UI strings as instance properties of one shared object, NamedStrings, so that
 * listeners such as data bindings can bind to property names. Each getter reads the generated
 * Resources class at the moment it is called and keeps no copy. After the active resources change,
 * RefreshStrings raises PropertyChanged once per browsable property, so every listener re-reads
 * its getter and shows the new text. If a handler throws during that pass, the exception is logged
 * and the pass moves on to the next property.
 */
using SydaRex.Properties;
using SydaRex.Util;
using System.ComponentModel;

namespace SydaRex.Localization
{
    /// <summary>
    /// Derives from ResourceManager, but its string properties go through Resources rather than
    /// through this instance's own lookup. INotifyPropertyChanged is what lets RefreshStrings push
    /// updates.
    /// </summary>
    public class NortazoLanguageStringTable : System.Resources.ResourceManager, INotifyPropertyChanged
    {
        /// <summary>
        /// Single shared instance, created by the static constructor before any member of the type
        /// is first used.
        /// </summary>
        public static NortazoLanguageStringTable NamedStrings;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for one property name. A null or empty name is ignored, so this
        /// method cannot signal that all properties changed, which the interface expresses with an
        /// empty name.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (!string.IsNullOrEmpty(property))
            {
                // Copying the delegate to a local means a subscriber removed between the null
                // check and the call cannot cause a NullReferenceException.
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
            }            
        }

        /// <summary>
        /// Uses the parameterless ResourceManager constructor and runs once per process.
        /// </summary>
        static NortazoLanguageStringTable()
        {
            NamedStrings = new NortazoLanguageStringTable();
        }

        #region Settings
        /// <summary>
        /// Each property name is the key a listener binds to. The resource key it reads may differ,
        /// as with FrontDevice and the speaker names further down.
        /// </summary>
        public string DriverVersion
        {
            get { return Resources.Driver_Version; }
        }
        public string SoftwareVersion
        {
            get { return Resources.Software_Version; }
        }
        public string Language
        {
            get { return Resources.Language; }
        }
        public string AGC
        {
            get { return Resources.AGC; }
        }
        public string UAJ
        {
            get { return Resources.UAJ; }
        }
        public string UAJ_Hp
        {
            get { return Resources.UAJ_Hp; }
        }
        public string UAJ_Mic
        {
            get { return Resources.UAJ_Mic; }
        }
        public string UAJ_LineIn
        {
            get { return Resources.UAJ_LineIn; }
        }
        public string EP_Switch
        {
            get { return Resources.EP_Switch; }
        }
        public string EP_Allow
        {
            get { return Resources.EP_Allow; }
        }
        public string EP_DontAllow
        {
            get { return Resources.EP_DontAllow; }
        }
        public string EP_Title
        {
            get { return Resources.EP_Title; }
        }
        public string EP_Msg
        {
            get { return Resources.EP_Msg; }
        }
        public string PlugIn_Msg
        {
            get { return Resources.PlugIn_Msg; }
        }
        public string PlugOut_Msg
        {
            get { return Resources.PlugOut_Msg; }
        }
        public string CM_ChannelMode
        {
            get { return Resources.CM_ChannelMode; }
        }
        public string CM_51Surround
        {
            get { return Resources.CM_51Surround; }
        }
        public string CM_4Channel
        {
            get { return Resources.CM_4Channel; }
        }
        public string CM_31ChannelModeA
        {
            get { return Resources.CM_31ChannelModeA; }
        }
        public string CM_31ChannelModeB
        {
            get { return Resources.CM_31ChannelModeB; }
        }
        public string CM_Stereo
        {
            get { return Resources.CM_Stereo; }
        }
        public string ExitOS_Title
        {
            get { return Resources.ExitOS_Title; }
        }
        public string ExitOS_Msg
        {
            get { return Resources.ExitOS_Msg; }
        }
        public string ExitOS_Yes
        {
            get { return Resources.ExitOS_Yes; }
        }
        public string ExitOS_No
        {
            get { return Resources.ExitOS_No; }
        }
        public string Mixer_DMic
        {
            get { return Resources.Mixer_DMic; }
        }
        public string Mixer_Mixer
        {
            get { return Resources.Mixer_Mixer; }
        }
        public string Mixer_StereoMixer
        {
            get { return Resources.Mixer_StereoMixer; }
        }        
        #endregion  

        /// <summary>
        /// The _HW pair reads resource entries separate from the plain title parts. Which pair is
        /// shown is decided by the caller.
        /// </summary>
        public string AppTitleFirstPart
        {
            get { return Resources.AppTitleFirstPart; }
        }

        public string AppTitleSecondPart
        {
            get { return Resources.AppTitleSecondPart; }
        }

        public string AppTitleFirstPart_HW
        {
            get { return Resources.AppTitleFirstPart_HW; }
        }

        public string AppTitleSecondPart_HW
        {
            get { return Resources.AppTitleSecondPart_HW; }
        }

        /// <summary>
        /// EQ mode and on/off labels. Each call returns the text for whatever culture the resources
        /// resolve at that moment.
        /// </summary>
        public string AlririoEQMode_Music
        {
            get { return Resources.AlririoEQMode_Music; }
        }

        public string AlririoEQMode_Movie
        {
            get { return Resources.AlririoEQMode_Movie; }
        }

        public string AlririoEQMode_Game
        {
            get { return Resources.AlririoEQMode_Game; }
        }

        public string AlririoEQStatus_On
        {
            get { return Resources.AlririoEQStatus_On; }
        }

        public string AlririoEQStatus_Off
        {
            get { return Resources.AlririoEQStatus_Off; }
        }

        public string MenuTabTitle_Audio
        {
            get { return Resources.MenuTabTitle_Audio; }
        }

        public string MenuTabTitle_APO
        {
            get { return Resources.MenuTabTitle_APO; }
        }

        public string MenuTabTitle_EQ
        {
            get { return Resources.MenuTabTitle_EQ; }
        }
        public string APO_NS
        {
            get { return Resources.APO_NS; }
        }

        public string APO_AEC
        {
            get { return Resources.APO_AEC; }
        }
        
        public string APO_NSLevel
        {
            get { return Resources.APO_NSLevel; }
        }
        
        public string APO_AGCLevel
        {
            get { return Resources.APO_AGCLevel; }
        }

        public string APO_PreProcessing
        {
            get { return Resources.APO_PreProcessing; }
        }

        public string APO_Beamforming
        {
            get { return Resources.APO_Beamforming; }
        }

        public string APO_FarFieldPickup
        {
            get { return Resources.APO_FarFieldPickup; }
        }

        public string MenuTabTitle_AudioManager
        {
            get { return Resources.MenuTabTitle_AudioManager; }
        }

        #region Sound control page
        public string SystemSoundControlPanel
        {
            get { return Resources.SystemSoundControlPanel; }
        }
        public string Sound
        {
            get { return Resources.Sound; }
        }
        public string RecordingDevice
        {
            get { return Resources.RecordingDevice; }
        }
        public string PlaybackDevice
        {
            get { return Resources.PlaybackDevice; }
        }
        public string Mute
        {
            get { return Resources.Mute; }
        }
        public string FrontDevice
        {
            // Reads Jack_FrontDevice, not a key named FrontDevice. Renaming the property breaks
            // listeners bound by name even though the resource is unchanged.
            get { return Resources.Jack_FrontDevice; }
        }
        public string RearDevice
        {
            get { return Resources.Jack_RearDevice; }
        }
        public string LeftFront
        {
            // Speaker-position labels map to Spk_ resource keys under shorter property names.
            get { return Resources.Spk_LeftFront; }
        }
        public string RightFront
        {
            get { return Resources.Spk_RightFront; }
        }
        public string Center
        {
            get { return Resources.Spk_Center; }
        }
        public string Low
        {
            get { return Resources.Spk_Low; }
        }
        public string LeftRear
        {
            get { return Resources.Spk_LeftRear; }
        }
        public string RightRear
        {
            get { return Resources.Spk_RightRear; }
        }        
        #endregion
        /// <summary>
        /// Does nothing for a null table. Otherwise it notifies once per property, so a culture
        /// switch reaches every bound string without anyone listing the names by hand.
        /// </summary>
        public static void RefreshStrings(NortazoLanguageStringTable table)
        {
            if (table != null)
            {
                // TypeDescriptor returns public instance properties, including those inherited
                // from ResourceManager such as BaseName and IgnoreCase, so those names are
                // announced as well. The static NamedStrings field is not included.
                foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(table))
                {       
                    // Catching per property keeps one throwing handler from stopping the
                    // notifications for the rest.
                    try
                    {
                        // Properties marked Browsable(false) are skipped. None declared in this
                        // class carry that attribute.
                        if (p.IsBrowsable)
                            table.OnPropertyChanged(p.Name);
                    }
                    catch (System.Exception ex)
                    {
                        // Logs the full exception text and then the stack trace as two separate
                        // entries.
                        CalmeVo.LogError("Exception:" + ex.ToString(), "RefreshStrings", 157);
                        CalmeVo.LogError("Stack:" + ex.StackTrace, "RefreshStrings", 158);
                    }
                }
                
            }
        }
    }
}
