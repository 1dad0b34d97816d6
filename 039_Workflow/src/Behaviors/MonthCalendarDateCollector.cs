/*
 * Passes a MonthCalendar's selected dates to any data context that implements
 * IMonthCalendarSelection, subscribing to SelectionChanged on attach and unsubscribing on detach.
 */
using System.Windows;
using System.Windows.Interactivity;

using ActiproSoftware.Windows.Controls.Editors;
using Workflow.Orders.DateSelector;

namespace Workflow.Behaviors
{
	/// <summary>
	/// Forwards the calendar's selected dates to the data context.
	/// </summary>
	public class MonthCalendarDateCollector : Behavior<MonthCalendar>
	{
		protected override void OnAttached()
		{
			base.OnAttached();

			this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
		}

		/// <summary>
		/// The DataContext is read on each event, so a later change of context is picked up. When
		/// it is null or lacks the interface, the as-cast yields null and the change is ignored.
		/// </summary>
		private void AssociatedObject_SelectionChanged( object sender, System.EventArgs e )
		{
			( ( (FrameworkElement) this.AssociatedObject ).DataContext as IMonthCalendarSelection)?.OnMonthCalendarSelection( this.AssociatedObject.SelectedDates );
		}
	}
}
