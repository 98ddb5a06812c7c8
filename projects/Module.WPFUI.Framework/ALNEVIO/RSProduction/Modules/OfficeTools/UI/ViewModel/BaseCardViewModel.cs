// Base of the start page cards that CardService creates, keeps and shows: a card type is a
// prototype that lists its scopes and makes one card per scope; a card refreshes itself over a
// date range and may be hidden, pinned or marked for removal.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public abstract class BaseCardViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
        protected readonly IUnityContainer container;
        protected readonly IEnvironment environment;
        protected readonly IDispatcherHelper dispatcher;
        protected readonly ILog log;

        private object content;
        private bool hidden;
        private bool isHot;

        protected BaseCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container)
        {
            this.container = container;
            this.environment = environment;
            this.dispatcher = dispatcher;
            this.log = log;
        }

        /// <summary>
        /// The name CardService saves a card under and resolves it back from.
        /// </summary>
        [JsonIgnore]
        public string TypeName => GetType().FullName;

        public object Scope { get; set; }

        [JsonIgnore]
        public List<object> EnabledScopes { get; set; } = new List<object>();

        public uint Priority { get; set; }

        public bool IsPinned { get; set; }

        public bool IsRemove { get; set; }

        public bool Hidden
        {
            get { return hidden; }
            set { hidden = value; NotifyPropertyChanged("Hidden"); }
        }

        public bool IsHot
        {
            get { return isHot; }
            set { isHot = value; NotifyPropertyChanged("IsHot"); }
        }

        public DateTime Timestamp { get; set; }

        [JsonIgnore]
        public object Content
        {
            get { return content; }
            set { content = value; NotifyPropertyChanged("Content"); }
        }

        [JsonIgnore]
        public Color Foreground { get; set; }

        [JsonIgnore]
        public ICommand Command { get; set; }

        [JsonIgnore]
        public string CommandText { get; set; }

        [JsonIgnore]
        public string CommandDescription { get; set; }

        public override string ToString()
        {
            return Scope?.ToString() ?? base.ToString();
        }

        /// <summary>
        /// A new card of the given type, without its view: CardService resolves the view only for
        /// the cards it shows.
        /// </summary>
        protected T ResolveWithoutView<T>() where T : BaseCardViewModel
        {
            return container.Resolve<T>();
        }

        public abstract BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end);

        public abstract List<object> GetScopes();

        public abstract bool DisabledBySanityCheck();

        public virtual void UpdateInstance(DateTime? start, DateTime? end)
        {
        }

        public virtual void ResolveView()
        {
        }

        public virtual void Initialize()
        {
        }
    }

    /// <summary>
    /// An item of user news that the news card offers and UserNewsContentViewModel shows as HTML.
    /// </summary>
    public class Article
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// Card with one scope per user news article. No part of the program publishes articles, so the
    /// card offers no scopes until articles are given to it.
    /// </summary>
    public class UserNewsCardViewModel : BaseCardViewModel
    {
        public UserNewsCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
        }

        public List<Article> Articles { get; set; } = new List<Article>();

        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            var card = ResolveWithoutView<UserNewsCardViewModel>();
            card.Articles = Articles;
            card.Scope = scope;
            card.Initialize();
            return card;
        }

        public override List<object> GetScopes()
        {
            return Articles.ConvertAll(x => (object)x.Title);
        }

        public override bool DisabledBySanityCheck()
        {
            return false;
        }

        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
            IsRemove = !Articles.Exists(x => Equals(x.Title, Scope));
        }

        public override void ResolveView()
        {
            View = container.Resolve<View.TextCardView>();
        }

        public override void Initialize()
        {
            Content = Scope;
            Timestamp = DateTime.Now;
        }
    }
}
