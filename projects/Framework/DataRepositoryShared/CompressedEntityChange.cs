/*
 * Packs a compressed entity's snapshot string into sync changes and reads it back out.
 * CreateChange builds a ChangeBase whose new RSEntity has one field, RSCompressedEntityData,
 * holding the snapshot, with the delete flag stored as Disabled. TryGetSnapshot reverses this: it
 * first resolves the type id from the change or its new entity, then reads the snapshot from the
 * new entity or from a plain field change on a snapshot field.
 */
using System;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;

namespace DataRepositoryShared
{
	/// <summary>
	/// Helper methods for CompressedEntity changes so sync can transport the snapshot.
	/// </summary>
	public static class CompressedEntityChange
	{
		public static RSEntity CreateNewEntity(Guid id, Guid compressedEntityTypeId, string snapshot, bool disabled)
		{
			return new RSEntity
			{
				Id = id,
				EntityTypeId = compressedEntityTypeId,
				Disabled = disabled,
				FieldData = new System.Collections.Generic.Dictionary<Guid, RSField>
				{
					[RSEntityTypes.RSCompressedEntityData] = new RSField
					{
						FieldDefinitionId = RSEntityTypes.RSCompressedEntityData,
						DataValue = snapshot ?? string.Empty
					}
				}
			};
		}

		public static string GetSnapshot(RSEntity entity)
		{
			if ((entity != null) && (entity.FieldData != null) && entity.FieldData.TryGetValue(RSEntityTypes.RSCompressedEntityData, out var field))
			{
				// A non-string value is turned into text with ToString, and a null value gives an
				// empty string, so callers never get null.
				return field.DataValue as string ?? field.DataValue?.ToString() ?? string.Empty;
			}
			return string.Empty;
		}

		public static Guid GetEntityTypeId(ChangeBase change)
		{
			if (change == null)
				return Guid.Empty;
			// The change's own type id wins, and the new entity's type id is only a fallback.
			if ((change.EntityTypeID != Guid.Empty))
				return change.EntityTypeID;
			if ((change.NewEntity != null) && (change.NewEntity.EntityTypeId != Guid.Empty))
				return change.NewEntity.EntityTypeId;
			return Guid.Empty;
		}

		public static bool TryGetSnapshot(ChangeBase change, out string snapshot, out bool isDelete)
		{
			snapshot = null;
			isDelete = false;
			if ((change == null) || !RSEntityTypes.IsCompressedEntityType(GetEntityTypeId(change)))
				return false;

			if (change.NewEntity != null)
			{
				snapshot = GetSnapshot(change.NewEntity);
				isDelete = change.NewEntity.Disabled;
				// A disabled entity counts as a delete and succeeds even with an empty snapshot.
				return isDelete || !string.IsNullOrEmpty(snapshot);
			}

			if (RSEntityTypes.IsCompressedSnapshotField(change.FieldID))
			{
				// A non-string Value, such as a Guid list, leaves snapshot null, so the method
				// returns false.
				snapshot = change.Value as string;
				isDelete = (change.FieldID == RSEntityTypes.RSCompressedEntityDelete);
			}

			return !string.IsNullOrEmpty(snapshot);
		}

		public static ChangeBase CreateChange(Guid entityInstanceId, Guid compressedEntityTypeId, string snapshot, bool isDelete)
		{
			return new ChangeBase
			{
				Id = Guid.NewGuid(),
				EntityInstanceID = entityInstanceId,
				EntityTypeID = compressedEntityTypeId,
				NewEntity = CreateNewEntity(entityInstanceId, compressedEntityTypeId, snapshot, isDelete),
				Mode = ReferenceChangeMode.NoReference
			};
		}
	}
}
