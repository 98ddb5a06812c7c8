/*
 * Seeds a data model with a starter set of stop reasons when it has none. It looks up responsible
 * teams and loss reason categories by fixed Guids. It then saves one default folder and saves nine
 * stop reasons linked to that folder, each with a color, sort order, category and team. The
 * changeover and no production reasons are kept in the class fields setupReason and
 * noProductionReason, so the other parts of the partial class can use them after this runs.
 */
using GalaSoft.MvvmLight.Command;
using NPOI.SS.Formula;
using NPOI.SS.Formula.Functions;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Media;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.Window;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class MeasurePointsStepViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.WizardStepViewModelBase
    {
        /// <summary>
        /// Runs only once per model. Every object is created through the model and saved one at a
        /// time, so each save stands on its own and none of them waits for a commit at the end.
        /// </summary>
        private void CreateDefaultStopReasons()
        {
            // The guard runs on the result of GetItems, and nothing is created if that returns any
            // item. A second call after a successful run does nothing, and setupReason and
            // noProductionReason keep whatever values they already had.
            if (model.GetItems(DataRepositoryShared.RSEntityTypes.RSStopReason, true).Any() == false)
            {
                //Get existing responsible teams
                dynamic materialResponsibleTeam = model.GetItem(new Guid("af838d90-0a86-40c6-90d5-308f7898138b"));
                // Each lookup uses a fixed Guid, so these items must already be in the model. The
                // results are dynamic, so a missing property or a wrong type shows up only at run
                // time, when it is first set below.
                dynamic setupResponsibleTeam = model.GetItem(new Guid("a24a63cb-4d36-4e18-be43-a85ed1d5b490"));
                dynamic otherResponsibleTeam = model.GetItem(new Guid("3e605451-3531-4761-926e-d6143eb725a7"));
                dynamic maintenanceResponsibleTeam = model.GetItem(new Guid("87e3cdec-fd83-4047-a538-61c6827aba6c"));
                dynamic planningResponsibleTeam = model.GetItem(new Guid("00171326-af69-409a-b696-50b557b7ba0d"));

                //Get existing loss reason categories
                dynamic changeoverLossReasonCategoryItem = model.GetItem(new Guid("cc5d6a5b-b35c-46c8-967b-e70ef7038a34"));
                dynamic plannedStopLossReasonCategoryItem = model.GetItem(new Guid("edb50250-5998-4216-a178-852258c628a4"));
                model.GetItem(new Guid("559699eb-4ba2-46c6-8c19-15dc6ba21cd6"));
                // These category items are shared by the reasons below. Unplanned stop goes on
                // breakdown, material, unplanned maintenance, personnel and other. Planned stop
                // goes on meeting, planned maintenance and no production.
                dynamic unplannedStopLossReasonCategoryItem = model.GetItem(new Guid("0882920d-bb5b-43b1-b913-9c0eb06623b3"));

                //Create standard folder
                dynamic stopReasonTimeSchedule = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReasonSchedule);
                stopReasonTimeSchedule.Name = "Default folder";
                // ColorConverter parses the hex string into a boxed object, so it has to be cast
                // to Color. A string it cannot parse throws, and that stops seeding partway
                // through.
                stopReasonTimeSchedule.Color = (Color)ColorConverter.ConvertFromString("#0b0930");
                // The folder is saved before any reason adds it to its StopReasonSchedule
                // collection, so each reason points to an item that has already been stored.
                model.Save(stopReasonTimeSchedule);

                //Create machine breakdown
                dynamic reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                // ReasonName holds several translations in one string: pairs of culture and text
                // joined by '|', with each pair separated by '§'. Here that gives an English and a
                // Swedish name.
                reason.ReasonName = "en-EN|Machine breakdown§sv-SE|Maskinfel";
                // Only machine breakdown, material and personnel get an interrupt reason category,
                // each from a fixed RSInstances item. The other reasons leave
                // InterruptReasonCategories empty.
                reason.InterruptReasonCategories.Add(model.GetItem(DataRepositoryShared.RSInstances.InterruptReasonCategoryMachine));
                reason.Color = (Color)ColorConverter.ConvertFromString("#FA690F");
                // Sort orders go up in steps of ten (0, 10, 20 and so on), which leaves room to
                // put reasons in between. Other is set to 100 so it sorts last.
                reason.SortOrder = 0;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = unplannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = maintenanceResponsibleTeam;
                model.Save(reason);

                //Create setup
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Changeover§sv-SE|Omställning";
                reason.Color = (Color)ColorConverter.ConvertFromString("#FCA122");
                reason.SortOrder = 10;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = changeoverLossReasonCategoryItem;
                reason.ResponsibleTeam = setupResponsibleTeam;
                model.Save(reason);
                // The saved changeover reason is kept in a class field, so other code in the class
                // can find it without a new lookup.
                setupReason = reason;

                //Create material
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Material§sv-SE|Material";
                reason.InterruptReasonCategories.Add(model.GetItem(DataRepositoryShared.RSInstances.InterruptReasonCategoryMaterial));
                reason.Color = (Color)ColorConverter.ConvertFromString("#F2B202");
                reason.SortOrder = 20;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = unplannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = materialResponsibleTeam;
                model.Save(reason);

                //Create meeting
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Meeting/Training§sv-SE|Möte/Utbildning";
                reason.Color = (Color)ColorConverter.ConvertFromString("#63DA1A");
                reason.SortOrder = 30;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = plannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = setupResponsibleTeam;
                model.Save(reason);

                //Create unplanned maintenance
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Unplanned Maintenance§sv-SE|Oplanerat Underhåll";
                reason.Color = (Color)ColorConverter.ConvertFromString("#6BC482");
                reason.SortOrder = 40;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = unplannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = maintenanceResponsibleTeam;
                model.Save(reason);

                //Create planned maintenance
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Planned Maintenance§sv-SE|Planerat Underhåll";
                reason.Color = (Color)ColorConverter.ConvertFromString("#6BC482");
                // Planned maintenance has the same color and SortOrder 40 as unplanned
                // maintenance. Their relative order therefore depends on how the consumer breaks
                // ties.
                reason.SortOrder = 40;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = plannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = maintenanceResponsibleTeam;
                model.Save(reason);

                //Create personell
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Personell§sv-SE|Personalbrist";
                reason.InterruptReasonCategories.Add(model.GetItem(DataRepositoryShared.RSInstances.InterruptReasonCategoryHuman));
                reason.Color = (Color)ColorConverter.ConvertFromString("#13AB82");
                reason.SortOrder = 50;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = unplannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = setupResponsibleTeam;
                model.Save(reason);

                //Create No production
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|No planned production§sv-SE|Ingen planerad produktion";
                reason.Color = (Color)ColorConverter.ConvertFromString("#8A91D1");
                reason.SortOrder = 60;
                // ExcludeFromSchedule is set only on this reason, which marks time with no planned
                // production. The reason is still added to the default folder on the next line.
                reason.ExcludeFromSchedule = true;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = plannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = planningResponsibleTeam;
                model.Save(reason);
                // Kept for the same reason as setupReason: other members of the class use the
                // saved no production reason through this field.
                noProductionReason = reason;

                //Add unclassified item
                reason = model.CreateNew(DataRepositoryShared.RSEntityTypes.RSStopReason);
                reason.ReasonName = "en-EN|Other§sv-SE|Annan orsak";
                reason.Color = (Color)ColorConverter.ConvertFromString("#185FA2");
                reason.SortOrder = 100;
                // ForceComment is set only on the catch-all reason, so picking Other requires a
                // comment to explain it.
                reason.ForceComment = true;
                reason.StopReasonSchedule.Add(stopReasonTimeSchedule);
                reason.LossReasonCategory = unplannedStopLossReasonCategoryItem;
                reason.ResponsibleTeam = otherResponsibleTeam;
                // This is the last save. If an earlier step throws, the items saved before it stay
                // in the model. The guard then skips the whole method on later calls, because stop
                // reasons already exist.
                model.Save(reason);
            }
        }
    }
}
