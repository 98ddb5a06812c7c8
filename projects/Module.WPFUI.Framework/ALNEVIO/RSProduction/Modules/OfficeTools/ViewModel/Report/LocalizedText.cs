using RSEnvironment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
    /// <summary>
    /// A report text setting (tab and print names): either shown as written or, when IsLocalized,
    /// looked up as a language string key. Saved as "IsLocalized~Text".
    /// </summary>
    public class LocalizedText
    {
        public string Text { get; set; }

        public bool IsLocalized { get; set; }

        public string DisplayText
        {
            get { return IsLocalized && Text != null ? RSEnvironment.Current.GetLanguageString(Text) : Text; }
        }

        /// <summary>The text as shown, so a name reads as a plain string.</summary>
        public static explicit operator string(LocalizedText text)
        {
            return text == null ? null : text.DisplayText;
        }

        public LocalizedText Copy()
        {
            return new LocalizedText { Text = Text, IsLocalized = IsLocalized };
        }
    }
}
