// Stands in for Xamarin.Forms.Platform.Android.Platform: which renderer shows which element, and renderer creation;
// and, as the platform an activity makes, the pages it shows: the application's MainPage and the modal pages over it.
// As on Android, a page appears when it comes on screen (the activity's views attached to its window, a push, a modal
// push, a tab switch) and disappears when it goes off it; a page is platform-enabled as it is shown, so the alerts
// Xamarin.Forms queued for it go out; the main page and the modal pages are laid out at the screen's size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	public class Platform
	{
		static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> s_renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer> ();

		public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached ("Renderer", typeof (IVisualElementRenderer), typeof (Platform), default (IVisualElementRenderer),
			propertyChanged: (bindable, oldValue, newValue) => {
				if (bindable is VisualElement view)
					view.IsPlatformEnabled = newValue != null;
			});

		readonly global::Xamarin.Forms.Application application;
		readonly List<Page> modals = new List<Page> ();
		readonly ConditionalWeakTable<Page, object> hooked = new ConditionalWeakTable<Page, object> ();
		Page page;
		bool attached;

		internal Platform (global::Xamarin.Forms.Application application)
		{
			this.application = application;
			application.ModalPushing += OnModalPushing;
			application.ModalPushed += OnModalPushed;
			application.ModalPopped += OnModalPopped;
		}

		/// <summary>The page on top: the last modal page, else the page set.</summary>
		Page Top => modals.Count > 0 ? modals [modals.Count - 1] : page;

		/// <summary>Shows a new MainPage: the old one (and the modal pages over it) goes off screen.</summary>
		internal void SetPage (Page newRoot)
		{
			if (page == newRoot)
				return;
			if (attached)
				Disappear (Top);
			modals.Clear ();
			page = newRoot;
			if (attached)
				Appear (page);
		}

		/// <summary>The activity's views are attached to its window (its first resume): the page on top appears.</summary>
		internal void Attach ()
		{
			if (attached)
				return;
			attached = true;
			Appear (Top);
		}

		/// <summary>The activity is destroyed: the page on top disappears and the platform lets go of the application.</summary>
		internal void Detach ()
		{
			if (attached)
				Disappear (Top);
			attached = false;
			application.ModalPushing -= OnModalPushing;
			application.ModalPushed -= OnModalPushed;
			application.ModalPopped -= OnModalPopped;
		}

		void OnModalPushing (object sender, ModalPushingEventArgs e)
		{
			if (attached)
				Disappear (Top);
		}

		void OnModalPushed (object sender, ModalPushedEventArgs e)
		{
			modals.Add (e.Modal);
			if (attached)
				Appear (e.Modal);
		}

		void OnModalPopped (object sender, ModalPoppedEventArgs e)
		{
			modals.Remove (e.Modal);
			Disappear (e.Modal);
			if (attached)
				Appear (Top);
		}

		/// <summary>
		/// A page and the pages it shows: a navigation page its top page, a tabbed page its current tab.
		/// </summary>
		static IEnumerable<Page> Shown (Page page)
		{
			for (var shown = page; shown != null; shown = (shown as IPageContainer<Page>)?.CurrentPage)
				yield return shown;
		}

		bool IsShown (Page page) => attached && Shown (Top).Contains (page);

		/// <summary>The page comes on screen: it and the pages it shows are platform-enabled, then it appears.</summary>
		void Appear (Page shown)
		{
			if (shown == null)
				return;
			foreach (var each in Shown (shown)) {
				each.IsPlatformEnabled = true;
				Hook (each);
			}
			// The main page and a modal page fill the activity's window (Xamarin.Forms lays out what is in them).
			if (shown == page || modals.Contains (shown))
				shown.Layout (new Rectangle (Point.Zero, Device.Info.ScaledScreenSize));
			((IPageController) shown).SendAppearing ();
		}

		static void Disappear (Page page) => ((IPageController) page)?.SendDisappearing ();

		/// <summary>
		/// Follows a navigation page's pushes and pops, and a tabbed page's tab switches where no renderer of the tabbed
		/// page does it (ExtendedTabbedPageRenderer sends its tabs' appearing itself).
		/// </summary>
		void Hook (Page shown)
		{
			if (hooked.TryGetValue (shown, out _))
				return;
			hooked.Add (shown, null);
			if (shown is NavigationPage navigation) {
				navigation.Pushed += (sender, e) => {
					if (!IsShown (navigation))
						return;
					var stack = navigation.Navigation.NavigationStack;
					if (stack.Count > 1)
						Disappear (stack [stack.Count - 2]);
					Appear (e.Page);
				};
				navigation.Popped += (sender, e) => {
					if (!IsShown (navigation))
						return;
					Disappear (e.Page);
					Appear (navigation.CurrentPage);
				};
				navigation.PoppedToRoot += (sender, e) => {
					if (!IsShown (navigation))
						return;
					foreach (var popped in ((PoppedToRootEventArgs) e).PoppedPages)
						Disappear (popped);
					Appear (navigation.CurrentPage);
				};
			} else if (shown is TabbedPage tabbed) {
				tabbed.PropertyChanging += (sender, e) => {
					if (e.PropertyName == nameof (TabbedPage.CurrentPage) && GetRenderer (tabbed) == null && IsShown (tabbed))
						Disappear (tabbed.CurrentPage);
				};
				tabbed.CurrentPageChanged += (sender, e) => {
					if (GetRenderer (tabbed) == null && IsShown (tabbed))
						Appear (tabbed.CurrentPage);
				};
			}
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
		/// As the platform and the renderers' packagers do for a page that is shown: makes the renderer of the element
		/// (a view with none registered gets a DefaultRenderer), or else of each element below it that is on screen (a
		/// navigation page's top page, a multi page's current page); a renderer made here makes those below its
		/// element. An element that has a renderer keeps it, and a page with none registered goes on without one.
		/// </summary>
		public static void CreateRenderers (Element element, Context context)
		{
			if (element is VisualElement visual && GetRenderer (visual) == null && (element is View || Registrar.Registered.GetHandlerType (element.GetType ()) != null)) {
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
