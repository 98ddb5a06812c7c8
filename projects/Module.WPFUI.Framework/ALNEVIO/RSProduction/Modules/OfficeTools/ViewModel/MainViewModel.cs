using GalaSoft.MvvmLight;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel {

    /// <summary>
    /// Represents the parsed version of a row from the import.
    /// </summary>
    /// <remarks>
    /// Very similar to RawImportData but with validation and conversion on the string values.
    /// </remarks>
    internal class ParsedImportData {
        public IRSProxyItem MeasurePoint { get; set; }
        public bool PlanOnMeasurePoint { get; set; }
        public IRSProxyItem Article { get; set; }
        public string ArticleName { get; set; }
        public IRSProxyItem ArticleType { get; set; }
        /// <summary>
        /// Holds numeric values keyed by the resolved operation item, so a duplicate operation
        /// cannot appear twice.
        /// </summary>
        public Dictionary<IRSProxyItem, double> ArticleOperationSettings { get; set; }
    }

    /// <summary>
    /// Represents a row from the import.
    /// </summary>
    /// <remarks>
    /// Very similar to ParsedImportData but without the validation and conversion on the string values.
    /// </remarks>
    internal class RawImportData {
        /// <summary>
        /// Kept only on the raw row, so the parsed row has no row number of its own.
        /// </summary>
        public int RowNumber { get; set; }
        public string MeasurePoint { get; set; }
        public string PlanOnMeasurePoint { get; set; }
        public string Article { get; set; }
        public string ArticleName { get; set; }
        public string ArticleType { get; set; }
        /// <summary>
        /// Starts as an empty list so cells can be added straight away without a null check; the
        /// raw text is kept in the order it was read from the row.
        /// </summary>
        public List<string> ArticleOperationSettings { get; set; } = new List<string>();
    }

    /// <summary>
    /// ViewModel class for the MainView.
    /// </summary>
    public class MainViewModel : ViewModelBase {
    }
}
