/*
 * Exposes the Java Packet class to managed code: constructing a Packet creates the Java object,
 * and each property reads its value back through a virtual Java call. A packet is made either from
 * a target URL alone or from a URL, a JSON payload and an event count, and it reports those
 * together with a timestamp. Each getter also has a lazily created delegate and an n_ callback, so
 * that Java calls on a managed subclass reach the managed override.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Org.Json;
using System.Diagnostics;

namespace Org.Dalsavex.Sdk.Dispatcher {
	/// <java-name>
	/// org/dalsavex/sdk/dispatcher/Packet
	/// </java-name>
	[global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/Packet", DoNotGenerateAcw=true)]
	public class Packet : global::Java.Lang.Object {

		/// <summary>
		/// Resolves members by "name.descriptor" strings against the Java Packet class and creates
		/// instances of it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/Packet", typeof (Packet));

		/// <summary>
		/// Handle of the Java Packet class itself; this hides the base member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when wrapping an existing Java object; transfer states who owns javaReference.
		/// </summary>
		protected Packet (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe Packet (string targetURL) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so no second object is
			// created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Copies the managed string into a Java string; its local reference is freed in
			// finally even if construction throws.
			IntPtr native_targetURL = JNIEnv.NewString (targetURL);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_targetURL);
				// StartCreateInstance allocates the Java object for this object's runtime type,
				// SetHandle takes over its local reference, and FinishCreateInstance then runs the
				// Java constructor on it with the same arguments.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_targetURL);
			}
		}

		/// <summary>
		/// Same creation sequence as the one-argument constructor, with a JSON payload and an int
		/// count added to the descriptor.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Lorg/json/JSONObject;I)V", "")]
		public unsafe Packet (string targetURL, global::Org.Json.JSONObject JSONObject, int eventCount) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			IntPtr native_targetURL = JNIEnv.NewString (targetURL);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_targetURL);
				// A null JSON payload is passed as Java null.
				__args [1] = new JniArgumentValue (JSONObject == null ? IntPtr.Zero : ((global::Java.Lang.Object) JSONObject).Handle);
				__args [2] = new JniArgumentValue (eventCount);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Lorg/json/JSONObject;I)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Lorg/json/JSONObject;I)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_targetURL);
				// Keeps the JSON wrapper reachable until the call has returned, so its handle is
				// not released while Java is using it.
				global::System.GC.KeepAlive (JSONObject);
			}
		}

		/// <summary>
		/// Delegate for Java calls to getEventCount, filled by GetGetEventCountHandler on first
		/// use.
		/// </summary>
		static Delegate cb_getEventCount;
		/// <summary>
		/// Read from the Java object on every access; nothing is cached on the managed side.
		/// </summary>
		public virtual unsafe int EventCount {
			[global::Android.Runtime.Register ("getEventCount", "()I", "GetGetEventCountHandler")]
			get {
				const string __id = "getEventCount.()I";

				try {
					int __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate GetGetEventCountHandler ()
		{
			if (cb_getEventCount == null)
				cb_getEventCount = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetEventCount);
			return cb_getEventCount;
		}

		/// <summary>
		/// Java-to-managed path: finds the managed peer without taking ownership and returns its
		/// EventCount, which runs any override.
		/// </summary>
		static int n_GetEventCount (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.Packet __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Packet> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.EventCount;
		}

		static Delegate cb_getPostData;
		public virtual unsafe global::Org.Json.JSONObject PostData {
			[global::Android.Runtime.Register ("getPostData", "()Lorg/json/JSONObject;", "GetGetPostDataHandler")]
			get {
				const string __id = "getPostData.()Lorg/json/JSONObject;";

				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The returned local reference is handed to the wrapper, which then owns it.
					return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate GetGetPostDataHandler ()
		{
			if (cb_getPostData == null)
				cb_getPostData = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetPostData);
			return cb_getPostData;
		}

		static IntPtr n_GetPostData (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.Packet __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Packet> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.PostData);
		}

		static Delegate cb_getTargetURL;
		public virtual unsafe string TargetURL {
			[global::Android.Runtime.Register ("getTargetURL", "()Ljava/lang/String;", "GetGetTargetURLHandler")]
			get {
				const string __id = "getTargetURL.()Ljava/lang/String;";

				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// Converts the Java string to a managed string and releases the local
					// reference.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate GetGetTargetURLHandler ()
		{
			if (cb_getTargetURL == null)
				cb_getTargetURL = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetTargetURL);
			return cb_getTargetURL;
		}

		static IntPtr n_GetTargetURL (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.Packet __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Packet> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Java receives a new local string reference built from the managed value.
			return JNIEnv.NewString (__this.TargetURL);
		}

		static Delegate cb_getTimeStamp;
		/// <summary>
		/// Java long, so the 64-bit timestamp comes back unchanged.
		/// </summary>
		public virtual unsafe long TimeStamp {
			[global::Android.Runtime.Register ("getTimeStamp", "()J", "GetGetTimeStampHandler")]
			get {
				const string __id = "getTimeStamp.()J";

				try {
					long __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate GetGetTimeStampHandler ()
		{
			if (cb_getTimeStamp == null)
				cb_getTimeStamp = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetTimeStamp);
			return cb_getTimeStamp;
		}

		static long n_GetTimeStamp (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.Packet __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Packet> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return __this.TimeStamp;
		}
	}
}
