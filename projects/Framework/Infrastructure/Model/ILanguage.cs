using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Model
{
    /// <summary>
    /// A language with its translations, saved as one JSON file named by its code.
    /// </summary>
    public interface ILanguage
    {
        Guid ID { get; set; }
        string Code { get; set; }
        string Name { get; set; }
        List<ITranslation> Translations { get; }
        object GetJsonVersion();
    }

    /// <summary>
    /// One translated text under its key. Localized language strings have the key
    /// "itemId|fieldId" and live in the data model.
    /// </summary>
    public interface ITranslation
    {
        string Key { get; set; }
        string Value { get; set; }
        string Description { get; set; }
        bool IsLocalizedLanguageString { get; set; }
        ILanguage Language { get; set; }
    }
}
