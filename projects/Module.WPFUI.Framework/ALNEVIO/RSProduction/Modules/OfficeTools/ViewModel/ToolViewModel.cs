/*
 * Holds the office tools page's state: a CompensateTime flag, commands to export the local data
 * model to a file and to switch UI layouts, and three page objects looked up in the data model.
 * ExportModel asks for a target path, then hands it with metadata to the container-resolved
 * DataManager on a background task. SwitchUI picks the opposite layout from the module's current
 * main view model.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.UI.Data;
using Microsoft.Practices.Unity;
using Microsoft.Win32;
using System;
using DataRepositoryShared.Syncronization;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using System.IO;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel;

public class ToolViewModel : ViewModelBase
{
	private ILocalDataStore settings;

	private DataManager dataManager;

	private IUnityContainer container;

	private readonly IDataModel model;

	public ToolViewModel(IUnityContainer container, ILocalDataStore settings, IDataModel model)
		: base(container)
	{
		this.container = container;
		this.settings = settings;
		this.model = model;
		// Resolved once here and shared by every export the command starts.
		dataManager = container.Resolve<DataManager>();
		// Exports include this flag in their metadata unless the view clears it.
		CompensateTime = true;
		ExportModel = new RelayCommand(delegate
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = "Local models | *.rsp";
			saveFileDialog.DefaultExt = "rsp";
			string localDataDirectory = this.settings.GetLocalDataDirectory();
			// Created first so the dialog opens in a folder that exists.
			if (!Directory.Exists(localDataDirectory))
			{
				Directory.CreateDirectory(localDataDirectory);
			}
			saveFileDialog.InitialDirectory = localDataDirectory;
			// The name combines the stored installation ID and a 14-digit local timestamp, so
			// repeated exports of one installation sort by time.
			saveFileDialog.FileName = "Installation-" + this.settings.StoredInstallationID.ToString() + "-" + DateTime.Now.ToString("yyyyMMddHHmmss");
			bool? flag = saveFileDialog.ShowDialog();
			// ShowDialog returns false or null when cancelled; only an explicit true starts an
			// export.
			if (flag.HasValue && flag == true)
			{
				// The export runs off the UI thread, so the command returns before the file is
				// written; a failure is reported to the user back on the UI thread.
				Task.Factory.StartNew(delegate
				{
					// CompensateTime is read when the task runs, not when the dialog closes.
					dataManager.ExportModelToFile(saveFileDialog.FileName, new LocalDbMetaData
					{
						CreateDate = RSDateTime.Now,
						CompensateTime = CompensateTime
					});
				}).ContinueWith(delegate(Task t)
				{
					if (t.IsFaulted)
					{
						System.Windows.MessageBox.Show("Export failed: " + t.Exception.GetBaseException().Message, "Export", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
			}
		});
		SwitchUI = new RelayCommand(delegate
		{
			IOfficeToolsModule officeToolsModule = this.container.Resolve<IOfficeToolsModule>();
			// A TabbedWindowManager main view model marks the modern layout, so the command
			// switches to classic; any other switches to modern.
			if (officeToolsModule.MainViewModel is TabbedWindowManager)
			{
				officeToolsModule.SwitchToClassicUI();
			}
			else
			{
				officeToolsModule.SwitchToModernUI();
			}
		});
	}

	public bool CompensateTime { get; set; }

	public RelayCommand ExportModel { get; set; }

	public RelayCommand SwitchUI { get; set; }

	/// <summary>
	/// GetItem is bound at run time through dynamic, so a model type without it throws when the
	/// property is read.
	/// </summary>
	public object ClientOverviewPage => ((dynamic)model).GetItem(new Guid("1e640dd3-85f4-4975-b631-22e338ad51ca"));

	public object CommanderPage => ((dynamic)model).GetItem(new Guid("9189d659-9acd-4873-8e22-2fd1f8abd8e9"));

	public object ThirdPartyLicensesPage => ((dynamic)model).GetItem(new Guid("6ce1cd0c-b641-41b5-ad33-936ac7dba916"));
}
