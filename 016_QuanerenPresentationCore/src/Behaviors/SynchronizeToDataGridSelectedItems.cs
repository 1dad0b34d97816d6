/*
 * Keeps a DataGrid's SelectedItems in step with a DataContext that implements
 * IDataGridSynchronizationContext. The behavior subscribes to the context's two request events
 * while it is the grid's DataContext. It moves its subscriptions whenever the DataContext changes
 * and drops them on detach.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Quaneren.Presentation.Core.Behaviors
{
	public class SynchronizeToDataGridSelectedItems : Behavior<DataGrid>
	{
		private void Explorer_AddToDataGridSelectedItemsRequested(Object   sender,
																  EventArgs e)
		{
			// The cast throws if the event is raised with a sender that is not a synchronization
			// context.
			IDataGridSynchronizationContext synchronizationContext = (IDataGridSynchronizationContext)sender;

			foreach(IDataGridSynchronizationItem item in synchronizationContext.Collection)
			{
				// Deselected items are removed. Selected ones are added only if absent, so the
				// grid never holds duplicates.
				if(!item.IsSelected) { AssociatedObject.SelectedItems.Remove(item); }
				else if(!AssociatedObject.SelectedItems.Contains(item)) { AssociatedObject.SelectedItems.Add(item); }
			}
		}

		private void Explorer_ClearDataGridSelectedItemsRequested(Object   sender,
																  EventArgs e)
		{
			AssociatedObject.SelectedItems.Clear();
		}

		private void AssociatedObject_DataContextChanged(Object                         sender,
														 DependencyPropertyChangedEventArgs e)
		{
			if(e.OldValue is IDataGridSynchronizationContext oldHandler)
			{
				oldHandler.SynchronizeDataGridSelectedItemsRequested -= Explorer_AddToDataGridSelectedItemsRequested;
				oldHandler.ClearDataGridSelectedItemsRequested -= Explorer_ClearDataGridSelectedItemsRequested;
			}

			if(e.NewValue is IDataGridSynchronizationContext newHandler)
			{
				newHandler.SynchronizeDataGridSelectedItemsRequested += Explorer_AddToDataGridSelectedItemsRequested;
				newHandler.ClearDataGridSelectedItemsRequested += Explorer_ClearDataGridSelectedItemsRequested;
			}
		}

		protected override void OnAttached()
		{
			base.OnAttached();

			// DataContextChanged does not fire for a DataContext already set at attach time, so it
			// is hooked here directly.
			if(AssociatedObject.DataContext is IDataGridSynchronizationContext oldHandler)
			{
				oldHandler.SynchronizeDataGridSelectedItemsRequested += Explorer_AddToDataGridSelectedItemsRequested;
				oldHandler.ClearDataGridSelectedItemsRequested += Explorer_ClearDataGridSelectedItemsRequested;
			}

			AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
		}

		protected override void OnDetaching()
		{
			// Runs before base.OnDetaching while AssociatedObject is still available to read the
			// current DataContext.
			if(AssociatedObject.DataContext is IDataGridSynchronizationContext oldHandler)
			{
				oldHandler.SynchronizeDataGridSelectedItemsRequested -= Explorer_AddToDataGridSelectedItemsRequested;
				oldHandler.ClearDataGridSelectedItemsRequested -= Explorer_ClearDataGridSelectedItemsRequested;
			}

			AssociatedObject.DataContextChanged -= AssociatedObject_DataContextChanged;

			base.OnDetaching();
		}
	}
}
