// Stands in for XamForms.Controls' CalendarButton: one date cell (or a title arrow) of the calendar.
using System;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class CalendarButton : Button
    {
        public DateTime? Date { get; set; }
        public bool IsSelected { get; internal set; }
        public bool IsOutOfMonth { get; internal set; }
    }
}
