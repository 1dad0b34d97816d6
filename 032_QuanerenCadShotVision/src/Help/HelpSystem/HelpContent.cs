/*
 * Defines an attached property that holds a help content type. Setting it on an element replaces
 * that element's LinkHelpContentToElement behavior with a new one for that type. Setting it to
 * null only removes the old behavior. GetContent and SetContent are the standard accessors, so
 * XAML can use the property.
 */
using Quaneren.CadShotVision.Help.ActiveHelp;
using Quaneren.CadShotVision.Help.ActiveHelp.Marking;
using Quaneren.CadShotVision.Help.ActiveHelp.Perimeter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.CadShotVision.Help.HelpSystem
{
    public static class HelpContent
    {
        /// <summary>
        /// Registered with Help as the owner type and a null default, and every change is routed to
        /// OnContentPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.RegisterAttached("Content", typeof(Type), typeof(Quaneren.CadShotVision.Help.Help), new UIPropertyMetadata(null, OnContentPropertyChanged));

        private static void OnContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var bc = Interaction.GetBehaviors(obj);

            // SingleOrDefault throws if more than one such behavior is attached. Removing the old
            // behavior before adding a new one keeps each element at one or none.
            var help = bc.SingleOrDefault(b => b.GetType() == typeof(LinkHelpContentToElement));

            if (help != null)
            {
                bc.Remove(help);
            }

            // Reads back the value that was just set. A null value stops here, so clearing the
            // property leaves no behavior behind.
            var content = GetContent(obj);

            if (content == null)
            {
                return;
            }

            bc.Add(new LinkHelpContentToElement(content));
        }

        public static Type GetContent(DependencyObject obj)
        {
            return (Type)obj.GetValue(ContentProperty);
        }

        public static void SetContent(DependencyObject obj, Type value)
        {
            obj.SetValue(ContentProperty, value);
        }
    }
}
