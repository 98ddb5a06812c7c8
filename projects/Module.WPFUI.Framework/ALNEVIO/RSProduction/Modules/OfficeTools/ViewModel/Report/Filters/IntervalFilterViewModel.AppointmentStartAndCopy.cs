/*
 * Makes a schedule-view appointment mirror a wrapped Item. Start and Subject are read from the
 * Item when one is set, and from the appointment's own stored values otherwise. Setting Start
 * writes through to the Item and moves its IntervalEnd forward so the interval never ends before
 * it starts. It then raises PropertyChanged with a name taken from a lambda expression. Copy and
 * CopyFrom carry the Item reference over to the target appointment.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        public partial class RSIntervalAppointment : AppointmentBase
        {
            #region Enums
            #endregion

            #region Constructors
            #endregion

            #region Fields
            #endregion

            #region Properties

            public override DateTime Start
            {
                get
                {
                    if (this.Item == null)
                    {
                        return this._start;
                    }
                    else
                    {
                        // A null IntervalStart falls back to _start, so an Item without a start
                        // still yields a time.
                        return this.Item.IntervalStart ?? this._start;
                    }
                }
                set
                {
                    // Compares against the getter, so with an Item set this checks IntervalStart
                    // (or _start). An unchanged value raises no notification.
                    if (this.Start != value)
                    {
                        if (this.Item == null)
                        {
                            this._start = value;
                        }
                        else
                        {
                            // If the new start passes a non-null end, the end is moved first. For
                            // example, end 10:00 and new start 11:00 leaves the interval 11:00 to
                            // 11:00. A null IntervalEnd stays null. While an Item is set, _start
                            // is not updated.
                            if (this.Item.IntervalEnd != null && value > this.Item.IntervalEnd)
                            {
                                this.Item.IntervalEnd = value;
                            }
                            this.Item.IntervalStart = value;
                        }
                        // Only Start is announced, even when IntervalEnd was changed above.
                        this.NotifyPropertyChangedGUI(() => Start);
                    }
                }
            }

            public override string Subject
            {
                get
                {
                    if (this.Item != null)
                    {
                        // The setter writes only to base, so while an Item is set an assigned
                        // subject is not returned here.
                        return this.Item.Caption;
                    }
                    else
                    {
                        return base.Subject;
                    }
                }
                set
                {
                    base.Subject = value;
                }
            }

            #endregion

            #region Dependency Properties
            #endregion

            #region Methods

            public override IAppointment Copy()
            {
                RSIntervalAppointment app = new RSIntervalAppointment();
                // CopyFrom takes over both the Item and the base appointment state.
                app.CopyFrom(this);
                return app;
            }

            public override void CopyFrom(IAppointment other)
            {
                RSIntervalAppointment actualOther = other as RSIntervalAppointment;
                if (actualOther != null)
                {
                    // Only applies when the source is an RSIntervalAppointment. For any other
                    // IAppointment, this instance keeps its current Item.
                    this.Item = actualOther.Item;
                }
                base.CopyFrom(other);
            }




            /// <summary>
            /// Notify listeners of a property change.
            /// </summary>
            /// <param name="propertyExpression">Expression identifying the property that has changed.</param>
            protected void NotifyPropertyChangedGUI(Expression<Func<object>> propertyExpression)
            {
                if (propertyExpression == null)
                {
                    throw new ArgumentNullException("propertyExpression");
                }

                // With no subscribers, the name is never computed and OnNotifyPropertyChangedGUI
                // is not called.
                if (this.PropertyChanged != null)
                {
                    string propertyName = this.GetPropertyName(propertyExpression);
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    this.OnNotifyPropertyChangedGUI();
                }

            }

            /// <summary>
            /// Raises change notification events relating to business items.
            /// </summary>
            protected virtual void OnNotifyPropertyChangedGUI()
            {
            }

            private string GetPropertyName(Expression<Func<object>> propertyExpression)
            {
                // By using PropertyExpression we are trying to get the name of the specified Property without need of reflection
                // PropertyExpression parameter should be in the form of () => this.MyProperty. 
                //  - But if MyProperty is of int type, its expression will be converted with a unary Convert function to object type.

                UnaryExpression unaryExpression = propertyExpression.Body as UnaryExpression;
                // The cast throws InvalidCastException when the body, or the operand of its
                // conversion, is not a member access, such as a method call.
                MemberExpression memberExpression = (unaryExpression == null) ? (MemberExpression)propertyExpression.Body : (MemberExpression)unaryExpression.Operand;

                // Only the member name is returned, so "() => Start" gives "Start" with no owner
                // prefix.
                return memberExpression.Member.Name;
            }
            #endregion

            #region Classes

            #endregion
        }
        #region Enums
        #endregion

        #region Constructors
        #endregion

        #region Fields
        #endregion

        #region Properties
        #endregion

        #region Dependency Properties
        #endregion

        #region Methods
        #endregion

        #region Sub-Classes
        #endregion
    }
}
