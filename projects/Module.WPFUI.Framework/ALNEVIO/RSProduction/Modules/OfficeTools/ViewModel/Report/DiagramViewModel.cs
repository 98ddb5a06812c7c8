/*
 * Edits a graph entity as a Telerik diagram. The selected graph proxy item is wrapped in an
 * RSGraph source, which builds RSNode and RSNodeLink view models from the graph's Nodes and from
 * each node's IncomingLinks. These view models write position, size, color and link endpoints
 * straight onto their dynamic proxy items, so diagram edits change the model objects directly.
 * Creating or removing shapes and links in the diagram creates, saves, or disables and saves model
 * items through the environment's Model. The Save command first drops links that lack an endpoint,
 * then saves each node, each link and the graph.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls.Diagrams;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using ILink = Telerik.Windows.Diagrams.Core.ILink;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Windows.Media;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using System.Collections.Generic;
using Telerik.Windows.Diagrams.Core;
using System.Windows;
using Library.DataProxy.Model;
using System;
using System.Linq;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report
{
  /// <summary>
  /// CurrentItem from IDetailsViewModel reads and writes SelectedGraph, so assigning it reloads the
  /// whole diagram.
  /// </summary>
  public class DiagramViewModel : ViewModelBase, IDetailsViewModel
  {
    private IRSProxyItem _selectedGraph = null;
    IEnvironment _environment;
    IUnityContainer _container;
    IWindowController _windowController;
    public DiagramViewModel(IUnityContainer container, IRSProxyItem item, bool newItem, ITypeResolver resolver, IWindowController windowController) : base(container)
    {
      _environment = container.Resolve<IEnvironment>();
      _container = container;
      _windowController = windowController;

      // GraphSource must exist before SelectedGraph is assigned, because the SelectedGraph setter
      // writes into GraphSource.Graph.
      GraphSource = new RSGraph(_environment);
      SelectedGraph = item;

      // A new item is saved once, right after it has been loaded into the diagram.
      if (newItem)
        _environment.Model.Save(item);

      AddNode = new RelayCommand<IRSProxyItem>(AddNodeAction);
      Save = new RelayCommand(() => GraphSource.SaveAndClean());
      // The details view model is looked up by the selected item's entity type ID as a string, and
      // item and newItem=false are passed as constructor overrides.
      ShowDetails = new RelayCommand<IRSProxyItem>((selected) =>
      {
        IDetailsViewModel model = _container.Resolve<IViewModelLocator>().Locate<IDetailsViewModel>(selected.EntityTypeID.ToString(),
          new ParameterOverride("item", selected),
          new ParameterOverride("newItem", false));

        _windowController.ShowViewPopup((ViewModelBase)model, false, selected.Caption, null, null, null, 798, 598, true);
      });

      BuildNodeTypes();
    }

    /// <summary>
    /// x is expected to be an entry from NodeTypes, and its ID becomes the entity type of the new
    /// node; AddNewNode then attaches, names and saves that node.
    /// </summary>
    void AddNodeAction(IRSProxyItem x)
    {
      IRSProxyItem node = _environment.Model.CreateNew(x.ID);
      GraphSource.AddNewNode(node);
    }

    public string Caption
    {
      get
      {
        if (_selectedGraph != null && !string.IsNullOrEmpty(_selectedGraph.Caption))
          return _selectedGraph.Caption;

        return "Unnamed";
      }
    }

    /// <summary>
    /// Walks each entity definition up its BaseType chain and keeps it if it, or its base at any
    /// step, is RSNode. Example: C with base B, and B with base RSNode; C fails both tests, the
    /// walk moves to B, B.BaseType is RSNode, so C is added. The break prevents the same definition
    /// from being added twice.
    /// </summary>
    public void BuildNodeTypes()
    {
      NodeTypes = new List<IRSProxyItem>();

      var items = _environment.Model.GetItems(RSEntityTypes.RSEntityDefinition, true);

      foreach(var item in items)
      {
        dynamic type = item;

        while (true)
        {
          if (type.ID == RSEntityTypes.RSNode || type.BaseType.ID == RSEntityTypes.RSNode)
          {
            NodeTypes.Add(item);
            break;
          }

          // The walk ends at a type that is its own base or at the RSEntityDefinition root, so a
          // self-referencing root cannot loop forever.
          if (type.ID != type.BaseType.ID && type.ID != RSEntityTypes.RSEntityDefinition)
            type = type.BaseType;
          else
            break;
        }
      }
    }

    public List<IRSProxyItem> NodeTypes { get; set; }

    public IRSProxyItem SelectedGraph
    {
      get
      {
        return _selectedGraph;
      }
      set
      {
        // Assigning the value rebuilds all diagram items. The change notification is raised for
        // GraphSource, so bindings on the diagram source refresh.
        _selectedGraph = value;
        GraphSource.Graph = _selectedGraph;
        NotifyPropertyChanged(() => GraphSource);
      }
    }

    public RSGraph GraphSource { get; set; }

    public RelayCommand<IRSProxyItem> AddNode { get; set; }
    public RelayCommand<IRSProxyItem> ShowDetails { get; set; }

    public void AddNodeAction(object item)
    {
      if (item == null)
        return;
    }

    #region IDetailsViewModel
    public RelayCommand Close
    {
      get
      {
        throw new NotImplementedException();
      }

      set
      {
        throw new NotImplementedException();
      }
    }

    public RelayCommand Save { get; set; }

    public RelayCommand SaveAndClose
    {
      get
      {
        throw new NotImplementedException();
      }

      set
      {
        throw new NotImplementedException();
      }
    }
    public IRSProxyItem CurrentItem
    {
      get
      {
        return SelectedGraph;
      }
      set
      {
        SelectedGraph = value;
      }
    }
    public System.Collections.ObjectModel.ObservableCollection<IRSProxyItem> Items
    {
      get
      {
        throw new NotImplementedException();
      }
    }
    public bool NewItem
    {
      get
      {
        throw new NotImplementedException();
      }
      set
      {
        throw new NotImplementedException();
      }
    }
    public System.Collections.ObjectModel.ObservableCollection<IViewModelBase> References
    {
      get
      {
        throw new NotImplementedException();
      }
    }
    public IRSProxyItem CurrentPart
    {
      get
      {
        return null;
      }
      set
      {
      }
    }
    #endregion

    #region Classes
    /// <summary>
    /// When Source or Target is assigned, the endpoint node's Item is copied into Item.Source or
    /// Item.Destination, which keeps the model link's ends in step with the diagram.
    /// </summary>
    public class RSNodeLink : LinkViewModelBase<RSNode>, ILink
    {
      public dynamic Item { get; set; }

      public RSNodeLink(IRSProxyItem item, RSNode source, RSNode destination)
      {
        Item = item;
        Source = source;
        Target = destination;
      }

      public new RSNode Source
      {
        get
        {
          return base.Source;
        }
        set
        {
          if (value != null)
            Item.Source = value.Item;
          else
            Item.Source = null;

          base.Source = value;
        }
      }
      public new RSNode Target
      {
        get
        {
          return base.Target;
        }
        set
        {
          if (value != null)
            Item.Destination = value.Item;
          else
            Item.Destination = null;

          base.Target = value;
        }
      }
      /// <summary>
      /// The diagram sets endpoints through these untyped members. A value that is neither an
      /// RSNode nor null leaves the endpoint unchanged.
      /// </summary>
      object ILink.Source
      {
        get
        {
          return Source;
        }
        set
        {
          if (value is RSNode)
            Source = value as RSNode;

          if (value == null)
            Source = null;
        }
      }
      object ILink.Target
      {
        get
        {
          return Target;
        }
        set
        {
          if (value is RSNode)
            Target = value as RSNode;

          if (value == null)
            Target = null;
        }
      }
    }

    public class RSNode : NodeViewModelBase
    {
      public dynamic Item { get; set; }
      /// <summary>
      /// Only new items receive the 40x40 size and a default color, written onto the item before
      /// the diagram reads them; existing items keep their stored values.
      /// </summary>
      public RSNode(IRSProxyItem item)
      {
        Item = item;

        if (item.IsNew)
        {
          Width = 40;
          Height = 40;
          Item.Color = new Color() { A = 255, R = 191, B = 238};
        }
      }

      /// <summary>
      /// Because these members hide the base members, position, size and color live only on the
      /// proxy item, and each read builds a fresh value from it.
      /// </summary>
      public new Point Position
      {
        get
        {
          return new Point(Item.X, Item.Y);
        }
        set
        {
          Item.X = value.X;
          Item.Y = value.Y;
        }
      }
      public new double Width
      {
        get
        {
          return Item.Width;
        }
        set
        {
          Item.Width = value;
        }
      }
      public new double Height
      {
        get
        {
          return Item.Height;
        }
        set
        {
          Item.Height = value;
        }
      }
      public new SolidColorBrush Brush
      {
        get
        {
          return new SolidColorBrush(Item.Color);
        }
        set
        {
          // Only the brush's Color is stored; the getter wraps it in a new SolidColorBrush on
          // every read.
          Item.Color = value.Color;
        }
      }
    }

    public class RSGraph : ObservableGraphSourceBase<RSNode, RSNodeLink>
    {
      IEnvironment _environment;
      public RSGraph(IEnvironment environment)
      {
        _environment = environment;
      }

      dynamic _graph;
      public IRSProxyItem Graph
      {
        get
        {
          return _graph;
        }
        // Both collections are cleared, then one RSNode is added per graph node. Links are added
        // only after all nodes exist, so the source of each incoming link can be found by ID. A
        // link whose source is not on this graph is skipped.
        set
        {
          _graph = value;
          InternalItems.Clear();
          InternalLinks.Clear();

          if (_graph != null)
          {
            foreach (var node in _graph.Nodes)
            {
              AddNode(new RSNode(node));
            }

            foreach (var item in InternalItems)
            {
              foreach (var link in item.Item.IncomingLinks)
              {
                var sourceNode = InternalItems.FirstOrDefault(x => x.Item.ID == link.Source.ID);
                if (sourceNode != null)
                  AddLink(new RSNodeLink(link, sourceNode, item));
              }
            }
          }
        }
      }

      /// <summary>
      /// A node created from the diagram is parented to the current graph and saved before its view
      /// model is returned.
      /// </summary>
      public override object CreateNode(IShape shape)
      {
        var item = _environment.Model.CreateNew(RSEntityTypes.RSNode);
        ((dynamic)item).Parent = _graph;
        _environment.Model.Save(item);

        return new RSNode(item);
      }

      public override ILink CreateLink(object source, object target)
      {
        var item = _environment.Model.CreateNew(RSEntityTypes.ProductionFlowLink);
        _environment.Model.Save(item);

        // The dynamic casts let the runtime bind source and target to the RSNode parameters of the
        // constructor.
        return new RSNodeLink(item, (dynamic)source, (dynamic)target);
      }

      /// <summary>
      /// The model link is marked Disabled and saved, not deleted, and only when the base removal
      /// succeeded.
      /// </summary>
      public override bool RemoveLink(RSNodeLink link)
      {
        var b = base.RemoveLink(link);

        if (b)
        {
          link.Item.Disabled = true;
          _environment.Model.Save(link.Item);
        }

        return b;
      }

      /// <summary>
      /// On successful removal the node's item is detached from its graph, marked Disabled and
      /// saved.
      /// </summary>
      public override bool RemoveItem(RSNode node)
      {
        var b = base.RemoveItem(node);

        if (b)
        {
          node.Item.Parent = null;
          node.Item.Disabled = true;
          _environment.Model.Save(node.Item);
        }

        return b;
      }

      public void AddNewNode(IRSProxyItem node)
      {
        _graph.Nodes.Add(node);

        ((dynamic)node).Name = new RSLocalizedString { Value = "Node " + (InternalItems.Count() + 1).ToString() };

        var n = new RSNode(node);
        _environment.Model.Save(node);
        AddNode(n);
      }

      /// <summary>
      /// Links are copied to a list because RemoveLink changes Links during the loop. Removed links
      /// are disabled and saved by RemoveLink before the save passes below run.
      /// </summary>
      public void SaveAndClean()
      {
        foreach(var link in Links.ToList())
        {
          if(link.Source == null || link.Target == null)
          {
            RemoveLink(link as RSNodeLink);
          }
        }

        foreach (var item in Items)
          _environment.Model.Save((item as RSNode).Item);


        foreach (var link in Links)
          _environment.Model.Save((link as RSNodeLink).Item);

        _environment.Model.Save(_graph);
      }
    }
    #endregion
  }
}
