// Stand-in for the Actipro MonthCalendar editor, which no registry serves: a WPF Calendar that
// raises SelectionChanged whenever its selected dates change (039 MonthCalendarDateCollector
// forwards SelectedDates from it).
using System;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class MonthCalendar : Calendar
    {
        public event EventHandler SelectionChanged;

        protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDatesChanged(e);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
