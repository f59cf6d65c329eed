/*
 * Replaces the NavigationPage toolbar behaviour so a page can own a clickable title. The renderer
 * keeps the Toolbar when it is added as a child and follows the current page's Title changes. On
 * each update it either shows a custom title view that runs the page's toolbar-title command, or
 * hides that view. Either way, this renderer is the click listener, and OnClick sends taps outside
 * the title view to the page's back-button handling. The page subscription is swapped whenever
 * CurrentPage changes.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;
using View = Android.Views.View;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.NavigationPage), typeof(Common.Droid.CustomRenderers.CustomNavigationRenderer))]

namespace Common.Droid.CustomRenderers
{
	public class CustomNavigationRenderer : NavigationPageRenderer, View.IOnClickListener
	{
		Toolbar NavToolBar;
		Page currentPage;
		bool IsDisposed;

		public CustomNavigationRenderer(Context context) : base(context)
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
		{
			base.OnElementChanged(e);

			if (e.OldElement != null)
			{
				Detach();
			}

			if (e.NewElement != null)
			{
				Detach();
				// Subscribes to the current page so later Title changes refresh the toolbar.
				AttachCurrentPageEvents();
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			
			switch (e.PropertyName)
			{
				case nameof(NavigationPage.CurrentPage):
					// Unsubscribes the outgoing page before subscribing the new one, so only one
					// page's handler is live at a time.
					DetachCurrentPageEvents();
					AttachCurrentPageEvents();
					UpdateToolbar();
					break;
				case nameof(NavigationPage.Title):
					UpdateToolbar();
					break;
			}
		}

		void AttachCurrentPageEvents()
		{
			if (Element == null)
			{
				return;
			}

			currentPage = Element.CurrentPage;
			currentPage.PropertyChanged += CurrentPage_PropertyChanged;
		}

		void DetachCurrentPageEvents()
		{
			if (currentPage == null)
			{
				return;
			}

			currentPage.PropertyChanged -= CurrentPage_PropertyChanged;
			// Clearing the reference makes a repeated detach a no-op.
			currentPage = null;
		}

		void CurrentPage_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Page.Title))
			{
				UpdateToolbar();
			}
		}

		public override void OnViewAdded(View child)
		{
			base.OnViewAdded(child);

			// Matches the exact Toolbar type only, not subclasses, and keeps it for later updates.
			if (child.GetType() == typeof(Toolbar))
			{
				NavToolBar = (Toolbar)child;
				UpdateToolbar();
			}
		}

		void UpdateToolbar()
		{
			View toolBarLayout;
			try
			{
				// The toolbar's native view can already be disposed when this runs. That case is
				// reported and the update is skipped.
				toolBarLayout = NavToolBar?.FindViewById(Resource.Id.toolbarTitleViewContainer);
			}
			catch (ObjectDisposedException ex)
			{
				CrashReporting.ReportError(ex);
				return;
			}
			if (toolBarLayout != null)
			{
				if (Element?.CurrentPage != null)
				{
					View toolbarTitleView = toolBarLayout.FindViewById(Resource.Id.toolbarTitleView);
					var hasTitleCommand = Element.CurrentPage.HasToolbarTitleCommand();
					if (hasTitleCommand)
					{
						toolBarLayout.Visibility = ViewStates.Visible;
						// Clicks on the title view come back to OnClick, which runs the page's
						// command.
						toolbarTitleView.SetOnClickListener(this);

						TextView toolbarTitle = toolbarTitleView.FindViewById<TextView>(Resource.Id.toolbarTitleTextView);
						toolbarTitle.SetText(Element.CurrentPage.Title, TextView.BufferType.Normal);
						NavToolBar.Title = "";
					}
					else
					{
						toolBarLayout.Visibility = ViewStates.Gone;
						// With no title command, the navigation button's clicks are routed to
						// OnClick, where they become a back-button press.
						NavToolBar.SetNavigationOnClickListener(this);
					}
				}
			}
		}

		void IOnClickListener.OnClick(View toolBarSubView)
		{
			// Only the title view has this id. Any other view that reaches here is treated as the
			// navigation button.
			if(toolBarSubView.Id == Resource.Id.toolbarTitleView)
			{
				var toolbarTitleCommand = Element.CurrentPage.GetToolbarTitleCommand();
				if (toolbarTitleCommand != null)
				{
					// The command receives the current page as its parameter.
					toolbarTitleCommand.Execute(Element.CurrentPage);
				}
			}
			else
			{
				Element.SendBackButtonPressed();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (IsDisposed)
			{
				return;
			}

			IsDisposed = true;

			if (disposing)
			{
				Detach();
			}

			base.Dispose(disposing);
		}

		void Detach()
		{
			DetachCurrentPageEvents();
		}
	}
}
