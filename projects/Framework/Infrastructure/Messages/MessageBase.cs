/*
 * Defines plain message classes that carry data between parts of the application and have no
 * behaviour of their own. There are two roots: MessageBase carries a set of proxy items with a
 * text, and InformationMessage carries only a text and implements IInformationMessage.
 * ErrorMessage adds an exception to InformationMessage. The framework start-up, loading, reload
 * and restart messages derive from these roots, while NavigateMessage stands apart and describes a
 * destination and how to open it.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces.Messages;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	/// <summary>
	/// Root of the item-carrying messages (saves, model item added and removed); Items and Message
	/// are plain settable properties that start out null.
	/// </summary>
	public class MessageBase
    {
		public IEnumerable<IRSProxyItem> Items { get; set; }
		public string Message { get; set; }
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
    public class ErrorMessage : InformationMessage
    {
        public Exception Error { get; set; }
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
    /// <summary>
    /// What a navigation asks for besides a page type (NavigateMessage.URLType): New opens the
    /// destination anew; it is below zero, so it is never read as a page type.
    /// </summary>
    public static class URLAction
    {
        public const int New = -2;
    }

    public class NavigateMessage : INavigateMessage
    {
        public dynamic Destination { get; set; }
        public bool Popup { get; set; }
        /// <summary>
        /// Starts at -1, a value distinct from URLAction.New (-2) and from eURLType.Popup (14).
        /// </summary>
        public int URLType { get;set; } = -1;
        /// <summary>
        /// The page types a URL opens as: a popup shows it as an external page (PageType.ExternalPageView).
        /// </summary>
        public enum eURLType { Popup = 14 }
        public string PopupName { get; set; }
        public bool OpenInBackground { get; set; }
        private Dictionary<string, object> _parameters = new Dictionary<string, object>(); 
        public Dictionary<string, object> Parameters
        {
            get
            {
                // Recreates an empty dictionary after null has been assigned, so the getter never
                // returns null.
                return _parameters ?? (_parameters = new Dictionary<string, object>());
            }
            set
            {
                _parameters = value;
            }
        }

    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class RestartApplicationMessage : InformationMessage
	{
	}
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class MessageBoxUpdatedMessage : InformationMessage
    {
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class SaveModelMessage : MessageBase
    {
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class SaveNewItemMessage : MessageBase
    {
        public Action<IEnumerable<Data.Model.IRSProxyItem>, System.Exception> callback { get; set; }
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	/// <summary>
	/// Derives from ErrorMessage, so it carries an Error alongside its text, as
	/// FrameworkInitializeFailed does.
	/// </summary>
	public class FrameworkInitialized : ErrorMessage
	{
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class FrameworkLoadingMessage : InformationMessage
    {
        public bool Loading { get; set; }
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class FrameworkInitializeFailed : ErrorMessage
    {
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class FrameworkReloadMessage : InformationMessage
    {
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class ModelItemAdded : MessageBase
    {
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
	public class ModelItemRemoved : MessageBase
    {
    }
}
namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
    /// <summary>
    /// Its Message is separate from MessageBase.Message, since the two roots share no base class;
    /// declaring it after its subclasses is allowed in C#.
    /// </summary>
    public class InformationMessage : Common.Interfaces.Messages.IInformationMessage
	{
		public string Message { get; set; }
	}
}
