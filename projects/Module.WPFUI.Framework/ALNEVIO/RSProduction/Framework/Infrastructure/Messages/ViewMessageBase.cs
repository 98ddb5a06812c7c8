/*
 * Provides the base implementation of IViewMessage with plain settable auto-properties.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages 
{
	/// <summary>
	/// The message types in this namespace, other than ShowDetailsViewMessage, derive from this
	/// class.
	/// </summary>
	public class ViewMessageBase : IViewMessage
	{
		public IEnumerable<IRSProxyItem> Items { get; set; }
		public string Message { get; set; }
        public ViewModelBase Model { get; set; }
	}
}
