using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	/// <summary>
	/// Scrolls the DataGrid to an item whenever its data context raises RequestBringIntoView,
	/// following the data context as it changes.
	/// </summary>
	public class ScrollIntoViewDataGrid : Behavior<DataGrid>
	{
		private void Context_RequestBringIntoView(object sender, ScrollIntoViewEventArgs e)
		{
			// Layout is updated first so rows added just before the request exist when
			// ScrollIntoView runs.
			AssociatedObject.UpdateLayout();
			AssociatedObject.ScrollIntoView(e.Item);
		}

		private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Moves the subscription from the old context to the new one, so a replaced view model
			// no longer scrolls this grid.
			if (e.OldValue is IScrollIntoViewDataContext oldContext)
			{
				oldContext.RequestBringIntoView -= Context_RequestBringIntoView;
			}

			if (e.NewValue is IScrollIntoViewDataContext newContext)
			{
				newContext.RequestBringIntoView += Context_RequestBringIntoView;
			}
		}

		/// <summary>Called after the behavior is attached to an AssociatedObject.</summary>
		/// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
			// The current context is hooked here as well, because DataContextChanged does not fire
			// for a value already set at attach time.
			if (AssociatedObject.DataContext is IScrollIntoViewDataContext context)
			{
				context.RequestBringIntoView += Context_RequestBringIntoView;
			}
		}

		/// <summary>Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.</summary>
		/// <remarks>Override this to unhook functionality from the AssociatedObject.</remarks>
		protected override void OnDetaching()
		{
			if (AssociatedObject.DataContext is IScrollIntoViewDataContext context)
			{
				context.RequestBringIntoView -= Context_RequestBringIntoView;
			}

			AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;
			base.OnDetaching();
		}
	}
}
