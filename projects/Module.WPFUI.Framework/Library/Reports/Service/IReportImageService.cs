/*
 * Saves images from a report collection, hands image streams and optional Excel files to
 * callbacks, or sends email job collections.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Library.Reports.Service
{
    public interface IReportImageService
    {
        void SaveImagesFromReportCollection(object reportCollection);
        void GetImageStreamsFromReportCollection(object reportCollection, Action<List<RenderedReportImage>> handleStreams, Action<List<RenderedReportExcel>> handleExcelFiles = null);
        void SendEmailJobCollection(object reportEmailJobCollection);
    }
}
