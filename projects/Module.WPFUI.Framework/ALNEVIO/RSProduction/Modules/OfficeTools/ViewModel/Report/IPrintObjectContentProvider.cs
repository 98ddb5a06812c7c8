/*
 * Supplies a printed object's header control plus settable minimum and maximum Y ratios.
 */
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public interface IPrintObjectContentProvider
    {
        UserControl BuildHeaderContent();
        double MinYRatio { get; set; }
        double MaxYRatio { get; set; }
    }
}
