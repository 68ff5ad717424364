// Stand-in for Telerik UI for Xamarin calendar cells: what a cell-style callback is told about the cell it styles.
using System;

namespace Telerik.XamarinForms.Input
{
    public abstract class CalendarCell
    {
    }

    public class CalendarDayCell : CalendarCell
    {
        public CalendarDayCell(DateTime date, bool isToday, bool isFromCurrentMonth, bool isSelected)
        {
            Date = date;
            IsToday = isToday;
            IsFromCurrentMonth = isFromCurrentMonth;
            IsSelected = isSelected;
        }

        public DateTime Date { get; }

        public bool IsToday { get; }

        public bool IsFromCurrentMonth { get; }

        public bool IsSelected { get; }
    }
}
