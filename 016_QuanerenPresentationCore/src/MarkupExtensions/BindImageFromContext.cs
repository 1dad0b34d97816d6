/*
 * Provides two ways to put BindImageFromContextBehavior on a FrameworkElement: a markup extension
 * and an attached Enabled property. Both call BooleanPropertyBehaviorHelper.OnPropertyChanged with
 * the element and the behavior type. As a markup extension it acts only when the target is an
 * ImageSource-typed dependency property on a FrameworkElement. It then returns
 * DependencyProperty.UnsetValue, so the markup assigns no value itself. The attached property
 * passes GetEnabled as the predicate, whereas the markup path passes one that is always true.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Quaneren.Presentation.Core.Behaviors;

namespace Quaneren.Presentation.Core.MarkupExtensions
{
    public class BindImageFromContext : System.Windows.Markup.MarkupExtension
    {
        /// <summary>
        /// The default is false, and every change is routed to OnPropertyEnabledChanged.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.RegisterAttached("Enabled", typeof(bool), typeof(BindImageFromContext), new UIPropertyMetadata(false, OnPropertyEnabledChanged));

        public BindImageFromContext()
        {
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var targetProvider = serviceProvider.GetService(typeof(System.Windows.Markup.IProvideValueTarget)) as System.Windows.Markup.IProvideValueTarget;
            if (targetProvider == null)
            {
                return null;
            }
            if (!(targetProvider.TargetObject is FrameworkElement element))
            {
                return null;
            }

            // The property type must be exactly ImageSource, so a property declared with a
            // subclass type is rejected.
            if (!(targetProvider.TargetProperty is DependencyProperty dependencyProperty) ||
                dependencyProperty.PropertyType != typeof(ImageSource))
            {
                return null;
            }
            // The predicate is always true because this path never sets Enabled, so GetEnabled
            // would read false here.
            BooleanPropertyBehaviorHelper.OnPropertyChanged(element, typeof(BindImageFromContextBehavior), o => true);
            return DependencyProperty.UnsetValue;
        }
        private static void OnPropertyEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // Objects that are not FrameworkElements are ignored.
            if (obj is FrameworkElement)
            {
                BooleanPropertyBehaviorHelper.OnPropertyChanged(obj, typeof(BindImageFromContextBehavior), GetEnabled);
            }
        }

        public static bool GetEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnabledProperty);
        }

        public static void SetEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(EnabledProperty, value);
        }
    }
}
