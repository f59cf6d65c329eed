// Stands in for Android.Widget.TextView of Mono.Android: a view showing text; it keeps the text and its look and
// raises the text change events when the text is set.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;

namespace Android.Widget
{
	[Register ("android/widget/TextView", DoNotGenerateAcw = true)]
	public partial class TextView : View
	{
		/// <summary>The text's layout: null until the view has been laid out, which never happens on this host.</summary>
		public new global::Android.Text.Layout Layout => null;

		string text = "";
		ICharSequence textFormatted;

		public TextView (Context context)
			: base (context)
		{
		}

		public TextView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public TextView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public TextView (Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
			: base (context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected TextView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual string Text {
			get => text;
			set => SetTextInternal (value ?? "", null);
		}

		public virtual ICharSequence TextFormatted {
			get => textFormatted ?? new SpannableString (text);
			set => SetTextInternal (value?.ToString () ?? "", value);
		}

		void SetTextInternal (string value, ICharSequence formatted)
		{
			var before = text;
			BeforeTextChanged?.Invoke (this, new TextChangedEventArgs (before, 0, before.Length, value.Length));
			text = value;
			textFormatted = formatted;
			OnTextChanged (value, 0, before.Length, value.Length);
			TextChanged?.Invoke (this, new TextChangedEventArgs (value, 0, before.Length, value.Length));
			AfterTextChanged?.Invoke (this, new AfterTextChangedEventArgs (EditableText));
			RequestLayout ();
		}

		protected virtual void OnTextChanged (IEnumerable<char> text, int start, int lengthBefore, int lengthAfter)
		{
		}

		public void SetText (string text) => Text = text;

		public void SetText (string text, BufferType type) => Text = text;

		public virtual IMovementMethod MovementMethod { get; set; }

		public virtual int CompoundDrawablePadding { get; set; }

		public void SetText (ICharSequence text, BufferType type) => TextFormatted = text;

		public void SetText (int resid) => Text = Resources.GetString (resid);

		/// <summary>
		/// Gives a new editable wrapper on each call here, whereas Android's plain TextView returns
		/// null when its text is not editable.
		/// </summary>
		public virtual IEditable EditableText => new EditableText (this);

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		IOnEditorActionListener editorActionListener;

		public void SetOnEditorActionListener (IOnEditorActionListener l) => editorActionListener = l;

		/// <summary>The keyboard's action key: the listener and the EditorAction handlers are told.</summary>
		public virtual void OnEditorAction (ImeAction actionCode)
		{
			if (editorActionListener != null && editorActionListener.OnEditorAction (this, actionCode, null))
				return;
			EditorAction?.Invoke (this, new EditorActionEventArgs (false, actionCode, null));
		}

		public Color CurrentTextColor { get; private set; } = Color.Black;
		public Android.Content.Res.ColorStateList TextColors { get; private set; }
		public Color CurrentHintTextColor { get; private set; } = Color.Gray;
		public virtual float TextSize { get; set; } = 14 * 2.625f;
		public virtual GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;
		public virtual Typeface Typeface { get; set; } = Typeface.Default;
		public virtual string Hint { get; set; }
		public virtual ICharSequence HintFormatted { get => Hint == null ? null : new SpannableString (Hint); set => Hint = value?.ToString (); }
		public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;
		public virtual ImeAction ImeOptions { get; set; }
		public virtual int MaxLines { get; set; } = int.MaxValue;
		public virtual TextUtils.TruncateAt Ellipsize { get; set; }
		public virtual PaintFlags PaintFlags { get; set; }
		public virtual IKeyListener KeyListener { get; set; }
		public virtual ITransformationMethod TransformationMethod { get; set; }
		public virtual bool HorizontallyScrolling { get; set; }
		public TextPaint Paint { get; } = new TextPaint ();
		/// <summary>
		/// Counts newline-separated pieces, without wrapping or MaxLines; Android counts laid-out
		/// lines and gives 0 while there is no layout.
		/// </summary>
		public int LineCount => string.IsNullOrEmpty (text) ? 0 : text.Split ('\n').Length;
		public int LineHeight => (int) System.Math.Ceiling (TextSize * 1.17f);

		/// <summary>
		/// Filters are only stored here and setting the text never runs them, whereas Android
		/// passes text given to SetText through its filters.
		/// </summary>
		IInputFilter [] filters = System.Array.Empty<IInputFilter> ();

		public void SetFilters (IInputFilter [] filters) => this.filters = filters ?? System.Array.Empty<IInputFilter> ();

		public IInputFilter [] GetFilters () => filters;

		public virtual void SetTextColor (Color color) => CurrentTextColor = color;

		public virtual void SetTextColor (Android.Content.Res.ColorStateList colors)
		{
			TextColors = colors;
			CurrentTextColor = new Color (colors.DefaultColor);
		}

		public virtual void SetHintTextColor (Color color) => CurrentHintTextColor = color;

		public virtual void SetTextSize (ComplexUnitType unit, float size) => TextSize = TypedValue.ApplyDimension (unit, size, Resources.DisplayMetrics);

		public virtual void SetTypeface (Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create (tf, style);

		public virtual void SetTypeface (Typeface tf) => Typeface = tf;

		/// <summary>
		/// Only changes the line limit and horizontal scrolling here; Android also sets a
		/// single-line transformation method, so line breaks show as spaces.
		/// </summary>
		public virtual void SetSingleLine (bool singleLine)
		{
			MaxLines = singleLine ? 1 : int.MaxValue;
			HorizontallyScrolling = singleLine;
		}

		public virtual void SetSingleLine () => SetSingleLine (true);

		public virtual void SetMaxLines (int maxLines) => MaxLines = maxLines;

		public virtual void SetMinLines (int minLines) => MinLines = minLines;

		public int MinLines { get; private set; }

		public virtual void SetLines (int lines)
		{
			MinLines = lines;
			MaxLines = lines;
		}

		public virtual void SetMinHeight (int minHeight) => MinimumHeight = minHeight;

		public virtual void SetMaxHeight (int maxHeight) => MaxHeight = maxHeight;

		public int MaxHeight { get; private set; } = int.MaxValue;

		public virtual void SetMinWidth (int minPixels) => MinimumWidth = minPixels;

		public virtual void SetMaxWidth (int maxPixels) => MaxWidth = maxPixels;

		public int MaxWidth { get; private set; } = int.MaxValue;

		public virtual void SetRawInputType (InputTypes type) => InputType = type;

		public virtual void SetSelectAllOnFocus (bool selectAllOnFocus) => SelectAllOnFocus = selectAllOnFocus;

		public bool SelectAllOnFocus { get; private set; }

		/// <summary>
		/// Does nothing in this stub; Android draws the text with this shadow.
		/// </summary>
		public virtual void SetShadowLayer (float radius, float dx, float dy, Color color)
		{
		}

		public virtual void SetAutofillHints (params string [] autofillHints) => AutofillHints = autofillHints;

		public string [] AutofillHints { get; private set; }

		public Drawable [] CompoundDrawablesRelative { get; private set; } = new Drawable [4];

		Drawable [] compoundDrawables = new Drawable [4];

		public Drawable [] GetCompoundDrawables () => (Drawable []) compoundDrawables.Clone ();

		public virtual void SetCompoundDrawables (Drawable left, Drawable top, Drawable right, Drawable bottom) => compoundDrawables = new [] { left, top, right, bottom };

		/// <summary>
		/// Leaves the drawables' bounds as they are here, whereas Android first sets each to its
		/// intrinsic size.
		/// </summary>
		public virtual void SetCompoundDrawablesWithIntrinsicBounds (Drawable left, Drawable top, Drawable right, Drawable bottom) => SetCompoundDrawables (left, top, right, bottom);

		public virtual void SetCompoundDrawablesRelativeWithIntrinsicBounds (Drawable start, Drawable top, Drawable end, Drawable bottom)
		{
			CompoundDrawablesRelative = new [] { start, top, end, bottom };
		}

		public virtual void SetCompoundDrawablesRelativeWithIntrinsicBounds (int start, int top, int end, int bottom)
		{
			Drawable Get (int id) => id == 0 ? null : Resources.GetDrawable (id, null);
			CompoundDrawablesRelative = new [] { Get (start), Get (top), Get (end), Get (bottom) };
		}

		public virtual void SetGravity (GravityFlags gravity) => Gravity = gravity;

		/// <summary>Measures the text at about 0.55 of the text size per character and a line height per line.</summary>
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var lines = text.Split ('\n');
			var longest = 0;
			foreach (var line in lines)
				longest = System.Math.Max (longest, line.Length);
			// Lines are not wrapped to the allowed width here, and MaxWidth and MaxHeight do not
			// cap the size, whereas Android's TextView wraps and caps by both.
			var lineCount = System.Math.Max (System.Math.Min (lines.Length, MaxLines), MinLines);
			var width = (int) System.Math.Ceiling (longest * TextSize * 0.55f) + PaddingLeft + PaddingRight;
			var height = lineCount * LineHeight + PaddingTop + PaddingBottom;
			SetMeasuredDimension (ResolveSize (System.Math.Max (width, SuggestedMinimumWidth), widthMeasureSpec),
				ResolveSize (System.Math.Max (height, SuggestedMinimumHeight), heightMeasureSpec));
		}

		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2,
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs (bool handled, ImeAction actionId, KeyEvent e)
			{
				Handled = handled;
				ActionId = actionId;
				Event = e;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
			public KeyEvent Event { get; }
		}

		[Register ("android/widget/TextView$OnEditorActionListener", "", "Android.Widget.TextView/IOnEditorActionListenerInvoker")]
		public interface IOnEditorActionListener : IJavaObject
		{
			bool OnEditorAction (TextView v, ImeAction actionId, KeyEvent e);
		}
	}
}
