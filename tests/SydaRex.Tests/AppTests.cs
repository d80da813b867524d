using System;
using System.IO;
using System.Linq;
using System.Threading;
using SydaRex.AudioConfig;
using SydaRex.ChannelModeUtil;
using SydaRex.Localization;
using SydaRex.Model;
using SydaRex.NotificationMsg;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using Xunit;

namespace SydaRex.Tests
{
    public class AppTests
    {
        [Fact]
        public void AppListenerRaisesEveryServiceRequest()
        {
            ListenerProbe probe = ListenerProbe.InOwnDomain(true);

            probe.Send(UwpRequestType.MSG_TYPE_SET_AGC_STATUS, 1);
            Assert.Equal("AGC 1", probe.NextEvent());
            probe.Send(UwpRequestType.MSG_TYPE_CLOSE_UWP, (int)CloseUwpCode.VERIFY_CODE);
            Assert.Equal("Shutdown", probe.NextEvent());
            // Handled in order: a close request with another value raised nothing.
            probe.Send(UwpRequestType.MSG_TYPE_CLOSE_UWP, 1);
            probe.Send(UwpRequestType.MSG_TYPE_SET_AGC_STATUS, 0);
            Assert.Equal("AGC 0", probe.NextEvent());
        }

        [Fact]
        public void JackModelDecodesPinConfigurationFields()
        {
            JackModel plugged = new JackModel(2, 0x02230A01, 1);
            Assert.Equal(DTJackType.MicophoneJack, plugged.JackType);
            Assert.Equal(0x23, (int)plugged.JackLoc);
            Assert.Equal(0xA, (int)plugged.JackColor);
            Assert.True(plugged.JackState);
            Assert.False(new JackModel(2, 0x02230A00, 1).JackState);
        }

        [Theory]
        [InlineData(0x02000000, 2, 1, "Mic(TRS)")]
        [InlineData(0x02000000, 3, 1, "Mic(HP)")]
        [InlineData(0x02000000, 4, 1, "")]
        [InlineData(0x03000000, 1, 1, "Mic")]
        [InlineData(0x03000000, 1, 8, "Spk(C Sub)")]
        [InlineData(0x04000000, 1, 8, "Spk(RL RR)")]
        [InlineData(0x04000000, 1, 1, "LineIn")]
        [InlineData(0x06000000, 1, 1, "Speaker")]
        [InlineData(0x09000000, 1, 8, "Spk(L R)")]
        [InlineData(0x0F000000, 1, 1, "")]
        public void JackModelNamesJackByTypeIdAndMode(int pinConfig, int id, int curMode, string name)
        {
            Assert.Equal(name, new JackModel(id, pinConfig, curMode).JackName);
        }

        [Fact]
        public void LocalizationMapsTheDriversLanguageSet()
        {
            // The driver stand-in offers every language.
            Assert.Equal(SupportLanguageType.All, ConfigMngr.TheMngr.SupportLanguage);
            Assert.Equal(new[] { "English", "简体中文", "한글", "日本語" }, LocalizationMngr.LanguageList);

            Assert.Equal("zh-cn", LocalizationMngr.GetMappedLocalInfo("zh-tw").MappedLocalName);
            Assert.Equal("ja-jp", LocalizationMngr.GetMappedLocalInfo("ja").MappedLocalName);
            Assert.Null(LocalizationMngr.GetMappedLocalInfo("zh-TW"));
            Assert.Equal("en-us", LocalizationMngr.GetMappedCulture("English"));
            Assert.Equal("ko-kr", LocalizationMngr.GetMappedLocalStr("한글"));
            Assert.Null(LocalizationMngr.GetMappedCulture("Deutsch"));
            Assert.Equal(string.Empty, LocalizationMngr.GetMappedCulture(""));
        }

