/*
 * Shows a calendar popup in one of two modes and passes the chosen date to a callback from the
 * caller. The first constructor, used by Show, sets everything up at once from a given range and a
 * list of blocked dates. The second constructor starts with a busy indicator and waits until
 * DataLoaded raises a private event. OnDatesLoaded then limits the calendar to the loaded dates
 * plus the start date, highlights the start date and widens the range to whole months. Arrow
 * clicks keep the month arrows within that range, and confirming or dismissing goes through
 * HidePopup, which removes the topmost popup of this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Rg.Plugins.Popup.Services;
using XamForms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePickerPopup : ExtendedPopupPage
    {
        /// <summary>
        /// Called once with the chosen date when the confirm button is pressed; cancel and
        /// background taps never call it.
        /// </summary>
        private readonly Action<DateTime> OnDateSelected;
        /// <summary>
        /// Set only by the second constructor; HidePopup writes it back into the calendar
        /// selection.
        /// </summary>
        private DateTime SelectedStartDate;

        /// <summary>
        /// True from the second constructor until the first date click, which removes the
        /// start-date highlight.
        /// </summary>
        private bool IsNewCalendar { get; set; } = false;

        public DatePickerPopup(DateTime? selectedDate, List<DateTime> unselectableDates,
            Action<DateTime> onDateSelected, DateTime maxDate, DateTime minDate)
        {
            OnDateSelected = onDateSelected;
            InitializeComponent();
            // Unselectable dates become special dates that are not selectable: the calendar greys
            // them out and disables them.
            CalendarView.SpecialDates = unselectableDates
                .Select(unselectableDate => new SpecialDate(unselectableDate)
                {
                    TextColor = CalbedexColors.GrayLight
                }).ToList();
            // A null date leaves the calendar with no selection, which the confirm button reports
            // with an alert.
            CalendarView.SelectedDate = selectedDate;

            CalendarView.MaxDate = maxDate;
            CalendarView.MinDate = minDate;
            SetupDefaultView();
        }

        public DatePickerPopup(DateTime selectedStartDate, Action<DateTime> onDateSelected)
        {
            OnDateSelected = onDateSelected;
            SelectedStartDate = selectedStartDate;
            IsNewCalendar = true;
            InitializeComponent();

            // The indicator stays visible until OnDatesLoaded runs, and nothing can be picked
            // before DataLoaded is called.
            StatusIndicator.ShowActivityIndicator = true;
            // The arrow handlers are registered only in this mode, since only here is the range
            // narrowed to the loaded months.
            SelectableDatesLoaded += OnDatesLoaded;
            CalendarView.LeftArrowClicked += OnArrowButtonClicked;
            CalendarView.RightArrowClicked += OnArrowButtonClicked;
        }

        private event EventHandler<List<DateTime>> SelectableDatesLoaded;

        private async void OnDatesLoaded(object sender, List<DateTime> selectableDates)
        {
            if (selectableDates.Any())
            {
                // Adding the start date keeps it inside the range and among the special dates even
                // when the loaded list lacks it; this changes the caller's list.
                selectableDates.Add(SelectedStartDate);
                CalendarView.StartDate = SelectedStartDate;
                var maxDate = selectableDates.Max();
                var minDate = selectableDates.Min();
                // The range is widened to whole months: if the latest date is the 12th of a 30-day
                // month, MaxDate becomes the 30th, and MinDate becomes the 1st of the earliest
                // date's month.
                CalendarView.MaxDate = new DateTime(maxDate.Year, maxDate.Month,
                    DateTime.DaysInMonth(maxDate.Year, maxDate.Month));
                CalendarView.MinDate = new DateTime(minDate.Year, minDate.Month, 1);
                // All dates are disabled, so only the special dates marked Selectable below can be
                // picked.
                CalendarView.DisableAllDates = true;
                CalendarView.SpecialDates = selectableDates.Select(selectableDate => new SpecialDate(selectableDate)
                {
                    BackgroundColor = selectableDate == SelectedStartDate
                        ? CalbedexColors.CalbedexLightGreen 
                        : CalbedexColors.SelectableDateColor,
                    TextColor = CalbedexColors.Black,
                    Selectable = true
                }).ToList();

                CalendarView.SelectedDate = SelectedStartDate;
                // Date clicks are handled only when there are loaded dates to pick.
                CalendarView.DateClicked += CalendarViewOnDateClicked;
            }
            else
            {
                // With no loaded dates, the range shrinks to the start date's month and only the
                // start date is shown, not selectable; the confirm button is disabled so the
                // callback cannot fire.
                CalendarView.StartDate = SelectedStartDate;
                CalendarView.MaxDate = new DateTime(SelectedStartDate.Year, SelectedStartDate.Month, 
                    DateTime.DaysInMonth(SelectedStartDate.Year, SelectedStartDate.Month));
                CalendarView.MinDate = new DateTime(SelectedStartDate.Year, SelectedStartDate.Month, 1);
                CalendarView.DisableAllDates = true;
                CalendarView.SelectedDate = SelectedStartDate;
                CalendarView.SpecialDates.Add(new SpecialDate(SelectedStartDate)
                {
                    BackgroundColor = CalbedexColors.CalbedexLightGreen, 
                    TextColor = CalbedexColors.Black,
                    Selectable = false
                });
                SelectedDateButton.IsEnabled = false;
            }

            // The calendar opens on the start month, so the arrows are checked against it first.
            UpdateArrowButtons(SelectedStartDate);
            SetupDefaultView();
            await Task.Delay(250);
            StatusIndicator.ShowActivityIndicator = false;
        }

        private void OnArrowButtonClicked(object sender, DateTimeEventArgs e)
        {
            // e.DateTime is the month the calendar moved to, used to recheck both arrows.
            UpdateArrowButtons(e.DateTime);
        }

        private void UpdateArrowButtons(DateTime date)
        {
            // The left arrow is enabled only when the shown month is later than MinDate's month.
            // With MinDate in March of a year, April of that year enables it and March disables
            // it. Because && binds tighter than ||, any later year also enables it.
            CalendarView.TitleLeftArrowIsEnabled = date.Year == CalendarView.MinDate.Value.Year &&
                                                   date.Month > CalendarView.MinDate.Value.Month || date.Year > CalendarView.MinDate.Value.Year;
            // A disabled arrow is hidden with zero opacity as well as being turned off.
            CalendarView.TitleLeftArrow.Opacity = CalendarView.TitleLeftArrowIsEnabled ? 1 : 0;
            // This mirrors the left arrow: it is enabled only while the shown month is earlier
            // than MaxDate's month.
            CalendarView.TitleRightArrowIsEnabled = date.Year == CalendarView.MaxDate.Value.Year &&
                                                    date.Month < CalendarView.MaxDate.Value.Month || date.Year < CalendarView.MaxDate.Value.Year;
            CalendarView.TitleRightArrow.Opacity = CalendarView.TitleRightArrowIsEnabled ? 1 : 0;
        } 
        
        private void CalendarViewOnDateClicked(object sender, DateTimeEventArgs e)
        {
            // On the first click only, the start date's highlight is changed to the ordinary
            // selectable colour.
            if (IsNewCalendar)
            {
                foreach (var specialDate in CalendarView.SpecialDates)
                {
                    if (specialDate.Date == SelectedStartDate)
                    {
                        specialDate.BackgroundColor = CalbedexColors.SelectableDateColor;
                    }
                }

                IsNewCalendar = false;
            }
        }
        
        /// <summary>
        /// Opens the fixed-range mode and returns the task from pushing the page; the chosen date
        /// arrives only through the callback.
        /// </summary>
        public static Task Show(DateTime? dateSelected, List<DateTime> unselectableDates,
            Action<DateTime> onDateSelected, DateTime maxDate, DateTime minDate)
        {
            var datePicker = new DatePickerPopup(dateSelected, unselectableDates, onDateSelected, maxDate, minDate);
            return PopupNavigation.Instance.PushAsyncFixed(datePicker);
        }
        
        public void DataLoaded(List<DateTime> dates)
        {
            // Passes the dates to OnDatesLoaded only if the second constructor subscribed and
            // DisposePopup has not run. The list must not be null, since OnDatesLoaded calls Any
            // on it.
            SelectableDatesLoaded?.Invoke(this, dates);
        }

        private void SetupDefaultView()
        {
            CalendarView.TitleRightArrowImage = "ForwardGray.png";
            CalendarView.TitleLeftArrowImage = "BackwardGray.png";
            // The arrow text is cleared so that only the images show.
            CalendarView.TitleLeftArrowText = "";
            CalendarView.TitleRightArrowText = "";
            CalendarView.TitleLabelFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            CalendarView.DatesFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            CalendarView.DisabledFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            CalendarView.SelectedFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            SelectedDateButton.TitleFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            CancelButton.TitleFontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
        } 
        
        private void CancelButton_OnButtonClicked(object sender, EventArgs e)
        {
            HidePopup();
        }

        protected override bool OnBackgroundClicked()
        {
            // The popup is hidden before the base result is returned.
            HidePopup();
            return base.OnBackgroundClicked();
        }

        private void HidePopup()
        {
            // Restores the calendar selection to the start date before the popup is removed.
            CalendarView.SelectedDate = SelectedStartDate;
            // Removes the topmost DatePickerPopup on the stack rather than this instance directly,
            // and the removal task is not awaited.
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault(x => x is DatePickerPopup);
            if (popup != null) _ = PopupNavigation.Instance.RemovePageAsyncFixed(popup);
        }

        public void DisposePopup()
        {
            // Unhooks the handlers that the second constructor added.
            SelectableDatesLoaded -= OnDatesLoaded;
            CalendarView.LeftArrowClicked -= OnArrowButtonClicked;
            CalendarView.RightArrowClicked -= OnArrowButtonClicked;
        }
        
        private void SelectedDateButton_OnButtonClicked(object sender, EventArgs e)
        {
            // Guards against a null selection, which can happen when the first constructor was
            // given no date.
            if (!CalendarView.SelectedDate.HasValue)
            {
                DisplayAlert(null, "Please select a valid date".T(), "OK".T());
                return;
            }
            // The callback runs before the popup is removed.
            OnDateSelected.Invoke(CalendarView.SelectedDate.Value);
            HidePopup();
        }
    }
}
