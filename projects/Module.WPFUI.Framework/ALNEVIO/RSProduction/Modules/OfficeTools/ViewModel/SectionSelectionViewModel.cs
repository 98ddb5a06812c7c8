/*
 * Lets the user pick a section from the data model's RSSection items and reports the choice. The
 * constructor loads the items, and the Sections setter keeps only root sections, those without a
 * ParentSection. Setting SelectedSection notifies both the selection and its computed path and
 * raises SectionChanged.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class SectionSelectionViewModel : ViewModelBase
    {
        public SectionSelectionViewModel(IUnityContainer container, IDataModel model)
            : base(container)
        {
            // Goes through the Sections setter, which applies the root-only filter.
            this.Sections = model.GetItems(RSEntityTypes.RSSection, true).ToList().Cast<object>();
        }

        public dynamic Sections
        {
            get { return sections; }
            set
            {
                if (value != null)
                {
                    sections = (value as IEnumerable<dynamic>).Where(p => p.ParentSection == null).ToList();
                }
                else
                {
                    sections = null;
                }

                this.NotifyPropertyChanged(() => this.Sections);
            }
        }

        public dynamic SelectedSection
        {
            get { return selectedSection; }
            set
            {
                // Notifies and raises SectionChanged on every assignment, even when the same
                // section is set again.
                selectedSection = value;
                this.NotifyPropertyChanged(() => this.SelectedSection);
                this.NotifyPropertyChanged(() => this.SelectedSectionPathName);
                if (SectionChanged != null)
                    SectionChanged(this, new EventArgs());

            }
        }

        public string SelectedSectionPathName
        {
            get
            {
                if (selectedSection == null)
                    return null;

                string path = selectedSection.Name;

                var section = selectedSection;
                // Walks up the ParentSection chain, prefixing each ancestor's name: a section C
                // under B under A yields "A - B - C".
                while ((section = section.ParentSection) != null)
                {
                    path = section.Name + " - " + path;
                }

                return path;
            }
        }

        private dynamic sections;
        private dynamic selectedSection;

        public event EventHandler SectionChanged;
    }
}
