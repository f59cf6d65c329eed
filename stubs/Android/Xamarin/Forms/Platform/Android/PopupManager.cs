// Stands in for Xamarin.Forms.Platform.Android.PopupManager: the alerts, action sheets and prompts that pages ask for
// (Page.DisplayAlert/DisplayActionSheet/DisplayPromptAsync, sent once the page is platform-enabled) are shown as the
// activity's AlertDialogs. Each stays open until one of its buttons or items is pressed (or it is cancelled), which
// gives the page's task its answer; Android.App.Dialog.Showing lists the open ones.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
	internal static class PopupManager
	{
		/// <summary>
		/// Only alerts, action sheets and prompts are handled; the busy signal of Page.IsBusy,
		/// which Xamarin.Forms answers with a progress indicator, is not subscribed here.
		/// </summary>
		internal static void Subscribe (Activity context, global::Xamarin.Forms.Application application)
		{
			MessagingCenter.Subscribe<Page, AlertArguments> (context, Page.AlertSignalName, (page, arguments) => {
				if (global::Xamarin.Forms.Application.Current != application)
					return;
				var alert = new AlertDialog.Builder (context).Create ();
				alert.SetTitle (arguments.Title);
				alert.SetMessage (arguments.Message);
				if (arguments.Accept != null)
					alert.SetButton (DialogButtonType.Positive, arguments.Accept, (o, e) => arguments.SetResult (true));
				alert.SetButton (DialogButtonType.Negative, arguments.Cancel, (o, e) => arguments.SetResult (false));
				alert.CancelEvent += (o, e) => arguments.SetResult (false);
				alert.Show ();
			});
			MessagingCenter.Subscribe<Page, ActionSheetArguments> (context, Page.ActionSheetSignalName, (page, arguments) => {
				if (global::Xamarin.Forms.Application.Current != application)
					return;
				var builder = new AlertDialog.Builder (context);
				builder.SetTitle (arguments.Title);
				var items = arguments.Buttons.ToArray ();
				builder.SetItems (items, (o, e) => arguments.SetResult (items [e.Which]));
				if (arguments.Cancel != null)
					builder.SetPositiveButton (arguments.Cancel, (o, e) => arguments.SetResult (arguments.Cancel));
				if (arguments.Destruction != null)
					builder.SetNegativeButton (arguments.Destruction, (o, e) => arguments.SetResult (arguments.Destruction));
				var dialog = builder.Create ();
				dialog.CancelEvent += (o, e) => arguments.SetResult (null);
				dialog.Show ();
			});
			MessagingCenter.Subscribe<Page, PromptArguments> (context, Page.PromptSignalName, (page, arguments) => {
				if (global::Xamarin.Forms.Application.Current != application)
					return;
				var prompt = new AlertDialog.Builder (context).Create ();
				prompt.SetTitle (arguments.Title);
				prompt.SetMessage (arguments.Message);
				// The MaxLength and Keyboard of the arguments are not applied, unlike
				// Xamarin.Forms, which limits the text length and sets the input type.
				var editText = new EditText (context) { Hint = arguments.Placeholder, Text = arguments.InitialValue };
				prompt.SetView (editText);
				prompt.SetButton (DialogButtonType.Negative, arguments.Cancel, (o, e) => arguments.SetResult (null));
				prompt.SetButton (DialogButtonType.Positive, arguments.Accept, (o, e) => arguments.SetResult (editText.Text));
				prompt.CancelEvent += (o, e) => arguments.SetResult (null);
				prompt.Show ();
			});
		}

		internal static void Unsubscribe (Activity context)
		{
			MessagingCenter.Unsubscribe<Page, AlertArguments> (context, Page.AlertSignalName);
			MessagingCenter.Unsubscribe<Page, ActionSheetArguments> (context, Page.ActionSheetSignalName);
			MessagingCenter.Unsubscribe<Page, PromptArguments> (context, Page.PromptSignalName);
		}
	}
}
