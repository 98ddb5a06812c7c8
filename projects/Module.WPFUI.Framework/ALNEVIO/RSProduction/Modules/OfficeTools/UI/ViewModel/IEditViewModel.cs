/*
 * Declares an edit view model that hosts a settable WPF UserControl as its child view.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface IEditViewModel : IViewModelBase
    {
        UserControl ChildView { get; set; }
    }
}
