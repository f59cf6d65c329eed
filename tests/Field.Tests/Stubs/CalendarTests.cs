/*
 * Drives the calendar control by clicking its day and arrow buttons through IButtonController,
 * then reads the resulting selection, enabled state and events. Each calendar gets its start,
 * limits and special dates in the initializer, and its DateButtons are looked up by date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Tests.Views;
using XamForms.Controls;
using Xunit;

namespace Field.Tests.Stubs
{
	/// <summary>
	/// The date picker rests on the calendar's rules: with DisableAllDates only selectable special
	/// dates can be picked, and the arrows move a month and report it.
	/// </summary>
	public class CalendarTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so the platform is initialized before every
		/// test.
		/// </summary>
		public CalendarTests()
		{
			FormsTestPlatform.Init();
		}

		/// <summary>
		/// Single throws if the date has no button or has more than one, so only dates the calendar
		/// shows can be used.
		/// </summary>
		static CalendarButton ButtonOf(Calendar calendar, DateTime date) => calendar.DateButtons.Single(b => b.Date == date);

		[Fact]
		public void WithAllDatesDisabledOnlySelectableSpecialDatesCanBePicked()
		{
			var calendar = new Calendar
			{
				StartDate = new DateTime(2024, 3, 1),
				MinDate = new DateTime(2024, 3, 1),
				MaxDate = new DateTime(2024, 3, 31),
				DisableAllDates = true,
				SpecialDates = new List<SpecialDate> { new SpecialDate(new DateTime(2024, 3, 14)) { Selectable = true } }
			};
			var clicked = new List<DateTime>();
			calendar.DateClicked += (s, e) => clicked.Add(e.DateTime);

			((Xamarin.Forms.IButtonController)ButtonOf(calendar, new DateTime(2024, 3, 13))).SendClicked();
			Assert.Null(calendar.SelectedDate);

			((Xamarin.Forms.IButtonController)ButtonOf(calendar, new DateTime(2024, 3, 14))).SendClicked();
			Assert.Equal(new DateTime(2024, 3, 14), calendar.SelectedDate);
			Assert.Equal(new[] { new DateTime(2024, 3, 14) }, clicked);
		}

		[Fact]
		public void DatesOutsideMinAndMaxCannotBePickedButOthersCan()
		{
			var calendar = new Calendar { StartDate = new DateTime(2024, 3, 1), MinDate = new DateTime(2024, 3, 10), MaxDate = new DateTime(2024, 3, 20) };

			// Both limits are inclusive: the days just outside them are disabled, and the limit
			// days themselves are enabled.
			Assert.False(ButtonOf(calendar, new DateTime(2024, 3, 9)).IsEnabled);
			Assert.True(ButtonOf(calendar, new DateTime(2024, 3, 10)).IsEnabled);
			Assert.True(ButtonOf(calendar, new DateTime(2024, 3, 20)).IsEnabled);
			Assert.False(ButtonOf(calendar, new DateTime(2024, 3, 21)).IsEnabled);
		}

		[Fact]
		public void ArrowsMoveAMonthAndReportTheNewMonth()
		{
			var calendar = new Calendar { StartDate = new DateTime(2024, 3, 14) };
			var reported = new List<DateTime>();
			calendar.LeftArrowClicked += (s, e) => reported.Add(e.DateTime);
			calendar.RightArrowClicked += (s, e) => reported.Add(e.DateTime);

			((Xamarin.Forms.IButtonController)calendar.TitleRightArrow).SendClicked();
			((Xamarin.Forms.IButtonController)calendar.TitleRightArrow).SendClicked();
			((Xamarin.Forms.IButtonController)calendar.TitleLeftArrow).SendClicked();

			Assert.Equal(new[] { new DateTime(2024, 4, 1), new DateTime(2024, 5, 1), new DateTime(2024, 4, 1) }, reported);
			// After the moves the grid shows the month after the start month, with its last day
			// counted as inside that month.
			Assert.Contains(calendar.DateButtons, b => b.Date == new DateTime(2024, 4, 30) && !b.IsOutOfMonth);
		}
	}
}
