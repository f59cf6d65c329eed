/*
 * Lets managed code create a Java dispatcher object, read and change its settings, and call its
 * clear, dispatch and submit methods through JNI. Each property and method has two halves. The
 * public managed member looks up the Java method by name and signature in the shared `_members`
 * table and invokes it on the Java peer. A static `n_` callback, with a cached delegate, lets a
 * Java-side call reach a managed override. Object arguments cross as JNI handles, with null sent
 * as `IntPtr.Zero`, and stay alive through `GC.KeepAlive` until the call returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Dispatcher;

/// <summary>
/// Binds this managed type to the Java class at the registered path; with `DoNotGenerateAcw` set,
/// that Java class must already exist rather than being produced from this type.
/// </summary>
[global::Android.Runtime.Register ("org/dalsavex/sdk/dispatcher/DefaultDispatcher", DoNotGenerateAcw=true)]
public class DefaultDispatcher : global::Java.Lang.Object, global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher {

	/// <summary>
	/// Raw JNI class handle taken from the shared peer type; it is the same handle `ThresholdClass`
	/// returns.
	/// </summary>
	internal static IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is a given that the trimmer would not be able to figure out managed MCW proxy types.")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		// Hands the runtime the per-class table that every member below uses to resolve and invoke
		// Java methods.
		get { return _members; }
	}

	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
	protected override IntPtr ThresholdClass {
		// `ThresholdClass` and `ThresholdType` both point at this class, so the runtime compares
		// an instance's real type with `DefaultDispatcher` when it decides how to reach the Java
		// methods.
		get { return _members.JniPeerType.PeerReference.Handle; }
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is a given that the trimmer would not be able to figure out managed MCW proxy types.")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
	protected override global::System.Type ThresholdType {
		get { return _members.ManagedPeerType; }
	}

	/// <summary>
	/// Wraps a Java object that already exists; `transfer` states whether this wrapper takes over
	/// the given reference. `GetObject` uses this path when a Java handle crosses into managed
	/// code.
	/// </summary>
	protected DefaultDispatcher (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	static IntPtr id_ctor_Lorg_dalsavex_sdk_dispatcher_EventCache_Lorg_dalsavex_sdk_tools_Connectivity_Lorg_dalsavex_sdk_dispatcher_PacketFactory_Lorg_dalsavex_sdk_dispatcher_PacketSender_;
	/// <summary>Creates a new instance of DefaultDispatcher.</summary>
	/// <param name="eventCache">The event cache.</param>
	/// <param name="connectivity">The connectivity technician.</param>
	/// <param name="packetFactory">The PacketFactory used to retrieve a Query String representation for TrackMe instances.</param>
	/// <param name="packetSender">The PacketSender which dispatches Packets.</param>
	[Register (".ctor", "(Lorg/dalsavex/sdk/dispatcher/EventCache;Lorg/dalsavex/sdk/tools/Connectivity;Lorg/dalsavex/sdk/dispatcher/PacketFactory;Lorg/dalsavex/sdk/dispatcher/PacketSender;)V", "")]
	public unsafe DefaultDispatcher (global::Org.Dalsavex.Sdk.Dispatcher.EventCache? eventCache, global::Org.Dalsavex.Sdk.Tools.Connectivity? connectivity, global::Org.Dalsavex.Sdk.Dispatcher.PacketFactory? packetFactory, global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender? packetSender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// The base was given `IntPtr.Zero`, so `Handle` is normally zero here; if it is already
		// set, a Java object is bound and a second one must not be created.
		if (Handle != IntPtr.Zero)
			return;

		try {
			// Four stack slots, one per constructor parameter in signature order; a null argument
			// becomes `IntPtr.Zero`, which Java sees as null.
			JniArgumentValue* __args = stackalloc JniArgumentValue [4];
			__args [0] = new JniArgumentValue ((eventCache == null) ? IntPtr.Zero : ((global::Java.Lang.Object) eventCache).Handle);
			__args [1] = new JniArgumentValue ((connectivity == null) ? IntPtr.Zero : ((global::Java.Lang.Object) connectivity).Handle);
			__args [2] = new JniArgumentValue ((packetFactory == null) ? IntPtr.Zero : ((global::Java.Lang.Object) packetFactory).Handle);
			__args [3] = new JniArgumentValue ((packetSender == null) ? IntPtr.Zero : ((global::Java.Lang.Object) packetSender).Handle);
			// The object is allocated for this signature and the runtime type, and `SetHandle`
			// binds the returned local reference to this wrapper before `FinishCreateInstance`
			// runs the Java constructor with the same arguments.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/dalsavex/sdk/dispatcher/EventCache;Lorg/dalsavex/sdk/tools/Connectivity;Lorg/dalsavex/sdk/dispatcher/PacketFactory;Lorg/dalsavex/sdk/dispatcher/PacketSender;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lorg/dalsavex/sdk/dispatcher/EventCache;Lorg/dalsavex/sdk/tools/Connectivity;Lorg/dalsavex/sdk/dispatcher/PacketFactory;Lorg/dalsavex/sdk/dispatcher/PacketSender;)V", this, __args);
		} finally {
			// Keeps the four managed wrappers reachable until the Java constructor has returned,
			// so the raw handles copied into `__args` stay valid during the call.
			global::System.GC.KeepAlive (eventCache);
			global::System.GC.KeepAlive (connectivity);
			global::System.GC.KeepAlive (packetFactory);
			global::System.GC.KeepAlive (packetSender);
		}
	}

	/// <summary>
	/// Cached delegate for the Java-to-managed getter; it is built on the first request through the
	/// handler named in the `Register` attribute and reused after that.
	/// </summary>
	static Delegate? cb_getConnectionTimeOut;
#pragma warning disable 0169
	/// <summary>
	/// Creates the delegate only when the field is still null, so later requests return the same
	/// instance.
	/// </summary>
	static Delegate GetGetConnectionTimeOutHandler ()
	{
		if (cb_getConnectionTimeOut is null)
			cb_getConnectionTimeOut = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetConnectionTimeOut);
		return cb_getConnectionTimeOut;
	}

	/// <summary>
	/// Entry point when Java calls the getter. It finds the managed peer for `native__this` without
	/// taking over that reference, then reads the virtual property, so a subclass override runs.
	/// </summary>
	static int n_GetConnectionTimeOut (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.ConnectionTimeOut;
	}
#pragma warning restore 0169

	static Delegate? cb_setConnectionTimeOut_I;
#pragma warning disable 0169
	static Delegate GetSetConnectionTimeOut_IHandler ()
	{
		if (cb_setConnectionTimeOut_I is null)
			cb_setConnectionTimeOut_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetConnectionTimeOut_I);
		return cb_setConnectionTimeOut_I;
	}

	/// <summary>
	/// Entry point when Java calls the setter; the JNI `int` arrives as `timeOut` and is assigned
	/// through the virtual property.
	/// </summary>
	static void n_SetConnectionTimeOut_I (IntPtr jnienv, IntPtr native__this, int timeOut)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		__this.ConnectionTimeOut = timeOut;
	}
#pragma warning restore 0169

	/// <summary>
	/// Connection timeout held by the Java object; `DefaultConnectionTimeout` below gives 5000,
	/// which is 5 seconds in the documented milliseconds.
	/// </summary>
	public virtual unsafe int ConnectionTimeOut {
		[Register ("getConnectionTimeOut", "()I", "GetGetConnectionTimeOutHandler")]
		get {
			// The id is the Java method name, a dot and its JNI signature; `_members` resolves the
			// method from this string.
			const string __id = "getConnectionTimeOut.()I";
			try {
				// No argument block is needed for a getter, so `null` is passed.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			} finally {
			}
		}

		[Register ("setConnectionTimeOut", "(I)V", "GetSetConnectionTimeOut_IHandler")]
		set {
			const string __id = "setConnectionTimeOut.(I)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The single `int` is packed as a JNI `jint` argument.
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
	}

	static Delegate? cb_getDispatchGzipped;
#pragma warning disable 0169
	static Delegate GetGetDispatchGzippedHandler ()
	{
		if (cb_getDispatchGzipped is null)
			cb_getDispatchGzipped = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_GetDispatchGzipped);
		return cb_getDispatchGzipped;
	}

	/// <summary>
	/// JNI `Z` maps directly to `bool`, so the value is returned with no conversion.
	/// </summary>
	static bool n_GetDispatchGzipped (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.DispatchGzipped;
	}
#pragma warning restore 0169

	static Delegate? cb_setDispatchGzipped_Z;
#pragma warning disable 0169
	static Delegate GetSetDispatchGzipped_ZHandler ()
	{
		if (cb_setDispatchGzipped_Z is null)
			cb_setDispatchGzipped_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetDispatchGzipped_Z);
		return cb_setDispatchGzipped_Z;
	}

	static void n_SetDispatchGzipped_Z (IntPtr jnienv, IntPtr native__this, bool dispatchGzipped)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		__this.DispatchGzipped = dispatchGzipped;
	}
#pragma warning restore 0169

	/// <summary>
	/// Boolean flag stored on the Java object and read and written only through its Java getter and
	/// setter.
	/// </summary>
	public virtual unsafe bool DispatchGzipped {
		[Register ("getDispatchGzipped", "()Z", "GetGetDispatchGzippedHandler")]
		get {
			const string __id = "getDispatchGzipped.()Z";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			} finally {
			}
		}

		[Register ("setDispatchGzipped", "(Z)V", "GetSetDispatchGzipped_ZHandler")]
		set {
			const string __id = "setDispatchGzipped.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
	}

	static Delegate? cb_getDispatchInterval;
#pragma warning disable 0169
	static Delegate GetGetDispatchIntervalHandler ()
	{
		if (cb_getDispatchInterval is null)
			cb_getDispatchInterval = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_J) n_GetDispatchInterval);
		return cb_getDispatchInterval;
	}

	/// <summary>
	/// JNI `J` maps to `long`, matching the 64-bit Java field type.
	/// </summary>
	static long n_GetDispatchInterval (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.DispatchInterval;
	}
#pragma warning restore 0169

	static Delegate? cb_setDispatchInterval_J;
#pragma warning disable 0169
	static Delegate GetSetDispatchInterval_JHandler ()
	{
		if (cb_setDispatchInterval_J is null)
			cb_setDispatchInterval_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_SetDispatchInterval_J);
		return cb_setDispatchInterval_J;
	}

	static void n_SetDispatchInterval_J (IntPtr jnienv, IntPtr native__this, long dispatchInterval)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		__this.DispatchInterval = dispatchInterval;
	}
#pragma warning restore 0169

	/// <summary>
	/// Interval held by the Java object as a `long`; the default of 120000 in milliseconds is 120
	/// seconds, or 2 minutes.
	/// </summary>
	public virtual unsafe long DispatchInterval {
		[Register ("getDispatchInterval", "()J", "GetGetDispatchIntervalHandler")]
		get {
			const string __id = "getDispatchInterval.()J";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
				return __rm;
			} finally {
			}
		}

		[Register ("setDispatchInterval", "(J)V", "GetSetDispatchInterval_JHandler")]
		set {
			const string __id = "setDispatchInterval.(J)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
			}
		}
	}

	static Delegate? cb_getDispatchMode;
#pragma warning disable 0169
	static Delegate GetGetDispatchModeHandler ()
	{
		if (cb_getDispatchMode is null)
			cb_getDispatchMode = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDispatchMode);
		return cb_getDispatchMode;
	}

	static IntPtr n_GetDispatchMode (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// The managed `DispatchMode` is turned into a new local reference that the Java caller
		// receives.
		return JNIEnv.ToLocalJniHandle (__this.DispatchMode);
	}
#pragma warning restore 0169

	static Delegate? cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_;
#pragma warning disable 0169
	static Delegate GetSetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_Handler ()
	{
		if (cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_ is null)
			cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_);
		return cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_;
	}

	static void n_SetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dispatchMode)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// `DoNotTransfer` leaves the incoming reference owned by the Java caller. No `!` is
		// applied here, so `dispatchMode` may be null and is assigned as is.
		var dispatchMode = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (native_dispatchMode, JniHandleOwnership.DoNotTransfer);
		__this.DispatchMode = dispatchMode;
	}
#pragma warning restore 0169

	public virtual unsafe global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode? DispatchMode {
		[Register ("getDispatchMode", "()Lorg/dalsavex/sdk/dispatcher/DispatchMode;", "GetGetDispatchModeHandler")]
		get {
			const string __id = "getDispatchMode.()Lorg/dalsavex/sdk/dispatcher/DispatchMode;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// `TransferLocalRef` hands the returned local reference to the wrapper, which
				// releases it, so no separate delete is needed here.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DispatchMode> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		[Register ("setDispatchMode", "(Lorg/dalsavex/sdk/dispatcher/DispatchMode;)V", "GetSetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_Handler")]
		set {
			const string __id = "setDispatchMode.(Lorg/dalsavex/sdk/dispatcher/DispatchMode;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null mode is sent as `IntPtr.Zero`; `KeepAlive` below keeps `value` reachable
				// until the Java setter returns.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (value);
			}
		}
	}

	static Delegate? cb_getDryRunTarget;
#pragma warning disable 0169
	static Delegate GetGetDryRunTargetHandler ()
	{
		if (cb_getDryRunTarget is null)
			cb_getDryRunTarget = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetDryRunTarget);
		return cb_getDryRunTarget;
	}

	static IntPtr n_GetDryRunTarget (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Converts the managed list of `Packet` into a Java list local reference for the Java
		// caller.
		return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.ToLocalJniHandle (__this.DryRunTarget);
	}
#pragma warning restore 0169

	static Delegate? cb_setDryRunTarget_Ljava_util_List_;
#pragma warning disable 0169
	static Delegate GetSetDryRunTarget_Ljava_util_List_Handler ()
	{
		if (cb_setDryRunTarget_Ljava_util_List_ is null)
			cb_setDryRunTarget_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetDryRunTarget_Ljava_util_List_);
		return cb_setDryRunTarget_Ljava_util_List_;
	}

	static void n_SetDryRunTarget_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dryRunTarget)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		// Wraps the incoming Java list as an `IList<Packet>` without taking ownership of
		// `native_dryRunTarget`.
		var dryRunTarget = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.FromJniHandle (native_dryRunTarget, JniHandleOwnership.DoNotTransfer);
		__this.DryRunTarget = dryRunTarget;
	}
#pragma warning restore 0169

	/// <summary>
	/// List of `Packet` exposed as a managed `IList` that wraps the Java `java.util.List`; it may
	/// be null.
	/// </summary>
	public virtual unsafe global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>? DryRunTarget {
		[Register ("getDryRunTarget", "()Ljava/util/List;", "GetGetDryRunTargetHandler")]
		get {
			const string __id = "getDryRunTarget.()Ljava/util/List;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The returned list reference is transferred to the wrapper, as with the other
				// object getters.
				return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		[Register ("setDryRunTarget", "(Ljava/util/List;)V", "GetSetDryRunTarget_Ljava_util_List_Handler")]
		set {
			const string __id = "setDryRunTarget.(Ljava/util/List;)V";
			// Unlike the other setters, the conversion makes a local reference that this method
			// owns. It is created before the `try` so the `finally` can delete it once the Java
			// call has used it.
			var native_value = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.ToLocalJniHandle (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_value);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Releases the local reference from the conversion above; without this, each set
				// would use up a slot in the JNI local reference table until the thread returns to
				// Java.
				JNIEnv.DeleteLocalRef (native_value);
				global::System.GC.KeepAlive (value);
			}
		}
	}

	static Delegate? cb_clear;
#pragma warning disable 0169
	static Delegate GetClearHandler ()
	{
		if (cb_clear is null)
			cb_clear = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Clear);
		return cb_clear;
	}

	/// <summary>
	/// Java-side calls to `clear` are routed to the virtual `Clear` of the managed peer.
	/// </summary>
	static void n_Clear (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		__this.Clear ();
	}
#pragma warning restore 0169

	/// <summary>
	/// Calls Java `clear` with no arguments and no result.
	/// </summary>
	[Register ("clear", "()V", "GetClearHandler")]
	public virtual unsafe void Clear ()
	{
		const string __id = "clear.()V";
		try {
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		} finally {
		}
	}

	static Delegate? cb_forceDispatch;
#pragma warning disable 0169
	static Delegate GetForceDispatchHandler ()
	{
		if (cb_forceDispatch is null)
			cb_forceDispatch = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_ForceDispatch);
		return cb_forceDispatch;
	}

	/// <summary>
	/// Returns the `bool` from the managed `ForceDispatch`, which may be a subclass override.
	/// </summary>
	static bool n_ForceDispatch (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		return __this.ForceDispatch ();
	}
#pragma warning restore 0169

	/// <summary>
	/// Returns whatever `boolean` the Java `forceDispatch` produces, with no managed processing.
	/// </summary>
	[Register ("forceDispatch", "()Z", "GetForceDispatchHandler")]
	public virtual unsafe bool ForceDispatch ()
	{
		const string __id = "forceDispatch.()Z";
		try {
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			return __rm;
		} finally {
		}
	}

	static Delegate? cb_forceDispatchBlocking;
#pragma warning disable 0169
	static Delegate GetForceDispatchBlockingHandler ()
	{
		if (cb_forceDispatchBlocking is null)
			cb_forceDispatchBlocking = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ForceDispatchBlocking);
		return cb_forceDispatchBlocking;
	}

	static void n_ForceDispatchBlocking (IntPtr jnienv, IntPtr native__this)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		__this.ForceDispatchBlocking ();
	}
#pragma warning restore 0169

	/// <summary>
	/// Invokes Java `forceDispatchBlocking` on the calling thread and returns only when that Java
	/// method returns.
	/// </summary>
	[Register ("forceDispatchBlocking", "()V", "GetForceDispatchBlockingHandler")]
	public virtual unsafe void ForceDispatchBlocking ()
	{
		const string __id = "forceDispatchBlocking.()V";
		try {
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		} finally {
		}
	}

	static Delegate? cb_submit_Lorg_dalsavex_sdk_TrackMe_;
#pragma warning disable 0169
	static Delegate GetSubmit_Lorg_dalsavex_sdk_TrackMe_Handler ()
	{
		if (cb_submit_Lorg_dalsavex_sdk_TrackMe_ is null)
			cb_submit_Lorg_dalsavex_sdk_TrackMe_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_Submit_Lorg_dalsavex_sdk_TrackMe_);
		return cb_submit_Lorg_dalsavex_sdk_TrackMe_;
	}

	/// <summary>
	/// Wraps the incoming `TrackMe` handle and applies `!` to the result before passing it to the
	/// virtual `Submit`.
	/// </summary>
	static void n_Submit_Lorg_dalsavex_sdk_TrackMe_ (IntPtr jnienv, IntPtr native__this, IntPtr native_trackMe)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcher> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		var trackMe = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (native_trackMe, JniHandleOwnership.DoNotTransfer)!;
		__this.Submit (trackMe);
	}
#pragma warning restore 0169

	/// <summary>
	/// Passes one `TrackMe` to the Java `submit`; a null argument is sent as Java null.
	/// </summary>
	[Register ("submit", "(Lorg/dalsavex/sdk/TrackMe;)V", "GetSubmit_Lorg_dalsavex_sdk_TrackMe_Handler")]
	public virtual unsafe void Submit (global::Org.Dalsavex.Sdk.TrackMe? trackMe)
	{
		const string __id = "submit.(Lorg/dalsavex/sdk/TrackMe;)V";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((trackMe == null) ? IntPtr.Zero : ((global::Java.Lang.Object) trackMe).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		} finally {
			// Keeps `trackMe` reachable until the Java call has finished with its handle.
			global::System.GC.KeepAlive (trackMe);
		}
	}

	/// <summary>
	/// Per-class lookup table tied to the Java class name and this managed type. It is static and
	/// readonly, so all instances share it, and every member above resolves its Java method through
	/// it.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/DefaultDispatcher", typeof (DefaultDispatcher));

	/// <summary>
	/// Java static final fields exposed as C# constants; as `const` values, they are copied into
	/// calling code when that code is compiled.
	/// </summary>
	public static class InterfaceConsts {

		/// <summary>
		/// <para>Default connection timeout in milli seconds.</para>
		/// </summary>
		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultDispatcher']/field[@name='DEFAULT_CONNECTION_TIMEOUT']"
		[Register ("DEFAULT_CONNECTION_TIMEOUT")]
		public const int DefaultConnectionTimeout = (int) 5000;

		/// <summary>
		/// <para>Default dispatch interval in milli seconds.</para>
		/// </summary>
		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultDispatcher']/field[@name='DEFAULT_DISPATCH_INTERVAL']"
		[Register ("DEFAULT_DISPATCH_INTERVAL")]
		public const long DefaultDispatchInterval = (long) 120000;
	}
}
