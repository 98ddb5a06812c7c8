/*
 * Moves translations between three stores: per-language JSON files, localized-string properties on
 * data-model items, and Excel workbooks for translators. GetLanguages reads the JSON files and
 * appends entries read from model items for a fixed list of type/field pairs, keyed
 * "itemId|fieldId" and flagged IsLocalizedLanguageString. It then fills each non-English language
 * from English. SaveLanguages writes the JSON back and pushes flagged entries into the model
 * through reflection. SaveLanguageToXlsx exports one sheet per target language, and
 * ImportTranslationsFromXlsx reads such sheets, applies them to the languages from GetLanguages
 * and saves. The two lookups are built on the first export and reused by IsInParts, and the
 * property cache lives as long as the service.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Services;
using ALNEVIO.RSProduction.Utils;
using Library.DataProxy.Model;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Library.Logic.Translation
{
    /// <summary>
    /// This class differs a lot from expectations as it makes use of the datamodel directly to read the values.
    /// </summary>
    public class TranslationService : ITranslationService
    {
        /// <summary>
        /// Every item read and write goes through this model; the constructor rejects null.
        /// </summary>
        private readonly IDataModel model;
        /// <summary>
        /// Not null-checked in the constructor, yet SaveLanguages writes to it unconditionally.
        /// </summary>
        private readonly ILog log;
        /// <summary>
        /// Filled on the first SaveLanguageToXlsx call and never rebuilt; maps "ENTITY_" keys to
        /// entity definition items so IsInParts can read their Parts.
        /// </summary>
        private Dictionary<string, dynamic> entityLookup;
        /// <summary>
        /// Filled with entityLookup; maps "FIELD_" keys, built from field definitions and reference
        /// destination captions, to field definition items.
        /// </summary>
        private Dictionary<string, dynamic> fieldLookup;

        /// <summary>
        /// Lets Json.NET deserialize members typed as the interface TAbstract by creating the
        /// concrete TReal instead.
        /// </summary>
        internal class AbstractConverter<TReal, TAbstract> : Newtonsoft.Json.JsonConverter where TReal : TAbstract
        {
            public override bool CanConvert(Type objectType)
            {
                // Matches only the exact abstract type, so when ReadJson asks for TReal the
                // converter is not picked again and does not recurse.
                return objectType == typeof(TAbstract);
            }

            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type type, object value,
                Newtonsoft.Json.JsonSerializer jser)
            {
                // Reads the current JSON token as TReal, which TAbstract accepts because of the
                // type constraint.
                return jser.Deserialize<TReal>(reader);
            }

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer jser)
            {
                // Writes the value under its runtime type; the converter adds no extra shape on
                // output.
                jser.Serialize(writer, value);
            }
        }

        /// <summary>
        /// This method is responsible for synchronizing the missing translations in a target language (toLanguage) with those
        /// in a base language (baseLanguage, in this case, English).
        /// </summary>
        private void CompareAndAddMissingTranslations(ILanguage baseLanguage, ILanguage toLanguage)
        {
            // The base language should never be the same as the language you're attempting to match
            if (baseLanguage.ID == toLanguage.ID)
            {
                // Filling a language from itself would be meaningless, so this is rejected up
                // front.
                throw new ArgumentException("baseLanguage and toLanguage can't be the same language");
            }

            // Maps each non-empty base value to every base translation carrying it. For example,
            // keys A and B both valued "OK" give "OK" → {A, B}, which later lets an empty A borrow
            // B's target text.
            var baseLanguageTranslations =
                baseLanguage.Translations.Where(x => !string.IsNullOrEmpty(x.Value)).GroupBy(x => x.Value)
                    .ToDictionary(x => x.Key);

            // Remove duplicate keys in the target language, keeping the translation with the highest value.
            foreach (var translationGroup in toLanguage.Translations.GroupBy(x => x.Key).Where(x => x.Count() > 1))
            {
                // The default string comparer sorts null and "" lowest, so descending order picks
                // a filled-in entry over an empty one; ties keep the first in list order.
                var preferedTranslation = translationGroup.OrderByDescending(x => x.Value).First();
                foreach (var translation in translationGroup)
                {
                    if (translation != preferedTranslation)
                    {
                        // The groups are built before this loop body runs, so removing from the
                        // list here does not disturb the grouping being iterated.
                        toLanguage.Translations.Remove(translation);
                    }
                }
            }

            // Built only after de-duplication, so ToDictionary cannot hit a repeated key; entries
            // with empty keys are left out. Entries created below join the list but not this
            // dictionary.
            var toLanguageTranslations = toLanguage.Translations.Where(x => !string.IsNullOrEmpty(x.Key))
                    .ToDictionary(x => x.Key);

            /*
             * In the next section of code, every translation in the baseLanguage (English) dictionary 
             * is iterated over. It ensures every translation available in baseLanguage is represented in toLanguage. 
             * If a specific translation is absent in toLanguage, a new translation is created. The new translation 
             * in toLanguage assumes the same key as its counterpart in baseLanguage. 
             * This process maintains the consistency of the translation keys across all supported languages.
             */
            foreach (var baseLanguageTranslation in baseLanguage.Translations)
            {
                // Whitespace-only base values are skipped, so every value that reaches the lookup
                // below is non-empty and is present in baseLanguageTranslations.
                if (!string.IsNullOrWhiteSpace(baseLanguageTranslation.Value))
                {
                    ITranslation toLanguageTranslation;
                    toLanguageTranslations.TryGetValue(baseLanguageTranslation.Key, out toLanguageTranslation);

                    // TryGetValue leaves null when the key is absent; the new entry copies the key
                    // and flag but has no value yet.
                    if (toLanguageTranslation == null)
                    {
                        toLanguageTranslation = new Translation
                        {
                            Key = baseLanguageTranslation.Key,
                            IsLocalizedLanguageString = baseLanguageTranslation.IsLocalizedLanguageString,
                            Language = toLanguage,
                        };
                        // The new entry joins the target list so it is saved with the language and
                        // shows up as untranslated in exports.
                        toLanguage.Translations.Add(toLanguageTranslation);
                    }

                    // An empty target translation takes the target translation of another key
                    // that has the same value in the base language.
                    if (string.IsNullOrWhiteSpace(toLanguageTranslation.Value))
                    {
                        // Never misses: the value is non-blank, so it passed the IsNullOrEmpty
                        // filter that built the dictionary.
                        baseLanguageTranslations.TryGetValue(baseLanguageTranslation.Value, out var boxed);

                        // Walks sibling keys in base-list order. The current key is skipped
                        // naturally, since its target is empty or, if just created, absent from
                        // the dictionary.
                        foreach (var key in boxed.Select(x => x.Key).ToList())
                        {
                            toLanguageTranslations.TryGetValue(key, out var secondaryTranslation);
                            if (secondaryTranslation != null && !string.IsNullOrWhiteSpace(secondaryTranslation.Value))
                            {
                                // The first sibling with a non-blank target value wins. With A and
                                // B both "OK" in English and B = "Oké" in the target, an empty A
                                // becomes "Oké".
                                toLanguageTranslation.Value = secondaryTranslation.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by the field ID from a translation key. It holds the property resolved on the type
        /// of the first item seen with that field and is kept for the life of the service.
        /// </summary>
        private readonly Dictionary<string, PropertyInfo> propertyCache = new Dictionary<string, PropertyInfo>();

        public TranslationService(IDataModel model, ILog log)
        {
            // log is not checked here.
            this.model = model ?? throw new ArgumentNullException("model");
            this.log = log;
        }

        /// <summary>
        /// This method is specifically designed to serialize the provided language into a JSON file 
        /// and save it within a specified directory (folderPath). 
        /// </summary>
        private void SaveLanguageAsJson(string folderPath, ILanguage language)
        {
            // What is written is whatever GetJsonVersion returns for the language, indented.
            var json = JsonConvert.SerializeObject(language.GetJsonVersion(), Formatting.Indented);
            // The file name is the language code plus ".json", overwriting any earlier file;
            // GetLanguages reads every such file back.
            File.WriteAllText(Path.Combine(folderPath, language.Code + ".json"), json);
        }

        /// <summary>
        /// Processing each language in languages list concurrently (it is saved as json version)
        /// At the end it Iterates through each translation's languages to handle any that are 
        /// localized (denoted by translation.IsLocalizedLanguageString) 
        /// </summary>
        public void SaveLanguages(string folderPath, IEnumerable<ILanguage> languages)
        {
            // Each language writes its own file. Parallel.ForEach blocks until all writes finish,
            // so the model update below starts only after the JSON is on disk.
            Parallel.ForEach(languages, (language) => SaveLanguageAsJson(folderPath, language));

            int msgCounter = 0;

            foreach (var language in languages)
            {
                // Only flagged entries map onto model properties. ToList takes a snapshot before
                // the model is changed.
                foreach (var translation in language.Translations.Where(x => x.IsLocalizedLanguageString).ToList())
                {
                    // Blank values are skipped, so emptying a translation in JSON or a sheet never
                    // clears the model's localized string.
                    if (!string.IsNullOrWhiteSpace(translation.Value))
                    {
                        // Keys look like "<itemId>|<fieldId>", as built in
                        // AddLocalizedLanguageStringsToLanguage; a flagged key without '|' makes
                        // split[1] throw.
                        var split = translation.Key.Split('|');
                        var itemToChange = split[0]; // The entity to change
                        var propertyToChange = split[1]; // The Property on the entity to change

                        var item = model.GetItem(itemToChange);
                        PropertyInfo property;
                        // Use cached PropertyInfo if it exists, otherwise resolve the property name and cache it for future use
                        if (!propertyCache.ContainsKey(propertyToChange))
                        {
                            // The field definition's Name, run through RemoveIllegalChars, names
                            // the CLR property, as in AddLocalizedLanguageStringsToLanguage, so
                            // reading and writing resolve the same property.
                            dynamic propertyToChangeObj = model.GetItem(propertyToChange);
                            var propertyToChangeName = propertyToChangeObj.Name as string;
                            property = item.GetType().GetProperty(TypeHelper.RemoveIllegalChars(propertyToChangeName));
                            propertyCache.Add(propertyToChange, property);
                        }
                        property = propertyCache[propertyToChange];

                        // The property is expected to hold an RSLocalizedString.
                        var localisedString = property.GetValue(item) as RSLocalizedString;
                        // Produces a localized string with this language's entry set to the
                        // translation text; the original stays for comparison.
                        var changedString = RSLocalizedString.GetUpdatedTranslation(localisedString, language.Code, translation.Value);
                        // The property is written and logged only when the resulting Value
                        // differs, so unchanged strings are not rewritten or counted.
                        if (changedString.Value != localisedString.Value)
                        {
                            property.SetValue(item, changedString);
                            log.Information($"Changed translation from: {localisedString.Value} to: {changedString.Value} on {item.ID}", "SaveLanguages");
                            msgCounter++;
                        }
                    }
                }
            }
            // Total across all languages in this call.
            log.Information($"Updated {msgCounter} LocalizedStrings", "SaveLanguages");
        }

        public void SaveLanguage(string folderPath, ILanguage language)
        {
            // A one-element list sends a single language through the same JSON and model path.
            SaveLanguages(folderPath, new List<ILanguage>() { language });
        }


        public IEnumerable<ILanguage> GetLanguages(string folderPath)
        {
            // Fetch all JSON files from the folder
            var files = Directory.GetFiles(folderPath).Where(x => x.EndsWith(".json"));

            List<Language> languages = new List<Language>();

            // JsonConvert handles concreate implementations of interfaces, this converter will lets someone resolve an interface to its concrete variant.
            var settings = new JsonSerializerSettings() { Converters = { new AbstractConverter<Translation, ITranslation>(), new AbstractConverter<Language, ILanguage>() } };
            
            // For each file, deserialize JSON to a Language object and set Language for each Translation
            foreach (var file in files)
            {
                // The settings let Json.NET build Translation and Language objects wherever the
                // JSON model declares the interfaces.
                var language = JsonConvert.DeserializeObject<Language>(File.ReadAllText(file), settings);
                // Links each deserialized translation to its owning language, the same link new
                // entries receive elsewhere in this class.
                language.Translations.ForEach(s => s.Language = language);
                languages.Add(language);
            }

            // Add LocalizedLanguageStrings to all languages
            AddLocalizedLanguageStringsToLanguages(languages);

            // Check if English language exists in the list of languages
            var englishLanguage = languages.FirstOrDefault(x => x.ID == global::DataRepositoryShared.RSInstances.EnglishLanguage);

            // If English language exists, compare and add missing translations to other languages
            if (englishLanguage != null)
            {
                foreach (var language in languages)
                {
                    // Only non-English languages are filled and de-duplicated; the English list is
                    // left as loaded.
                    if (language != englishLanguage)
                        CompareAndAddMissingTranslations(englishLanguage, language);
                }
            }

            // The concrete Language list is returned as interfaces.
            return languages;
        }

        /// <summary>
        /// Builds the fixed (type, field) pairs whose localized values become translations. Each
        /// call rebuilds the list and queries the model again for the filtered entry. One type can
        /// appear with several fields, and one field with several types.
        /// </summary>
        private List<TypeFieldPair> GetTypeFieldPairToTranslate()
        {
            var toTranslateTypeFields = new List<TypeFieldPair>();
            var itemTypeMenuItemGuid = new Guid("9cd14384-de74-404a-bdd6-1a60f8a63e28");
            var captionFieldGuid = new Guid("8bd0f89e-c213-4fc3-9c65-09921d1a73d5");
            toTranslateTypeFields.Add(new TypeFieldPair(itemTypeMenuItemGuid, captionFieldGuid));
            var itemTypePropertyGuid = new Guid("0edaecf7-c63a-4366-8f55-b2bc5f37f190");
            var captionFieldPropertyGuid = new Guid("a97e7739-0841-4373-85af-9a9b0972d581");
            toTranslateTypeFields.Add(new TypeFieldPair(itemTypePropertyGuid, captionFieldPropertyGuid));
            var entityTypeRSEntyDefinition = new Guid("c169cecf-0a32-4938-b217-a8702608aaf9");
            var captionField = new Guid("ab6bc01f-ee92-4a85-a554-b9a35613e089");
            toTranslateTypeFields.Add(new TypeFieldPair(entityTypeRSEntyDefinition, captionField));
            var itemTypeRSFieldDefinitionTypeGuid = new Guid("177d327c-86b3-11e0-bdb8-d0004924019b");
            var captionFieldDefinitionGuid = new Guid("00000007-86b3-11e0-bdb8-d0004924019b");
            // Only this pair comes with a pre-selected item list: items with at least one part
            // that are a head menu or have a parent menu. The members are read dynamically, so
            // items lacking them would throw at runtime.
            toTranslateTypeFields.Add(new TypeFieldPair(itemTypeRSFieldDefinitionTypeGuid, captionFieldDefinitionGuid)
            { ItemsToTranslate = model.GetItems(itemTypeRSFieldDefinitionTypeGuid, true).Cast<dynamic>().Where(x => x.Parts.Count > 0 && (x.IsHeadMenu || x.ParentMenu != null)).Cast<IRSProxyItem>().ToList() });
            var statusCaptionField = new Guid("eba9207b-a01a-49a5-bb13-b9643c2531d5");
            var changedByCaptionField = new Guid("80296fa2-d86c-49a2-a625-88aae0559dfb");
            toTranslateTypeFields.Add(new TypeFieldPair(statusCaptionField, changedByCaptionField));
            var typeFieldPair = new Guid("f7132adb-6e83-42a4-a9ea-117a80dca0d4");
            var dataFieldPropertyGuid = new Guid("e8967952-b77a-4666-9d3d-7c96e797845f");
            toTranslateTypeFields.Add(new TypeFieldPair(typeFieldPair, dataFieldPropertyGuid));
            var lockedPropertySetPropertyGuid = new Guid("9a9cf5c2-6902-4ffa-9157-4d823b0e6c8c");
            var captionFieldPropertySetPropertyGuid = new Guid("c528dbb2-beaf-4078-aab4-4268af992fd2");
            toTranslateTypeFields.Add(new TypeFieldPair(lockedPropertySetPropertyGuid, captionFieldPropertySetPropertyGuid));
            var lockedContainerSetRelationGuid = new Guid("02ca265b-91fa-4ebe-879f-1d5bfdfae9cd");
            var captionFieldContainerRelationGuid = new Guid("3737f35e-d750-4929-acf5-b8596d6b89ba");
            toTranslateTypeFields.Add(new TypeFieldPair(lockedContainerSetRelationGuid, captionFieldContainerRelationGuid));
            var lockedFolderSetPropertyGuid = new Guid("ae523c9a-6950-4d48-af05-0c1c0e611d12");
            var captionGetFieldPropertyGuid = new Guid("ed1e7c73-993c-45ab-8e28-197525ca9125");
            toTranslateTypeFields.Add(new TypeFieldPair(lockedFolderSetPropertyGuid, captionGetFieldPropertyGuid));
            var folderCaptionFieldPropertyGuid = new Guid("c206782d-2c1a-4d4d-8396-c1737262d3b0");
            toTranslateTypeFields.Add(new TypeFieldPair(lockedFolderSetPropertyGuid, folderCaptionFieldPropertyGuid));
            var lockedItemMenuGuid = new Guid("88e41ff4-9336-40aa-bcb9-da0f5ad59ac3");
            var captionMenuFieldGuid = new Guid("878afd4f-5911-4f54-a3fa-7103274ac5d6");
            toTranslateTypeFields.Add(new TypeFieldPair(lockedItemMenuGuid, captionMenuFieldGuid));
            var renderTypeMenuGuid = new Guid("f8c9f493-38df-47b6-ad42-5774cd5ac69f");
            var renderTypeMenuFieldGuid = new Guid("91be766a-19f0-451d-a59b-d90f6ef972df");
            toTranslateTypeFields.Add(new TypeFieldPair(renderTypeMenuGuid, renderTypeMenuFieldGuid));
            var globalEventMenuGuid = new Guid("0b776f7f-8ee8-4acf-810a-6c5d861a497e");
            var globalEventMenuFieldGuid = new Guid("38ffd8c3-8d8c-4ead-a662-8201c616997c");
            toTranslateTypeFields.Add(new TypeFieldPair(globalEventMenuGuid, globalEventMenuFieldGuid));
            var folderWorkspaceMenuGuid = new Guid("345574d4-c89f-44ac-9e7d-ebec99786081");
            var folderWorkspaceMenuFieldGuid = new Guid("9b935bc6-07e1-4ea0-bd57-32c52c167fbe");
            toTranslateTypeFields.Add(new TypeFieldPair(folderWorkspaceMenuGuid, folderWorkspaceMenuFieldGuid));
            var captionWorkspaceMenuGuid = new Guid("1789d8fc-9c19-42f8-b414-c28c28e5d99c");
            toTranslateTypeFields.Add(new TypeFieldPair(globalEventMenuGuid, captionWorkspaceMenuGuid));
            var status = new Guid("e7e2b3e9-fdec-458a-a83c-899385f0158e");
            var statusText = new Guid("06b8611e-9557-4b16-b988-1dabd659fef5");
            toTranslateTypeFields.Add(new TypeFieldPair(status, statusText));
            var statusComment = new Guid("be4e44ad-22ec-4cf5-bff1-bd279ee69a98");
            toTranslateTypeFields.Add(new TypeFieldPair(status, statusComment));
            var statusGroupSummary = new Guid("0abf209e-1ebd-43ae-9664-07d51d2418cc");
            var statusGroupDescription = new Guid("f5babc85-52b6-4f35-bab7-381d3429ac89");
            toTranslateTypeFields.Add(new TypeFieldPair(statusGroupSummary, statusGroupDescription));
            var folderProperty = new Guid("111ad65a-0bf6-4321-913e-a7d536628ba7");
            var folderPropertyChangedByField = new Guid("80296fa2-d86c-49a2-a625-88aae0559dfb");
            toTranslateTypeFields.Add(new TypeFieldPair(folderProperty, folderPropertyChangedByField));
            var propertyFolderStatus = new Guid("5d2ed52f-0bc9-4bd4-afca-22f936bc489e");
            toTranslateTypeFields.Add(new TypeFieldPair(propertyFolderStatus, changedByCaptionField));
            var workflowChangedBy = new Guid("8ff24e17-edcf-4404-a477-af69aeb14375");
            toTranslateTypeFields.Add(new TypeFieldPair(workflowChangedBy, changedByCaptionField));
            var relationType = new Guid("7b5b0361-18a2-4c23-8501-6139d79b35b1");
            var relationTypeSourceCaption = new Guid("f4ad6661-a07a-465a-9422-fb6db4f20e43");
            toTranslateTypeFields.Add(new TypeFieldPair(relationType, changedByCaptionField));
            toTranslateTypeFields.Add(new TypeFieldPair(relationType, relationTypeSourceCaption));
            var counterChangedBy = new Guid("c09047ed-ec95-4876-a7a1-40d256eda633");
            toTranslateTypeFields.Add(new TypeFieldPair(counterChangedBy, changedByCaptionField));
            var valueListItemChangedBy = new Guid("b46b4025-4550-472a-8198-1fea2f97b0ed");
            toTranslateTypeFields.Add(new TypeFieldPair(valueListItemChangedBy, changedByCaptionField));
            var worklistTableHeader = new Guid("1b445b9a-63c5-445a-8539-159814d13ba0");
            var headerText = new Guid("97a49fc7-52ff-4ddc-9a08-753b74046513");
            var primaryParameter = new Guid("4ee87996-3596-4eb8-8d61-a09ac959287a");
            var secondaryParameter = new Guid("2ed1f9aa-10e0-4800-95a3-7941ba17dcf4");
            toTranslateTypeFields.Add(new TypeFieldPair(worklistTableHeader, headerText));
            toTranslateTypeFields.Add(new TypeFieldPair(worklistTableHeader, primaryParameter));
            toTranslateTypeFields.Add(new TypeFieldPair(worklistTableHeader, secondaryParameter));

            return toTranslateTypeFields;
        }

        /// <summary>
        /// This method isolates items which can be translated and adds them to a language
        /// </summary>
        private void AddLocalizedLanguageStringsToLanguage(ILanguage language)
        {
            // Called once per language, so the pair list and model queries are repeated for each
            // language.
            var dataTypes = GetTypeFieldPairToTranslate();

            foreach (var typeFieldPair in dataTypes)
            {
                dynamic field = model.GetItem(typeFieldPair.Field);
                // A pre-selected list replaces the model query for that type.
                var items = typeFieldPair.ItemsToTranslate ?? model.GetItems(typeFieldPair.Type, true);
                // The property is resolved once, on the first item's type; an empty list leaves
                // propInfo null, but the loop below then never runs.
                var itemType = items.FirstOrDefault()?.GetType();
                var propInfo = itemType?.GetProperty(TypeHelper.RemoveIllegalChars(field.Name as string));

                foreach (var item in items)
                {
                    // Items whose property value is not an RSLocalizedString are skipped.
                    var locString = propInfo.GetValue(item) as RSLocalizedString;
                    if (locString != null)
                    {
                        // Only "en-EN" may fall back to another language's text. Other languages
                        // get only their own entry, so missing texts stay empty and are later
                        // filled or exported as untranslated.
                        var localizedValue = language.Code == "en-EN" ? locString.GetStringForLanguage(language.Code) : locString.GetStringForLanguageNoFallback(language.Code);
                        // The key format "itemId|fieldId" is what SaveLanguages and IsInParts
                        // split apart again.
                        language.Translations.Add(new Translation { Key = $"{item.ID}|{typeFieldPair.Field}", Value = localizedValue, IsLocalizedLanguageString = true, Language = language });
                    }
                }
            }
        }

        /// <summary>
        /// This method extends the translation capabilities of each language by adding the 
        /// localized language strings read from the data model. The languages are processed in parallel.
        /// </summary>
        private void AddLocalizedLanguageStringsToLanguages(IEnumerable<ILanguage> languages)
        {
            // Each iteration appends only to its own language's list, and the languages are
            // processed concurrently.
            Parallel.ForEach(languages, (language) => AddLocalizedLanguageStringsToLanguage(language));
        }

        /// <summary>
        /// This method generates an Excel file for each target language, showing the source language
        /// (from) next to the translations.
        /// </summary>
        public void SaveLanguagesToXlsx(string folderPath, IEnumerable<ILanguage> to, ILanguage from, IEnumerable<object> parts = null, bool includeTranslated = false)
        {
            // Loop through each target language provided
            foreach (var target in to)
            {
                // Each target language gets its own workbook from the same source language.
                SaveLanguageToXlsx(folderPath, target, from, parts, includeTranslated);
            }
        }

        /// <summary>
        /// Save translations of a language to an Excel file named after the language.
        /// </summary>
        public void SaveLanguageToXlsx(string folderPath, ILanguage to, ILanguage from, IEnumerable<object> parts = null, bool includeTranslated = false)
        {
            // Ensure fieldLookup and entityLookup are not null
            if (fieldLookup == null || entityLookup == null)
            {
                // Initialize entityLookup from RSEntityDefinition items
                entityLookup = model.GetItems(global::DataRepositoryShared.RSEntityTypes.RSEntityDefinition, true).Cast<dynamic>().ToDictionary(x => "ENTITY_" + TypeHelper.RemoveIllegalChars(x.Caption.ToUpper()) as string);

                // Initialize fieldLookup from RSFieldDefinition items
                fieldLookup = model.GetItems(global::DataRepositoryShared.RSEntityTypes.RSFieldDefinition, true).Cast<dynamic>().ToDictionary(x => ("FIELD_" + TypeHelper.RemoveIllegalChars(x.EntityType.Caption.ToUpper()) + "_" + TypeHelper.RemoveIllegalChars(x.Caption.ToUpper())) as string);

                // Extend fieldLookup with reference RSFieldDefinition items that have a destination caption
                foreach (var item in model.GetItems(global::DataRepositoryShared.RSEntityTypes.RSFieldDefinition, true).Cast<dynamic>().Where(x => x.IsReference && !string.IsNullOrEmpty(x.DestinationCaption)).ToDictionary(x => ("FIELD_" + TypeHelper.RemoveIllegalChars(x.DataType.Caption.ToUpper()) + "_" + TypeHelper.RemoveIllegalChars(x.DestinationCaption.ToUpper())) as string))
                {
                    // Reference fields add a second key from data type and destination caption;
                    // Add throws if that key already exists.
                    fieldLookup.Add(item.Key, item.Value);
                }
            }

            XSSFWorkbook xssfwb = new XSSFWorkbook();
            ISheet sheet = xssfwb.CreateSheet("Translation");
            var row = sheet.CreateRow(0);
            row.CreateCell(0).SetCellValue("Please do not alter the structure of this file. Add the translations in the translation column");
            // Cell 2 of the first row carries the target language ID, which
            // ImportTranslationsFromXlsx reads to find the language.
            row.CreateCell(2).SetCellValue(to.ID.ToString());

            // Header row: column 0 holds target text, 1 source text, 2 description, and 3 onward
            // the keys. Data starts at row 2.
            var introRow = sheet.CreateRow(1);
            introRow.CreateCell(0).SetCellValue("Translation for " + to.Name);
            introRow.CreateCell(1).SetCellValue(from.Name);
            introRow.CreateCell(2).SetCellValue("Description");
            introRow.CreateCell(3).SetCellValue("Keys");

            var excelRow = 2;
            // Throws if the target language holds a key twice.
            var translationDict = to.Translations.ToDictionary(x => x.Key); // Key is the value from the 'to' language.
            // Source entries inside the parts filter with non-empty values are grouped by value
            // plus description and ordered by that text, so each distinct source text and
            // description pair produces its own rows.
            foreach (var translations in from.Translations.Where(x => IsInParts(x, parts)).Where(x => !string.IsNullOrEmpty(x.Value)).GroupBy(x => x.Value + x.Description).OrderBy(x => x.Key).ToList())
            {
                // Despite its name, toBeTranslated holds target entries that already have a value;
                // untranslated holds source keys whose target is missing or empty.
                var toBeTranslated = new List<ITranslation>();
                var untranslated = new List<string>();
                foreach (var translation in translations)
                {
                    translationDict.TryGetValue(translation.Key, out var foundTranslation);
                    if (foundTranslation != null && !string.IsNullOrEmpty(foundTranslation.Value))
                    {
                        toBeTranslated.Add(translationDict[translation.Key]);
                    }
                    else
                    {
                        untranslated.Add(translation.Key);
                    }
                }

                // current, i and rowX carry the last written translated row into the untranslated
                // step below.
                string current = string.Empty;
                int i = 3;
                IRow rowX = null;
                if (includeTranslated)
                {
                    // One row per distinct existing target text, fewest keys first, so the last
                    // row written holds the most common translation.
                    foreach (var toBeTranslatedItem in toBeTranslated.GroupBy(x => x.Value).OrderBy(x => x.Count()))
                    {
                        rowX = sheet.CreateRow(excelRow);
                        current = toBeTranslatedItem.First().Value;
                        rowX.CreateCell(0).SetCellValue(current);
                        rowX.CreateCell(1).SetCellValue(translations.First().Value);
                        rowX.CreateCell(2).SetCellValue(translations.First().Description);
                        i = 3;
                        foreach (var key in toBeTranslatedItem.Select(x => x.Key))
                        {
                            rowX.CreateCell(i).SetCellValue(key);
                            i++;
                        }
                        excelRow++;
                    }
                }

                if (untranslated.Count > 0)
                {
                    // Untranslated keys are appended to that last row, so an import gives them its
                    // most common translation. For keys K1 and K2 = "Opslaan" and K3 empty, the
                    // row reads "Opslaan | Save | desc | K1 | K2 | K3".
                    if (includeTranslated && current != string.Empty)
                    {
                        foreach (var untranslated_item in untranslated)
                        {
                            rowX.CreateCell(i).SetCellValue(untranslated_item);
                            i++;
                        }
                    }
                    else
                    {
                        // Without includeTranslated, or with no translated keys, a new row gets an
                        // empty column 0 and only the untranslated keys; in the example above it
                        // reads " | Save | desc | K3".
                        rowX = sheet.CreateRow(excelRow);
                        rowX.CreateCell(0).SetCellValue(current);
                        rowX.CreateCell(1).SetCellValue(translations.First().Value);
                        rowX.CreateCell(2).SetCellValue(translations.First().Description);
                        i = 3;
                        foreach (var untranslated_item in untranslated)
                        {
                            rowX.CreateCell(i).SetCellValue(untranslated_item);
                            i++;
                        }
                        excelRow++;
                    }

                }
            }

            // Only the text columns are auto-sized, not the key columns. The workbook is then
            // written to the target language's name plus ".xlsx", replacing any existing file.
            sheet.AutoSizeColumn(0);
            sheet.AutoSizeColumn(1);
            sheet.AutoSizeColumn(2);

            // Write the Excel file
            using (FileStream stream = new FileStream(Path.Combine(folderPath, to.Name + ".xlsx"), FileMode.Create))
                xssfwb.Write(stream);
        }

        /// <summary>
        /// This method checks whether a given translation belongs to one of the given parts 
        /// (modular elements of the application where translations may occur).
        /// Without parts every translation is included.
        /// </summary>
        private bool IsInParts(ITranslation translation, IEnumerable<object> parts)
        {
            // With no part filter, every translation is included.
            if (parts == null || parts.Count() == 0)
            {
                return true;
            }
            else
            {
                if (translation.IsLocalizedLanguageString)
                {
                    // For model-derived keys, the first segment is the item ID.
                    var guid = translation.Key.Split('|').FirstOrDefault();
                    if (guid != null)
                    {
                        dynamic item = model.GetItem(guid);
                        // Included when any of the item's parts is in the filter, compared with
                        // default equality.
                        return ((IEnumerable<object>)item?.Parts).Any(x => parts.Contains(x));
                    }
                }
                else
                {
                    // "FIELD_" keys go through fieldLookup, which SaveLanguageToXlsx builds before
                    // its first call here.
                    if (translation.Key.StartsWith("FIELD_"))
                    {
                        if (this.fieldLookup.ContainsKey(translation.Key))
                        {
                            var lookup = this.fieldLookup[translation.Key];
                            if (((IEnumerable<object>)lookup.Parts).Any(x => parts.Contains(x)))
                            {
                                return true;
                            }
                        }
                        // A field key with no match in the lookup is excluded.
                        return false;
                    }
                    else if (translation.Key.StartsWith("ENTITY_"))
                    {
                        // "ENTITY_" keys follow the same rule through entityLookup.
                        if (this.entityLookup.ContainsKey(translation.Key))
                        {
                            if (((IEnumerable<object>)this.entityLookup[translation.Key].Parts).Any(x => parts.Contains(x)))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                }
                // Keys with any other prefix are always included.
                return true;
            }
        }

        /// <summary>
        /// This method imports translations from Excel files located in the specified folder (folderPath) 
        /// and places those translations in the designated 'to' language obtained from the specified jsonFolderPath. 
        /// </summary>
        public void ImportTranslationsFromXlsx(string folderPath, string jsonFolderPath)
        {
            // Failures are collected per file so one bad workbook does not stop the rest.
            var exceptions = new List<Exception>();
            string failed = "";

            // Languages come from JSON plus the model and are already filled from English, so
            // exported keys that exist only in English are present here.
            var languages = GetLanguages(jsonFolderPath);

            int importedCount = 0;
            // Every file in the folder is tried regardless of extension; files that are not
            // workbooks fail and are reported.
            foreach (var file in Directory.GetFiles(folderPath))
            {
                try
                {
                    FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read);

                    IWorkbook workbook = WorkbookFactory.Create(fileStream);
                    // The sheet name matches the export. A workbook without it makes GetRow throw,
                    // which is caught and reported as a failed file.
                    ISheet sheet = workbook.GetSheet("Translation");

                    IRow row = sheet.GetRow(0);
                    if (row != null)
                    {
                        // The target language ID written by the export.
                        ICell cell = row.GetCell(2);
                        if (cell != null)
                        {
                            Guid languageGuid;
                            if (Guid.TryParse(cell.StringCellValue, out languageGuid))
                            {
                                // A file whose ID matches no loaded language is skipped without
                                // error.
                                var language = languages.FirstOrDefault(x => x.ID == languageGuid);

                                if (language != null)
                                {
                                    // Throws, and so fails the file, if the language holds a key
                                    // twice.
                                    var toLanguageTranslations = language.Translations.ToDictionary(x => x.Key);
                                    // Covers rows 2 through LastRowNum inclusive; for LastRowNum
                                    // 10 that is 9 rows, and for LastRowNum 1 none.
                                    foreach (int rowNum in Enumerable.Range(2, sheet.LastRowNum + 1 - 2))
                                    {
                                        IRow currentRow = sheet.GetRow(rowNum);
                                        if (currentRow != null) //null is when the row only contains empty cells 
                                        {
                                            // Column 0 holds the translated text.
                                            var translationCell = currentRow.GetCell(0);
                                            if (translationCell != null)
                                            {
                                                // ToString also accepts non-text cells; a blank cell
                                                // yields "".
                                                string currentCellStringValue = translationCell.ToString();
                                                var keys = new List<string>();
                                                // LastCellNum is one past the last cell index, so
                                                // for LastCellNum 6 this reads cells 3, 4 and 5.
                                                foreach (var cellIndex in Enumerable.Range(3, currentRow.LastCellNum - 3))
                                                {
                                                    var cell1 = currentRow.GetCell(cellIndex);
                                                    if (cell1 != null)
                                                    {
                                                        // Keys are read as text; a numeric key cell would
                                                        // throw and fail the file.
                                                        keys.Add(cell1.StringCellValue);
                                                    }
                                                }
                                                foreach (string key in keys)
                                                {
                                                    // Empty and single-character cells are not treated
                                                    // as keys.
                                                    if (key.Length > 1)
                                                    {
                                                        toLanguageTranslations.TryGetValue(key, out var translation);
                                                        // Unknown keys are ignored, and only changed values
                                                        // are written.
                                                        if (translation != null && translation.Value != currentCellStringValue)
                                                        {
                                                            // Leaves a null value alone when the cell is empty,
                                                            // so a blank cell does not turn null into "" or
                                                            // count as an import.
                                                            if (translation.Value != null || !string.IsNullOrEmpty(currentCellStringValue))
                                                            {
                                                                translation.Value = currentCellStringValue;
                                                                // If the same key appears on several rows, the last
                                                                // row read wins.
                                                                importedCount++;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    fileStream.Close();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    // The failed file is recorded relative to folderPath, assuming a backslash
                    // separator.
                    failed += "\n" + file.Replace(folderPath + "\\", "");
                }
            }
            // Saving runs even when some files failed, so successful imports reach the JSON and
            // the model before the error is raised.
            SaveLanguages(jsonFolderPath, languages);
            // All failures are raised together with a count and the failed file names.
            if (0 < exceptions.Count)
                throw new AggregateException(($"Failed to import {exceptions.Count} translation files." + failed), exceptions);
        }

        /// <summary>
        /// Pairs a model item type ID with the ID of the field whose localized value is collected
        /// as translations.
        /// </summary>
        internal class TypeFieldPair
        {
            internal TypeFieldPair(Guid type, Guid field)
            {
                Type = type;
                Field = field;
            }
            internal Guid Type { get; }
            internal Guid Field { get; }
            /// <summary>
            /// When set, these items are used instead of every item of Type from the model.
            /// </summary>
            internal List<IRSProxyItem> ItemsToTranslate { get; set; }
        }
    }
}
