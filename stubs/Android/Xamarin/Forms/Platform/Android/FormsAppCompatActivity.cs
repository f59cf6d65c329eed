// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Xamarin.Forms
// Application. It makes the application current, starts it on the first resume and resumes/sleeps it after; with no
// native views here it renders nothing.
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
			this.application = application;
			global::Xamarin.Forms.Application.SetCurrentApplication (application);
			application.PropertyChanged += OnApplicationPropertyChanged;
			Title = application.MainPage?.Title;
		}

		void OnApplicationPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof (global::Xamarin.Forms.Application.MainPage))
				Title = application.MainPage?.Title;
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			if (application == null)
				return;
			if (!started) {
				started = true;
				application.SendStart ();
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
			base.OnDestroy ();
		}
	}
}
