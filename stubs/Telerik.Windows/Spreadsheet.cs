// Stand-in for Telerik's spreadsheet document model (Telerik.Windows.Documents.Spreadsheet): a workbook
// of named worksheets and the XLSX provider that the grid export calls. No XLSX is written here: Export
// reports that the format is not available.
using System;
using System.Collections.Generic;
using System.IO;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Worksheet
    {
        public string Name { get; set; }
    }

    public class Workbook
    {
        private readonly List<Worksheet> worksheets = new List<Worksheet>();
        public IList<Worksheet> Worksheets { get { return worksheets; } }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    using Telerik.Windows.Documents.Spreadsheet.Model;

    public class XlsxFormatProvider
    {
        public void Export(Workbook workbook, Stream output)
        {
            throw new NotSupportedException("XLSX export is not available in this build.");
        }
    }
}
