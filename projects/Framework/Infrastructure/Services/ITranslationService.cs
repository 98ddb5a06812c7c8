using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Infrastructure.Model;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Services
{
    /// <summary>
    /// Reads and saves the languages (JSON files plus the model's localized strings) and moves
    /// translations to and from Excel sheets.
    /// </summary>
    public interface ITranslationService
    {
        void SaveLanguages(string folderPath, IEnumerable<ILanguage> languages);
        void SaveLanguage(string folderPath, ILanguage language);
        IEnumerable<ILanguage> GetLanguages(string folderPath);
        void SaveLanguagesToXlsx(string folderPath, IEnumerable<ILanguage> to, ILanguage from, IEnumerable<object> parts = null, bool includeTranslated = false);
        void SaveLanguageToXlsx(string folderPath, ILanguage to, ILanguage from, IEnumerable<object> parts = null, bool includeTranslated = false);
        void ImportTranslationsFromXlsx(string folderPath, string jsonFolderPath);
    }
}
