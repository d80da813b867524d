/*
 * Keeps each Windows user's mute and volume values for three audio endpoints in the app's local
 * settings, keyed by the user's SID string, and pushes them to the driver through DriverHelper.
 * One shared instance is created lazily through Instance. Initialize must run first: it reads the
 * current identity, initializes each endpoint, and then either restores the stored values to
 * active endpoints or builds a new record. For a new record, the first system user named in
 * program data takes the driver's current values, and any other user gets the endpoint defaults.
 * StoreMuteAndVolume then handles driver reports. An endpoint whose Reset flag is still clear gets
 * its values restored or captured once, and later reports for it are saved. The endpoints' Reset
 * flags and CurrentUserVolumeInitCompleted are the state that links the two methods.
 */
using SydaRex.AudioConfig;
using SydaRex.Model;
using SydaRex.Util;
using SydaRex.Util.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage;


namespace SydaRex.CustomFunctions
{
    public class MultiUserVolumeConfigurationMngr
    {
        /// <summary>
        /// Static lock shared by singleton creation and by StoreMuteAndVolume, so reports from
        /// different threads are handled one at a time.
        /// </summary>
        private static object SyncRoot = new Object();
        private static MultiUserVolumeConfigurationMngr m_Instance;
        /// <summary>
        /// Created in Initialize from the user's SID; the settings load only proceeds when it is
        /// non-null.
        /// </summary>
        private UwpSettingsDataConfig<ApplicationDataCompositeValue> m_CurrentUserSettings;
        /// <summary>
        /// SID string of the current Windows user, used as the key of that user's record in
        /// LocalSettings.Values.
        /// </summary>
        private string m_CurrentIdentity = string.Empty;
        private string m_CurrentUserName = string.Empty;
        /// <summary>
        /// Set only after Initialize has loaded or created the user's record; until then
        /// StoreMuteAndVolume drops every report.
        /// </summary>
        private bool CurrentUserVolumeInitCompleted = false;
        /// <summary>
        /// When true, the first report for a not-yet-reset endpoint pushes the stored values to the
        /// driver; when false, the driver's current values are read and stored instead.
        /// </summary>
        private bool _resetVolumeFlag = true;
        /// <summary>
        /// One composite holding the mute and volume entries of every endpoint under each
        /// endpoint's property keys, saved as a single value under the user's SID.
        /// </summary>
        private ApplicationDataCompositeValue CurrentUserVolumeSettings = new ApplicationDataCompositeValue();
        /// <summary>
        /// Filled by the constructor with headset, speaker and rear headphone endpoints; Initialize
        /// and StoreMuteAndVolume walk it in that order.
        /// </summary>
        private List<AudioEndpoint> audioEndpoints = new List<AudioEndpoint>();

        #region Constructors

        /// <summary>
        /// Private so that the only way to get an instance is the Instance property.
        /// </summary>
        private MultiUserVolumeConfigurationMngr()
        {           
            AudioEndpoint audioEndpoint;

            //Add Endpoint
            string name = "Hp";
            audioEndpoint = new AudioEndpoint(Util.Types.NortazoEndpointFactorEx.HEADSET_FACTOR, name);
            // Headset starts at 17 and speaker at 46 for users who are not the first system user;
            // rear headphone keeps the default that AudioEndpoint gives it.
            audioEndpoint.VolProperty.DefaultValue = 17;
            audioEndpoints.Add(audioEndpoint);

            name = "Spk";
            audioEndpoint = new AudioEndpoint(Util.Types.NortazoEndpointFactorEx.SPEAKER_FACTOR, name);
            audioEndpoint.VolProperty.DefaultValue = 46;
            audioEndpoints.Add(audioEndpoint);

            name = "RearHp";
            audioEndpoint = new AudioEndpoint(Util.Types.NortazoEndpointFactorEx.REARHEADPHONE_FACTOR, name);
            audioEndpoints.Add(audioEndpoint);
        }
        /// <summary>
        /// Distribute access to the singleton class
        /// </summary>
        public static MultiUserVolumeConfigurationMngr Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    // The check runs inside the lock, so two threads arriving together cannot each
                    // create an instance.
                    if (m_Instance == null)
                    {
                        m_Instance = new MultiUserVolumeConfigurationMngr();
                    }
                }

