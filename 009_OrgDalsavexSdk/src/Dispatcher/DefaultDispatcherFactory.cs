/*
 * Lets managed code create the Java dispatcher factory and call its `build` method, which takes a
 * `Tracker` and returns an `IDispatcher`. A managed call to `Build` sends the tracker handle to
 * Java and wraps the returned object. A Java call to `build` on a managed subclass enters through
 * the static callback, which calls the managed override and returns the result as a new local
 * reference. All member calls resolve through the static `_members` table.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Dispatcher;

/// <summary>A Dispatcher Factory that will construct a DefaultDispatcher.</summary>
[global::Android.Runtime.Register ("org/dalsavex/sdk/dispatcher/DefaultDispatcherFactory", DoNotGenerateAcw=true)]
public class DefaultDispatcherFactory : global::Java.Lang.Object, global::Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactory {

	internal static IntPtr class_ref {
		get {
			return _members.JniPeerType.PeerReference.Handle;
		}
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is a given that the trimmer would not be able to figure out managed MCW proxy types.")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
		get { return _members; }
	}

	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
	protected override IntPtr ThresholdClass {
		get { return _members.JniPeerType.PeerReference.Handle; }
	}

	[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "It is a given that the trimmer would not be able to figure out managed MCW proxy types.")]
	[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
	[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
	protected override global::System.Type ThresholdType {
		get { return _members.ManagedPeerType; }
	}

	/// <summary>
	/// Wraps an existing Java factory object; `transfer` says whether this wrapper takes over the
	/// reference.
	/// </summary>
	protected DefaultDispatcherFactory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

	[Register (".ctor", "()V", "")]
	public unsafe DefaultDispatcherFactory () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
	{
		// If a Java object is already bound, construction stops here so no second Java object is
		// made.
		if (Handle != IntPtr.Zero)
			return;

		try {
			// The Java constructor has signature `()V`, so no argument block is passed.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		} finally {
		}
	}

	static Delegate? cb_build_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
	static Delegate GetBuild_Lorg_dalsavex_sdk_Tracker_Handler ()
	{
		if (cb_build_Lorg_dalsavex_sdk_Tracker_ is null)
			cb_build_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Build_Lorg_dalsavex_sdk_Tracker_);
		return cb_build_Lorg_dalsavex_sdk_Tracker_;
	}

	/// <summary>
	/// Entry point when Java calls `build`. It wraps `this` and the tracker without taking over
	/// their references, applies `!` to the tracker, and calls the virtual `Build`.
	/// </summary>
	static IntPtr n_Build_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tracker)
	{
		var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultDispatcherFactory> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
		var tracker = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_tracker, JniHandleOwnership.DoNotTransfer)!;
		// The managed result is turned into a local reference for the Java caller to receive.
		IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Build (tracker));
		return __ret;
	}
#pragma warning restore 0169

	[Register ("build", "(Lorg/dalsavex/sdk/Tracker;)Lorg/dalsavex/sdk/dispatcher/Dispatcher;", "GetBuild_Lorg_dalsavex_sdk_Tracker_Handler")]
	public virtual unsafe global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher Build (global::Org.Dalsavex.Sdk.Tracker? tracker)
	{
		const string __id = "build.(Lorg/dalsavex/sdk/Tracker;)Lorg/dalsavex/sdk/dispatcher/Dispatcher;";
		try {
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((tracker == null) ? IntPtr.Zero : ((global::Java.Lang.Object) tracker).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// The returned reference is transferred to the new wrapper, and `!` treats the result
			// as non-null.
			return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		} finally {
			// Keeps `tracker` alive until the Java `build` call has returned.
			global::System.GC.KeepAlive (tracker);
		}
	}

	/// <summary>
	/// Static lookup table for the Java factory class, shared by all instances of this type.
	/// </summary>
	static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/DefaultDispatcherFactory", typeof (DefaultDispatcherFactory));
}
