/*
 * Renders a header row for a group of daily log entries. DailyLogTypeHeaderEntry builds the cell
 * in GetCell, and tapping the cell runs the entry's HeaderClicked action before the base tap
 * handling. The entry also carries the display text, the expanded and delete-button flags and a
 * list of name/value pairs.
 */
using System;
using Common.Controls.Form;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Form
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyLogTypeHeaderCell : ViewCell
    {
        public Object NativeCell;
        public DailyLogTypeHeaderEntry HeaderEntry;
        public DailyLogTypeHeaderCell(DailyLogTypeHeaderEntry headingEntry)
        {
            HeaderEntry = headingEntry;
            InitializeComponent();
        }

        protected override void OnTapped()
        {
            // The null-conditionals let a cell with no entry or no handler still reach
            // base.OnTapped.
            HeaderEntry?.HeaderClicked?.Invoke();
            base.OnTapped();
        }
    }

    public class DailyLogTypeHeaderEntry : FormEntry<FormattedString>
    {
        public string HeaderDisplayValue { get; set; }

        public Action HeaderClicked;
        public Action DeleteClicked;
        public bool IsExpanded { get; set; }
        public bool ShowDeletebutton { get; set; }

        public override Cell GetCell()
        {
            var dateCell = new DailyLogTypeHeaderCell(this);
            SetAccessoryType(dateCell);
            return dateCell;
        }

        /// <summary>
        /// Pairs of strings; the field stays null until a caller assigns it.
        /// </summary>
        public System.Collections.Generic.List<(string,string)> ValueSummary;
    }
}
