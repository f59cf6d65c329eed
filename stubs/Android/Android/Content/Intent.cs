// Stands in for Android.Content.Intent of Mono.Android: an action with its data, type, categories and extras.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/Intent", DoNotGenerateAcw = true)]
	public partial class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
		public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

		readonly Bundle extras = new Bundle ();
		readonly List<string> categories = new List<string> ();

		public Intent ()
		{
		}

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent (Context packageContext, Type type)
		{
			ComponentType = type;
		}

		public string Action { get; set; }

		public Android.Net.Uri Data { get; set; }

		public string DataString => Data?.ToString ();

		public string Type { get; set; }

		public ClipData ClipData { get; set; }

		public ActivityFlags Flags { get; set; }

		/// <summary>
		/// Never null here, even with no extras; Android returns null until an extra is put.
		/// </summary>
		public Bundle Extras => extras;

		public ICollection<string> Categories => categories;

		/// <summary>The activity type an explicit intent names.</summary>
		public Type ComponentType { get; }

		public Intent SetAction (string action)
		{
			Action = action;
			return this;
		}

		public Intent SetData (Android.Net.Uri data)
		{
			// On Android, SetData also clears the type and SetType clears the data. This stub
			// keeps the other value.
			Data = data;
			return this;
		}

		public Intent SetType (string type)
		{
			Type = type;
			return this;
		}

		public Intent SetDataAndType (Android.Net.Uri data, string type)
		{
			Data = data;
			Type = type;
			return this;
		}

		public Intent AddCategory (string category)
		{
			// This stub keeps repeats. Android holds categories as a set, so adding the same
			// category twice has no effect there.
			categories.Add (category);
			return this;
		}

		public Intent AddFlags (ActivityFlags flags)
		{
			Flags |= flags;
			return this;
		}

		public Intent SetFlags (ActivityFlags flags)
		{
			Flags = flags;
			return this;
		}

		public Intent PutExtra (string name, string value)
		{
			extras.PutString (name, value);
			return this;
		}

		public Intent PutExtra (string name, bool value)
		{
			extras.PutBoolean (name, value);
			return this;
		}

		public Intent PutExtra (string name, int value)
		{
			extras.PutInt (name, value);
			return this;
		}

		public Intent PutExtra (string name, Java.Lang.Object value)
		{
			extras.Put (name, value);
			return this;
		}

		public Intent PutExtra (string name, string [] value)
		{
			extras.Put (name, value);
			return this;
		}

		public string GetStringExtra (string name) => extras.GetString (name);

		public Java.Lang.Object GetParcelableExtra (string name) => extras.Get (name);

		public Intent PutExtras (Bundle extras)
		{
			// The values as they were put (a string stays a string), as Android copies a bundle.
			this.extras.PutAll (extras);
			return this;
		}

		public bool GetBooleanExtra (string name, bool defaultValue) => extras.GetBoolean (name, defaultValue);

		public int GetIntExtra (string name, int defaultValue) => extras.GetInt (name, defaultValue);

		public bool HasExtra (string name) => extras.ContainsKey (name);

		public static Intent CreateChooser (Intent target, string title)
		{
			var chooser = new Intent (ActionChooser);
			chooser.PutExtra (ExtraIntent, target);
			chooser.PutExtra (ExtraTitle, title);
			return chooser;
		}
	}
}
