/*
 * A wizard step that shows a list of forms and counts as configured once any form item exists in
 * the data model. The constructor clones a view model through CustomViewModelService from two
 * model items fetched by fixed identifiers, and wakes it at once. While the step is awake, every
 * item add, sync, add-sync or removal event reruns the configuration check. This lets the wizard's
 * state follow forms being created or deleted elsewhere.
 */
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using System;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class FormsStepViewModel : WizardStepViewModelBase
    {
        #region Locals //////////////////////////////////////////////////////////////
        private readonly IDataModel model;
        private readonly IEventDispatcher eventDispatcher;


        #endregion


        #region Constructors ////////////////////////////////////////////////////////

        public FormsStepViewModel(IUnityContainer container, IDataModel model, IEventDispatcher eventDispatcher)
            : base(container)
        {
            this.model = model;
            this.eventDispatcher = eventDispatcher;

            // The cloned view model is typed as object, so Wakeup is bound at run time through
            // dynamic and fails then if the clone has no such method.
            FormsListViewModel = container.Resolve<CustomViewModelService>()
                .CloneRSViewModel(model.GetItem(new Guid("238bebeb-cd77-401c-a7ff-2771fe9663b9")), model.GetItem(new Guid("25966ea1-2247-4892-8d75-141c3e352034")));
            ((dynamic)FormsListViewModel).Wakeup();
        }

        #endregion


        #region EventHandlers ////////////////////////////////////////////////

        protected override void WakingUp()
        {
            // GoingToSleep removes the same four event types with the same handler, so any type
            // added here needs a matching removal there.
            eventDispatcher.RegisterBinding(typeof(ItemAddedEvent), ItemsChanged);
            eventDispatcher.RegisterBinding(typeof(ItemSyncedEvent), ItemsChanged);
            eventDispatcher.RegisterBinding(typeof(ItemAddedSyncedEvent), ItemsChanged);
            eventDispatcher.RegisterBinding(typeof(ItemRemovedEvent), ItemsChanged);
        }

        protected override void GoingToSleep()
        {
            eventDispatcher.UnRegisterBinding(typeof(ItemAddedEvent), ItemsChanged);
            eventDispatcher.UnRegisterBinding(typeof(ItemSyncedEvent), ItemsChanged);
            eventDispatcher.UnRegisterBinding(typeof(ItemAddedSyncedEvent), ItemsChanged);
            eventDispatcher.UnRegisterBinding(typeof(ItemRemovedEvent), ItemsChanged);


            base.GoingToSleep();
        }

        /// <summary>
        /// The event payload is ignored; any item change triggers a full recount through
        /// IsConfigured.
        /// </summary>
        void ItemsChanged(object obj)
        {
            ValidateConfiguration();
        }
        #endregion


        #region ViewModel-properties ////////////////////////////////////////////////

        public object FormsListViewModel { get; }
        #endregion


        #region WizardStepViewModelBase-implementation ///////////////////////////////

        public override bool IsConfigured()
        {
            // The step counts as configured only when at least one form exists.
            int count = model.GetItems(RSEntityTypes.RSForm, true).Count;            
            return count > 0;
        }

        #endregion
    }
}
