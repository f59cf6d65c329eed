// Stands in for Java.Lang.Throwable of Mono.Android: a Java exception seen from managed code.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
	[Register ("java/lang/Throwable", DoNotGenerateAcw = true)]
	public class Throwable : System.Exception, IJavaObject, IJavaPeerable
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Throwable", typeof (Throwable));

		IntPtr handle;

		public Throwable ()
			: this ((string) null)
		{
		}

		public Throwable (string message)
			: base (message)
		{
			handle = PeerTable.AddValue (this);
		}

		public Throwable (string message, Throwable cause)
			: base (message, cause)
		{
			handle = PeerTable.AddValue (this);
		}

		protected Throwable (IntPtr javaReference, JniHandleOwnership transfer)
		{
			handle = javaReference;
		}

		public IntPtr Handle => handle;

		public JniObjectReference PeerReference => new JniObjectReference (handle);

		public virtual JniPeerMembers JniPeerMembers => _members;

		protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

		protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

		public virtual string LocalizedMessage => Message;

		public virtual Throwable Cause => InnerException as Throwable;

		/// <summary>
		/// Writes ToString to Console.Error rather than Java's stack trace on System.err.
		/// </summary>
		public void PrintStackTrace () => Console.Error.WriteLine (this);

		public static Throwable FromException (System.Exception e)
		{
			// Keeps only the message and drops the original exception, unlike Mono.Android, which
			// wraps it in a JavaProxyThrowable.
			return e as Throwable ?? new Throwable (e?.Message);
		}

		public void Dispose ()
		{
			PeerTable.RemoveValue (handle);
			handle = IntPtr.Zero;
		}
	}
}
