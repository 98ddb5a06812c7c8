/*
 * Maps live production proxy items to their compressed entity types and finds the work-time ID
 * that a live item belongs to. TryGetPackableCompressedType tests an item against a fixed sequence
 * of live types through IsLiveType. IsLiveType matches the item's own type, its base type, or any
 * ancestor found by walking the item's meta-entity chain. GetLiveNestedWorkTimeId reads a
 * ProducingUnitWorkTime property dynamically when the item has one. Otherwise it falls back to the
 * item's own ID for production data items. All methods are static and keep no state between calls.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.Collections.Generic;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ProtoBuf;
using System.Windows.Media.Media3D;
#pragma warning disable CS0618

namespace Library.DataProxy.Model
{
    public partial class DataPackagingService
    {
        /// <summary>
        /// Returns Guid.Empty for a null item, or for an item with no non-null
        /// ProducingUnitWorkTime that is also not production data.
        /// </summary>
        private static Guid GetLiveNestedWorkTimeId(IRSProxyItem item)
        {
            if (item == null)
            {
                return Guid.Empty;
            }

            // PropertyExists is checked first so that the dynamic member access only runs on items
            // that declare the property; a missing member would otherwise fail at runtime binding.
            if (TypeHelper.PropertyExists(item, "ProducingUnitWorkTime") && ((dynamic)item).ProducingUnitWorkTime != null)
            {
                return (Guid)((dynamic)item).ProducingUnitWorkTime.ID;
            }

            // A production data item has no separate work time, so its own ID serves as the
            // work-time key.
            if (CompressedBase.IsProductionDataItem(item))
            {
                return item.ID;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// The first matching check wins. An item whose ancestry contains several of the listed
        /// live types gets the compressed type of the earliest one, so reordering these checks can
        /// change the result.
        /// </summary>
        private static bool TryGetPackableCompressedType(IRSProxyItem item, out Guid compressedType)
        {
            compressedType = Guid.Empty;

            if (IsLiveType(item, RSEntityTypes.RSShiftInstance))
            {
                compressedType = RSEntityTypes.RSCompressedShiftInstance;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSShiftBreakInstance))
            {
                compressedType = RSEntityTypes.RSCompressedShiftBreak;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSCategorizedStop))
            {
                compressedType = RSEntityTypes.RSCompressedStop;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitCycle))
            {
                compressedType = RSEntityTypes.RSCompressedCycle;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitScrap))
            {
                compressedType = RSEntityTypes.RSCompressedScrap;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitRework))
            {
                compressedType = RSEntityTypes.RSCompressedRework;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSOrderUsage))
            {
                compressedType = RSEntityTypes.RSCompressedOrderUsage;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSArticleUsage))
            {
                compressedType = RSEntityTypes.RSCompressedArticleUsage;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitWorkTime))
            {
                compressedType = RSEntityTypes.RSCompressedProducingUnitWorkTime;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitWorkTimeScrap))
            {
                compressedType = RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitWorkTimeRework))
            {
                compressedType = RSEntityTypes.RSCompressedProducingUnitWorkTimeRework;
                return true;
            }
            if (IsLiveType(item, RSEntityTypes.RSProducingUnitWorkTimeProducedUnit))
            {
                compressedType = RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit;
                return true;
            }
            // Pulse and plain production data both pack into the same compressed type.
            if (IsLiveType(item, RSEntityTypes.RSPulseProductionData) || IsLiveType(item, RSEntityTypes.RSProductionData))
            {
                compressedType = RSEntityTypes.RSCompressedProductionData;
                return true;
            }

            // When nothing matches, compressedType stays Guid.Empty from the initial assignment.
            return false;
        }

        private static bool IsLiveType(IRSProxyItem item, Guid entityTypeId)
        {
            if (item == null || entityTypeId == Guid.Empty)
            {
                return false;
            }

            // This is a cheap direct match on the item's own type or its immediate base before any
            // meta lookup.
            if (item.EntityTypeID == entityTypeId || item.BaseTypeID == entityTypeId)
            {
                return true;
            }

            try
            {
                var metas = item.MetaEntities;
                if (metas == null)
                {
                    return false;
                }

                // The visited set stops cyclic chains. For example, if A's base is B and B's base
                // is A, the second Add of A fails and the loop ends.
                HashSet<Guid> visited = new HashSet<Guid>();
                Guid currentEntityTypeId = item.BaseTypeID;
                while (currentEntityTypeId != Guid.Empty && visited.Add(currentEntityTypeId))
                {
                    RSMetaEntity metaEntity;
                    // A base type missing from MetaEntities ends the walk, so ancestry is only
                    // known as far as the metadata reaches.
                    if (!metas.TryGetValue(currentEntityTypeId, out metaEntity) || metaEntity == null)
                    {
                        break;
                    }

                    // Testing the meta's BaseTypeID as well matches one level ahead of
                    // currentEntityTypeId.
                    if (metaEntity.ID == entityTypeId || metaEntity.BaseTypeID == entityTypeId)
                    {
                        return true;
                    }

                    // A meta entity whose base is empty or equal to itself is the root of the
                    // chain.
                    if (metaEntity.BaseTypeID == Guid.Empty || metaEntity.BaseTypeID == currentEntityTypeId)
                    {
                        break;
                    }

                    currentEntityTypeId = metaEntity.BaseTypeID;
                }
            }
            catch (Exception)
            {
                // Any exception raised while reading the metadata is treated as "not this type"
                // instead of being passed to the caller.
                return false;
            }

            return false;
        }
    }
}
#pragma warning restore CS0618
