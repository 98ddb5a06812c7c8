using System;
using System.IO;

namespace Library.Reports.Service
{
    /// <summary>
    /// Holds a rendered report as an image stream together with its name and GUID.
    /// </summary>
    public class RenderedReportImage
    {
        public RenderedReportImage(Stream imageStream, string name, Guid id)
        {
            // The stream is stored as passed, not copied or rewound, and never disposed here, so
            // the caller keeps ownership and must keep it open while the report is used.
            ImageStream = imageStream;
            Name = name;
            ID = id;
        }

        /// <summary>
        /// Property to return the created image stream.
        /// </summary>
        public Stream ImageStream { get; set; }

        /// <summary>
        /// Property to return the report name.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Property to return the report GUID.
        /// </summary>
        public Guid ID { get; set; }
    }

    /// <summary>
    /// Spreadsheet counterpart of RenderedReportImage, with the same stream ownership rules.
    /// </summary>
    public class RenderedReportExcel
    {
        public RenderedReportExcel(Stream excelStream, string name, Guid id)
        {
            ExcelStream = excelStream;
            Name = name;
            ID = id;
        }

        /// <summary>
        /// Property to return the created Excel stream.
        /// </summary>
        public Stream ExcelStream { get; set; }

        /// <summary>
        /// Property to return the report name.
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Property to return the report GUID.
        /// </summary>
        public Guid ID { get; set; }
    }
}
