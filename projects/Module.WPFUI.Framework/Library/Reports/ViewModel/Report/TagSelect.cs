/*
 * Wraps a tag together with flags marking whether it is selected and deletable.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Reports.ViewModel.Report {
    public class TagSelect {
        public IRSProxyItem Tag { get; set; }
        public bool Selected { get; set; }
        public bool Deletable { get; set; }
        public override string ToString() {
            // A null tag gives an empty string rather than null.
            return Tag?.ToString() ?? string.Empty;
        }
    }
}
