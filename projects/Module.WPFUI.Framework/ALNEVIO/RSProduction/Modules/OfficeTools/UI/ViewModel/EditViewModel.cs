/*
 * Extends the grid view model with a replaceable child view. Both constructors hand all their
 * arguments to the grid base, and the shorter one passes no reference and no parent. ChildView
 * holds a UserControl that a bound view can display, and it raises a change notification whenever
 * a different control is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System;
using ALNEVIO.RSProduction.Framework.Services;
using System.Collections.Concurrent;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class EditViewModel : GridViewModel, IEditViewModel
    {
        private IUnityContainer _container;
        private IMessenger _messenger;
        private UserControl _childView;        

        /// <summary>
        /// Chains to the full constructor with the reference and parent both null.
        /// </summary>
        public EditViewModel(IUnityContainer container, IEnvironment env, IWindowController windowController, Guid dataType, ILocalizationService localizationService)
            : this(container, env, windowController, dataType, null, null, localizationService)
        { }



        /// <summary>
        /// All setup is done by the grid base; this constructor adds nothing of its own.
        /// </summary>
        public EditViewModel(IUnityContainer container, IEnvironment env, IWindowController windowController, Guid dataType, RSReferenceInfo reference, IRSProxyItem parent, ILocalizationService localizationService)
            : base(container, env, windowController, dataType, reference, parent, localizationService)
        {

        }

        public UserControl ChildView
        {
            get
            {
                return _childView;
            }
            set
            {
                // UserControl is compared by reference, so assigning the same instance again
                // changes nothing and raises no notification.
                if (_childView != value)
                {
                    _childView = value;
                    NotifyPropertyChanged(() => ChildView);
                }
            }
        }
    }
}
