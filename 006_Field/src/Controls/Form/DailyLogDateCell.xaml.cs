/*
 * Shows and edits a nullable date held by a DailyLogDateFormEntry. The entry builds the cell in
 * GetCell. The cell subscribes to the entry's ValueChanged and routes every value it receives
 * through SelectedDate, which renders either a placeholder or the formatted date. Tapping an
 * editable cell hands the entry's current date, or today when none is set, to the entry's
 * ShowDateTimePickerClicked together with a callback that writes the picked date into Entry.Value.
 */
using System;
using Common.Controls;
using Common.Controls.Form;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Form
{
    public partial class DailyLogDateCell : ExtendedViewCell
    {
        /// <summary>
        /// Source of the value, label, placeholder and read-only flag, and the target for picked
        /// dates.
        /// </summary>
        private DailyLogDateFormEntry Entry;

        private DateTime? _SelectedDate;

        public DateTime? SelectedDate
        {
            get => _SelectedDate;
            set
            {
                _SelectedDate = value;
                // With no date the text is the entry's PlaceHolderWithRequiredText, or NullValue
                // when that is null or blank, in placeholder color. Otherwise it is the formatted
                // date in black.
                if (!SelectedDate.HasValue)
                {
                    var str = Entry.PlaceHolderWithRequiredText;
                    DateValue.Text = string.IsNullOrWhiteSpace(str) ? NullValue : str;
                    DateValue.TextColor = FormEntry.PlaceHolderColor;
                }
                else
                {
                    DateValue.Text = DateUtilities.FormatDate(SelectedDate.Value, false);
                    DateValue.TextColor = CalbedexColors.Black;
                }            
            }
        }

        public string Label
        {
            set { DateLabel.Text = value; }
        }

        private string nullValue = "";
        public string NullValue
        {
            get => nullValue;
            set
            {
                nullValue = value;
                // While no date is selected, the new value is written through Label, so it lands
                // in DateLabel rather than DateValue.
                if (!SelectedDate.HasValue)
                {
                    Label = nullValue;
                }
            }
        }

        public DailyLogDateCell(DailyLogDateFormEntry entry)
        {
            Entry = entry;
            Entry.ValueChanged += UpdateDate;
            InitializeComponent();

            // Must follow InitializeComponent, because the SelectedDate setter writes to
            // DateValue, which exists only after the XAML is loaded.
            SelectedDate = Entry.Value;
            Label = Entry.Label;

            IsEnabled = !Entry.IsReadOnly;

            // A read-only cell is disabled, dimmed to 0.6 opacity and never gets a tap handler, so
            // the picker cannot open from it.
            if (Entry.IsReadOnly)
            {
                DateGrid.Opacity = 0.6;
            }
            else
            {
                DateGrid.Opacity = 1;
                Tapped += DateCell_Tapped;
            }            
        }

        void UpdateDate(object sender, DateTime? e)
        {
            SelectedDate = e;
        }

        void DateCell_Tapped(object sender, EventArgs e)
        {
            // A null value opens the picker on today's date, not on a default DateTime.
            var date = Entry.Value ?? DateTime.Today;
            
            Entry.ShowDateTimePickerClicked(date, DateSelected);
        }

        void DateSelected(DateTime date)
        {
            Entry.Value = date;
        }
    }

    public class DailyLogDateFormEntry : FormEntry<DateTime?>
    {
        /// <summary>
        /// Receives the starting date and a callback for the chosen date. DailyLogDateCell invokes
        /// it on tap without a null check.
        /// </summary>
        public Action<DateTime, Action<DateTime>> ShowDateTimePickerClicked { get; set; }

        public DailyLogDateFormEntry(
            BindableViewModel bindingContext, 
            string propertyName, 
            string visiblePropertyName = null) : base(
                bindingContext, 
                propertyName, 
                visiblePropertyName)
        {
        }

        public override Cell GetCell()
        {
            // Each call builds a new cell, and each new cell adds its own handler to ValueChanged.
            var dateCell = new DailyLogDateCell(this);
            SetAccessoryType(dateCell);
            return dateCell;
        }
    }
}
