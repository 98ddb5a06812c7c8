/*
 * Pairs a named printable object with two double values, all assigned through properties after
 * construction.
 */
using ALNEVIO.JaldaVia.Framework.Data.Model;

namespace ALNEVIO.JaldaVia.Framework.Model
{
	public class PrintObject
	{
		public string PrintName { get; set; }
		public object PrintableObject { get; set; }
		public double YRatio { get; set; }
		public double Leaway { get; set; }

		public PrintObject()
		{
		}
	}
}
