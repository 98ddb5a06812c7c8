using System.Text;
using Microsoft.Practices.Unity;

namespace ALNEVIO.RSProduction.Framework.UI.ViewModel
{
    /// <summary>
    /// The interactive scripting console page: while it is open, the log lines of the
    /// "InteractiveConsole" NLog target are written to it and shown as its Output.
    /// </summary>
    public class InteractiveConsoleViewModel : ViewModelBase
    {
        readonly StringBuilder output = new StringBuilder();

        public InteractiveConsoleViewModel(IUnityContainer container) : base(container)
        {
            InteractiveConsoleNLogTarget.RegisterConsole(this);
        }

        public string Output
        {
            get { lock (output) return output.ToString(); }
        }

        public void write(string text)
        {
            lock (output) output.Append(text);
            NotifyPropertyChangedGUI(nameof(Output));
        }

        protected override void Dispose(bool disposing)
        {
            InteractiveConsoleNLogTarget.UnregisterConsole(this);
            base.Dispose(disposing);
        }
    }
}
