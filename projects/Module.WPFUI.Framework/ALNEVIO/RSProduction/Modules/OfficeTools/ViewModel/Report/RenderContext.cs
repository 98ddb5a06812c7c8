/*
 * Holds one observable flag, DesignTimeMode, that bindings can watch for changes.
 */
using ALNEVIO.RSProduction.Framework.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    public class RenderContext : PropertyChangedBase
    {
        public bool DesignTimeMode
        {
            get
            {
                return this._designTimeMode;
            }
            set
            {
                // Only a real change raises PropertyChanged, so assigning the current value again
                // notifies no one.
                if (this._designTimeMode != value)
                {
                    this._designTimeMode = value;
                    this.NotifyPropertyChanged(() => DesignTimeMode);
                }
            }
        }
        /// <summary>
        /// Starts as true, so a new context is in design-time mode until set otherwise.
        /// </summary>
        private bool _designTimeMode = true;
    }
}
