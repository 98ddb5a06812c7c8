using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.Reports.ViewModel.Report {
    /// <summary>
    /// A user offered in the menu item editor and whether the entry is limited to that user.
    /// </summary>
    public class UserSelect {
        public IRSProxyItem User { get; set; }
        public bool Selected { get; set; }
    }
}
