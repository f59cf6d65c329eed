/*
 * Exposes the Java enum org.dalsavex.sdk.dispatcher.DispatchMode to managed code: its three
 * constants ALWAYS, EXCEPTION and WIFI_ONLY, a fromString method, and the standard enum methods
 * valueOf and values. Every member reads a field from, or calls into, the Java class through
 * _members. Nothing is cached on the managed side, so each constant access reads the Java static
 * field again. The class is sealed and its wrapping constructor is internal, so it has no callback
 * handlers and its instances come only from Java.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Org.Dalsavex.Sdk.Dispatcher;
using System;
using Object = Java.Lang.Object;

namespace Org.Dalsavex.Sdk.Dispatcher
{
    // Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']"
    [global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/DispatchMode", DoNotGenerateAcw=true)]
    public sealed class DispatchMode : global::Java.Lang.Enum
    {
		/// <summary>
		/// JNI lookup table for the Java enum class; all static field reads and static method calls
		/// below go through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/DispatchMode", typeof (DispatchMode));

		/// <summary>
		/// Handle of the Java enum class object.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		/// <summary>
		/// Only the runtime and this assembly wrap existing Java enum objects; managed code cannot
		/// create new constants.
		/// </summary>
		internal DispatchMode (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']/field[@name='ALWAYS']"
		[Register ("ALWAYS")]
		public static global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode Always {
			get {
				// Reads the ALWAYS static field on every access. TransferLocalRef lets the wrapper
				// take over and release the local reference that the field read returns.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (_members.StaticFields.GetObjectValue ("ALWAYS.Lorg/dalsavex/sdk/dispatcher/DispatchMode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']/field[@name='EXCEPTION']"
		[Register ("EXCEPTION")]
		public static global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode Exception {
			get {
				// Inside DispatchMode, the simple name Exception refers to this property and not
				// to System.Exception, because C# finds the type's own member first.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (_members.StaticFields.GetObjectValue ("EXCEPTION.Lorg/dalsavex/sdk/dispatcher/DispatchMode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']/field[@name='WIFI_ONLY']"
		[Register ("WIFI_ONLY")]
		public static global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode WifiOnly {
			get {
				// The managed name WifiOnly maps to the Java field WIFI_ONLY, and the lookup
				// string must keep the Java spelling.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (_members.StaticFields.GetObjectValue ("WIFI_ONLY.Lorg/dalsavex/sdk/dispatcher/DispatchMode;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}


		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']/method[@name='fromString' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("fromString", "(Ljava/lang/String;)Lorg/dalsavex/sdk/dispatcher/DispatchMode;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode FromString (string? raw)
		{
			// Makes a Java string local reference for raw. The finally block deletes it whether or
			// not fromString throws.
			IntPtr native_raw = JNIEnv.NewString (raw);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_raw);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("fromString.(Ljava/lang/String;)Lorg/dalsavex/sdk/dispatcher/DispatchMode;", __args);
				// The wrapper takes over the local reference of the Java result.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_raw);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lorg/dalsavex/sdk/dispatcher/DispatchMode;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode ValueOf (string? name)
		{
			// valueOf is Java's built-in enum lookup and needs the exact constant name, for
			// example "WIFI_ONLY" rather than "WifiOnly". Java throws IllegalArgumentException for
			// an unknown name and NullPointerException for null.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lorg/dalsavex/sdk/dispatcher/DispatchMode;", __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DispatchMode']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lorg/dalsavex/sdk/dispatcher/DispatchMode;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode?[] Values ()
		{
			try {
				// Java's values() returns a new array of the constants in declaration order; it
				// takes no arguments, so the argument pointer is null.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lorg/dalsavex/sdk/dispatcher/DispatchMode;", null);
				// GetArray turns the Java array into a managed DispatchMode array and, with
				// TransferLocalRef, releases the array's local reference.
				return (global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode?[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode));
			} finally {
			}
		}
	}
}
