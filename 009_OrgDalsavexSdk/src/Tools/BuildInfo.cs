/*
 * Wraps a Java object exposing three string getters that .NET can read and a managed subclass can
 * override. Reading a property invokes the Java getter virtually and converts the result. In the
 * other direction, Java reaches a managed override through the handler method named in the
 * getter's Register attribute. That handler lazily builds and caches a delegate to an n_ callback,
 * which finds the managed wrapper for Java's this, reads the same property and hands back a new
 * Java string. Construction uses the same start, bind, finish sequence as the other bindings.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Org.Dalsavex.Sdk.Tools
{
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='BuildInfo']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/tools/BuildInfo", DoNotGenerateAcw=true)]
	public partial class BuildInfo : global::Java.Lang.Object
	{
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		protected BuildInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/tools/BuildInfo", typeof (BuildInfo));

		/// <summary>
		/// Cached callback delegates, one per overridable getter, filled on first request by the
		/// matching Get...Handler method and reused afterwards.
		/// </summary>
		static Delegate? cb_getBuildId;

		static Delegate? cb_getModel;

		static Delegate? cb_getRelease;

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='BuildInfo']/constructor[@name='BuildInfo' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe BuildInfo () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// An already bound Java instance is kept; a new one is only created when Handle is
			// still zero.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// Start creates the Java object, SetHandle binds it and takes its local reference,
				// and Finish completes construction on that handle.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		static Delegate GetGetBuildIdHandler ()
		{
			// The delegate is built only while the cache is empty; every later request returns the
			// stored one.
			if (cb_getBuildId == null)
				cb_getBuildId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetBuildId);
			return cb_getBuildId;
		}

		static IntPtr n_GetBuildId (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed wrapper for Java's this without taking ownership of Java's
			// reference (DoNotTransfer). It then reads BuildId, which runs a managed override if
			// one exists, and returns the value to Java as a new string local reference.
			global::Org.Dalsavex.Sdk.Tools.BuildInfo __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.BuildInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.BuildId);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='BuildInfo']/method[@name='getBuildId' and count(parameter)=0]"
		public unsafe virtual string BuildId {
			[Register ("getBuildId", "()Ljava/lang/String;", "GetGetBuildIdHandler")]
			get {
				try {
					// Invoked virtually, so an overriding Java getBuildId is the one that runs.
					// GetString then converts the result and frees the returned local reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getBuildId.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate GetGetModelHandler ()
		{
			// Same lazy caching as the BuildId handler, for cb_getModel.
			if (cb_getModel == null)
				cb_getModel = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetModel);
			return cb_getModel;
		}

		static IntPtr n_GetModel (IntPtr jnienv, IntPtr native__this)
		{
			// Same path as the BuildId callback: resolve the peer, read Model (possibly
			// overridden), return a new Java string.
			global::Org.Dalsavex.Sdk.Tools.BuildInfo __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.BuildInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Model);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='BuildInfo']/method[@name='getModel' and count(parameter)=0]"
		public unsafe virtual string Model {
			[Register ("getModel", "()Ljava/lang/String;", "GetGetModelHandler")]
			get {
				try {
					// Virtual call to getModel on the Java object; the result's local reference is
					// freed during conversion.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getModel.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate GetGetReleaseHandler ()
		{
			// Same lazy caching, for cb_getRelease.
			if (cb_getRelease == null)
				cb_getRelease = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetRelease);
			return cb_getRelease;
		}

		static IntPtr n_GetRelease (IntPtr jnienv, IntPtr native__this)
		{
			// Same path as the other callbacks, reading Release.
			global::Org.Dalsavex.Sdk.Tools.BuildInfo __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tools.BuildInfo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Release);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='BuildInfo']/method[@name='getRelease' and count(parameter)=0]"
		public unsafe virtual string Release {
			[Register ("getRelease", "()Ljava/lang/String;", "GetGetReleaseHandler")]
			get {
				try {
					// Virtual call to getRelease; conversion frees the returned local reference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getRelease.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}
	}
}
