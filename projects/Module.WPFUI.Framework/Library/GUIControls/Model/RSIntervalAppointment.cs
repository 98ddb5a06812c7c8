/*
 * Adapts a dynamic item into a Telerik ScheduleView appointment. When an item is set, Start, End
 * and Subject are read from its IntervalStart, IntervalEnd and Caption, and Start and End write
 * back to the item. Without an item, Start and End use local fields and Subject uses the base
 * value. For IRSProxyItem items, a category is built on first read and coloured from the Color
 * property or from the item's own Color. Base-class property changes and this class's own
 * notifications both go out through the PropertyChanged event declared here.
 */
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace Library.GUIControls.Model
{
    public class RSIntervalAppointment : AppointmentBase, INotifyPropertyChanged
    {
        private ICategory category = null;

        private Color? color = null;

        private DateTime end = RSDateTime.Now;

        private DateTime start = RSDateTime.Now.AddHours(-1);

        public RSIntervalAppointment()
        {
            base.PropertyChanged += (sender, e) =>
            {
                var handler = PropertyChanged;
                if (handler != null) handler(this, e);
            };
        }

        public RSIntervalAppointment(dynamic item) : this()
        {
            Item = item;
        }

        public new event PropertyChangedEventHandler PropertyChanged = null;

        public Color? Color
        {
            get
            {
                return color;
            }
            set
            {
                // Assigning an equal value does nothing. A new value recolours the category and
                // raises a notification for Category, not for Color.
                if (color != value)
                {
                    color = value;
                    SetCategoryColor();
                    NotifyPropertyChangedGUI(() => Category);
                }
            }
        }

        public override ICategory Category
        {
            get
            {
                // The category is created only on the first read and only for an IRSProxyItem.
                // Otherwise the assigned value is returned, which may be null. SetCategoryColor
                // replaces the starting white brush when a colour is available.
                if (Item is IRSProxyItem && category == null)
                {
                    this.category = new NotifyCategory(Item.Caption, new SolidColorBrush(Colors.White));
                    SetCategoryColor();
                }
                return category;
            }
            set
            {
                category = value;
            }
        }

        public override DateTime Start
        {
            get
            {
                return (Item == null) ? start : Item.IntervalStart;
            }
            set
            {
                // The comparison goes through the Start getter, so when an item is set it is made
                // against the item's IntervalStart, not the local field.
                if (Start != value)
                {
                    if (Item == null)
                    {
                        start = value;
                    }
                    else
                    {
                        Item.IntervalStart = value;
                    }
                    NotifyPropertyChangedGUI(() => Start);
                }
            }
        }

        public override DateTime End
        {
            get
            {
                // A null IntervalEnd reads as the current time, so an open interval appears to end
                // at the moment End is read.
                return (Item == null) ? end : Item.IntervalEnd ?? RSDateTime.Now;
            }
            set
            {
                if (End != value)
                {
                    if (Item == null)
                    {
                        end = value;
                    }
                    else
                    {
                        Item.IntervalEnd = value;
                    }
                    NotifyPropertyChangedGUI(() => End);
                }
            }
        }

        public dynamic Item { get; set; }

        public dynamic ConvertItem { get; set; }

        public override string Subject
        {
            get
            {
                return (Item != null) ? ((string)Item.Caption) : base.Subject;
            }
            set
            {
                base.Subject = value;
            }
        }

        public override IAppointment Copy()
        {
            RSIntervalAppointment appointment = new RSIntervalAppointment();
            // CopyFrom assigns the source's Item, so the copy reads its times and caption from
            // that same item.
            appointment.CopyFrom(this);
            return appointment;
        }

        public override void CopyFrom(IAppointment other)
        {
            if (other is RSIntervalAppointment)
            {
                var copy = other as RSIntervalAppointment;
                // Item is assigned before base.CopyFrom runs, so the overridden Start, End and
                // Subject already resolve against the source's item during the base copy.
                Item = copy.Item;
            }
            base.CopyFrom(other);
        }

        private void SetCategoryColor()
        {
            // Reading Category can create the category here. An explicit Color takes precedence
            // over the item's Color; if neither is available, the brush is left unchanged.
            if (Category != null)
            {
                if (Color.HasValue)
                {
                    (Category as NotifyCategory).CategoryBrush = new SolidColorBrush(Color ?? Colors.White);
                }
                else if (TypeHelper.PropertyExists(Item, "Color") && Item.Color.GetType() == typeof(Color))
                {
                    (Category as NotifyCategory).CategoryBrush = new SolidColorBrush(Item.Color);
                }
            }
        }

        protected void NotifyPropertyChangedGUI(Expression<Func<object>> propertyExpression)
        {
            if (propertyExpression == null) throw new ArgumentNullException("propertyExpression");
            // With no subscribers, both the event and the OnNotifyPropertyChangedGUI hook are
            // skipped.
            if (PropertyChanged != null)
            {
                var propertyName = GetPropertyName(propertyExpression);
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                OnNotifyPropertyChangedGUI();
            }
        }

        protected virtual void OnNotifyPropertyChangedGUI()
        {
        }

        private string GetPropertyName(Expression<Func<object>> propertyExpression)
        {
            // A lambda returning a value type is wrapped in a conversion to object. For example,
            // () => Start has a UnaryExpression body, its operand is unwrapped, and the result is
            // "Start".
            var unaryExpression = propertyExpression.Body as UnaryExpression;
            var memberExpression = unaryExpression == null ? (MemberExpression)propertyExpression.Body : (MemberExpression)unaryExpression.Operand;

            return memberExpression.Member.Name;
        }
    }
}
