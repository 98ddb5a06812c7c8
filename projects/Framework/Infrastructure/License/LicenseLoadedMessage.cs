/*
 * Carries no data; the message type alone signals that a license was loaded.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public class LicenseLoadedMessage
	{
        public LicenseLoadedMessage() { }
	}
}
