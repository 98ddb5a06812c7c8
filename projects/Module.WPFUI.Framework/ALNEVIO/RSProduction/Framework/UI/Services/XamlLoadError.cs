/*
 * Plain record of a failed XAML load: when, from where, the XAML text and the exception.
 */
using System;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
    public class XamlLoadError
    {
        public DateTime Timestamp { get; set; }
        public string Source { get; set; }
        public string Xaml { get; set; }
        public Exception Exception { get; set; }

        public string ExceptionMessage { get; set; }
    }
}
