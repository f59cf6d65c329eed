// Stands in for Xamarin.Forms.Platform.Android.Platform: which renderer shows which element, and renderer creation.
using System;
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
		/// context and given the element; null when none is registered.
		/// </summary>
		public static IVisualElementRenderer CreateRendererWithContext (VisualElement element, Context context)
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer> (element, context);
			renderer?.SetElement (element);
			return renderer;
		}
	}
}
