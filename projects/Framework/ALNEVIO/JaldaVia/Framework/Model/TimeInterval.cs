/*
 * Holds a date range with nullable bounds, a linked-object list left null until assigned, and a
 * public original-object field.
 */
using System;
using System.Collections.Generic;

namespace ALNEVIO.JaldaVia.Framework.Model
{
	public class TimeInterval
	{
		public TimeInterval()
		{
		}

		public DateTime? EndDate { get; set; }

		public IList<object> LinkedData { get; set; }

		public DateTime? StartDate { get; set; }

		public object OriginalObject;
	}
}
