/*
 * Code-behind for a diagram view where double-clicking a TextBlock sets the view model's
 * ModelFilter to the name of the related entity.
 */
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.EntityModel;
using System.Windows.Input;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View {
    public partial class EntityModelView : UserControl, IEntityModelView {
        #region constructor

        public EntityModelView() {
            InitializeComponent();
        }

        private void DoubleClickHandler(object sender, MouseButtonEventArgs e) {
            // Single clicks reach this handler too, and only ClickCount 2 acts.
            if (e.ClickCount == 2) {
                try {
                    if ((sender as TextBlock).Tag != null) {
                        // Members are read through dynamic, so a wrong shape or Tag type only
                        // fails at runtime. When no ID matches, shape is null, and the later Name
                        // access throws into the empty catch.
                        IShape shape = (from IShape x in diagram.Shapes where ((dynamic)x).Content.Entity.ID == ((dynamic)(sender as TextBlock).Tag).DataType.ID select x).FirstOrDefault();
                        if (this.DataContext is EntityModelViewModel) {
                            ((EntityModelViewModel)this.DataContext).ModelFilter = (string)((dynamic)shape).Content.Entity.Name;
                        }
                    }
                }
                catch {
                }
            }
        }

        #endregion
    }
}
