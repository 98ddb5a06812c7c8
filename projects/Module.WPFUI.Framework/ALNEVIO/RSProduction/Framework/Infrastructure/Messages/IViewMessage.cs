/*
 * Declares the payload view messages carry: a set of proxy items, a text and a view model.
 */
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages {
	public interface IViewMessage {
		IEnumerable<IRSProxyItem> Items { get; set; }
		string Message { get; set; }
        ViewModelBase Model { get; set; }
	}
}
