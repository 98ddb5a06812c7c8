/*
 * Replaces Telerik control strings with strings from the application environment, falling back to
 * Telerik's own text when the environment has none.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.Infrastructure {
    public class RSTelerikLocalizationManager : LocalizationManager, IRSTelerikLocalizationManager {
        ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment;

        public RSTelerikLocalizationManager(ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment environment) {
            this.environment = environment;
        }

        /// <summary>
        /// Key "Ok" is looked up as "SYSTEM_OK", with Telerik's own string passed along as the
        /// second argument.
        /// </summary>
        public override string GetStringOverride(string key) {

            // Without an environment, a fixed marker text is returned instead of any translation.
            if (environment == null)
                return "ENVIRONMENT_NOT_INITIIALIZED";

            String localString = environment.GetLocalString("SYSTEM_" + key.ToUpper(), base.GetStringOverride(key), null, System.Threading.Thread.CurrentThread.CurrentUICulture.Name, true);

            // If the lookup returns the prefixed key itself, Telerik's string is returned instead.
            if (localString == "SYSTEM_" + key.ToUpper())
                return base.GetStringOverride(key);
            else
                return localString;
        }
    }
}
