/*
 * Shows blog posts as dashboard cards. GetLatestBlogs reads an RSS feed over HTTP and keeps the
 * first five items as RSSFeed objects. GetScopes offers their titles as scopes, and GetInstance
 * builds one card per title. Each card finds its post again by title through Blog and GetBlog,
 * which reload the list when it is empty or when ReloadScopes has set RefreshFlag. ReloadScopes
 * keeps the last refresh time in local settings and signals a reload once more than an hour has
 * passed. Running a card's command sends a NavigateMessage that opens the post link in a popup.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Converters;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.View;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class BlogCardViewModel : BaseCardViewModel
    {
        /// <summary>
        /// ReloadScopes sets this when the hour has passed, and GetBlog consumes it by reloading
        /// Posts and clearing it.
        /// </summary>
        private bool RefreshFlag;
     
        public List<RSSFeed> Posts { get; set; }

        /// <summary>
        /// Looked up again on every read, so each access can download the feed when Posts is empty
        /// or RefreshFlag is set. Returns null when the download failed or the title is gone.
        /// </summary>
        public RSSFeed Blog
        {
            get
            {
                return GetBlog(Scope.ToString());
            }
        }

        private string Title
        {
            get
            {
                return environment.GetLanguageString("BLOGCARD_TITLE", true);
            }
        }

        public string NiceTypeName
        {
            get { return environment.GetLanguageString("BLOGCARD_NICETYPENAME",true); }
        }

        public string IconPath
        {
            get
            {
                return @"/RSPResource;component/Images/essential/file-group-line-64.png";
            }
        }

        public string Description
        {
            get
            {
                return environment.GetLanguageString("BLOGCARD_DESCRIPTION", true);
            }
        }

        public BlogCardViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcher, ILog log)
            : base(container, environment, dispatcher, log)
        {
        }

        /// <summary>
        /// The scope must be a post title from GetScopes, because Initialize matches it against the
        /// feed through Blog.
        /// </summary>
        public override BaseCardViewModel GetInstance(object scope, DateTime? start, DateTime? end)
        {
            BlogCardViewModel cardModel = this.ResolveWithoutView<BlogCardViewModel>();
            cardModel.Scope = scope;
            cardModel.Initialize();

            return cardModel;

        }

        /// <summary>
        /// The null check comes first, so the hourly check in ReloadScopes runs only once a list
        /// exists. An empty list is returned when the download failed.
        /// </summary>
        public override List<object> GetScopes()
        {
            if (Posts == null || ReloadScopes())
            {
               Posts = GetLatestBlogs();
            }

            if (Posts != null && Posts.Count > 0)
            {
                return Posts.Select(x => x.Title).ToList<object>();
            }

            return new List<object>();
        }

        public override bool DisabledBySanityCheck()
        {
            return false;
        }

        /// <summary>
        /// Example: stored 09:00 and now 10:30 gives 1.5 hours, so the timestamp is rewritten and
        /// true is returned. On the first run the key is only created and false is returned. The
        /// time is written with ToString and read back with Convert.ToDateTime, both in the current
        /// culture.
        /// </summary>
        private bool ReloadScopes()
        {
            var rstime = RSDateTime.Now;
            RefreshFlag = false;

            if (environment.LocalSettings.Variables.ContainsKey("BlogCardLastUpdatedDate"))
            {
                DateTime LastUpdatedDate = Convert.ToDateTime(environment.LocalSettings["BlogCardLastUpdatedDate"]);

                if ((rstime - LastUpdatedDate).TotalHours > 1)
                {
                    environment.LocalSettings["BlogCardLastUpdatedDate"] = rstime.ToString();
                    RefreshFlag = true;
                    return RefreshFlag;
                }
            }
            else
            {
                environment.LocalSettings["BlogCardLastUpdatedDate"] = rstime.ToString();
            }

            return RefreshFlag;
        }

        public override void UpdateInstance(DateTime? start, DateTime? end)
        {
            if (ReloadScopes())
            {
                GetBlog(Scope.ToString());
            }
        }

        public override void ResolveView()
        {
            base.View = this.container.Resolve<BlogCardView>();
        }

        /// <summary>
        /// Sets IsRemove when the list loaded but no item has this title, for instance once newer
        /// posts have pushed it out of the first five.
        /// </summary>
        private RSSFeed GetBlog(string title)
        {
            if (Posts == null || RefreshFlag)
            {
                Posts = GetLatestBlogs();
                RefreshFlag = false;
            }
      
            if (Posts != null && Posts.Count > 0)
            {              
                RSSFeed cardFeed = Posts.Where(x => x.Title == title).FirstOrDefault();

                if (cardFeed == null)
                {
                    IsRemove = true;
                }

                return cardFeed;
            }

            return null;
        }

        private List<RSSFeed> GetLatestBlogs()
        {
            // Incremented only for items actually projected, because Take(5) stops the lazy query.
            // The five posts therefore get priorities 100, 99, 98, 97 and 96 in feed order.
            int RSSFeedOffset = 0;
            string RSSFeedUrl = "https://marketing.vendor.example/blog/rss.xml";

            try
            {
                var readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore };
                using (var reader = XmlReader.Create(RSSFeedUrl, readerSettings))
                {
                    // Any failure, such as a missing or unparsable pubDate, a network error or
                    // invalid XML, ends in the catch and gives null for the whole list. ImageSrc
                    // takes the first img src in the description HTML, and the bundled image is
                    // used only when the element is absent.
                    return XDocument.Load(reader).Descendants("item").Select(x => new RSSFeed()
                    {
                        Title = (string)x.Element("title"),
                        Link = (string)x.Element("link"),
                        PublishedDate = DateTime.Parse((string)x.Element("pubDate"), CultureInfo.InvariantCulture),
                        ImageSrc = x.Element("description") != null ? Regex.Match(x.Element("description").Value, "<img.+?src=[\"'](.+?)[\"'].*?>", RegexOptions.IgnoreCase).Groups[1].Value : @"/RSPResource;component/Images/gs-chaos-net.png",
                        Priority = 100 - RSSFeedOffset++,
                    })
                   .Take(5).ToList();
                }
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the localized title as the popup name and the post link as the destination. Does
        /// nothing when the post can no longer be found.
        /// </summary>
        private void NavigateAction()
        {
            if (Blog != null)
            {
                container.Resolve<IMessenger>().Send(new NavigateMessage(){PopupName=Title,Destination = Blog.Link,URLType= (int)NavigateMessage.eURLType.Popup});
            }          
        }

        public override void Initialize()
        {
            // Read once into a local because each Blog access runs GetBlog. Without a matching
            // post the card keeps its defaults and gets no command.
            var blog = Blog;
            if (blog != null)
            {
                this.Content = environment.GetLanguageString("BLOGCARD_NICETYPENAME", true);
                // Comes from the feed position: 100 for the first item, down to 96.
                base.Priority = (uint)blog.Priority;
                this.CommandText = environment.GetLanguageString("BLOGCARD_COMMANDTEXT", true);
                this.Command = new RelayCommand(new Action(this.NavigateAction));
                this.Foreground = ColorContrastConverter.GetContrastColor(Colors.Black);
            }
        }

    }

    public class RSSFeed
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string ImageSrc { get; set; }
        public DateTime PublishedDate { get; set; }
        public string Description { get; set; }
        public int Priority { get; set; }

        public override string ToString()
        {
            return this.Title;
        }
    }
}
