/*
 * Stores one piece of text in several languages inside a single string, as entries "code|text"
 * joined by '§', for example "en-EN|Start§de-DE|Beginnen". Reading picks the entry for a language
 * code, falling back to the en-EN entry and then to the first non-empty entry; a plain string with
 * neither separator is returned as it is. ToString, the implicit conversion to string and
 * LocalizedValue all read the environment's current language code on each call.
 * GetUpdatedTranslation rebuilds the whole string with one language changed, sorted by code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.Unity;

namespace Library.DataProxy.Model
{
    public class RSLocalizedString
    {
        public RSLocalizedString()
        {

        }

        public RSLocalizedString(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        public override string ToString()
        {
            return GetStringForCurrentLanguage();
        }

        /// <summary>
        /// Converts by calling ToString, so the text comes out in the current language.
        /// </summary>
        public static implicit operator string(RSLocalizedString value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Wraps the string unchanged as Value, so it behaves as untranslated text until entries
        /// are added.
        /// </summary>
        public static implicit operator RSLocalizedString(string value)
        {
            return new RSLocalizedString(value);
        }

        // currently selected language
        public string LocalizedValue
        {
            get { return GetStringForCurrentLanguage(); }   
        }

        // specified language, neither with format nor with fallbacks
        public string GetStringForLanguageNoFallback(string languageCode)
        {
            // Matching uses StartsWith on the whole entry, so a short code such as "de" also
            // matches an entry "de-DE|...". The first matching entry with non-empty text wins, and
            // no match gives an empty string.
            string[] split = Value.Split('§');
            for (int i = 0; i < split.Length; i++)
            {
                String loc = split[i];
                if (loc.StartsWith(languageCode))
                {
                    string[] langSplit = loc.Split('|');
                    if (langSplit.Length > 1 && !string.IsNullOrEmpty(langSplit[1]))
                    {
                        return langSplit[1];
                    }
                }
            }
            return string.Empty;
        }

        // specified language, in the specific language or fallback 
        public string GetStringForLanguage(string languageCode)
        {
            // Text with neither '§' nor '|' counts as untranslated and is returned for every
            // language.
            if (!(Value.Contains("§") || Value.Contains("|")))
                return Value;
            string[] split = Value.Split('§');
            // fallback keeps the text of the last non-empty en-EN entry, because that branch has
            // no break.
            string fallback = null;
            string first = "";
            string foundLanguage = null;
            for (int i = 0; i < split.Length; i++)
            {
                String loc = split[i];
                if (loc.StartsWith(languageCode))
                {
                    string[] langSplit = loc.Split('|');
                    if (langSplit.Length > 1 && !string.IsNullOrEmpty(langSplit[1]))
                    {
                        foundLanguage = langSplit[1];
                        break;
                    }
                }
                else if (loc.StartsWith("en-EN"))
                {
                    string[] langSplit = loc.Split('|');
                    if (langSplit.Length > 1 && !string.IsNullOrEmpty(langSplit[1]))
                    {
                        fallback = langSplit[1];
                    }
                }
                // Runs for every entry, including the wanted language and en-EN, until a non-empty
                // text has been seen.
                if (string.IsNullOrEmpty(first))
                {
                    string[] langSplit = loc.Split('|');
                    if (langSplit.Length > 1 && !string.IsNullOrEmpty(langSplit[1]))
                    {
                        first = langSplit[1];
                    }
                }
            }
            // Example for "fr-FR" on "de-DE|Beginnen§en-EN|Start": no fr-FR entry, fallback is
            // "Start" and first is "Beginnen", so "Start" is returned.
            if (string.IsNullOrEmpty(foundLanguage))
            {
                // The "debug" code shows the English text, or else the first text, in upper case with a "DEBUG:" prefix.
                if(languageCode == "debug")
                    return "DEBUG:" + (fallback ?? first).ToUpper();
                if (!string.IsNullOrEmpty(fallback))
                    return fallback;
                else
                    return first;
            }
            else
                return foundLanguage;
        }

        private string GetStringForCurrentLanguage()
        {
            // Reads the current code on every call, so a language change shows up without
            // rebuilding the object.
            string languageCode = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.LanguageCode;
            return GetStringForLanguage(languageCode);
        }

        public static RSLocalizedString GetUpdatedTranslation(RSLocalizedString localizedString, string languageCode, string newValue)
        {
            if (string.IsNullOrEmpty(languageCode))
                throw new ArgumentNullException("languageCode");
            //Remove forbidden characters
            newValue = newValue.Replace("§","").Replace("|","");
            //Make sure old value is correctly formatted
            if (!localizedString.Value.Contains('|'))
                localizedString = new RSLocalizedString("en-EN|" + localizedString.Value);
            //Split
            string[] languages = localizedString.Value.Split('§');
            // Seeding with the new value means an existing entry for the same code is skipped by
            // ContainsKey below, so it is replaced.
            Dictionary<string,string> strings = new Dictionary<string, string>() {{languageCode, newValue}};
            foreach (var language in languages)
            {
                string[] splitLanguage = language.Split('|');
                string foundLanguageCode = splitLanguage[0];
                string foundLanguageString = splitLanguage[1];
                if (!string.IsNullOrEmpty(foundLanguageCode) && !string.IsNullOrEmpty(foundLanguageString))
                {
                    if (strings.ContainsKey(foundLanguageCode))
                    {
                        //Same language twice, that shouldn't happen, just keep the longest result
                        if (foundLanguageCode != languageCode)
                        {
                            Console.WriteLine("Translation exists twice in the same localizedstring! This should never happen. " + localizedString.Value);
                            if (foundLanguageString.Length > strings[foundLanguageCode].Length)
                            {
                                strings[foundLanguageCode] = foundLanguageString;
                            }
                        }
                    }
                    else
                    {
                        strings.Add(foundLanguageCode, foundLanguageString);
                    }
                }
            }
            //Build sorted string
            StringBuilder builder = new StringBuilder();
            //Get english so that we know what's already in cache (skins)
            string englishString;
            strings.TryGetValue("en-EN", out englishString);
            // Default string ordering of the codes makes the output order stable whatever order
            // the entries arrived in.
            foreach (var stringEntry in strings.OrderBy(x => x.Key).ToList())
            {
                string foundLanguageCode = stringEntry.Key;
                string foundLanguageString = stringEntry.Value;
                //If not empty
                if (string.IsNullOrWhiteSpace(foundLanguageString))
                    continue;
                //If en-EN or the string is not a copy of en-EN
                if (foundLanguageCode == "en-EN" || englishString != foundLanguageString)
                {
                    //Update
                    builder.AppendFormat("{0}|{1}§",foundLanguageCode,foundLanguageString);
                }
            }
            //Remove last §
            if(builder.Length > 0)
                builder.Remove(builder.Length - 1, 1);
            //Return new string
            return new RSLocalizedString(builder.ToString());
        }
    }
}
