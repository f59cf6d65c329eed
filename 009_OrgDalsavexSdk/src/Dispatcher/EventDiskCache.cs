/*
 * Exposes a Java event-dispatch API to C# through JNI. EventDiskCache wraps a Java object that
 * stores lists of Event, reports whether it is empty, and hands them back. Dispatcher carries two
 * default constants, and IDispatcherInvoker wraps any Java object that implements the Dispatcher
 * interface. Managed calls look up a Java method by name and signature and invoke it on the peer
 * handle; the static n_ methods run the other way, letting Java reach a managed override through
 * the handler named in each Register attribute. Local references made for arguments are deleted
 * after the call, and returned local references are handed to the new wrapper with
 * TransferLocalRef.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Dispatcher {


	// Metadata.xml XPath class reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='EventDiskCache']"
	[global::Android.Runtime.Register ("org/matomo/sdk/dispatcher/EventDiskCache", DoNotGenerateAcw=true)]
	public class EventDiskCache : global::Java.Lang.Object {
		/// <summary>
		/// Shared per-type JNI table for EventDiskCache, keyed by its Java class name. Every
		/// constructor and method call below resolves its Java member through it, using the
		/// "name.signature" strings held in __id.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/matomo/sdk/dispatcher/EventDiskCache", typeof (EventDiskCache));

		/// <summary>
		/// Java class handle for this binding, taken from the shared table; `new` hides the base
		/// member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Points the base Java.Lang.Object machinery at this type's table, so inherited calls
		/// resolve against EventDiskCache's Java class and not the base class.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Tells the runtime which Java class this binding level stands for; paired with
		/// ThresholdType below.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Same handle as class_ref, so both report the one Java class.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Managed type the table was built for, which is EventDiskCache itself.
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java reference that already exists instead of creating a new object; transfer
		/// says whether this wrapper takes over that reference or only borrows it.
		/// </summary>
		protected EventDiskCache (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Creates a new Java EventDiskCache bound to the given tracker; the Register attribute
		/// ties it to the Java constructor with signature (Lorg/matomo/sdk/Tracker;)V.
		/// </summary>
		[Register (".ctor", "(Lorg/matomo/sdk/Tracker;)V", "")]
		public unsafe EventDiskCache (global::Org.Dalsavex.Sdk.Tracker? tracker) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Constructor signature: one Tracker parameter and a void return (V), as Java
			// constructors require.
			const string __id = "(Lorg/matomo/sdk/Tracker;)V";

			// A non-zero handle means a peer was already attached before this body ran, so a
			// second Java object must not be created.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// One argument slot for the tracker; a null tracker is sent as a zero handle,
				// which Java sees as null.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((tracker == null) ? IntPtr.Zero : ((global::Java.Lang.Object) tracker).Handle);
				// Passing the runtime type, not typeof(EventDiskCache), lets a managed subclass be
				// created as its own Java type instead of the base class.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// Takes over the local reference returned by the allocation, so this wrapper owns
				// the Java object from here on.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java constructor with the same signature and arguments used in the
				// start step; the two calls must stay paired and in this order.
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps the managed tracker alive until the Java call has finished, so its handle
				// cannot be released while Java is still reading it.
				GC.KeepAlive (tracker);
			}
		}

		/// <summary>
		/// Cached delegate that Java uses to call IsEmpty on a managed subclass. It stays null
		/// until the runtime first asks for GetIsEmptyHandler.
		/// </summary>
		static Delegate? cb_isEmpty;
		static Delegate GetIsEmptyHandler ()
		{
			// Built lazily and only once; later requests reuse the same delegate.
			if (cb_isEmpty is null)
				cb_isEmpty = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsEmpty);
			return cb_isEmpty;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static bool n_IsEmpty (IntPtr jnienv, IntPtr native__this)
		{
			// Finds or creates the managed wrapper for the Java object. DoNotTransfer leaves the
			// reference with the JNI caller, which still owns it.
			global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reads the virtual property, so a managed override answers Java's call.
			return __this.IsEmpty;
		}

		/// <summary>
		/// True when the Java cache holds no events, as reported by the Java isEmpty method.
		/// </summary>
		public virtual unsafe bool IsEmpty {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='EventDiskCache']/method[@name='isEmpty' and count(parameter)=0]"
			[Register ("isEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				// Name "isEmpty" plus JNI signature: no parameters, boolean (Z) return.
				const string __id = "isEmpty.()Z";
				try {
					// A virtual call, so a Java subclass's override of isEmpty is the one that
					// runs; null args because the method takes no parameters.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for Java calls into a managed Cache override, created on first request
		/// by GetCache_Ljava_util_List_Handler.
		/// </summary>
		static Delegate? cb_cache_Ljava_util_List_;
		static Delegate GetCache_Ljava_util_List_Handler ()
		{
			if (cb_cache_Ljava_util_List_ is null)
				cb_cache_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Cache_Ljava_util_List_);
			return cb_cache_Ljava_util_List_;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_Cache_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_toCache)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming java.util.List as a managed IList<Event> without taking
			// ownership, because the reference belongs to the caller.
			global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event>? toCache = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.FromJniHandle (native_toCache, JniHandleOwnership.DoNotTransfer)!;
			// Dispatches to the virtual Cache, so a managed subclass override receives the list.
			__this.Cache (toCache);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='EventDiskCache']/method[@name='cache' and count(parameter)=1 and parameter[1][@type='java.util.List']]"
		[Register ("cache", "(Ljava/util/List;)V", "GetCache_Ljava_util_List_Handler")]
		public virtual unsafe void Cache (global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event>? toCache)
		{
			// Example: "cache.(Ljava/util/List;)V" splits into the method name cache and a
			// signature with one java.util.List parameter and a void (V) return.
			const string __id = "cache.(Ljava/util/List;)V";
			// Converts the managed list to a new local JNI reference; that reference is owned here
			// and must be deleted after the call.
			IntPtr native_toCache = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.ToLocalJniHandle (toCache);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_toCache);
				// Virtual invocation so Java-side overrides of cache take effect.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Deleting in finally frees the local reference even if the Java call throws;
				// otherwise local references would build up across calls.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_toCache);
				// Keeps the managed list reachable until the native call has returned.
				GC.KeepAlive (toCache);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls into a managed Uncache override.
		/// </summary>
		static Delegate? cb_uncache;
		static Delegate GetUncacheHandler ()
		{
			if (cb_uncache is null)
				cb_uncache = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Uncache);
			return cb_uncache;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static IntPtr n_Uncache (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.EventDiskCache> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the managed result into a fresh local reference and returns it to Java,
			// which takes it as the return value.
			return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.ToLocalJniHandle (__this.Uncache ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='EventDiskCache']/method[@name='uncache' and count(parameter)=0]"
		[Register ("uncache", "()Ljava/util/List;", "GetUncacheHandler")]
		public virtual unsafe global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event> Uncache ()
		{
			// Signature "()Ljava/util/List;": no parameters, returns a java.util.List.
			const string __id = "uncache.()Ljava/util/List;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference to the managed list wrapper,
				// which then owns and releases it.
				return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
			}
		}

	}
}


namespace Org.Dalsavex.Sdk.Dispatcher {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='Dispatcher']"
	[global::Android.Runtime.Register ("org/matomo/sdk/dispatcher/Dispatcher", DoNotGenerateAcw=true)]
	public abstract class Dispatcher : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='Dispatcher']/field[@name='DEFAULT_CONNECTION_TIMEOUT']"
		[Register ("DEFAULT_CONNECTION_TIMEOUT")]
		public const int DefaultConnectionTimeout = (int) 5000;

		// Metadata.xml XPath field reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='Dispatcher']/field[@name='DEFAULT_DISPATCH_INTERVAL']"
		[Register ("DEFAULT_DISPATCH_INTERVAL")]
		public const long DefaultDispatchInterval = (long) 120000;

		/// <summary>
		/// The internal constructor stops code outside this assembly from deriving from or creating
		/// Dispatcher; outside code only reads its two constants.
		/// </summary>
		internal Dispatcher () : base ()
		{
		}
	}
}


namespace Org.Dalsavex.Sdk.Dispatcher {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/class[@name='DispatcherConsts']"
	[global::Android.Runtime.Register ("org/matomo/sdk/dispatcher/Dispatcher", DoNotGenerateAcw=true)]
	[global::System.Obsolete (@"Use the 'Dispatcher' type. This type will be removed in a future release.", error: true)]
	public abstract class DispatcherConsts : global::Org.Dalsavex.Sdk.Dispatcher.Dispatcher {
		/// <summary>
		/// The private constructor blocks creating and subclassing this type, and the Obsolete
		/// attribute set to error turns any use of it into a compile error that points to
		/// Dispatcher.
		/// </summary>
		DispatcherConsts () : base ()
		{
		}
	}
}


namespace Org.Dalsavex.Sdk.Dispatcher {

	// Metadata.xml XPath interface reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']"
	[global::Android.Runtime.Register ("org/matomo/sdk/dispatcher/Dispatcher", DoNotGenerateAcw=true)]
	internal class IDispatcherInvoker : global::Java.Lang.Object, global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher {
		/// <summary>
		/// Table for the Java Dispatcher interface, used here only to get the interface's class
		/// handle and the managed peer type.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/matomo/sdk/dispatcher/Dispatcher", typeof (IDispatcherInvoker));

		/// <summary>
		/// Global reference to the wrapped object's actual Java class, set in the constructor and
		/// released in Dispose. All method IDs below are looked up on this class, not on the
		/// interface.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Interface class handle; Validate uses it to check that a handle really implements
		/// Dispatcher.
		/// </summary>
		static IntPtr java_class_ref {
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
			// Reports the instance's own class, so the threshold matches the class the method IDs
			// come from.
			get { return class_ref; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Returns the managed IDispatcher for a Java handle, creating a wrapper if none exists;
		/// transfer controls who owns the handle afterwards.
		/// </summary>
		public static global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher? GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the constructor's base call, so a handle of the wrong type is rejected
		/// before the wrapper takes it. The exception message names the actual Java class and the
		/// expected interface.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!global::Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						global::Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "org.matomo.sdk.dispatcher.Dispatcher"));
			return handle;
		}

		/// <summary>
		/// Frees the global class reference once. Zeroing it makes a repeated Dispose skip the
		/// delete, and base.Dispose then releases the object handle itself.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				global::Android.Runtime.JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate checks the handle first, the base constructor then stores it, and only after
		/// that can the handle be used to fetch the object's class.
		/// </summary>
		public IDispatcherInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that would become invalid when the current
			// JNI frame ends.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			// Promoted to a global reference so the class handle stays valid for as long as this
			// wrapper lives.
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			// The local reference is no longer needed once the global one exists.
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate Java uses to read ConnectionTimeOut from a managed IDispatcher
		/// implementation, created on first request.
		/// </summary>
		static Delegate? cb_getConnectionTimeOut;
		static Delegate GetGetConnectionTimeOutHandler ()
		{
			if (cb_getConnectionTimeOut is null)
				cb_getConnectionTimeOut = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetConnectionTimeOut);
			return cb_getConnectionTimeOut;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static int n_GetConnectionTimeOut (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the Java caller to its managed IDispatcher without taking over the caller's
			// reference.
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ConnectionTimeOut;
		}

		/// <summary>
		/// Cached delegate for Java setting ConnectionTimeOut on a managed implementation; p0
		/// arrives as a JNI int.
		/// </summary>
		static Delegate? cb_setConnectionTimeOut_I;
		static Delegate GetSetConnectionTimeOut_IHandler ()
		{
			if (cb_setConnectionTimeOut_I is null)
				cb_setConnectionTimeOut_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetConnectionTimeOut_I);
			return cb_setConnectionTimeOut_I;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_SetConnectionTimeOut_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.ConnectionTimeOut = p0;
		}
#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the getter callback for DispatchGzipped; the cache field it fills is
		/// declared further down, which C# allows.
		/// </summary>
		static Delegate GetGetDispatchGzippedHandler ()
		{
			if (cb_getDispatchGzipped is null)
				cb_getDispatchGzipped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetDispatchGzipped);
			return cb_getDispatchGzipped;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static bool n_GetDispatchGzipped (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.DispatchGzipped;
		}

		/// <summary>
		/// Lazily builds the setter callback for DispatchGzipped, stored in
		/// cb_setDispatchGzipped_Z.
		/// </summary>
		static Delegate GetSetDispatchGzipped_ZHandler ()
		{
			if (cb_setDispatchGzipped_Z is null)
				cb_setDispatchGzipped_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetDispatchGzipped_Z);
			return cb_setDispatchGzipped_Z;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_SetDispatchGzipped_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.DispatchGzipped = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID caches. A zero value means not yet looked up, and IDs are stored
		/// per wrapper because they are resolved against this object's class_ref.
		/// </summary>
		IntPtr id_getConnectionTimeOut;
		IntPtr id_setConnectionTimeOut_I;
		/// <summary>
		/// Timeout read and written through the Java getConnectionTimeOut and setConnectionTimeOut
		/// methods; the signatures "()I" and "(I)V" carry it as a Java int.
		/// </summary>
		public unsafe int ConnectionTimeOut {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getConnectionTimeOut' and count(parameter)=0]"
			get {
				// Resolves the method ID on first use only; later reads reuse it.
				if (id_getConnectionTimeOut == IntPtr.Zero)
					id_getConnectionTimeOut = JNIEnv.GetMethodID (class_ref, "getConnectionTimeOut", "()I");
				return JNIEnv.CallIntMethod (((global::Java.Lang.Object) this).Handle, id_getConnectionTimeOut);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setConnectionTimeOut' and count(parameter)=1 and parameter[1][@type='int']]"
			set {
				if (id_setConnectionTimeOut_I == IntPtr.Zero)
					id_setConnectionTimeOut_I = JNIEnv.GetMethodID (class_ref, "setConnectionTimeOut", "(I)V");
				JValue* __args = stackalloc JValue [1];
				// Packs the int into the single JNI argument slot.
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setConnectionTimeOut_I, __args);
			}
		}

#pragma warning disable 0169
		static Delegate? cb_getDispatchGzipped;
#pragma warning restore 0169

#pragma warning disable 0169
		static Delegate? cb_setDispatchGzipped_Z;
#pragma warning restore 0169

		/// <summary>
		/// Method ID caches for the DispatchGzipped accessors, filled on first use.
		/// </summary>
		IntPtr id_getDispatchGzipped;
		IntPtr id_setDispatchGzipped_Z;
		/// <summary>
		/// Boolean setting carried through getDispatchGzipped "()Z" and setDispatchGzipped "(Z)V".
		/// </summary>
		public unsafe bool DispatchGzipped {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDispatchGzipped' and count(parameter)=0]"
			get {
				if (id_getDispatchGzipped == IntPtr.Zero)
					id_getDispatchGzipped = JNIEnv.GetMethodID (class_ref, "getDispatchGzipped", "()Z");
				return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_getDispatchGzipped);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDispatchGzipped' and count(parameter)=1 and parameter[1][@type='boolean']]"
			set {
				if (id_setDispatchGzipped_Z == IntPtr.Zero)
					id_setDispatchGzipped_Z = JNIEnv.GetMethodID (class_ref, "setDispatchGzipped", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				// Packs the bool into the single JNI argument slot.
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setDispatchGzipped_Z, __args);
			}
		}

		/// <summary>
		/// Cached delegate for Java reading DispatchInterval from a managed implementation; the
		/// value crosses JNI as a 64-bit long (J).
		/// </summary>
		static Delegate? cb_getDispatchInterval;
		static Delegate GetGetDispatchIntervalHandler ()
		{
			if (cb_getDispatchInterval is null)
				cb_getDispatchInterval = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetDispatchInterval);
			return cb_getDispatchInterval;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static long n_GetDispatchInterval (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.DispatchInterval;
		}

		/// <summary>
		/// Cached delegate for Java setting DispatchInterval on a managed implementation.
		/// </summary>
		static Delegate? cb_setDispatchInterval_J;
		static Delegate GetSetDispatchInterval_JHandler ()
		{
			if (cb_setDispatchInterval_J is null)
				cb_setDispatchInterval_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_SetDispatchInterval_J);
			return cb_setDispatchInterval_J;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_SetDispatchInterval_J (IntPtr jnienv, IntPtr native__this, long p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.DispatchInterval = p0;
		}

		IntPtr id_getDispatchInterval;
		IntPtr id_setDispatchInterval_J;
		/// <summary>
		/// Interval carried as a Java long through getDispatchInterval "()J" and
		/// setDispatchInterval "(J)V".
		/// </summary>
		public unsafe long DispatchInterval {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDispatchInterval' and count(parameter)=0]"
			get {
				if (id_getDispatchInterval == IntPtr.Zero)
					id_getDispatchInterval = JNIEnv.GetMethodID (class_ref, "getDispatchInterval", "()J");
				return JNIEnv.CallLongMethod (((global::Java.Lang.Object) this).Handle, id_getDispatchInterval);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDispatchInterval' and count(parameter)=1 and parameter[1][@type='long']]"
			set {
				if (id_setDispatchInterval_J == IntPtr.Zero)
					id_setDispatchInterval_J = JNIEnv.GetMethodID (class_ref, "setDispatchInterval", "(J)V");
				JValue* __args = stackalloc JValue [1];
				// Packs the 64-bit value into the single JNI argument slot.
				__args [0] = new JValue (value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setDispatchInterval_J, __args);
			}
		}

		static Delegate? cb_getDispatchMode;
		static Delegate GetGetDispatchModeHandler ()
		{
			if (cb_getDispatchMode is null)
				cb_getDispatchMode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDispatchMode);
			return cb_getDispatchMode;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static IntPtr n_GetDispatchMode (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Returns a fresh local reference to the Java object behind the managed DispatchMode.
			return JNIEnv.ToLocalJniHandle (__this.DispatchMode);
		}

		static Delegate? cb_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_;
		static Delegate GetSetDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_Handler ()
		{
			if (cb_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_ is null)
				cb_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_);
			return cb_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_SetDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming DispatchMode reference without taking it over, then passes it to
			// the managed setter.
			global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.DispatchMode = p0;
		}

		IntPtr id_getDispatchMode;
		IntPtr id_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_;
		/// <summary>
		/// DispatchMode is a Java object, so its getter and setter pass references rather than
		/// primitive values.
		/// </summary>
		public unsafe global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode DispatchMode {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDispatchMode' and count(parameter)=0]"
			get {
				if (id_getDispatchMode == IntPtr.Zero)
					id_getDispatchMode = JNIEnv.GetMethodID (class_ref, "getDispatchMode", "()Lorg/matomo/sdk/dispatcher/DispatchMode;");
				// The returned local reference is transferred to the DispatchMode wrapper, which
				// then owns it.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getDispatchMode), JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDispatchMode' and count(parameter)=1 and parameter[1][@type='org.matomo.sdk.dispatcher.DispatchMode']]"
			set {
				if (id_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_ == IntPtr.Zero)
					id_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_ = JNIEnv.GetMethodID (class_ref, "setDispatchMode", "(Lorg/matomo/sdk/dispatcher/DispatchMode;)V");
				JValue* __args = stackalloc JValue [1];
				// A null value is sent as a zero handle, which Java receives as null.
				__args [0] = new JValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setDispatchMode_Lorg_matomo_sdk_dispatcher_DispatchMode_, __args);
			}
		}

		/// <summary>
		/// Cached delegate for Java reading DryRunTarget; the managed list of Packet is converted
		/// to a new Java list reference.
		/// </summary>
		static Delegate? cb_getDryRunTarget;
		static Delegate GetGetDryRunTargetHandler ()
		{
			if (cb_getDryRunTarget is null)
				cb_getDryRunTarget = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDryRunTarget);
			return cb_getDryRunTarget;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static IntPtr n_GetDryRunTarget (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.ToLocalJniHandle (__this.DryRunTarget);
		}

		static Delegate? cb_setDryRunTarget_Ljava_util_List_;
		static Delegate GetSetDryRunTarget_Ljava_util_List_Handler ()
		{
			if (cb_setDryRunTarget_Ljava_util_List_ is null)
				cb_setDryRunTarget_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDryRunTarget_Ljava_util_List_);
			return cb_setDryRunTarget_Ljava_util_List_;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_SetDryRunTarget_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Java list as IList<Packet> without taking ownership before
			// assigning it.
			global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>? p0 = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.DryRunTarget = p0;
		}

		IntPtr id_getDryRunTarget;
		IntPtr id_setDryRunTarget_Ljava_util_List_;
		/// <summary>
		/// List of Packet carried as a java.util.List through getDryRunTarget and setDryRunTarget.
		/// </summary>
		public unsafe global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Packet> DryRunTarget {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDryRunTarget' and count(parameter)=0]"
			get {
				if (id_getDryRunTarget == IntPtr.Zero)
					id_getDryRunTarget = JNIEnv.GetMethodID (class_ref, "getDryRunTarget", "()Ljava/util/List;");
				// The returned local reference is transferred to the managed list wrapper.
				return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.FromJniHandle (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getDryRunTarget), JniHandleOwnership.TransferLocalRef)!;
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDryRunTarget' and count(parameter)=1 and parameter[1][@type='java.util.List']]"
			set {
				if (id_setDryRunTarget_Ljava_util_List_ == IntPtr.Zero)
					id_setDryRunTarget_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "setDryRunTarget", "(Ljava/util/List;)V");
				// The managed list is converted to a local reference owned here; it must be
				// deleted after the call.
				IntPtr native_value = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.ToLocalJniHandle (value);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_value);
				JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setDryRunTarget_Ljava_util_List_, __args);
				// Frees the local reference made for the argument once Java has returned.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Cached delegate for Java calls to Clear on a managed implementation.
		/// </summary>
		static Delegate? cb_clear;
		static Delegate GetClearHandler ()
		{
			if (cb_clear is null)
				cb_clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
			return cb_clear;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_Clear (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Clear ();
		}

		/// <summary>
		/// Method ID for clear "()V", resolved on first call.
		/// </summary>
		IntPtr id_clear;
		// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='clear' and count(parameter)=0]"
		public unsafe void Clear ()
		{
			if (id_clear == IntPtr.Zero)
				id_clear = JNIEnv.GetMethodID (class_ref, "clear", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_clear);
		}

		/// <summary>
		/// Cached delegate for Java calls to ForceDispatch; the managed bool result goes back as a
		/// JNI boolean.
		/// </summary>
		static Delegate? cb_forceDispatch;
		static Delegate GetForceDispatchHandler ()
		{
			if (cb_forceDispatch is null)
				cb_forceDispatch = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_ForceDispatch);
			return cb_forceDispatch;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static bool n_ForceDispatch (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.ForceDispatch ();
		}

		/// <summary>
		/// Method ID for forceDispatch "()Z", resolved on first call.
		/// </summary>
		IntPtr id_forceDispatch;
		// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='forceDispatch' and count(parameter)=0]"
		public unsafe bool ForceDispatch ()
		{
			if (id_forceDispatch == IntPtr.Zero)
				id_forceDispatch = JNIEnv.GetMethodID (class_ref, "forceDispatch", "()Z");
			// Returns the boolean that the Java forceDispatch returns.
			return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_forceDispatch);
		}

		/// <summary>
		/// Cached delegate for Java calls to ForceDispatchBlocking on a managed implementation.
		/// </summary>
		static Delegate? cb_forceDispatchBlocking;
		static Delegate GetForceDispatchBlockingHandler ()
		{
			if (cb_forceDispatchBlocking is null)
				cb_forceDispatchBlocking = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ForceDispatchBlocking);
			return cb_forceDispatchBlocking;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_ForceDispatchBlocking (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.ForceDispatchBlocking ();
		}

		/// <summary>
		/// Method ID for forceDispatchBlocking "()V", resolved on first call.
		/// </summary>
		IntPtr id_forceDispatchBlocking;
		// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='forceDispatchBlocking' and count(parameter)=0]"
		public unsafe void ForceDispatchBlocking ()
		{
			if (id_forceDispatchBlocking == IntPtr.Zero)
				id_forceDispatchBlocking = JNIEnv.GetMethodID (class_ref, "forceDispatchBlocking", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_forceDispatchBlocking);
		}

		/// <summary>
		/// Cached delegate for Java calls to Submit, which pass a TrackMe object reference.
		/// </summary>
		static Delegate? cb_submit_Lorg_matomo_sdk_TrackMe_;
		static Delegate GetSubmit_Lorg_matomo_sdk_TrackMe_Handler ()
		{
			if (cb_submit_Lorg_matomo_sdk_TrackMe_ is null)
				cb_submit_Lorg_matomo_sdk_TrackMe_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Submit_Lorg_matomo_sdk_TrackMe_);
			return cb_submit_Lorg_matomo_sdk_TrackMe_;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Match Java callback name from bindings.")]
		static void n_Submit_Lorg_matomo_sdk_TrackMe_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the TrackMe argument without taking over the caller's reference.
			global::Org.Dalsavex.Sdk.TrackMe? p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Submit (p0);
		}

		/// <summary>
		/// Method ID for submit "(Lorg/matomo/sdk/TrackMe;)V", resolved on first call.
		/// </summary>
		IntPtr id_submit_Lorg_matomo_sdk_TrackMe_;
		// Metadata.xml XPath method reference: path="/api/package[@name='org.matomo.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='submit' and count(parameter)=1 and parameter[1][@type='org.matomo.sdk.TrackMe']]"
		public unsafe void Submit (global::Org.Dalsavex.Sdk.TrackMe? p0)
		{
			if (id_submit_Lorg_matomo_sdk_TrackMe_ == IntPtr.Zero)
				id_submit_Lorg_matomo_sdk_TrackMe_ = JNIEnv.GetMethodID (class_ref, "submit", "(Lorg/matomo/sdk/TrackMe;)V");
			JValue* __args = stackalloc JValue [1];
			// A null TrackMe is passed to Java as a zero handle, which Java receives as null.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_submit_Lorg_matomo_sdk_TrackMe_, __args);
		}

	}
}
