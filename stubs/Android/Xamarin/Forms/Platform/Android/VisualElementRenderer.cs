// Stands in for Xamarin.Forms.Platform.Android.VisualElementRenderer<TElement>: the native view group that renders a
// Forms element. It follows the element (ElementChanged, property changes, views added below it) and lays its view out
// at the element's bounds; nothing is drawn on this machine.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
	public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
	{
		VisualElementTracker tracker;


		[Obsolete ("This constructor is obsolete as of version 2.5. Please use VisualElementRenderer(Context) instead.")]
		protected VisualElementRenderer ()
			: this (Forms.Context)
		{
		}

		protected VisualElementRenderer (Context context)
			: base (context)
		{
		}

		protected VisualElementRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public TElement Element { get; private set; }

		VisualElement IVisualElementRenderer.Element => Element;

		public VisualElementTracker Tracker => tracker;

		public AViewGroup ViewGroup => this;

		public AView View => this;

		protected bool AutoPackage { get; set; } = true;

		protected bool AutoTrack { get; set; } = true;

		public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

		event EventHandler<VisualElementChangedEventArgs> elementChangedHandlers;

		event EventHandler<VisualElementChangedEventArgs> IVisualElementRenderer.ElementChanged {
			add => elementChangedHandlers += value;
			remove => elementChangedHandlers -= value;
		}

		public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;

		public void SetElement (TElement element)
		{
			if (element == null)
				throw new ArgumentNullException (nameof (element));
			var oldElement = Element;
			if (oldElement != null) {
				oldElement.PropertyChanged -= OnElementPropertyChangedHandler;
				oldElement.DescendantAdded -= OnDescendantAdded;
			}
			Element = element;
			if (tracker == null && AutoTrack)
				tracker = new VisualElementTracker (this);
			element.PropertyChanged += OnElementPropertyChangedHandler;
			Platform.SetRenderer (element, this);
			if (AutoPackage) {
				Platform.CreateChildRenderers (element, Context);
				element.DescendantAdded += OnDescendantAdded;
			}
			OnElementChanged (new ElementChangedEventArgs<TElement> (oldElement, element));
		}

		void IVisualElementRenderer.SetElement (VisualElement element)
		{
			if (!(element is TElement typed))
				throw new ArgumentException ("Element is not of type " + typeof (TElement), nameof (element));
			SetElement (typed);
		}

		void OnElementPropertyChangedHandler (object sender, PropertyChangedEventArgs e) => OnElementPropertyChanged (sender, e);

		/// <summary>
		/// As the packager does for a view added later (the layouts between have no renderer here): it gets its renderer and
		/// those below it. Pages are left to the renderers that show them, a cell's view to its cell's renderer.
		/// </summary>
		void OnDescendantAdded (object sender, ElementEventArgs e)
		{
			if (e.Element is Page)
				return;
			for (var each = e.Element; each != null && each != Element; each = each.Parent)
				if (each is Cell)
					return;
			Platform.CreateRenderers (e.Element, Context);
		}

		protected virtual void OnElementChanged (ElementChangedEventArgs<TElement> e)
		{
			ElementChanged?.Invoke (this, e);
			elementChangedHandlers?.Invoke (this, new VisualElementChangedEventArgs (e.OldElement, e.NewElement));
		}

		protected virtual void OnElementPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			ElementPropertyChanged?.Invoke (this, e);
		}

		public virtual SizeRequest GetDesiredSize (int widthConstraint, int heightConstraint)
		{
			Measure (widthConstraint, heightConstraint);
			return new SizeRequest (new Size (MeasuredWidth, MeasuredHeight), MinimumSize ());
		}

		protected virtual Size MinimumSize () => new Size ();

		/// <summary>
		/// Does nothing in this stub, while the Forms renderer sets the native view's LabelFor to
		/// the given id.
		/// </summary>
		public void SetLabelFor (int? id)
		{
		}

		public void UpdateLayout () => tracker?.UpdateLayout ();

		/// <summary>
		/// Gives every child the whole area of this view. In Forms, each child renderer is laid out
		/// at the bounds of its own element.
		/// </summary>
		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			for (int i = 0; i < ChildCount; i++)
				GetChildAt (i).Layout (0, 0, r - l, b - t);
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && Element != null) {
				Element.PropertyChanged -= OnElementPropertyChangedHandler;
				Element.DescendantAdded -= OnDescendantAdded;
				if (Platform.GetRenderer (Element) == this)
					Platform.SetRenderer (Element, null);
				tracker?.Dispose ();
				tracker = null;
			}
			base.Dispose (disposing);
		}
	}
}
