/*
 * Declares a view model that holds a XAML document as a string.
 */
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public interface IXamlDocumentViewModel : IViewModelBase
    {
        string Xaml { get; set; }
    }
}
