// Stands in for Android.App.Service of Mono.Android.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	/// <summary>
	/// Lacks Mono.Android's abstract OnBind, so subclasses need not override it.
	/// </summary>
	[Register ("android/app/Service", DoNotGenerateAcw = true)]
	public abstract class Service : ContextWrapper
	{
		protected Service ()
			: base ((Context) null)
		{
		}

		protected Service (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void OnCreate ()
		{
		}

		public virtual void OnDestroy ()
		{
		}
	}
}
