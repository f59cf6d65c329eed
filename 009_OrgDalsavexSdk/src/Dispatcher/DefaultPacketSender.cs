/*
 * Wraps the Java class org.dalsavex.sdk.dispatcher.DefaultPacketSender so managed code can create
 * one, set its gzip flag and timeout, and send a Packet through it. Each public method packs its
 * arguments into a JNI argument buffer and calls the Java method by name and signature through the
 * shared _members table. Each virtual method also has a cached delegate and a static n_ callback,
 * named in its Register attribute. These let Java calls on a managed subclass reach the subclass's
 * override.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Java.Net;
using Java.Util;
using Org.Dalsavex.Sdk.Dispatcher;
using System;
using Object = Java.Lang.Object;

namespace Org.Dalsavex.Sdk.Dispatcher
{
    // Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultPacketSender']"
    [global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/DefaultPacketSender", DoNotGenerateAcw=true)]
    public class DefaultPacketSender : global::Java.Lang.Object, global::Org.Dalsavex.Sdk.Dispatcher.IPacketSender
    {
		/// <summary>
		/// JNI lookup table for this class. Every method and constructor call below finds its Java
		/// target here by a "name.(signature)" string, so a wrong string shows up only when that
		/// call runs.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/DefaultPacketSender", typeof (DefaultPacketSender));

		/// <summary>
		/// Handle of the Java class object; it hides the base class's own class_ref.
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

		/// <summary>
		/// Tells the runtime which Java class and managed type this wrapper stands for. The
		/// virtual-invoke helpers compare the instance's runtime type with these to choose between
		/// a virtual Java call and a non-virtual call to this class's own Java implementation.
		/// </summary>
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
		/// Used by the runtime to wrap a Java object that already exists; transfer says whether
		/// this peer takes over the given JNI reference.
		/// </summary>
		protected DefaultPacketSender (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Delegate for the send callback, built on first request and reused afterwards.
		/// </summary>
		static Delegate cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_;
#pragma warning disable 0169
		/// <summary>
		/// Supplies the delegate that routes Java's send into
		/// n_Send_Lorg_dalsavex_sdk_dispatcher_Packet_ when a managed subclass overrides Send.
		/// </summary>
		static Delegate GetSend_Lorg_dalsavex_sdk_dispatcher_Packet_Handler ()
		{
			if (cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_ == null)
				cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_Send_Lorg_dalsavex_sdk_dispatcher_Packet_));
			return cb_send_Lorg_dalsavex_sdk_dispatcher_Packet_;
		}

		/// <summary>
		/// Entry point for Java calls. It turns the raw this and packet handles into managed peers
		/// without taking ownership of the caller's references, then calls the virtual Send so an
		/// override runs.
		/// </summary>
		static bool n_Send_Lorg_dalsavex_sdk_dispatcher_Packet_ (IntPtr jnienv, IntPtr native__this, IntPtr native_packet)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultPacketSender> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var packet = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.Packet>(native_packet, JniHandleOwnership.DoNotTransfer)!;
			bool __ret = __this.Send (packet);
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultPacketSender']/method[@name='send' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.dispatcher.Packet']]"
		[Register ("send", "(Lorg/dalsavex/sdk/dispatcher/Packet;)Z", "GetSend_Lorg_dalsavex_sdk_dispatcher_Packet_Handler")]
		public virtual unsafe bool Send (global::Org.Dalsavex.Sdk.Dispatcher.Packet packet)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null packet becomes IntPtr.Zero, which Java receives as a null reference.
				__args [0] = new JniArgumentValue ((packet == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object)packet).Handle);
				// The Java method's boolean result is returned unchanged.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("send.(Lorg/dalsavex/sdk/dispatcher/Packet;)Z", this, __args);
				return __rm;
			} finally {
				// Keeps the packet's managed peer reachable until the JNI call returns, so its
				// handle is not released while Java still uses it.
				global::System.GC.KeepAlive (packet);
			}
		}

		static Delegate cb_setGzipData_Z;
#pragma warning disable 0169
		static Delegate GetSetGzipData_ZHandler ()
		{
			if (cb_setGzipData_Z == null)
				cb_setGzipData_Z = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPZ_V (n_SetGzipData_Z));
			return cb_setGzipData_Z;
		}

		static void n_SetGzipData_Z (IntPtr jnienv, IntPtr native__this, bool gzip)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultPacketSender> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetGzipData (gzip);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultPacketSender']/method[@name='setGzipData' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setGzipData", "(Z)V", "GetSetGzipData_ZHandler")]
		public virtual unsafe void SetGzipData (bool gzip)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// gzip crosses as a JNI boolean, matching the Z in the signature.
				__args [0] = new JniArgumentValue (gzip);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setGzipData.(Z)V", this, __args);
			} finally {
			}
		}

		static Delegate cb_setTimeout_J;
#pragma warning disable 0169
		static Delegate GetSetTimeout_JHandler ()
		{
			if (cb_setTimeout_J == null)
				cb_setTimeout_J = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPJ_V (n_SetTimeout_J));
			return cb_setTimeout_J;
		}

		static void n_SetTimeout_J (IntPtr jnienv, IntPtr native__this, long timeout)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.DefaultPacketSender> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetTimeout (timeout);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultPacketSender']/method[@name='setTimeout' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("setTimeout", "(J)V", "GetSetTimeout_JHandler")]
		public virtual unsafe void SetTimeout (long timeout)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// timeout is passed as a 64-bit J value. Nothing on this side checks its range or
				// unit, so any long goes straight to Java.
				__args [0] = new JniArgumentValue (timeout);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setTimeout.(J)V", this, __args);
			} finally {
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/class[@name='DefaultPacketSender']/constructor[@name='DefaultPacketSender' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe DefaultPacketSender () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle is already non-zero when a Java-side construction has bound this peer;
			// returning here avoids creating a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o;
				// Start, SetHandle and Finish must stay in this order, so the peer owns the new
				// local reference before the Java no-argument constructor completes. GetType()
				// lets a managed subclass get its own Java type and not the base one.
				o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

	}
}