        [Fact]
        public void ChannelModesMapToNamesAndIndexesBothWays()
        {
            ChannelModeMngr.TheMngr.Init((int)(ChannelModeType.Stereo | ChannelModeType.Surround));

            Assert.Equal(ChannelModeType.Stereo, ChannelModeMngr.TheMngr.GetChannelModeTypeFromIndex(0));
            Assert.Equal(ChannelModeType.Surround, ChannelModeMngr.TheMngr.GetChannelModeTypeFromIndex(1));
            Assert.Equal(ChannelModeType.Invalid, ChannelModeMngr.TheMngr.GetChannelModeTypeFromIndex(2));
            Assert.Equal(ChannelModeType.Invalid, ChannelModeMngr.TheMngr.GetChannelModeTypeFromIndex(-1));
            Assert.Equal("5.1 Surround", ChannelModeMngr.TheMngr.GetDisplayNameFromType(ChannelModeType.Surround));
            Assert.Equal("", ChannelModeMngr.TheMngr.GetDisplayNameFromType(ChannelModeType.ChannelModeA));

            string[] sliders = { "LeftFrontColumn", "RightFrontColumn", "CenterColumn", "LowColumn", "LeftRearColumn", "RightRearColumn" };
            for (int i = 0; i < sliders.Length; i++)
            {
                Assert.Equal(sliders[i], ChannelModeMngr.TheMngr.GetChannelNameFromIndex(i));
                Assert.Equal(i, ChannelModeMngr.TheMngr.GetChannelIndexFromName(sliders[i]));
            }
            Assert.Equal("", ChannelModeMngr.TheMngr.GetChannelNameFromIndex(sliders.Length));
            Assert.Equal(-1, ChannelModeMngr.TheMngr.GetChannelIndexFromName("image1"));
        }

        [Fact]
        public void AudioEndpointReadsActiveEndpointsFromTheDriver()
        {
            DriverHelper.SetVolume((int)NortazoEndpointFactorEx.SPEAKER_FACTOR, 42);
            DriverHelper.SetMute((int)NortazoEndpointFactorEx.SPEAKER_FACTOR, 1);
            AudioEndpoint speaker = new AudioEndpoint(NortazoEndpointFactorEx.SPEAKER_FACTOR, "Spk");
            speaker.Initialize();
            Assert.True(speaker.IsActive);
            Assert.Equal(42, speaker.VolProperty.Value);
            Assert.Equal(1, speaker.MuteProperty.Value);

            // The stand-in holds the rear headphone unplugged.
            DriverHelper.SetVolume((int)NortazoEndpointFactorEx.REARHEADPHONE_FACTOR, 42);
            AudioEndpoint rear = new AudioEndpoint(NortazoEndpointFactorEx.REARHEADPHONE_FACTOR, "RearHp");
            rear.Initialize();
            Assert.False(rear.IsActive);
            Assert.Equal(0, rear.VolProperty.Value);
        }

        [Fact]
        public void NotificationManagerShowsEveryQueuedMessage()
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SYDAREX_LOG", log);
            try
            {
                for (int i = 0; i < 3; i++)
                {
                    NotificationMsgManager.TheManager.Add(new NotificationMsg.NotificationMsg() { Msg = "Plug", TagID = "Jack" + i });
                }
                int shown = 0;
                for (int i = 0; i < 50 && shown < 3; i++)
                {
                    Thread.Sleep(100);
                    shown = File.ReadAllLines(log).Count(line => line.Contains("Toast Show"));
                }
                Assert.Equal(3, shown);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYDAREX_LOG", null);
                File.Delete(log);
            }
        }

        [Fact]
        public void ProgramDataFileWritesAndReads()
        {
            string path = UwpProgramDataConfig.GetUwpProgramDataPath();
            try
            {
                File.WriteAllText(path, "");
                Assert.Null(UwpProgramDataConfig.GetData<UWPProgramData>(path));

                UwpProgramDataConfig.SetData(new UWPProgramData() { FirstSystemUserId = "S-1-5-21-1001", ManufacturerName = "Nortazo" }, path);
                UWPProgramData data = UwpProgramDataConfig.GetData<UWPProgramData>(path);
                Assert.Equal("S-1-5-21-1001", data.FirstSystemUserId);
                Assert.Equal("Nortazo", data.ManufacturerName);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
