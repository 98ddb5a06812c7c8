/*
 * Stores a package's serialized text on its resolved proxy item, caches it and saves it through
 * the data model. A disabled item is enabled for the save and disabled again afterwards, even when
 * the save fails.
 */
using System;
using System.Security.Cryptography;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;

namespace Library.DataProxy.Model
{
	public partial class DataPackagingService
	{
		private void SavePackageEntity(dynamic packageProxy, DataPackage package)
		{
			dynamic resolvedProxy = ResolvePackageProxyForSave(packageProxy);
			string serializedPackage = package.Serialize();
			// The original flag is kept so that the finally block re-disables only items that
			// started disabled.
			dynamic wasDisabled = resolvedProxy.Disabled;
			if (wasDisabled)
			{
				resolvedProxy.Disabled = false;
			}
			try
			{
				resolvedProxy.Data = serializedPackage;
				RegisterCachedPackage(resolvedProxy.ID, resolvedProxy, package);
				dataModel.Save((IRSProxyItem)resolvedProxy);
				log.Information("[DataPackagingService] Saved package " + resolvedProxy.ID + " DataLength=" + ((serializedPackage == null) ? 0 : serializedPackage.Length));
			}
			catch (Exception ex)
			{
				log.Error("[DataPackagingService] Failed to save package " + resolvedProxy.ID, ex);
				// Rethrows after logging so callers still see the failure.
				throw;
			}
			finally
			{
				if (wasDisabled)
				{
					resolvedProxy.Disabled = true;
				}
			}
		}
	}
}
