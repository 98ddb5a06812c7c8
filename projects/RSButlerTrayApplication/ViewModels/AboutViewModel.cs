using System.Windows.Media;

namespace RSButlerTrayApplication.ViewModels
{
    /// <summary>
    /// The data context of the about window.
    /// </summary>
    public class AboutViewModel
    {
        private ViewManager _vm;

        public AboutViewModel(ViewManager vm)
        {
            _vm = vm;
        }

        public ImageSource Icon { get; internal set; }
    }
}
