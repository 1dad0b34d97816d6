using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	/// <summary>
	/// ListBox counterpart of ScrollIntoViewDataGrid. It brings an existing item container into
	/// view, and scrolls by item when no container exists.
	/// </summary>
	public class ScrollIntoView : Behavior<ListBox>
	{
		private void Context_RequestBringIntoView(object sender, ScrollIntoViewEventArgs e)
		{
			// ContainerFromItem gives null for an item without a generated container, such as one
			// outside a virtualized panel's realized range. The list then scrolls to the item itself.
			var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(e.Item) as ListBoxItem;
			if (container == null) AssociatedObject.ScrollIntoView(e.Item);
			container?.BringIntoView();
		}

		private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The old context is unhooked before the new one is hooked, so only the current
			// context drives this list.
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
			// Hooks a context already present at attach time, since no DataContextChanged follows
			// for it.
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
