// Stand-in for System.Windows.Interactivity's TriggerAction and TargetedTriggerAction<T>: an action that
// runs on its element, or on a target element, when it is invoked.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : Animatable
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TriggerAction), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            // Attach replaces any element already held and checks no type, unlike
            // System.Windows.Interactivity, which throws when the action is already attached to
            // another element.
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>Runs the action if it is enabled.</summary>
        public void CallInvoke(object parameter)
        {
            if (IsEnabled) Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);
        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() { return (Freezable)Activator.CreateInstance(GetType()); }
    }

    public abstract class TargetedTriggerAction<T> : TriggerAction where T : class
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(TargetedTriggerAction<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty TargetNameProperty =
            DependencyProperty.Register("TargetName", typeof(string), typeof(TargetedTriggerAction<T>), new PropertyMetadata(null));

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        public string TargetName
        {
            get { return (string)GetValue(TargetNameProperty); }
            set { SetValue(TargetNameProperty, value); }
        }

        /// <summary>TargetObject, else the element named TargetName, else the associated element.</summary>
        protected T Target
        {
            get
            {
                if (TargetObject != null) return TargetObject as T;
                var element = AssociatedObject as FrameworkElement;
                if (!string.IsNullOrEmpty(TargetName) && element != null) return element.FindName(TargetName) as T;
                return AssociatedObject as T;
            }
        }
    }
}
