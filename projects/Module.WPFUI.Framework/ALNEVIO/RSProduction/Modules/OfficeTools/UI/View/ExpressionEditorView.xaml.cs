/*
 * WPF user control for the expression editor, loading its markup when constructed and exposing the
 * control's DataContext through IView.
 */
using System;
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.View;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public partial class ExpressionEditorView : UserControl, IExpressionEditorView
    {
        public ExpressionEditorView()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            { }
        }

        #region IView Members

        /// <summary>
        /// Explicit implementation, so code holding IView reads and writes the same DataContext
        /// that WPF bindings use.
        /// </summary>
        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        #endregion
    }
}
