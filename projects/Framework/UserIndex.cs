/*
 * Gathers an installation's usage figures into one keyed dictionary and writes them as time-series
 * points to InfluxDB. GetAllIndexData calls each metric method and adds the producing-unit count
 * and the pairs from BeyondOEE and DataHealth. SendDataToInflux takes that dictionary and turns
 * each value into a number tagged with the installation id. Both rely on the environment given to
 * the constructor.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;


namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
    {

		IEnvironment environment;
		HashSet<Guid> excludedUsers;
		public UserIndex(IEnvironment environment)
		{
			this.environment = environment;
			// A fixed set of user ids, built once per instance.
			this.excludedUsers = new HashSet<Guid>{
				new Guid("0b413a15-1dce-4e48-8cbb-108102c632d5"),
				new Guid("c0cbd63b-de03-49a1-a2e1-a63f03f0c7dd"),
				new Guid("b94ceaa0-918c-4f3d-852a-ce35f9250f6b"),
				new Guid("091b3f37-fb70-43b1-9ab2-eee1f401e79d")
			};
		}

		public Dictionary<string, dynamic> GetAllIndexData()
		{
			// Dictionary.Add throws on a repeated key, so every metric name here and in the merged
			// pairs below must be distinct.
			var allData = new Dictionary<string, dynamic>();
			allData.Add("UniqueEmailRecipients", UniqueEmailRecipients());
			allData.Add("UsersLookingAtReports", UsersLookingAtReports());
			allData.Add("RegularlyUsedReports", RegularlyUsedReports());
			allData.Add("InfoScreens", InfoScreens());
			allData.Add("SavedReports", SavedReports());
			allData.Add("AutoEmails", AutoEmails());
			allData.Add("AutoPrintOuts", AutoPrintOuts());
			allData.Add("OfficeToolsUniqueActiveUsers", OfficeToolsUniqueActiveUsers());
			allData.Add("OfficeToolsAllUsers", OfficeToolsAllUsers());
			allData.Add("OfficeToolsActivity", OfficeToolsActivity());
			allData.Add("OperatorToolsActivity", OperatorToolsActivity());
			allData.Add("TotalScheduledTime", TotalScheduledTime());
			allData.Add("ActivatedFeatures", ActivatedFeatures());
			allData.Add("IoTDevicesCollectingData", IoTDevicesCollectingData());
			allData.Add("HasCustomAdaptation", HasCustomAdaptation());
			allData.Add("HasCustomIntegration", HasCustomIntegration());
			allData.Add("ActiveMeasurepoints__OfLicenseMax", ActiveMeasurepoints__OfLicenseMax());
			allData.Add("ActiveScreens_OfLicenseMax", ActiveScreens_OfLicenseMax());
			allData.Add("PotentialOfFullFactory", PotentialOfFullFactory());
			// Counts producing units whose HideFromReports flag is false; for example, 5 units
			// with 2 hidden gives 3.
			allData.Add("TotalProducingUnits", environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).Cast<dynamic>().Where(x => !x.HideFromReports).Count());
			foreach (var pair in BeyondOEE())
			{
				// Null values become empty strings, which SendDataToInflux later sends as 0.
				allData.Add(pair.Key, pair.Value ?? "");
			}
			foreach (var pair in DataHealth())
			{
				allData.Add(pair.Key, pair.Value);
			}
			return allData;
		}

		public void SendDataToInflux(Dictionary<string, dynamic> userIndexData)
		{
			var influxDBTimeSeriesService = new InfluxDBTimeSeriesService("https://westeurope-1.azure.cloud2.influxdata.com", "YOUR_INFLUXDB_TOKEN", "RSProductionUsageIndex", "usage@company.example");
			// One timestamp is shared, so every point from one call lines up at the same instant.
			DateTime timeStamp = DateTime.Now;
			foreach (var value in userIndexData)
			{
				if (value.Value is bool)
				{
					// True is sent as 1 and false as 0, with the text form kept as an extra tag.
					influxDBTimeSeriesService.AddValue(timeStamp, value.Value ? 1 : 0, value.Key, "installation", environment.Installation.InstallationID.ToString(), "bool", value.Value.ToString());
				}
				else if (value.Value is string)
				{
					// Only presence is sent: a non-empty string gives 1 and null or empty gives 0.
					influxDBTimeSeriesService.AddValue(timeStamp, string.IsNullOrEmpty(value.Value) ? 0 : 1, value.Key, "installation", environment.Installation.InstallationID.ToString());
				}
				else
				{
					// Any other value must convert to double at runtime, so a null here throws.
					influxDBTimeSeriesService.AddValue(timeStamp, (double)value.Value, value.Key, "installation", environment.Installation.InstallationID.ToString());
				}
			}
		}
	}
}
