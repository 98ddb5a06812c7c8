/*
 * Seeds a default set of scrap reasons when none exist yet. It first creates and saves one
 * RSScrapReasonSchedule entity as a default folder, then looks up five existing entities by fixed
 * ids. It then creates three RSScrapReason entities, each linked to that folder and to two of the
 * looked-up entities, and saves each one.
 */
using System;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Controls;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class MeasurePointsStepViewModel : WizardStepViewModelBase
    {
		private void CreateDefaultScrapReasons()
        {
			// Seeding happens only when this query returns an empty sequence, so once any scrap
			// reason exists, later calls create nothing.
			if (!model.GetItems(DataRepositoryShared.RSEntityTypes.RSScrapReason, true).Any())
			{
				dynamic defaultGroup = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSScrapReasonSchedule);
				defaultGroup.Name = "Default folder";
				defaultGroup.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#0b0930");

				// The folder is saved before the reasons below add it to their ScrapReasonSchedule
				// collections.
				model.Save(defaultGroup);

				// These lookups feed LossReasonCategory and ResponsibleTeam below, and one result
				// can be shared by several reasons.
				var tonerScrapReasonSchedule = model.GetItem(new Guid("38910800-be30-4fc1-91d7-ad324454f1ca"));
				var maintenanceScrapReasonSchedule = model.GetItem(new Guid("d45ed599-c7fa-4ebc-b212-8849b5704df9"));
				var foldingScrapReasonSchedule = model.GetItem(new Guid("af838d90-0a86-40c6-90d5-308f7898138b"));
				var changeoverScrapReasonSchedule = model.GetItem(new Guid("a24a63cb-4d36-4e18-be43-a85ed1d5b490"));
				var otherScrapReasonSchedule = model.GetItem(new Guid("3e605451-3531-4761-926e-d6143eb725a7"));

				dynamic material = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSScrapReason);
				// ReasonName holds one text per culture, written as culture|text, with '§' between
				// the entries.
				material.ReasonName = "en-EN|Material§sv-SE|Material";
				material.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#F94144");
				// The SortOrder values 0, 10 and 100 put Material first, Changeover second and
				// Other last.
				material.SortOrder = 0;
				material.ScrapReasonSchedule.Add(defaultGroup);
				material.LossReasonCategory = tonerScrapReasonSchedule;
				material.ResponsibleTeam = foldingScrapReasonSchedule;

				model.Save(material);

				dynamic changeover = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSScrapReason);
				changeover.ReasonName = "en-EN|Changeover§sv-SE|Omställning";
				changeover.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#F8961E");
				changeover.SortOrder = 10;
				changeover.ScrapReasonSchedule.Add(defaultGroup);
				changeover.LossReasonCategory = maintenanceScrapReasonSchedule;
				changeover.ResponsibleTeam = changeoverScrapReasonSchedule;

				model.Save(changeover);

				dynamic other = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSScrapReason);
				other.ReasonName = "en-EN|Other§sv-SE|Annan orsak";
				other.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString("#F94144");
				other.SortOrder = 100;
				// Other is the only default reason that sets ForceComment to true.
				other.ForceComment = true;
				other.ScrapReasonSchedule.Add(defaultGroup);
				other.LossReasonCategory = tonerScrapReasonSchedule;
				other.ResponsibleTeam = otherScrapReasonSchedule;

				model.Save(other);
			}
		}
    }    
}
