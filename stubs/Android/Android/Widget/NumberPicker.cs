// Stands in for Android.Widget.NumberPicker of Mono.Android: picks a value between a minimum and a maximum.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/NumberPicker", DoNotGenerateAcw = true)]
	public partial class NumberPicker : LinearLayout
	{
		/// <summary>Turns a picker value into the text shown for it.</summary>
		public interface IFormatter : global::Android.Runtime.IJavaObject
		{
			string Format (int value);
		}

		IFormatter formatter;

		public void SetFormatter (IFormatter formatter) => this.formatter = formatter;

		int value;
		int minValue;
		int maxValue;

		public NumberPicker (Context context)
			: base (context)
		{
		}

		public NumberPicker (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected NumberPicker (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual bool WrapSelectorWheel { get; set; } = true;

		public virtual string [] GetDisplayedValues () => displayedValues;

		string [] displayedValues;

		public virtual void SetDisplayedValues (string [] displayedValues) => this.displayedValues = displayedValues;

		public virtual int MinValue {
			get => minValue;
			set {
				if (value < 0)
					throw new Java.Lang.IllegalArgumentException ("minValue must be >= 0");
				minValue = value;
				if (minValue > this.value)
					this.value = minValue;
			}
		}

		public virtual int MaxValue {
			get => maxValue;
			set {
				if (value < 0)
					throw new Java.Lang.IllegalArgumentException ("maxValue must be >= 0");
				maxValue = value;
				if (maxValue < this.value)
					this.value = maxValue;
			}
		}

		/// <summary>Set in code, the value is kept within the range (wrapping if the wheel wraps); no event is raised.</summary>
		public virtual int Value {
			get => value;
			set {
				if (value < minValue)
					value = WrapSelectorWheel ? maxValue : minValue;
				if (value > maxValue)
					value = WrapSelectorWheel ? minValue : maxValue;
				this.value = value;
			}
		}

		/// <summary>The user turning the wheel to a value: the value is set and ValueChanged raised.</summary>
		internal void Select (int newValue)
		{
			var old = value;
			Value = newValue;
			if (old != value)
				ValueChanged?.Invoke (this, new ValueChangeEventArgs (old, value));
		}

		public event EventHandler<ValueChangeEventArgs> ValueChanged;

		public class ValueChangeEventArgs : EventArgs
		{
			public ValueChangeEventArgs (int oldVal, int newVal)
			{
				OldVal = oldVal;
				NewVal = newVal;
			}

			public int OldVal { get; }
			public int NewVal { get; }
		}
	}
}
