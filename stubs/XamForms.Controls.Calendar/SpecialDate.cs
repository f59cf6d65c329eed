// Stands in for XamForms.Controls' SpecialDate: a date the calendar draws in its own colours; the user can pick it
// only when it is Selectable (then even while DisableAllDates is set).
using System;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class SpecialDate
    {
        public SpecialDate(DateTime date)
        {
            Date = date;
        }

        public DateTime Date { get; set; }
        public Color? TextColor { get; set; }
        public Color? BackgroundColor { get; set; }
        public Color? BorderColor { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public bool Selectable { get; set; }
    }
}
