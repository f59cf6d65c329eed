// Stands in for XamForms.Controls' Calendar: a month view with a title (month name between two arrow
// buttons), weekday names and 42 date buttons. A click on an enabled date button selects that date and
// raises DateClicked; the arrows move a month back or forth and raise LeftArrowClicked/RightArrowClicked.
// A date is enabled when it lies within MinDate..MaxDate and, if it is a SpecialDate, that is Selectable (a special
// date that is not selectable is disabled, as the library does); other dates are enabled unless DisableAllDates is set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace XamForms.Controls
{
    public class Calendar : ContentView
    {
        private readonly List<CalendarButton> _buttons = new List<CalendarButton>();
        private readonly List<Label> _dayLabels = new List<Label>();
        private readonly Label _titleLabel;
        private readonly Grid _datesGrid;
        private bool _built;

        public event EventHandler<DateTimeEventArgs> DateClicked;
        public event EventHandler<DateTimeEventArgs> LeftArrowClicked;
        public event EventHandler<DateTimeEventArgs> RightArrowClicked;

        public CalendarButton TitleLeftArrow { get; }
        public CalendarButton TitleRightArrow { get; }

        /// <summary>The 42 date cells, row by row.</summary>
        public IReadOnlyList<CalendarButton> DateButtons => _buttons;

        public string TitleText => _titleLabel.Text;

        public Calendar()
        {
            TitleLeftArrow = new CalendarButton { BackgroundColor = Color.Transparent, Text = TitleLeftArrowText };
            TitleRightArrow = new CalendarButton { BackgroundColor = Color.Transparent, Text = TitleRightArrowText };
            TitleLeftArrow.Clicked += (s, e) => NextPrevClicked(false);
            TitleRightArrow.Clicked += (s, e) => NextPrevClicked(true);
            _titleLabel = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalTextAlignment = TextAlignment.Center };

            var title = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { TitleLeftArrow, _titleLabel, TitleRightArrow } };

            var dayNames = new Grid { ColumnSpacing = 0 };
            _datesGrid = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
            for (int c = 0; c < 7; c++)
            {
                dayNames.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _datesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
                _dayLabels.Add(label);
                dayNames.Children.Add(label, c, 0);
            }
            for (int r = 0; r < 6; r++)
            {
                _datesGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                for (int c = 0; c < 7; c++)
                {
                    var button = new CalendarButton { Padding = 0 };
                    button.Clicked += DateButtonClicked;
                    _buttons.Add(button);
                    _datesGrid.Children.Add(button, c, r);
                }
            }

            Content = new StackLayout { Spacing = 0, Children = { title, dayNames, _datesGrid } };
            SpecialDates = new List<SpecialDate>();
            _built = true;
            ChangeCalendar();
        }

        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime?), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public DateTime? MinDate
        {
            get => (DateTime?)GetValue(MinDateProperty);
            set => SetValue(MinDateProperty, value);
        }

        public static readonly BindableProperty MaxDateProperty = BindableProperty.Create(nameof(MaxDate), typeof(DateTime?), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public DateTime? MaxDate
        {
            get => (DateTime?)GetValue(MaxDateProperty);
            set => SetValue(MaxDateProperty, value);
        }

        public static readonly BindableProperty StartDateProperty = BindableProperty.Create(nameof(StartDate), typeof(DateTime), typeof(Calendar), DateTime.Today, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public DateTime StartDate
        {
            get => (DateTime)GetValue(StartDateProperty);
            set => SetValue(StartDateProperty, value);
        }

        public static readonly BindableProperty SpecialDatesProperty = BindableProperty.Create(nameof(SpecialDates), typeof(List<SpecialDate>), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public List<SpecialDate> SpecialDates
        {
            get => (List<SpecialDate>)GetValue(SpecialDatesProperty);
            set => SetValue(SpecialDatesProperty, value);
        }

        public static readonly BindableProperty DisableAllDatesProperty = BindableProperty.Create(nameof(DisableAllDates), typeof(bool), typeof(Calendar), false, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public bool DisableAllDates
        {
            get => (bool)GetValue(DisableAllDatesProperty);
            set => SetValue(DisableAllDatesProperty, value);
        }

        public static readonly BindableProperty StartDayProperty = BindableProperty.Create(nameof(StartDay), typeof(DayOfWeek), typeof(Calendar), DayOfWeek.Sunday, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public DayOfWeek StartDay
        {
            get => (DayOfWeek)GetValue(StartDayProperty);
            set => SetValue(StartDayProperty, value);
        }

        public static readonly BindableProperty MonthNavigationShowProperty = BindableProperty.Create(nameof(MonthNavigationShow), typeof(bool), typeof(Calendar), true, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public bool MonthNavigationShow
        {
            get => (bool)GetValue(MonthNavigationShowProperty);
            set => SetValue(MonthNavigationShowProperty, value);
        }

        /// <summary>
        /// ShowNumberOfWeek is only stored, and the UpdateTitle call it triggers never reads it, so
        /// this calendar never shows week numbers. The library's calendar adds a column of week
        /// numbers beside the dates when this is set.
        /// </summary>
        public static readonly BindableProperty ShowNumberOfWeekProperty = BindableProperty.Create(nameof(ShowNumberOfWeek), typeof(bool), typeof(Calendar), false, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public bool ShowNumberOfWeek
        {
            get => (bool)GetValue(ShowNumberOfWeekProperty);
            set => SetValue(ShowNumberOfWeekProperty, value);
        }

        public static readonly BindableProperty TitleLeftArrowIsEnabledProperty = BindableProperty.Create(nameof(TitleLeftArrowIsEnabled), typeof(bool), typeof(Calendar), true, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public bool TitleLeftArrowIsEnabled
        {
            get => (bool)GetValue(TitleLeftArrowIsEnabledProperty);
            set => SetValue(TitleLeftArrowIsEnabledProperty, value);
        }

        public static readonly BindableProperty TitleRightArrowIsEnabledProperty = BindableProperty.Create(nameof(TitleRightArrowIsEnabled), typeof(bool), typeof(Calendar), true, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public bool TitleRightArrowIsEnabled
        {
            get => (bool)GetValue(TitleRightArrowIsEnabledProperty);
            set => SetValue(TitleRightArrowIsEnabledProperty, value);
        }

        public static readonly BindableProperty TitleLeftArrowTextProperty = BindableProperty.Create(nameof(TitleLeftArrowText), typeof(string), typeof(Calendar), "❰", propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public string TitleLeftArrowText
        {
            get => (string)GetValue(TitleLeftArrowTextProperty);
            set => SetValue(TitleLeftArrowTextProperty, value);
        }

        public static readonly BindableProperty TitleRightArrowTextProperty = BindableProperty.Create(nameof(TitleRightArrowText), typeof(string), typeof(Calendar), "❱", propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public string TitleRightArrowText
        {
            get => (string)GetValue(TitleRightArrowTextProperty);
            set => SetValue(TitleRightArrowTextProperty, value);
        }

        public static readonly BindableProperty TitleLeftArrowImageProperty = BindableProperty.Create(nameof(TitleLeftArrowImage), typeof(FileImageSource), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public FileImageSource TitleLeftArrowImage
        {
            get => (FileImageSource)GetValue(TitleLeftArrowImageProperty);
            set => SetValue(TitleLeftArrowImageProperty, value);
        }

        public static readonly BindableProperty TitleRightArrowImageProperty = BindableProperty.Create(nameof(TitleRightArrowImage), typeof(FileImageSource), typeof(Calendar), null, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public FileImageSource TitleRightArrowImage
        {
            get => (FileImageSource)GetValue(TitleRightArrowImageProperty);
            set => SetValue(TitleRightArrowImageProperty, value);
        }

        public static readonly BindableProperty TitleLabelFontSizeProperty = BindableProperty.Create(nameof(TitleLabelFontSize), typeof(double), typeof(Calendar), 24.0, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public double TitleLabelFontSize
        {
            get => (double)GetValue(TitleLabelFontSizeProperty);
            set => SetValue(TitleLabelFontSizeProperty, value);
        }

        public static readonly BindableProperty TitleLabelFontAttributesProperty = BindableProperty.Create(nameof(TitleLabelFontAttributes), typeof(FontAttributes), typeof(Calendar), FontAttributes.None, propertyChanged: (b, o, n) => ((Calendar)b).UpdateTitle());
        public FontAttributes TitleLabelFontAttributes
        {
            get => (FontAttributes)GetValue(TitleLabelFontAttributesProperty);
            set => SetValue(TitleLabelFontAttributesProperty, value);
        }

        public static readonly BindableProperty DatesFontSizeProperty = BindableProperty.Create(nameof(DatesFontSize), typeof(double), typeof(Calendar), 20.0, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public double DatesFontSize
        {
            get => (double)GetValue(DatesFontSizeProperty);
            set => SetValue(DatesFontSizeProperty, value);
        }

        public static readonly BindableProperty DisabledFontSizeProperty = BindableProperty.Create(nameof(DisabledFontSize), typeof(double), typeof(Calendar), 20.0, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public double DisabledFontSize
        {
            get => (double)GetValue(DisabledFontSizeProperty);
            set => SetValue(DisabledFontSizeProperty, value);
        }

        public static readonly BindableProperty SelectedFontSizeProperty = BindableProperty.Create(nameof(SelectedFontSize), typeof(double), typeof(Calendar), 20.0, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public double SelectedFontSize
        {
            get => (double)GetValue(SelectedFontSizeProperty);
            set => SetValue(SelectedFontSizeProperty, value);
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Calendar), Color.FromHex("#dddddd"), propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public static readonly BindableProperty DatesBackgroundColorProperty = BindableProperty.Create(nameof(DatesBackgroundColor), typeof(Color), typeof(Calendar), Color.White, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DatesBackgroundColor
        {
            get => (Color)GetValue(DatesBackgroundColorProperty);
            set => SetValue(DatesBackgroundColorProperty, value);
        }

        public static readonly BindableProperty DatesTextColorProperty = BindableProperty.Create(nameof(DatesTextColor), typeof(Color), typeof(Calendar), Color.Black, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DatesTextColor
        {
            get => (Color)GetValue(DatesTextColorProperty);
            set => SetValue(DatesTextColorProperty, value);
        }

        public static readonly BindableProperty DatesBackgroundColorOutsideMonthProperty = BindableProperty.Create(nameof(DatesBackgroundColorOutsideMonth), typeof(Color), typeof(Calendar), Color.White, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DatesBackgroundColorOutsideMonth
        {
            get => (Color)GetValue(DatesBackgroundColorOutsideMonthProperty);
            set => SetValue(DatesBackgroundColorOutsideMonthProperty, value);
        }

        public static readonly BindableProperty DatesTextColorOutsideMonthProperty = BindableProperty.Create(nameof(DatesTextColorOutsideMonth), typeof(Color), typeof(Calendar), Color.FromHex("#aaaaaa"), propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DatesTextColorOutsideMonth
        {
            get => (Color)GetValue(DatesTextColorOutsideMonthProperty);
            set => SetValue(DatesTextColorOutsideMonthProperty, value);
        }

        public static readonly BindableProperty DisabledBackgroundColorProperty = BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color), typeof(Calendar), Color.Gray, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DisabledBackgroundColor
        {
            get => (Color)GetValue(DisabledBackgroundColorProperty);
            set => SetValue(DisabledBackgroundColorProperty, value);
        }

        public static readonly BindableProperty DisabledBorderColorProperty = BindableProperty.Create(nameof(DisabledBorderColor), typeof(Color), typeof(Calendar), Color.FromHex("#cccccc"), propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DisabledBorderColor
        {
            get => (Color)GetValue(DisabledBorderColorProperty);
            set => SetValue(DisabledBorderColorProperty, value);
        }

        public static readonly BindableProperty DisabledTextColorProperty = BindableProperty.Create(nameof(DisabledTextColor), typeof(Color), typeof(Calendar), Color.FromHex("#dddddd"), propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color DisabledTextColor
        {
            get => (Color)GetValue(DisabledTextColorProperty);
            set => SetValue(DisabledTextColorProperty, value);
        }

        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(Calendar), Color.Default, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public static readonly BindableProperty SelectedBorderColorProperty = BindableProperty.Create(nameof(SelectedBorderColor), typeof(Color), typeof(Calendar), Color.FromHex("#c82727"), propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color SelectedBorderColor
        {
            get => (Color)GetValue(SelectedBorderColorProperty);
            set => SetValue(SelectedBorderColorProperty, value);
        }

        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(Calendar), Color.Default, propertyChanged: (b, o, n) => ((Calendar)b).ChangeCalendar());
        public Color SelectedTextColor
        {
            get => (Color)GetValue(SelectedTextColorProperty);
            set => SetValue(SelectedTextColorProperty, value);
        }

        /// <summary>Redraws the month of StartDate: each button's date, colours and whether it can be picked.</summary>
        public void ChangeCalendar()
        {
            if (!_built)
                return;
            var culture = CultureInfo.CurrentCulture;
            for (int i = 0; i < 7; i++)
                _dayLabels[i].Text = culture.DateTimeFormat.AbbreviatedDayNames[((int)StartDay + i) % 7];

            var first = new DateTime(StartDate.Year, StartDate.Month, 1);
            var offset = ((int)first.DayOfWeek - (int)StartDay + 7) % 7;
            var date = first.AddDays(-offset);
            foreach (var button in _buttons)
            {
                button.Date = date;
                button.Text = date.Day.ToString(culture);
                button.IsOutOfMonth = date.Month != first.Month;
                button.IsSelected = SelectedDate.HasValue && SelectedDate.Value.Date == date;
                var special = SpecialDates?.FirstOrDefault(s => s.Date.Date == date);
                button.IsEnabled = IsSelectable(date, special);
                ApplyColors(button, special);
                date = date.AddDays(1);
            }
            UpdateTitle();
        }

        private bool IsSelectable(DateTime date, SpecialDate special)
        {
            if (MinDate.HasValue && date < MinDate.Value.Date)
                return false;
            if (MaxDate.HasValue && date > MaxDate.Value.Date)
                return false;
            if (special != null)
                return special.Selectable;
            return !DisableAllDates;
        }

        private void ApplyColors(CalendarButton button, SpecialDate special)
        {
            button.FontSize = button.IsSelected ? SelectedFontSize : button.IsEnabled ? DatesFontSize : DisabledFontSize;
            button.BorderColor = button.IsSelected ? SelectedBorderColor : button.IsEnabled ? BorderColor : DisabledBorderColor;
            if (button.IsSelected)
            {
                button.BackgroundColor = SelectedBackgroundColor;
                button.TextColor = SelectedTextColor;
                return;
            }
            if (!button.IsEnabled)
            {
                button.BackgroundColor = DisabledBackgroundColor;
                button.TextColor = DisabledTextColor;
            }
            else if (button.IsOutOfMonth)
            {
                button.BackgroundColor = DatesBackgroundColorOutsideMonth;
                button.TextColor = DatesTextColorOutsideMonth;
            }
            else
            {
                button.BackgroundColor = DatesBackgroundColor;
                button.TextColor = DatesTextColor;
            }
            if (special != null)
            {
                if (special.BackgroundColor.HasValue)
                    button.BackgroundColor = special.BackgroundColor.Value;
                if (special.TextColor.HasValue)
                    button.TextColor = special.TextColor.Value;
                if (special.BorderColor.HasValue)
                    button.BorderColor = special.BorderColor.Value;
                button.FontAttributes = special.FontAttributes;
            }
        }

        internal void UpdateTitle()
        {
            if (!_built)
                return;
            _titleLabel.Text = StartDate.ToString("MMMM yyyy", CultureInfo.CurrentCulture);
            _titleLabel.FontSize = TitleLabelFontSize;
            _titleLabel.FontAttributes = TitleLabelFontAttributes;
            TitleLeftArrow.Text = TitleLeftArrowText;
            TitleRightArrow.Text = TitleRightArrowText;
            TitleLeftArrow.ImageSource = TitleLeftArrowImage;
            TitleRightArrow.ImageSource = TitleRightArrowImage;
            TitleLeftArrow.IsEnabled = TitleLeftArrowIsEnabled;
            TitleRightArrow.IsEnabled = TitleRightArrowIsEnabled;
            TitleLeftArrow.IsVisible = TitleRightArrow.IsVisible = MonthNavigationShow;
        }

        private void DateButtonClicked(object sender, EventArgs e)
        {
            var button = (CalendarButton)sender;
            if (!button.IsEnabled || !button.Date.HasValue)
                return;
            var date = button.Date.Value;
            SelectedDate = date;
            DateClicked?.Invoke(this, new DateTimeEventArgs { DateTime = date });
            // The handlers may have changed special dates' colours.
            ChangeCalendar();
        }

        private void NextPrevClicked(bool next)
        {
            if (next ? !TitleRightArrowIsEnabled : !TitleLeftArrowIsEnabled)
                return;
            StartDate = new DateTime(StartDate.Year, StartDate.Month, 1).AddMonths(next ? 1 : -1);
            var args = new DateTimeEventArgs { DateTime = StartDate };
            if (next)
                RightArrowClicked?.Invoke(this, args);
            else
                LeftArrowClicked?.Invoke(this, args);
        }
    }
}
