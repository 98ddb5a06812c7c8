/*
 * Keeps a shared, synchronized collection of report data items and, in server processes only,
 * disposes the ones that have lived too long. The static constructor runs on the first use of the
 * class. It creates the collection and, on a server, starts a background loop that runs until the
 * environment reports shutdown. Each pass disposes items older than 15 minutes, logs the counts,
 * and then sleeps for one minute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    /// <summary>
    /// will make sure we clean up any datafields that for some reason is not disposed
    /// </summary>
    public static class ReportDataItemCleaner
    {
        /// <summary>
        /// Only items added here are ever swept; the synchronized collection locks each add and
        /// remove.
        /// </summary>
        public static  System.Collections.Generic.SynchronizedCollection<ReportDataItem> ReportDataItems;


        static ReportDataItemCleaner()
        {
            ReportDataItems = new System.Collections.Generic.SynchronizedCollection<ReportDataItem>();
            // Outside a server the collection is still created, but nothing ever disposes its
            // items.
            if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.IsServer)
            {

                Task.Run(() =>
                {
                    while (!ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.ShuttingDown)
                    {
                        try
                        {
                            // ToList takes a snapshot so that disposal does not run over the live
                            // collection; an item created 16 minutes ago is picked up now, while
                            // one at 14 minutes waits for a later pass.
                            var oldReports = ReportDataItems.Where(x => (DateTime.Now - x.CreateDate) > TimeSpan.FromMinutes(15)).ToList();
                            if (oldReports.Count() > 0)
                            {
                                ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Information($"{oldReports.Count()} report data items have been living for more than 15 minutes. We will try to dispose them", "ReportRenderService");
                            }


                            foreach (var oldReport in oldReports)
                            {
                                // A failure on one item is logged and the loop moves to the next
                                // item, so one bad item cannot block the rest.
                                try
                                {
                                    oldReport.Dispose();
                                }
                                catch (Exception)
                                {
                                    ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Failed disposing old report data item", "ReportRenderService");
                                }
                            }
                            ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Information($"{ReportDataItems.Count} report data items currently existing", "ReportRenderService");
                        }
                        catch (Exception)
                        {
                            // Any other failure in a pass is logged and the loop keeps going, so
                            // the sweep itself never stops on an exception.
                            ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Error("Failed fetching old reportdataitems", "ReportRenderService");
                        }
                        // Holds a thread-pool thread for a minute between passes, and a shutdown
                        // is noticed only when the next pass begins.
                        Thread.Sleep(TimeSpan.FromMinutes(1));
                    }


                });

            }
        }
    }
}
