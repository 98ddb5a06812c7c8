/*
 * Builds a report filter that reduces the source rows for one chosen form to the single row whose
 * form record has the latest completed date. It outputs the chosen field's label, its value as
 * text and that date. Choosing a form rebuilds the field list from the form's layout JSON, and
 * choosing a field runs the filter. SelectedFieldID and SelectedFormField set each other, and the
 * change check in SelectedFormField ends that loop. A stored field ID can only resolve once
 * FormFields exists, so UpdateFormFields resolves it again after each rebuild.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Timers;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class LatestCompletedFormFieldFilterViewModel : FilterViewModelBase
    {
        private IRSProxyItem selectedForm;

        private FormFieldFilterItem selectedFormField;
        private string selectedFieldID;


        public LatestCompletedFormFieldFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            // Only a newly created backend item gets the default 300 by 200 size and is hidden
            // during rendering, so stored settings are not overwritten. The list of forms is read
            // once, here.
            if (HasBackend)
            {
                if (BackendInstance.IsNew)
                {
                    Width = 300;
                    Height = 200;
                    VisibleDuringRendering = false;
                }

            }
            AvailableForms = model.GetItems(DataRepositoryShared.RSEntityTypes.RSForm, true);


        }

        public override string Name
        {
            get { return "Latest completed form field value filter"; }
        }

        [Browsable(false)]
        [FilterSetting]
        public IRSProxyItem SelectedForm
        {
            get { return selectedForm; }
            set
            {
                // Assigning the same form again does nothing, so the field list is not rebuilt
                // needlessly.
                if (selectedForm != value)
                {
                    selectedForm = value;
                    UpdateFormFields();

                    NotifyPropertyChangedGUI("SelectedForm");
                }
            }
        }

        public FormFieldFilterItem SelectedFormField
        {
            get { return selectedFormField; }
            set
            {
                // When the same item is assigned again, the code returns at this check. This is
                // what stops the loop with SelectedFieldID, whose setter assigns the matching item
                // back here.
                if (selectedFormField != value)
                {
                    selectedFormField = value;

                    if (selectedFormField != null)
                    {
                        SelectedFieldID = selectedFormField.FieldID;
                    }
                    else
                    {
                        // Clearing the field stores an empty ID rather than null. The filter still
                        // runs below and then matches no field.
                        SelectedFieldID = string.Empty;
                    }

                    NotifyPropertyChangedGUI("SelectedFormField");

                    ExecuteFilter();
                }

            }
        }

        [Browsable(false)]
        [FilterSetting]
        public string SelectedFieldID
        {
            get { return selectedFieldID; }
            // There is no change check here, so each assignment looks the item up again. The match
            // ignores case. If nothing matches and a field was selected, the nested setter clears
            // this ID to empty.
            set {
                selectedFieldID = value;

                SelectedFormField = this.FormFields?.FirstOrDefault(x=>x.FieldID.ToLower() == selectedFieldID.ToLower());

            }
        }

        private void UpdateFormFields()
        {
            // With no form, the previous FormFields list is kept unchanged.
            if (SelectedForm != null)
            {
                FormFields = new List<FormFieldFilterItem>();

                dynamic json = SelectedForm;

                foreach (var f in json.Jayout.JObject.Fields)
                {
                    // The data type's caption is upper-cased into a language key, so a type
                    // captioned "Text" is looked up as "ENTITY_TEXT".
                    FormFields.Add(new FormFieldFilterItem { FieldID = f.ID.ToString(), FieldName = env.GetKeylessLanguageString(f.Name.ToString()), FieldDataType = env.GetLanguageString("ENTITY_" + model.GetItem((string)f.DataType.ToString()).Caption.ToUpper(), true) });
                }

                NotifyPropertyChanged(() => FormFields);
            }


            // An ID restored before any form was chosen is resolved here, now that the fields
            // exist.
            if (!string.IsNullOrEmpty(SelectedFieldID))
            {
                SelectedFormField = this.FormFields?.FirstOrDefault(x => x.FieldID.ToLower() == selectedFieldID.ToLower());
            }
        }

        [Browsable(false)]
        public IList<IRSProxyItem> AvailableForms { get; private set; }

        [Browsable(false)]
        public IList<FormFieldFilterItem> FormFields { get; private set; }

        protected override void ApplyFilter()
        {
            List<ReportDataItem> resultData = new List<ReportDataItem>();


            // Keeps only rows grouped under the selected form and orders them by the
            // LastCompletedDate of the model item named in each payload's ID. FirstOrDefault then
            // takes the newest, or null if no rows remain.
            ReportDataItem FirstForm = Source.Where(x => x.GroupEntity != null && x.GroupEntity.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSForm && x.GroupEntity == SelectedForm).OrderByDescending(x => ((dynamic)model.GetItem((string)((dynamic)x.Payload).ID.ToString())).LastCompletedDate).FirstOrDefault();

            if (FirstForm != null)
            {


                ReportDataItem resultItem = new ReportDataItem(FirstForm);
                // Field3 carries the completion date that decided which row was chosen.
                resultItem.Field3 = ((dynamic)model.GetItem((string)((dynamic)FirstForm.Payload).ID.ToString())).LastCompletedDate;

                foreach (var field in ((dynamic)resultItem.Payload).Fields)
                {
                    // This comparison is exact and case-sensitive, unlike the case-insensitive
                    // lookup in SelectedFieldID.
                    if (field.FieldID.ToString() == SelectedFieldID)
                    {
                        dynamic form = SelectedForm;

                        foreach (var formField in form.Jayout.JObject.Fields)
                        {
                            // Field1 gets the field's localized label from the form layout rather
                            // than from the answered data.
                            if (formField.ID == field.FieldID)
                            {
                                resultItem.Field1 = env.GetKeylessLanguageString(formField.Name.ToString());
                            }
                        }

                        Guid test;
                        // A single GUID value is shown as the caption of the item it refers to.
                        if (Guid.TryParse(field.Data.ToString(), out test))
                        {
                            resultItem.Field2 = model.GetItem(test)?.Caption;
                        }
                        else
                        {

                            if (field.Data.GetType() == typeof(Newtonsoft.Json.Linq.JArray))
                            {
                                bool first = true;
                                // Each element after the first adds a separator, even when it is
                                // not a GUID. So ["guidA", "x"] yields "CaptionA, ".
                                foreach (var s in field.Data)
                                {
                                    if (!first)
                                    {
                                        resultItem.Field2 += ", ";
                                    }
                                    first = false;
                                    if (Guid.TryParse(s.ToString(), out test))
                                    {
                                        resultItem.Field2 += model.GetItem(test)?.Caption ?? "";
                                    }
                                }
                            }
                            else
                            {
                                //Boolean
                                if (Boolean.TryParse(field.Data.ToString(), out bool result))
                                {
                                    // Boolean values are shown as localized true or false text.
                                    if (result)
                                    {
                                        resultItem.Field2 = env.GetLanguageString("FORMS_TRUE", true);
                                    }
                                    else
                                    {
                                        resultItem.Field2 = env.GetLanguageString("FORMS_FALSE", true);
                                    }
                                }
                                else
                                {
                                    // Any other value is assigned as it stands.
                                    resultItem.Field2 = field.Data;
                                }
                            }
                        }

                    }
                }

                resultData.Add(resultItem);
            }


            // FilteredSource holds at most one row, and it is empty when the form has no matching
            // rows.
            FilteredSource = resultData;
        }
    }
}
