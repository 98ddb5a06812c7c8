/*
 * Two attributes that tag a member with a column index, one marking a caption column and one
 * marking an expression column.
 */
using System;

namespace ALNEVIO.RSProduction.OfficeTools.Model
{
	public class IsCaptionAttribute : Attribute
	{
		public IsCaptionAttribute(int columnIndex)
		{
			this.ColumnIndex = columnIndex;
		}

		public int ColumnIndex { get; set; }
	}

	public class IsExpressionAttribute : Attribute
	{
		public IsExpressionAttribute(int columnIndex)
		{
			this.ColumnIndex = columnIndex;
		}

		public int ColumnIndex { get; set; }
	}
}
