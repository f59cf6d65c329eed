// Stands in for Android.App.Dialog of Mono.Android: a window over the activity. Nobody sees it on this machine; it is
// showing from Show to Dismiss, and its title is written to the output when shown. Showing lists the dialogs open now,
// so that whoever stands for the user (a test, the host) can see them and press their buttons.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Dialog", DoNotGenerateAcw = true)]
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		static readonly List<Dialog> s_showing = new List<Dialog> ();

		/// <summary>The dialogs showing now, the latest last.</summary>
		public static IReadOnlyList<Dialog> Showing {
			get {
				lock (s_showing)
					return s_showing.ToArray ();
			}
		}

		public Dialog (Context context)
		{
			Context = context;
		}

		public Dialog (Context context, int themeResId)
			: this (context)
		{
		}

		public Context Context { get; }

		public bool IsShowing { get; private set; }

		public virtual string Title { get; set; }

		public void SetTitle (string title) => Title = title;

		public void SetCancelable (bool flag) => Cancelable = flag;

		public bool Cancelable { get; private set; } = true;

		public event EventHandler DismissEvent;

		public event EventHandler CancelEvent;

		public virtual void Show ()
		{
			lock (s_showing)
				if (!IsShowing)
					s_showing.Add (this);
			IsShowing = true;
			Console.WriteLine ("Dialog shown: " + Title);
		}

		public virtual void Dismiss ()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			lock (s_showing)
				s_showing.Remove (this);
			DismissEvent?.Invoke (this, EventArgs.Empty);
		}

		public virtual void Cancel ()
		{
			CancelEvent?.Invoke (this, EventArgs.Empty);
			Dismiss ();
		}
	}
}
