/*
 * Builds per-language string tables and answers lookups for UI text, field captions and inline
 * multi-language strings. Initialize fills each table from JSON files in a Localization.zip beside
 * the executable, then lays the data model's language strings over them. GetLocalString and
 * GetLanguageStringInstance look a key up in the current language and then in the fallback
 * language. GetLanguageString, GetFieldTranslation and the prefix helper build keys and feed them
 * into those two lookups. Changing the language through SetLanguage also sets the date culture and
 * reloads every table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Utils;
using ALNEVIO.RSProduction.Utils.Time;
using Library.DataProxy;
using New = System.Collections.Generic;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.Services
{
    public class LocalizationService : ILocalizationService
    {
        private readonly IDataModel model;
        private readonly ILog log;
        private readonly ITranslationService translationService;
        /// <summary>
        /// Maps a language ID to that language's key-to-text table. Initialize replaces it on every
        /// call, and it is never null after the constructor has run.
        /// </summary>
        private New.Dictionary<Guid, New.Dictionary<string, string>> languageDictionary;
        private IRSProxyItem currentLanguage;
        private IRSProxyItem fallbackLanguage;

        /// <summary>
        /// Maps language codes to the IDs under which zip tables are stored and under which
        /// GetLocalString looks a code up. A model language's strings reach GetLocalString only if
        /// the item's ID equals the ID listed here for its code.
        /// </summary>
        private New.Dictionary<string, Guid> codeKey = new New.Dictionary<string, Guid>()
        {
            { "debug", new Guid("5f1aa1fd-7ac6-4990-8ff0-e476d942acb6")},
            { "lt", new Guid("0181d4b1-86c4-40eb-b1a8-e15b79a91aee")},
            { "CMN", new Guid("2318de82-8634-4089-bd16-cabd9a09cff6")},
            { "cs", new Guid("4a38291f-e176-498b-bb30-023424d7ed26")},
            { "fr-FR", new Guid("4b2033c8-d48c-4c15-8cab-d750a57dad96")},
            { "fi-FI", new Guid("4f78e976-8ed9-48b0-ad3b-5c5aa816a580")},
            { "ro", new Guid("5f893569-7833-4eaa-8389-57d14a79a5b5")},
            { "PO", new Guid("6c57a187-3bd5-4ebb-bdc8-fd2a55b32500")},
            { "EE", new Guid("6f5053aa-065a-425d-a0a5-94c442e58b82")},
            { "ja", new Guid("712732e3-96d0-4099-a628-be25df9cbe67")},
            { "da-DK", new Guid("735b1003-75bf-4d96-9b90-a96f2cfa04bd")},
            { "de", new Guid("74229cd5-d83f-43d7-b94e-fd849195fb85")},
            { "en-EN", new Guid("77103a82-13ac-44b6-bdd7-3f2877d779a2")},
            { "sv-SE", new Guid("8c976d07-534d-447c-8dd9-48a29f667bf3")},
            { "lv", new Guid("977d7a19-8081-48b8-bb9d-24458b67f54d")},
            { "zh_TW", new Guid("b06ee4fe-2c8a-45cc-b724-91da191b666c")},
            { "NO", new Guid("e05e1e7c-dc4b-49d0-8ba4-282bd8c5fab2")},
            { "ru-RU", new Guid("e829e5a9-c4fc-45f7-b7e3-e3c66ea33f35")},
            { "es", new Guid("fcd6240a-09ff-4032-b4c2-31f324c2e0cf")},
            { "it-IT", new Guid("fdf4d150-22b0-4e34-9dc0-9bd676a81550")},
            { "sk-SK", new Guid("c060e17e-1433-4788-9b99-0bb25f590176")}
        };

        /// <summary>
        /// The constructor calls Initialize, so the model must already return language items at
        /// construction time.
        /// </summary>
        public LocalizationService(IDataModel model, ILog log, ITranslationService translationService)
        {
            this.model = model;
            this.log = log;
            this.translationService = translationService;
            this.Initialize();
        }

        public dynamic CurrentLanguage
        {
            get
            {
                return this.currentLanguage;
            }
            set
            {
                // Only a changed value does any work. The field is set before the culture is
                // built, so it keeps the new language even if building the culture throws.
                if (this.currentLanguage != value)
                {
                    this.currentLanguage = value;
                    if (value != null && !string.IsNullOrWhiteSpace(value.Code))
                    {
                        try
                        {
                            // "en-EN" is passed to CultureInfo as "EN". Every other code goes in
                            // as written, so CultureInfo throws on a code it does not accept, and
                            // that failure is logged here.
                            DateTimeExtensions.Culture =
                                new System.Globalization.CultureInfo(value.Code == "en-EN" ? "EN" : value.Code);
                        }
                        catch (Exception ex)
                        {
                            if (log != null)
                            {
                                this.log.Error(
                                    "Failed  to set culture from \"" + value.Code + "\", check your lang-codes!", ex);
                            }
                        }
                    }
                }
            }
        }

        public dynamic FallbackLanguage
        {
            get
            {
                return this.fallbackLanguage;
            }
            set
            {
                this.fallbackLanguage = value;
            }
        }

        public void Initialize()
        {
            // The preferred fallback is the model language whose ID equals the "en-EN" entry of
            // codeKey. If there is no such item, the first language item is used instead.
            fallbackLanguage = model.GetItems(RSEntityTypes.RSLanguage, true).FirstOrDefault(l => l.ID == new Guid("77103a82-13ac-44b6-bdd7-3f2877d779a2"));
            if (fallbackLanguage == null)
            {
                fallbackLanguage = model.GetItems(RSEntityTypes.RSLanguage, true).FirstOrDefault();
            }

            this.languageDictionary = new New.Dictionary<Guid, New.Dictionary<string, string>>();
            
            var zipPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization", "Localization.zip");
            IList<ZipArchiveEntry> zipEnties = null;
            if (File.Exists(zipPath))
            {
                var zip = ZipFile.OpenRead(zipPath);
                zipEnties = zip.Entries;
            }
            // Every code in codeKey gets an empty table up front, so these IDs are always present
            // even when the zip is missing or a file in it fails to load.
            foreach (var id in this.codeKey.Values)
            {
                if (!this.languageDictionary.ContainsKey(id))
                {
                    this.languageDictionary.Add(id, new New.Dictionary<string, string>());
                }
            }

            if (zipEnties != null)
            {
                foreach (var entry in zipEnties)
                {
                    if (entry != null)
                    {
                        // A zip file's name without its extension must be a codeKey code, for
                        // example "de.json" maps to the "de" ID. On a miss, TryGetValue leaves
                        // langId as Guid.Empty, and the entry is logged and skipped.
                        var entryName = Path.GetFileNameWithoutExtension(entry.Name);
                        Guid langId;
                        this.codeKey.TryGetValue(entryName, out langId);
                        if (langId != Guid.Empty && languageDictionary.ContainsKey(langId))
                        {
                            using (var sr = new StreamReader(entry.Open()))
                            {
                                // A file's JSON object replaces that language's whole table. Its
                                // keys are stored as written, and because lookups upper-case the
                                // key, only upper-case keys from the zip can ever match.
                                var dict = JsonConvert.DeserializeObject<New.Dictionary<string, string>>(sr.ReadToEnd());
                                if (dict != null)
                                {
                                    languageDictionary[langId] = dict;
                                }
                            }
                        }
                        else
                        {
                            this.log.Error("Failed to find " + entryName + " in Localization.zip or dictionary in LocalizationService", "LocalizationService");
                        }
                    }
                }
            }
            else
            {
                this.log.Error("Failed to read langugage strings from Localization.zip", "LocalizationService");
            }

            // Model strings are applied after the zip, so for the same upper-case key the model's
            // text wins. Entries with an empty key are skipped.
            foreach (var lang in this.model.GetItems(RSEntityTypes.RSLanguage, true))
            {
                if (!this.languageDictionary.ContainsKey(lang.ID))
                {
                    this.languageDictionary.Add(lang.ID, new New.Dictionary<string, string>());
                }

                foreach (var langString in ((dynamic)lang).LanguageStrings)
                {
                    if (!string.IsNullOrEmpty(langString.Key))
                    {
                        if (!this.languageDictionary[lang.ID].ContainsKey(langString.Key.ToUpper()))
                        {
                            this.languageDictionary[lang.ID].Add(langString.Key.ToUpper(), langString.Value);
                        }
                        else
                        {
                            this.languageDictionary[lang.ID][langString.Key.ToUpper()] = langString.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks the field up first by its own ID and then by ReferenceEndpointID, which switches
        /// the key source to the endpoint's data type and destination caption. If neither lookup
        /// finds an item, the result is the field's caption prefixed with "*".
        /// </summary>
        public string GetFieldTranslation(IRSMetaField metaField, Guid? dataType = null)
        {
            bool endpoint = false;
            IRSProxyItem newFields = this.model.GetItem(metaField.ID);
            if (newFields == null)
            {
                newFields = this.model.GetItem(metaField.ReferenceEndpointID);
                endpoint = true;
            }

            if (newFields == null)
            {
                return "*" + metaField.Caption;
            }

            return this.GetFieldTranslation(newFields, endpoint, dataType);
        }

        /// <summary>
        /// Builds keys of the form FIELD_&lt;TYPE&gt;_&lt;NAME&gt;. For example, entity caption
        /// "Order" and name "Date" give "FIELD_ORDER_DATE", assuming RemoveIllegalChars leaves them
        /// unchanged. A key built from the dataType caption is tried before the key built from the
        /// field's own type.
        /// </summary>
        public string GetFieldTranslation(dynamic fieldDefinition, bool endpoint = false, Guid? dataType = null)
        {
            dynamic entityType;
            dynamic langInstance = null;
            string name;
            if (endpoint)
            {
                entityType = fieldDefinition.DataType;
                name = (string) fieldDefinition.DestinationCaption;
            }
            else
            {
                entityType = fieldDefinition.EntityType;
                name = (string) fieldDefinition.Name;
            }
            name = TypeHelper.RemoveIllegalChars(name);
            entityType = TypeHelper.RemoveIllegalChars(entityType.Caption);
            if (dataType != null)
            {
                var entityTypeObj = this.model.GetItem((Guid) dataType);
                if (entityTypeObj != null)
                {
                    var datatypeName = TypeHelper.RemoveIllegalChars(entityTypeObj.Caption);
                    langInstance =
                        this.GetLanguageStringInstance("FIELD_" + datatypeName.ToUpper() + "_" + name.ToUpper());
                }
            }

            if (langInstance == null)
            {
                langInstance = this.GetLanguageStringInstance("FIELD_" + entityType.ToUpper() + "_" + name.ToUpper());
            }

            if (langInstance != null)
            {
                // Set only when the current or fallback language, if set, has a string for
                // the key.
                return langInstance;
            }

            // The "*" prefix marks an untranslated name, in the same way as the metaField
            // overload's fallback.
            return "*" + name;
        }

        /// <summary>
        /// The parameter is "KEY" or "KEY:code|text|code|text…". The inline pairs are used only
        /// when no table holds the key. When there is no current or fallback language, "en-EN" is
        /// used for it.
        /// </summary>
        public string GetLanguageString(string parameter, bool addIfNew = false)
        {
            string code = "en-EN";
            string fallbackLang = "en-EN";

            if (CurrentLanguage != null)
            {
                code = CurrentLanguage.Code;
                // In the "debug" language the raw key is shown in place of any translation.
                if (code == "debug")
                {
                    return parameter.Split(':').FirstOrDefault();
                }
            }

            if (this.fallbackLanguage != null)
            {
                fallbackLang = this.FallbackLanguage.Code;
            }

            if (!string.IsNullOrEmpty(parameter))
            {
                var split = parameter;
                string key;
                String[] parameters = null;
                
                if (split.Contains(":"))
                {
                    parameters = split.Split(':');
                    key = parameters[0];
                }
                else
                {
                    key = parameter;
                }

                if (string.IsNullOrEmpty(key))
                {
                    return "-MISSING KEY-";
                }

                var result = GetLocalString(key, "", "", code, false);
                // GetLocalString is given an empty value, so on a miss it returns the upper-cased
                // key, and that is what this test detects.
                if (result == key.ToUpper() || string.IsNullOrEmpty(result))
                {
                    if (parameters != null && parameters.Count() > 0)
                    {
                        try
                        {
                            // Everything after the first colon is joined back together with ":",
                            // so colons inside the inline texts survive the earlier split.
                            string finalParam = "";
                            for(int i = 1; i < parameters.Count(); i++)
                            {
                                if(i > 1)
                                {
                                    finalParam += ":";
                                }
                                finalParam += parameters[i];
                            }
                            var langs = finalParam.Split('|');
                            string fallback = null;
                            // Walks code/text pairs. For example, with
                            // "SAVE:de|Speichern|en-EN|Save" and current code "fr-FR", the en-EN
                            // pair matches the fallback, so "Save" is returned. A pair for the
                            // current code returns at once, while a fallback match is only kept
                            // until the loop ends.
                            for (int i = 0; i < langs.Length; i = i + 2)
                            {
                                if (langs[i] == code || langs[i] == fallbackLang)
                                {
                                    var last = langs[i + 1];
                                    if (langs[i + 1].Contains("{}"))
                                    {
                                        // The split is on either brace character, so "Total {}
                                        // items" becomes "Total ".
                                        last = langs[i + 1].Split("{}".ToCharArray())[0];
                                    }
                                    if (langs[i] == code)
                                    {
                                        return last;
                                    }
                                    if (langs[i] == fallbackLang)
                                    {
                                        fallback = last;
                                    }
                                }                                
                            }
                            if(fallback != null)
                            {
                                return fallback;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An odd number of parts makes langs[i + 1] run past the end, which
                            // throws. The exception is logged, and the method then returns the
                            // upper-cased key.
                            this.log.UnhandledException(ex, "GetLanguageString");
                        }
                    }
                }

                return result;
            }
            return "";
        }

        /// <summary>
        /// The value is "code|text" segments joined by "§". A value with neither separator is
        /// returned unchanged.
        /// </summary>
        public string GetKeylessLanguageString(string value)
        {
            if (!value.Contains("§") && !value.Contains("|"))
            {
                return value;
            }

            string retVal = null;
            var langSeparator = '§';
            var string_Array = value.Split(langSeparator);
            // The code comes from the UI environment, not from CurrentLanguage, and it is matched
            // with StartsWith. A code of "de" therefore also matches a "de-AT|…" segment.
            var code = UI.Model.Environment.Current.LanguageCode;

            // A matching segment with non-blank text wins at once. Otherwise an "en-EN" segment
            // overrides any earlier pick, and failing that the first other segment is used. For
            // example, "de|Hallo§en-EN|Hello" read with code "fr-FR" first picks "Hallo" and then
            // "Hello". A picked segment without a "|" yields "*".
            for (var i = 0; i < string_Array.Length; i++)
            {
                if (string_Array[i].StartsWith(code))
                {
                    var owner_Array = string_Array[i].Split('|');

                    if ((owner_Array.Length <= 1) || owner_Array[1] == null || (owner_Array[1].Trim() == ""))
                    {
                        continue;
                    }

                    retVal = owner_Array[1];
                    break;
                }
                else if (string_Array[i].StartsWith("en-EN"))
                {
                    var defaultOwner_Array = string_Array[i].Split('|');
                    if (defaultOwner_Array.Length > 1)
                    {
                        retVal = defaultOwner_Array[1];
                    }
                    else
                    {
                        retVal = "*";
                    }
                }
                else if (retVal == null)
                {
                    var defaultOwner_Array = string_Array[i].Split('|');
                    if (defaultOwner_Array.Length > 1)
                    {
                        retVal = defaultOwner_Array[1];
                    }
                    else
                    {
                        retVal = "*";
                    }
                }
            }

            if (retVal == null)
            {
                return "";
            }

            return retVal;
        }


        /// <summary>
        /// Builds PREFIX_TEXT in upper case with spaces turned into underscores, so "menu" and
        /// "Save as" give "MENU_SAVE_AS". The text is passed as the default value, so a miss
        /// returns the text itself. A null prefix or empty text also returns the text.
        /// </summary>
        public string GetLocalPrefixStringAutoUpperCaseDontAddMissing(string prefix, string text)
        {
            if (prefix != null && text.Length > 0)
            {
                var key = prefix.ToUpper();
                key = key + "_" + text.ToUpper().Replace(' ', '_');
                key.Trim();
                string result = this.GetLocalString(key, text, string.Empty,
                       this.CurrentLanguage != null ? this.CurrentLanguage.Code : "en-EN", false);
                if (!result.Equals(key))
                {
                    return result;
                }

                return text;
            }

            return text;
        }

        /// <summary>
        /// Checks only the current language, which must not be null. The key is not upper-cased
        /// here, so it must be passed in its stored form.
        /// </summary>
        public bool TranslationExists(string key)
        {
            return this.languageDictionary.ContainsKey(this.currentLanguage.ID) &&
                   this.languageDictionary[this.currentLanguage.ID].ContainsKey(key);
        }

        /// <summary>
        /// Resolves in this order: the table for the given code, then the fallback language's
        /// table, then the value, then the upper-cased key. The key is upper-cased before any
        /// lookup, so every lookup is case-insensitive from the caller's side.
        /// </summary>
        public string GetLocalString(string key, string value, string desc, string code, bool addIfNew)
        {
            key = key.ToUpper();
            if (this.languageDictionary == null)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }

                return key;
            }
            // With no current language and no code, there is nothing to look up, so the value or
            // key is returned directly.
            if (this.currentLanguage == null && string.IsNullOrEmpty(code))
            {
                if (!String.IsNullOrEmpty(value))
                {
                    return value;
                }

                return key;
            }

            Guid langId;
            if (this.CurrentLanguage != null && string.IsNullOrEmpty(code))
            {
                code = this.CurrentLanguage.Code;
            }
            // The table is chosen by code through codeKey, not by the current language's ID. An
            // unknown code leaves langId as Guid.Empty, and the search goes on to the fallback.
            this.codeKey.TryGetValue(code, out langId);
            if (languageDictionary.ContainsKey(langId) && languageDictionary[langId].ContainsKey(key))
            {
                return languageDictionary[langId][key];
            }
            if (this.fallbackLanguage != null && this.languageDictionary.ContainsKey(this.fallbackLanguage.ID) && this.languageDictionary[this.fallbackLanguage.ID].ContainsKey(key))
            {
                return this.languageDictionary[this.fallbackLanguage.ID][key];
            }
            
            if (!String.IsNullOrEmpty(value))
            {
                return value;
            }

            return key;
        }

        public void AddLocalString(string key, string code, string value, string description)
        {
        }

        /// <summary>
        /// A null language is ignored. Otherwise the culture is set through the CurrentLanguage
        /// setter and all tables are rebuilt.
        /// </summary>
        public void SetLanguage(dynamic language)
        {
            if (language != null)
            {
                this.CurrentLanguage = language;
                this.Initialize();
            }
        }

        /// <summary>
        /// Returns null when neither the current nor the fallback table holds the upper-cased key.
        /// GetFieldTranslation relies on that null to try its next key or to fall back to the "*"
        /// name. Unlike GetLocalString, the tables are chosen by language ID rather than by code.
        /// </summary>
        public dynamic GetLanguageStringInstance(string key)
        {
            key = key.ToUpper();
            if (this.currentLanguage != null &&
                this.languageDictionary.ContainsKey(this.currentLanguage.ID) &&
                this.languageDictionary[this.currentLanguage.ID].ContainsKey(key))
            {
                return this.languageDictionary[this.currentLanguage.ID][key];
            }

            if (this.fallbackLanguage != null &&
                this.languageDictionary.ContainsKey(this.fallbackLanguage.ID) &&
                this.languageDictionary[this.fallbackLanguage.ID].ContainsKey(key))
            {
                return this.languageDictionary[this.fallbackLanguage.ID][key];
            }

            return null;
        }
    }
}
