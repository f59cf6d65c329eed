// Stands in for Android.App.Dialog of Mono.Android: a window over the activity. Nobody sees it on this machine; it is
// showing from Show to Dismiss, and its title is written to the output when shown.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Dialog", DoNotGenerateAcw = true)]
	public class Dialog : Java.Lang.Object, IDialogInterface
	{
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
			IsShowing = true;
			Console.WriteLine ("Dialog shown: " + Title);
		}

		public virtual void Dismiss ()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			DismissEvent?.Invoke (this, EventArgs.Empty);
		}

		public virtual void Cancel ()
		{
			CancelEvent?.Invoke (this, EventArgs.Empty);
			Dismiss ();
		}
	}
}
