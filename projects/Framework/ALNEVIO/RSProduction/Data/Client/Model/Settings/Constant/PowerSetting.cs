/*
 * Holds the power calculation settings as static properties read from
 * ClientFrameworkConfiguration. The static constructor loads them on first use of the class and
 * subscribes RefreshProperties to SettingsChanged, so later configuration changes reload all six
 * values.
 */
#region Using Directives

using ALNEVIO.RSProduction.Data.Client.Model.Settings;

#endregion

namespace ALNEVIO.RSProduction.Data.Client.Model.Settings.Constant
{
    public class PowerSetting
    {
        #region Properties

        public static double HumLatc { get; set; }

        public static double FanEff { get; set; }

        public static double CompEff { get; set; }

        public static double ElecPrice { get; set; }

        public static double TempWetBulb { get; set; }

        public static bool NetPower { get; set; }

        #endregion Properties

        #region Constructeurs

        static PowerSetting()
        {
            ClientFrameworkConfiguration config = ClientFrameworkConfiguration.Instance;

            HumLatc = config.Getfloat("HumLatc");
            FanEff = config.Getfloat("FanEff");
            CompEff = config.Getfloat("CompEff");
            ElecPrice = config.Getfloat("ElecPrice");
            TempWetBulb = config.Getfloat("TempWetBulb");
            NetPower = config.Getbool("NetPower");

            // The static constructor runs once, so this handler is attached once and every reader
            // sees refreshed values.
            config.SettingsChanged += RefreshProperties;
        }

        #endregion Constructeurs

        #region Functions

        /// <summary>
        /// Rereads the same keys as the constructor; a new setting must be added in both places.
        /// </summary>
        public static void RefreshProperties()
        {
            ClientFrameworkConfiguration config = ClientFrameworkConfiguration.Instance;

            HumLatc = config.Getfloat("HumLatc");
            FanEff = config.Getfloat("FanEff");
            CompEff = config.Getfloat("CompEff");
            ElecPrice = config.Getfloat("ElecPrice");
            TempWetBulb = config.Getfloat("TempWetBulb");
            NetPower = config.Getbool("NetPower");
        }

        #endregion Functions
    }
}
