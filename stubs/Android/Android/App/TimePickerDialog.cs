// Stands in for Android.App.TimePickerDialog of Mono.Android: a dialog picking a time; its OK button tells the
// handler the picked hour and minute.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/TimePickerDialog", DoNotGenerateAcw = true)]
	public class TimePickerDialog : AlertDialog
	{
		readonly EventHandler<TimeSetEventArgs> callBack;
		int hourOfDay;
		int minute;

		public TimePickerDialog (Context context, EventHandler<TimeSetEventArgs> callBack, int hourOfDay, int minute, bool is24HourView)
			: base (context)
		{
			this.callBack = callBack;
			UpdateTime (hourOfDay, minute);
			Is24HourView = is24HourView;
			// OK reports the time last passed in or set by UpdateTime; unlike Android, no picker
			// lets it change.
			SetButton (DialogButtonType.Positive, "OK", (s, e) => this.callBack?.Invoke (this, new TimeSetEventArgs (this.hourOfDay, this.minute)));
		}

		public bool Is24HourView { get; }

		public void UpdateTime (int hourOfDay, int minuteOfHour)
		{
			this.hourOfDay = hourOfDay;
			minute = minuteOfHour;
		}

		public class TimeSetEventArgs : EventArgs
		{
			public TimeSetEventArgs (int hourOfDay, int minute)
			{
				HourOfDay = hourOfDay;
				Minute = minute;
			}

			public int HourOfDay { get; }
			public int Minute { get; }
		}
	}
}
