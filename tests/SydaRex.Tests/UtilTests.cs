using System;
using System.IO;
using Microsoft.Win32;
using SydaRex.Util.Communication;
using SydaRex.Util.Model;
using SydaRex.Util.Types;
using SydaRex.Util.Utils;
using Xunit;

namespace SydaRex.Tests
{
    public class UtilTests
    {
        [Fact]
        public void UtilListenerRaisesServiceRequestsAndLogsThem()
        {
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("SYDAREX_LOG", log);
            try
            {
                ListenerProbe probe = ListenerProbe.InOwnDomain(false);

                probe.Send(UwpRequestType.AGC, 1);
                Assert.Equal("AGC 1", probe.NextEvent());
                probe.Send(UwpRequestType.Shutdown, 0xEFEF);
                Assert.Equal("Shutdown", probe.NextEvent());
                // Requests are handled in order, so a shutdown with another value raised nothing
                // when the next event is the AGC sent after it.
                probe.Send(UwpRequestType.Shutdown, 1);
                probe.Send(UwpRequestType.AGC, 0);
                Assert.Equal("AGC 0", probe.NextEvent());
                Assert.Contains("OnPipeMsgRecv , Type:AGC, Value:1", File.ReadAllText(log));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYDAREX_LOG", null);
                File.Delete(log);
            }
        }

        [Fact]
        public void RegistryUtilsWriteThenReadRoundTrips()
        {
            const string key = @"Software\SydaRexTests";
            try
            {
                RegistryUtils.Write(RegistryHive.CurrentUser, key, "Number", 42);
                RegistryUtils.Write(RegistryHive.CurrentUser, key, "Text", "Nortazo");
                int number = 0;
                string text = null;
                Assert.True(RegistryUtils.Read(RegistryHive.CurrentUser, key, "Number", ref number));
                Assert.True(RegistryUtils.Read(RegistryHive.CurrentUser, key, "Text", ref text));
                Assert.Equal(42, number);
                Assert.Equal("Nortazo", text);
                Assert.False(RegistryUtils.Read(RegistryHive.CurrentUser, key, "Missing", ref number));

                // A subkey is found by its exact name only, not by a name that contains it.
                Registry.CurrentUser.CreateSubKey(key + @"\Audio").Close();
                Assert.True(RegistryUtils_.SubKeyExists(RegistryHive.CurrentUser, key, "Audio"));
                Assert.False(RegistryUtils_.SubKeyExists(RegistryHive.CurrentUser, key, "AudioDevices"));
                Assert.False(RegistryUtils.SubKeyExists(RegistryHive.CurrentUser, key, "AudioDevices"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void CommunicationObjectCarriesRequestsAndRefusesOtherTypes()
        {
            byte[] bytes = CommunicationObject.Serialize<CommunicationObject>(new UwpRequest() { ReqType = (int)UwpRequestType.MSG_TYPE_RESTART_AUDIOSVC, Value = 7 });
            UwpRequest request = CommunicationObject.Deserialize<CommunicationObject>(bytes) as UwpRequest;
            Assert.Equal((int)UwpRequestType.ResetAudioSvc, request.ReqType);
            Assert.Equal(7, request.Value);

            byte[] other = CommunicationObject.Serialize(new Version(1, 2));
            Assert.Null(CommunicationObject.Deserialize<object>(other));
        }

        [Fact]
        public void DriverStandInKeepsEachEndpointsLevels()
        {
            int[] factors = { (int)NortazoEndpointFactorEx.HEADSET_FACTOR, (int)NortazoEndpointFactorEx.SPEAKER_FACTOR };
            for (int i = 0; i < factors.Length; i++)
            {
                Assert.Equal(0, DriverHelper.SetVolume(factors[i], 30 + i));
                Assert.Equal(0, DriverHelper.SetMute(factors[i], i));
                Assert.Equal(0, DriverHelper.SetChannelVolumn(factors[i], 1, 20f + i * 50));
            }
            for (int i = 0; i < factors.Length; i++)
            {
                int volume = -1, mute = -1;
                float channel = -1;
                DriverHelper.GetVolume(factors[i], ref volume);
                DriverHelper.GetMute(factors[i], ref mute);
                DriverHelper.GetChannelVolume(factors[i], 1, ref channel);
                Assert.Equal(30 + i, volume);
                Assert.Equal(i, mute);
                Assert.Equal(0.2f + i * 0.5f, channel, 3);
            }
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("0", false)]
        [InlineData("2", false)]
        public void ResetAudioSvcIsSupportedOnlyWhenTheDriverSaysOne(string driverFlag, bool supported)
        {
            Environment.SetEnvironmentVariable("SYDAREX_RESET_AUDIOSVC", driverFlag);
            try
            {
                int support = -1;
                Assert.Equal(supported, DriverHelper.InteropSupportResetAudioSvc(ref support));
                Assert.Equal(int.Parse(driverFlag), support);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYDAREX_RESET_AUDIOSVC", null);
            }
        }
    }
}
