/*
 * Wraps the Java class org.dalsavex.sdk.dispatcher.EventCache, which is constructed around an
 * EventDiskCache. Managed code can use it to add Events, test whether it is empty, clear it, drain
 * its events into a list, requeue a list of events and pass an online flag to updateState. Each
 * public method forwards to the Java method of the same name through _members. List arguments
 * become Java List local references, which are deleted after the call while the managed list is
 * kept alive. Every virtual method also has a cached delegate and a static n_ callback so that
 * Java calls on a managed subclass reach its overrides.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Util;
using Org.Dalsavex.Sdk.Dispatcher;
using System;
using System.Collections.Generic;
using Object = Java.Lang.Object;

namespace Org.Dalsavex.Sdk.Dispatcher
{
    // Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']"
    [global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/EventCache", DoNotGenerateAcw=true)]
    public class EventCache : global::Java.Lang.Object
    {
		/// <summary>
		/// JNI lookup table for EventCache; every call below finds its Java method here by name and
		/// signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/EventCache", typeof (EventCache));

		/// <summary>
		/// Handle of the Java EventCache class object.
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
		/// Used by the runtime to wrap an existing Java EventCache.
		/// </summary>
		protected EventCache (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Delegate for the isEmpty callback, built on first request.
		/// </summary>
		static Delegate cb_isEmpty;
#pragma warning disable 0169
		static Delegate GetIsEmptyHandler ()
		{
			if (cb_isEmpty == null)
				cb_isEmpty = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsEmpty));
			return cb_isEmpty;
		}

		/// <summary>
		/// Java calling isEmpty on a managed subclass lands here and reads the overridable IsEmpty
		/// property.
		/// </summary>
		static bool n_IsEmpty (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsEmpty;
		}
#pragma warning restore 0169

		public virtual unsafe bool IsEmpty {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/method[@name='isEmpty' and count(parameter)=0]"
			[Register ("isEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				try {
					// Each read of IsEmpty is a new JNI call, so two reads can differ if events
					// are added or drained in between.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isEmpty.()Z", this, null);
					return __rm;
				} finally {
				}
			}
		}

		/// <summary>
		/// Delegate for the add callback, built once and reused.
		/// </summary>
		static Delegate cb_add_Lorg_dalsavex_sdk_dispatcher_Event_;
#pragma warning disable 0169
		static Delegate GetAdd_Lorg_dalsavex_sdk_dispatcher_Event_Handler ()
		{
			if (cb_add_Lorg_dalsavex_sdk_dispatcher_Event_ == null)
				cb_add_Lorg_dalsavex_sdk_dispatcher_Event_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Add_Lorg_dalsavex_sdk_dispatcher_Event_));
			return cb_add_Lorg_dalsavex_sdk_dispatcher_Event_;
		}

		/// <summary>
		/// Wraps both handles without taking over Java's references and passes the event to the
		/// virtual Add.
		/// </summary>
		static void n_Add_Lorg_dalsavex_sdk_dispatcher_Event_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var e = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Event>(native_e, JniHandleOwnership.DoNotTransfer)!;
			__this.Add (e);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/method[@name='add' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.dispatcher.Event']]"
		[Register ("add", "(Lorg/dalsavex/sdk/dispatcher/Event;)V", "GetAdd_Lorg_dalsavex_sdk_dispatcher_Event_Handler")]
		public virtual unsafe void Add (global::Org.Dalsavex.Sdk.Dispatcher.Event e)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null event is passed to Java as a null reference; nothing on the managed side
				// rejects it.
				__args [0] = new JniArgumentValue ((e == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)e).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("add.(Lorg/dalsavex/sdk/dispatcher/Event;)V", this, __args);
			} finally {
				// Keeps the event's peer alive until Java has finished with its handle.
				global::System.GC.KeepAlive (e);
			}
		}

		/// <summary>
		/// Delegate for the clear callback.
		/// </summary>
		static Delegate cb_clear;
#pragma warning disable 0169
		static Delegate GetClearHandler ()
		{
			if (cb_clear == null)
				cb_clear = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_Clear));
			return cb_clear;
		}

		/// <summary>
		/// Java calling clear on a managed subclass is routed to the virtual Clear.
		/// </summary>
		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Clear ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "GetClearHandler")]
		public virtual unsafe void Clear ()
		{
			try {
				// clear takes no arguments, so the argument pointer is null.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("clear.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Delegate for the drainTo callback, created lazily.
		/// </summary>
		static Delegate cb_drainTo_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetDrainTo_Ljava_util_List_Handler ()
		{
			if (cb_drainTo_Ljava_util_List_ == null)
				cb_drainTo_Ljava_util_List_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_DrainTo_Ljava_util_List_));
			return cb_drainTo_Ljava_util_List_;
		}

		/// <summary>
		/// The Java list passed in is exposed to the managed override as a JavaList&lt;Event&gt;
		/// over the same handle, without taking ownership of the caller's reference.
		/// </summary>
		static void n_DrainTo_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_drainedEvents)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var drainedEvents = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.FromJniHandle (native_drainedEvents, JniHandleOwnership.DoNotTransfer)!;
			__this.DrainTo (drainedEvents);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/method[@name='drainTo' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;org.dalsavex.sdk.dispatcher.Event&gt;']]"
		[Register ("drainTo", "(Ljava/util/List;)V", "GetDrainTo_Ljava_util_List_Handler")]
		public virtual unsafe void DrainTo (global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event> drainedEvents)
		{
			// Turns drainedEvents into a Java List local reference for drainTo. The finally block
			// deletes that reference and keeps the managed list reachable until the call has
			// returned.
			IntPtr native_drainedEvents = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.ToLocalJniHandle (drainedEvents);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_drainedEvents);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("drainTo.(Ljava/util/List;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_drainedEvents);
				global::System.GC.KeepAlive (drainedEvents);
			}
		}

		/// <summary>
		/// Delegate for the requeue callback, created lazily.
		/// </summary>
		static Delegate cb_requeue_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetRequeue_Ljava_util_List_Handler ()
		{
			if (cb_requeue_Ljava_util_List_ == null)
				cb_requeue_Ljava_util_List_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_V (n_Requeue_Ljava_util_List_));
			return cb_requeue_Ljava_util_List_;
		}

		/// <summary>
		/// Mirrors the drainTo callback: the Java list is wrapped without ownership and handed to
		/// the virtual Requeue.
		/// </summary>
		static void n_Requeue_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_events)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var events = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.FromJniHandle (native_events, JniHandleOwnership.DoNotTransfer)!;
			__this.Requeue (events);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/method[@name='requeue' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;org.dalsavex.sdk.dispatcher.Event&gt;']]"
		[Register ("requeue", "(Ljava/util/List;)V", "GetRequeue_Ljava_util_List_Handler")]
		public virtual unsafe void Requeue (global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event> events)
		{
			// Same conversion and cleanup as DrainTo, applied to the events passed for requeueing.
			IntPtr native_events = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.ToLocalJniHandle (events);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_events);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("requeue.(Ljava/util/List;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_events);
				global::System.GC.KeepAlive (events);
			}
		}

		/// <summary>
		/// Delegate for the updateState callback, built once.
		/// </summary>
		static Delegate cb_updateState_Z;
#pragma warning disable 0169
		static Delegate GetUpdateState_ZHandler ()
		{
			if (cb_updateState_Z == null)
				cb_updateState_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_Z (n_UpdateState_Z));
			return cb_updateState_Z;
		}

		/// <summary>
		/// Java calling updateState on a managed subclass comes here; the override's boolean goes
		/// back to Java unchanged.
		/// </summary>
		static bool n_UpdateState_Z (IntPtr jnienv, IntPtr native__this, bool online)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.UpdateState (online);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/method[@name='updateState' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("updateState", "(Z)Z", "GetUpdateState_ZHandler")]
		public virtual unsafe bool UpdateState (bool online)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// online crosses as a JNI boolean, and the Java method's boolean result is
				// returned as is.
				__args [0] = new JniArgumentValue (online);
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("updateState.(Z)Z", this, __args);
				return __rm;
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='EventCache']/constructor[@name='EventCache' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.dispatcher.EventDiskCache']]"
		[Register (".ctor", "(Lorg/dalsavex/sdk/dispatcher/EventDiskCache;)V", "")]
		public unsafe EventCache (global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache? cache) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when a Java-side construction has already bound this peer, so no
			// second Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null cache is passed as a Java null. The signature names EventDiskCache, so
				// only that Java type or null fits here.
				__args [0] = new JniArgumentValue ((cache == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)cache).Handle);
				// Start, SetHandle and Finish stay in this order so the peer owns the object
				// before the Java constructor completes; GetType() picks a managed subclass's own
				// Java type.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/dalsavex/sdk/dispatcher/EventDiskCache;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lorg/dalsavex/sdk/dispatcher/EventDiskCache;)V", this, __args);
			} finally {
				// Keeps the cache's peer alive until the Java constructor has used its handle.
				global::System.GC.KeepAlive (cache);
			}
		}

	}
}
