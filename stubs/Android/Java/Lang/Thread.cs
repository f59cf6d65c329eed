// Stands in for Java.Lang.Thread of Mono.Android (the members the Droid code names).
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/Thread", DoNotGenerateAcw = true)]
	public partial class Thread : Object
	{
		/// <summary>
		/// A plain static field here, unlike Mono.Android, which sets Java's default handler.
		/// </summary>
		static IUncaughtExceptionHandler s_defaultUncaughtExceptionHandler;

		public Thread ()
		{
		}

		protected Thread (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler {
			get => s_defaultUncaughtExceptionHandler;
			set => s_defaultUncaughtExceptionHandler = value;
		}

		[Register ("java/lang/Thread$UncaughtExceptionHandler", "", "Java.Lang.Thread/IUncaughtExceptionHandlerInvoker")]
		public interface IUncaughtExceptionHandler : IJavaObject
		{
			void UncaughtException (Thread t, Throwable e);
		}
	}
}
