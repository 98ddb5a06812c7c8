/*
 * Exposes settings text and an editor view, and loads settings onto report items, returning a
 * bool.
 */
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Layout
{
    public interface ILayout
    {
        string Settings { get; }
        bool LoadLayout(string settings, List<ReportItemViewModelBase> items);
        object EditorView { get; }
    }
}
