/*
 * Makes sure a list of entity definitions holds one definition for each compressed entity type.
 * EnsureDefinitions adds a stub for each listed type id whose ID is not already in the list, so
 * repeated calls add nothing twice. It does nothing for a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataRepositoryShared.Data;

namespace DataRepositoryShared.Syncronization
{
	public static class CompressedEntityDefinitions
	{
		private static readonly Guid[] CompressedEntityTypeIds = new[]
		{
			RSEntityTypes.RSCompressedStop,
			RSEntityTypes.RSCompressedShiftInstance,
			RSEntityTypes.RSCompressedShiftBreak,
			RSEntityTypes.RSCompressedCycle,
			RSEntityTypes.RSCompressedScrap,
			RSEntityTypes.RSCompressedRework,
			RSEntityTypes.RSCompressedProducingUnitWorkTime,
			RSEntityTypes.RSCompressedOrderUsage,
			RSEntityTypes.RSCompressedArticleUsage,
			RSEntityTypes.RSCompressedWorkTimeCycle,
			RSEntityTypes.RSCompressedProducingUnitWorkTimeScrap,
			RSEntityTypes.RSCompressedProducingUnitWorkTimeRework,
			RSEntityTypes.RSCompressedProducingUnitWorkTimeProducedUnit,
			RSEntityTypes.RSCompressedProductionOrder,
			RSEntityTypes.RSCompressedProductionData
		};

		public static void EnsureDefinitions(List<RSMetaEntity> definitions)
		{
			if (definitions == null)
				return;

			foreach (var typeId in CompressedEntityTypeIds)
			{
				if (definitions.Any(x => x.ID == typeId))
					continue;
				definitions.Add(CreateStub(typeId));
			}
		}

		/// <summary>
		/// Each stub is its own base type and has one non-reference Data column keyed by
		/// RSCompressedEntityData, the same field that CompressedEntityChange uses to store the
		/// snapshot.
		/// </summary>
		private static RSMetaEntity CreateStub(Guid typeId)
		{
			return new RSMetaEntity
			{
				ID = typeId,
				BaseTypeID = typeId,
				Caption = "RSCompressedEntity",
				Columns = new Dictionary<Guid, RSMetaField>
				{
					[RSEntityTypes.RSCompressedEntityData] = new RSMetaField
					{
						ID = RSEntityTypes.RSCompressedEntityData,
						Caption = "Data",
						IsReference = false,
						Order = 0
					}
				}
			};
		}
	}
}
