using System;
using System.Globalization;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls.Form.Entries
{
	/// <summary>
	/// A registration item row (a form's or a task's property): title, value editor for its type,
	/// and markers for photos, tasks, comments and help. The platform view calls the On… methods;
	/// the page listens through the matching actions.
	/// </summary>
	public class RegistrationItemFormEntry : FormEntry<RegistrationItemData>
	{
		public static Color TextColor = CalbedexColors.GrayDark;
		public static Color OutlineColor = CalbedexColors.GrayLight;

		/// <summary>
		/// Minimum height of a row, in dp.
		/// </summary>
		public static double MinHeight = 44;

		public bool IsImageRequired { get; set; }
		public string ListButtonLeftIcon { get; set; }
		public Color ListButtonLeftIconTint { get; set; } = CalbedexColors.Gray;

		public Action Clicked { get; set; }
		public Action InfoClicked { get; set; }
		public Action ListButtonClicked { get; set; }
		public Action QuickAddActionClicked { get; set; }
		public Action<DateTime?> DateChanged { get; set; } = date => { };
		public Action<RegistrationItemTextData> TextValueChanged { get; set; }
		public Action<SegmentedControlOption> SegmentedControlValueChanged { get; set; }
		public Action<RedGreenCounterValue> RedGreenCounterValueChanged { get; set; }
		public Func<DateTime?> GetMinimumDate { get; set; }
		public Func<DateTime?> GetMaximumDate { get; set; }

		public override bool HasValue
		{
			get
			{
				if (Value == null)
					return false;
				switch (Value.Type)
				{
					case RegistrationItemData.ValueType.DateValue:
					case RegistrationItemData.ValueType.TimeValue:
						return Value.DateValue != null || !string.IsNullOrWhiteSpace(Value.Value);
					case RegistrationItemData.ValueType.Photos:
						return Value.HasPhoto;
					case RegistrationItemData.ValueType.RedGreenCounter:
						return Value.CounterValue != null;
					default:
						return !string.IsNullOrWhiteSpace(Value.Value);
				}
			}
		}

		/// <summary>
		/// A required item with an image required also needs a photo.
		/// </summary>
		public override bool IsValid()
		{
			return base.IsValid() && (!Visible || !IsImageRequired || (Value?.HasPhoto ?? false));
		}

		public void OnClicked()
		{
			Clicked?.Invoke();
		}

		public void OnListButtonClicked()
		{
			if (!IsReadOnly)
				ListButtonClicked?.Invoke();
		}

		public void OnQuickAddActionClicked()
		{
			QuickAddActionClicked?.Invoke();
		}

		public void OnTextChanged(RegistrationItemTextData data)
		{
			if (Value != null)
				Value.Value = data?.NewTextValue;
			TextValueChanged?.Invoke(data);
		}

		public void OnSegmentedControlValueChanged(SegmentedControlOption option)
		{
			SegmentedControlValueChanged?.Invoke(option);
		}

		/// <summary>
		/// The + and − buttons of an integer item: an empty or unreadable value counts as 0. The new
		/// value is passed on as finished text and shown at once.
		/// </summary>
		public void AddSubtractIntegerValue(RegistrationItemData.IntegerOperation operation)
		{
			if (Value == null || IsReadOnly)
				return;

			int.TryParse(Value.Value, NumberStyles.Integer, CultureInfo.CurrentCulture, out var number);
			number += operation == RegistrationItemData.IntegerOperation.Add ? 1 : -1;

			OnTextChanged(new RegistrationItemTextData { NewTextValue = number.ToString(CultureInfo.CurrentCulture), TextIsCompleted = true });
			ForceUpdateDisplay();
		}

		/// <summary>
		/// Shows a new text value that was set elsewhere (for instance from a list picker).
		/// </summary>
		public void UpdateDisplayValue(string value)
		{
			if (Value == null)
				return;
			Value.Value = value;
			ForceUpdateDisplay();
		}

		/// <summary>
		/// Makes the platform view draw the current value again after it was changed in place.
		/// </summary>
		public void ForceUpdateDisplay()
		{
			OnValueChanged(Value);
		}
	}
}
