/*
 * Declares plain data holders for a print job: a page area, an element's settings history, a
 * container with the report, parameter, orientation, view model, visual and copy count, and a
 * wrapper that bundles these with page content. None contain logic or validation, so every
 * property keeps its type default (zero or null) until a caller sets it.
 */
using System;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;

namespace Library.Reports.Service
{
    public class PageArea
    {
        public double OriginHeight { get; set; }
        public double OriginWidth { get; set; }
        public double ExtentWidth { get; set; }
        public double ExtentHeight { get; set; }
    }

    public class HandledPrintContainer
    {
        public PrintSettingHistory PrintSettingHistory { get; set; }

        public PrintObject PrintObject { get; set; }
        public FrameworkElement FrameworkElement { get; set; }
        public PageContent PageContent { get; set; }
        public PrintContainer PrintContainer { get; set; }
    }

    /// <summary>
    /// Sizes, parent and grid row and column here are plain settable values with no link to any
    /// live element.
    /// </summary>
    public class PrintSettingHistory
    {
        public double OldWidth { get; set; }
        public double OldHeight { get; set; }

        public DependencyObject OldParent { get; set; }

        public int OldRow { get; set; }
        public int OldColumn { get; set; }
    }

    public class PrintContainer
    {
        public Object Report { get; set; }
        public Object Parameter { get; set; }
        /// <summary>
        /// Left unset, this holds the System.Printing default, PageOrientation.Unknown.
        /// </summary>
        public PageOrientation PageOrientation { get; set; }
        public GridReportViewModel ViewModel { get; set; }
        public FrameworkElement PrintVisual { get; set; }

        public PrintObject PrintObject { get; set; }

        /// <summary>
        /// Defaults to 0 when unset, and no range is enforced here.
        /// </summary>
        public int NumberOfCopies { get; set; }

        public PrintSettingHistory PrintSettingHistory { get; set; }
    }
}
