/*
 * Gives bindings the environment's installation and a Caption-sorted collection of producing-unit
 * items from the environment's model. Both are set once in the constructor, so later changes in
 * the environment are not picked up.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class InstallationInformationViewModel : ViewModelBase
    {
        #region Attributes

        private readonly IEnvironment environment;
        private readonly IUnityContainer container;

        #endregion

        #region PublicProperties

        public IRSProxyItem Installation { get; set; }
        public ObservableCollection<IRSProxyItem> GetMeasurepoints { get; set; } = new ObservableCollection<IRSProxyItem>();

        #endregion

        #region Constructors

        public InstallationInformationViewModel(IUnityContainer container, IEnvironment environment)
            :base(container)
        {
            this.environment = environment;
            this.container = container;

            Installation = this.environment.Installation;
            // The environment field must be assigned first, because the fetch reads
            // environment.Model.
            FetchMeasurepoints();
        }

        #endregion

        #region Private Methods

        private void FetchMeasurepoints()
        {
            // Appends to the existing collection, so bindings keep the same instance; items with
            // captions B, A are added in the order A, B.
            GetMeasurepoints.AddRange(
                environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).OrderBy(x => x.Caption));
        }

        #endregion
    }
}
