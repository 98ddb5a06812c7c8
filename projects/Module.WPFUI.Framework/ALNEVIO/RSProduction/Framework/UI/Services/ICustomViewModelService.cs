/*
 * Declares how a stored view model and a custom page become a ready view model; both arguments are
 * untyped.
 */
using System.Windows.Controls;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Framework.UI.Services
{
	public interface ICustomViewModelService
	{
		/// <summary>
		/// CustomViewModelService clones obj, initialises it, and loads the page's XAML as its
		/// child view.
		/// </summary>
		object CloneRSViewModel(object obj, object customPage);
	}
}
