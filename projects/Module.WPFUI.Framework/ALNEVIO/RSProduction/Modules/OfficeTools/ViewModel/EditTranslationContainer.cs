/*
 * Wraps a translation for editing and remembers the text first read from it, so the view can tell
 * whether the user changed it. Only containers flagged as new write each edit straight back into
 * the translation.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure.Model;
using ALNEVIO.RSProduction.Framework.Model;
using System;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel
{
    public class EditTranslationContainer : PropertyChangedBase
    {
        private string text;
        private string originalText;
        private bool isNew;
        public EditTranslationContainer(ITranslation translation, bool isNew = false)
        {
            Translation = translation ?? throw new ArgumentNullException("translation");
            // Runs while isNew is still false, so building the container never writes the value
            // back into the translation.
            Text = translation.Value;
            this.isNew = isNew;
            originalText = Text;
        }
        public ITranslation Translation { get; set; }
        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    if (isNew)
                    {
                        Translation.Value = text;
                    }
                    NotifyPropertyChanged("Text");
                    NotifyPropertyChanged("IsChanged");
                }
            }
        }
        public bool IsChanged
        {
            get 
            {
                // A null or empty starting text never counts as changed: an original of "" with
                // Text "abc" yields false.
                return !string.IsNullOrEmpty(originalText) && Text != originalText;
            }
        }
    }
}