                return m_Instance;
            }
        }
        #endregion
        /// <summary>
        /// Only affects endpoints whose Reset flag is still false, so it must be set before their
        /// first report reaches StoreMuteAndVolume.
        /// </summary>
        public void SetVolumeResetFlag(bool resetFlag)
        {
            _resetVolumeFlag = resetFlag;
        }

        public void Initialize()
        {
            try
            {
                //Get CurrentUserIdentity
                System.Security.Principal.WindowsIdentity CurrentWinIdentity = System.Security.Principal.WindowsIdentity.GetCurrent();
                m_CurrentUserName = CurrentWinIdentity.Name;
                m_CurrentIdentity = CurrentWinIdentity.User.ToString();

                //Initialize AudioEndpoint Data
                foreach (AudioEndpoint audioEndpoint in audioEndpoints)
                {
                    // Each endpoint is initialized before its IsActive flag is read below.
                    audioEndpoint.Initialize();
                }

                //Load UserVolumeSettings
                m_CurrentUserSettings = new UwpSettingsDataConfig<ApplicationDataCompositeValue>(m_CurrentIdentity, true);
                if (m_CurrentUserSettings != null)
                {
                    ApplicationDataContainer appSettings = ApplicationData.Current.LocalSettings;
                    if (appSettings != null && appSettings.Values != null)
                    {
                        bool UserExist = false;
                        if (appSettings.Values.Count > 0)
                        {
                            // A stored key means this user has been set up before, so the saved
                            // values win over the driver's values.
                            UserExist = appSettings.Values.ContainsKey(m_CurrentIdentity);
                        }

                        if (UserExist)
                        {
                            CalmeVo.LogInfo("The Key:" + m_CurrentIdentity + " ALREADY EXISTS.");
                            // Each active endpoint's mute and volume keys must be in the record;
                            // if either is missing, the int cast throws and the catch removes the
                            // record, so the next Initialize rebuilds it.
                            var currentUserVolSettings = (ApplicationDataCompositeValue)appSettings.Values[m_CurrentIdentity];
                            foreach (AudioEndpoint audioEndpoint in audioEndpoints)
                            {
                                if (audioEndpoint.IsActive)
                                {
                                    int mute = (int)currentUserVolSettings[audioEndpoint.MuteProperty.Key];
                                    int vol = (int)currentUserVolSettings[audioEndpoint.VolProperty.Key];
                                    DriverHelper.SetMute((int)audioEndpoint.EndpointFactor, mute);
                                    DriverHelper.SetVolume((int)audioEndpoint.EndpointFactor, vol);

                                    CalmeVo.LogInfo("Active Endpoint:" + audioEndpoint.Name + ", Vol:" + vol + ", Mute:" + mute);
                                    // Marking the endpoint as reset makes later reports for it be
                                    // stored instead of triggering another restore.
                                    audioEndpoint.Reset = true;
                                }
                            }
                        }
                        else
                        {
                            CalmeVo.LogInfo("The Key:" + m_CurrentIdentity + " NOT EXISTS.");
                            bool FirstInitialize = false;
                            string ProgramDataFilePath = UwpProgramDataConfig.GetUwpProgramDataPath();
                            UWPProgramData programData = UwpProgramDataConfig.GetData<UWPProgramData>(ProgramDataFilePath);
                            // With no program data or no recorded first user, the current user is
                            // recorded as the first user and takes the driver's values.
                            if (programData == null || String.IsNullOrEmpty(programData.FirstSystemUserId))
                            {
                                //Create programData and Set as First user initialize volume data
                                UWPProgramData newProgramData = new UWPProgramData();
                                newProgramData.FirstSystemUserId = m_CurrentIdentity;
                                // Carries an existing manufacturer name into the rewritten program
                                // data, so only the first user id changes.
                                if (programData != null && !string.IsNullOrEmpty(programData.ManufacturerName))
                                {
                                    newProgramData.ManufacturerName = programData.ManufacturerName;
                                }

                                UwpProgramDataConfig.SetData<UWPProgramData>(newProgramData, ProgramDataFilePath);
                                FirstInitialize = true;
                                CalmeVo.LogInfo("Create main user key:" + m_CurrentIdentity);

                            }
                            else
                            {
                                // The recorded first user reaches this branch when their settings
                                // key is missing, and again takes the driver's current values.
                                if (programData.FirstSystemUserId.Equals(m_CurrentIdentity))
                                {
                                    FirstInitialize = true;
                                }
                            }

                            foreach (AudioEndpoint audioEndpoint in audioEndpoints)
                            {
                                // Other new users start from the endpoint default with mute 0; for
                                // the first user, the ref calls overwrite both with the driver's
                                // values.
                                int vol = audioEndpoint.VolProperty.DefaultValue;
                                int mute = 0;
                                if (FirstInitialize)
                                {
                                    DriverHelper.GetVolume((int)audioEndpoint.EndpointFactor, ref vol);
                                    DriverHelper.GetMute((int)audioEndpoint.EndpointFactor, ref mute);
                                }

                                // Values are stored for every endpoint, active or not, so an
                                // endpoint that becomes active later has something to restore in
                                // StoreMuteAndVolume.
                                CurrentUserVolumeSettings[audioEndpoint.MuteProperty.Key] = mute;
                                CurrentUserVolumeSettings[audioEndpoint.VolProperty.Key] = vol;

                                // Only active endpoints are pushed now; inactive ones are restored
                                // on their first report, because their Reset flag stays false.
                                if (audioEndpoint.IsActive)
                                {
                                    DriverHelper.SetMute((int)audioEndpoint.EndpointFactor, mute);
                                    DriverHelper.SetVolume((int)audioEndpoint.EndpointFactor, vol);
                                    CalmeVo.LogInfo("Reset StoreEndpoint:" + audioEndpoint.Name + ", Vol:" + audioEndpoint.VolProperty.Value + ", Mute:" + audioEndpoint.MuteProperty.Value);
                                    audioEndpoint.Reset = true;
                                }
                                CalmeVo.LogInfo("First:" + FirstInitialize.ToString() + ", Endpoint:" + audioEndpoint.Name + ", Vol:" + vol + ", Mute:" + mute + ", Active:" + audioEndpoint.IsActive.ToString());
                            }

                            appSettings.Values[m_CurrentIdentity] = CurrentUserVolumeSettings;
                        }
                        // Reached only when the settings container is available; if it is not,
                        // reports keep being dropped.
                        CurrentUserVolumeInitCompleted = true;
                    }
                }
            }
            catch (Exception exp)
            {
                CalmeVo.LogError("Exception:" + exp.Message);
                if (ApplicationData.Current.LocalSettings != null &&
                    ApplicationData.Current.LocalSettings.Values != null &&
                    ApplicationData.Current.LocalSettings.Values.Count > 0)
                {
                    //Item exist
                    if (ApplicationData.Current.LocalSettings.Values.ContainsKey(m_CurrentIdentity))
                    {
                        // Dropping the record means the next Initialize treats this user as new
                        // and rebuilds it from the driver or from defaults.
                        ApplicationData.Current.LocalSettings.Values.Remove(m_CurrentIdentity);
                        CalmeVo.LogError("Removed Key:" + m_CurrentIdentity);
                    }
                }
            }
        }

        /// <summary>
        /// The low byte of data is the volume and the next byte is the mute state; for example data
        /// 0x0132 gives vol 0x32 = 50 and mute 1.
        /// </summary>
        public void StoreMuteAndVolume(int factor, int data)
        {
            // Reports that arrive before Initialize has completed are dropped and not queued.
            if (CurrentUserVolumeInitCompleted)
            {
                lock (SyncRoot)
                {
                    int vol = data & 0x000000FF;
                    int mute = (data & 0x0000FF00) >> 8;
                    
                    Util.Types.NortazoEndpointFactorEx endpointFactor = (Util.Types.NortazoEndpointFactorEx)factor;
                    ApplicationDataContainer appSettings = ApplicationData.Current.LocalSettings;
                    // Reloads the saved record so the in-memory composite matches what was last
                    // written before one endpoint's entries are changed.
                    CurrentUserVolumeSettings = (ApplicationDataCompositeValue)appSettings.Values[m_CurrentIdentity];
                    foreach (var endpoint in audioEndpoints)
                    {
                        if(endpoint.EndpointFactor == endpointFactor)
                        {
                            // The first report for an endpoint that Initialize did not reset is
                            // treated as a restore or capture point and not saved as is.
                            if (!endpoint.Reset)
                            {
                                int localMute = 0;
                                int localVol = 0;
                                // With the reset flag off, the driver's current values become the
                                // user's stored values.
                                if (_resetVolumeFlag == false)
                                {
                                    DriverHelper.GetVolume((int)endpoint.EndpointFactor, ref localVol);
                                    DriverHelper.GetMute((int)endpoint.EndpointFactor, ref localMute);

                                    CurrentUserVolumeSettings[endpoint.MuteProperty.Key] = localMute;
                                    CurrentUserVolumeSettings[endpoint.VolProperty.Key] = localVol;
                                    appSettings.Values[m_CurrentIdentity] = CurrentUserVolumeSettings;

                                    CalmeVo.LogInfo("Start Without Reset Volume:" + !_resetVolumeFlag + ",Active Endpoint:" + endpoint.Name + ",Get Vol:" + vol + ",Get Mute:" + mute);
                                }
                                else
                                {
                                    // With the reset flag on, the stored values are pushed to the
                                    // driver, and the reported values are not used.
                                    localMute = (int)CurrentUserVolumeSettings[endpoint.MuteProperty.Key];
                                    localVol = (int)CurrentUserVolumeSettings[endpoint.VolProperty.Key];
                                    DriverHelper.SetMute((int)endpoint.EndpointFactor, localMute);
                                    DriverHelper.SetVolume((int)endpoint.EndpointFactor, localVol);
                                    // For the headset only, a background task checks the volume
                                    // three times, 250 ms apart (about 750 ms in all), and
                                    // re-applies the stored volume whenever the driver reports a
                                    // different one.
                                    if(endpointFactor == Util.Types.NortazoEndpointFactorEx.HEADSET_FACTOR)
                                    {
                                        Task task = new Task(() =>
                                            {
                                                int counter = 0;
                                                while(counter != 3)
                                                {
                                                    System.Threading.Thread.Sleep(250);
                                                    counter++;
                                                    int volume = -1;
                                                    DriverHelper.GetVolume((int)endpoint.EndpointFactor, ref volume);
                                                    if (localVol != volume)
                                                    {
                                                        DriverHelper.SetVolume((int)endpoint.EndpointFactor, localVol);
                                                        CalmeVo.LogInfo("Unknown configuration appears,error volume: " + volume + ", need to configure correct volume: " + localVol + ",try times: " + counter);
                                                    }
                                                }
                                            }
                                        );
                                        task.Start();
                                    }

                                    CalmeVo.LogInfo("Reset StoreEndpoint:" + endpoint.Name + ", Vol:" + localVol + ", Mute:" + endpoint.MuteProperty.Value);
                                }
                                // Whichever branch ran, later reports for this endpoint go to the
                                // store path below.
                                endpoint.Reset = true;
                            }
                            else
                            {
                                // Later reports overwrite only this endpoint's two entries; the
                                // other endpoints' entries stay as they were loaded.
                                CurrentUserVolumeSettings[endpoint.MuteProperty.Key] = mute;
                                CurrentUserVolumeSettings[endpoint.VolProperty.Key] = vol;

                                appSettings.Values[m_CurrentIdentity] = CurrentUserVolumeSettings;
                                CalmeVo.LogInfo("StoreEndpoint:" + endpoint.Name + ", Vol:" + vol + ", Mute:" + mute);
                            }

                            // Stops at the first endpoint with a matching factor; a factor that
                            // matches no endpoint changes nothing.
                            break;
                        } 
                    }
                    
                }
            }
        }
    }
}
