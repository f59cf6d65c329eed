// Stands in for Android.Content.ContextWrapper of Mono.Android: a context that hands on to a base context, or, with
// none, answers for this machine itself (app data under the user's local application data folder).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ContextWrapper", DoNotGenerateAcw = true)]
	public partial class ContextWrapper : Context
	{
		internal const string DefaultPackageName = "com.calbedex.field";

		static readonly Dictionary<string, ISharedPreferences> s_preferences = new Dictionary<string, ISharedPreferences> ();

		Context baseContext;

		public ContextWrapper (Context @base)
		{
			baseContext = @base;
		}

		protected ContextWrapper (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context BaseContext => baseContext;

		protected virtual void AttachBaseContext (Context @base)
		{
			baseContext = @base;
		}

		public override Context ApplicationContext => baseContext?.ApplicationContext ?? Android.App.Application.Context;

		public override string PackageName => baseContext?.PackageName ?? DefaultPackageName;

		public override Android.Content.Res.Resources Resources => baseContext?.Resources ?? Android.Content.Res.Resources.System;

		/// <summary>One preferences file per name, kept for the process and stored under the app's data folder.</summary>
		public override ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			if (baseContext != null)
				return baseContext.GetSharedPreferences (name, mode);
			lock (s_preferences) {
				if (!s_preferences.TryGetValue (name, out var preferences)) {
					preferences = new SharedPreferences (System.IO.Path.Combine (DataDir, "shared_prefs", name + ".txt"));
					s_preferences [name] = preferences;
				}
				return preferences;
			}
		}

		/// <summary>The app's data folder on this machine.</summary>
		internal static string DataDir {
			get {
				var root = Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData);
				if (string.IsNullOrEmpty (root))
					root = System.IO.Path.GetTempPath ();
				var dir = System.IO.Path.Combine (root, DefaultPackageName);
				System.IO.Directory.CreateDirectory (dir);
				return dir;
			}
		}
	}
}
