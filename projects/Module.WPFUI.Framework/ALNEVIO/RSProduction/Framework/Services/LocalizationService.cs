/*
 * Defines a localization service class whose only member is a parameterless constructor.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
namespace ALNEVIO.RSProduction.Framework.Services
{
	public class LocalizationService 
	{
		public LocalizationService()
		{
		}
	}
}
