/*
 * Defines page kinds and the menu entry that opens a page. PageType gives several names to the
 * same value, so code that compares values cannot tell those names apart. PageMenuItem adds to
 * MenuItem the page's IDs, data source query, URL, view kind, XAML content and parameters.
 */
using System;
using System.Collections.Generic;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using System.Linq;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.UI.Model
{
    /// <summary>
    /// Many members share a value, for example View, GridView and Grid are all 1, and Reports,
    /// ReportView and ReportPageView are all 11. Enum.ToString on a shared value may return any of
    /// its names, and a switch cannot list two names with the same value.
    /// </summary>
    public enum PageType
    {
        // the names the office tools pages are opened under
        Reports = 11,
        View = 1,
        ExternalView = 14,
        SimpleXaml = 4,
        ReportView = 11,
        WorkflowEditorView = 6,
        InteractiveScriptingView = 13,
        Thumbnail = 8,
        SimpleXamlDocumentView = 12,
        XAML = 12,
        Module = 10,
        PartsManagerView = 15,
        CustomDialogView = 16,
        PdfAttachementView = 17,
        GridView = 1,
        ExceptionView = 2,
        EditView = 3,
        SimpleXamlReportView = 4,
        MessageView = 5,
        WorkFlowEditorView = 6,
        DiagnosticsView = 7,
        ThumbnailView = 8,
        EntityModelView = 9,
        ViewModel = 10,
        ReportPageView = 11,
        XamlView = 12,
        InteractiveConsole = 13,
        ExternalPageView = 14,
        PartsManager = 15,
        ShowDetails = 16,
        PDFViewer = 17,
        // the page kinds the page icons are chosen by
        Edit = EditView,
        Grid = GridView,
        WebPage = ExternalPageView,
        /// <summary>
        /// Values 18 to 22 belong only to these names, so they do not collide with the page values
        /// above.
        /// </summary>
        Settings = 18,
        List = 19,
        Informative = 20,
        Chart = 21,
        HTML = 22,
    }

    public class PageMenuItem : MenuItem
    {
        public Guid MenuID { get; set; }
        public IQueryable<RSEntity> DataContext { get; set; }
        public string URL { get; set; }
        public PageType ViewType { get; set; }
        public RSXAMLString ViewContent { get; set; }
        public Guid ID { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public Dictionary<string,object> Parameters{ get; set; }
        
    }
}
