/*
 * Holds the settings of one pinned tab as plain mutable properties: an icon, a destination, header
 * text, an icon path, a compact flag, a numeric URL type and a dictionary of parameters keyed by
 * string.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel {
    public class PinnedTabSettings {
        public object Icon {
            get;
            set;
        }

        public object Destination {
            get;
            set;
        }

        public string Header {
            get;
            set;
        } = "";

        public string IconPath {
            get;
            set;
        } = "";

        /// <summary>
        /// The getter creates a new empty dictionary whenever the field is null, so assigning null
        /// effectively resets the parameters and readers never receive null.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> Parameters {
            get {
                if (parameters == null) {
                    parameters = new System.Collections.Generic.Dictionary<string, object>();
                }

                return parameters;
            }
            set => parameters = value;
        }


        public int URLType
        {
            get;
            set;
        } = -1;


        public bool Compact
        {
            get;
            set;
        }

        private System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();

    }

}
