/*
 * Data trigger that also evaluates its binding once its element is loaded, not only when the bound
 * value changes. If the element is already loaded at attach time, it evaluates immediately.
 * Otherwise it waits for the Loaded event.
 */
using Microsoft.Expression.Interactivity.Core;
using DataTrigger = Microsoft.Expression.Interactivity.Core.DataTrigger;
using System;
using System.Windows;

namespace Quaneren.Presentation.Core.Triggers
{
	public class EvaluatedDataTrigger : DataTrigger
	{
		#region Private Methods [Events]

		private void Element_Loaded(object sender, RoutedEventArgs e)
		{
			EvaluateBindingChange(null);
		}

		#endregion

		#region Overrides of TriggerBase

		protected override void OnAttached()
		{
			base.OnAttached();

			// A FrameworkElement is required because evaluation hangs on its Loaded event.
			if (!(AssociatedObject is FrameworkElement element))
			{
				throw new InvalidOperationException($"Data trigger can only be attached to a type that derives from {nameof(FrameworkElement)}.");
			}

			if (element.IsLoaded)
			{
				EvaluateBindingChange(null);
			}
			else
			{
				element.Loaded += Element_Loaded;
			}
		}

		protected override void OnDetaching()
		{
			// Unsubscribing is harmless when the handler was never added.
			base.OnDetaching();

			((FrameworkElement)AssociatedObject).Loaded -= Element_Loaded;
		}

		#endregion
	}
}
