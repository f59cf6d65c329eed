using System.ComponentModel;
using Android.Content;
using Common.Controls.Form;
using Common.Droid.Controls.FormEntries;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Container = Common.Droid.Controls.FormEntries.Container;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.Form.FormView), typeof(Common.Droid.CustomRenderers.FormViewRenderer))]

namespace Common.Droid.CustomRenderers
{
	/// <summary>
	/// Shows a FormView as a FormView_Android. The header and footer (a view, or the template's view
	/// bound to the Header/Footer object) are shown in containers above and below the sections.
	/// </summary>
	public class FormViewRenderer : ViewRenderer<FormView, FormView_Android>
	{
		Container HeaderContainer;
		Container FooterContainer;
		IVisualElementRenderer HeaderRenderer;
		IVisualElementRenderer FooterRenderer;

		public FormViewRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<FormView> e)
		{
			base.OnElementChanged(e);

			if (e.NewElement != null && Control == null)
			{
				// A form without a header or footer gets no container for it, as FormView_Android
				// takes a missing one as null.
				if (e.NewElement.Header != null || e.NewElement.HeaderTemplate != null)
				{
					HeaderContainer = new Container(Context);
					UpdateHeader();
				}
				if (e.NewElement.Footer != null || e.NewElement.FooterTemplate != null)
				{
					FooterContainer = new Container(Context);
					UpdateFooter();
				}
				SetNativeControl(new FormView_Android(Context, e.NewElement, HeaderContainer, FooterContainer));
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == FormView.HeaderProperty.PropertyName || e.PropertyName == FormView.HeaderTemplateProperty.PropertyName)
			{
				UpdateHeader();
			}
			else if (e.PropertyName == FormView.FooterProperty.PropertyName || e.PropertyName == FormView.FooterTemplateProperty.PropertyName)
			{
				UpdateFooter();
			}
		}

		void UpdateHeader()
		{
			if (HeaderContainer != null)
			{
				HeaderRenderer = SetContainerView(HeaderContainer, HeaderRenderer, Element.Header, Element.HeaderTemplate);
			}
		}

		void UpdateFooter()
		{
			if (FooterContainer != null)
			{
				FooterRenderer = SetContainerView(FooterContainer, FooterRenderer, Element.Footer, Element.FooterTemplate);
			}
		}

		/// <summary>
		/// Puts the view of the header or footer in its container: the object itself when it is a
		/// view, else the template's view bound to the object. The form is its parent, so it
		/// takes the form's binding context and resources.
		/// </summary>
		IVisualElementRenderer SetContainerView(Container container, IVisualElementRenderer oldRenderer, object content, DataTemplate template)
		{
			var view = content as Xamarin.Forms.View;
			if (view == null && template != null && content != null)
			{
				view = (Xamarin.Forms.View)template.CreateContent();
				view.BindingContext = content;
			}

			container.Child = null;
			oldRenderer?.Dispose();
			if (view == null)
			{
				return null;
			}

			view.Parent = Element;
			var renderer = Platform.GetRenderer(view) ?? Platform.CreateRendererWithContext(view, Context);
			container.Child = renderer;
			return renderer;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				HeaderRenderer?.Dispose();
				HeaderRenderer = null;
				FooterRenderer?.Dispose();
				FooterRenderer = null;
			}
			base.Dispose(disposing);
		}
	}
}
