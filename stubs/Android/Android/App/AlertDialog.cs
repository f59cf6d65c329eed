// Stands in for Android.App.AlertDialog of Mono.Android: a dialog with a message or a view or a choice list, and up
// to three buttons whose handlers a click on them runs (and then closes the dialog). A click on an item of a plain list
// (SetItems) closes it too, as on Android; a single-choice list stays open.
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
		readonly Dictionary<DialogButtonType, string> buttonTexts = new Dictionary<DialogButtonType, string> ();
		EventHandler<DialogClickEventArgs> itemHandler;
		bool dismissOnItemClick;

		protected AlertDialog (Context context)
			: base (context)
		{
		}

		public string Message { get; set; }

		public View View { get; private set; }

		public Android.Widget.ListView ListView { get; private set; }

		/// <summary>The texts of the buttons it has, by button.</summary>
		public IReadOnlyDictionary<DialogButtonType, string> ButtonTexts => buttonTexts;

		/// <summary>The texts of its list's items.</summary>
		public string [] Items { get; private set; }

		public void SetMessage (string message) => Message = message;

		public void SetView (View view) => View = view;

		/// <summary>A view of the dialog's own view, by id.</summary>
		public T FindViewById<T> (int id) where T : View => View?.FindViewById<T> (id);

		public void SetButton (int whichButton, string text, EventHandler<DialogClickEventArgs> handler) => SetButton ((DialogButtonType) whichButton, text, handler);

		public void SetButton (DialogButtonType whichButton, string text, EventHandler<DialogClickEventArgs> handler)
		{
			buttons [whichButton] = handler;
			buttonTexts [whichButton] = text;
		}

		[Obsolete ("deprecated")]
		public void SetButton3 (string text, EventHandler<DialogClickEventArgs> handler) => SetButton (DialogButtonType.Neutral, text, handler);

		internal void SetChoiceItems (string [] items, int checkedItem, EventHandler<DialogClickEventArgs> handler, bool dismiss)
		{
			Items = items;
			ListView = new Android.Widget.ListView (Context);
			ListView.SetItemChecked (checkedItem);
			itemHandler = handler;
			dismissOnItemClick = dismiss;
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
			if (dismissOnItemClick)
				Dismiss ();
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
			public Builder SetPositiveButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton (DialogButtonType.Positive, text, handler); return this; }
			public Builder SetNegativeButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton (DialogButtonType.Negative, text, handler); return this; }
			public Builder SetNeutralButton (string text, EventHandler<DialogClickEventArgs> handler) { dialog.SetButton (DialogButtonType.Neutral, text, handler); return this; }

			public Builder SetSingleChoiceItems (string [] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.SetChoiceItems (items, checkedItem, handler, false);
				return this;
			}

			public Builder SetItems (string [] items, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.SetChoiceItems (items, -1, handler, true);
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
