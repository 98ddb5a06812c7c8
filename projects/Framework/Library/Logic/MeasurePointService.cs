/*
 * Decides whether a producing unit is an OEE or an Act measure point by checking whether certain
 * menu items from the data model appear in its configured footer or main menus. Both checks go
 * through HasMenu.
 */
using System;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;

namespace Library.Logic
{
    public class MeasurePointService : IMeasurePointService
    {
        private readonly IDataModel model;
        public MeasurePointService(IDataModel model)
        {
            this.model = model;
        }
        public bool GetIsOEEMeasurePoint(dynamic producingUnit)
        {
            // The manual stop registration lookup runs only when the stops menu is not found.
            return  HasMenu(producingUnit, model.GetItem(RSInstances.OPMenuStops)) || HasMenu(producingUnit, model.GetItem(RSInstances.OPMenuManualStopRegistration));
        }
        public bool GetIsActMeasurePoint(dynamic producingUnit)
        {
            return HasMenu(producingUnit, model.GetItem(RSInstances.OPMenuForms));
        }
        public bool HasMenu(dynamic producingUnit, dynamic menu)
        {
            // A unit without configuration has no menus to search, so it yields false.
            if(producingUnit.ProducingUnitConfiguration != null)
            {
                // The footer menu is searched before the main menu.
                if ((bool)(producingUnit.ProducingUnitConfiguration.FooterMenuItems.Contains(menu)))
                    return true;
                else if ((bool)(producingUnit.ProducingUnitConfiguration.MainMenuItems.Contains(menu)))
                    return true;
            }
            return false;
        }
    }
}
