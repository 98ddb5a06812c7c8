/*
 * Decides whether two report data items count as equal. The same reference, including two nulls,
 * is equal, and exactly one null is not. Colors then have to match. Payloads are compared by
 * runtime type only, and the grouping, point and numbered field properties have to match one by
 * one.
 */
using System;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public abstract partial class FilterViewModelBase : ReportItemViewModelBase, IFilterViewModel
    {
        public bool AreEqual(ReportDataItem a, ReportDataItem b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            if (((a ?? null) == null && (b ?? null) != null) ||
                ((b ?? null) == null && (a ?? null) != null))
            {
                return false;
            }
            // A null Color on one side and a fully transparent Color (alpha 0) on the other count
            // as equal, so "no color" and "invisible color" are treated alike.
            var isEqual =
                (((a.Color as System.Windows.Media.Color?)?.A == 0) && (b.Color ?? null) == null) ||
                (((b.Color as System.Windows.Media.Color?)?.A == 0) && (a.Color ?? null) == null) ||
                (a.Color == b.Color);
            if (!isEqual)
            {
                return false;
            }
            var af = a.Payload;
            var bf = b.Payload;
            bool res;
            if (af == null && bf == null)
            {
                res = true;
            }
            else
            {
                if (af == null || bf == null)
                {
                    return false;
                }
                // Only the payloads' runtime types are compared, never their values, so boxed ints
                // 1 and 2 count as equal.
                Type aft = af.GetType();
                Type bft = bf.GetType();
                if (aft.IsValueType && bft.IsValueType)
                {
                    if (aft == bft)
                    {
                        res = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if ((aft.IsValueType && !bft.IsValueType) || (bft.IsValueType && !aft.IsValueType))
                {
                    return false;
                }
                else
                {
                    res = aft == bft;
                }
            }
            // Each remaining property is compared with ==, and any single mismatch makes the items
            // unequal.
            return (isEqual && (
                res == true
                && a.IsGrouped == b.IsGrouped && a.GroupCaption == b.GroupCaption && a.GroupEntity == b.GroupEntity
                && a.DataPoint == b.DataPoint && a.DisplayPoint == b.DisplayPoint
                && a.Field1 == b.Field1 && a.Field2 == b.Field2 && a.Field3 == b.Field3
                && a.Field4 == b.Field4 && a.Field5 == b.Field5 && a.Field6 == b.Field6
                && a.Field7 == b.Field7 && a.Field8 == b.Field8 && a.Field9 == b.Field9
                && a.Field10 == b.Field10));
        }
    }
}
