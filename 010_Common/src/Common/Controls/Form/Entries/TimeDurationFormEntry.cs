using Common.Utilities;
using Common.ViewModels;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A duration in minutes, picked as hours and minutes; the minute wheel moves in steps of
	/// <see cref="MinuteInterval"/>.
	/// </summary>
	public class TimeDurationFormEntry : FormEntry<int?>
	{
		public int MinuteInterval { get; set; } = 1;

		/// <summary>
		/// How many steps the minute wheel has.
		/// </summary>
		public int MinuteSteps
		{
			get { return 60 / (MinuteInterval <= 0 ? 1 : MinuteInterval); }
		}

		public int? Hours
		{
			get { return Value / 60; }
			set { Value = value == null && Minutes == null ? (int?)null : (value ?? 0) * 60 + (Minutes ?? 0); }
		}

		public int? Minutes
		{
			get { return Value % 60; }
			set { Value = value == null && Hours == null ? (int?)null : (Hours ?? 0) * 60 + (value ?? 0); }
		}

		/// <summary>
		/// The duration as "1 h 30 min"; empty without a value.
		/// </summary>
		public string DisplayValue
		{
			get
			{
				if (Value == null)
					return string.Empty;
				if (Hours == 0)
					return $"{Minutes} {L.T("min")}";
				if (Minutes == 0)
					return $"{Hours} {L.T("h")}";
				return $"{Hours} {L.T("h")} {Minutes} {L.T("min")}";
			}
		}

		public TimeDurationFormEntry()
		{
		}

		public TimeDurationFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}
	}
}
