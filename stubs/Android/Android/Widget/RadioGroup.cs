// Stands in for Android.Widget.RadioGroup of Mono.Android: a column of radio buttons of which one is checked.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/RadioGroup", DoNotGenerateAcw = true)]
	public partial class RadioGroup : LinearLayout
	{
		public RadioGroup (Context context)
			: base (context)
		{
			Orientation = Orientation.Vertical;
		}

		public RadioGroup (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			// Forces vertical here; Android's RadioGroup reads the orientation from the attributes
			// and is vertical only by default.
			Orientation = Orientation.Vertical;
		}

		protected RadioGroup (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public int CheckedRadioButtonId { get; private set; } = -1;

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public override void AddView (View child, int index, ViewGroup.LayoutParams @params)
		{
			base.AddView (child, index, @params);
			if (child is RadioButton button) {
				if (button.Id == NoId)
					button.Id = GenerateViewId ();
				// The handler stays on a button after it is removed, whereas Android's group drops
				// its listener when the child leaves.
				button.CheckedChange += (s, e) => {
					if (e.IsChecked)
						SetCheckedId (button.Id);
				};
				if (button.Checked)
					SetCheckedId (button.Id);
			}
		}

		public void Check (int id)
		{
			if (id != -1 && FindViewById (id) is RadioButton button)
				button.Checked = true;
			else
				SetCheckedId (id);
		}

		public void ClearCheck () => Check (-1);

		void SetCheckedId (int id)
		{
			if (CheckedRadioButtonId == id)
				return;
			var previous = CheckedRadioButtonId;
			CheckedRadioButtonId = id;
			if (previous != -1 && FindViewById (previous) is RadioButton old)
				old.Checked = false;
			CheckedChange?.Invoke (this, new CheckedChangeEventArgs (id));
		}

		[Register ("android/widget/RadioGroup$LayoutParams", DoNotGenerateAcw = true)]
		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public LayoutParams (int w, int h)
				: base (w, h)
			{
			}

			public LayoutParams (int w, int h, float initWeight)
				: base (w, h, initWeight)
			{
			}
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs (int checkedId)
			{
				CheckedId = checkedId;
			}

			public int CheckedId { get; }
		}
	}
}
