/*
 * Runs the start screen's search: it loads start sections from the data model and shows only those
 * the current user's groups allow. It also runs each section's update script against the typed
 * term on a background task. The SearchTerm setter picks one of three paths: search once there are
 * three or more characters, reset when the text is empty, or otherwise show a not-enough-input
 * message. StartSearch cancels the previous search through a shared CancellationTokenSource under
 * a lock, updates sections off the UI thread, then uses the dispatcher to publish
 * ActiveStartSections and the nothing-found state. Each RSStartSection runs its backend script
 * through the Python host and rebuilds its XAML view on the dispatcher when the backend's view
 * markup changes.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.Services;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.View.Generic;
using ALNEVIO.RSProduction.Utils;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
  public class RSStartViewModel : ViewModelBase
  {
    private readonly IPythonHost python;
    private readonly IEnvironment env;
    private readonly IDataModel model;
    private readonly IDispatcherHelper dispatch;
    /// <summary>
    /// Belongs to the latest search; StartSearch cancels it before replacing it, so an earlier,
    /// slower search stops updating sections and never publishes its results.
    /// </summary>
    private CancellationTokenSource cancelTaskToken;
    private string searchTerm;
    private bool nothingFound;
    private string nothingFoundReason = "";
    /// <summary>
    /// Lets HasSearchTerm report true while the user types, before SearchTerm holds text; cleared
    /// whenever SearchTerm changes or the menu resets.
    /// </summary>
    private bool isTyping;
    /// <summary>
    /// Serializes StartSearch so that cancelling the old token and installing the new one happen as
    /// a single step.
    /// </summary>
    private readonly string locker = "_locker";
    private bool searching;
    private readonly string notEnoughInputToSearchLanguageString;
    private readonly string nothingFoundForInputLanguageString;
    /// <summary>
    /// When true, an empty term still runs a search (ResetMenu calls StartSearch with an empty
    /// command), so sections can show default content.
    /// </summary>
    private readonly bool fetchDefaultSections;
    private bool startIsVisible;

    private Task OnGoingTask
    {
      get;set;
    }
    /// <summary>
    /// Sections must exist before ResetMenu runs, because it hides them and may start the default
    /// search.
    /// </summary>
    public RSStartViewModel(IUnityContainer container, bool fetchDefaultSections) : base(container)
    {
      env = container.Resolve<IEnvironment>();
      model = container.Resolve<IDataModel>();
      dispatch = container.Resolve<IDispatcherHelper>();
      python = container.Resolve<IPythonHost>();
      this.fetchDefaultSections = fetchDefaultSections;
      AllStartSections = new List<RSStartSection>();
      InitStartSections();
      ResetMenu();
      TextBoxEnabled = true;
      nothingFoundForInputLanguageString = env.GetLanguageString("SEARCH_NOTHING_FOUND_FOR", true);
      notEnoughInputToSearchLanguageString = env.GetLanguageString("SEARCH_NOT_ENOUGH_INPUT", true);
      EmptyTerm = env.GetLanguageString("EMPTY_START_TERM", true);
    }

    public bool IsBusy { get; set; }

    /// <summary>
    /// Wraps each stored section item, highest Priority first, unless a section with the same
    /// backend ID is already listed, so repeated calls add only new items. Does nothing when model
    /// is null.
    /// </summary>
    private void InitStartSections()
    {
      if (model != null)
      {
        var startSections = model
                            .GetItems(RSEntityTypes.RSStartSection, true)
                            .OrderByDescending(x => ((dynamic)x).Priority)
                            .ToList<IRSProxyItem>(); // loads all

        if (AllStartSections == null)
          AllStartSections = new List<RSStartSection>();

        foreach (IRSProxyItem section in startSections)
        {
          if (AllStartSections.Count(x => x.BackendInstance != null && x.BackendInstance.ID == section.ID) <= 0)
          {
            var item = new RSStartSection(section, python, dispatch, env);
            AllStartSections.Add(item);
          }
        }
      }
    }

    public string EmptyTerm
    {
      get; set;
    }
    public string SearchTerm
    {
      get { return searchTerm; }
      set
      {
        if (searchTerm != value)
        {
          searchTerm = value;
          isTyping = false;
          NotifyPropertyChanged("SearchTerm");
          NotifyPropertyChanged("HasSearchTerm");
          // Examples: "abc" searches, "" resets, and "ab" hides all sections with the
          // not-enough-input reason when fetchDefaultSections is false. When it is true, one or
          // two characters leave the current results as they are.
          if (!string.IsNullOrEmpty(searchTerm) && (searchTerm.Length > 2))
          {
            Update();
          }
          else
          {
            if (searchTerm.Length == 0)
            {
              ResetMenu();
            }
            else
            {
              if (!fetchDefaultSections)
              {
                NothingFound = true;
                NothingFoundReason = notEnoughInputToSearchLanguageString;

                AllStartSections.ForEach( (x) => { x.IsVisible = false; });
                NotifyPropertyChanged("ActiveStartSections");
              }
            }
          }
        }
      }
    }

    public bool NothingFound
    {
      get { return nothingFound; }
      set
      {
        if (nothingFound != value)
        {
          nothingFound    = value;
          NotifyPropertyChanged("NothingFound");
        }
      }
    }

    public string NothingFoundReason
    {
      get { return nothingFoundReason; }
      set
      {
        if (nothingFoundReason != value)
        {
          nothingFoundReason = value;
          NotifyPropertyChanged("NothingFoundReason");
        }
      }
    }

    /// <summary>
    /// Called by the view to flag typing in progress; only HasSearchTerm is refreshed and no search
    /// starts.
    /// </summary>
    public void IsTyping(bool typing)
    {
      isTyping = typing;
      NotifyPropertyChanged(() => HasSearchTerm);
    }

    /// <summary>
    /// Writes the field, not SearchTerm, so the setter's search logic is not re-entered, then
    /// raises the SearchTerm and HasSearchTerm notifications itself.
    /// </summary>
    private void ResetMenu()
    {
      searchTerm    = "";
      isTyping      = false;
      NothingFound  = false;
      Searching = false;
      AllStartSections.ForEach((x) => { x.IsVisible = false; });
      if (fetchDefaultSections)
        StartSearch("");
      else
        NotifyPropertyChanged("ActiveStartSections");
      NotifyPropertyChanged("SearchTerm");
      NotifyPropertyChanged("HasSearchTerm");
    }

    private void Update()
    {
      Update(searchTerm);
    }

    private void Update(string command)
    {
      StartSearch(command);
    }

    public bool TextBoxEnabled
    {
      get; set;
    }

    public bool HasSearchTerm
    {
      get { return !string.IsNullOrEmpty(searchTerm) || isTyping; }
    }

    /// <summary>
    /// Raises two TextBoxEnabled changes in a row, so the bound text box is briefly disabled and
    /// then re-enabled; the property ends true.
    /// </summary>
    public void RefreshSearch()
    {
      TextBoxEnabled = false;
      NotifyPropertyChanged("TextBoxEnabled");
      TextBoxEnabled = true;
      NotifyPropertyChanged("TextBoxEnabled");
    }

    /// <summary>
    /// The term is lowercased and trimmed before it reaches the scripts, e.g. "  Foo " becomes
    /// "foo". The token is checked between sections, before dispatching and again inside the
    /// dispatched callback, so a superseded search neither keeps running scripts nor overwrites
    /// NothingFound or Searching.
    /// </summary>
    private void StartSearch(string cmd)
    {
      lock (locker)
      {
        Searching = true;
        if (cancelTaskToken != null)
          cancelTaskToken.Cancel();
        cancelTaskToken = new CancellationTokenSource();

        CancellationToken ct = cancelTaskToken.Token;
        string command = cmd.ToLower().Trim();

        OnGoingTask = Task.Run( () => 
        {
          // Sections update one after another on a pool thread; each Update may block on the
          // Python script and on the dispatcher inside Refresh.
          foreach (RSStartSection subview in EnabledStartSections)
          {
            if (ct.IsCancellationRequested)
              break;
            subview.Update(command);
          }
          if (!ct.IsCancellationRequested)
          {
            dispatch.Invoke(() =>
            {
              if (ct.IsCancellationRequested)
                return;
              NotifyPropertyChanged(() => ActiveStartSections);
              if (ActiveStartSections.Count == 0)
              {
                NothingFound = true;
                // Uses the searchTerm field rather than the trimmed command, so the message shows
                // the text as typed.
                NothingFoundReason = nothingFoundForInputLanguageString + " '" + searchTerm + "' ";
              }
              else
              {
                NothingFound = false;
              }
              // Only a search that completes without being cancelled clears Searching; a cancelled
              // one leaves it to the search that replaced it.
              Searching = false;
            });
          }
        },ct);
      }
    }

    public bool Searching
    {
      get { return searching; }
      set
      {
        if (searching != value)
        {
          searching = value;
          NotifyPropertyChanged("Searching");
        }
      }
    }

    /// <summary>
    /// Recomputed on each get, so it reflects both group permissions and the IsVisible flag each
    /// script set.
    /// </summary>
    public List<RSStartSection> ActiveStartSections
    {
      get { return EnabledStartSections.Where(x => x.IsVisible).OrderByDescending(x=> x.Priority  ).ToList() ;  }
    } // visible

    private List<RSStartSection> AllStartSections { get; set; }

    /// <summary>
    /// A super admin gets the AllStartSections list itself. Other users get a new list of the
    /// sections whose backend UserGroups share at least one item with the user's Groups. A user
    /// without a Groups property gets an empty list, which makes every search end in NothingFound.
    /// </summary>
    private List<RSStartSection> EnabledStartSections
    {
      get
      {
        List<RSStartSection> ret = new List<RSStartSection>();

        if (((dynamic)env.CurrentUser).ID == RSInstances.RSSuperAdmin)
          return AllStartSections; // admins can see everything...
        else if (TypeHelper.PropertyExists((dynamic)env.CurrentUser, "Groups"))
        {
          IEnumerable<IRSProxyItem> userGroups = (IEnumerable<IRSProxyItem>)((dynamic)env.CurrentUser).Groups;
          foreach (RSStartSection section in AllStartSections)
          {
            if (((IEnumerable<IRSProxyItem>)((dynamic)section.BackendInstance).UserGroups).Intersect(userGroups).Count() > 0)
              ret.Add(section);
          }
        }
        return ret;
      }
    }
    public String AssemblyVersion
    {
      get { return TypeHelper.GetAssemblyVersion(); }
    }
    public String AssemblyDate
    {
      get { return TypeHelper.GetAssemblyDateString(); }
    }
    public bool StartIsVisible
    {
      get
      {
        return startIsVisible;
      }
      set
      {
          if (startIsVisible != value) //setter is invoked for startup ctor
          { 
            startIsVisible = value;
            NotifyPropertyChanged(() => StartIsVisible);
            if (startIsVisible)
            {
              if (View is RSStartView) // re focus in textbox
              {
                dispatch.Invoke(() => 
                {
                  RefreshSearch();
                });
              }
            }
            else
            {
              // Hiding the start screen with an empty term resets the menu, which reruns the
              // default search when fetchDefaultSections is true; a non-empty term is kept for the
              // next time the screen is shown.
              if(searchTerm.Length < 1)
                ResetMenu();
            }
          }
        
      }
    }

    public class RSStartSectionItem : PropertyChangedBase
    {
      public string Name
      {
        get;set;
      }
      public object Object
      {
        get;
        set;
      }
    }

    /// <summary>
    /// Wraps one backend start-section item: Update runs the item's UpdateScript with the search
    /// term and stores the returned Results, and Refresh builds or refreshes the XAML view on the
    /// dispatcher.
    /// </summary>
    public class RSStartSection : PropertyChangedBase
    {
      private readonly IDispatcherHelper dispatch;
      private readonly IPythonHost python;
      private string name = "";
      private int priority = 0;
      private string resolvedView = "";
      public RSStartSection()
      {
        
      }
      public RSStartSection(dynamic backend, IPythonHost python, IDispatcherHelper dispatch, IEnvironment environment)
      {
        this.python = python;

        this.dispatch = dispatch;
        Name = backend.Name;
        Priority = backend.Priority;
        BackendInstance = backend;
        Environment = environment;

        // The script receives this section and the term. IsVisible is never set true here, so
        // making a section visible is left to the script. An exception hides the section; a
        // visible section is refreshed after each run.
        Update = new Action<string>((script) =>
        {
          try
          {
            Results = python.ExecuteExpression(((dynamic)BackendInstance).UpdateScript.Value, this, script);
          }
          catch (Exception)
          {
              IsVisible = false;
          }
          if (IsVisible)
            Refresh();
        });
        // Builds the view at construction so it exists before the first search.
        Refresh();
      }


      /// <summary>
      /// Recreates the view only when the backend's View markup differs from what was last built;
      /// otherwise it just raises a Results change so bindings re-read the new list. A creation
      /// error is logged and leaves resolvedView unchanged, so the next Refresh tries again.
      /// </summary>
      public void Refresh()
      {
        if (ResolveView)
        { 
          if (this.BackendInstance != null)
          {
            dispatch.Invoke(() =>
            {
              try
              {
                // Detaches the old view from this section before it is replaced.
                if (this.View != null)
                  this.View.DataContext = null;
                this.View = XamlService.CreateUserControl(((dynamic)this.BackendInstance).View.Value);
                this.View.DataContext = this;
                resolvedView = ((dynamic)this.BackendInstance).View.Value;
                NotifyPropertyChanged(() => this.View);
              }
              catch (Exception e)
              {
                ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.Log.Information(e.Message, "Refresh");
              }
            });
          }
        }
        else
        {
          if (this.View != null)
          {
            dispatch.Invoke(() => NotifyPropertyChanged(() => Results));
          }
        }
      }

      public IEnvironment Environment
      {
        get;set;
      }

      public string Name 
      {
        get
        {
          return name;
        }
        set
        {
          if (name != value)
          {
            name = value;
            NotifyPropertyChanged(() => name);
          }
        }
      }

      /// <summary>
      /// Read from the backend when one is set, so the stored value is used only for sections
      /// without a backend.
      /// </summary>
      public int Priority
      {
        get
        {
          if (BackendInstance != null)
            return ((dynamic)BackendInstance).Priority;
          return priority;
        }
        set
        {
          if (value != priority)
          {
            priority = value;
            NotifyPropertyChanged(() => Priority);
          }
        }
      }

      public bool IsVisible
      {
        get; set;
      }

      public List<RSStartSectionItem> Results
      {
        get; set;
      }            

      public IRSProxyItem BackendInstance
      {
        get; set;
      }

      public FrameworkElement View
      {
        get; set;
      }

      /// <summary>
      /// With a backend, true when its View markup differs from resolvedView; nothing has been
      /// built on the first call, so any new markup triggers a build. Without a backend, true only
      /// while View is null.
      /// </summary>
      public bool ResolveView
      {
        get
        {
          return (BackendInstance != null) ? 
            ((string)((dynamic)BackendInstance).View.Value) != resolvedView
            : (View == null);
        }
      }

      public Action<string> Update
      {
        get; set;
      }
    }

  }
}
