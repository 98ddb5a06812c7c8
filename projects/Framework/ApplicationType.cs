using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Framework
{
    /// <summary>
    /// Typ av applikation. Tanken är att det skall kunna vara bärbar dator med touch,
    /// hanslisk surfplatta i största laget samt en storskärm med bilder som bara läser information.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Order sets the underlying integer values, so new members belong at the end if the values
        /// are stored.
        /// </summary>
        OperatorTools,
        OfficeTools,
        BigScreen,
        Server,
        // used by the client start (Client, WPF), the integration server and the preferred UI type (Production)
        Client,
        WPF,
        Silverlight,
        Production,
        RSIntegrationServer

    }
}
