/*
 * Declares the translation calls that turn keys, values and field definitions into text in the
 * current language. A field can be given either as an IRSMetaField or as a dynamic definition.
 */
using System;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Services
{
    /// <summary>
    /// Translates interface text and field captions into the current language.
    /// </summary>
    public interface ILocalizationService
    {
        dynamic CurrentLanguage { get; set; }
        void Initialize();
        /// <summary>
        /// A dynamic argument is bound at run time. So a call whose field object implements
        /// IRSMetaField resolves to this overload, and any other object goes to the next one.
        /// </summary>
        string GetFieldTranslation(IRSMetaField metaField, Guid? dataType = null);
        string GetFieldTranslation(dynamic fieldDefinition, bool endpoint = false, Guid? dataType = null);
        string GetLanguageString(string parameter, bool addIfNew = false);
        string GetKeylessLanguageString(string value);
        string GetLocalPrefixStringAutoUpperCaseDontAddMissing(string prefix, string text);
        bool TranslationExists(string key);
        string GetLocalString(string key, string value, string desc, string code, bool addIfNew);
        void AddLocalString(string key, string code, string value, string description);
        void SetLanguage(dynamic language);
        dynamic GetLanguageStringInstance(string key);
    }
}
