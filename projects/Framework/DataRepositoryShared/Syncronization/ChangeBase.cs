/*
 * Describes one synchronized change: the entity instance, type and field it touches, its new and
 * old values, an optional whole new entity, and flags and dates that track its save and send
 * progress. Value accepts only null, a string or a List<Guid>. Any other value throws
 * ArgumentException, so callers must convert values before they assign them.
 */
using DataRepositoryShared.Data;
using Library.DataRepositoryShared.Syncronization.Changes;
using System;
using System.Collections.Generic;

namespace DataRepositoryShared.Syncronization

{
	public class ChangeBase
	{
		object _value;
		object _oldValue;

		public Guid SourceClientID { get; set; }
		public Guid Id { get; set; }
		public Guid FieldID { get; set; }
		public Guid EntityInstanceID { get; set; }
		public Guid EntityTypeID { get; set; }
		public Guid Source { get; set; }
		public DateTime ChangeDate { get; set; }


		public object OldValue
		{
			get
			{
				return _oldValue;
			}
			set
			{
				_oldValue = value;
				// The flag records that an old value was assigned, so a null that was set on
				// purpose can be told apart from one that was never set.
				OldValueSet = true;
			}
		}

		public bool OldValueSet { get; set; }

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				// Null is stored as is and skips the type check.
				if (value == null)
				{
					_value = null;
					return;
				}

				if (value is string ||
					value is List<Guid>
					)
					_value = value;
				else
				{
					// ERROR IN CHANGING VALUE
					throw new ArgumentException("Value must be either be of type string or List<Guid>");
				}
			}
		}


		public List<Guid> NotSyncedClients { get; set; }

		public RSEntity NewEntity { get; set; }
		public bool EndPointChange { get; set; }
		public ReferenceChangeMode Mode { get; set; }
		public Guid ReferenceID { get; set; }
		public bool Pending { get; set; }
		public DateTime SavedToModelDate { get; set; }
		public bool SentToServer { get; set; }
		public DateTime SentToServerDate { get; set; }
		public bool SaveError { get; set; }
		public DateTime LastSaveAttempt { get; set; }
		public string ErrorMessage { get; set; }

		/// <summary>
		/// Indicates whether the change has been saved to the local database
		/// </summary>
		public bool Saved { get; set; }

		/// <summary>
		/// The date when the change was saved to the local database
		/// </summary>
		public DateTime SavedDate { get; set; }
	}
}
