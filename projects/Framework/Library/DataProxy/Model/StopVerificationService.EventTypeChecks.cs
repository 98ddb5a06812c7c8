namespace Library.DataProxy.Model
{
	using Library.Logic;
	using System;

	public partial class StopVerificationService
	{
		#region private Methods ...

		/// <summary>
		/// Checks to see if the stop already has its reason calculated and set.
		/// </summary>
		private static Boolean IsCategorizedStop(ProductionEvent ev)
		{
			// A null Item counts as not categorized; ev itself is dereferenced, so a null event
			// throws.
			return (ev.Item != null) && (ev.Item.EntityTypeID == global::DataRepositoryShared.RSEntityTypes.RSCategorizedStop);
		}

		/// <summary>
		/// Checks to see if the events are the same type of event.
		/// </summary>
		private static Boolean IsSameType(ProductionEvent ev1, ProductionEvent ev2)
		{
			// Events with no Item never match, even when both Items are null.
			return (ev1.Item != null) && (ev2.Item != null) && (ev1.Item.EntityTypeID == ev2.Item.EntityTypeID);
		}

		#endregion
	}
}
