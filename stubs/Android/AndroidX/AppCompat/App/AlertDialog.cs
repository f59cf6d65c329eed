// Stands in for AndroidX.AppCompat.App.AlertDialog (Xamarin.AndroidX.AppCompat): the AppCompat alert dialog, which
// behaves as Android's (see Android.App.AlertDialog).
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace AndroidX.AppCompat.App
{
	[Register ("androidx/appcompat/app/AlertDialog", DoNotGenerateAcw = true)]
	public class AlertDialog : Android.App.AlertDialog
	{
		protected AlertDialog (Context context)
			: base (context)
		{
		}

		[Register ("androidx/appcompat/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
		public new class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder (Context context)
			{
				dialog = new AlertDialog (context);
			}

			/// <summary>
			/// The theme is ignored here; AppCompat's builder styles the dialog with it.
			/// </summary>
			public Builder (Context context, int themeResId)
				: this (context)
			{
			}

			public Builder SetTitle (string title) { dialog.Title = title; return this; }
			public Builder SetMessage (string message) { dialog.SetMessage (message); return this; }
			public Builder SetView (View view) { dialog.SetView (view); return this; }
			public Builder SetCancelable (bool cancelable) { dialog.SetCancelable (cancelable); return this; }
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton (DialogButtonType.Positive, text, handler); return this; }
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton (DialogButtonType.Negative, text, handler); return this; }
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton (DialogButtonType.Neutral, text, handler); return this; }
			public Builder SetSingleChoiceItems (string [] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { dialog.SetChoiceItems (items, checkedItem, handler, false); return this; }
			public Builder SetItems (string [] items, EventHandler<DialogClickEventArgs> handler) { dialog.SetChoiceItems (items, -1, handler, true); return this; }

			/// <summary>
			/// Returns the one dialog built by this builder on every call, whereas AppCompat's
			/// Create makes a new dialog each time.
			/// </summary>
			public AlertDialog Create () => dialog;

			public AlertDialog Show ()
			{
				dialog.Show ();
				return dialog;
			}
		}
	}
}
