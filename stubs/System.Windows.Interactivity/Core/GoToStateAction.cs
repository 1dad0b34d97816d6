// Stand-in for the Blend SDK GoToStateAction (Microsoft.Expression.Interactions), which no registry
// serves: moves the nearest element that declares the named visual state into that state.
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Microsoft.Expression.Interactivity.Core
{
    public class GoToStateAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty StateNameProperty =
            DependencyProperty.Register(nameof(StateName), typeof(string), typeof(GoToStateAction), new PropertyMetadata(null));

        public static readonly DependencyProperty UseTransitionsProperty =
            DependencyProperty.Register(nameof(UseTransitions), typeof(bool), typeof(GoToStateAction), new PropertyMetadata(true));

        public string StateName
        {
            get => (string)GetValue(StateNameProperty);
            set => SetValue(StateNameProperty, value);
        }

        public bool UseTransitions
        {
            get => (bool)GetValue(UseTransitionsProperty);
            set => SetValue(UseTransitionsProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (AssociatedObject == null || string.IsNullOrEmpty(StateName))
            {
                return;
            }

            var owner = FindStateOwner(AssociatedObject);
            if (owner != null)
            {
                VisualStateManager.GoToElementState(owner, StateName, UseTransitions);
            }
        }

        private bool DeclaresState(FrameworkElement element)
        {
            return VisualStateManager.GetVisualStateGroups(element)?
                                     .OfType<VisualStateGroup>()
                                     .Any(g => g.States.OfType<VisualState>().Any(s => s.Name == StateName)) == true;
        }

        /// <summary>
        /// Looks at the element itself, then its children (the groups usually sit on the root
        /// panel of a view whose triggers sit on the view), then its ancestors.
        /// </summary>
        private FrameworkElement FindStateOwner(FrameworkElement element)
        {
            var below = FindBelow(element);
            if (below != null)
            {
                return below;
            }

            for (var parent = Parent(element); parent != null; parent = Parent(parent))
            {
                if (parent is FrameworkElement frameworkElement && DeclaresState(frameworkElement))
                {
                    return frameworkElement;
                }
            }

            return null;
        }

        private FrameworkElement FindBelow(FrameworkElement element)
        {
            if (DeclaresState(element))
            {
                return element;
            }

            foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<FrameworkElement>())
            {
                var found = FindBelow(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        private static DependencyObject Parent(DependencyObject element)
        {
            return LogicalTreeHelper.GetParent(element) ??
                   (element is Visual ? VisualTreeHelper.GetParent(element) : null);
        }
    }
}
