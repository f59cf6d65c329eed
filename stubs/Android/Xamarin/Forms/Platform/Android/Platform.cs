// Stands in for Xamarin.Forms.Platform.Android.Platform: which renderer shows which element, and renderer creation.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class Platform
	{
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer> ();

		public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached ("Renderer", typeof (IVisualElementRenderer), typeof (Platform), default (IVisualElementRenderer));

		Platform ()
		{
		}

		[Obsolete ("CurrentActivity is obsolete. Please use a local context instead.")]
		public static global::Android.App.Activity CurrentActivity => Forms.Context as global::Android.App.Activity;

		public static IVisualElementRenderer GetRenderer (VisualElement bindable) => (IVisualElementRenderer) bindable?.GetValue (RendererProperty);

		public static void SetRenderer (VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue (RendererProperty, value);

		[Obsolete ("CreateRenderer(VisualElement) is obsolete. Please use CreateRendererWithContext(VisualElement, Context) instead.")]
		public static IVisualElementRenderer CreateRenderer (VisualElement element) => CreateRendererWithContext (element, Forms.Context);

		/// <summary>
		/// A renderer of the type registered (ExportRenderer) for the element's type or its nearest base, made with the
		/// context and given the element; as on Android, a page with none registered gets a PageRenderer and a view a
		/// DefaultRenderer.
		/// </summary>
		public static IVisualElementRenderer CreateRendererWithContext (VisualElement element, Context context)
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer> (element, context)
				?? (element is Page ? new PageRenderer (context) : element is View ? new DefaultRenderer (context) : null);
			renderer?.SetElement (element);
			return renderer;
		}

		/// <summary>
		/// As the platform and the renderers' packagers do for a page that is shown: makes the registered renderer of
		/// the element, or else of each element below it that is on screen (a navigation page's top page, a multi
		/// page's current page); a renderer made here makes those below its element. An element that has a renderer
		/// keeps it, and one with none registered goes on without one.
		/// </summary>
		public static void CreateRenderers (Element element, Context context)
		{
			if (element is VisualElement visual && GetRenderer (visual) == null && Registrar.Registered.GetHandlerType (element.GetType ()) != null) {
				CreateRendererWithContext (visual, context);
				return;
			}
			CreateChildRenderers (element, context);
		}

		internal static void CreateChildRenderers (Element element, Context context)
		{
			IEnumerable<Element> children = element switch {
				NavigationPage navigation => new Element [] { navigation.CurrentPage },
				MultiPage<Page> multi => new Element [] { multi.CurrentPage },
				_ => ((IElementController) element).LogicalChildren,
			};
			foreach (var child in children)
				if (child != null)
					CreateRenderers (child, context);
		}
	}
}
