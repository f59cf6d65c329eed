// Stands in for Android.Widget.ListView of Mono.Android: a scrolling list of item views (no adapter is driven here).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	[Register ("android/widget/ListView", DoNotGenerateAcw = true)]
	public class ListView : AdapterView
	{
		public ListView (Context context)
			: base (context)
		{
		}

		public ListView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected ListView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual bool VerticalScrollBarEnabled { get; set; } = true;

		public virtual Drawable Selector { get; set; }

		public virtual bool DrawSelectorOnTop { get; set; }

		public virtual IListAdapter Adapter { get; set; }

		public virtual void SetSelector (int resID) => Selector = resID == 0 ? null : Resources.GetDrawable (resID, null);

		public virtual void SetSelector (Drawable sel) => Selector = sel;

		public virtual void SetDrawSelectorOnTop (bool onTop) => DrawSelectorOnTop = onTop;

		public int SelectedItemPosition { get; private set; } = -1;

		public int CheckedItemPosition { get; private set; } = -1;

		public void SetItemChecked (int position) => CheckedItemPosition = position;

		public virtual void SetSelection (int position) => SelectedItemPosition = position;

		/// <summary>
		/// Sets the selection here; Android's version only scrolls and leaves SelectedItemPosition
		/// unchanged.
		/// </summary>
		public void SmoothScrollToPosition (int position) => SetSelection (position);
	}
}
