/*
 * Keeps a selected entity type identifier as a plain property and stores the Unity container it is
 * constructed with. Closing goes through the popup service and then disposes this view model.
 */
using System;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Runtime.CompilerServices;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Services;
using ALNEVIO.RSProduction.Framework.Data.Model;


namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
  public class EntityTypeSelectorViewModel : ViewModelBase
  {
    private IUnityContainer _container;    

    private Guid _selectedEntityType;
    public Guid SelectedEntityType
    {
      get
      {
        return _selectedEntityType;
      }
      set
      {
        // The setter raises no change notification, so bound controls only see a new value when
        // they read it again.
        _selectedEntityType = value;
      }
    }

    public EntityTypeSelectorViewModel(IUnityContainer container, Guid entityType) : base(container)
    {        
      this._container = container;
    }

    /// <summary>
    /// Does nothing when no popup service is present; otherwise it closes the window first and only
    /// then disposes this view model.
    /// </summary>
    private void CloseWindow()
    {
      if (PopupService != null)
      {
        PopupService.CloseWindow();
        Dispose();
      }
    }
  }
}
