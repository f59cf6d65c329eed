/*
 * Wraps a Java object built from an Android Context that reports whether a connection is up and of
 * which kind. The kind is a Java enum bound as the nested Type class. IsConnected and GetType
 * invoke the Java methods virtually, and managed overrides are reached from Java through handlers
 * named in the Register attributes, which cache delegates to the n_ callbacks. Type exposes three
 * enum constants as properties, plus the enum's valueOf and values. Because GetType returns
 * Connectivity.Type, it hides object.GetType, so code needing the runtime System.Type must cast to
 * object first.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Org.Dalsavex.Sdk.Tools
{
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/tools/Connectivity", DoNotGenerateAcw=true)]
	public partial class Connectivity : global::Java.Lang.Object
	{
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		protected Connectivity (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Member table for the outer class; the nested Type keeps its own, keyed on the
		/// Connectivity$Type binary name.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/tools/Connectivity", typeof (Connectivity));

		/// <summary>
		/// Cached callback delegates for the two overridable members, created on first request and
		/// reused afterwards.
		/// </summary>
		static Delegate? cb_isConnected;

		static Delegate? cb_getType;

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity']/constructor[@name='Connectivity' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe Connectivity (global::Android.Content.Context? context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Java instance already bound to this object is kept instead of creating another.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null context is passed as Java null. Otherwise the context wrapper's own
				// handle is passed, so no reference is created that would need deleting.
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// The cast to object calls System.Object.GetType, because this class's own GetType
				// is the Java getType binding and returns a Connectivity.Type. StartCreateInstance
				// needs the runtime System.Type instead.
				var __o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				// Finish receives the same argument buffer as Start, so both steps see the same
				// context.
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps the context wrapper alive until construction has finished, since only its
				// handle was passed to Java.
				global::System.GC.KeepAlive (context);
			}
		}

		static Delegate GetIsConnectedHandler ()
		{
			// The delegate is built once and stored in cb_isConnected for every later request.
			if (cb_isConnected == null)
				cb_isConnected = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsConnected);
			return cb_isConnected;
		}

		static bool n_IsConnected (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the managed peer for Java's this without taking its reference, then answers
			// with IsConnected, which runs any managed override.
			global::Org.Dalsavex.Sdk.Tools.Connectivity __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsConnected;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity']/method[@name='isConnected' and count(parameter)=0]"
		public unsafe virtual bool IsConnected {
			[Register ("isConnected", "()Z", "GetIsConnectedHandler")]
			get {
				try {
					// The boolean comes back as a plain value, so there is no reference to free
					// afterwards.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isConnected.()Z", this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate GetGetTypeHandler ()
		{
			// Same lazy caching as the IsConnected handler, for cb_getType.
			if (cb_getType == null)
				cb_getType = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetType);
			return cb_getType;
		}

		static IntPtr n_GetType (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Tools.Connectivity __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Calls the Java-bound GetType declared below, not object.GetType, and hands Java a
			// new local reference to the resulting enum constant.
			return JNIEnv.ToLocalJniHandle (__this.GetType ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity']/method[@name='getType' and count(parameter)=0]"
		[Register ("getType", "()Lorg/dalsavex/sdk/tools/Connectivity$Type;", "GetGetTypeHandler")]
		public unsafe virtual global::Org.Dalsavex.Sdk.Tools.Connectivity.Type GetType ()
		{
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getType.()Lorg/dalsavex/sdk/tools/Connectivity$Type;", this, null);
				// GetObject wraps the returned constant and takes over its local reference; the !
				// marks the result as non-null for nullable analysis.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity.Type> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

		[global::Android.Runtime.Register ("org/dalsavex/sdk/tools/Connectivity$Type", DoNotGenerateAcw=true)]
		public sealed partial class Type : global::Java.Lang.Enum {
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get {
					return _members.ManagedPeerType;
				}
			}

			/// <summary>
			/// Internal, so code outside this assembly cannot construct Type wrappers. Instances
			/// come from the static properties, ValueOf, Values or GetType.
			/// </summary>
			internal Type (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			/// <summary>
			/// Separate member table for the nested Java class Connectivity$Type; the static fields
			/// and methods below resolve through it.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/tools/Connectivity$Type", typeof (Type));


			// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity.Type']/field[@name='MOBILE']"
			[Register ("MOBILE")]
			public static global::Org.Dalsavex.Sdk.Tools.Connectivity.Type Mobile {
				get {
					// Reads the static MOBILE field on every access and wraps the returned local
					// reference; nothing is cached on the managed side.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity.Type> (_members.StaticFields.GetObjectValue ("MOBILE.Lorg/dalsavex/sdk/tools/Connectivity$Type;").Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity.Type']/field[@name='NONE']"
			[Register ("NONE")]
			public static global::Org.Dalsavex.Sdk.Tools.Connectivity.Type None {
				get {
					// Same per-access static field read as Mobile, for NONE.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity.Type> (_members.StaticFields.GetObjectValue ("NONE.Lorg/dalsavex/sdk/tools/Connectivity$Type;").Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity.Type']/field[@name='WIFI']"
			[Register ("WIFI")]
			public static global::Org.Dalsavex.Sdk.Tools.Connectivity.Type Wifi {
				get {
					// Same per-access static field read, for WIFI.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity.Type> (_members.StaticFields.GetObjectValue ("WIFI.Lorg/dalsavex/sdk/tools/Connectivity$Type;").Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity.Type']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lorg/dalsavex/sdk/tools/Connectivity$Type;", "")]
			public unsafe static global::Org.Dalsavex.Sdk.Tools.Connectivity.Type ValueOf (string name)
			{
				// name becomes a Java string local reference. Java's enum valueOf matches it
				// exactly against constant names, so "WIFI" gives Wifi, while "wifi" makes Java
				// throw IllegalArgumentException.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lorg/dalsavex/sdk/tools/Connectivity$Type;", __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.Connectivity.Type> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Deleted in finally, so the string reference is released even when valueOf
					// throws.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Connectivity.Type']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lorg/dalsavex/sdk/tools/Connectivity$Type;", "")]
			public unsafe static global::Org.Dalsavex.Sdk.Tools.Connectivity.Type[] Values ()
			{
				try {
					// values returns a new Java array of the constants. GetArray converts it into
					// a managed Type[] and frees the array's local reference.
					var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lorg/dalsavex/sdk/tools/Connectivity$Type;", null);
					return (global::Org.Dalsavex.Sdk.Tools.Connectivity.Type[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Org.Dalsavex.Sdk.Tools.Connectivity.Type));
				} finally {
				}
			}

		}
	}
}
