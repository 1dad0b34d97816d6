using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
    /// <summary>
    /// Backs boolean attached properties that switch a behavior on an element: the behavior of the
    /// given type is attached while the predicate holds for the element, and detached otherwise.
    /// </summary>
    public static class BooleanPropertyBehaviorHelper
    {
        public static void OnPropertyChanged(DependencyObject obj, Type behaviorType, Func<DependencyObject, bool> isEnabled)
        {
            var behaviors = Interaction.GetBehaviors(obj);
            var existing = behaviors.FirstOrDefault(b => b.GetType() == behaviorType);

            if (isEnabled(obj))
            {
                if (existing == null)
                {
                    behaviors.Add((Behavior)Activator.CreateInstance(behaviorType));
                }

                return;
            }

            if (existing != null)
            {
                behaviors.Remove(existing);
            }
        }
    }
}
