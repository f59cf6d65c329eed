/*
 * Wraps Java objects that implement the PacketSender and DispatcherFactory interfaces so managed
 * code can call them through JNI, and routes calls made from Java back to managed implementations.
 * Each invoker checks its handle before the base constructor runs, then keeps a global reference
 * to the wrapped object's concrete class. Java method IDs are looked up against that class on
 * first use and cached. Outgoing calls pack arguments into a stack-allocated JValue array and call
 * through JNIEnv, while incoming Java calls arrive through cached n_ delegates that find the
 * managed peer and forward. Dispose releases the class reference before the base object is torn
 * down.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using System.Diagnostics;


namespace Org.Dalsavex.Sdk.Dispatcher {
	/// <summary>
	/// Binds this type to the Java interface name; DoNotGenerateAcw means no Java-side wrapper
	/// class is produced, since the Java type already exists.
	/// </summary>
	[global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/PacketSender", DoNotGenerateAcw=true)]
	internal class IPacketSenderInvoker : global::Java.Lang.Object, global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender {

		/// <summary>
		/// Per-type JNI metadata resolved from the interface name; Validate uses its peer type for
		/// the instanceof check.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/PacketSender", typeof (IPacketSenderInvoker));

		/// <summary>
		/// Class reference of the Java interface itself, unlike class_ref, which is the concrete
		/// class of the wrapped object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the concrete class held in class_ref, so it reads zero after Dispose.
		/// </summary>
		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's concrete class; it is created in the
		/// constructor, released in Dispose, and used for every method ID lookup.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the existing managed peer for the handle if there is one, otherwise a wrapper;
		/// transfer decides whether the caller's reference is taken over.
		/// </summary>
		public static new global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender> (handle, transfer);
		}

		/// <summary>
		/// Runs inside the base constructor call, so a handle whose object does not implement the
		/// interface is rejected before any wrapper state exists; the message names the object's
		/// actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "org.dalsavex.sdk.dispatcher.PacketSender"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference and zeroes it so a repeated Dispose cannot delete it
		/// twice, then lets the base release the object handle.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IPacketSenderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is valid only in the current JNI
			// frame; it is promoted to a global reference so it survives across calls, and the
			// local one is freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Delegate for Java calls to send; it is built on the first request and reused afterwards.
		/// </summary>
		static Delegate cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_;
#pragma warning disable 0169
		static Delegate GetSend_Lorg_dalsavex_sdk_dispatcher_Packet_Handler ()
		{
			if (cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_ == null)
				cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_Send_Lorg_dalsavex_sdk_dispatcher_Packet_);
			return cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_;
		}

		/// <summary>
		/// Entry point when Java calls send on a managed implementation: the receiver and the
		/// packet are looked up with DoNotTransfer because Java still owns both references.
		/// </summary>
		static bool n_Send_Lorg_dalsavex_sdk_dispatcher_Packet_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Org.Dalsavex.Sdk.Dispatcher.Packet p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Packet> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Send (p0);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Same pattern for setGzipData, where the Java boolean arrives as a managed bool.
		/// </summary>
		static Delegate cb_setGzipData_Z;
#pragma warning disable 0169
		static Delegate GetSetGzipData_ZHandler ()
		{
			if (cb_setGzipData_Z == null)
				cb_setGzipData_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetGzipData_Z);
			return cb_setGzipData_Z;
		}

		static void n_SetGzipData_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetGzipData (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Same pattern for setTimeout, where the Java long arrives as a 64-bit value.
		/// </summary>
		static Delegate cb_setTimeout_J;
#pragma warning disable 0169
		static Delegate GetSetTimeout_JHandler ()
		{
			if (cb_setTimeout_J == null)
				cb_setTimeout_J = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPJ_V) n_SetTimeout_J);
			return cb_setTimeout_J;
		}

		static void n_SetTimeout_J (IntPtr jnienv, IntPtr native__this, long p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.SetTimeout (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID, where zero means not yet looked up; because it is an instance field,
		/// each wrapper does its own lookup once.
		/// </summary>
		IntPtr id_send_Lorg_dalsavex_sdk_dispatcher_Packet_;
		public unsafe bool Send (global::Org.Dalsavex.Sdk.Dispatcher.Packet p0)
		{
			// The JNI descriptor takes one Packet argument and returns a boolean.
			if (id_send_Lorg_dalsavex_sdk_dispatcher_Packet_ == IntPtr.Zero)
				id_send_Lorg_dalsavex_sdk_dispatcher_Packet_ = JNIEnv.GetMethodID (class_ref, "send", "(Lorg/dalsavex/sdk/dispatcher/Packet;)Z");
			JValue* __args = stackalloc JValue [1];
			// A null packet is passed to Java as a null reference.
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// Calls through the object's handle, so Java's virtual dispatch selects the
			// implementation.
			bool __ret = JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_send_Lorg_dalsavex_sdk_dispatcher_Packet_, __args);
			return __ret;
		}

		IntPtr id_setGzipData_Z;
		public unsafe void SetGzipData (bool p0)
		{
			if (id_setGzipData_Z == IntPtr.Zero)
				id_setGzipData_Z = JNIEnv.GetMethodID (class_ref, "setGzipData", "(Z)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setGzipData_Z, __args);
		}

		IntPtr id_setTimeout_J;
		/// <summary>
		/// The Java parameter is a long, so the full 64-bit value crosses unchanged.
		/// </summary>
		public unsafe void SetTimeout (long p0)
		{
			if (id_setTimeout_J == IntPtr.Zero)
				id_setTimeout_J = JNIEnv.GetMethodID (class_ref, "setTimeout", "(J)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setTimeout_J, __args);
		}

	}

	/// <summary>
	/// Same wrapper scheme as IPacketSenderInvoker, applied to the DispatcherFactory interface with
	/// its single build method.
	/// </summary>
	[global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/DispatcherFactory", DoNotGenerateAcw=true)]
	internal class IDispatcherFactoryInvoker : global::Java.Lang.Object, global::Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactory {

		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/DispatcherFactory", typeof (IDispatcherFactoryInvoker));

		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		IntPtr class_ref;

		public static new global::Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactory GetObject (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactory> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "org.dalsavex.sdk.dispatcher.DispatcherFactory"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IDispatcherFactoryInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Delegate for Java calls to build, created on first request.
		/// </summary>
		static Delegate cb_build_Lorg_dalsavex_sdk_Tracker_;
		static Delegate GetBuild_Lorg_dalsavex_sdk_Tracker_Handler ()
		{
			if (cb_build_Lorg_dalsavex_sdk_Tracker_ == null)
				cb_build_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Build_Lorg_dalsavex_sdk_Tracker_);
			return cb_build_Lorg_dalsavex_sdk_Tracker_;
		}

		/// <summary>
		/// Called from Java: the tracker is wrapped without taking ownership, and the returned
		/// IDispatcher is turned into a new local reference for Java to receive.
		/// </summary>
		static IntPtr n_Build_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactory __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactory> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Org.Dalsavex.Sdk.Tracker p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_p0, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Build (p0));
			return __ret;
		}

		IntPtr id_build_Lorg_dalsavex_sdk_Tracker_;
		/// <summary>
		/// Asks the Java factory for a dispatcher for the given tracker; a null tracker is passed
		/// as Java null.
		/// </summary>
		public unsafe global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher Build (global::Org.Dalsavex.Sdk.Tracker p0)
		{
			if (id_build_Lorg_dalsavex_sdk_Tracker_ == IntPtr.Zero)
				id_build_Lorg_dalsavex_sdk_Tracker_ = JNIEnv.GetMethodID (class_ref, "build", "(Lorg/dalsavex/sdk/Tracker;)Lorg/dalsavex/sdk/dispatcher/Dispatcher;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// CallObjectMethod yields a local reference, and TransferLocalRef hands it to the
			// returned wrapper, so it must not be deleted here.
			global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher __ret = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_build_Lorg_dalsavex_sdk_Tracker_, __args), JniHandleOwnership.TransferLocalRef);
			return __ret;
		}

	}

}
