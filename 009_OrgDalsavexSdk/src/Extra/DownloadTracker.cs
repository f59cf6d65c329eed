/*
 * Wraps the Java class org.dalsavex.sdk.extra.DownloadTracker and its nested Java interface
 * DownloadTracker.Extra, which reaches C# as IExtra. Neither type declares callable members here.
 * The class and the interface's invoker each keep their own peer-member table keyed by their Java
 * name. The invoker is what the runtime uses to present a Java object implementing Extra as an
 * IExtra.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='DownloadTracker']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/DownloadTracker", DoNotGenerateAcw=true)]
	public partial class DownloadTracker : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/DownloadTracker", typeof (DownloadTracker));

		internal static IntPtr class_ref {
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
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java DownloadTracker; transfer tells whether the wrapper takes over
		/// the JNI reference.
		/// </summary>
		protected DownloadTracker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='org.dalsavex.sdk.extra']/interface[@name='DownloadTracker.Extra']"
		[Register ("org/dalsavex/sdk/extra/DownloadTracker$Extra", "", "Org.Dalsavex.Sdk.Extra.DownloadTracker/IExtraInvoker")]
		public partial interface IExtra : IJavaObject, IJavaPeerable {
		}

		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/DownloadTracker$Extra", DoNotGenerateAcw=true)]
		internal partial class IExtraInvoker : global::Java.Lang.Object, IExtra {
			/// <summary>
			/// The '$' is the JNI form of a nested Java type. This table is separate from the outer
			/// class's, so the invoker resolves the Extra interface and not DownloadTracker itself.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/DownloadTracker$Extra", typeof (IExtraInvoker));

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Takes a raw handle from the runtime when a Java object implementing Extra has to be
			/// shown to C# as IExtra.
			/// </summary>
			public IExtraInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
			{
			}
		}
	}
}
