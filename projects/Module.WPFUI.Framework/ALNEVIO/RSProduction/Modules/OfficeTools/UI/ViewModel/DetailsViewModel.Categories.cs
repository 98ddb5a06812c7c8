/*
 * Builds the sorted list of tab names for the details view, using either the selected view setting
 * or the item's column metadata, and closes the popup window. InitializeCategories rebuilds
 * _categories from scratch on each call. Empty tab or category names become "1General", and a
 * comments tab controlled by configuration is appended at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls.GridView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        private void CloseWindow()
        {
            if (PopupService != null)
            {
                PopupService.CloseWindow();
                // Dispose runs only after a popup service exists and has closed the window;
                // without one, neither step happens.
                Dispose();
            }
        }

        private void InitializeCategories(IRSProxyItem item)
        {
            _categories.Clear();
            if (item.MetaEntity == null || item.MetaEntity.Columns == null || item.MetaEntity.Columns.Count == 0)
            {
                _categories.Add("1General");
            }
            else if (UseViewSetting)
            {
                // Only field settings that have both a definition and a tab are counted. Tabs are
                // made distinct before empty names are mapped to "1General".
                foreach (var category in ((RSReferenceCollectionBase)((dynamic)SelectedViewSetting).FieldSettings).Where(x => ((dynamic)x).FieldDefinition != null && ((dynamic)x).Tab != null).Select(x => ((dynamic)x).Tab).Distinct().ToList())
                {
                    if (category == "")
                        _categories.Add("1General");
                    else _categories.Add(category);
                }
                _categories = (from x in _categories
                               orderby x
                               select x).ToList();
            }
            else
            {
                List<string> categories = item.MetaEntity.Columns.Where(x => x.Value.Category != null && x.Value.AutoGenerateField).Select(x => x.Value.Category).Distinct().ToList();
                // A column with no category adds the general tab even when its AutoGenerateField
                // is false.
                if (item.MetaEntity.Columns.Where(x => x.Value.Category == null).Any()) _categories.Add("1General");
                foreach (var category in categories)
                {
                    if (category == "")
                        _categories.Add("1General");
                    else _categories.Add(category);
                }

                // Distinct drops the second "1General" when both a null and an empty category
                // occur.
                _categories = (from x in _categories.Distinct()
                               orderby x
                               select x).ToList();
            }

            bool showCommentTab = true;
            // TryParse overwrites the initial true, so a missing or unparseable value hides the
            // tab. Adding it after sorting keeps it last.
            if ((Boolean.TryParse(_environment.GetConfigValue(null, "SHOW_COMMENT_TAB"), out showCommentTab)) && showCommentTab)
                _categories.Add("_Comments");
        }
    }
}
