/*
 * Code-behind for the speaker channel-mode panel: it fills a combo box with the view model's
 * supported channel modes, and when the user picks a different entry it stores the mode in the
 * view model, pushes a pin configuration, may ask a service to restart the audio service, and
 * redraws the visible channel sliders, labels and speaker picture. InitChannelMode must run after
 * construction; it reads static config flags, primes the channel mode manager, builds the list,
 * and only then sets isWindowInitailized, so selections made during setup skip the restart
 * request. Volume flows both ways: moving a slider writes that channel to the driver, and
 * OSSpkVolumeChanged reads the active channels back on the UI dispatcher and moves the sliders.
 * While it does, bInSetChnVolPos stops those moves from being written back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using System.Threading;


using SydaRex.AudioConfig;
using SydaRex.Util;
using SydaRex.ChannelModeUtil;
using SydaRex.Localization;
using SydaRex.Util.Communication;
using SydaRex.Util.Model;

namespace SydaRex.FunctionWindow
{
    /// <summary>
    /// AudioManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioManagerView : UserControl
    {
        /// <summary>
        /// Set to true only at the end of InitChannelMode; until then selection changes still apply
        /// the mode but neither record CurrentSeletedIndex nor send the restart request.
        /// </summary>
        private Boolean isWindowInitailized = false;

        /// <summary>
        /// Read once here from the DataContext, so a DataContext assigned later is not picked up,
        /// and the `as` cast leaves this null when the DataContext is another type.
        /// </summary>
        private AudioManagerViewModel audioMagrVM = null;

        /// <summary>
        /// Index of the last applied combo entry, -1 meaning none; the selection handler compares
        /// against it so that reselecting the applied entry sends nothing.
        /// </summary>
        private int CurrentSeletedIndex = -1;

        public AudioManagerView()
        {
            InitializeComponent();

            audioMagrVM = this.DataContext as AudioManagerViewModel;
        }

        /// <summary>
        /// initialize Channel mode
        /// </summary>
        public void InitChannelMode()
        {
            // Init ShowFourChannelMode info
            ShowFourChannelMode = ConfigMngr.TheMngr.ShowFourChannel;

            // Init SupportChannelMode info
            SupportChannelMode = ConfigMngr.TheMngr.SupportChannelModeSelection;

            // When selection is not supported, the manager is not initialized and the combo box is
            // left unfilled, but the view is still marked initialized.
            if (SupportChannelMode)
            {
                // Primes the manager with the supported types before the display-name lookup below
                // and before BuildChannelModeList, which both go through it.
                ChannelModeMngr.TheMngr.Init(audioMagrVM.SupportChannelModeType);

                // Get config saved ChannelMode data
                ChannelModeType culType = ConfigMngr.TheMngr.CurrentChannelMode;

                // Convert ChannelModeType to display Name
                string cmName = ChannelModeMngr.TheMngr.GetDisplayNameFromType(culType);

                // Update ChannelMode combobox to display on UI;
                channelModeCombox.SelectedItem = cmName;

                // Update ChannelModeList by ChannelModeType
                BuildChannelModeList();
            }

            isWindowInitailized = true;
        }

        /// <summary>
        /// Get selected channel mode and send the AudioSvc channel mode update
        /// event message to AudioSvc
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void channelModeCombox_Selected(object sender, SelectionChangedEventArgs e)
        {
            // The handler casts its sender directly, so it throws InvalidCastException if wired to
            // anything other than a ComboBox.
            ComboBox combox = (ComboBox)sender;

            // Get selected display mode item int value
            ChannelModeType culType = ChannelModeMngr.TheMngr.GetChannelModeTypeFromIndex(combox.SelectedIndex);

            // An index that maps to Invalid leaves the view model and the display unchanged.
            if (culType != ChannelModeType.Invalid)
            {
                // Update view model channel mode type
                audioMagrVM.ChannelMode = culType;

                // Reselecting the already applied index updates only the view model above; no pin
                // config, restart or redraw follows.
                if (CurrentSeletedIndex != combox.SelectedIndex)
                {
                    // Only a real selection, with an index other than -1, is applied.
                    if ((combox.SelectedIndex != -1) && (audioMagrVM.ChannelMode == culType))
                    {
                        // Not config reset message to AudioSvc
                        audioMagrVM.SetBRemSpkVolume(false);

                        // Set firmware pin config
                        audioMagrVM.OnPinConfigChanged(1);

                        // During InitChannelMode this block is skipped, so setup never records the
                        // index or restarts the service, while the visibility and picture below
                        // are still updated.
                        if (isWindowInitailized)
                        {
                            // Update current selected index
                            CurrentSeletedIndex = combox.SelectedIndex;

                            // Check for AudioSvc comunication capability
                            int iVal = 0;
                            // The restart request is sent only when this call returns true; iVal
                            // is passed by reference but not read afterwards.
                            if (SydaRex.Util.Utils.DriverHelper.InteropSupportResetAudioSvc(ref iVal))
                            {
                                // Send AudioSvc reset message to NortazoSvc to reset AudioSvc
                                ResetAudioSvc(true);
                            } 
                        }

                        // Update channel connector visibility
                        SetChannelStatus(culType);

                        // Update channel connector pic
                        SetChannelPic(culType);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when passed false; when passed true, it opens a request client, sends one
        /// message and closes the client within this call.
        /// </summary>
        private void ResetAudioSvc(bool resetAudioSvc)
        {
            // Send AudioSvc reset message to NortazoSvc to reset AudioSvc
            if (resetAudioSvc)
            {
                string AudioSvcGUID = "A3981C47-6791-4744-9D79-0882448A74A0"; 

                // Send AudioSvc Reset message to NortazoSvc
                RequestClient reqCli = new RequestClient(AudioSvcGUID);
                reqCli.Initialize();

                // The request carries two codes: the restart message type and the audio-service
                // reset value.
                UwpRequest uwpReq = new UwpRequest();
                uwpReq.ReqType = (int)SydaRex.Util.Types.UwpRequestType.MSG_TYPE_RESTART_AUDIOSVC;
                uwpReq.Value = (int)AudioParamReqType.AUDIOSVC_RESET;

                reqCli.SendMessage(uwpReq);

                reqCli.Uninitailze();

                CalmeVo.LogInfo("Send AudioSvc reset of message to NortazoSvc finish.",
                    "ResetAudioSvc", 98);
            }
        }

        /// <summary>
        /// Public so the list can be rebuilt at any time; it reloads the items from the view
        /// model's display list, reselects the view model's current mode by display name, and syncs
        /// CurrentSeletedIndex to the index now shown.
        /// </summary>
        public void BuildChannelModeList()
        {
            // Build current supported channel mode display list
            audioMagrVM.BuildChannelModeDisplayList();

            if (channelModeCombox.Items.Count > 0)
            {
                channelModeCombox.Items.Clear();
            }

            // Update displayed channel mode list
            foreach (string item in audioMagrVM.ChannelModeDisplayList)
            {
                channelModeCombox.Items.Add(item);
            }

            // Get config saved ChannelMode data
            ChannelModeType culType = audioMagrVM.ChannelMode;

            // Convert ChannelModeType to display Name
            string cmName = ChannelModeMngr.TheMngr.GetDisplayNameFromType(culType);

            // Update ChannelMode combobox to display on UI;
            channelModeCombox.SelectedItem = cmName;

            // Init currently selected index
            CurrentSeletedIndex = channelModeCombox.SelectedIndex;
        }

        /// <summary>
        /// Static fields, so their values are shared by every instance of this view.
        /// </summary>
        private static int ShowFourChannelMode = 0;
        private static bool SupportChannelMode = false;
        /// <summary>
        /// Interlocked flag for OSSpkVolumeChanged: 0 means free, 1 means an update is being
        /// queued.
        /// </summary>
        private static int InTimer = 0;
        /// <summary>
        /// First hides all eighteen elements (six columns, their value labels and their captions),
        /// then shows two, four or six channels by mode; any other mode leaves everything hidden.
        /// </summary>
        private void SetChannelStatus(ChannelModeType culType)
        {
            LowColumn.Visibility = Visibility.Collapsed;
            CenterColumn.Visibility = Visibility.Collapsed;
            LeftFrontColumn.Visibility = Visibility.Collapsed;
            RightFrontColumn.Visibility = Visibility.Collapsed;
            LeftRearColumn.Visibility = Visibility.Collapsed;
            RightRearColumn.Visibility = Visibility.Collapsed;

            LowColumnShow.Visibility = Visibility.Collapsed;
            CenterColumnShow.Visibility = Visibility.Collapsed;
            LeftFrontColumnShow.Visibility = Visibility.Collapsed;
            RightFrontColumnShow.Visibility = Visibility.Collapsed;
            LeftRearColumnShow.Visibility = Visibility.Collapsed;
            RightRearColumnShow.Visibility = Visibility.Collapsed;

            LabelLowColumn.Visibility = Visibility.Collapsed;
            LabelCenterColumn.Visibility = Visibility.Collapsed;
            LabelLeftFrontColumn.Visibility = Visibility.Collapsed;
            LabelRightFrontColumn.Visibility = Visibility.Collapsed;
            LabelLeftRearColumn.Visibility = Visibility.Collapsed;
            LabelRightRearColumn.Visibility = Visibility.Collapsed;

            if (culType == ChannelModeType.Stereo)
            {
                LeftFrontColumn.Visibility = Visibility.Visible;
                RightFrontColumn.Visibility = Visibility.Visible;

                LeftFrontColumnShow.Visibility = Visibility.Visible;
                RightFrontColumnShow.Visibility = Visibility.Visible;

                LabelLeftFrontColumn.Visibility = Visibility.Visible;
                LabelRightFrontColumn.Visibility = Visibility.Visible;
            }
            else if (
                (culType == ChannelModeType.ChannelModeA)
                || (culType == ChannelModeType.ChannelModeB)
                || (culType == ChannelModeType.Channel4)
                )
            {
                LeftFrontColumn.Visibility = Visibility.Visible;
                RightFrontColumn.Visibility = Visibility.Visible;
                LowColumn.Visibility = Visibility.Visible;
                CenterColumn.Visibility = Visibility.Visible;

                LeftFrontColumnShow.Visibility = Visibility.Visible;
                RightFrontColumnShow.Visibility = Visibility.Visible;
                LowColumnShow.Visibility = Visibility.Visible;
                CenterColumnShow.Visibility = Visibility.Visible;

                LabelLeftFrontColumn.Visibility = Visibility.Visible;
                LabelRightFrontColumn.Visibility = Visibility.Visible;
                LabelLowColumn.Visibility = Visibility.Visible;
                LabelCenterColumn.Visibility = Visibility.Visible;
            }
            else if (culType == ChannelModeType.Surround)
            {
                LowColumn.Visibility = Visibility.Visible;
                CenterColumn.Visibility = Visibility.Visible;
                LeftFrontColumn.Visibility = Visibility.Visible;
                RightFrontColumn.Visibility = Visibility.Visible;
                LeftRearColumn.Visibility = Visibility.Visible;
                RightRearColumn.Visibility = Visibility.Visible;

                LowColumnShow.Visibility = Visibility.Visible;
                CenterColumnShow.Visibility = Visibility.Visible;
                LeftFrontColumnShow.Visibility = Visibility.Visible;
                RightFrontColumnShow.Visibility = Visibility.Visible;
                LeftRearColumnShow.Visibility = Visibility.Visible;
                RightRearColumnShow.Visibility = Visibility.Visible;

                LabelLowColumn.Visibility = Visibility.Visible;
                LabelCenterColumn.Visibility = Visibility.Visible;
                LabelLeftFrontColumn.Visibility = Visibility.Visible;
                LabelRightFrontColumn.Visibility = Visibility.Visible;
                LabelLeftRearColumn.Visibility = Visibility.Visible;
                LabelRightRearColumn.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses the same mode grouping as SetChannelStatus to choose the 2, 4 or 6 speaker image;
        /// any other mode keeps the image already shown.
        /// </summary>
        private void SetChannelPic(ChannelModeType culType)
        {
            if (culType == ChannelModeType.Stereo)
            {
                image1.Source = new BitmapImage(new Uri("/SydaRex;component/Image/SpkrConfig2.png", UriKind.RelativeOrAbsolute));
            }
            else if (
                (culType == ChannelModeType.ChannelModeA)
                || (culType == ChannelModeType.ChannelModeB)
                || (culType == ChannelModeType.Channel4)
                )
            {
                image1.Source = new BitmapImage(new Uri("/SydaRex;component/Image/SpkrConfig4.png", UriKind.RelativeOrAbsolute));
            }
            else if (culType == ChannelModeType.Surround)
            {
                image1.Source = new BitmapImage(new Uri("/SydaRex;component/Image/SpkrConfig6.png", UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Slider moves made by OSSpkVolumeChanged return here at once, so driver values read back
        /// are not written to the driver again.
        /// </summary>
        private void ChnVolumnChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            // Init inner timer already in endpoint notifiy, so no need do it here again
            if (bInSetChnVolPos)
                return;

            Slider chnSlider = (Slider)sender;
            float chnVol = (float)chnSlider.Value;

            // The slider's Name is the key: the manager turns it into the channel index, and the
            // driver receives the raw slider value.
            SydaRex.Util.Utils.DriverHelper.SetChannelVolumn((int)AudioType.EP_AD_PXAX_SPEAKER, ChannelModeMngr.TheMngr.GetChannelIndexFromName(chnSlider.Name), chnVol);
            // The label text is computed from value / 100, for example 12.5 becomes 0.125, and
            // SetChnVolumnShow multiplies it back and rounds it to "13".
            SetChnVolumnShow(chnSlider.Name, chnVol / 100);
        }

        private bool bInSetChnVolPos = false;
        /// <summary>
        /// If another call holds InTimer, this call is dropped; the flag is released as soon as the
        /// work is queued at DataBind priority, not when the work runs.
        /// </summary>
        public void OSSpkVolumeChanged(int type, int data)
        {
            // Check & Accuquire InTimer
            if (Interlocked.Exchange(ref InTimer, 1) == 0)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(
                    () =>
                    {
                        // Set before the slider writes below so ChnVolumnChanged ignores them,
                        // then cleared after the loop.
                        bInSetChnVolPos = true;

                        // Stereo reads 2 channels, the A, B and four-channel modes read 4, and
                        // Surround reads 6; any other mode reads none but still reaches the save
                        // step.
                        int iChnCnt = 0;
                        ChannelModeType chnMode = audioMagrVM.ChannelMode;

                        if (chnMode == ChannelModeType.Stereo)
                            iChnCnt = 2;
                        else if ((chnMode == ChannelModeType.ChannelModeA) 
                            || (chnMode == ChannelModeType.ChannelModeB)
                            || ((chnMode == ChannelModeType.Channel4)))
                            iChnCnt = 4;
                        else if (chnMode == ChannelModeType.Surround)
                            iChnCnt = 6;

                        for (int i = 0; i < iChnCnt; i ++)
                        {
                            float chnVol = 0;
                            string strChnName = ChannelModeMngr.TheMngr.GetChannelNameFromIndex(i);
                            // Channel i is read from the driver and shown under the manager's name
                            // for i; for example, a reading of 0.42 sets the slider to 42 and the
                            // label to "42".
                            SydaRex.Util.Utils.DriverHelper.GetChannelVolume((int)AudioType.EP_AD_PXAX_SPEAKER, i, ref chnVol);

                            SetChnVolumnPos(strChnName, chnVol);
                            SetChnVolumnShow(strChnName, chnVol);
                        }

                        // save config
                        if(audioMagrVM.GetBRemSpkVolume())
                            ConfigMngr.TheMngr.SetSpkVolume(chnMode);

                        bInSetChnVolPos = false;
                    }
                ));

                // Release InTimer
                Interlocked.Exchange(ref InTimer, 0);
            }
        }

        /// <summary>
        /// The slider is looked up by channel name with FindName and cast directly, so the name
        /// must resolve to a Slider.
        /// </summary>
        private void SetChnVolumnPos(string strChnName, float chnVolumn)
        {
            Slider chnSlider = (Slider)this.FindName(strChnName);

            chnSlider.Value = chnVolumn * 100;
        }

        /// <summary>
        /// The label name is the slider name plus "Show", for example LeftFrontColumn gives
        /// LeftFrontColumnShow; midpoints round away from zero, so 0.125 becomes 12.5 and then
        /// "13".
        /// </summary>
        private void SetChnVolumnShow(string strChnSliderName, float chnVolumn)
        {
            string strVolumnShow = strChnSliderName + "Show";
            Label chnVolumnShow = (Label)this.FindName(strVolumnShow);

            chnVolumnShow.Content = Math.Round(chnVolumn * 100, MidpointRounding.AwayFromZero).ToString();
        }
    }
}
