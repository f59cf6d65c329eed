// Stands in for Xamarin.Forms.Platform.Android.Platform: which renderer shows which element, and renderer creation;
// and, as the platform an activity makes, the pages it shows: the application's MainPage and the modal pages over it.
// The page on top gets its renderers and its view is the one in the activity's window. As on Android, a page appears
// when it comes on screen (its view attached to the window, a modal push or pop, a tab switch) and disappears when it
// goes off it; a page is platform-enabled as it gets its renderer, so the alerts Xamarin.Forms queued for it go out;
// the main page and the modal pages are laid out at the screen's size.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;
using AViewGroup = Android.Views.ViewGroup;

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
		readonly Context context;
		readonly AViewGroup window;
		readonly List<Page> modals = new List<Page> ();
		readonly ConditionalWeakTable<Page, object> hooked = new ConditionalWeakTable<Page, object> ();
		Page page;
		bool attached;

		internal Platform (global::Xamarin.Forms.Application application, global::Android.App.Activity activity)
		{
			this.application = application;
			context = activity;
			window = (AViewGroup) activity.Window.DecorView;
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
			ShowTop ();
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
			window.DispatchAttachedToWindow ();
		}

		/// <summary>The activity is destroyed: the page on top disappears and the platform lets go of the application.</summary>
		internal void Detach ()
		{
			if (attached)
				Disappear (Top);
			attached = false;
			window.DispatchDetachedFromWindow ();
			window.RemoveAllViews ();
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
			// A throw in the renderer of one of its views leaves the page shown with the renderers made so far.
			try {
				ShowTop ();
			} finally {
				if (attached)
					Appear (e.Modal);
			}
		}

		void OnModalPopped (object sender, ModalPoppedEventArgs e)
		{
			modals.Remove (e.Modal);
			Disappear (e.Modal);
			ShowTop ();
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

		/// <summary>The window shows the page on top: the page gets its renderers, and its view replaces the one shown.</summary>
		void ShowTop ()
		{
			window.RemoveAllViews ();
			if (Top == null)
				return;
			CreateRenderers (Top, context);
			window.AddView (GetRenderer (Top).View);
		}

		/// <summary>The page comes on screen: it and the pages it shows are platform-enabled, then it appears.</summary>
		void Appear (Page shown)
		{
			if (shown == null)
				return;
			foreach (var each in Shown (shown)) {
				each.IsPlatformEnabled = true;
				Hook (each);
				AttachViews (each, true);
			}
			// The main page and a modal page fill the activity's window (Xamarin.Forms lays out what is in them).
			if (shown == page || modals.Contains (shown))
				shown.Layout (new Rectangle (Point.Zero, Device.Info.ScaledScreenSize));
			((IPageController) shown).SendAppearing ();
		}

		static void Disappear (Page page)
		{
			foreach (var each in Shown (page))
				AttachViews (each, false);
			((IPageController) page)?.SendDisappearing ();
		}

		/// <summary>
		/// The views of the renderers of a page's elements (not of the pages in it) are attached to the window while
		/// the page is on screen, and detached when it goes off: a surface view makes or drops its surface so.
		/// </summary>
		static void AttachViews (Element element, bool attach)
		{
			foreach (var child in ((IElementController) element).LogicalChildren) {
				if (child is Page)
					continue;
				var view = child is VisualElement visual ? GetRenderer (visual)?.View : null;
				if (view != null && attach)
					view.DispatchAttachedToWindow ();
				else if (view != null)
					view.DispatchDetachedFromWindow ();
				AttachViews (child, attach);
			}
		}

		/// <summary>
		/// Follows a tabbed page's tab switches where its renderer is a plain PageRenderer (ExtendedTabbedPageRenderer
		/// shows its tabs itself; a navigation page's renderer follows its pushes and pops).
		/// </summary>
		void Hook (Page shown)
		{
			if (hooked.TryGetValue (shown, out _))
				return;
			hooked.Add (shown, null);
			if (shown is TabbedPage tabbed) {
				tabbed.PropertyChanging += (sender, e) => {
					if (e.PropertyName == nameof (TabbedPage.CurrentPage) && GetRenderer (tabbed) is PageRenderer && IsShown (tabbed))
						Disappear (tabbed.CurrentPage);
				};
				tabbed.CurrentPageChanged += (sender, e) => {
					if (GetRenderer (tabbed) is PageRenderer && IsShown (tabbed)) {
						CreateRenderers (tabbed.CurrentPage, context);
						Appear (tabbed.CurrentPage);
					}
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
		/// context and given the element; as on Android, a navigation page with none registered gets a
		/// NavigationPageRenderer, another page a PageRenderer and a view a DefaultRenderer.
		/// </summary>
		public static IVisualElementRenderer CreateRendererWithContext (VisualElement element, Context context)
		{
			var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer> (element, context)
				?? (element is NavigationPage ? new AppCompat.NavigationPageRenderer (context) : element is Page ? new PageRenderer (context)
					: element is View ? new DefaultRenderer (context) : null);
			renderer?.SetElement (element);
			return renderer;
		}

		/// <summary>
		/// As the platform and the renderers' packagers do for a page that is shown: makes the renderer of the element (the
		/// one registered, else a PageRenderer or NavigationPageRenderer for a page and a DefaultRenderer for a view), or
		/// else of each element below it that is on screen (a navigation page's top page, a multi page's current page); a
		/// renderer made here makes those below its element. An element that has a renderer keeps it.
		/// </summary>
		public static void CreateRenderers (Element element, Context context)
		{
			if (element is VisualElement visual && GetRenderer (visual) == null && (element is Page || element is View || Registrar.Registered.GetHandlerType (element.GetType ()) != null)) {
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
