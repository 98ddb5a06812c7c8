namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    using System;
    using System.ComponentModel;

    using ALNEVIO.RSProduction.Framework.Data.Model;
    using ALNEVIO.RSProduction.Utils;
    using Telerik.Windows.Controls.ScheduleView;

    /// <summary>
    /// A scheduled instance of a shift.
    /// </summary>
    public class ShiftInstance : Appointment, INotifyPropertyChanged
    {
        #region Fields

        private Shift shift;
        private bool isDirty;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShiftInstance"/> class.
        /// </summary>
        public ShiftInstance()
            : base()
        {
            IsDirty = false;
        }

        /// <summary>
        /// A null item or one without IntervalStart leaves a default instance with no RSBaseItem.
        /// </summary>
        public ShiftInstance(IRSProxyItem Item)
            : this()
        {
            if (Item == null || ((dynamic)Item).IntervalStart == null)
            {
                return;
            }

            RSBaseItem = Item;


            TypeHelper.CopyProperties(Item, this);

            // The cast fails unless IntervalStart holds a DateTime at run time.
            this.Start = (System.DateTime)((dynamic)RSBaseItem).IntervalStart;            
            
            // An open interval with no IntervalEnd ends at the current time.
            this.End = (System.DateTime)(((dynamic)RSBaseItem).IntervalEnd ?? ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now);
            // The Start and End setters above mark the instance dirty and moved, so the flags are
            // cleared last to load clean.
            ShiftMoved = false;
            IsDirty = false;
        }

        #endregion Constructors

        #region Public Events
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public Events

        #region Properties

        /// <summary>
        /// Gets or sets the schedule base.
        /// </summary>
        public Shift ShiftBase
        {
            get
            {
                return this.shift;
            }

            // Marks dirty and clears Body even when null; a null shift leaves Category and Subject
            // as they were.
            set
            {
                IsDirty = true;
                this.shift = value;
                this.Body = "";
                if (value == null)
                {
                    return;
                }
                this.Category = value.BaseCategory;
                this.Subject = value.Name;
            }
        }
        public dynamic RSBaseItem { get; set; }
        /// <summary>
        /// Gets or sets the schedule offset minutes.
        /// </summary>
        public TimeSpan ScheduleOffsetMinutes { get; set; }

        /// <summary>
        /// Gets or sets the shift length.
        /// </summary>
        public TimeSpan ShiftLength { get; set; }

        /// <summary>
        /// Gets or sets the schedule.
        /// </summary>
        public Schedule Schedule { get; set; }

        public override DateTime Start
        {
            get
            {
                return base.Start;
            }

            set
            {
                IsDirty = true;
                base.Start = value;
                // StartPicker reads Start, so both names are raised for bindings to refresh.
                OnPropertyChanged("StartPicker");
                OnPropertyChanged("Start");
            }
        }

        /// <summary>
        /// Editable Start Time in Shift Details
        /// </summary>
        public DateTime StartPicker
        {
            get
            {
                return this.Start;
            }
            set
            {
                // Moves End by the same delta to keep the length. Example: 08:00–13:00 picked to
                // 09:30 gives a delta of 1:30 and End 14:30.
                var shift = value - this.Start;
                this.Start = value; //set start to new datetime -> will raise INotifychanged = property changed is current detailsview
                this.End = this.End.Add(shift);

                // Marking as Dirty if setting start changes time
                if (shift.TotalSeconds != 0)
                {
                    ShiftMoved = true;
                }

                OnPropertyChanged("StartPicker");
                OnPropertyChanged("Start");
            }
        }

        /// <summary>
        /// Used to determin if a shift was moved and flag it as dirty
        /// </summary>
        public bool ShiftMoved { get; set; }

		public override DateTime End
		{
			get
            {
                return base.End;
            }

            set
            {
                IsDirty = true;
                // Compared before base.End is assigned; only a real change counts as a move, while
                // IsDirty is set on every write.
                if (this.End != value)
                {
                    this.ShiftMoved = true;
                }

                base.End = value;
            }
        }

        /// <summary>
        /// Fires OnPropertyChanged
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            set
            {
                // Raised on every set, even when the value is unchanged.
                isDirty = value;
                OnPropertyChanged("IsDirty");

            }
        }

        #endregion Properties
    }
}
