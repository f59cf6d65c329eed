/*
 * Exposes the Java class org.dalsavex.sdk.Dalsavex to C# through JNI. A static peer-member table,
 * keyed by the Java class name, resolves the class and its methods. GetInstance uses it to call
 * the Java static getInstance with an Android Context and wraps the returned Java object in this
 * managed type.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='Dalsavex']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/Dalsavex", DoNotGenerateAcw=true)]
	public partial class Dalsavex : global::Java.Lang.Object {
		/// <summary>
		/// One table per wrapper type; the Java name here must match the Java class exactly, or
		/// resolving the class fails.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/Dalsavex", typeof (Dalsavex));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer tells whether the wrapper takes over the JNI
		/// reference it is given.
		/// </summary>
		protected Dalsavex (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='Dalsavex']/method[@name='getInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("getInstance", "(Landroid/content/Context;)Lorg/dalsavex/sdk/Dalsavex;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.Dalsavex? GetInstance (global::Android.Content.Context? context)
		{
			// Method name plus JNI signature, which must match the Java method exactly: one
			// Context in, a Dalsavex out.
			const string __id = "getInstance.(Landroid/content/Context;)Lorg/dalsavex/sdk/Dalsavex;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is sent to Java as a null reference (IntPtr.Zero).
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
				// TransferLocalRef hands the local reference returned by the call to the wrapper,
				// which releases it; a Java null comes back as null.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dalsavex> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the managed context alive until the Java call has returned, so its handle
				// is not freed while Java still uses it.
				global::System.GC.KeepAlive (context);
			}
		}
	}
}
