using ALNEVIO.RSProduction.Data.Client.Model.Settings.Constant;
using Xunit;

namespace Tests
{
    public class ClientSettingsTests
    {
        [Fact]
        public void PowerSettingsComeFromTheProgramsConfigurationAndMissingOnesAreZero()
        {
            Assert.Equal(1.25, PowerSetting.ElecPrice);
            Assert.True(PowerSetting.NetPower);
            Assert.Equal(0, PowerSetting.FanEff);
        }
    }
}
