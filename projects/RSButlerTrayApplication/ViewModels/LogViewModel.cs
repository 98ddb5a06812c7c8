/*
 * Exposes the shared log to the log window and turns its items into one text block, one line per
 * item, with the long time first and then the message.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using System.Linq;
using System.Windows.Media;

namespace RSButlerTrayApplication.ViewModels
{
    public class LogViewModel
    {
        private ILog _log;
        private ViewManager _vm;

        public ImageSource Icon { get; internal set; }

        public ILog Log
        {
            get { return _log; }
            set{_log = value;}
        }

        public LogViewModel (ViewManager vm,ILog log)
        {
            _vm = vm;
            _log = log;
        }

        public string LogText
        {
            get
            {
                // Rebuilt on every read; an empty log gives an empty string.
                return string.Join("\n", _log.Items.Select(l => string.Format("{0}: {1}", l.Date.ToLongTimeString(), l.Message)));
            }
        }


    }
}
