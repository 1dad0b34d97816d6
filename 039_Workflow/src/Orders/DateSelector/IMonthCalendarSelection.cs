using System;
using System.Collections.Generic;

namespace Workflow.Orders.DateSelector
{
	/// <summary>
	/// A view model that takes the dates selected on a month calendar.
	/// </summary>
	public interface IMonthCalendarSelection
	{
		void OnMonthCalendarSelection( IEnumerable<DateTime> selectedDates );
	}
}
