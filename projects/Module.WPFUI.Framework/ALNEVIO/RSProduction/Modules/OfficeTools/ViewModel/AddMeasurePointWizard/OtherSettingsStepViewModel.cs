/*
 * Backs a wizard step that edits a dynamic measure point's category and default production stop
 * threshold. The constructor stores the data model and environment, assigns the measure point,
 * builds a name-sorted list of category choices from environment items fetched by a fixed id, then
 * validates. The property setters write straight through to the measure point and revalidate.
 * IsConfigured decides whether the step is complete.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Settings;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.AddMeasurePointWizard
{
    public class OtherSettingsStepViewModel : WizardStepViewModelBase
    {
        #region Variables

        private readonly IDataModel model;
        private readonly IEnvironment environment;

        #endregion

        #region Properties

        /// <summary>
        /// Filled once in the constructor, sorted by Name, and offered as the category choices.
        /// </summary>
        public ObservableCollection<CategoryType> CategoryTypes { get; set; } = new ObservableCollection<CategoryType>();

        /// <summary>
        /// No local copy is kept: get and set go directly to the measure point, and each set
        /// triggers validation.
        /// </summary>
        public dynamic SelectedCategoryType
        {
            get { return MeasurePoint.MeasurePointCategory; }
            set
            {
                MeasurePoint.MeasurePointCategory = value;
                ValidateConfiguration();
            }
        }

        public dynamic DefaultProductionStopThreshold
        {
            get { return MeasurePoint.DefaultProductionStopThreshold; }
            set
            {
                // Non-positive values are dropped without notice, so setting 0 over a threshold of
                // 5 leaves 5 in place, though validation still runs.
                if (value > 0) MeasurePoint.DefaultProductionStopThreshold = value;
                ValidateConfiguration();
            }
        }

        /// <summary>
        /// Stored as object but exposed as dynamic, so member access on it is resolved at run time;
        /// it must be set before the other properties are read.
        /// </summary>
        private object measurePoint;

        /// <summary>
        /// Gets or sets the measurePoint.
        /// </summary>
        /// <value>The measurePoint.</value>
        public dynamic MeasurePoint
        {
            get { return measurePoint; }
            set
            {
                measurePoint = value;
                NotifyPropertyChanged(nameof(MeasurePoint));
            }
        }

        public string ProductionStopLimit
        {
            // The label is the Name of a model item looked up by fixed id, fetched again on every
            // get.
            get { return ((dynamic)model).GetItem(new Guid("d6d80ecb-3abc-4878-92d1-d90deb3b9cd3")).Name; }
        }

        public string ShowOnlyScheduledStops
        {
            get { return ((dynamic)model).GetItem(new Guid("de7158fe-58cc-4408-a03d-71e47a1385fb")).Name; }
        }

        #endregion

        #region Constructors

        public OtherSettingsStepViewModel(dynamic measurePoint, IUnityContainer container, IDataModel model, IEnvironment environment, IMeasurePointService measurePointService) : base(container)
        {
            this.model = model;
            this.environment = environment;
         
            MeasurePoint = measurePoint;

            IList<IRSProxyItem> measurepointCategories = this.environment.Model.GetItems(new Guid("63a336a8-b71b-481b-b844-df7c053f3e22"), true);

            List<CategoryType> categories = new List<CategoryType>();

            // The blank choice is added only when no category is set yet; its empty Name sorts it
            // to the top.
            if (measurePoint.MeasurePointCategory == null)
            {
                categories.Add(new CategoryType { Name = "", Category = null });
            }

            foreach (IRSProxyItem category in measurepointCategories)
            {
                CategoryType type = new CategoryType();

                type.Category = category;

                if (((dynamic)category).ProductionType != null && ((dynamic)category).ProductionType.Name != null)
                {
                    // A category with production type "Line" and caption "Packing" gets the name
                    // "Line/Packing".
                    type.Name = ((dynamic)category).ProductionType.Name + "/" + category.Caption;
                }
                else
                {
                    type.Name = category.Caption;
                }


                categories.Add(type);
            }

            //Fix order and add all to collection
            this.CategoryTypes.AddRange(categories.OrderBy(x => x.Name));

            ValidateConfiguration();
        }

        #endregion

        public override bool IsConfigured()
        {
            // The step counts as configured only with a category set and a threshold above zero.
            if (MeasurePoint.MeasurePointCategory == null || MeasurePoint.DefaultProductionStopThreshold <= 0)
            {
                return false;
            }

            return true;
        }

    }
}
