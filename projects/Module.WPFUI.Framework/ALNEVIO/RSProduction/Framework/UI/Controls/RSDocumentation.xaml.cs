/*
 * Shows a documentation button for a bound Item, or for one field of it named by Property, and
 * lists matching documentation in a popup. A change to Item or Property runs ItemChanged, which
 * picks one of three lookups: an entity definition gathers documentation across its whole type
 * hierarchy, a plain item matches its own documentation tags, and a field first resolves its field
 * definition through a static cache. The results are wrapped in DocumentContainer groups and
 * stored in Documents, whose setter also refreshes Visible, Color and ToolTipText for the
 * bindings. The popup opens on click or after a 500 ms hover, and closes after the pointer has
 * been away for 500 ms.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
	/// <summary>
	/// Interaction logic for RSDocumentation.xaml
	/// </summary>
	public partial class RSDocumentation : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Identifies the <see cref="Property"/> dependency property. 
		/// </summary>
		public static readonly DependencyProperty PropertyProperty = DependencyProperty.Register("Property", typeof(object), typeof(RSDocumentation), new PropertyMetadata(PropertyNameChanged));

		/// <summary>
		/// Identifies the <see cref="Item"/> dependency property. 
		/// </summary>
		public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(object), typeof(RSDocumentation), new PropertyMetadata(ItemChanged));

		/// <summary>
		/// Identifies the <see cref="AlwaysVisible"/> dependency property. 
		/// </summary>
		public static readonly DependencyProperty AlwaysVisibleProperty = DependencyProperty.Register("AlwaysVisible", typeof(bool), typeof(RSDocumentation), new PropertyMetadata(VisiblityChanged));

		/// <summary>
		/// Shared by every instance and loaded by the first constructor, keyed by ID so that
		/// IsEntityDefinition can test membership.
		/// </summary>
		private static Dictionary<Guid, IRSProxyItem> _entityDefinitions;

		/// <summary>
		/// Holds field lookups keyed by type ID plus field name, with a flag saying whether the
		/// match came from DataTypeChilds; only successful lookups are stored, so a miss is
		/// searched again each time.
		/// </summary>
		private static Dictionary<string, Tuple<dynamic, bool>> _cachedFields = new Dictionary<string, Tuple<dynamic, bool>>();
		private List<DocumentContainer> _documents;

		/// <summary>
		/// Event occurs when a property value changes on this object
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="RSDocumentation"/> class
		/// </summary>
		public RSDocumentation()
		{
			this.InitializeComponent();

			// Only the first instance queries the model; ToDictionary throws if two items share an
			// ID.
			if (_entityDefinitions == null)
				_entityDefinitions = Environment.Current.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSEntityDefinition).ToDictionary(x => x.ID);
		}

		/// <summary>
		/// Visible, Color and ToolTipText all read AlwaysVisible, so their bindings must be told to
		/// refresh.
		/// </summary>
		private static void VisiblityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var doc = d as RSDocumentation;

			doc.NotifyPropertyChanged(nameof(Visible));
			doc.NotifyPropertyChanged(nameof(Color));
			doc.NotifyPropertyChanged(nameof(ToolTipText));
		}

		/// <summary>
		/// Gets the visibility of the documentation button
		/// </summary>
		public Visibility Visible
		{
			get
			{
				// The button shows either when forced by AlwaysVisible or when at least one
				// container exists.
				if (AlwaysVisible || (Documents != null && Documents.Count > 0))
					return Visibility.Visible;
				else
					return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Gets the tooltip of the documentation button
		/// </summary>
		public string ToolTipText
		{
			get
			{
				var environment = Environment.Current;

				if (Documents != null && Documents.Count > 0)
					return environment.GetLanguageString("CLICK_TO_VIEW_DOCUMENTATION");
				else
					return environment.GetLanguageString("NO_DOCUMENTATION_AVAILABLE");
			}
		}

		/// <summary>
		/// Gets the color of the documentation button
		/// </summary>
		public System.Windows.Media.SolidColorBrush Color
		{
			get
			{
				// The grey brush marks a button that is shown only because AlwaysVisible is set
				// and has nothing to open.
				if (AlwaysVisible == true && (Documents == null || Documents.Count == 0))
					return new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color { R = 230, G = 230, B = 230, A = 255 });
				else
					return new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color { R = 78, G = 157, B = 211, A = 255 });
			}
		}

		/// <summary>
		/// Gets or sets if the button should alway be visible
		/// </summary>
		public bool AlwaysVisible
		{
			get { return (bool)this.GetValue(AlwaysVisibleProperty); }
			set { this.SetValue(AlwaysVisibleProperty, value); }
		}

		private static void PropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var rsDocumentation = d as RSDocumentation;

			// Without an Item nothing is loaded yet; the lookup runs once Item is set and
			// ItemChanged reads the current Property.
			if(rsDocumentation.Item != null)
			{
				// Stale documents are cleared before reloading. The field branch of ItemChanged
				// also clears Documents when nothing matches.
				rsDocumentation.Documents = null;
				ItemChanged(d, e);
			}
		}

		private static Tuple<dynamic, bool> GetFieldDefinition(dynamic type, string fieldName)
		{
			// For example, a type whose ID is G and the field "Quantity" give the key G followed
			// directly by "Quantity".
			string key = type.ID.ToString() + fieldName;

			if (_cachedFields.ContainsKey(key))
			{
				return _cachedFields[key];
			}

			var fieldDefinitions = new List<dynamic>(type.FieldDefinitions);
			var definition = fieldDefinitions.FirstOrDefault(x => x.Name == fieldName);

			bool inherited = false;

			// A field that has no direct definition is then looked up among DataTypeChilds by
			// DestinationCaption and is flagged inherited, a flag that GetName later receives.
			if (definition == null)
			{
				var dataTypeChilds = new List<dynamic>(type.DataTypeChilds);

				inherited = true;
				definition = dataTypeChilds.FirstOrDefault(x => x.DestinationCaption == fieldName);
			}

			if (definition != null)
			{
				var tuple = new Tuple<dynamic, bool>(definition, inherited);

				_cachedFields.Add(key, tuple);
				return tuple;
			}
			else if (type.BaseType != type)
			{
				return GetFieldDefinition(type.BaseType, fieldName);
			}

			return null;
		}

		private static bool IsEntityDefinition(dynamic item)
		{
			// Only proxy items whose ID is among the loaded entity definitions count.
			if (item is IRSProxyItem)
			{
				dynamic dynamicItem = item;

				if (_entityDefinitions.ContainsKey(dynamicItem.ID))
					return true;
			}

			return false;
		}

		private static List<dynamic> GetDocumentationsFromItem(dynamic proxyItem)
		{
			var environment = Environment.Current;
			var result = new List<dynamic>();

			// Every item of this entity type is scanned, and a definition is added once for each
			// tag it shares with the item, so sharing two tags lists it twice.
			foreach (dynamic documentationDefinition in environment.Model.GetItems(new Guid("fdfe70c3-bc48-4125-8203-0dc8abf18dec")))
			{
				foreach (dynamic documentationTag in proxyItem.DocumentationTags)
				{
					if(documentationDefinition.DocumentationTags.Contains(documentationTag))
					{
						result.Add(documentationDefinition);
					}
				}
			}

			return result;
		}

		private static List<dynamic> GetBaseTypes(dynamic currentType)
		{
			var types = new List<dynamic>();
			var baseType = currentType.BaseType;

			// The immediate BaseType is added before the check, so a root type that is its own
			// base adds itself once and ends the recursion.
			types.Add(baseType);

			if (baseType != null && baseType != currentType)
				types.AddRange(GetBaseTypes(baseType));

			return types;
		}

		private static List<dynamic> GetInheritingTypes(dynamic basetype)
		{
			var types = new List<dynamic>();

			// Walks all descendants depth first and skips a type listed as its own child.
			foreach (var childType in basetype.ChildTypes)
			{
				if (basetype != childType)
				{
					types.Add(childType);
					types.AddRange(GetInheritingTypes(childType));
				}
			}

			return types;
		}

		private static List<DocumentContainer> GetDocumentationForEntityType(dynamic currentType)
		{
			var result = new List<DocumentContainer>();
			var types = GetInheritingTypes(currentType) as List<dynamic>;

			// A root type appears twice here, once from GetBaseTypes and once from Add, and
			// Distinct removes the duplicate.
			types.AddRange(GetBaseTypes(currentType));
			types.Add(currentType);
            types = types.Distinct().ToList();

            foreach (var type in types)
			{
				var documentations = GetDocumentationsFromItem(type);

				// Types without documentation are left out, and the groups are sorted by Title.
				if (documentations.Count > 0)
				{
					result.Add(new DocumentContainer()
					{
						Item = type as IRSProxyItem,
						Documents = documentations,
						Title = GetName(type)
					});
				}
			}

			return result.OrderBy(x => x.Title).ToList();
		}

		private static void ItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var environment = Environment.Current;

			try
			{
				var rsDocumentation = d as RSDocumentation;
				dynamic item = rsDocumentation.Item;
				// Only the text after the last colon is used, so "Order:Quantity" becomes
				// "Quantity"; a null Property gives null and selects the item path.
				string property = rsDocumentation.Property?.ToString().Split(':').LastOrDefault();

				if(string.IsNullOrEmpty(property))
				{
					if (IsEntityDefinition(item))
					{
						rsDocumentation.Documents = GetDocumentationForEntityType(item);
					}
					else
					{
						// RSOEEDataItem and null items leave Documents unchanged.
						if (!(item is RSOEEDataItem) && item != null)
						{
							var documentations = GetDocumentationsFromItem(item);

							if (documentations.Count > 0)
							{
								rsDocumentation.Documents = new List<DocumentContainer>()
								{
									new DocumentContainer() {
										Item = item,
										Documents = documentations,
										Title = GetName(item)
									}
								};
							}
							else if (rsDocumentation.Documents?.Count > 0)
							{
								rsDocumentation.Documents = new List<DocumentContainer>();
							}
						}
					}
				}
				else
				{
					// The field path clears Documents when no documentation is found for the field.
					var fieldDefinition = GetFieldDefinition(environment.Model.GetItem((Guid)item.EntityTypeID), property);

					if (fieldDefinition != null)
					{
						// The documentation then comes from the tags of the field definition, not
						// from the item.
						item = fieldDefinition.Item1;

						var documentations = GetDocumentationsFromItem(item);

						if (documentations.Count > 0)
						{
							rsDocumentation.Documents = new List<DocumentContainer>()
							{
								new DocumentContainer() {
									Item = item,
									Documents = documentations,
									Title = GetName(item, fieldDefinition.Item2)
								}
							};
						}
						else
							rsDocumentation.Documents = null;
					}
					else
						rsDocumentation.Documents = null;
				}
			}
			catch(Exception ex)
			{
				// On any failure the error is logged and Documents keeps its previous value.
				environment.Log.Error("Error in RSDocumentation control when retrieving documentations", ex);
			}
		}

		private static string GetName(dynamic item, bool destination = false)
		{
			var environment = Environment.Current;

			// Entity definitions get a localized name built from "ENTITY_" and the uppercased
			// caption, field definitions get an empty title, other proxies get their Caption, and
			// anything else gets ToString.
			if (item is IRSProxyItem)
			{
				if (item.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSEntityDefinition)
				{
					return environment.GetLanguageString("ENTITY_" + item.Caption.ToUpper());
				}
				else if (item.EntityTypeID == DataRepositoryShared.RSEntityTypes.RSFieldDefinition)
				{
					return "";
				}
				else
				{
					return item.Caption;
				}
			}
			else
			{
				return item.ToString();
			}
		}

		/// <summary>
		/// Gets or sets the documentations to show
		/// </summary>
		public List<DocumentContainer> Documents
		{
			get
			{
				return _documents;
			}
			set
			{
				// Visible, Color and ToolTipText are derived from Documents, so their bindings are
				// refreshed along with it.
				_documents = value;
				NotifyPropertyChanged(nameof(Documents));
				NotifyPropertyChanged(nameof(Visible));
				NotifyPropertyChanged(nameof(Color));
				NotifyPropertyChanged(nameof(ToolTipText));
			}
		}

		/// <summary>
		/// Gets or sets the item to show documentation for
		/// </summary>
		public object Item
		{
			get { return this.GetValue(ItemProperty); }
			set { this.SetValue(ItemProperty, value); }
		}

		/// <summary>
		/// Gets or sets the property to show documentation for
		/// </summary>
		public object Property
		{
			get { return this.GetValue(PropertyProperty); }
			set { this.SetValue(PropertyProperty, value); }
		}

		/// <summary>
		/// Notifies when a property value has changed
		/// </summary>
		/// <param name="propertyName">The name of the property that has changed</param>
		protected void NotifyPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// With nothing to show, clicking the button does nothing.
			if (Documents != null && Documents.Count > 0)
				popup.IsOpen = true;
		}

		private void RSPageLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Clicking a page link inside the popup closes it.
			popup.IsOpen = false;
		}

		/// <summary>
		/// One group holds the item the documentation belongs to, its matching documentation
		/// definitions and the title shown for it.
		/// </summary>
		public class DocumentContainer
		{
			public IRSProxyItem Item { get; set; }
			public List<dynamic> Documents { get; set; }
			public string Title { get; set; }
		}

		private void Button_MouseEnter(object sender, MouseEventArgs e)
		{
			if(Documents != null && Documents.Count > 0)
			{
				// The 500 ms delay runs on a pool thread, and Dispatcher.Invoke returns to the UI
				// thread before the popup opens, which happens only if the pointer is still over
				// the button.
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					System.Threading.Thread.Sleep(500);

					this.Dispatcher.Invoke(() =>
					{
						if (button.IsMouseOver)
							popup.IsOpen = true;
					});
				});
			}
		}

		private void popup_MouseLeave(object sender, MouseEventArgs e)
		{
			if(Documents != null && Documents.Count > 0)
			{
				System.Threading.Tasks.Task.Factory.StartNew(() =>
				{
					System.Threading.Thread.Sleep(500);

					this.Dispatcher.Invoke(() =>
					{
						// The popup closes only if, after the delay, the pointer is over neither
						// the button nor the border, so moving between them keeps it open.
						if (!button.IsMouseOver && !border.IsMouseOver)
							popup.IsOpen = false;
					});
				});
			}
		}
	}
}
