/*
 * Records per-run diagnostics for a data manager's component on a component-instance item linked
 * to the first installation, creating that item if none exists. Statistics are updated and saved
 * only when the item has a Debug property that is true, and the method returns true only then. A
 * missing installation or component, a disabled Debug flag, or any exception (which is logged)
 * yields false.
 */
using System;
using System.Linq;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;
using System.Data.SqlClient;
using System.Windows.Forms;

using Microsoft.Practices.Unity;


using DataRepositoryShared;

namespace Library.Data
{
	public partial class Datarepository : IDataRepository
	{
		private bool UpdateDiagnosticData(IDataManager manager, DateTime startTime, bool error, Exception e, long changeCount)
		{
			try
			{
				IDataModel model = _systemManager.Container.Resolve<IDataModel>();
				var installation = model.GetItems(RSEntityTypes.RSInstallation, true).FirstOrDefault();
				var component = model.GetItem(Guid.Empty, manager.ComponentId, false);

				if (installation != null && component != null)
				{
					DateTime now = RSDateTime.Now;

					dynamic diagItem = model.GetItems(RSEntityTypes.RSComponentInstance, true).FirstOrDefault(x => ((dynamic)x).Component == component);

					#region get/create diagnostics item
					if (diagItem == null)
					{
						diagItem = model.CreateNew(RSEntityTypes.RSComponentInstance);
						diagItem.Installation = installation;
						diagItem.Component = component;
						diagItem.Name = manager.ComponentCaption;
					}
					#endregion

					// Without a true Debug property nothing is written, not even a newly created
					// item.
					if (TypeHelper.PropertyExist(diagItem, "Debug") && diagItem.Debug)
					{
						diagItem.LastRun = now;
						diagItem.LastRunTime = (now - startTime).TotalSeconds;

						// When this flag is set, all counters are zeroed before the current run is
						// added.
						if (_firstUpdateRun)
						{
							diagItem.ChangesSynced = 0;
							diagItem.NumberOfErrors = 0;
							diagItem.NumberOfRuns = 0;
							diagItem.MaxTime = 0;
							diagItem.MeanTime = 0;
							diagItem.MinTime = 0;
						}

						if (error)
						{
							var diag = diagItem;
							diag.NumberOfErrors++;
							// LastStatus true marks a failed run; false marks success.
							diagItem.LastStatus = true;
							diagItem.LastErrorMessage = GetExceptionInformation(e);
						}
						else
						{
							diagItem.LastStatus = false;
						}

						if (diagItem.LastRunTime > diagItem.MaxTime)
						{
							diagItem.MaxTime = diagItem.LastRunTime;
						}

						// Running mean computed before NumberOfRuns is incremented: mean 2.0 over
						// 3 runs plus a 6-second run gives (6+6)/4 = 3.0.
						diagItem.MeanTime = ((diagItem.MeanTime * diagItem.NumberOfRuns) + diagItem.LastRunTime) / (diagItem.NumberOfRuns + 1);
						diagItem.NumberOfRuns++;

						// A MinTime of zero or less counts as unset, so the first run after a
						// reset always sets it.
						if ((diagItem.LastRunTime < diagItem.MinTime) || (diagItem.MinTime <= 0))
						{
							diagItem.MinTime = diagItem.LastRunTime;
						}

						diagItem.ChangesSynced += changeCount;

						model.Save(diagItem);
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				_log.Error("Error in UpdateDiagnosticData x01:", ex, "UpdateDiagnosticData");
			}

			return false;
		}
	}
}
