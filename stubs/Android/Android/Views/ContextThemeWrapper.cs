// Stands in for Android.Views.ContextThemeWrapper of Mono.Android: a context with its own theme.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
	[Register ("android/view/ContextThemeWrapper", DoNotGenerateAcw = true)]
	public class ContextThemeWrapper : ContextWrapper
	{
		Android.Content.Res.Resources.Theme theme;

		public ContextThemeWrapper ()
			: base ((Context) null)
		{
		}

		public ContextThemeWrapper (Context @base, int themeResId)
			: base (@base)
		{
			ThemeResId = themeResId;
		}

		protected ContextThemeWrapper (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public int ThemeResId { get; private set; }

		/// <summary>
		/// ThemeResId is never applied to this theme, unlike Android.
		/// </summary>
		public override Android.Content.Res.Resources.Theme Theme => theme ?? (theme = Resources.NewTheme ());

		public virtual void SetTheme (int resid) => ThemeResId = resid;
	}
}
