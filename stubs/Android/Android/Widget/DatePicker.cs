// Stands in for Android.Widget.DatePicker of Mono.Android: a picked date (month from 0) within a range.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/DatePicker", DoNotGenerateAcw = true)]
	public class DatePicker : FrameLayout
	{
		public DatePicker (Context context)
			: base (context)
		{
			var today = DateTime.Today;
			UpdateDate (today.Year, today.Month - 1, today.Day);
		}

		public DatePicker (Context context, IAttributeSet attrs)
			: this (context)
		{
		}

		protected DatePicker (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public int Year { get; private set; }
		public int Month { get; private set; }
		public int DayOfMonth { get; private set; }
		public DateTime DateTime => new DateTime (Year, Month + 1, DayOfMonth);

		/// <summary>Milliseconds since 1970 (UTC) of the earliest date that can be picked.</summary>
		public long MinDate { get; set; } = long.MinValue;

		/// <summary>Milliseconds since 1970 (UTC) of the latest date that can be picked.</summary>
		public long MaxDate { get; set; } = long.MaxValue;

		public void UpdateDate (int year, int month, int dayOfMonth)
		{
			Year = year;
			Month = month;
			DayOfMonth = dayOfMonth;
		}
	}
}
