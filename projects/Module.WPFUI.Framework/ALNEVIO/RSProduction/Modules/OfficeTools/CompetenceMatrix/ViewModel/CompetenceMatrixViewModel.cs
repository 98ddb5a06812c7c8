/*
 * Builds the rows shown in a competence matrix, one UserResourceLevel per non-supervisor operator,
 * optionally narrowed to a selected shift team or to operators who are currently logged in. All
 * filter state and the computed list are held in static fields, so every instance of the view
 * model shares them. Each setter that changes a filter calls CalculateUsers to rebuild the list.
 * It then raises change notifications for the list and for the filter properties, because one
 * setter may also change another's backing field.
 */
namespace ALNEVIO.RSProduction.Modules.OfficeTools.CompetenceMatrix.ViewModel
{
    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Framework.UI.Model;
    using ALNEVIO.RSProduction.Framework.UI.ViewModel;
    using ALNEVIO.RSProduction.Utils;
    using Microsoft.Practices.Unity;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    public class CompetenceMatrixViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so a team selected through one instance is seen by all instances; the
        /// constructor sets it back to null.
        /// </summary>
        public static dynamic _selectedShiftTeam;
        private static bool _filterOnLoggedIn;
        private static bool _filterOnShift;
        private static List<UserResourceLevel> __users;

        /// <summary>
        /// The list is rebuilt right away so Users is filled before any binding reads it.
        /// </summary>
        public CompetenceMatrixViewModel(IUnityContainer container)
            : base(container)
        {
            _selectedShiftTeam = null;
            CalculateUsers();
            NotifyPropertyChanged(() => SelectedShiftTeam);
        }

        public object SelectedShiftTeam
        {
            get
            {
                return _selectedShiftTeam;
            }

            set
            {
                // Selecting the same item again skips the rebuild and the notifications.
                if (value != _selectedShiftTeam)
                {
                    _selectedShiftTeam = value;

                    CalculateUsers();
                    NotifyPropertyChanged(() => CompetenceMatrixViewModel.Users);
                    NotifyPropertyChanged(() => NonStaticUsers);
                    NotifyPropertyChanged(() => SelectedShiftTeam);
                }
            }
        }

        /// <summary>
        /// Instance-level view of the static Users list, so it can be read through an instance of
        /// the view model.
        /// </summary>
        public List<UserResourceLevel> NonStaticUsers
        {
            get
            {
                return Users;
            }
        }

        public bool FilterOnLoggedIn
        {
            get
            {
                return _filterOnLoggedIn;
            }

            set
            {
                // Any change rebuilds the list, including turning the filter off. Turning it on
                // also clears the shift filter, so the setters never leave both filters on.
                if (_filterOnLoggedIn != value)
                {
                    _filterOnLoggedIn = value;

                    if (value)
                    {
                        _filterOnShift = false;
                    }

                    CalculateUsers();
                    NotifyPropertyChanged(() => Users);
                    NotifyPropertyChanged(() => NonStaticUsers);
                    NotifyPropertyChanged(() => FilterOnLoggedIn);
                    NotifyPropertyChanged(() => FilterOnShift);
                    NotifyPropertyChanged(() => SelectedShiftTeam);
                }
            }
        }

        public bool FilterOnShift
        {
            get
            {
                return _filterOnShift;
            }

            set
            {
                if (_filterOnShift != value)
                {
                    _filterOnShift = value;

                    if (value)
                    {
                        _filterOnLoggedIn = false;
                    }

                    CalculateUsers();
                    NotifyPropertyChanged(() => Users);
                    NotifyPropertyChanged(() => NonStaticUsers);
                    NotifyPropertyChanged(() => FilterOnLoggedIn);
                    NotifyPropertyChanged(() => FilterOnShift);
                    NotifyPropertyChanged(() => SelectedShiftTeam);
                }
            }
        }

        /// <summary>
        /// Picks the source operators according to the active filter, maps each one to a row and
        /// stores the sorted result in the static list.
        /// </summary>
        private static void CalculateUsers()
        {
            IEnvironment env = Environment.Current;
            dynamic c =
                env.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSOperator, true)
                    .Where(i => !((dynamic)i).SuperVisor)
                    .Distinct()
                    .ToList();

            // The shift branch is used only when the selected item is a KompetensSkiftLag proxy.
            // If the shift filter is on but no such item is selected, the logged-in flag is false,
            // so all non-supervisor operators are used.
            if (_filterOnShift && _selectedShiftTeam != null && _selectedShiftTeam is IRSProxyItem
                && (_selectedShiftTeam as IRSProxyItem).EntityTypeID == DataRepositoryShared.RSEntityTypes.KompetensSkiftLag)
            {
                c = _selectedShiftTeam.Koppladeanvändare;
            }
            else if (_filterOnLoggedIn)
            {
                // An operator counts as logged in when at least one OperatorWorkTime entry has a
                // null IntervalEnd.
                c =
                    env.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSOperator, true)
                        .Where(
                            i =>
                                !((dynamic)i).SuperVisor
                                && (((dynamic)i).OperatorWorkTime as IEnumerable<dynamic>).Where(z => z.IntervalEnd == null).Count() > 0)
                        .Distinct()
                        .ToList();
            }
            else
            {
                c =
                    env.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSOperator, true)
                        .Where(i => !((dynamic)i).SuperVisor)
                        .Distinct()
                        .ToList();
            }

            // Keeps the chosen item collection before it is mapped to rows.
            RSUsers = c;
            List<UserResourceLevel> users = new List<UserResourceLevel>();
            foreach (dynamic item in c)
            {
                // An item that throws while its properties are read is left out of the list, and
                // the rebuild goes on with the next item.
                try
                {
                    UserResourceLevel user = new UserResourceLevel();
                    user.ResourceLevel = 0;
                    user.Username = item.Name;
                    // A missing Anställningstyp shows as "N/A".
                    user.EmployeeType = item.Anställningstyp == null ? "N/A" : item.Anställningstyp.Benämning;
                    user.Safety = item.Skyddsombud ? 4 : 0;

                    if (TypeHelper.PropertyExists(item, "Teamleaders"))
                    {
                        // For example, an item with no Teamleaders but one Viceteamleaders entry
                        // gets 2. Without a Teamleaders property, TeamLeader keeps its default.
                        user.TeamLeader = item.Teamleaders.Count > 0 ? 4 : (item.Viceteamleaders.Count > 0 ? 2 : 0);
                    }

                    users.Add(user);
                }
                catch
                {
                }
            }

            // Sorting by Username gives a stable row order whichever filter produced the items.
            __users = users.OrderBy(u => u.Username).ToList();
        }

        public static dynamic RSUsers { get; set; }

        public static List<UserResourceLevel> Users
        {
            get
            {
                return __users;
            }
        }
    }
}
