using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// What windows, tabs and popups use of a view model: its caption, view, popup, parameters and
    /// its sleep state. ViewModelBase and RSViewModelProxyItem implement it.
    /// </summary>
    public interface IViewModelBase : IDisposable
    {
        string Caption { get; set; }
        IView View { get; set; }
        IPopupService PopupService { get; set; }
        Dictionary<string, object> Parameters { get; set; }
        void TrySetParameters(object fromObj);
        object GetParameterValue(string name);
        bool IsAwake { get; }
        void Sleep();
        void Wakeup();
    }
}
