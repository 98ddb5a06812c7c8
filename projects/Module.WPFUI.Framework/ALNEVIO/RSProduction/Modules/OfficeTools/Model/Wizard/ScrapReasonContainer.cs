/*
 * Wraps a dynamically typed scrap reason object for a WPF wizard. It copies the object's name,
 * color, comment flag and OEE flag into properties that raise change notifications only when a
 * value differs. Assigning ScrapReason, directly or through the constructor, re-reads those values
 * from the new object.
 */
using ALNEVIO.RSProduction.Framework.Model;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.Model.Wizard {
    public class ScrapReasonContainer : PropertyChangedBase {

        #region Variables

        private string name;
        private Color color;
        private bool forceComment;
        private bool excludeFromOEE;
        private bool excludeFromSchedule;
        /// <summary>
        /// Its members are bound at run time, so if ReasonName, Color, ExcludeFromOEE or
        /// ForceComment is missing, the failure shows up only when LoadScrapReason reads it.
        /// </summary>
        private dynamic scrapReason;

        #endregion

        #region Constructors

        public ScrapReasonContainer() { }
        public ScrapReasonContainer( dynamic scrapReason ) {
            LoadScrapReason( scrapReason );
        }

        #endregion

        #region Methods

        private void LoadScrapReason( dynamic scrapReason ) {
            // The ScrapReason setter stores the object and calls this method again, and in that
            // inner call the value is unchanged, so recursion stops after one pass. In the
            // constructor, the inner call copies the four values, then this outer call copies them
            // again, and the setters raise no second notification.
            ScrapReason = scrapReason;
            Name = scrapReason.ReasonName;
            Color = scrapReason.Color;
            ExcludeFromOEE = scrapReason.ExcludeFromOEE;
            ForceComment = scrapReason.ForceComment;
        }

        #endregion

        #region Properties

        public string Name {
            get => name;
            set {
                if (name != value) {
                    name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }
        public Color Color {
            get => color;
            set {
                if (color != value) {
                    color = value;
                    NotifyPropertyChanged(nameof(Color));
                }
            }
        }
        public bool ForceComment {
            get => forceComment;
            set {
                if (forceComment != value) {
                    forceComment = value;
                    NotifyPropertyChanged(nameof(ForceComment));
                }
            }
        }
        public bool ExcludeFromOEE {
            get => excludeFromOEE;
            set {
                if (excludeFromOEE != value) {
                    excludeFromOEE = value;
                    NotifyPropertyChanged(nameof(ExcludeFromOEE));
                }
            }
        }
        /// <summary>
        /// LoadScrapReason does not copy this flag, so it keeps its earlier value when the wrapped
        /// object changes.
        /// </summary>
        public bool ExcludeFromSchedule {
            get => excludeFromSchedule;
            set {
                if (excludeFromSchedule != value) {
                    excludeFromSchedule = value;
                    NotifyPropertyChanged(nameof(ExcludeFromSchedule));
                }
            }
        }
        
        /// <summary>
        /// This setter raises no notification of its own; listeners see only the copied properties
        /// whose values changed.
        /// </summary>
        public dynamic ScrapReason {
            get => scrapReason;
            set {
                if (scrapReason != value) {
                    scrapReason = value;
                    LoadScrapReason(value);
                }
            }
        }

        #endregion

    }
}
