// Stands in for Android.App.AlertDialog of Mono.Android: a dialog with a message or a view or a choice list, and up
// to three buttons whose handlers a click on them runs (and then closes the dialog).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using DialogButtonType = Android.Content.DialogButtonType;

namespace Android.App
{
	[Register ("android/app/AlertDialog", DoNotGenerateAcw = true)]
	public class AlertDialog : Dialog
	{
		readonly Dictionary<DialogButtonType, EventHandler<DialogClickEventArgs>> buttons = new Dictionary<DialogButtonType, EventHandler<DialogClickEventArgs>> ();
		EventHandler<DialogClickEventArgs> itemHandler;

		protected AlertDialog (Context context)
			: base (context)
		{
		}

		public string Message { get; set; }

		public View View { get; private set; }

		public Android.Widget.ListView ListView { get; private set; }

		public void SetMessage (string message) => Message = message;

		public void SetView (View view) => View = view;

		/// <summary>A view of the dialog's own view, by id.</summary>
		public T FindViewById<T> (int id) where T : View => View?.FindViewById<T> (id);

		public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons [(DialogButtonType) whichButton] = handler;

		public void SetButton (DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler) => buttons [whichButton] = handler;

		[Obsolete ("deprecated")]
		public void SetButton3 (string text, EventHandler<DialogClickEventArgs> handler) => buttons [DialogButtonType.Neutral] = handler;

		internal void SetChoiceItems (int checkedItem, EventHandler<DialogClickEventArgs> handler)
		{
			ListView = new Android.Widget.ListView (Context);
			ListView.SetItemChecked (checkedItem);
			itemHandler = handler;
		}

		/// <summary>Clicks a button: its handler runs and the dialog closes.</summary>
		public void PerformButtonClick (DialogButtonType which)
		{
			if (buttons.TryGetValue (which, out var handler))
				handler?.Invoke (this, new DialogClickEventArgs ((int) which));
			Dismiss ();
		}

		/// <summary>Picks an item of the choice list: it becomes the checked one and the list's handler runs.</summary>
		public void PerformItemClick (int position)
		{
			ListView?.SetItemChecked (position);
			itemHandler?.Invoke (this, new DialogClickEventArgs (position));
		}

		[Register ("android/app/AlertDialog$Builder", DoNotGenerateAcw = true)]
		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder (Context context)
			{
				dialog = new AlertDialog (context);
			}

			public Builder (Context context, int themeResId)
				: this (context)
			{
			}

			public Builder SetTitle (string title) { dialog.Title = title; return this; }
			public Builder SetTitle (int titleId) { dialog.Title = dialog.Context.Resources.GetString (titleId); return this; }
			public Builder SetMessage (string message) { dialog.Message = message; return this; }
			public Builder SetView (View view) { dialog.View = view; return this; }
			public Builder SetCancelable (bool cancelable) { dialog.SetCancelable (cancelable); return this; }
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons [DialogButtonType.Positive] = handler; return this; }
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons [DialogButtonType.Negative] = handler; return this; }
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.buttons [DialogButtonType.Neutral] = handler; return this; }

			public Builder SetSingleChoiceItems (string [] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.SetChoiceItems (checkedItem, handler);
				return this;
			}

			public Builder SetItems (string [] items, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.SetChoiceItems (-1, handler);
				return this;
			}

			public AlertDialog Create () => dialog;

			public AlertDialog Show ()
			{
				dialog.Show ();
				return dialog;
			}
		}
	}
}
