/*
 * Wraps the Java class org/dalsavex/sdk/extra/DimensionQueue, which is built from a Tracker and
 * accepts id and value pairs through Add. Managed calls pass through the shared _members cache to
 * the Java method, and a Java call to add on a subclassed instance comes back through
 * n_Add_ILjava_lang_String_ to the virtual managed Add. Add returns nothing, so it returns no
 * reference and only frees its temporary string.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;

namespace Org.Dalsavex.Sdk.Extra {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='DimensionQueue']"
	[Register ("org/dalsavex/sdk/extra/DimensionQueue", DoNotGenerateAcw=true)]
	public partial class DimensionQueue : Java.Lang.Object {
		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='DimensionQueue']/constructor[@name='DimensionQueue' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
		[Register (".ctor", "(Lorg/dalsavex/sdk/Tracker;)V", "")]
		public unsafe DimensionQueue (global::Org.Dalsavex.Sdk.Tracker tracker) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If this peer already has a handle, it is already bound to a Java object, so no
			// second one is created.
			if (Handle != IntPtr.Zero)
				return;
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null tracker reaches the Java constructor as a null reference; the signature
				// there is the only check made on it.
				__args [0] = new JniArgumentValue ((tracker == null) ? IntPtr.Zero : ((global::Java.Lang.Object) tracker).Handle);
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Lorg/dalsavex/sdk/Tracker;)V", this.GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
			} finally {
				// Keeps the tracker wrapper reachable until the Java constructor has used its raw
				// handle.
				GC.KeepAlive (tracker);
			}
		}

		static Delegate? cb_add_ILjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAdd_ILjava_lang_String_Handler ()
		{
			if (cb_add_ILjava_lang_String_ == null)
				cb_add_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIL_V) n_Add_ILjava_lang_String_);
			return cb_add_ILjava_lang_String_;
		}

		/// <summary>
		/// Runs when Java calls add on a managed subclass; the string is copied into a managed
		/// value before the virtual Add is called, and nothing is returned.
		/// </summary>
		static void n_Add_ILjava_lang_String_ (IntPtr jnienv, IntPtr native__this, int id, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DimensionQueue> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? value = Android.Runtime.JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			__this.Add (id, value);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='DimensionQueue']/method[@name='add' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("add", "(ILjava/lang/String;)V", "GetAdd_ILjava_lang_String_Handler")]
		public virtual unsafe void Add (int id, string? value)
		{
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (id);
				__args [1] = new JniArgumentValue (native_value);
				// A void call, so there is no result reference to wrap or release.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("add.(ILjava/lang/String;)V", this, __args);
			} finally {
				// Frees the temporary value string even when the Java call throws.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Resolves the Java class by name and caches the constructor and add method IDs used
		/// above.
		/// </summary>
		static new readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/DimensionQueue", typeof (DimensionQueue));

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used to wrap an existing Java DimensionQueue, such as one returned from another call,
		/// rather than constructing a new one.
		/// </summary>
		protected DimensionQueue (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}


		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

	}
}
