// Stands in for Android.App.DatePickerDialog of Mono.Android: a dialog picking a date; its OK button tells the
// handler the picked date (month from 0, as on Android).
using System;
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace Android.App
{
	[Register ("android/app/DatePickerDialog", DoNotGenerateAcw = true)]
	public class DatePickerDialog : AlertDialog
	{
		readonly EventHandler<DateSetEventArgs> callBack;

		public DatePickerDialog (Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
			: base (context)
		{
			this.callBack = callBack;
			DatePicker = new DatePicker (context);
			DatePicker.UpdateDate (year, monthOfYear, dayOfMonth);
			// Only an OK button with fixed text is set. Android's dialog also has a Cancel button,
			// and its labels are localized.
			SetButton (DialogButtonType.Positive, "OK", (s, e) => this.callBack?.Invoke (this, new DateSetEventArgs (DatePicker.Year, DatePicker.Month, DatePicker.DayOfMonth)));
		}

		public DatePicker DatePicker { get; }

		public void UpdateDate (int year, int month, int dayOfMonth) => DatePicker.UpdateDate (year, month, dayOfMonth);

		public class DateSetEventArgs : EventArgs
		{
			public DateSetEventArgs (int year, int monthOfYear, int dayOfMonth)
			{
				Year = year;
				MonthOfYear = monthOfYear;
				DayOfMonth = dayOfMonth;
			}

			public int Year { get; }
			public int MonthOfYear { get; }
			public int DayOfMonth { get; }
			public DateTime Date => new DateTime (Year, MonthOfYear + 1, DayOfMonth);
		}
	}
}
