/*
 * Carries no data; the message type alone signals a feature configuration change.
 */
namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public class ProductFeatureConfigurationChangedMessage
	{
        public ProductFeatureConfigurationChangedMessage() { }
	}
}
