using ALNEVIO.RSProduction.Framework.UI.Model;
using System;

namespace ALNEVIO.RSProduction.Framework
{
    public interface IApplicationState
    {
        /// <summary>
        /// Typ av applikation. Tanken är att det skall kunna vara bärbar dator med touch,
        /// hanslisk surfplatta i största laget samt en storskärm med bilder som bara läser information.
        /// </summary>
        ApplicationType AppType { get; set; }

        /// <summary>
        /// Den modell som används för att etablera kommunikation med datakällor.
        /// </summary>
        IEnvironment Environment { get; set; }

        /// <summary>
        /// Dynamic, so member access is checked only at run time.
        /// </summary>
        dynamic PreferedUIType { get; set; }

        dynamic Page { get; set; }

        /// <summary>
        /// Läser inställningar från configfilen.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        string GetConfigValue(string key);

        dynamic ProducingUnit { get; set; }

        /// <summary>
        /// Read-only; it can only be set by changing ProducingUnit.
        /// </summary>
        Guid ProducingUnitID { get; }

        void SwitchView(object obj);
    }
}
