using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace ALNEVIO.RSProduction.Framework.Model
{
    /// <summary>
    /// Base of the view models and bindable items: raises PropertyChanged by name or by a property expression.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Runs after each notification that had a subscriber.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged()
        {
        }

        public virtual void NotifyPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            Expression body = propertyExpression.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            NotifyPropertyChanged((body as MemberExpression)?.Member.Name);
        }

        /// <summary>
        /// Drops every PropertyChanged subscriber, as a disposed view model does.
        /// </summary>
        protected void RemoveAllEventHandlers()
        {
            PropertyChanged = null;
        }
    }
}
