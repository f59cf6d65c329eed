// Stands in for Xamarin.Forms.Platform.Android.ScrollViewRenderer: the native scroll view of a Forms ScrollView,
// following the element as it is set and changed.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Runtime;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
	public class ScrollViewRenderer : global::Android.Widget.ScrollView, IVisualElementRenderer
	{
		VisualElementTracker tracker;

		[Obsolete ("This constructor is obsolete as of version 2.5. Please use ScrollViewRenderer(Context) instead.")]
		public ScrollViewRenderer ()
			: this (Forms.Context)
		{
		}

		public ScrollViewRenderer (Context context)
			: base (context)
		{
		}

		protected ScrollViewRenderer (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public VisualElement Element { get; private set; }

		public VisualElementTracker Tracker => tracker;

		public AViewGroup ViewGroup => this;

		public AView View => this;

		public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

		public event EventHandler<PropertyChangedEventArgs> ElementPropertyChanged;

		/// <summary>
		/// Only registers this renderer and builds the child renderers. The Forms renderer also
		/// hosts the content in a scrolling container and answers the ScrollView's scroll requests,
		/// and none of that happens here.
		/// </summary>
		public void SetElement (VisualElement element)
		{
			if (!(element is ScrollView))
				throw new ArgumentException ("element is not of type " + typeof (ScrollView), nameof (element));
			var oldElement = Element;
			if (oldElement != null)
				oldElement.PropertyChanged -= HandlePropertyChanged;
			Element = element;
			if (tracker == null)
				tracker = new VisualElementTracker (this);
			element.PropertyChanged += HandlePropertyChanged;
			Platform.SetRenderer (element, this);
			Platform.CreateChildRenderers (element, Context);
			OnElementChanged (new VisualElementChangedEventArgs (oldElement, element));
		}

		protected virtual void OnElementChanged (VisualElementChangedEventArgs e) => ElementChanged?.Invoke (this, e);

		void HandlePropertyChanged (object sender, PropertyChangedEventArgs e) => ElementPropertyChanged?.Invoke (this, e);

		public SizeRequest GetDesiredSize (int widthConstraint, int heightConstraint)
		{
			Measure (widthConstraint, heightConstraint);
			return new SizeRequest (new Size (MeasuredWidth, MeasuredHeight), new Size (40, 40));
		}

		/// <summary>
		/// Does nothing in this stub, while the Forms renderer sets the native view's LabelFor to
		/// the given id.
		/// </summary>
		public void SetLabelFor (int? id)
		{
		}

		public void UpdateLayout () => tracker?.UpdateLayout ();

		protected override void Dispose (bool disposing)
		{
			if (disposing && Element != null) {
				Element.PropertyChanged -= HandlePropertyChanged;
				if (Platform.GetRenderer (Element) == this)
					Platform.SetRenderer (Element, null);
				tracker?.Dispose ();
				tracker = null;
			}
			base.Dispose (disposing);
		}
	}
}
