using System;
using System.Security.Cryptography;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Library.DataProxy.Model
{
	public partial class DataPackagingService
	{
		/// <summary>
		/// The proxy's Disabled flag is restored in finally, so a failed save or cache registration
		/// still leaves a disabled proxy disabled.
		/// </summary>
		private void SavePackageEntity(dynamic packageProxy, DataPackage package)
		{
			dynamic val = ResolvePackageProxyForSave(packageProxy);
			string text = package.Serialize();
			dynamic wasDisabled = val.Disabled;
			if (wasDisabled)
			{
				val.Disabled = false;
			}
			try
			{
				val.Data = text;
				RegisterCachedPackage(val.ID, val, package);
				// The package is cached before the save, so a failing save leaves it registered in
				// the cache.
				dataModel.Save((IRSProxyItem)val);
				log.Information("[DataPackagingService] Saved package " + val.ID + " DataLength=" + ((text == null) ? 0 : text.Length));
			}
			catch (Exception ex)
			{
				log.Error("[DataPackagingService] Failed to save package " + val.ID, ex);
				// Rethrows after logging.
				throw;
			}
			finally
			{
				if (wasDisabled)
				{
					val.Disabled = true;
				}
			}
		}
	}
}
