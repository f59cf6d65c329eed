/*
 * Wraps the Java class org.dalsavex.sdk.dispatcher.Event. Managed code builds one from a query
 * string, from a string-to-string map, or from a timestamp plus a query string. Each constructor
 * turns its arguments into JNI values, creates the Java object and then releases its temporary
 * references in a finally block. The EncodedQuery and TimeStamp getters call the Java getters, and
 * their n_ callbacks let Java read the values from a managed subclass that overrides them.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Net;
using Java.Util;
using Org.Dalsavex.Sdk.Dispatcher;
using System;
using System.Collections.Generic;
using Object = Java.Lang.Object;

namespace Org.Dalsavex.Sdk.Dispatcher
{
    // Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='Event']"
    [global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/Event", DoNotGenerateAcw=true)]
    public class Event : global::Java.Lang.Object
    {
		/// <summary>
		/// JNI lookup table shared by the constructors and getters. The signature strings must
		/// match the Java class exactly, or the lookup fails when the member is first used.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/Event", typeof (Event));

		/// <summary>
		/// Handle of the Java Event class object.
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
		/// Used by the runtime to wrap an existing Java Event; transfer says who owns the
		/// reference.
		/// </summary>
		protected Event (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Delegate for the getEncodedQuery callback, created once on first request.
		/// </summary>
		static Delegate cb_getEncodedQuery;
#pragma warning disable 0169
		static Delegate GetGetEncodedQueryHandler ()
		{
			if (cb_getEncodedQuery == null)
				cb_getEncodedQuery = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetEncodedQuery));
			return cb_getEncodedQuery;
		}

		/// <summary>
		/// Java-to-managed path for getEncodedQuery. It reads the possibly overridden managed
		/// property and hands the result back to Java as a new Java string reference.
		/// </summary>
		static IntPtr n_GetEncodedQuery (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Event> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.EncodedQuery);
		}
#pragma warning restore 0169

		public virtual unsafe string? EncodedQuery {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='Event']/method[@name='getEncodedQuery' and count(parameter)=0]"
			[Register ("getEncodedQuery", "()Ljava/lang/String;", "GetGetEncodedQueryHandler")]
			get {
				try {
					// GetString turns the returned Java string into a managed string and, with
					// TransferLocalRef, releases its local reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getEncodedQuery.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate for the getTimeStamp callback, created lazily like the one above.
		/// </summary>
		static Delegate cb_getTimeStamp;
#pragma warning disable 0169
		static Delegate GetGetTimeStampHandler ()
		{
			if (cb_getTimeStamp == null)
				cb_getTimeStamp = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_J (n_GetTimeStamp));
			return cb_getTimeStamp;
		}

		/// <summary>
		/// Java-to-managed path for getTimeStamp; the long crosses JNI as a 64-bit J value without
		/// conversion.
		/// </summary>
		static long n_GetTimeStamp (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Event> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.TimeStamp;
		}
#pragma warning restore 0169

		public virtual unsafe long TimeStamp {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='Event']/method[@name='getTimeStamp' and count(parameter)=0]"
			[Register ("getTimeStamp", "()J", "GetGetTimeStampHandler")]
			get {
				try {
					// The value is whatever the Java getter returns; no unit is applied on this
					// side.
					var __rm = _members.InstanceMethods.InvokeVirtualInt64Method ("getTimeStamp.()J", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='Event']/constructor[@name='Event' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe Event (string? query) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Already bound by a Java-side construction, so no second Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			// The query becomes a Java string local reference, deleted in finally once the
			// constructor has run or failed.
			IntPtr native_query = JNIEnv.NewString (query);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_query);
				// SetHandle sits between Start and Finish so the peer owns the new object before
				// the Java (String) constructor completes.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_query);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='Event']/constructor[@name='Event' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, java.lang.String&gt;']]"
		[Register (".ctor", "(Ljava/util/Map;)V", "")]
		public unsafe Event (global::System.Collections.Generic.IDictionary<string, string>? eventData) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same guard as the other constructors against binding a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			// Turns the dictionary into a Java Map local reference for the (Ljava/util/Map;)V
			// constructor; the finally block deletes that reference.
			IntPtr native_eventData = JavaDictionary<string, string>.ToLocalJniHandle (eventData);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_eventData);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/util/Map;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/util/Map;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_eventData);
				// Keeps eventData alive until the Java call has finished, because the Map handle
				// was made from it.
				global::System.GC.KeepAlive (eventData);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='Event']/constructor[@name='Event' and count(parameter)=2 and parameter[1][@type='long'] and parameter[2][@type='java.lang.String']]"
		[Register (".ctor", "(JLjava/lang/String;)V", "")]
		public unsafe Event (long timestamp, string? query) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Guard against an already bound peer, as in the other constructors.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_query = JNIEnv.NewString (query);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// Argument order must match (JLjava/lang/String;)V. For example, new Event(1000,
				// "a=b") puts 1000 in slot 0 and a handle to "a=b" in slot 1; swapping them would
				// break the call.
				__args [0] = new JniArgumentValue (timestamp);
				__args [1] = new JniArgumentValue (native_query);
				var __r = _members.InstanceMethods.StartCreateInstance ("(JLjava/lang/String;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(JLjava/lang/String;)V", this, __args);
			} finally {
				// Only the string needs releasing, since the long is passed by value.
				JNIEnv.DeleteLocalRef (native_query);
			}
		}

	}
}
