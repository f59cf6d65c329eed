// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Xamarin.Forms
// Application. It makes the application current, hands it the link of a VIEW intent, starts it on the first resume
// and resumes/sleeps it after. Its platform shows the application's MainPage and the modal pages over it, each with
// its renderers (the page appears once the activity's views are attached, after the first resume), and the activity
// shows the pages' alerts as dialogs.
using System;
using System.ComponentModel;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : AppCompatActivity
	{
		global::Xamarin.Forms.Application application;
		Platform platform;
		bool started;

		public FormsAppCompatActivity ()
		{
		}

		protected FormsAppCompatActivity (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public static int ToolbarResource { get; set; }

		public static int TabLayoutResource { get; set; }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
		}

		protected void LoadApplication (global::Xamarin.Forms.Application application)
		{
			if (application == null)
				throw new ArgumentNullException (nameof (application));
			if (this.application != null)
				this.application.PropertyChanged -= OnApplicationPropertyChanged;
			platform?.Detach ();
			PopupManager.Unsubscribe (this);
			this.application = application;
			global::Xamarin.Forms.Application.SetCurrentApplication (application);
			application.PropertyChanged += OnApplicationPropertyChanged;
			Title = application.MainPage?.Title;
			PopupManager.Subscribe (this, application);
			platform = new Platform (application, this);
			platform.SetPage (application.MainPage);
			if (started)
				platform.Attach ();
			CheckForAppLink (Intent);
		}

		protected override void OnNewIntent (global::Android.Content.Intent intent)
		{
			base.OnNewIntent (intent);
			CheckForAppLink (intent);
		}

		// As Xamarin.Forms does: a VIEW intent's link (a web or app link the activity was opened
		// with) is handed to the application.
		void CheckForAppLink (global::Android.Content.Intent intent)
		{
			if (intent?.Action != global::Android.Content.Intent.ActionView || string.IsNullOrWhiteSpace (intent.DataString))
				return;
			if (Uri.TryCreate (intent.DataString, UriKind.Absolute, out var link))
				application?.SendOnAppLinkRequestReceived (link);
		}

		void OnApplicationPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof (global::Xamarin.Forms.Application.MainPage)) {
				Title = application.MainPage?.Title;
				platform.SetPage (application.MainPage);
			}
		}

		// As Xamarin.Forms does: the back key goes to the top modal page or else the main page (a navigation page pops,
		// a modal page closes); the activity finishes only when none of them takes it.
		public override void OnBackPressed ()
		{
			var modals = application?.MainPage?.Navigation.ModalStack;
			var page = modals?.Count > 0 ? modals [modals.Count - 1] : application?.MainPage;
			if (page != null && page.SendBackButtonPressed ())
				return;
			base.OnBackPressed ();
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			if (application == null)
				return;
			if (!started) {
				started = true;
				application.SendStart ();
				platform.Attach ();
			} else
				application.SendResume ();
		}

		protected override void OnPause ()
		{
			application?.SendSleep ();
			base.OnPause ();
		}

		protected override void OnDestroy ()
		{
			if (application != null)
				application.PropertyChanged -= OnApplicationPropertyChanged;
			platform?.Detach ();
			PopupManager.Unsubscribe (this);
			base.OnDestroy ();
		}
	}
}
