// Stands in for Android.Views.View of Mono.Android: a view that keeps its state (id, visibility, size, padding,
// layout parameters, tag, listeners) and takes part in a view tree, measuring and laying out by the rules of
// Android's View; nothing is drawn.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	[Register ("android/view/View", DoNotGenerateAcw = true)]
	public partial class View : Java.Lang.Object
	{
		public const int NoId = -1;

		/// <summary>
		/// This counter never wraps, unlike Android's, which goes back to 1 past 0x00FFFFFF.
		/// </summary>
		static int s_nextGeneratedId = 1;

		/// <summary>A new id for a view made in code, below the range of the app's resource ids.</summary>
		public static int GenerateViewId () => System.Threading.Interlocked.Increment (ref s_nextGeneratedId);

		ViewStates visibility = ViewStates.Visible;
		ViewGroup.LayoutParams layoutParameters;
		ViewTreeObserver viewTreeObserver;
		int measuredWidth, measuredHeight;

		public View (Context context)
		{
			Context = context;
		}

		/// <summary>
		/// The attributes and style arguments are ignored in this stub; Android applies them to the
		/// new view.
		/// </summary>
		public View (Context context, IAttributeSet attrs)
			: this (context)
		{
		}

		public View (Context context, IAttributeSet attrs, int defStyleAttr)
			: this (context)
		{
		}

		public View (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: this (context)
		{
		}

		protected View (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context Context { get; private set; }

		public Resources Resources => Context?.Resources ?? Resources.System;

		public virtual int Id { get; set; } = NoId;

		public virtual ViewStates Visibility {
			get => visibility;
			set {
				if (visibility == value)
					return;
				visibility = value;
				OnVisibilityChanged (this, value);
				RequestLayout ();
			}
		}

		public virtual bool Enabled { get; set; } = true;
		public virtual bool Clickable { get; set; }
		public virtual bool LongClickable { get; set; }
		public virtual bool Focusable { get; set; }
		public virtual bool FocusableInTouchMode { get; set; }
		public virtual bool Selected { get; set; }
		public virtual bool Activated { get; set; }
		public virtual float Alpha { get; set; } = 1;
		public virtual float ScaleX { get; set; } = 1;
		public virtual float ScaleY { get; set; } = 1;
		public virtual float TranslationX { get; set; }
		public virtual float TranslationY { get; set; }
		public virtual float Rotation { get; set; }
		public virtual float Elevation { get; set; }
		public virtual float PivotX { get; set; }
		public virtual float PivotY { get; set; }
		public virtual float TranslationZ { get; set; }
		public virtual string ContentDescription { get; set; }
		public virtual Java.Lang.Object Tag { get; set; }
		public virtual Drawable Background { get; set; }
		public virtual int MinimumHeight { get; set; }
		public virtual int MinimumWidth { get; set; }
		public virtual bool HapticFeedbackEnabled { get; set; } = true;
		public virtual bool SoundEffectsEnabled { get; set; } = true;
		public virtual ImportantForAccessibility ImportantForAccessibility { get; set; }
		public virtual ImportantForAutofill ImportantForAutofill { get; set; }
		public virtual TextAlignment TextAlignment { get; set; }
		public virtual bool ClipToOutline { get; set; }
		public virtual bool HorizontalScrollBarEnabled { get; set; }
		public virtual bool VerticalScrollBarEnabled { get; set; } = true;

		public static readonly int [] EmptyStateSet = new int [0];

		public void SetClipToOutline (bool clipToOutline) => ClipToOutline = clipToOutline;

		public IViewParent Parent { get; internal set; }

		public virtual ViewGroup.LayoutParams LayoutParameters {
			get => layoutParameters;
			set {
				layoutParameters = value;
				RequestLayout ();
			}
		}

		public int Left { get; private set; }
		public int Top { get; private set; }
		public int Right { get; private set; }
		public int Bottom { get; private set; }
		public int Width => Right - Left;
		public int Height => Bottom - Top;
		public float GetX () => Left + TranslationX;
		public float GetY () => Top + TranslationY;
		public virtual void SetX (float x) => TranslationX = x - Left;
		public virtual void SetY (float y) => TranslationY = y - Top;

		public int MeasuredWidth => measuredWidth;
		public int MeasuredHeight => measuredHeight;

		public int PaddingLeft { get; private set; }
		public int PaddingTop { get; private set; }
		public int PaddingRight { get; private set; }
		public int PaddingBottom { get; private set; }
		public int PaddingStart => PaddingLeft;
		public int PaddingEnd => PaddingRight;

		public bool IsAttachedToWindow { get; private set; }

		/// <summary>The insets of the system bars: a 24dp status bar and a 48dp navigation bar at this stand-in's density.</summary>
		public WindowInsets RootWindowInsets => IsAttachedToWindow ? new WindowInsets (0, 63, 0, 126) : null;

		public Android.OS.IBinder WindowToken => IsAttachedToWindow ? s_windowToken : null;

		static readonly Android.OS.IBinder s_windowToken = new WindowTokenBinder ();

		sealed class WindowTokenBinder : Java.Lang.Object, Android.OS.IBinder
		{
		}
		/// <summary>
		/// A view with no parent counts as shown here; on Android a view must reach its window to
		/// be shown.
		/// </summary>
		public bool IsShown => Visibility == ViewStates.Visible && (Parent as View)?.IsShown != false;
		public virtual bool IsFocused { get; private set; }
		/// <summary>
		/// Only this view counts in this stub; on Android a group also has focus when a descendant
		/// holds it.
		/// </summary>
		public virtual bool HasFocus => IsFocused;
		public bool IsLayoutRequested { get; private set; }

		public ViewTreeObserver ViewTreeObserver => viewTreeObserver ?? (viewTreeObserver = new ViewTreeObserver ());

		public View RootView {
			get {
				View view = this;
				while (view.Parent is View parent)
					view = parent;
				return view;
			}
		}

		public virtual void SetPadding (int left, int top, int right, int bottom)
		{
			PaddingLeft = left;
			PaddingTop = top;
			PaddingRight = right;
			PaddingBottom = bottom;
			RequestLayout ();
		}

		public virtual void SetPaddingRelative (int start, int top, int end, int bottom) => SetPadding (start, top, end, bottom);

		public virtual void SetBackgroundColor (Color color) => Background = new ColorDrawable (color);

		public virtual void SetBackgroundResource (int resid) => Background = Resources.GetDrawable (resid, null);

		public virtual void SetBackgroundDrawable (Drawable background) => Background = background;

		public virtual void SetBackground (Drawable background) => Background = background;

		/// <summary>Inflates the layout into the root (see LayoutInflater).</summary>
		public static View Inflate (Context context, int resource, ViewGroup root) => LayoutInflater.From (context).Inflate (resource, root);

		/// <summary>The view's position in its window (the sum of the offsets of it and its parents).</summary>
		public void GetLocationOnScreen (int [] outLocation)
		{
			int x = 0, y = 0;
			for (View view = this; view != null; view = view.Parent as View) {
				x += view.Left + (int) view.TranslationX;
				y += view.Top + (int) view.TranslationY;
			}
			outLocation [0] = x;
			outLocation [1] = y;
		}

		public void GetLocationInWindow (int [] outLocation) => GetLocationOnScreen (outLocation);

		public void GetDrawingRect (Rect outRect) => outRect.Set (0, 0, Width, Height);

		/// <summary>The part of the window not covered by the system bars: the whole 1080 x 1920 screen of this stand-in.</summary>
		public void GetWindowVisibleDisplayFrame (Rect outRect) => outRect.Set (0, 0, 1080, 1920);

		public bool GetGlobalVisibleRect (Rect r)
		{
			var location = new int [2];
			GetLocationOnScreen (location);
			// Not clipped to the ancestors here; Android intersects the rectangle with each
			// parent's bounds.
			r.Set (location [0], location [1], location [0] + Width, location [1] + Height);
			return IsShown && Width > 0 && Height > 0;
		}

		public ViewPropertyAnimator Animate () => new ViewPropertyAnimator (this);

		public Android.Views.Animations.Animation Animation { get; private set; }

		public void StartAnimation (Android.Views.Animations.Animation animation)
		{
			Animation = animation;
			animation?.Run (this);
		}

		public void ClearAnimation () => Animation = null;

		public virtual void SetMinimumHeight (int minHeight) => MinimumHeight = minHeight;

		public virtual void SetMinimumWidth (int minWidth) => MinimumWidth = minWidth;

		public virtual void SetWillNotDraw (bool willNotDraw)
		{
		}

		public virtual void SetLayerType (LayerType layerType, Paint paint)
		{
		}

		protected int SuggestedMinimumWidth => Math.Max (MinimumWidth, Background?.MinimumWidth ?? 0);

		protected int SuggestedMinimumHeight => Math.Max (MinimumHeight, Background?.MinimumHeight ?? 0);

		public T FindViewById<T> (int id) where T : View => FindViewById (id) as T;

		public View FindViewById (int id) => id == NoId ? null : FindViewTraversal (id);

		internal virtual View FindViewTraversal (int id) => Id == id ? this : null;

		public View FindViewWithTag (Java.Lang.Object tag) => FindViewWithTagTraversal (tag);

		internal virtual View FindViewWithTagTraversal (Java.Lang.Object tag) => Equals (Tag, tag) ? this : null;

		#region Measure and layout
		public static class MeasureSpec
		{
			const int ModeMask = 3 << 30;

			public static int MakeMeasureSpec (int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int) mode & ModeMask);

			public static MeasureSpecMode GetMode (int measureSpec) => (MeasureSpecMode) (measureSpec & ModeMask);

			public static int GetSize (int measureSpec) => measureSpec & ~ModeMask;
		}

		public void Measure (int widthMeasureSpec, int heightMeasureSpec)
		{
			// OnMeasure runs on every call in this stub, with no cache. Android also throws
			// IllegalStateException when OnMeasure does not call SetMeasuredDimension; this stub
			// does not check.
			OnMeasure (widthMeasureSpec, heightMeasureSpec);
		}

		protected virtual void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			SetMeasuredDimension (GetDefaultSize (SuggestedMinimumWidth, widthMeasureSpec), GetDefaultSize (SuggestedMinimumHeight, heightMeasureSpec));
		}

		protected void SetMeasuredDimension (int measuredWidth, int measuredHeight)
		{
			this.measuredWidth = measuredWidth;
			this.measuredHeight = measuredHeight;
		}

		public static int GetDefaultSize (int size, int measureSpec)
		{
			switch (MeasureSpec.GetMode (measureSpec)) {
			case MeasureSpecMode.AtMost:
			case MeasureSpecMode.Exactly:
				return MeasureSpec.GetSize (measureSpec);
			default:
				return size;
			}
		}

		public static int ResolveSize (int size, int measureSpec)
		{
			var specSize = MeasureSpec.GetSize (measureSpec);
			switch (MeasureSpec.GetMode (measureSpec)) {
			case MeasureSpecMode.AtMost: return Math.Min (size, specSize);
			case MeasureSpecMode.Exactly: return specSize;
			default: return size;
			}
		}

		public virtual void Layout (int l, int t, int r, int b)
		{
			var changed = l != Left || t != Top || r != Right || b != Bottom;
			var oldW = Width;
			var oldH = Height;
			Left = l;
			Top = t;
			Right = r;
			Bottom = b;
			if (changed && (oldW != Width || oldH != Height))
				OnSizeChanged (Width, Height, oldW, oldH);
			// OnLayout runs on every call in this stub; Android skips it when the bounds are
			// unchanged and no layout is pending.
			OnLayout (changed, l, t, r, b);
			IsLayoutRequested = false;
		}

		protected virtual void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
		}

		protected virtual void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
		}

		public virtual void RequestLayout ()
		{
			IsLayoutRequested = true;
			(Parent as View)?.RequestLayout ();
		}

		public virtual void ForceLayout () => IsLayoutRequested = true;
		#endregion

		#region Drawing (nothing is drawn on this machine)
		public virtual void Invalidate ()
		{
		}

		public void PostInvalidate ()
		{
		}

		public virtual void Draw (Canvas canvas) => OnDraw (canvas);

		protected virtual void OnDraw (Canvas canvas)
		{
		}
		#endregion

		#region Attach and visibility
		internal void DispatchAttachedToWindow ()
		{
			if (IsAttachedToWindow)
				return;
			IsAttachedToWindow = true;
			OnAttachedToWindow ();
			if (this is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					group.GetChildAt (i).DispatchAttachedToWindow ();
		}

		internal void DispatchDetachedFromWindow ()
		{
			if (!IsAttachedToWindow)
				return;
			if (this is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					group.GetChildAt (i).DispatchDetachedFromWindow ();
			OnDetachedFromWindow ();
			IsAttachedToWindow = false;
		}

		protected virtual void OnAttachedToWindow ()
		{
		}

		protected virtual void OnDetachedFromWindow ()
		{
		}

		protected virtual void OnVisibilityChanged (View changedView, ViewStates visibility)
		{
		}
		#endregion

		#region Focus
		public bool RequestFocus ()
		{
			if (!Focusable && !FocusableInTouchMode)
				return false;
			// Any number of views can hold focus at once in this stub; on Android one view in the
			// window holds it, and the previous one loses it.
			if (!IsFocused) {
				IsFocused = true;
				FocusChange?.Invoke (this, new FocusChangeEventArgs (true));
			}
			return true;
		}

		public virtual void ClearFocus ()
		{
			if (!IsFocused)
				return;
			IsFocused = false;
			FocusChange?.Invoke (this, new FocusChangeEventArgs (false));
		}

		public event EventHandler<FocusChangeEventArgs> FocusChange;

		public class FocusChangeEventArgs : EventArgs
		{
			public FocusChangeEventArgs (bool hasFocus)
			{
				HasFocus = hasFocus;
			}

			public bool HasFocus { get; }
		}
		#endregion

		#region Input
		public event EventHandler Click;
		public event EventHandler<LongClickEventArgs> LongClick;
		public event EventHandler<TouchEventArgs> Touch;
		public event EventHandler<KeyEventArgs> KeyPress;

		IOnClickListener onClickListener;

		public void SetOnClickListener (IOnClickListener l)
		{
			onClickListener = l;
			// A null listener leaves Clickable as it was here; Android makes the view clickable
			// for any listener, null included.
			Clickable = l != null || Clickable;
		}

		/// <summary>Runs the click: the listener and the Click handlers.</summary>
		public virtual bool PerformClick ()
		{
			if (onClickListener == null && Click == null)
				return false;
			onClickListener?.OnClick (this);
			Click?.Invoke (this, EventArgs.Empty);
			return true;
		}

		public virtual bool PerformLongClick ()
		{
			if (LongClick == null)
				return false;
			var args = new LongClickEventArgs (true);
			LongClick (this, args);
			return args.Handled;
		}

		public virtual bool DispatchTouchEvent (MotionEvent e)
		{
			// Touch handlers run even on a disabled view here; Android calls the touch listener
			// only when the view is enabled.
			if (Touch != null) {
				var args = new TouchEventArgs (true, e);
				Touch (this, args);
				if (args.Handled)
					return true;
			}
			return OnTouchEvent (e);
		}

		public virtual bool OnTouchEvent (MotionEvent e)
		{
			// A disabled view gives false here, while Android still consumes the event when a
			// disabled view is clickable. A click fires on any Up, with no Down needed first.
			if (!Enabled || !Clickable)
				return false;
			if (e.Action == MotionEventActions.Up)
				PerformClick ();
			return true;
		}

		public virtual bool DispatchKeyEvent (KeyEvent e)
		{
			if (KeyPress != null) {
				var args = new KeyEventArgs (true, e.KeyCode, e);
				KeyPress (this, args);
				if (args.Handled)
					return true;
			}
			return e.Action == KeyEventActions.Down ? OnKeyDown (e.KeyCode, e) : OnKeyUp (e.KeyCode, e);
		}

		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e) => false;

		public virtual bool OnKeyUp (Keycode keyCode, KeyEvent e) => false;

		public virtual bool PerformHapticFeedback (FeedbackConstants feedbackConstant) => HapticFeedbackEnabled;

		public virtual bool PerformHapticFeedback (FeedbackConstants feedbackConstant, FeedbackFlags flags) => HapticFeedbackEnabled;

		[Register ("android/view/View$OnClickListener", "", "Android.Views.View/IOnClickListenerInvoker")]
		public interface IOnClickListener : IJavaObject
		{
			void OnClick (View v);
		}

		public class LongClickEventArgs : EventArgs
		{
			public LongClickEventArgs (bool handled)
			{
				Handled = handled;
			}

			public bool Handled { get; set; }
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs (bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}

		public class KeyEventArgs : EventArgs
		{
			public KeyEventArgs (bool handled, Keycode keyCode, KeyEvent e)
			{
				Handled = handled;
				KeyCode = keyCode;
				Event = e;
			}

			public bool Handled { get; set; }
			public Keycode KeyCode { get; }
			public KeyEvent Event { get; }
		}
		#endregion

		#region Posting to the main thread
		public bool Post (Action action) => new Handler (Looper.MainLooper).Post (action);

		public bool PostDelayed (Action action, long delayMillis) => new Handler (Looper.MainLooper).PostDelayed (action, delayMillis);

		/// <summary>
		/// Never null in this stub; Android returns null while the view is not attached to a
		/// window.
		/// </summary>
		public Handler Handler => new Handler (Looper.MainLooper);
		#endregion
	}
}
