/*
 * Exposes the Java PacketFactory, which is created from an API URL and turns a list of events into
 * a list of packets. BuildPackets copies the managed event list into a Java list, calls the Java
 * method, and wraps the Java result as a managed list. n_BuildPackets handles the opposite
 * direction, when Java calls a managed override.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Org.Json;
using System.Diagnostics;

namespace Org.Dalsavex.Sdk.Dispatcher {
	/// <java-name>org/dalsavex/sdk/dispatcher/PacketFactory</java-name>
	[global::Android.Runtime.Register("org/dalsavex/sdk/dispatcher/PacketFactory", DoNotGenerateAcw=true)]
	public class PacketFactory : global::Java.Lang.Object {


		/// <summary>
		/// Mirrors the Java PAGE_SIZE constant; as a C# const it is compiled into callers, so a
		/// change on the Java side reaches them only after they are rebuilt.
		/// </summary>
		[global::Android.Runtime.Register ("PAGE_SIZE")]
		public const int PageSize = (int) 20;

		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/dispatcher/PacketFactory", typeof (PacketFactory));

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
		/// Wraps an existing Java object; transfer sets who owns javaReference.
		/// </summary>
		protected PacketFactory (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Same creation sequence as the Packet constructors: allocate the object, bind the handle,
		/// run the Java constructor, then free the URL string reference.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe PacketFactory (string apiUrl) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			IntPtr native_apiUrl = JNIEnv.NewString (apiUrl);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_apiUrl);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_apiUrl);
			}
		}

		static Delegate cb_buildPackets_Ljava_util_List_;
		/// <summary>
		/// Delegate for Java calls to buildPackets, created once on first request.
		/// </summary>
		static Delegate GetBuildPackets_Ljava_util_List_Handler ()
		{
			if (cb_buildPackets_Ljava_util_List_ == null)
				cb_buildPackets_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_BuildPackets_Ljava_util_List_);
			return cb_buildPackets_Ljava_util_List_;
		}

		static IntPtr n_BuildPackets_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_events)
		{
			global::Org.Dalsavex.Sdk.Dispatcher.PacketFactory __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dispatcher.PacketFactory> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Views the Java list without taking ownership, because Java still holds it.
			global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event> events = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.FromJniHandle (native_events, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The managed result is converted to a local Java list reference that Java receives.
			IntPtr __ret = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.ToLocalJniHandle (__this.BuildPackets (events));
			return __ret;
		}

		[global::Android.Runtime.Register ("buildPackets", "(Ljava/util/List;)Ljava/util/List;", "GetBuildPackets_Ljava_util_List_Handler")]
		public unsafe virtual global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Packet> BuildPackets (global::System.Collections.Generic.IList<global::Org.Dalsavex.Sdk.Dispatcher.Event> events)
		{
			// Produces a local reference to a Java list holding the events; it is deleted in
			// finally once the call has returned.
			IntPtr native_events = global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Event>.ToLocalJniHandle (events);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_events);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("buildPackets.(Ljava/util/List;)Ljava/util/List;", this, __args);
				// Wraps the Java result as a managed list that takes over its local reference.
				return global::Android.Runtime.JavaList<global::Org.Dalsavex.Sdk.Dispatcher.Packet>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_events);
				// Keeps events reachable until after the JNI call, so its contents are not
				// collected mid-call.
				global::System.GC.KeepAlive (events);
			}
		}
	}

}
