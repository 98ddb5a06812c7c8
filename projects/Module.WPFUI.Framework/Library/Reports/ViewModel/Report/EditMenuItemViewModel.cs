/*
 * Drives a dialog for editing a menu item. The constructor loads every report tag and user from
 * the model, ordered by caption and user name, and marks the ones already linked to the menu.
 * While the dialog is open the user can create, select or delete tags and pick users, and
 * EnableSave tracks whether saving is allowed. Save writes only the differences back to the menu's
 * Users and Tags and closes the popup. DeleteMenu disables the menu, its page and the item named
 * by the page URL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Library.Reports.View.Report;
using DataRepositoryShared;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report;
using Telerik.Windows.Controls;

namespace Library.Reports.ViewModel.Report
{
    public class EditMenuItemViewModel : ViewModelBase
    {
        private readonly IEnvironment environment;
        private string newTagName;
        private IUnityContainer container;
        private IWindowController windowController;
        /// <summary>
        /// Backing field for UserLimits; it is true when the menu had no users at load time.
        /// </summary>
        private bool userLimits;
        public IRSProxyItem Menu { get; set; }
        public RelayCommand CreateMenuTagCommand { get; private set; }
        public RelayCommand<TagSelect> DeleteMenuTagCommand { get; private set; }
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand DeleteMenuCommand { get; private set; }
        public RelayCommand CheckEnableSaveCommand { get; private set; }
        public string DeleteMenuButtonText { get; private set; }
        public RelayCommand<KeyEventArgs> TagNameChanged { get; private set; }
        public string NewTagName
        {
            get { return newTagName; }
            set {
                newTagName = value;
                NotifyPropertyChanged("NewTagName");
            }
        }

        public List<UserSelect> Users { get; set; } = new List<UserSelect>();
        public ObservableCollection<TagSelect> Tags { get; set; } = new ObservableCollection<TagSelect>();
        public bool DeleteEnabled { get; private set; } = true;
        public bool DisableNameChange { get; set; } = true;
        public bool EnableSave { get; set; } = true;
        /// <summary>
        /// When createMenu is true, the delete button reads CANCEL instead of DELETE, and
        /// DeleteMenu then discards the item without asking for confirmation.
        /// </summary>
        public EditMenuItemViewModel(ILocalDataStore localStore, IUnityContainer container, IEnvironment environment,
            IEventDispatcher eventDispatcher, IDataModel model, IRSProxyItem menu, bool createMenu = false) :
            base(container)
        {
            CreateMenuTagCommand = new RelayCommand(CreateMenuTag);
            DeleteMenuTagCommand = new RelayCommand<TagSelect>(DeleteMenuTag);
            CheckEnableSaveCommand = new RelayCommand(CheckEnableSave);
            SaveCommand = new RelayCommand(Save);
            DeleteMenuCommand = new RelayCommand(DeleteMenu);
            TagNameChanged = new RelayCommand<KeyEventArgs>(TagNameKeyUp);
            Menu = menu;
            CreateMenu = createMenu;
            DeleteMenuButtonText = createMenu
                ? environment.GetLanguageString("CANCEL", true)
                : environment.GetLanguageString("DELETE", true);
            this.environment = environment;
            this.container = container;
            windowController = container.Resolve<IWindowController>();
            //tags
            environment.Model.GetItems(RSEntityTypes.RSReportTag, true).Cast<dynamic>().OrderBy(x => x.Caption).ToList()
                .ForEach(x =>
                {
                    // A tag starts selected if the menu already holds it, and is marked Deletable
                    // only when its Parts collection is empty.
                    Tags.Add(new TagSelect()
                    {
                        Tag = x,
                        Selected = ((dynamic) Menu).Tags.Contains(x),
                        Deletable = x.Parts.Count == 0
                    });
                });
            //users
            UserLimits = ((dynamic) Menu).Users.Count == 0;
            // UserLimits is set before this list is filled. When it is false, the menu's users and
            // the current user start selected. When it is true, no user starts selected.
            environment.Model.GetItems(RSEntityTypes.RSUser, true).Cast<dynamic>().OrderBy(x => x.UserName).ToList()
                .ForEach(x =>
                {
                    Users.Add(new UserSelect()
                    {
                        User = x,
                        Selected = !UserLimits &&
                                   (x == environment.CurrentUser ||
                                    ((dynamic) Menu).Users.Contains(x))
                    });
                });
            // Needed because the CheckEnableSave run from the UserLimits setter above ran while
            // Users was still empty.
            CheckEnableSave();
        }
        /// <summary>
        /// Only the Return key creates a tag from the typed name; other keys are ignored.
        /// </summary>
        void TagNameKeyUp(KeyEventArgs e)
        {
            if (e.Key != Key.Return) return;
            CreateMenuTag();
        }
        public bool CreateMenu { get; private set; }
        /// <summary>
        /// Setting this re-runs CheckEnableSave, so turning it on enables saving even when no user
        /// is selected.
        /// </summary>
        public bool UserLimits
        {
            get { return userLimits; }
            set
            {
                userLimits = value;
                NotifyPropertyChangedGUI(() => UserLimits);
                CheckEnableSave();
            }
        }

        /// <summary>
        /// Changes to a UserSelect's Selected are not watched here, so the view must call
        /// CheckEnableSaveCommand. For example, with UserLimits false and no user checked,
        /// EnableSave becomes false.
        /// </summary>
        private void CheckEnableSave()
        {
            EnableSave = Users.Any(x => x.Selected) || userLimits;
            NotifyPropertyChangedGUI("EnableSave");
        }

        /// <summary>
        /// A dialog closed without a result counts as a cancel. On OK the tag itself is disabled
        /// and saved in the model, not only dropped from this menu's list.
        /// </summary>
        private void DeleteMenuTag(TagSelect tagSelect)
        {
            RadWindow.Confirm(new DialogParameters()
            {
                Content = String.Format(
                    environment.GetLanguageString("CONFIRM_DELETE_CHOICE", true),
                    tagSelect.Tag.ToString()),
                Closed = (e, args) =>
                {
                    if (args.DialogResult.GetValueOrDefault(false))
                    {
                        tagSelect.Tag.Disabled = true;
                        Tags.Remove(tagSelect);
                        environment.Model.Save(tagSelect.Tag);
                        NotifyPropertyChanged("Tags");
                    }
                },
                OkButtonContent = environment.GetLanguageString("DELETE_BUTTON", true)
            });
        }
        /// <summary>
        /// An empty name does nothing. If a tag with exactly the same caption exists, it is
        /// selected instead of being created again. Otherwise a new tag is saved straight away and
        /// added to Menu.Tags before Save runs, so Save's later check finds it already linked.
        /// </summary>
        private void CreateMenuTag()
        {
            dynamic newTag = null;
            if (string.IsNullOrEmpty(newTagName)) return;
            if (Tags.Any(x => x.Tag.Caption == this.newTagName))
            {
                Tags.First(x => x.Tag.Caption == this.newTagName).Selected = true;
                NewTagName = String.Empty;
                return;
            }
            else
            {
                newTag = environment.Model.CreateNew(RSEntityTypes.RSReportTag);
                newTag.Name = newTagName;
                environment.Model.Save(newTag);
            }
            ((dynamic) Menu).Tags.Add(newTag);
            Tags.Add(new TagSelect() {Tag = newTag, Selected = true});
            NewTagName = String.Empty;
            NotifyPropertyChanged("Tags");
        }

        /// <summary>
        /// When UserLimits is true, the user list written is empty. Otherwise it is the selected
        /// users. Users and tags are synced by removing unselected entries first and then adding
        /// missing ones.
        /// </summary>
        private void Save()
        {
            dynamic menu = Menu;
            var newUsers = UserLimits 
                ? new List<IRSProxyItem>()
                : Users.Where(x => x.Selected).Select(x => x.User).ToList();
            var newTags = Tags.Where(x => x.Selected).Select(x => x.Tag).ToList();
            // The users are copied into a list first so that removing from menu.Users does not
            // change the collection being looped over.
            foreach (dynamic user in Enumerable.ToList(Enumerable.Cast<object>((System.Collections.IEnumerable) menu.Users)))
            {
                if (!newUsers.Contains(user))
                {
                    menu.Users.Remove(user);
                }
            }
            foreach (var user in newUsers)
            {
                if (!menu.Users.Contains(user))
                {
                    menu.Users.Add(user);
                }
            }
            //tags
            foreach (dynamic tag in menu.Tags)
            {
                // An unselected tag is detached by removing the menu from the tag's MenuItems.
                if (!newTags.Contains(tag))
                {
                    tag.MenuItems.Remove(menu);
                }
            }
            foreach (var tag in newTags)
            {
                if (!menu.Tags.Contains(tag))
                {
                    menu.Tags.Add(tag);
                }
            }
            // The page name is copied from the menu name before saving, so the two stay in step.
            menu.Page.Name = menu.Name;
            environment.Model.Save(menu);
            // The popup closes only after the model save has returned.
            PopupService.CloseWindow();
        }

        /// <summary>
        /// In both branches three things are disabled and saved: the item whose Guid is the text in
        /// menu.Page.URL (if the model returns one), menu.Page and Menu. The Guid constructor
        /// throws if URL is null or not in Guid format.
        /// </summary>
        private void DeleteMenu()
        {
            if (!CreateMenu)
            {
                
                RadWindow.Confirm(new DialogParameters()
                {
                    Content = String.Format(
                    environment.GetLanguageString("CONFIRM_DELETE_CHOICE", true),
                    Menu.Caption),
                    Closed = (e, args) =>
                    {
                        // Both a null result and a false result leave the menu untouched.
                        if (args.DialogResult.HasValue)
                        {
                            if (args.DialogResult.Value)
                            {
                                dynamic menu = Menu;
                                var id = menu.Page.URL;
                                var page = environment.Model.GetItem(new Guid(id));
                                if (page != null)
                                {
                                    page.Disabled = true;
                                    environment.Model.Save(page);
                                }
                                menu.Page.Disabled = true;
                                environment.Model.Save(menu.Page);
                                Menu.Disabled = true;
                                environment.Model.Save(Menu);
                                PopupService.CloseWindow();
                            }
                        }
                    },
                    OkButtonContent = environment.GetLanguageString("DELETE_BUTTON", true)
                });
            }
            else
            {
                // This is the same disable sequence as the confirmed branch, run at once for a
                // menu that is still being created.
                dynamic menu = Menu;
                var id = menu.Page.URL;
                var page = environment.Model.GetItem(new Guid(id));
                if (page != null)
                {
                    page.Disabled = true;
                    environment.Model.Save(page);
                }
                menu.Page.Disabled = true;
                environment.Model.Save(menu.Page);
                Menu.Disabled = true;
                environment.Model.Save(Menu);
                PopupService.CloseWindow();
            }
        }
    }
}
