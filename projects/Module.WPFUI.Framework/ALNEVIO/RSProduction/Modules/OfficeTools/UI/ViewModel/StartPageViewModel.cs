using System.Collections.ObjectModel;
using Microsoft.Practices.Unity;
using ViewModelBase = ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// The first tab of the tabbed window; the manager that opens it hands itself in. It lists the
    /// cards the card service shows and starts the service.
    /// </summary>
    public class StartPageViewModel : ViewModelBase
    {
        public StartPageViewModel(IUnityContainer container, CardService cardService) : base(container)
        {
            // A card shown again (ReshowCard) is listed once; a completed card leaves the list.
            cardService.CardShown += card => { if (!Cards.Contains(card)) Cards.Add(card); };
            cardService.CardCompleted += card => Cards.Remove(card);
            cardService.Initialize();
        }

        public ObservableCollection<BaseCardViewModel> Cards { get; } = new ObservableCollection<BaseCardViewModel>();

        public TabbedWindowManager TabbedWindowManager { get; set; }
    }
}
