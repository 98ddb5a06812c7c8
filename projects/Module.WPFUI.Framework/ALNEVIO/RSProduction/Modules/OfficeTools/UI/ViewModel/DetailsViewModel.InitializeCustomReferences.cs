/*
 * Rebuilds the details view's list of side references by merging custom reference entries and page
 * entries into one list ordered by sort number. Page entries become page view models captioned
 * through the localization service, falling back to the raw page caption. Reference entries are
 * matched against the current item's reference collections and become grid view models resolved
 * from the container, and a failure building one grid is logged without stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public partial class DetailsViewModel : ViewModelBase, IDetailsViewModel
    {
        #region Private methods

        /// <summary>
        /// Initializes the references.
        /// </summary>
        private void InitializeCustomReferences()
        {
            // Clearing first makes each call rebuild the list instead of appending duplicates.
            _references.Clear();
            //Get and prepare references
            var references = CurrentItem.GetReferenceCollections().OrderBy(x=>GetTranslatedCaption(_currentItem.MetaEntity, x)).ToList();

            //Collection columns and pages should be maintained as one collection.
            var leftLinkObject = CustomReferences.Select((dynamic x) => new LeftLinkObject() {Item = x, SortNumber = x.Sortnumber}).ToList();
            // Pages are flagged with IsPage so the single loop below can tell the two kinds apart
            // after they are sorted together.
            leftLinkObject.AddRange(Pages.Select((dynamic x) => new LeftLinkObject() { Item = x, SortNumber = x.Sortnumber, IsPage = true }).ToList());

            // OrderBy is stable, so on equal sort numbers custom references stay ahead of pages,
            // matching insertion order.
            foreach (var listItem in leftLinkObject.OrderBy(x => x.SortNumber))
            {
                if (listItem.IsPage)
                {
                    //Create and load the page pViewModel
                    var textBlockViewModel = _windowController.LoadPageViewModel(CurrentItem, listItem.Item.Page);

                    //Get the translated string
                    var translationKey = "FIELD_" + CurrentItem.MetaEntity.Caption.ToUpper() + "_" +
                                         listItem.Item.Page.Caption.ToUpper();
                    var translatedText = _localizationService.GetLanguageString(translationKey);

                    // A result equal to the key is treated as a missing translation.
                    if (translatedText == translationKey)
                    {
                        translatedText = listItem.Item.Page.Caption;
                    }
                    //Set translated text
                    textBlockViewModel.Caption = translatedText;
                    _references.Add(textBlockViewModel);
                    // Page entries skip the reference lookup below, which reads
                    // ReferenceDefinition.
                    continue;
                }
                //Get the reference information per reference
                RSReferenceInfo currentReference = references.FirstOrDefault(x => x.Caption == listItem.Item.ReferenceDefinition.Caption ||
                                                                                  x.Caption == listItem.Item.ReferenceDefinition.DestinationCaption);
                // An entry with no reference matching its caption or destination caption is
                // dropped without a tab; when several match, the first in translated-caption order
                // wins.
                if (currentReference != null)
                {
                    try
                    {
                        //Create gridviewmodel per reference.
                        var viewModel = _container.Resolve<GridViewModel>(new ParameterOverride("dataType", currentReference.ReferenceDataType),
                                                          new ParameterOverride("reference", currentReference),
                                                          new ParameterOverride("parent", _currentItem));
                        
                        // Without a stored view setting the grid keeps the view it selects itself.
                        if (listItem.Item.SelectedViewSetting != null)
                        {
                            viewModel.SelectedView = listItem.Item.SelectedViewSetting.ID;
                        }
                        //Title for tabitem
                        var translatedText = GetTranslatedCaption(_currentItem.MetaEntity, currentReference);
                        // The grid receives this view model's CurrentPart.
                        viewModel.CurrentPart = CurrentPart;
                        viewModel.Caption = translatedText;
                        _references.Add(viewModel);
                    }
                    catch (Exception exception)
                    {
                        // Logging instead of rethrowing lets the remaining entries still load; the
                        // failed reference simply gets no tab.
                        _environment.Log.UnhandledException(exception, "InitializeCustomReferences");
                    }
                }
            }
            
        }
        #endregion
    }
}
