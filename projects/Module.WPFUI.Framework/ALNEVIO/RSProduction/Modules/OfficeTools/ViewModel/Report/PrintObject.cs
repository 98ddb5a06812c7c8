using System;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// Define Object to print to pass fields for import to Printing Service; set by target object in XAML via TargetedTriggerPrintObject
    /// </summary>
    public class PrintObject
    {
        public string PrintName { get; set; }

        public object PrintableObject { get; set; }

        private IPrintObjectContentProvider _PrintObjectProvider;

        public IPrintObjectContentProvider PrintObjectProvider
        {
            get
            {
                return _PrintObjectProvider;
            }
            set
            {
                _PrintObjectProvider = value;
            }
        }
        


        /// <summary>
        /// The class does not implement IDisposable, so this only runs when called explicitly; it
        /// just drops the printable object and provider references.
        /// </summary>
        public void Dispose()
        {
            PrintableObject = null;
            PrintObjectProvider = null;
        }
    }
}
