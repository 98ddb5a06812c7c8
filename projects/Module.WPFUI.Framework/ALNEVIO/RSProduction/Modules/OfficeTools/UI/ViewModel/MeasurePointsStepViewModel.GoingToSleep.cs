/*
 * Turns the measure points collected by the wizard step into saved model entities when the step is
 * left. Default stop reasons, scrap reasons, IO settings and menu settings are set up first. Then
 * each named container either gets a new pulse-producing unit with its own configuration entity,
 * or keeps the one it already has. Each configuration's footer menu is brought in line with the
 * container's OEE and Act flags, both entities are saved, and new points also get an initial stop.
 * The base class's GoingToSleep runs only after all containers are handled.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel {
    using System;
    using System.Collections.Generic;
    using DataRepositoryShared;
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using System.Linq;
    using ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard.MeasurePoint;

    public partial class MeasurePointsStepViewModel : WizardStepViewModelBase {
        protected override void GoingToSleep() {
            CreateDefaultStopReasons();
            CreateDefaultScrapReasons();
            // ioSettings may be null, and then no gateway inputs are created for new points.
            dynamic ioSettings = CreateDefaultIOSettings();
            CreateDefaultMenuSettings();

            // The time is read once before the loop, so the initial stops of all new points end at
            // the same instant.
            DateTime now = DateTime.Now;
            foreach (MeasurePointContainer oMeasurePointContainer in MeasurePointContainers) {
                // A container with a null or empty name is skipped entirely, so nothing is
                // created, changed or saved for it.
                if (!string.IsNullOrEmpty(oMeasurePointContainer.Name)) {
                    dynamic newOP = null;
                    // This is captured before MeasurePoint is assigned below, because after that
                    // assignment the null check can no longer tell new points from existing ones.
                    bool isNewMeasurePoint = oMeasurePointContainer.MeasurePoint == null;

                    if (oMeasurePointContainer.MeasurePoint == null) {
                        oMeasurePointContainer.MeasurePoint = model.CreateNew(RSEntityTypes.RSPulseProducingUnit);
                        // FirstOrDefault takes the first section returned, and Section stays null
                        // if there is none.
                        oMeasurePointContainer.MeasurePoint.Section = model.GetItems(RSEntityTypes.RSSection, true).FirstOrDefault();
                        oMeasurePointContainer.MeasurePoint.NoScheduleStopReason = noProductionReason;
                        oMeasurePointContainer.MeasurePoint.NoActiveWorkTimeStopReason = noWorkTimeReason;
                        oMeasurePointContainer.MeasurePoint.SetupStopReason = setupReason;
                        oMeasurePointContainer.MeasurePoint.Theme = oMeasurePointContainer.Theme;

                        // Only new points get cycle signal stop handling disabled here; existing
                        // points keep their current value.
                        oMeasurePointContainer.MeasurePoint.DisableCycleSignalStopHandling = true;

                        // The configuration entity's type is given by this Guid rather than by an
                        // RSEntityTypes member.
                        newOP = model.CreateNew(new Guid("2b272050-8533-4178-9d73-d4cd920a1247"));
                        newOP.Name = oMeasurePointContainer.Name;
                        newOP.StopReasonSchedule = model.GetItems(RSEntityTypes.RSStopReasonSchedule, true).FirstOrDefault();
                        newOP.ScrapReasonSchedule = model.GetItems(RSEntityTypes.RSScrapReasonSchedule, true).FirstOrDefault();

                        newOP.DefaultQuantityManualProduction = 1;

                        newOP.EnableSearchOnOrderManager = true;
                        newOP.MaxConcurrentOrders = 1;

                        newOP.Period1 = 60;
                        newOP.Period2 = 480;
                        newOP.Period3 = 1440;
                        newOP.HeaderField1 = model.GetItem(RSInstances.HeaderFieldShift);
                        newOP.HeaderField2 = model.GetItem(RSInstances.HeaderFieldShiftOEE);
                        newOP.ShowOnlyScheduledStops = true;
                        oMeasurePointContainer.MeasurePoint.ProducingUnitConfiguration = newOP;

                        // The configuration is saved here and saved again below, after the footer
                        // menu changes.
                        model.Save(newOP);

                        // Each new point gets two gateway inputs, whose names GetInputName builds
                        // from cycleSignalDefaultName and onOffSignalDefaultName together with the
                        // container name.
                        if (ioSettings != null) {
                            dynamic newIO = environment.Model.CreateNew(RSEntityTypes.RSWebServiceIoGatewayInput);
                            newIO.Name = GetInputName(cycleSignalDefaultName, oMeasurePointContainer.Name);
                            newIO.Gateway = ioSettings;
                            environment.Model.Save(newIO);

                            newIO = environment.Model.CreateNew(RSEntityTypes.RSWebServiceIoGatewayInput);
                            newIO.Name = GetInputName(onOffSignalDefaultName, oMeasurePointContainer.Name);
                            newIO.Gateway = ioSettings;
                            environment.Model.Save(newIO);
                        }
                    }

                    // For an existing point this is the configuration it already had, so the menu
                    // rules below apply to new and existing points alike.
                    newOP = oMeasurePointContainer.MeasurePoint.ProducingUnitConfiguration;

                    // The Contains checks keep the footer free of duplicates if the step is left
                    // more than once; in the else branch they limit removal to items actually
                    // present.
                    if (oMeasurePointContainer.IsOEEMeasurePoint) {
                        if (!newOP.FooterMenuItems.Contains(model.GetItem (RSInstances.OPMenuStops))) {
                            newOP.FooterMenuItems.Add(model.GetItem(RSInstances.OPMenuStops));
                        }
                        
                        if (!newOP.FooterMenuItems.Contains(model.GetItem (RSInstances.OPMenuLatestStops))) {
                            newOP.FooterMenuItems.Add(model.GetItem(RSInstances.OPMenuLatestStops));
                        }
                        // The start page, login page and ShowInReports are only set when the OEE
                        // flag is on, and they are not reset when it is off.
                        newOP.StartPageMenuItem = model.GetItem(RSInstances.OPMenuStops);
                        newOP.OperatorLoginPageMenuItem = model.GetItem(RSInstances.OPMenuOperators);
                        oMeasurePointContainer.MeasurePoint.ShowInReports = true;
                    } else {
                        if (newOP.FooterMenuItems.Contains(model.GetItem(RSInstances.OPMenuStops))) {
                            newOP.FooterMenuItems.Remove(model.GetItem(RSInstances.OPMenuStops));
                        }
                        if (newOP.FooterMenuItems.Contains(model.GetItem(RSInstances.OPMenuLatestStops))) {
                            newOP.FooterMenuItems.Remove(model.GetItem(RSInstances.OPMenuLatestStops));
                        }
                    }

                    if (oMeasurePointContainer.IsActMeasurePoint) {
                        if (!newOP.FooterMenuItems.Contains(model.GetItem(RSInstances.OPMenuForms))) {
                            newOP.FooterMenuItems.Add(model.GetItem(RSInstances.OPMenuForms));
                        }

                        // For example, IsActMeasurePoint true with IsOEEMeasurePoint false adds
                        // Forms, removes Stops and LatestStops, and sets HideFromReports to true.
                        if (!oMeasurePointContainer.IsOEEMeasurePoint) {
                            oMeasurePointContainer.MeasurePoint.HideFromReports = true;
                        }
                    } else {
                        if (newOP.FooterMenuItems.Contains(model.GetItem(RSInstances.OPMenuForms))) {
                            newOP.FooterMenuItems.Remove(model.GetItem(RSInstances.OPMenuForms));
                        }
                    }

                    // The name is copied on every pass, so renaming a container also renames its
                    // existing point.
                    oMeasurePointContainer.MeasurePoint.Name = oMeasurePointContainer.Name;
                    model.Save(oMeasurePointContainer.MeasurePoint);
                    model.Save(newOP);
                    // Every newly created point gets a one-minute initial stop ending at now;
                    // points that already existed get none.
                    if (isNewMeasurePoint) {
                        dynamic newStop = model.CreateNew(RSEntityTypes.RSCategorizedStop);
                        newStop.IntervalStart = now.AddMinutes(-1);
                        newStop.IntervalEnd = now;
                        newStop.ProducingUnit = oMeasurePointContainer.MeasurePoint;
                        model.Save(newStop);
                    }
                }
            }
            
            // This call comes only after every container has been saved.
            base.GoingToSleep();
        }
    }
}
