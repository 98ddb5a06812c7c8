/*
 * Defines data-contract models for items made of ID-keyed columns and references, plus a
 * collection that converts to and from a UTF-8 XML string with DataContractSerializer. Serialize
 * and DeSerialize build their serializers from the same known-type list, so both sides agree on
 * which concrete types may appear where a member is typed more loosely. Each item type has a Clone
 * that copies its scalar fields and rebuilds its column and reference lists from the children's
 * own Clone methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.Runtime.Serialization;

namespace ALNEVIO.RSProduction.OfficeTools.Model
{
	[DataContract]
	public class RSItemCollection
	{
		[DataMember]
		public IEnumerable<RSItem> Items { get; set; }

		public string Serialize()
		{
			// Known types are passed because values declared as object, such as
			// RSColumn.DataValue, cannot be resolved from the declared type alone.
			DataContractSerializer serializer = new DataContractSerializer(this.GetType(), GetKnownTypes());
			MemoryStream memoryStream = new MemoryStream();
			serializer.WriteObject(memoryStream, this);
			// GetBuffer returns the whole backing array, which can be longer than what was
			// written, so only the bytes up to Position, the end of the write, are decoded.
			return Encoding.UTF8.GetString(memoryStream.GetBuffer(), 0, (Int32)memoryStream.Position);
		}

		private static List<Type> GetKnownTypes()
		{
			// Writing and reading both use this list, so a type added here can appear under an
			// object-typed member in either direction.
			return new List<Type> { typeof(System.Windows.Media.Color), typeof(DataRepositoryShared.RSHTMLString) };
		}

		public static RSItemCollection DeSerialize(string serialized)
		{
			if (serialized == null)
			{
				throw new ArgumentNullException("serialized");
			}

			DataContractSerializer serializer = new DataContractSerializer(typeof(RSItemCollection), GetKnownTypes());
			MemoryStream memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(serialized));
			// The as cast yields null rather than throwing if the object read is not an
			// RSItemCollection.
			return serializer.ReadObject(memoryStream) as RSItemCollection;
		}
	}

	[DataContract]
	public class RSItem
	{
		[DataMember]
		public Guid BaseTypeID { get; set; }

		[DataMember]
		public Guid EntityTypeID { get; set; }
		
		[DataMember]
		public bool IsChanged { get; set; }

		[DataMember]
		public DateTime LastUpdate { get; set; }

		[DataMember]
		public long ID { get; set; }

		[DataMember]
		public List<RSColumn> Columns { get; set; }

		[DataMember]
		public List<RSReference> References { get; set; }

		[DataMember]
		public long SecurityID { get; set; }

		[DataMember]
		public Boolean Disabled { get; set; }

		public RSItem Clone()
		{
			var retval = new RSItem()
			{
				BaseTypeID = this.BaseTypeID,
				EntityTypeID = this.EntityTypeID,
				ID = this.ID,
				IsChanged = this.IsChanged,
				LastUpdate = this.LastUpdate,
				SecurityID = this.SecurityID,
				Disabled = this.Disabled
			};

			retval.Columns = new List<RSColumn>();
			retval.References = new List<RSReference>();

			// The foreach throws if Columns or References is null on the source, so both lists
			// must be set before cloning.
			foreach (RSColumn col in Columns)
			{
				retval.Columns.Add(col.Clone());
			}

			foreach (RSReference ref_ in References)
			{
				retval.References.Add( ref_.Clone());
			}

			return retval;
		}
	}

	[DataContract]
	public class RSColumn
	{
		[DataMember]
		public object DataValue { get; set; }

		[DataMember]
		public long ID { get; set; }

		public RSColumn Clone()
		{
			// DataValue is copied as a reference, so a mutable object value stays shared between
			// the original and the clone.
			return new RSColumn()
			{
				DataValue = this.DataValue,
				ID = this.ID
			};
		}
	}

	[DataContract]
	public class RSReference
	{
		[DataMember]
		public String Caption { get; set; }

		[DataMember]
		public Guid ReferenceDataType { get; set; }

		[DataMember]
		public List<Int64> ReferenceRSItemID { get; set; }

		[DataMember]
		public Int64 ID { get; set; }

		public RSReference Clone()
		{
			// ReferenceRSItemID copies the list reference, so the original and the clone share one
			// ID list and a change through either is seen by both.
			return new RSReference()
			{
				Caption = this.Caption,
				ReferenceDataType = this.ReferenceDataType,
				ReferenceRSItemID = this.ReferenceRSItemID,
				ID = this.ID
			};
		}
	}

	public class RSMetaItem
	{
		[DataMember]
		public Int64 RSItemTypeID { get; set; }

		[DataMember]
		public String Image { get; set; }

		[DataMember]
		public String Color { get; set; }

		[DataMember]
		public Guid BaseTypeID { get; set; }

		[DataMember]
		public Guid EntityTypeID { get; set; }
		
		[DataMember]
		public bool IsChanged { get; set; }

		[DataMember]
		public DateTime LastUpdate { get; set; }

		[DataMember]
		public long ID { get; set; }

		[DataMember]
		public List<RSMetaColumn> Columns { get; set; }

		[DataMember]
		public List<RSMetaReference> References { get; set; }

		[DataMember]
		public long SecurityID { get; set; }

		[DataMember]
		public Boolean Disabled { get; set; }

		public RSMetaItem Clone()
		{
			var retval = new RSMetaItem()
			{
				Color = this.Color,
				Image = this.Image,
				RSItemTypeID = this.RSItemTypeID,
				BaseTypeID = this.BaseTypeID,
				EntityTypeID = this.EntityTypeID,
				ID = this.ID,
				IsChanged = this.IsChanged,
				LastUpdate = this.LastUpdate,
				SecurityID = this.SecurityID,
				Disabled = this.Disabled
			};

			retval.Columns = new List<RSMetaColumn>();
			// As in RSItem.Clone, a null Columns or References list on the source makes these
			// loops throw.
			foreach (RSMetaColumn col in Columns)
			{
				retval.Columns.Add(col.Clone());
			}

			retval.References = new List<RSMetaReference>();
			foreach (RSMetaReference col in References)
			{
				retval.References.Add(col.Clone());
			}

			return retval;
		}
	}
}
