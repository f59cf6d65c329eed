// Stands in for XamForms.Controls' DateTimeEventArgs: the date a calendar event is about.
using System;

namespace XamForms.Controls
{
    public class DateTimeEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }
}
