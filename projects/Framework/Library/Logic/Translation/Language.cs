using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Infrastructure.Model;
using Newtonsoft.Json;

namespace Library.Logic.Translation
{
    public class Language : ILanguage
    {
        public Guid ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public List<ITranslation> Translations { get; } = new List<ITranslation>();

        /// <summary>
        /// What goes into the JSON file: the language and its own translations. Localized
        /// language strings are left out, since they are saved to the data model and read from
        /// it again when the languages are loaded.
        /// </summary>
        public object GetJsonVersion()
        {
            var json = new Language { ID = ID, Code = Code, Name = Name };
            json.Translations.AddRange(Translations.FindAll(t => !t.IsLocalizedLanguageString));
            return json;
        }
    }

    public class Translation : ITranslation
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public bool IsLocalizedLanguageString { get; set; }

        /// <summary>Not in the JSON; set again when the language is read.</summary>
        [JsonIgnore]
        public ILanguage Language { get; set; }
    }
}
