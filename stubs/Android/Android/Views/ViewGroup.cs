// Stands in for Android.Views.ViewGroup of Mono.Android: a view holding child views; children are added, found,
// attached and detached as on Android.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Register ("android/view/ViewGroup", DoNotGenerateAcw = true)]
	public abstract partial class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View> ();
		bool disallowIntercept;

		protected ViewGroup (Context context)
			: base (context)
		{
		}

		protected ViewGroup (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected ViewGroup (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected ViewGroup (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		IViewParent IViewParent.Parent => Parent;

		public int ChildCount => children.Count;

		public virtual DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;

		public virtual bool ClipChildren { get; set; } = true;

		public virtual bool ClipToPadding { get; set; } = true;

		public View GetChildAt (int index) => index >= 0 && index < children.Count ? children [index] : null;

		public int IndexOfChild (View child) => children.IndexOf (child);

		public virtual void AddView (View child) => AddView (child, -1);

		public virtual void AddView (View child, int index) => AddView (child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams ());

		public virtual void AddView (View child, int width, int height) => AddView (child, -1, new LayoutParams (width, height));

		public virtual void AddView (View child, LayoutParams @params) => AddView (child, -1, @params);

		public virtual void AddView (View child, int index, LayoutParams @params)
		{
			if (child == null)
				throw new ArgumentNullException (nameof (child));
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			// The params are stored as given; Android first converts any that fail
			// CheckLayoutParams through GenerateLayoutParams.
			child.LayoutParameters = @params;
			if (index < 0 || index > children.Count)
				children.Add (child);
			else
				children.Insert (index, child);
			child.Parent = this;
			OnViewAdded (child);
			if (IsAttachedToWindow)
				child.DispatchAttachedToWindow ();
			RequestLayout ();
		}

		public virtual void RemoveView (View view)
		{
			var index = children.IndexOf (view);
			if (index >= 0)
				RemoveViewAt (index);
		}

		public virtual void RemoveViewAt (int index)
		{
			var child = children [index];
			children.RemoveAt (index);
			if (IsAttachedToWindow)
				child.DispatchDetachedFromWindow ();
			child.Parent = null;
			OnViewRemoved (child);
			RequestLayout ();
		}

		public virtual void RemoveAllViews ()
		{
			while (children.Count > 0)
				RemoveViewAt (children.Count - 1);
		}

		/// <summary>
		/// This stub requests a layout, unlike Android's version, which removes the views without
		/// one.
		/// </summary>
		public void RemoveAllViewsInLayout () => RemoveAllViews ();

		public virtual void BringChildToFront (View child)
		{
			// No layout is requested in this stub; Android requests a layout and invalidates after
			// moving the child.
			if (children.Remove (child))
				children.Add (child);
		}

		public virtual void OnViewAdded (View child)
		{
		}

		public virtual void OnViewRemoved (View child)
		{
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams () => new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);

		internal override View FindViewTraversal (int id)
		{
			if (Id == id)
				return this;
			foreach (var child in children) {
				var found = child.FindViewTraversal (id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override View FindViewWithTagTraversal (Java.Lang.Object tag)
		{
			if (Equals (Tag, tag))
				return this;
			foreach (var child in children) {
				var found = child.FindViewWithTagTraversal (tag);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>Moves the rectangle from the descendant's coordinates into this group's.</summary>
		public void OffsetDescendantRectToMyCoords (View descendant, Android.Graphics.Rect rect)
		{
			// A view that is not a descendant is offset up to its root without error; Android
			// throws IllegalArgumentException for it.
			for (var view = descendant; view != null && view != this; view = view.Parent as View)
				rect.Offset (view.Left, view.Top);
		}

		public virtual void RequestDisallowInterceptTouchEvent (bool disallowIntercept)
		{
			// The flag stays set until it is cleared; Android resets it on each Down.
			this.disallowIntercept = disallowIntercept;
			(Parent as IViewParent)?.RequestDisallowInterceptTouchEvent (disallowIntercept);
		}

		public virtual bool OnInterceptTouchEvent (MotionEvent ev) => false;

		public override bool DispatchTouchEvent (MotionEvent e)
		{
			if (!disallowIntercept && OnInterceptTouchEvent (e))
				return OnTouchEvent (e);
			// Each event is hit-tested on its own, using the first pointer only. Android sends a
			// gesture's later events to the child that took its Down.
			for (int i = children.Count - 1; i >= 0; i--) {
				var child = children [i];
				if (child.Visibility != ViewStates.Visible)
					continue;
				var x = e.GetX ();
				var y = e.GetY ();
				if (x < child.Left || x >= child.Right || y < child.Top || y >= child.Bottom)
					continue;
				e.OffsetLocation (-child.Left, -child.Top);
				var handled = child.DispatchTouchEvent (e);
				e.OffsetLocation (child.Left, child.Top);
				if (handled)
					return true;
			}
			return base.DispatchTouchEvent (e);
		}

		protected void MeasureChild (View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams ();
			child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
				GetChildMeasureSpec (parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
		}

		protected void MeasureChildren (int widthMeasureSpec, int heightMeasureSpec)
		{
			foreach (var child in children)
				if (child.Visibility != ViewStates.Gone)
					MeasureChild (child, widthMeasureSpec, heightMeasureSpec);
		}

		public static int GetChildMeasureSpec (int spec, int padding, int childDimension)
		{
			var specMode = MeasureSpec.GetMode (spec);
			var size = Math.Max (0, MeasureSpec.GetSize (spec) - padding);
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec (childDimension, MeasureSpecMode.Exactly);
			if (childDimension == LayoutParams.MatchParent)
				return specMode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec (size, specMode);
			return specMode == MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified) : MeasureSpec.MakeMeasureSpec (size, MeasureSpecMode.AtMost);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
		}

		[Register ("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw = true)]
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int FillParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams (LayoutParams source)
				: this (source.Width, source.Height)
			{
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		[Register ("android/view/ViewGroup$MarginLayoutParams", DoNotGenerateAcw = true)]
		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams (int width, int height)
				: base (width, height)
			{
			}

			public MarginLayoutParams (LayoutParams source)
				: base (source)
			{
				if (source is MarginLayoutParams margins)
					SetMargins (margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
			/// <summary>
			/// Start and end are aliases of left and right in this stub; Android keeps them apart
			/// and resolves them by layout direction.
			/// </summary>
			public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
			public int MarginEnd { get => RightMargin; set => RightMargin = value; }

			public void SetMargins (int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}
