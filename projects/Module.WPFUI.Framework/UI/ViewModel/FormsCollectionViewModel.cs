/*
 * Keeps a list of open forms and a selected form for each producing unit, and shows the selected
 * unit's list to the view. The constructor makes one FormsCollection per producing unit, taken
 * from the terminal's ProducingUnits when it has them and from the model otherwise. It then loads
 * uncompleted form data, oldest first, into the collection of the item named inside each record's
 * JSON. AddForm, RemoveForm and the form-selected command all go through OpenForm, which sleeps
 * the current selection before waking the new form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;

namespace Module.WPFUI.Framework.UI.ViewModel
{
    public class FormsCollectionViewModel : ViewModelBase
    {
        private readonly ILog log;
        private readonly IUnityContainer container;
        private readonly IEnvironment environment;

        /// <summary>
        /// Set true in WakingUp and false in GoingToSleep; while false, AddForm switches to and
        /// opens each added form itself.
        /// </summary>
        public bool Active { get; set; }
        public RelayCommand<FormUI> FormSelectedCommand { get; }

        IRSProxyItem selectedProducingUnit;
        public IRSProxyItem SelectedProducingUnit
        {
            get
            {
                return (selectedProducingUnit);
            }
            set
            {
                selectedProducingUnit = value;
                // Forms is raised first so the view reloads the new unit's list; SelectedFormUI is
                // raised again only when that unit already remembers a selection.
                NotifyPropertyChanged("Forms");
                if(value is not null && FormsCollections.ContainsKey(value) && FormsCollections[value].SelectedFormUI is not null)
                    SelectedFormUI = FormsCollections[value].SelectedFormUI;
            }
        }
        /// <summary>
        /// The selection lives in the current unit's FormsCollection, so each unit keeps its own; a
        /// null or unknown SelectedProducingUnit makes the dictionary lookup throw.
        /// </summary>
        public FormUI SelectedFormUI
        {
            get
            {
                return (FormsCollections[SelectedProducingUnit].SelectedFormUI);
            }
            private set
            {
                FormsCollections[SelectedProducingUnit].SelectedFormUI = value;
                NotifyPropertyChanged("SelectedFormUI");
            }
        }
        public ObservableCollection<FormUI> Forms
        {
            get
            {
                // A fresh copy is returned on each read, so changes to FormsUIs reach the view
                // only when Forms is raised again, which UpdateUI does.
                return (new ObservableCollection<FormUI>(FormsCollections[SelectedProducingUnit].FormsUIs));
            }
        }
        public Dictionary<IRSProxyItem, FormsCollection> FormsCollections { get; set; } = new Dictionary<IRSProxyItem, FormsCollection>();

        public FormsCollectionViewModel(
            IUnityContainer container, ILog log, IEnvironment environment): base(container)
        {
            this.log = log;
            this.container = container;
            this.environment = environment;

            FormSelectedCommand = new RelayCommand<FormUI>(FormSelected);

            // Initialize forms collections for each producing unit
            if (TypeHelper.PropertyExists(environment.Terminal, "ProducingUnits"))
                 foreach (var producingUnit in environment.Terminal.ProducingUnits)
                    FormsCollections.Add(producingUnit, new FormsCollection());
            else    
                foreach (dynamic producingUnit in environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true))
                    FormsCollections.Add(producingUnit, new FormsCollection());

            // Null when no producing units were found.
            SelectedProducingUnit = FormsCollections.FirstOrDefault().Key;

            // Only records with no LastCompletedDate, in LastCreateDate order, so older forms come
            // first in each list.
            foreach (var x in environment.Model.GetItems(RSEntityTypes.RSFormData, true).Cast<dynamic>().Where(x => x.LastCompletedDate == null).OrderBy(x => x.LastCreateDate))
            {
                try
                {
                    // Get Form Type
                    dynamic formDataFields = JObject.Parse(x.Value);
                    // Data of the first field with the fixed FieldID, or null when none matches;
                    // new Guid(null) then throws, and the catch logs it and skips the record.
                    string formTypeID = ((JArray)formDataFields.Fields).Where(x =>
                        x.Value<string>("FieldID") == "bc72487f-6310-462c-9095-f63eca76ce99").
                            Select(x => x.Value<string>("Data")).FirstOrDefault();
                    // Type Of FormData Object
                    dynamic formDataObject = environment.Model.GetItem(new Guid(formTypeID));

                    // The looked-up item is used as the key, so it must itself be one of the
                    // producing units.
                    if (formDataObject != null && FormsCollections.ContainsKey(formDataObject))
                    {
                        FormsCollection formsCollection = FormsCollections[formDataObject];
                        
                        // If specified; we should autoclose the form after some time
                        if (TypeHelper.PropertyExists(formDataObject, "FormsDisplayTime") &&
                                formDataObject.FormsDisplayTime != null && formDataObject.FormsDisplayTime != 0)
                            formsCollection.FormsDisplayTime = formDataObject.FormsDisplayTime;
                        // Should we have this form
                        if (formDataObject != null && x.LastCreateDate > DateTime.Now.AddDays(-formsCollection.FormsDisplayTime))
                        {
                            // Kept only if created within the last FormsDisplayTime days: with 3,
                            // a form created 4 days ago is skipped. A nonzero FormsDisplayTime
                            // found above stays on the collection for later records. No FormVM is
                            // set here.
                            formsCollection.FormsUIs.Add(new FormUI { FormData = x, FormID = formDataFields.FormID.Value, ProducingUnit = formDataObject });
                        }
                    }
                }
                catch(Exception ex)
                {
                    // A failing record is logged and the loop goes on with the next one.
                    log.Error("Error adding formData", ex, "FormsCollectionViewModel");
                }

                // Raised after every record, including failed ones.
                UpdateUI();
            }
        }
        private void UpdateUI()
        {
            NotifyPropertyChanged("Forms");
        }
        /// <summary>
        /// A FormUI loaded in the constructor has no FormVM, so sleeping it throws; that exception
        /// is logged here rather than passed on.
        /// </summary>
        private void CloseSelectedForm()
        {
            try
            {
                if (FormsCollections[SelectedProducingUnit].SelectedFormUI != null)
                    FormsCollections[SelectedProducingUnit].SelectedFormUI.FormVM.Sleep();
            }
            catch (Exception ex)
            {
                log.Error("Failed to get Form to sleep.", ex, "CloseSelectedForm");
            }
        }

        /// <summary>
        /// producingUnit must be a key of FormsCollections. When inactive, the old unit's selection
        /// is slept before switching units, since OpenForm's own sleep acts on the new unit's
        /// selection.
        /// </summary>
        public void AddForm(dynamic formVM, IRSProxyItem producingUnit)
        {
            FormUI formUi = new FormUI { FormVM = formVM, FormData = formVM.FormData, ProducingUnit = producingUnit };
            FormsCollections[producingUnit].FormsUIs.Add(formUi);

            if (this.Active == false)
            {
                CloseSelectedForm();
                SelectedProducingUnit = producingUnit;
                OpenForm(formUi);
            }

            UpdateUI();
        }
        /// <summary>
        /// Looks only in the selected unit and matches FormVM by reference. The form before the
        /// removed one opens next: removing index 2 of 4 opens the new index 1; removing index 0
        /// opens index 0. An item not found gives -1, clamped to 0.
        /// </summary>
        public void RemoveForm(IRSProxyItem formVM)
        {
            FormUI removedItem = FormsCollections[SelectedProducingUnit].FormsUIs.FirstOrDefault(x => x.FormVM == formVM);
            int removedItemIndex = Math.Max(FormsCollections[SelectedProducingUnit].FormsUIs.IndexOf(removedItem) - 1, 0);

            FormsCollections[SelectedProducingUnit].FormsUIs.Remove(removedItem);

            if (FormsCollections[SelectedProducingUnit].FormsUIs.Count > 0)
            {
                UpdateUI();

                OpenForm(FormsCollections[SelectedProducingUnit].FormsUIs.ElementAtOrDefault(removedItemIndex));
            }
            else
            {
                // With the list empty, the popup window is closed, if a PopupService is set.
                PopupService?.CloseWindow();
            }
        }

        /// <summary>
        /// The old form must be slept before the selection is replaced, because CloseSelectedForm
        /// reads the current selection. A null formUI makes Wakeup throw, which is logged.
        /// </summary>
        private void OpenForm(FormUI formUI)
        {
            // Go to sleep the CURRENT PU Collection form
            CloseSelectedForm();

            // Set the newly selected form to the new PU Collection
            SelectedFormUI = formUI;

            try
            {
                SelectedFormUI.FormVM.Wakeup();
            }
            catch (Exception ex)
            {
                log.Error("Failed to get form to wakeup.", ex, "FormsCollectionViewModel");
            }

            UpdateUI();
        }

        private void FormSelected(FormUI obj)
        {
            OpenForm(obj);
        }

        protected override void GoingToSleep()
        {
            this.Active = false;

            base.GoingToSleep();
        }

        /// <summary>
        /// Reopens the unit's remembered selection, or its first form; an empty unit passes null to
        /// OpenForm.
        /// </summary>
        protected override void WakingUp()
        {
            this.Active = true;

            if (FormsCollections[SelectedProducingUnit].SelectedFormUI == null)
                OpenForm(FormsCollections[SelectedProducingUnit].FormsUIs.FirstOrDefault());
            else
                OpenForm(FormsCollections[SelectedProducingUnit].SelectedFormUI);

            base.WakingUp();
        }
    }
}
