using System;
using ALNEVIO.RSProduction.Data.Client.Model.Settings.Constant;
using Xunit;

namespace Tests
{
    public class ClientSettingsTests
    {
        /// <summary>
        /// Read in an application domain of its own on the test assembly's configuration, as the
        /// client reads its own: under Mono, System.Web (loaded by the HTTP tests in this process)
        /// takes over the process's configuration system and would hide the appSettings.
        /// </summary>
        [Fact]
        public void PowerSettingsComeFromTheProgramsConfigurationAndMissingOnesAreZero()
        {
            var domain = AppDomain.CreateDomain("client", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ReadPowerSettings);
                Assert.Equal(1.25, domain.GetData("ElecPrice"));
                Assert.Equal(true, domain.GetData("NetPower"));
                Assert.Equal(0.0, domain.GetData("FanEff"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void ReadPowerSettings()
        {
            AppDomain.CurrentDomain.SetData("ElecPrice", PowerSetting.ElecPrice);
            AppDomain.CurrentDomain.SetData("NetPower", PowerSetting.NetPower);
            AppDomain.CurrentDomain.SetData("FanEff", PowerSetting.FanEff);
        }
    }
}
