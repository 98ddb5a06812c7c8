/*
 * A report filter that passes on only the first N items of its source. N comes either from a
 * preset list (a localized "all" entry, then 3, 5, 10, 15 and 30) or from a custom count set by
 * the Increase and Decrease commands or by NumberOfItems. ChosenAmount decides which of the two
 * applies, and CustomAmount switches between them. Choosing a preset through Selection clears
 * custom mode and reruns the filter, while the step commands turn custom mode on and also rerun
 * it. ApplyFilter then takes ChosenAmount items from Source into FilteredSource, and treats zero
 * or less as every item.
 */
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class FirstOrDefaultFilterViewModel : FilterViewModelBase
    {
        private List<DefaultAmount> _amountsList;
        private bool _customAmount = false;
        private int _selectedIndex = 0;
        private DefaultAmount _selectedAmount;

        /// <summary>
        /// The custom count, which ChosenAmount reports only in custom mode or when no preset is
        /// selected.
        /// </summary>
        private int _numberOfItems = 5;

        public List<DefaultAmount> AmountsList
        {
            get { return _amountsList; }
            set { _amountsList = value; }
        }

        public FirstOrDefaultFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            _amountsList = new List<DefaultAmount>();

            // This label goes on the preset whose value is 0, and ApplyFilter reads 0 as taking
            // the whole source.
            string dot = Environment.Current.GetLanguageString("OT_TAKEXFILTER_TAKEALL:en-EN|All|sv-SE|Alla", true);

            _amountsList.Add(new DefaultAmount
            {
                DisplayName = dot,
                value = 0
            });

            _amountsList.Add(new DefaultAmount
            {
                DisplayName = "3",
                value = 3
            });
            _amountsList.Add(new DefaultAmount
            {
                DisplayName = "5",
                value = 5
            });
            _amountsList.Add(new DefaultAmount
            {
                DisplayName = "10",
                value = 10
            });
            _amountsList.Add(new DefaultAmount
            {
                DisplayName = "15",
                value = 15
            });
            _amountsList.Add(new DefaultAmount
            {
                DisplayName = "30",
                value = 30
            });



            // _selectedIndex starts at 0, so the first preset (value 0) is selected and a new
            // filter passes every item at first.
            if (_selectedIndex >= 0 && _selectedIndex < _amountsList.Count)
            {
                _selectedAmount = _amountsList[_selectedIndex];
            }

            // The default size is set only when a backend exists and reports itself as new.
            if (HasBackend)
                if (BackendInstance.IsNew)
                {
                    Height = 35;
                    Width = 130;
                }

            // The step begins from the current ChosenAmount, so with preset 10 selected, Increase
            // gives a custom count of 11.
            Increase = new RelayCommand(delegate
            {
                _numberOfItems = ChosenAmount + 1;
                if (_numberOfItems < 1)
                {
                    _numberOfItems = 1;
                }
                CustomAmount = true;
                NotifyPropertyChangedGUI(() => ChosenAmount);
                NotifyPropertyChangedGUI(() => CustomAmount);
                ExecuteFilter();
            });
            Decrease = new RelayCommand(delegate
            {
                // The lower bound is 1. With the value-0 preset selected, 0 - 1 = -1 is clamped to
                // 1, not left as "all".
                _numberOfItems = ChosenAmount - 1;
                if (_numberOfItems < 1)
                {
                    _numberOfItems = 1;
                }
                CustomAmount = true;
                NotifyPropertyChangedGUI(() => ChosenAmount);
                NotifyPropertyChangedGUI(() => CustomAmount);
                ExecuteFilter();
            });
        }

        public override string Name
        {
            get { return "Take X item(s)"; }
        }

        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public bool CustomAmount
        {
            get { return _customAmount; }
            set
            {
                if (_customAmount != value)
                {
                    _customAmount = value;
                    NotifyPropertyChangedGUI(() => CustomAmount);
                }
            }
        }

        /// <summary>
        /// Unlike the CustomAmount setter, this also raises ChosenAmount, because switching mode
        /// changes which count it reports. It does not rerun the filter.
        /// </summary>
        public void SetCustomAmount(bool custom)
        {
            if (_customAmount != custom)
            {
                _customAmount = custom;
                NotifyPropertyChangedGUI(() => CustomAmount);
                NotifyPropertyChangedGUI(() => ChosenAmount);
            }
        }

        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public int SelectedDefaultAmount
        {
            get
            {
                // This is -1 in custom mode, so no preset shows as selected. IndexOf also gives -1
                // if _selectedAmount is not in the list.
                if (_amountsList != null && !CustomAmount)
                {
                    return _amountsList.IndexOf(_selectedAmount);
                }
                return -1;
            }

            set
            {
                // An index outside the list is still stored, but _selectedAmount stays as it was.
                // This setter neither leaves custom mode nor reruns the filter.
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;

                    if (_selectedIndex >= 0 &&
                        _amountsList != null &&
                        _selectedIndex < _amountsList.Count)
                    {
                        _selectedAmount = _amountsList[_selectedIndex];
                        NotifyPropertyChanged(() => Selection);
                    }
                    NotifyPropertyChangedGUI(() => SelectedDefaultAmount);
                }
            }
        }


        [SLPropertyGrid.Browsable(false)]
        public DefaultAmount Selection
        {
            get
            {
                return _selectedAmount;
            }
            set
            {
                // Picking the preset that is already selected still goes through while in custom
                // mode, which lets the user return to it.
                if (_selectedAmount != value || CustomAmount)
                {
                    _selectedAmount = value;
                    if (_amountsList != null)
                    {
                        _selectedIndex = _amountsList.IndexOf(value);
                    }
                    CustomAmount = false;

                    // The notifications go through the dispatcher, but ExecuteFilter below runs on
                    // the calling thread.
                    dispatcherHelper.Invoke(() =>
                    {
                        this.NotifyPropertyChanged(() => Selection);
                        this.NotifyPropertyChanged(() => CustomAmount);
                        this.NotifyPropertyChanged(() => SelectedDefaultAmount);
                    });
                    ExecuteFilter();
                }
            }
        }

        public int ChosenAmount
        {
            get
            {
                // For example, with preset 15 selected and custom mode off this returns 15. With
                // custom mode on it returns _numberOfItems whatever the preset.
                if (_customAmount || _selectedAmount == null)
                {
                    return _numberOfItems;
                }
                else
                {
                    return _selectedAmount.value;
                }
            }
        }

        [SLPropertyGrid.Browsable(false)]
        [FilterSetting]
        public string NumberOfItems
        {
            get { return ChosenAmount.ToString(); }
            set
            {
                // int.Parse throws on text that is not a whole number. With a preset active, the
                // new count is stored but has no effect until custom mode is turned on. The filter
                // is not rerun here.
                if (_numberOfItems != int.Parse(value))
                {
                    _numberOfItems = int.Parse(value);
                    NotifyPropertyChangedGUI(() => NumberOfItems);
                    if (CustomAmount)
                    {
                        NotifyPropertyChangedGUI(() => ChosenAmount);
                    }
                }
            }
        }

        public RelayCommand Increase
        {
            get;
            set;
        }

        public RelayCommand Decrease
        {
            get;
            set;
        }


        protected override void ApplyFilter()
        {
            if (Source != null)
            {
                // Take stops at the end of the source, so asking for 30 items from 12 gives 12.
                if (ChosenAmount > 0)
                {
                    FilteredSource = Source.Take(ChosenAmount).ToList();
                }
                else
                {
                    FilteredSource = Source.ToList();
                }
            }
            else
            {
                // A null source gives a null result rather than an empty list.
                FilteredSource = null;
            }
        }

        /// <summary>
        /// Pairs a display label with the count it applies. A value of 0 means every item.
        /// </summary>
        public class DefaultAmount
        {
            public string DisplayName { get; set; }
            public int value;
        }
    }
}
