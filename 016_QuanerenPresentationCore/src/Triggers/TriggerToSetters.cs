/*
 * Event-to-command behavior that applies a list of Setters to named elements when its event fires.
 * The command runs first. Then Condition and every entry of Conditions must accept the event
 * parameter. Each setter's TargetName is resolved through the associated element's name scope. The
 * setter's value is written as a local value on the found element. Values that are DynamicResource
 * or StaticResource markup are resolved against the target element at that moment.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Quaneren.Presentation.Core.Triggers
{
    /// <summary>
    /// Setter elements written as XAML children go into Setters.
    /// </summary>
    [ContentProperty("Setters")]
    public class TriggerToSetters : EventToCommand
    {
        /// <summary>
        /// The collections are created here because the registered defaults are null. A collection
        /// used as a metadata default would be shared by every instance.
        /// </summary>
        public TriggerToSetters()
        {
            PassEventArgsToCommand = true;
            Setters = new Collection<Setter>();
            Conditions = new Collection<TriggerCondition>();
        }

        #region Public Static DependencyProperties

        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register(
                nameof(Condition),
                typeof(TriggerCondition),
                typeof(TriggerToSetters),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ConditionsProperty =
            DependencyProperty.Register(
                nameof(Conditions),
                typeof(Collection<TriggerCondition>),
                typeof(TriggerToSetters),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SettersProperty =
            DependencyProperty.Register(
                nameof(Setters),
                typeof(Collection<Setter>),
                typeof(TriggerToSetters),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true, so a setter naming a missing element stops processing with an
        /// exception.
        /// </summary>
        public static readonly DependencyProperty ThrowOnFailureProperty =
            DependencyProperty.Register(
                nameof(ThrowOnFailure),
                typeof(bool),
                typeof(TriggerToSetters),
                new PropertyMetadata(true));

        #endregion

        #region Public Properties

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public TriggerCondition Condition
        {
            get => (TriggerCondition)GetValue(ConditionProperty);
            set => SetValue(ConditionProperty, value);
        }

        public Collection<TriggerCondition> Conditions
        {
            get => (Collection<TriggerCondition>)GetValue(ConditionsProperty);
            set => SetValue(ConditionsProperty, value);
        }

        public Collection<Setter> Setters
        {
            get => (Collection<Setter>)GetValue(SettersProperty);
            set => SetValue(SettersProperty, value);
        }

        public bool ThrowOnFailure
        {
            get => (bool)GetValue(ThrowOnFailureProperty);
            set => SetValue(ThrowOnFailureProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the resource key of a DynamicResource or StaticResource markup extension left as
        /// a setter's value, or null for any other value.
        /// </summary>
        private static object TryGetResourceKey(object value)
        {
            if (value is DynamicResourceExtension dynamicResource)
            {
                return dynamicResource.ResourceKey;
            }

            if (value is StaticResourceExtension staticResource)
            {
                return staticResource.ResourceKey;
            }

            return null;
        }

        #endregion

        #region Overrides of EventToCommand

        protected override void Invoke(object parameter)
        {
            // The command runs before any condition is tested, so it runs even when no setter is
            // applied.
            base.Invoke(parameter);

            if (Condition != null)
            {
                if (!Condition.TestCondition(parameter))
                {
                    return;
                }
            }

            // All conditions must pass; the check stops at the first failure, and an empty
            // collection passes.
            if (Conditions != null)
            {
                if (Conditions.Any(c => !c.TestCondition(parameter)))
                {
                    return;
                }
            }

            // Without a FrameworkElement there is no name scope to search, so nothing is set.
            if (!(AssociatedObject is FrameworkElement associatedElement))
            {
                return;
            }

            foreach (var setter in Setters)
            {
                // For example, with TargetName "Border1" absent and ThrowOnFailure false, this
                // setter is skipped and the loop moves to the next.
                if (!(associatedElement.FindName(setter.TargetName) is FrameworkElement element))
                {
                    if (ThrowOnFailure)
                    {
                        throw new NotSupportedException("Unable to find element with name: " + setter.TargetName);
                    }

                    continue;
                }

                var resourceKey = TryGetResourceKey(setter.Value);
                object value;

                if (resourceKey == null)
                {
                    value = setter.Value;
                }
                else
                {
                    // The lookup starts at the target element, happens once, and is not tracked
                    // afterwards. A missing resource yields UnsetValue rather than null.
                    value = element.TryFindResource(resourceKey) ?? DependencyProperty.UnsetValue;
                }

                // The value is not reverted by this class.
                element.SetValue(setter.Property, value);
            }
        }

        #endregion
    }
}
