// Stand-in for the Blend SDK DataTrigger (Microsoft.Expression.Interactions), which no registry
// serves: runs its actions whenever the bound value comes to equal Value.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Interactivity;

namespace Microsoft.Expression.Interactivity.Core
{
    public class DataTrigger : TriggerBase<DependencyObject>
    {
        public static readonly DependencyProperty BindingProperty =
            DependencyProperty.Register(nameof(Binding), typeof(object), typeof(DataTrigger),
                                        new PropertyMetadata(null, OnBindingOrValueChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(DataTrigger),
                                        new PropertyMetadata(null, OnBindingOrValueChanged));

        /// <summary>
        /// The watched value; set it with a binding.
        /// </summary>
        public object Binding
        {
            get => GetValue(BindingProperty);
            set => SetValue(BindingProperty, value);
        }

        /// <summary>
        /// The value that fires the actions. A string (as written in XAML) is converted to the type
        /// of the bound value before comparing.
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnBindingOrValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DataTrigger)d).EvaluateBindingChange(e);
        }

        /// <summary>
        /// Compares the bound value with Value and runs the actions when they are equal.
        /// </summary>
        protected virtual void EvaluateBindingChange(object args)
        {
            if (AssociatedObject != null && Matches(Binding, Value))
            {
                InvokeActions(args);
            }
        }

        private static bool Matches(object left, object right)
        {
            if (Equals(left, right))
            {
                return true;
            }

            if (left == null || right == null)
            {
                return false;
            }

            if (right is string text && !(left is string))
            {
                var converter = TypeDescriptor.GetConverter(left.GetType());
                if (converter.CanConvertFrom(typeof(string)))
                {
                    try
                    {
                        return Equals(left, converter.ConvertFromString(null, CultureInfo.InvariantCulture, text));
                    }
                    catch (Exception)
                    {
                        // A text that is no value of the bound type never matches.
                    }
                }

                return false;
            }

            return false;
        }
    }
}
